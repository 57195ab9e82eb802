/*
 * Runs a scripted tutorial version of the experience-change screen. OpenUI finds its widgets under
 * fixed child paths, fills the hero list with a single dummy material from the tutorial popup, and
 * shows the hero currently held by the hero window as the target. Picking that item, pressing the
 * change button, confirming the message box and getting a server reply lead to an eight-second
 * effect and then a result panel where the two heroes' levels are swapped. Most handlers call
 * ProcessStep on the tutorial popup, so the tutorial advances in the order these handlers run.
 * bIsEffecting and UIButton.DisableAll block input from the request until the effect ends, and
 * closing hands control back to the HeroChangeExpUI component on the same object.
 */
using System.Collections;
using UnityEngine;

public class HeroChangeExpUI_Tut : MainUIParent
{
    /// <summary>
    /// Hero on the left whose level becomes the material's level; taken from the hero window in
    /// OpenUI.
    /// </summary>
    HeroInfo TargetHero;
    /// <summary>
    /// Material picked from the list; it stays null until an item is clicked, and OnClick_ChangeExp
    /// answers a null material with a message box.
    /// </summary>
    HeroInfo ConsumeHero;
    Transform RootPanel;
    GameObject PnResult;
    SHeroResultInfo TargetResult;				// 바뀔 영웅
    SHeroResultInfo ConsumeResult;				// 소모되는 영웅
    GameObject EffectObject;					// 경험치 이전 이펙트
    /// <summary>
    /// True from the confirmed request until the effect ends or the server returns an error; while
    /// it is set, list clicks and the change button are ignored.
    /// </summary>
    bool bIsEffecting = false;

    //-------------------------------------------------------------------------
    #region OnClick_
    public void OpenUI()
    {
        // Every lookup below uses a fixed child path; if a path is missing, FindChild returns null
        // and the following GetComponent or gameObject access throws.
        RootPanel = transform.FindChild("Anchor_Center/PnChangeExpMng");

        // Builds the one-item material list first; its HeroItem is pointed at this object so that
        // OnClick_HeroItem receives its clicks.
        InitHero();

        FormationButton TargetButton = RootPanel.FindChild("PnLeft/ChangeHero/Panel/TargettHero").GetComponent<FormationButton>();
        EffectObject = RootPanel.FindChild("PnLeft/ChangeHero/Panel/EffectObject").gameObject;
        EffectObject.SetActive(false);

        UIButton BtChangeExp = RootPanel.FindChild("PnLeft/BtChangeExp").GetComponent<UIButton>();
        // Only the first click handler of each button is redirected to this component.
        BtChangeExp.onClick[0].target = this;

        PnResult = RootPanel.FindChild("PnResult").gameObject;
        // The result panel stays hidden until OpenResult, even if it was left active in the scene.
        if( PnResult.activeSelf == true )
            PnResult.SetActive( false );
        UIButton BtClose = PnResult.transform.FindChild("BtClose").GetComponent<UIButton>();
        BtClose.onClick[0].target = this;

        // 양 쪽 결과 정보.
        Transform TargetGroup = PnResult.transform.FindChild("TargetHero");
        // TargetResult and ConsumeResult are struct fields, so these member assignments write into
        // the fields themselves; both groups need the same child layout.
        TargetResult.SpHeroIcon = TargetGroup.FindChild("HeroView/RenderTexture").GetComponent<UISprite>();
        TargetResult.LbHeroName = TargetGroup.FindChild("HeroView/LB_HeroName").GetComponent<UILabel>();
        TargetResult.SpHeroGrade = TargetGroup.FindChild("HeroView/SP_HeroGrade").GetComponent<UISprite>();
        TargetResult.TrOldStat = TargetGroup.FindChild("OldState/HeroStat_Value");
        TargetResult.TrNewStat = TargetGroup.FindChild("NewState/HeroStat_Value");

        Transform ConsumeGroup = PnResult.transform.FindChild("ConsumeHero");
        ConsumeResult.SpHeroIcon = ConsumeGroup.FindChild("HeroView/RenderTexture").GetComponent<UISprite>();
        ConsumeResult.LbHeroName = ConsumeGroup.FindChild("HeroView/LB_HeroName").GetComponent<UILabel>();
        ConsumeResult.SpHeroGrade = ConsumeGroup.FindChild("HeroView/SP_HeroGrade").GetComponent<UISprite>();
        ConsumeResult.TrOldStat = ConsumeGroup.FindChild("OldState/HeroStat_Value");
        ConsumeResult.TrNewStat = ConsumeGroup.FindChild("NewState/HeroStat_Value");

        // OpenResult later writes the swapped level into this same HeroInfo object.
        TargetHero = Singleton_PrefabUI<HeroWindow>.instance.HeroInfo;
        if (TargetButton != null) TargetButton.SetHeroInfo(TargetHero);

        // Null returns at once, so ConsumeHero keeps its value and no tutorial step is processed
        // here.
        SetConsumeHeroInfo(null);

        Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
    }

    public override void OnCloseUI()
    {
        // The tutorial step runs first, then the regular HeroChangeExpUI on this GameObject is
        // re-enabled, the object is hidden and this component is destroyed.
        Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
        HeroChangeExpUI parent = gameObject.GetComponent<HeroChangeExpUI>();
        parent.enabled = true;
        gameObject.SetActive(false);
        
        enabled = false;
        Destroy( this );
    }
    // --------------------------------------------------------------------------------

    // -----------------------------------------
    // 영웅 받아오기
    // -----------------------------------------
    void InitHero()
    {
        UITable table = RootPanel.FindChild("PnRight/PnHeroList/HeroTable").GetComponent<UITable>();
		
		// 지우기 or 생성하기
		if (table.transform.childCount > 0)
		{
			for (int tNum = table.transform.childCount - 1; tNum > 0; tNum--)
			{
				// DestroyImmediate removes the child at once, so index 0 always refers to the next
				// remaining child.
				Transform tObject = table.transform.GetChild( 0 );
				DestroyImmediate(tObject.gameObject);
			}			
		}
		else 
		{
			// The new item is parented with its local position, rotation and scale reset so it
			// lays out inside the table, and it starts deselected.
			GameObject HeroItemButton = Instantiate(Resources.Load("Prefabs/UI/HeroItemButton"), Vector3.zero, Quaternion.identity) as GameObject;
			HeroItemButton.transform.parent = table.transform;
			HeroItemButton.transform.localPosition = Vector3.zero;
			HeroItemButton.transform.localRotation = Quaternion.identity;
			HeroItemButton.transform.localScale = Vector3.one;
			HeroItemButton.SendMessage( "SelectItem", false );
		}

        // The single child shows a dummy material made by the tutorial popup, not a hero from the
        // account.
        table.transform.GetChild( 0 ).SendMessage( "SetHeroInfo", Singleton_PrefabUI<PopupUI_Tutorial2>.instance.MakeChangeExpConsumeDummy() );
        table.repositionNow = true;

        // Points every HeroItem below this object at this GameObject, where OnClick_HeroItem is
        // defined.
        HeroItem[] components = gameObject.GetComponentsInChildren<HeroItem>();
        for (int i = 0; i < components.Length; i++)
        {
            components[i].target = gameObject;
        }
    }

    public void OnClick_HeroItem(GameObject Clicked)
    {
        if (Clicked == null) return;
        // Clicks are ignored while the transfer effect runs.
        if (bIsEffecting == true) return;

        // The list holds only the dummy, so no other item needs deselecting.
        Clicked.SendMessage("SelectItem", true);

        SetConsumeHeroInfo(Clicked.GetComponent<HeroItem>().GetHeroInfo());
    }

    void SetConsumeHeroInfo(HeroInfo hInfo)
    {
        if (hInfo == null) return;

        // Each non-null selection advances the tutorial before the material slot is filled.
        Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();

        FormationButton ConsumeButton = RootPanel.FindChild("PnLeft/ChangeHero/Panel/ConsumeHero").GetComponent<FormationButton>();
		ConsumeHero = hInfo;
        if (ConsumeButton != null) ConsumeButton.SetHeroInfo(hInfo);
    }
    // -----------------------------------------
    // 변경하기 버튼 선택
    // -----------------------------------------
    public void OnClick_ChangeExp()
    {
        if (bIsEffecting == true) return;

        // Without a material, only a confirm box is shown and the tutorial does not advance.
        if (ConsumeHero == null)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                                                                 Localization.Get("NoSelectedMaterial"),
                                                                 null,
                                                                 null,
                                                                 null, null,
                                                                 TextAlignment.Center,
                                                                 "Sound_Ui_lobby_button_click"
                                                                 );
        }
        else
        {
            // The localized format receives the target's name as {0} and the material's name as
            // {1}, each resolved for its own Transcend value.
            string BeAssimilatedHeroName = string.Format(Localization.Get("ExpChangePopupDesc"),
                                                         ResouceManager.instance.GetRes(TargetHero.ResID).GetHeroName(TargetHero.Transcend),
                                                         ResouceManager.instance.GetRes(ConsumeHero.ResID).GetHeroName(ConsumeHero.Transcend));

            Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
            // ClickChangeExp receives the Yes/No answer; the tutorial step above is processed
            // before the box opens.
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both,
                                                                    BeAssimilatedHeroName,
                                                                    ClickChangeExp,
                                                                    null,
                                                                    null, null,
                                                                    TextAlignment.Center,
                                                                    "Sound_Ui_lobby_button_click"
                                                                    );
        }
    }

    void ClickChangeExp(bool bResult)
    {
        // Only a positive answer proceeds. The old stats are filled here, before OpenResult swaps
        // the levels, so they show the values from before the swap.
        if (bResult == true)
        {
            ResCreature resRef = ResouceManager.instance.GetRes(TargetHero.ResID);
            TargetResult.LbHeroName.text = resRef.GetHeroName(TargetHero.Transcend);
            TargetResult.TrOldStat.FindChild("Label_Value_0").GetComponent<UILabel>().text = string.Format("LV {0}", TargetHero.Level);
            // Each stat label shows GetCalcStat rounded up, so 123.2 becomes 124.
            TargetResult.TrOldStat.FindChild("Label_Value_1").GetComponent<UILabel>().text = "" + Mathf.CeilToInt(Utility.Math.GetCalcStat(resRef.Atk, TargetHero.Level, TargetHero.Enchant, TargetHero.Is2ndTranscend));
            TargetResult.TrOldStat.FindChild("Label_Value_2").GetComponent<UILabel>().text = "" + Mathf.CeilToInt(Utility.Math.GetCalcStat(resRef.Def, TargetHero.Level, TargetHero.Enchant, TargetHero.Is2ndTranscend));
            TargetResult.TrOldStat.FindChild("Label_Value_3").GetComponent<UILabel>().text = "" + Mathf.CeilToInt(Utility.Math.GetCalcStat(resRef.HP, TargetHero.Level, TargetHero.Enchant, TargetHero.Is2ndTranscend));

            resRef = ResouceManager.instance.GetRes(ConsumeHero.ResID);
            ConsumeResult.LbHeroName.text = resRef.GetHeroName(ConsumeHero.Transcend);
            ConsumeResult.TrOldStat.FindChild("Label_Value_0").GetComponent<UILabel>().text = string.Format("LV {0}", ConsumeHero.Level);
            ConsumeResult.TrOldStat.FindChild("Label_Value_1").GetComponent<UILabel>().text = "" + Mathf.CeilToInt(Utility.Math.GetCalcStat(resRef.Atk, ConsumeHero.Level, ConsumeHero.Enchant, ConsumeHero.Is2ndTranscend));
            ConsumeResult.TrOldStat.FindChild("Label_Value_2").GetComponent<UILabel>().text = "" + Mathf.CeilToInt(Utility.Math.GetCalcStat(resRef.Def, ConsumeHero.Level, ConsumeHero.Enchant, ConsumeHero.Is2ndTranscend));
            ConsumeResult.TrOldStat.FindChild("Label_Value_3").GetComponent<UILabel>().text = "" + Mathf.CeilToInt(Utility.Math.GetCalcStat(resRef.HP, ConsumeHero.Level, ConsumeHero.Enchant, ConsumeHero.Is2ndTranscend));

            // Input is blocked before the request goes out, so nothing can be clicked while the
            // reply is pending.
            UIButton.DisableAll = true;
            bIsEffecting = true;
            
            Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();

            WebProtocol_TutorialUpdate protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TutorialUpdate)) as WebProtocol_TutorialUpdate;
            // AckChangeExp is passed as both callbacks and tells success from failure by the error
            // code.
            protocol.Request(AckChangeExp, AckChangeExp);
        }
    }

    void AckChangeExp(int iErrorCode)
    {
		if (iErrorCode == 0)
		{
            // Zero starts the effect coroutine; any other code only lifts the input block and
            // clears bIsEffecting.
            StartCoroutine(WaitAniChangeExp());			
		}
		else {
			UIButton.DisableAll = false;
		    bIsEffecting = false;
		}
	}

    IEnumerator WaitAniChangeExp()
    {
        // The block is set again so that it holds for the whole coroutine.
        UIButton.DisableAll = true;
        bIsEffecting = true;

        Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_disassemble");

        // The effect runs in two four-second phases, eight seconds in all.
        EffectObject.SetActive(true);
        yield return new WaitForSeconds(4.0f);

        // Turning the object off and back on makes its components go through disable and enable
        // again for the second phase.
        if (EffectObject.activeSelf == true)
            EffectObject.SetActive(false);
        EffectObject.SetActive(true);
        yield return new WaitForSeconds(4.0f);

        // Input is released and the effect hidden before the result panel opens.
        UIButton.DisableAll = false;
        bIsEffecting = false;
        EffectObject.SetActive(false);

        OpenResult();
    }

    void OpenResult()
    {
        // Swaps the levels: target LV 10 and material LV 40 become LV 40 and LV 10. All new stats
        // below are computed from the swapped values.
        float changed = TargetHero.Level;
        TargetHero.Level = ConsumeHero.Level;
        ConsumeHero.Level = changed;

        Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();

        ResCreature resRef = ResouceManager.instance.GetRes(TargetHero.ResID);
        // Icons and grade sprites are set only here; the grade sprite depends on both Grade and
        // Is2ndTranscend.
        TargetResult.SpHeroIcon.spriteName = resRef.IconName;
        TargetResult.SpHeroGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby((int)TargetHero.Grade, TargetHero.Is2ndTranscend);
        TargetResult.TrNewStat.FindChild("Label_Value_0").GetComponent<UILabel>().text = string.Format("LV {0}", TargetHero.Level);
        TargetResult.TrNewStat.FindChild("Label_Value_1").GetComponent<UILabel>().text = "" + Mathf.CeilToInt(Utility.Math.GetCalcStat(resRef.Atk, TargetHero.Level, TargetHero.Enchant, TargetHero.Is2ndTranscend));
        TargetResult.TrNewStat.FindChild("Label_Value_2").GetComponent<UILabel>().text = "" + Mathf.CeilToInt(Utility.Math.GetCalcStat(resRef.Def, TargetHero.Level, TargetHero.Enchant, TargetHero.Is2ndTranscend));
        TargetResult.TrNewStat.FindChild("Label_Value_3").GetComponent<UILabel>().text = "" + Mathf.CeilToInt(Utility.Math.GetCalcStat(resRef.HP, TargetHero.Level, TargetHero.Enchant, TargetHero.Is2ndTranscend));

        resRef = ResouceManager.instance.GetRes(ConsumeHero.ResID);
        ConsumeResult.SpHeroIcon.spriteName = resRef.IconName;
        ConsumeResult.SpHeroGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby((int)ConsumeHero.Grade, ConsumeHero.Is2ndTranscend);
        ConsumeResult.TrNewStat.FindChild("Label_Value_0").GetComponent<UILabel>().text = string.Format("LV {0}", ConsumeHero.Level);
        ConsumeResult.TrNewStat.FindChild("Label_Value_1").GetComponent<UILabel>().text = "" + Mathf.CeilToInt(Utility.Math.GetCalcStat(resRef.Atk, ConsumeHero.Level, ConsumeHero.Enchant, ConsumeHero.Is2ndTranscend));
        ConsumeResult.TrNewStat.FindChild("Label_Value_2").GetComponent<UILabel>().text = "" + Mathf.CeilToInt(Utility.Math.GetCalcStat(resRef.Def, ConsumeHero.Level, ConsumeHero.Enchant, ConsumeHero.Is2ndTranscend));
        ConsumeResult.TrNewStat.FindChild("Label_Value_3").GetComponent<UILabel>().text = "" + Mathf.CeilToInt(Utility.Math.GetCalcStat(resRef.HP, ConsumeHero.Level, ConsumeHero.Enchant, ConsumeHero.Is2ndTranscend));

        Singleton<SoundManager>.instance.Active( null, "Sound_Ui_lobby_hero_enchantsuccess" );

        Singleton<UIEffectManager>.instance.PlayLight();
        
        PnResult.SetActive(true);
    }

    // -----------------------------------------
    // 결과창 끄기
    // -----------------------------------------
    public void OnCloseResultPopup()
    {
        // The step is processed before the panel hides.
        Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
        // After hiding, an object named MainLobbyController is looked up and sent ReturnLobby; if
        // no such active object exists, Find returns null and the call throws.
        if (PnResult.activeSelf == true)
            PnResult.SetActive(false);

        // 메인 로비로 이동
        GameObject.Find("MainLobbyController").SendMessage("ReturnLobby");
    }
    #endregion
    #region Structure
    /// <summary>
    /// Widgets for one side of the result panel. TrOldStat and TrNewStat each need children
    /// Label_Value_0 to Label_Value_3, filled with level, attack, defense and HP.
    /// </summary>
    private struct SHeroResultInfo
    {
        public UISprite SpHeroIcon;
        public UILabel LbHeroName;
        public UISprite SpHeroGrade;
        public Transform TrOldStat;
        public Transform TrNewStat;
    }
    #endregion
}
