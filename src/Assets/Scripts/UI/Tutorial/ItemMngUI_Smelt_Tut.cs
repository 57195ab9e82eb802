/*
 * Runs a scripted tutorial copy of the smelting screen. OpenUI finds the child widgets by path,
 * takes a dummy item from the tutorial popup, fills the target and option panels, and then
 * advances the tutorial. Pressing smelt opens a confirm box. Confirming sends a tutorial-update
 * request and locks every button; the reply swaps in the rewarded item and starts the step machine
 * in NotifyAnimSmeltProgress, which fills each option gauge in 20% strikes one call at a time.
 * Once the animation reports its end at Finish, a one-second coroutine unlocks the buttons and
 * opens the result window. The many ProcessStep calls move the tutorial popup forward, so their
 * order matters.
 */
using System.Text;
using System.Collections;
using UnityEngine;

public class ItemMngUI_Smelt_Tut : MainUIParent
{
    /// <summary>
    /// Stages of the hammer effect, in order. Each Begin reveals one option gauge, and each call in
    /// Progress adds one strike to it.
    /// </summary>
    enum EEffectSmeltStep
    {
        Stat1_Begin,
        Stat1_Progress,

        Stat2_Begin,
        Stat2_Progress,

        Finish,
    }
    /// <summary>
    /// Shared by every method. Each user resets Length to 0 after reading, so skipping a reset
    /// would leak old text into the next label.
    /// </summary>
    StringBuilder           sb = new StringBuilder();

    // 강화부 Progress
    UISlider[]              PgProgressItemOptionValue = new UISlider[2];
    UISprite[]              SpProgressItemOptionValue = new UISprite[2];
    UILabel[]               LbProgressItemOptionGauage = new UILabel[2];
    UISprite[]              SpProgressItemOptionFrameImage = new UISprite[2];
    GameObject[]            GmProgressUnknownMark = new GameObject[2];

    EEffectSmeltStep        eSmeltStep;
    UISprite                SpGradationBG;
    GameObject              PnGradation;
    /// <summary>
    /// Set on confirm and cleared on a failed reply or on completion. While it is true,
    /// OnClickItemSmelt ignores presses.
    /// </summary>
    bool                    IsRunItemSmelt;
    UILabel                 LbSmeltMaterialCount;
    UIStatusLabel           LbCurItemStatus;
    EquipmentInfo           SelectedItem;

    GameObject              GmHammerHitEffect;

    UILabel[]               LbItemOptionInfo = new UILabel[2];

    /// <summary>
    /// Counts down the strikes left for the option being animated, loaded from nStatProgressCount
    /// at each Begin step.
    /// </summary>
    int                     nCurProgressCount;
    /// <summary>
    /// Strikes needed per option, derived from the rewarded item's gauges in AckSuccessSmeltItem.
    /// </summary>
    int[]                   nStatProgressCount = new int[2];

    // 루트 인터페이스 초기화
    public void OpenUI()
    {
        // 레이블 초기화
        GameObject pnDescItemInfo = transform.FindChild("Item_AnchorCenter/RootItemInfo/ItemInfoGroup").gameObject;
        PgProgressItemOptionValue[0] = pnDescItemInfo.transform.FindChild("OptionGroup/OptionGroupBG01/StatusGroup02/PG_StatusValue").GetComponent<UISlider>();
        LbProgressItemOptionGauage[0] = pnDescItemInfo.transform.FindChild("OptionGroup/OptionGroupBG01/StatusGroup02/PG_StatusValue/LB_GauageValue").GetComponent<UILabel>();
        SpProgressItemOptionValue[0] = PgProgressItemOptionValue[0].transform.FindChild("Foreground").GetComponent<UISprite>();

        PgProgressItemOptionValue[1] = pnDescItemInfo.transform.FindChild("OptionGroup/OptionGroupBG02/StatusGroup02/PG_StatusValue").GetComponent<UISlider>();
        LbProgressItemOptionGauage[1] = pnDescItemInfo.transform.FindChild("OptionGroup/OptionGroupBG02/StatusGroup02/PG_StatusValue/LB_GauageValue").GetComponent<UILabel>();
        SpProgressItemOptionValue[1] = PgProgressItemOptionValue[1].transform.FindChild("Foreground").GetComponent<UISprite>();

        SpProgressItemOptionFrameImage[0] = PgProgressItemOptionValue[0].transform.FindChild("Frameground").GetComponent<UISprite>();
        SpProgressItemOptionFrameImage[1] = PgProgressItemOptionValue[1].transform.FindChild("Frameground").GetComponent<UISprite>();

        LbSmeltMaterialCount    = transform.FindChild("Item_AnchorCenter/RootItemSmelt/PN_SmeltDisplay/LB_HammerCount").GetComponent<UILabel>();
        LbCurItemStatus         = pnDescItemInfo.transform.FindChild("OptionGroup").GetComponent<UIStatusLabel>();

        LbItemOptionInfo[0] = pnDescItemInfo.transform.FindChild("SP_LabelBG/LB_SmeltDesc1").GetComponent<UILabel>();
        LbItemOptionInfo[1] = pnDescItemInfo.transform.FindChild("SP_LabelBG/LB_SmeltDesc2").GetComponent<UILabel>();

        GmProgressUnknownMark[0] = LbCurItemStatus.transform.FindChild("OptionGroupBG01/ItemProgressBG").gameObject;
        GmProgressUnknownMark[1] = LbCurItemStatus.transform.FindChild("OptionGroupBG02/ItemProgressBG").gameObject;

        // 강화부 이펙트 초기화
        PnGradation = transform.FindChild("Item_AnchorCenter/PN_Gradation").gameObject;
        PnGradation.SetActive(false);
        SpGradationBG = PnGradation.transform.FindChild("Sp_GradationBG").GetComponent<UISprite>();

        // Smelt Event
        UIButton BtSmeltBtn = transform.FindChild("Item_AnchorCenter/RootItemSmelt/PN_SmeltBody/BT_Smelt").GetComponent<UIButton>();
        // Points the button's first click entry at this component so presses reach the tutorial
        // handler. It expects the button to already have at least one onClick entry.
        BtSmeltBtn.onClick[0].target = this;

        // Must run before InitTargetItemInfo and ResetSmeltUI, because both read SelectedItem.
        SelectedItem = Singleton_PrefabUI<PopupUI_Tutorial2>.instance.MakeItemSmeltDummy();

        InitTargetItemInfo();
        InitSmith();

        ResetSmeltUI();
        // Material count is shown as a fixed 10 here rather than read from the account; it drops
        // to 0 after a successful reply.
        UpdateOwnSmeltCount(10);

        // 다음 스텝
        Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
    }

    // 대장장이
    void InitSmith()
    {
        // Loads model 19100 into the shared viewer, then positions and orients it for the forge
        // view.
        Hero3DViewer.instance.SetModel(19100, 0, false);
        GameObject goSmeltModel = Hero3DViewer.instance.GetModel();

        if (goSmeltModel != null)
        {
            goSmeltModel.transform.localPosition = new Vector3(0.07f, 4.2f, 9.37f);
            goSmeltModel.transform.localRotation = Quaternion.Euler(7.8f, 19.28f, 1.31f);

            SmeltAnimNotify anim = (SmeltAnimNotify)goSmeltModel.transform.GetComponent<SmeltAnimNotify>();
            if (anim != null)
            {
                // Hands the model's SmeltAnimNotify a reference to this UI, so the model's
                // animation can reach the progress and end callbacks.
                anim.SmeltTutUI = this;
            }

            // The spark effect lives under the model's bone hierarchy. It stays hidden until a
            // strike turns it on.
            GmHammerHitEffect = goSmeltModel.transform.FindChild("Bip001/Bip001 Prop3/7030_Blacksmith_spark").gameObject;
            GmHammerHitEffect.SetActive(false);
        }
    }

    // 대장간 UI 를 닫는다.
    public override void OnCloseUI()
    {
        // 다음 스텝
        Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();

        // Passes control back to the regular smelt component on the same GameObject, hides the
        // screen, then removes this tutorial component.
        ItemMngUI_Smelt smeltUI = (ItemMngUI_Smelt)gameObject.GetComponent<ItemMngUI_Smelt>();
        smeltUI.enabled = true;

        gameObject.SetActive(false);

        this.enabled = false;
        Destroy(this);
    }

    // 정보갱신 및 UI 조정
    void InitTargetItemInfo()
    {
        GameObject pnSmlelTargetInfo = transform.FindChild("Item_AnchorCenter/RootItemSmelt/PN_SmeltBody/ItemSmeltTarget").gameObject;

        UILabel LbDestItemName      = pnSmlelTargetInfo.transform.FindChild("LB_DestItemName").GetComponent<UILabel>();
        UILabel LbEnchant           = pnSmlelTargetInfo.transform.FindChild("LB_Enchant").GetComponent<UILabel>();
        UISprite SpDestItemIcon     = pnSmlelTargetInfo.transform.FindChild("SP_DestItem").GetComponent<UISprite>();
        UISprite SpDestItemBackIcon = pnSmlelTargetInfo.transform.FindChild("SP_GradeBG").GetComponent<UISprite>();
        UISprite SpDestItemGrade    = pnSmlelTargetInfo.transform.FindChild("SP_DestItemGrade").GetComponent<UISprite>();
        
        // 제작비 대체
        UILabel LbSmeltCost         = transform.FindChild("Item_AnchorCenter/RootItemSmelt/PN_SmeltBody/BT_Smelt/LB_SmeltCost").GetComponent<UILabel>();
        GameObject pnDiscountCost   = transform.FindChild("Item_AnchorCenter/RootItemSmelt/PN_SmeltBody/BT_Smelt/LB_DiscountCost").gameObject;

        ItemRes destItem            = ResouceManager.instance.GetResItem(SelectedItem.ResID);
        LbDestItemName.text         = destItem.ItemName;

        // For example, an Enchant of 3 becomes "+3".
        sb.AppendFormat("+{0}", (int)SelectedItem.Enchant);
        LbEnchant.text              = sb.ToString();
        sb.Length                   = 0;

        SpDestItemGrade.spriteName  = Utility.Game.GetSpNameByGradeInLobby(SelectedItem.Grade);
        SpDestItemIcon.spriteName   = destItem.ItemIconName;

        // Builds the grade backdrop sprite name; grade 2 gives "Hero_base02".
        sb.AppendFormat("Hero_base0{0}", (int)SelectedItem.Grade );
        SpDestItemBackIcon.spriteName = sb.ToString();
        sb.Length = 0;

        int nSmeltCount             = ResouceManager.instance.GetSmeltCostCount((int)SelectedItem.Grade);
        sb.AppendFormat( "{0}", nSmeltCount );
        LbSmeltCost.text            = sb.ToString();
        sb.Length                   = 0;
        
        // The tutorial shows only the plain cost, so the discounted-cost label is hidden.
        pnDiscountCost.gameObject.SetActive(false);
    }

    // 강화부 UI 초기화
    void ResetSmeltUI()
    {
        // Clearing comes first so that the gauges read 0% and stay hidden while the option text is
        // refreshed from the item.
        InitSmeltUI();
        UpdateSmeltUI();
    }

    void InitSmeltUI()
    {
        PnGradation.SetActive(false);

        // 강화부 Progress Gauge
        sb.AppendFormat("{0}%", 0);

        for (int i = 0; i < PgProgressItemOptionValue.Length; ++i)
        {
            PgProgressItemOptionValue[i].value = 0;
            LbProgressItemOptionGauage[i].text = sb.ToString();

            // Hides the percentage and shows the frame and unknown mark, so the values stay hidden
            // until the Begin steps reveal them.
            LbProgressItemOptionGauage[i].gameObject.SetActive(false);
            SpProgressItemOptionFrameImage[i].gameObject.SetActive(true);
            GmProgressUnknownMark[i].SetActive(true);
        }
        sb.Length = 0;
    }

    void UpdateSmeltUI()
    {
        // 강화부 Item Display
        string[] itemOptionKey      = { Utility.Game.GetStatusName(int.Parse(SelectedItem.Stat1_TypeForDisplay)), 
                                        Utility.Game.GetStatusName(int.Parse(SelectedItem.Stat2_TypeForDisplay)) };
        string[] itemOptionValue    = { SelectedItem.GetValueText(0), SelectedItem.GetValueText(1) };
        float[] itemOptionGauge     = { SelectedItem.GetOptionGauage(0), SelectedItem.GetOptionGauage(1) };

        LbCurItemStatus.ChangeKey(itemOptionKey);
        LbCurItemStatus.SetValue(itemOptionValue);
        LbCurItemStatus.SetOptionGauage(itemOptionGauge);
                
        // 강화부 강화 바 및 강화 확율 Message
        sb.Length = 0;
        // The gauge fraction becomes a whole percent for the format's third argument, so 0.73 is
        // passed as 73.
        sb.AppendFormat(Localization.Get("SmeltInfo"), itemOptionKey[0], itemOptionValue[0], (int)Mathf.RoundToInt(itemOptionGauge[0] * 100), SelectedItem.GetValueRangeText(0));
        LbItemOptionInfo[0].text = sb.ToString();

        sb.Length = 0;
        sb.AppendFormat(Localization.Get("SmeltInfo"), itemOptionKey[1], itemOptionValue[1], (int)(Mathf.RoundToInt(itemOptionGauge[1] * 100)), SelectedItem.GetValueRangeText(1));
        LbItemOptionInfo[1].text = sb.ToString();
        sb.Length = 0;
    }

    // 대장간 UI 를 갱신한다.
    void UpdateOwnSmeltCount(int Count)
    {
        sb.AppendFormat(Localization.Get("SmeltMaterialCount"), Count);
        LbSmeltMaterialCount.text = sb.ToString();
        sb.Length = 0;
    }

    // 강화 시작
    public void OnClickItemSmelt()
    {
        // The cost is read from the item grade and shown in the confirm message.
        int nSmeltCount = ResouceManager.instance.GetSmeltCostCount((int)SelectedItem.Grade);

        // Re-entry guard: no tutorial step or confirm box is shown while a smelt is running.
        if (IsRunItemSmelt == false )
        {
            // 튜토리얼
            Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();

            sb.Length = 0;
            sb.AppendFormat(Localization.Get( "NoticeSmelt" ), nSmeltCount );
            // A two-button box whose answer is passed to OnClickSmeltConfirm.
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox (MessageBoxType.MBT_Both, sb.ToString (), new ResultDelegate (OnClickSmeltConfirm), null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            sb.Length = 0;
        }
    }

    // 강화 시작 컨펌
    public void OnClickSmeltConfirm( bool bResult )
    {
        // The same handler serves both success and failure, and AckSuccessSmeltItem separates them
        // by error code.
        Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_TutorialUpdate), new OnAckDelegate(this.AckSuccessSmeltItem), new OnAckDelegate(this.AckSuccessSmeltItem));

        // Locks every UIButton until the reply fails or the effect finishes in
        // AckItemSmeltCompleted.
        UIButton.DisableAll = true;
        IsRunItemSmelt = true;

        PnGradation.SetActive(true);
        // The gradation panel shows without its centre fill while running; the fill returns on
        // failure or when the result shows.
        SpGradationBG.fillCenter = false;
    }

    // 강화 요청 성공
    public void AckSuccessSmeltItem(int iErrorCode)
    {
        // Zero means success; any other code undoes the lock and the gradation panel and lets the
        // player press again.
        if (iErrorCode == 0)
        {
            // 튜토리얼
            Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();

            // 보상
            WebProtocol_TutorialUpdate protocol = (WebProtocol_TutorialUpdate)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TutorialUpdate));
            EquipmentInfo equipmentInfo = null;

            // Uses the first rewarded equipment if the reply carried one, otherwise keeps the
            // dummy item.
            if (protocol.GetRewardUID.Count > 0)
            {
                equipmentInfo = Singleton<AccountInfo>.instance.GetEquipment(protocol.GetRewardUID[0]);
            }
            else
            {
                equipmentInfo = SelectedItem;
            }

            // Clears the reward list so a later read of this protocol doesn't pick up the same UID
            // again.
            protocol.GetRewardUID.Clear();

            SelectedItem = equipmentInfo;

            // One strike per 20% of gauge, rounded up: a gauge of 0.73 gives 73/20 = 3.65, so 4
            // strikes. A gauge of 0 gives 0.
            nStatProgressCount[0] = Mathf.CeilToInt(SelectedItem.GetOptionGauage(0) * 100 / 20);
            nStatProgressCount[1] = Mathf.CeilToInt(SelectedItem.GetOptionGauage(1) * 100 / 20);

            // Gauges restart from empty so the strikes can build them up.
            PgProgressItemOptionValue[0].value = 0;
            PgProgressItemOptionValue[1].value = 0;

            UpdateOwnSmeltCount( 0 );

            // Starting at Stat1_Begin and calling at once reveals the first gauge and begins the
            // Attack animation; the strikes come from later calls.
            eSmeltStep = EEffectSmeltStep.Stat1_Begin;
            NotifyAnimSmeltProgress();
        }
        else
        {
            PnGradation.SetActive(false);
            SpGradationBG.fillCenter = true;

            UIButton.DisableAll = false;
            IsRunItemSmelt = false;
        }
    }

    /// <summary>
    /// Advances the effect by one stage per call; the Begin stages don't add to a gauge.
    /// </summary>
    public void NotifyAnimSmeltProgress()
    {
        switch (eSmeltStep)
        {
            case EEffectSmeltStep.Stat1_Begin :
                nCurProgressCount = nStatProgressCount[0];

                // unknown Mark off
                LbProgressItemOptionGauage[0].gameObject.SetActive(true);
                SpProgressItemOptionFrameImage[0].gameObject.SetActive(false);
                GmProgressUnknownMark[0].SetActive(false);

                // Starts the hammering animation once, at the first Begin, and leaves it playing
                // across both options.
                Hero3DViewer.instance.GetModel().animation.CrossFade("Attack");

                eSmeltStep = EEffectSmeltStep.Stat1_Progress;
                break;

            case EEffectSmeltStep.Stat1_Progress:
                // With 4 strikes and a gauge of 0.73, calls 1 to 3 add 0.20 each (0.60), and call
                // 4 snaps to the exact 0.73. With 0 strikes, the first call drops the count to -1
                // and snaps at once.
                nCurProgressCount--;
                if (nCurProgressCount <= 0)
                {
                    PgProgressItemOptionValue[0].value = SelectedItem.GetOptionGauage(0);
                }
                else
                {
                    PgProgressItemOptionValue[0].value += 0.20f;
                }

                // The label follows the bar in whole percent, for example 0.6 shows as "60%".
                sb.AppendFormat("{0}%", Mathf.RoundToInt(PgProgressItemOptionValue[0].value * 100));
                LbProgressItemOptionGauage[0].text = sb.ToString();
                sb.Length = 0;

                Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_normal_hammering");
                GmHammerHitEffect.SetActive(true);
                // Once the first option is done, it falls straight into Stat2_Begin in the same
                // call, so the second gauge is revealed without waiting for another strike.
                if (nCurProgressCount <= 0)
                {
                    eSmeltStep = EEffectSmeltStep.Stat2_Begin;
                    NotifyAnimSmeltProgress();
                }

                break;

            case EEffectSmeltStep.Stat2_Begin:
                LbProgressItemOptionGauage[1].gameObject.SetActive(true);
                SpProgressItemOptionFrameImage[1].gameObject.SetActive(false);
                GmProgressUnknownMark[1].SetActive(false);

                eSmeltStep = EEffectSmeltStep.Stat2_Progress;
                // Loads the second option's strike count; its first strike comes on the next call.
                nCurProgressCount = nStatProgressCount[1];
                break;

            case EEffectSmeltStep.Stat2_Progress:
                nCurProgressCount--;

                if (nCurProgressCount <= 0)
                {
                    PgProgressItemOptionValue[1].value = SelectedItem.GetOptionGauage(1);
                }
                else
                {
                    PgProgressItemOptionValue[1].value += 0.20f;
                }

                sb.AppendFormat("{0}%", Mathf.RoundToInt(PgProgressItemOptionValue[1].value * 100));
                LbProgressItemOptionGauage[1].text = sb.ToString();
                sb.Length = 0;

                // The final strike plays the end sound and sets Finish. There is no further
                // recursion, so the machine stops here.
                if (nCurProgressCount <= 0)
                {
                    eSmeltStep = EEffectSmeltStep.Finish;
                    Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_end_hammering");
                }
                else
                {
                    Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_normal_hammering");
                }

                // The spark effect is turned on for every strike of the second option, including
                // the last one.
                GmHammerHitEffect.SetActive(true);
                break;
        }
    }

    // 강화 결과 확인
    public void OnClickResultSmeltConfirm()
    {
        // 튜토리얼
        Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();

        // Clears the gauges back to 0% and the unknown marks, then hides the gradation panel and
        // closes the result window.
        ResetSmeltUI();
        PnGradation.SetActive(false);

        Singleton_PrefabUI<PopupUI_ItemSmeltResult>.instance.CloseWindow(true);
    }

    public void NotifyAnimSmeltEnd()
    {
        // End notices before Finish are ignored, so only the end after the final strike leads to
        // the result.
        if (eSmeltStep == EEffectSmeltStep.Finish)
        {
            // Returns the smith to idle before the delayed result.
            Hero3DViewer.instance.GetModel().animation.CrossFade("Idle");

            StartCoroutine(SmeltEffectFinished());
        }
    }

    IEnumerator SmeltEffectFinished()
    {
        // Waits one second after the last strike before unlocking and showing the result.
        yield return new WaitForSeconds(1.0f);

        AckItemSmeltCompleted();
    }

    /// <summary>
    /// Unlocks buttons and clears the run flag before opening the result window.
    /// </summary>
    void AckItemSmeltCompleted()
    {
        UIButton.DisableAll = false;
        IsRunItemSmelt = false;

        // Update Result UI
        UpdateResultSmeltUI();
    }

    void UpdateResultSmeltUI()
    {
        // 튜토리얼
        Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();

        // The gradation panel returns with its centre fill as a backdrop for the result window.
        SpGradationBG.fillCenter = true;
        PnGradation.SetActive( true);

        // Opens the result window for the rewarded item; its answer goes to
        // PopupMessageBox_ItemSmeltResult.
        Singleton_PrefabUI<PopupUI_ItemSmeltResult>.instance.OpenWindow(gameObject, SelectedItem, new ResultDelegate(PopupMessageBox_ItemSmeltResult));
    }

    void PopupMessageBox_ItemSmeltResult(bool bResult)
    {
        if (bResult)
        {
            
        }
    }
}
