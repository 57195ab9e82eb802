/*
 * Hero-combine selection popup with three hero slots. MessageBox fills the first slots, selects
 * the first hero and prices the third-slot unlock by that hero's grade. The third slot stays
 * hidden behind a "plus open" placeholder. Unlocking runs as a chain: a gem check, then a confirm
 * box, a web request, the reply, a start effect and a result effect. The bIsEffecting flag blocks
 * confirm and info buttons until the chain finishes. Confirm passes true to the result delegate,
 * and the caller reads the chosen hero through selectedHeroInfo.
 */
using UnityEngine;

public class PopupMessageBox_CombineSelect : Singleton_PrefabUI<PopupMessageBox_CombineSelect>
{
    /// <summary>
    /// Fixed at three slots, and index 2 is the unlockable one. MessageBox therefore expects at
    /// most three heroes.
    /// </summary>
    private HeroItem[] HeroButtons = new HeroItem[3];
    private HeroInfo SelectedHeroInfo;

    private GameObject HeroPlusOpen;

    private UIButton BtHeroInfo3;
    private UIButton BtHeroPlusOpen;

    private UILabel LbCombineComment;

    /// <summary>
    /// Grade of the first hero passed to MessageBox. It sets the unlock price and which notice text
    /// is used.
    /// </summary>
    private int iCombineGrade;
    /// <summary>
    /// True from the successful unlock reply until the result effect finishes.
    /// </summary>
    private bool bIsEffecting;

    private GameObject HeroPlusOpenEffect;

    public HeroInfo selectedHeroInfo
    {
        get { return SelectedHeroInfo; }
        set { SelectedHeroInfo = value; }
    }
	public override void Init()
	{
        HeroButtons[0] = this.transform.FindChild("Anchor_Center/Panel/Panel_Center/HeroItemButton1").GetComponent<HeroItem>();
        HeroButtons[1] = this.transform.FindChild("Anchor_Center/Panel/Panel_Center/HeroItemButton2").GetComponent<HeroItem>();
        HeroButtons[2] = this.transform.FindChild("Anchor_Center/Panel/Panel_Center/HeroItemButton3").GetComponent<HeroItem>();

        HeroPlusOpen = this.transform.FindChild("Anchor_Center/Panel/Panel_Center/HeroPlusOpen").gameObject;
        HeroPlusOpenEffect = HeroPlusOpen.transform.FindChild("7033_Gon_UI_FX003").gameObject;

        BtHeroPlusOpen = this.transform.FindChild("Anchor_Center/Panel/Panel_Center/BtHeroPlusOpen").GetComponent<UIButton>();
        BtHeroInfo3 = this.transform.FindChild("Anchor_Center/Panel/Panel_Center/BtHeroInfo3").GetComponent<UIButton>();

        LbCombineComment = this.transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>();
	}

    /// <summary>
    /// Empty override, so the back key does not close this popup.
    /// </summary>
    public override void PressBackKey()
    {
    }

    public void MessageBox(HeroInfo[] arrHeroInfo, ResultDelegate result)
    {
        OpenWindow(result);

        for (int i = 0; i < arrHeroInfo.Length; ++i)
        {
            HeroButtons[i].SetHeroInfo(arrHeroInfo[i]);

            if (i == 0)
            {
                HeroButtons[i].SelectItem(true);
                SelectedHeroInfo = arrHeroInfo[i];
                iCombineGrade = (int)arrHeroInfo[0].Grade;
            }
            else
            {
                HeroButtons[i].SelectItem(false);
            }

            HeroButtons[i].target = base.gameObject;
        }

        // Two localized tips are joined into one format string, with the unlock gem price as
        // argument 0.
        LbCombineComment.text = string.Format(Localization.Get("HeroCombineSuccessTip") + Localization.Get("HeroCombineSuccessTip2"), GetPaymentJewel(iCombineGrade));

        bIsEffecting = false;
        // Each opening starts with the third slot hidden and its placeholder and effect shown.
        ShowHeroItem3rd(false);
    }

    public void SetHeroItem3rd(HeroInfo OpenHero)
    {
        HeroButtons[2].SetHeroInfo(OpenHero);
        HeroButtons[2].target = base.gameObject;
        HeroButtons[2].SelectItem(false);
    }

    /// <summary>
    /// Shows either the unlocked third hero with its info button, or the placeholder with its
    /// unlock button. The effect object is shown together with the placeholder.
    /// </summary>
    public void ShowHeroItem3rd(bool bOpen)
    {
        HeroButtons[2].gameObject.SetActive(bOpen);
        BtHeroInfo3.gameObject.SetActive(bOpen);
        HeroPlusOpen.gameObject.SetActive(!bOpen);
        BtHeroPlusOpen.gameObject.SetActive(!bOpen);

        if (HeroPlusOpenEffect.activeSelf == bOpen)
        {
            HeroPlusOpenEffect.SetActive(!bOpen);
        }

    }

    public void OnClick_HeroItem(GameObject Clicked)
    {
        if (Clicked == null)
            return;

        // Inactive slots are skipped, so a hidden third slot is never selected or deselected.
        for (int i = 0; i < HeroButtons.Length; ++i)
        {
            if (HeroButtons[i].gameObject.activeSelf == false)
                continue;

            if (HeroButtons[i].gameObject == Clicked)
            {
                HeroButtons[i].SendMessage("SelectItem", true);
            }
            else
            {
                HeroButtons[i].SendMessage("SelectItem", false);
            }
        }

        // Reads the hero info from the clicked object, so it must carry a HeroItem.
        SelectedHeroInfo = Clicked.GetComponent<HeroItem>().GetHeroInfo();

        // During the tutorial, a hero pick advances it one step.
        if(PopupUI_Tutorial2.bStartingNow == true)
        {
            Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
        }
    }

    public void OnClick_Confirm()
    {
        if (bIsEffecting)
            return;

        // Deactivates the window directly and calls um itself with true, without going through
        // CloseWindow.
        this.gameObject.SetActive(false);        

        if (um != null)
            um(true);
    }

    public void OnClickViewInfoHero1()
    {
        if (bIsEffecting)
            return;

        // Each info button looks up its slot's resource by ResID and opens the info view only when
        // the resource exists. The three handlers differ only in slot index.
        ResCreature data = ResouceManager.instance.GetRes(HeroButtons[0].GetHeroInfo().ResID);
        if (data != null)
        {
            Singleton_PrefabUI<PopupUI_SimpleMonsterInfoView>.instance.OpenWindow(data, 1, null);
        }
    }

    public void OnClickViewInfoHero2()
    {
        if (bIsEffecting)
            return;

        ResCreature data = ResouceManager.instance.GetRes(HeroButtons[1].GetHeroInfo().ResID);
        if (data != null)
        {
            Singleton_PrefabUI<PopupUI_SimpleMonsterInfoView>.instance.OpenWindow(data, 1, null);
        }
    }

    public void OnClickViewInfoHero3()
    {
        if (bIsEffecting)
            return;

        ResCreature data = ResouceManager.instance.GetRes(HeroButtons[2].GetHeroInfo().ResID);
        if (data != null)
        {
            Singleton_PrefabUI<PopupUI_SimpleMonsterInfoView>.instance.OpenWindow(data, 1, null);
        }
    }

    public void OnClickPlusOpen()
    {
        // The gem count is stored as a string and parsed on each check. If the player has fewer
        // gems than the grade's price, an error is shown and no confirmation is asked.
        if (int.Parse(Singleton<AccountInfo>.instance.Account.Gem) < GetPaymentJewel(iCombineGrade))
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorLowJewel2"), null);
            return;
        }
        // Grades above 5 use a different notice text. Both texts get the same price.
        if (iCombineGrade > 5)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, string.Format(Localization.Get("NoticePlusOpen2"), GetPaymentJewel(iCombineGrade)), CallbackPlusOpenComfirm);
        }
        else
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, string.Format(Localization.Get("NoticePlusOpen1"), GetPaymentJewel(iCombineGrade)), CallbackPlusOpenComfirm);
        }
    }

    /// <summary>
    /// Only a positive answer to the confirm box sends the request.
    /// </summary>
    public void CallbackPlusOpenComfirm(bool bResult)
    {
        if (bResult)
        {
            RequestPlusOpen();
        }
    }

    private void RequestPlusOpen()
    {
        WebProtocol_HeroCombine_OpenLastHero ptcCombine = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroCombine_OpenLastHero)) as WebProtocol_HeroCombine_OpenLastHero;
        if (ptcCombine != null)
        {
            // One handler receives both the success and the failure callbacks and branches on the
            // error code.
            ptcCombine.Request(Ack_RequestPlusOpen, Ack_RequestPlusOpen);
        }
        else
        {
			// With no protocol instance, -1 is reported, and the handler ignores any nonzero code.
			Ack_RequestPlusOpen(-1);
        }
    }

    private void Ack_RequestPlusOpen(int iError)
    {
        if (iError == 0)
        {
            WebProtocol_HeroCombine_OpenLastHero ptcCombine = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroCombine_OpenLastHero)) as WebProtocol_HeroCombine_OpenLastHero;
            if (ptcCombine != null)
            {
                // Builds a local record for the unlocked hero from the reply's hero id, with UID
                // "2", level 1, enchant 0 and the grade from its resource. It goes into slot 3
                // while that slot is still hidden.
                HeroInfo openHero = new HeroInfo();
                openHero.ResID = int.Parse(ptcCombine.OpenHeroID);
                openHero.UID = 2.ToString();
                openHero.Level = 1;
                openHero.Enchant = 0;
                openHero.Grade = ResouceManager.instance.GetRes(openHero.ResID).Grade;

                SetHeroItem3rd(openHero);
            }

            // Set before the effect starts, so confirm and info clicks are refused until
            // Callback_PlusOpenResult clears it.
            bIsEffecting = true;
            Transform parentJewelIcon = HeroPlusOpen.transform.FindChild("QuestionIcon");
            Singleton<UIEffectManager>.instance.PlayParentCallBack(UIEffectManager.EUIEffect.VFX_UIGacha_GachaStart, parentJewelIcon, 2.0f, Callback_PlusOpenEffect);
            Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_shop_heroprocess");
        }
    }

    public void Callback_PlusOpenEffect(bool bResult)
    {
        // The third hero is revealed only when the start effect reports true. The comment then
        // drops the price line and keeps the first tip alone.
        if (bResult)
        {
            Singleton<SoundManager>.instance.Active(null, "Sound_Ui_combat_heroget");

            Transform parentGem = HeroButtons[2].transform;
            Singleton<UIEffectManager>.instance.PlayParentCallBack(UIEffectManager.EUIEffect.VFX_UIGacha_GachaResult, parentGem, 2.0f, Callback_PlusOpenResult);
            ShowHeroItem3rd(true);

            LbCombineComment.text = Localization.Get("HeroCombineSuccessTip");
        }
    }

    public void Callback_PlusOpenResult(bool bResult)
    {
        // Clears the effecting flag whatever bResult is, which re-enables confirm and info
        // buttons.
        Singleton<UIEffectManager>.instance.DisableEffect(UIEffectManager.EUIEffect.VFX_UIGacha_GachaResult);

        bIsEffecting = false;
    }

    /// <summary>
    /// Price comes from the resource tables by grade.
    /// </summary>
    public int GetPaymentJewel(int grade)
    {
        return ResouceManager.instance.GetHeroPlusOpenPrice(grade);
    }
}
