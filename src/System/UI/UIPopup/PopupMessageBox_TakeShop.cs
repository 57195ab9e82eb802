/*
 * Runs the reveal popup shown after a shop lottery purchase, showing the bought heroes or items
 * one at a time. The caller fills hInfos or items and then calls OpenMessageBox, which sets the
 * remaining counts, the gauge display and the idle summon effect. Each OK press goes through
 * OnClose; that either plays the summon effects (SummonEffectStart, then SummonEffectReadyEnd,
 * then EffectResult) or calls EffectResult at once when animation is turned off. EffectResult
 * reveals the next entry through SetHero or SetItem, and closes the window once both counts reach
 * zero. OnClickOpenAll passes everything still held to PopupUI_ShowAllShopBuy and closes without
 * revealing.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupMessageBox_TakeShop : Singleton_PrefabUI<PopupMessageBox_TakeShop>
{
    /// <summary>
    /// Set while a summon effect plays so that OnClose ignores presses until EffectResult clears
    /// it.
    /// </summary>
    bool bIsEffecting = false;
    /// <summary>
    /// Nothing in this class adds to these lists, so they must be filled before OpenMessageBox
    /// reads their counts. Heroes take priority over items, and both are cleared on close.
    /// </summary>
    public List<HeroInfo> hInfos = new List<HeroInfo>();
    public List<ItemRes> items = new List<ItemRes>();
    UITextListChat.EMsgSystem GetLocate;
    /// <summary>
    /// Entries not yet revealed; each count is also one past the index of the next entry shown, so
    /// reveals run from the end of the list back to index 0.
    /// </summary>
    int HeroSkipCount = 0;
    int ItemSkipCount = 0;


    Transform ResultGet;



    // 영웅
    GameObject TextureHero;
    UILabel LbGetHeroName;
    GameObject Go_HeroInfo;
    UISprite SP_OnlyEnchant;
    UISprite SP_HeroGrade;

    // 아이템
    GameObject ItemObject;
    UISprite SpItemGrade;
    UISprite SpItemIcon;
    UISprite SpGradeBG;
    UISprite SpItemType;
    UILabel LbItemName;

    // 공통
    UILabel LbHeroCount;
    UILabel LbGetTitle;
    UILabel LbDesc;

    UILabel LbOpenOne;
    GameObject BT_OpenAll;

    WebProtocol_ShopListGet ListPtc;
    GameObject GmSummonRoomIdleEffect = null;

    /// <summary>
    /// Local gauge values that the reveals raise one step at a time, starting from the value stored
    /// before this purchase.
    /// </summary>
    int CurrentHeroGuage;
    int CurrentItemGuage;

    /// <summary>
    /// When true the summon effects are skipped; the value is kept in the NoneShopAnimation player
    /// pref.
    /// </summary>
    bool bNoneAnimation;
    /// <summary>
    /// Only when true do SetHero and SetItem add each entry's grade amount to the gauge.
    /// </summary>
    bool bAddGuage;

    /// <summary>
    /// Caches child widgets from the prefab hierarchy by path and starts hidden, so any renamed
    /// child breaks this lookup.
    /// </summary>
    public override void Init()
    {
        ResultGet = transform.FindChild("Anchor_Center/ResultGet");
        LbGetTitle = ResultGet.transform.FindChild("LB_GetTitle").GetComponent<UILabel>();
        LbDesc = ResultGet.transform.FindChild("LB_GetMessage").GetComponent<UILabel>();
        LbOpenOne = ResultGet.transform.FindChild("BT_ResultGetOK/Label").GetComponent<UILabel>();
        BT_OpenAll = ResultGet.transform.FindChild("BT_OpenAll").gameObject;
        GameObject HeroObj = ResultGet.FindChild("PN_Hero3DView").gameObject;
        LbHeroCount = HeroObj.transform.FindChild("LbCount").GetComponent<UILabel>();
        TextureHero = HeroObj.transform.FindChild("RenderTexture").gameObject;
        Go_HeroInfo = HeroObj.transform.FindChild("HeroInfo").gameObject;
        LbGetHeroName = Go_HeroInfo.transform.FindChild("LB_HeroName").GetComponent<UILabel>();
        SP_HeroGrade = Go_HeroInfo.transform.FindChild("SP_HeroGrade").GetComponent<UISprite>();
        SP_OnlyEnchant = Go_HeroInfo.transform.FindChild("SP_OnlyEnchant").GetComponent<UISprite>();


        ItemObject = HeroObj.transform.FindChild("EqItem").gameObject;
        SpItemGrade = ItemObject.transform.FindChild("ItemStar").GetComponent<UISprite>();
        SpItemIcon = ItemObject.transform.FindChild("SP_EqItem").GetComponent<UISprite>();
        SpGradeBG = ItemObject.transform.FindChild("SP_GradeBG").GetComponent<UISprite>();
        SpItemType = ItemObject.transform.FindChild("SP_ItemType").GetComponent<UISprite>();
        LbItemName = ItemObject.transform.FindChild("LB_EqItemName").GetComponent<UILabel>();

        gameObject.SetActive(false);
    }

    public override void PressBackKey()
    {
        this.OnClose();
    }


    /// <summary>
    /// The key is created with 0 on first use, so animation starts enabled.
    /// </summary>
    public void OpenMessageBox(ResultDelegate result = null, UITextListChat.EMsgSystem InGetLocate = UITextListChat.EMsgSystem.None, bool bInAddGuage = false)
    {
        base.OpenWindow(result);

        if (!PlayerPrefs.HasKey("NoneShopAnimation")) PlayerPrefs.SetInt("NoneShopAnimation", 0);

        bNoneAnimation = PlayerPrefs.GetInt("NoneShopAnimation") > 0;

        {
            UISprite UISP = ResultGet.transform.FindChild("Bt_TurnOff/Background").GetComponent<UISprite>();
            if (bNoneAnimation) UISP.spriteName = "check";
            else UISP.spriteName = "checkpanel";
        }

        bAddGuage = bInAddGuage;
        GetLocate = InGetLocate;
        // CurrentHeroGuage and CurrentItemGuage take the stored gauges before the branch below
        // replaces the stored value with the purchase response's gauge. The display therefore
        // starts from the old value and climbs as entries are revealed.
        ListPtc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ShopListGet)) as WebProtocol_ShopListGet;


        CurrentHeroGuage = ListPtc.LotteryHeroGuage;
        CurrentItemGuage = ListPtc.LotteryItemGuage;

        LbOpenOne.text = Localization.Get("OpenShopOne");
        BT_OpenAll.SetActive(true);

        WebProtocol_ShopBuy Wp = (WebProtocol_ShopBuy)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ShopBuy));

        if (hInfos.Count > 0)
        {
            ListPtc.LotteryHeroGuage = Wp.CurrentGuage;
            // With 3 heroes the counter starts at "3 / 3"; UpdateGuage(true) shows the gauge
            // before anything is added.
            HeroSkipCount = hInfos.Count;
            UpdateGuage(true);

            LbHeroCount.text = string.Format("{0} / {1}", HeroSkipCount, hInfos.Count);
            LbGetTitle.text = Localization.Get("MissionResultGetHeroTitle");
            LbDesc.text = Localization.Get("ShopBuyHeroDesc");

        }
        else if (items.Count > 0)
        {
            ListPtc.LotteryItemGuage = Wp.CurrentGuage;
            ItemSkipCount = items.Count;
            UpdateGuage(false);

            LbHeroCount.text = string.Format("{0} / {1}", ItemSkipCount, items.Count);
            LbGetTitle.text = Localization.Get("MissionResultGetItemTitle");
            LbDesc.text = Localization.Get("ShopBuyItemDesc");

        }
        else
        {
            // Neither list has entries, so there is nothing to reveal and the window closes with a
            // false result.
            CloseWindow(false);
        }

        if (!TextureHero.activeSelf) TextureHero.SetActive(true);
        ResetSummonModel();

        SummonReadyEffect(true);

        if (PopupUI_Tutorial.IsTutorial())
        {
            Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
        }
    }

    /// <summary>
    /// Loads a fixed model and places it at a hard-coded offset and angle; both the idle effect and
    /// the summon effects attach to this model.
    /// </summary>
    void ResetSummonModel()
    {
        Hero3DViewer.instance.SetModel(19105);
        GameObject ModelClone = Hero3DViewer.instance.GetModel();
        if (ModelClone != null)
        {
            ModelClone.transform.localPosition = new Vector3(1f, -3f, -53f);
            ModelClone.transform.localRotation = Quaternion.Euler(14f, 47f, 16f);
        }
    }

    /// <summary>
    /// Fetches effect 7032 on first use and keeps it inactive. A true argument attaches it at the
    /// model's origin and shows it; a false argument detaches and hides it if it is active. Returns
    /// false only when the effect could not be obtained.
    /// </summary>
    bool SummonReadyEffect(bool InReadyState)
    {
        if (GmSummonRoomIdleEffect == null)
        {
            GmSummonRoomIdleEffect = Singleton<UIEffectManager>.instance.GetEffect(7032, true);
            if (GmSummonRoomIdleEffect != null)
            {
                GmSummonRoomIdleEffect.SetActive(false);
            }
        }

        if (GmSummonRoomIdleEffect != null)
        {
            if (InReadyState)
            {
                Transform tModelTransform = Hero3DViewer.instance.GetModel().transform;                
                GmSummonRoomIdleEffect.transform.parent = tModelTransform;
                GmSummonRoomIdleEffect.transform.localPosition = Vector3.zero;
                GmSummonRoomIdleEffect.transform.localRotation = Quaternion.Euler(0, 0, 0);
                GmSummonRoomIdleEffect.SetActive(true);
            }
            else
            {
                if (GmSummonRoomIdleEffect.activeSelf)
                {
                    GmSummonRoomIdleEffect.transform.parent = null;
                    GmSummonRoomIdleEffect.SetActive(false);
                }
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    void SummonEffectStart()
    {
        if (!TextureHero.activeSelf) TextureHero.SetActive(true);
        Go_HeroInfo.SetActive(false);
        ItemObject.SetActive(false);
        // With animation on, the reveal waits for two chained effect callbacks; with it off,
        // EffectResult runs at once.
        if (!bNoneAnimation)
        {
            Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_summon");
            bIsEffecting = true;

            ResetSummonModel();

            if (SummonReadyEffect(true))
            {
                // The idle copy is hidden before the timed 7032 effect plays for 1.5 seconds,
                // which then calls SummonEffectReadyEnd.
                GmSummonRoomIdleEffect.SetActive(false);
                Transform tModelTransform = Hero3DViewer.instance.GetModel().transform;
                Singleton<UIEffectManager>.instance.PlayParentCallBack(7032, tModelTransform, 1.5f, SummonEffectReadyEnd);
            }
            else
            {
                // No effect was available, so the flag is cleared to let the next press through.
                bIsEffecting = false;
            }
        }
        else
        {
            EffectResult(true);
        }
    }

    /// <summary>
    /// Second stage: the idle effect is removed and effect 7030 plays for 2 seconds on the model,
    /// then calls EffectResult to reveal the entry.
    /// </summary>
    void SummonEffectReadyEnd(bool bResult)
    {
        SummonReadyEffect(false);

        GameObject EffectObj = Singleton<UIEffectManager>.instance.GetEffect(7030, true);

        if (EffectObj != null)
        {
            EffectObj.SetActive(false);
            Transform ParentTransform = Hero3DViewer.instance.GetModel().transform;
            Singleton<UIEffectManager>.instance.PlayParentCallBack(7030, ParentTransform, 2f, EffectResult);
            EffectObj.transform.parent = ParentTransform;
            EffectObj.transform.localPosition = Vector3.zero;
            EffectObj.transform.localRotation = Quaternion.Euler(0, 0, 0);
        }
    }

    void SetHero(HeroInfo hInfo)
    {
        ItemObject.SetActive(false);
        Go_HeroInfo.SetActive(true);
        // Enchant-only heroes show their icon sprite in place of the 3D render texture.
        if (hInfo.IsOnlyEnchant)
        {
            ResCreature tempres = ResouceManager.instance.GetRes(hInfo.ResID);
            if (tempres != null)
            {
                SP_OnlyEnchant.spriteName = tempres.IconName;
            }
            TextureHero.SetActive(false);
        }
        else
        {
            TextureHero.SetActive(true);
        }

        Hero3DViewer.instance.SetModel(hInfo.ResID, 7009, hInfo.Is2ndTranscend);
        ResCreature res = ResouceManager.instance.GetRes(hInfo.ResID);

        LbGetHeroName.text = res.GetHeroName(hInfo.Transcend);
        SP_HeroGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby((int)hInfo.Grade, hInfo.Is2ndTranscend);

        // The hero's grade indexes LotteryGuage directly; a grade at or past the array length adds
        // nothing.
        if (bAddGuage)
        {
            if ((int)hInfo.Grade < ResouceManager.instance.LotteryGuage.Length)
            {
                int nAdd = ResouceManager.instance.LotteryGuage[(int)hInfo.Grade];
                if (nAdd > 0)
                {
                    CurrentHeroGuage += nAdd;
                    UpdateGuage(true);
                }
            }
        }

        // Sharing needs a message source: a grade above Legend opens the share request, and a
        // grade above Hero also posts a chat system message with the ResID.
        if (GetLocate != UITextListChat.EMsgSystem.None && hInfo.Grade > Hero.EGrade.Legend)
        {
            Singleton_PrefabUI<PopupMessageBox_FBRequest>.instance.OpenWindow(PopupMessageBox_FBRequest.EFBRequestType.HeroGet, hInfo.ResID);
            if (hInfo.Grade > Hero.EGrade.Hero)
            {
                Singleton_PrefabUI<PopupUI_Chat>.instance.SendSystemMsg(GetLocate, hInfo.ResID.ToString());
            }
        }
    }
    void SetItem(ItemRes res)
    {
        TextureHero.SetActive(false);
        Go_HeroInfo.SetActive(false);
        ItemObject.SetActive(true);

        SpItemIcon.spriteName = res.ItemIconName;
        LbItemName.text = res.ItemName;

        // Item types not listed here leave the type sprite from the previous reveal.
        switch (res.ItemType)
        {
            case ItemRes.EItemType.Weapon:
                SpItemType.spriteName = "Icon_Item_Weapon";
                break;
            case ItemRes.EItemType.Armor:
                SpItemType.spriteName = "Icon_Item_Armor";
                break;
            case ItemRes.EItemType.Acces:
                SpItemType.spriteName = "Icon_Item_Access";
                break;
        }

        // Item amounts sit 7 slots after the hero amounts, so item grade 3 reads LotteryGuage[10].
        int nResGetIndex = (int)res.ItemGrade + 7;
        if (bAddGuage && nResGetIndex < ResouceManager.instance.LotteryGuage.Length)
        {

            int nAdd = ResouceManager.instance.LotteryGuage[nResGetIndex];

            if (nAdd > 0)
            {
                CurrentItemGuage += nAdd;
                UpdateGuage(false);
            }
        }

        // For grade 3 this gives "Hero_base03".
        SpGradeBG.spriteName = string.Format("Hero_base0{0}", (int)res.ItemGrade);
        SpItemGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby((int)res.ItemGrade);

        if (GetLocate != UITextListChat.EMsgSystem.None && res.ItemGrade > Hero.EGrade.Legend)
        {
            Singleton_PrefabUI<PopupMessageBox_FBRequest>.instance.OpenWindow(PopupMessageBox_FBRequest.EFBRequestType.ItemGet, res.ItemID);
            if (res.ItemGrade > Hero.EGrade.Hero)
            {
                Singleton_PrefabUI<PopupUI_Chat>.instance.SendSystemMsg(GetLocate, res.ItemID.ToString());
            }
        }
    }

    /// <summary>
    /// Called for the OK button and the back key; when nothing is left to reveal it goes straight
    /// to EffectResult, which closes the window.
    /// </summary>
    public void OnClose()
    {
        if (bIsEffecting) return;

        if (HeroSkipCount > 0 || ItemSkipCount > 0) SummonEffectStart();
        else EffectResult(true);
    }

    /// <summary>
    /// A false result from an effect callback leaves the state as it is.
    /// </summary>
    void EffectResult(bool bResult)
    {
        if (!bResult) return;

        if (HeroSkipCount > 0)
        {
            Singleton<SoundManager>.instance.Active(null, "Sound_Ui_combat_heroget");
            Singleton<UIEffectManager>.instance.PlayLight();

            // Decrements first and then indexes, so 3 heroes show hInfos[2], [1], [0] with labels
            // "2 / 3", "1 / 3", "0 / 3". At 0 the button becomes Confirm and the next press
            // closes.
            --HeroSkipCount;
            SetHero(hInfos[HeroSkipCount]);
            LbHeroCount.text = string.Format("{0} / {1}", HeroSkipCount, hInfos.Count);
            bIsEffecting = false;
            if (HeroSkipCount < 1)
            {
                BT_OpenAll.SetActive(false);
                LbOpenOne.text = Localization.Get("Confirm");
            }
            else
            {
                LbOpenOne.text = Localization.Get("OpenShopOne");
            }

            if (PopupUI_Tutorial.IsTutorial())
            {
                Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
            }
        }
        else if (ItemSkipCount > 0)
        {
            Singleton<SoundManager>.instance.Active(null, "Sound_Ui_combat_heroget");
            Singleton<UIEffectManager>.instance.PlayLight();

            --ItemSkipCount;
            SetItem(items[ItemSkipCount]);
            LbHeroCount.text = string.Format("{0} / {1}", ItemSkipCount, items.Count);
            bIsEffecting = false;
            if (ItemSkipCount < 1)
            {
                BT_OpenAll.SetActive(false);
                LbOpenOne.text = Localization.Get("Confirm");
            } else
            {
                LbOpenOne.text = Localization.Get("OpenShopOne");
            }
        }
        else
        {
            // Both counts are zero: the lists are cleared and the effect reference is dropped so
            // the next open fetches a new one.
            WebProtocol_ShopListGet Wp_Shop = (WebProtocol_ShopListGet)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ShopListGet));

            Go_HeroInfo.SetActive(false);
            ItemObject.SetActive(false);

            hInfos.Clear();
            items.Clear();

            GmSummonRoomIdleEffect = null;

            CloseWindow(true);
            bIsEffecting = false;
        }
    }

    /// <summary>
    /// Index 0 holds the hero gauge maximum and index 7 the item maximum. When the value reaches
    /// the maximum, one maximum is subtracted and a notice is shown. For example, with a maximum of
    /// 100, a value of 95 plus 10 becomes 5 and the fill is 0.05.
    /// </summary>
    void UpdateGuage(bool bHero)
    {
        string str = string.Empty;
        int nMax = 0;
        float fPre = 0f;

        if (bHero)
        {
            nMax = ResouceManager.instance.LotteryGuage[0];

            if (nMax <= CurrentHeroGuage)
            {
                CurrentHeroGuage -= nMax;
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ShopHeroGuageComplete"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            }

            str = string.Format(Localization.Get("ShopBuyHeroGuage"), CurrentHeroGuage, nMax);
            fPre = (float)CurrentHeroGuage / (float)nMax;
        }
        else
        {
            nMax = ResouceManager.instance.LotteryGuage[7];

            if (nMax <= CurrentItemGuage)
            {
                CurrentItemGuage -= nMax;
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ShopItemGuageComplete"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            }

            str = string.Format(Localization.Get("ShopBuyItemGuage"), CurrentItemGuage, nMax);
            fPre = (float)CurrentItemGuage / (float)nMax;
        }

        ResultGet.FindChild("LotteryGuage/Guage").GetComponent<UISprite>().fillAmount = fPre;
        ResultGet.FindChild("LotteryGuage/LbPer").GetComponent<UILabel>().text = str;



    }

    public void OnClickAnimation()
    {
        bNoneAnimation = !bNoneAnimation;

        // GetHashCode on a bool returns 1 for true and 0 for false, which matches the
        // greater-than-zero check in OpenMessageBox.
        PlayerPrefs.SetInt("NoneShopAnimation", bNoneAnimation.GetHashCode());

        UISprite UISP = ResultGet.transform.FindChild("Bt_TurnOff/Background").GetComponent<UISprite>();
        if (bNoneAnimation) UISP.spriteName = "check";
        else UISP.spriteName = "checkpanel";
    }

    public void OnClickOpenAll()
    {
        for (int i = 0; i < hInfos.Count; ++i)
        {
            Singleton_PrefabUI<PopupUI_ShowAllShopBuy>.instance.AddHero(hInfos[i]);
        }

        for (int i = 0; i < items.Count; ++i)
        {
            Singleton_PrefabUI<PopupUI_ShowAllShopBuy>.instance.AddItem(items[i]);
        }

        // The remaining counts are passed before they are reset to zero below, so the show-all
        // popup knows how many entries are still unrevealed.
        Singleton_PrefabUI<PopupUI_ShowAllShopBuy>.instance.OpenMessageBox(HeroSkipCount, ItemSkipCount, GetLocate);
        if (GmSummonRoomIdleEffect != null && GmSummonRoomIdleEffect.activeSelf)
        {
            GmSummonRoomIdleEffect.SetActive(false);
        }
        Go_HeroInfo.SetActive(false);
        ItemObject.SetActive(false);

        hInfos.Clear();
        items.Clear();
        GmSummonRoomIdleEffect = null;

        bIsEffecting = false;
        HeroSkipCount = 0;
        ItemSkipCount = 0;

        base.CloseWindow(false);
    }
}
