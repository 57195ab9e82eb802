/*
 * Displays the results of a shop purchase in eleven fixed slots. Callers queue heroes and items
 * with AddHero and AddItem, then call OpenMessageBox. That call sorts both lists, fills slots with
 * heroes first and items after, draws the lottery gauge, and for high grades sends chat notices
 * and opens a share request. OnClose empties the queues, so each purchase must be queued again
 * after closing.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class PopupUI_ShowAllShopBuy : Singleton_PrefabUI<PopupUI_ShowAllShopBuy>
{
    /// <summary>
    /// Widget references of one result slot; a slot shows either the hero icon or the item icon,
    /// never both.
    /// </summary>
    struct SShopObject
    {
        public UISprite SpHeroIcon;
        public UISprite SpItemIcon;
        public UISprite SpGrade;
        public UILabel LbName;
    }

    UILabel LbDesc;

    public List<HeroInfo> heros = new List<HeroInfo>();
    public List<ItemRes> items = new List<ItemRes>();
    List<SShopObject> ShopObjects = new List<SShopObject>();
    /// <summary>
    /// The skip counts are inclusive sorted-position limits for the notice checks: a hero skip
    /// count of 2 checks heroes at positions 0, 1 and 2.
    /// </summary>
    int HeroSkipCount = 0;
    int ItemSkipCount = 0;

    public override void Init()
    {
        UIAnchor[] uiAnchors = gameObject.GetComponentsInChildren<UIAnchor>();

        GameObject uiCamera = GameObject.FindGameObjectWithTag("UICamera");
        if (uiCamera != null)
        {
            gameObject.transform.parent = uiCamera.transform;
            NGUITools.SetLayer(gameObject, uiCamera.layer);
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.localRotation = Quaternion.identity;
            gameObject.transform.localScale = Vector3.one;

            for (int i = 0; i < uiAnchors.Length; ++i)
            {
                uiAnchors[i].uiCamera = uiCamera.GetComponent<Camera>();
            }
        }

        Utility.Game.stringBuilder.Length = 0;
        Transform ShopItemList = base.transform.FindChild("Anchor_Center/Panel/BodyCenter");
        // Slots are named with two-digit padding, so i = 3 looks up "ShowAllShopItem03". The
        // shared builder is reset after each lookup because AppendFormat appends.
        for (int i = 0; i < 11; ++i)
        {
            SShopObject sObject = new SShopObject();
            Utility.Game.stringBuilder.AppendFormat("ShowAllShopItem{0:D2}", i);
            Transform trItem = ShopItemList.FindChild(Utility.Game.stringBuilder.ToString());
            Utility.Game.stringBuilder.Length = 0;

            sObject.SpHeroIcon = trItem.FindChild("SpHeroIcon").GetComponent<UISprite>();
            sObject.SpItemIcon = trItem.FindChild("SpItemIcon").GetComponent<UISprite>();
            sObject.LbName = trItem.FindChild("LbName").GetComponent<UILabel>();
            sObject.SpGrade = trItem.FindChild("SpGrade").GetComponent<UISprite>();
            ShopObjects.Add(sObject);
        }

        LbDesc = base.transform.FindChild("Anchor_Center/Panel/LbBottomDesc").GetComponent<UILabel>();
    }

    public override void PressBackKey()
    {
        OnClose();
    }

    public void AddHero(HeroInfo hInfo)
    {
        heros.Add(hInfo);
    }
    public void AddItem(ItemRes item)
    {
        items.Add(item);
    }

    /// <summary>
    /// Re-enables all buttons before showing the popup.
    /// </summary>
    public void OpenMessageBox(int InHeroSkipCount, int InItemSkipCount, UITextListChat.EMsgSystem InGetLocate = UITextListChat.EMsgSystem.None)
    {
        UIButton.DisableAll = false;

        if (!gameObject.activeSelf)
            gameObject.SetActive(true);
        HeroSkipCount = InHeroSkipCount;
        ItemSkipCount = InItemSkipCount;

        Singleton<UIEffectManager>.instance.PlayLight();
        
        // Both sorts are ascending, so lower grades fill the first slots and the highest grades
        // appear last.
        heros.Sort(HeroSortDelegate);
        items.Sort(ItemSortDelegate);

        WebProtocol_ShopBuy web = (WebProtocol_ShopBuy)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ShopBuy));
        float fGuage = 0f;
        // With any hero in the purchase the gauge uses LotteryGuage[0], otherwise LotteryGuage[7].
        // The fill is the current gauge over that maximum: 30 of 100 gives 0.3.
        if (heros.Count > 0)
        {
            fGuage = ResouceManager.instance.LotteryGuage[0];
            transform.FindChild("Anchor_Center/Panel/LotteryGuage/LbPer").GetComponent<UILabel>().text = string.Format(Localization.Get("ShopBuyHeroGuage"), web.CurrentGuage, fGuage);
            LbDesc.text = Localization.Get("ShopBuyHeroDesc");
        }
        else
        {
            fGuage = ResouceManager.instance.LotteryGuage[7];
            transform.FindChild("Anchor_Center/Panel/LotteryGuage/LbPer").GetComponent<UILabel>().text = string.Format(Localization.Get("ShopBuyItemGuage"), web.CurrentGuage, fGuage);
            LbDesc.text = Localization.Get("ShopBuyItemDesc");
        }
        transform.FindChild("Anchor_Center/Panel/LotteryGuage/Guage").GetComponent<UISprite>().fillAmount = (web.CurrentGuage / fGuage);


        int iHeroSpecialIndex = 0;
        int iHeroSpecialCount = 0;
        int iIndex = 0;
        // iIndex is shared by the hero and item loops, so items continue where heroes stopped.
        // Once all eleven slots are used, continue also skips the notice checks for the remaining
        // entries.
        for(int i=0; i<heros.Count; ++i)
        {
            if (ShopObjects.Count <= iIndex)
                continue;

            if (!ShopObjects[iIndex].SpGrade.gameObject.activeSelf)
                ShopObjects[iIndex].SpGrade.gameObject.SetActive(true);
            ShopObjects[iIndex].SpGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby((int)heros[i].Grade, heros[i].Is2ndTranscend);

            ResCreature res = ResouceManager.instance.GetRes(heros[i].ResID);

            if (!ShopObjects[iIndex].LbName.gameObject.activeSelf)
                ShopObjects[iIndex].LbName.gameObject.SetActive(true);
            ShopObjects[iIndex].LbName.text = res.GetHeroName(heros[i].Transcend);

            if (!ShopObjects[iIndex].SpHeroIcon.gameObject.activeSelf)
                ShopObjects[iIndex].SpHeroIcon.gameObject.SetActive(true);
            ShopObjects[iIndex].SpHeroIcon.spriteName = res.IconName;

            if (ShopObjects[iIndex].SpItemIcon.gameObject.activeSelf)
                ShopObjects[iIndex].SpItemIcon.gameObject.SetActive(false);
            ShopObjects[iIndex].SpHeroIcon.transform.FindChild("SpClass").GetComponent<UISprite>().spriteName = Utility.Game.GetClassIconName(res.Class);

            ++iIndex;

            // Notices only apply when a chat channel was given. Grade above 4 counts toward the
            // share request and keeps the last such ResID; grade above 5 also posts a chat system
            // message.
            if (i <= HeroSkipCount && InGetLocate != UITextListChat.EMsgSystem.None)
            {
                if (heros[i].Grade > 4)
                {
                    ++iHeroSpecialCount;
                    iHeroSpecialIndex = heros[i].ResID;
                }

                if (heros[i].Grade > 5)
                {
                    Singleton_PrefabUI<PopupUI_Chat>.instance.SendSystemMsg(InGetLocate, heros[i].ResID.ToString());
                }
            }
        }
        // Two or more qualifying heroes open the "get all" request with the last ResID and the
        // count; exactly one opens the single request.
        if (iHeroSpecialCount > 1)
            Singleton_PrefabUI<PopupMessageBox_FBRequest>.instance.OpenWindow(PopupMessageBox_FBRequest.EFBRequestType.HeroGetAll, new int[2] { iHeroSpecialIndex, iHeroSpecialCount });
        else if(iHeroSpecialCount > 0)
            Singleton_PrefabUI<PopupMessageBox_FBRequest>.instance.OpenWindow(PopupMessageBox_FBRequest.EFBRequestType.HeroGet, new int[2] { iHeroSpecialIndex, iHeroSpecialCount });

        // Counters are reset so item notices are counted separately from hero notices.
        iHeroSpecialIndex = 0;
        iHeroSpecialCount = 0;
        for (int i = 0; i < items.Count; ++i)
        {
            if (ShopObjects.Count <= iIndex)
                continue;

            if (!ShopObjects[iIndex].SpGrade.gameObject.activeSelf)
                ShopObjects[iIndex].SpGrade.gameObject.SetActive(true);
            ShopObjects[iIndex].SpGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby((int)items[i].ItemGrade, false);

            if (!ShopObjects[iIndex].LbName.gameObject.activeSelf)
                ShopObjects[iIndex].LbName.gameObject.SetActive(true);
            ShopObjects[iIndex].LbName.text = items[i].ItemName;

            if (ShopObjects[iIndex].SpHeroIcon.gameObject.activeSelf)
                ShopObjects[iIndex].SpHeroIcon.gameObject.SetActive(false);

            if (!ShopObjects[iIndex].SpItemIcon.gameObject.activeSelf)
                ShopObjects[iIndex].SpItemIcon.gameObject.SetActive(true);
            ShopObjects[iIndex].SpItemIcon.spriteName = items[i].ItemIconName;

            // The background sprite name is "Hero_base0" followed by the grade number.
            ShopObjects[iIndex].SpItemIcon.transform.FindChild("SpGradeBG").GetComponent<UISprite>().spriteName = string.Format("Hero_base0{0}", (int)items[i].ItemGrade);

            UISprite spItemImgType = ShopObjects[iIndex].SpItemIcon.transform.FindChild("SpClass").GetComponent<UISprite>();
            // Item types other than weapon, armor and accessory leave the class sprite as it was.
            switch (items[i].ItemType)
            {
                case ItemRes.EItemType.Weapon:
                    spItemImgType.spriteName = "Icon_Item_Weapon";
                    break;
                case ItemRes.EItemType.Armor:
                    spItemImgType.spriteName = "Icon_Item_Armor";
                    break;
                case ItemRes.EItemType.Acces:
                    spItemImgType.spriteName = "Icon_Item_Access";
                    break;
            }
            
            ++iIndex;

            if (i <= ItemSkipCount && InGetLocate != UITextListChat.EMsgSystem.None)
            {
                if (items[i].ItemGrade > 4)
                {
                    ++iHeroSpecialCount;
                    iHeroSpecialIndex = items[i].ItemID;
                }
                if (items[i].ItemGrade > 5)
                {
                    Singleton_PrefabUI<PopupUI_Chat>.instance.SendSystemMsg(InGetLocate, items[i].ItemID.ToString());
                }
            }
        }
        if (iHeroSpecialCount > 1)
            Singleton_PrefabUI<PopupMessageBox_FBRequest>.instance.OpenWindow(PopupMessageBox_FBRequest.EFBRequestType.ItemGetAll, new int[2] { iHeroSpecialIndex, iHeroSpecialCount });
        else if (iHeroSpecialCount > 0)
            Singleton_PrefabUI<PopupMessageBox_FBRequest>.instance.OpenWindow(PopupMessageBox_FBRequest.EFBRequestType.ItemGet, new int[2] { iHeroSpecialIndex, iHeroSpecialCount });

        // Clear
        for (int i = iIndex; i < ShopObjects.Count; ++i)
        {
            // Slots past the last filled one are hidden so entries from a previous purchase do not
            // remain visible.
            if (ShopObjects[i].SpHeroIcon.gameObject.activeSelf)
                ShopObjects[i].SpHeroIcon.gameObject.SetActive(false);
            if (ShopObjects[i].SpItemIcon.gameObject.activeSelf)
                ShopObjects[i].SpItemIcon.gameObject.SetActive(false);
            if (ShopObjects[i].SpGrade.gameObject.activeSelf)
                ShopObjects[i].SpGrade.gameObject.SetActive(false);
            if (ShopObjects[i].LbName.gameObject.activeSelf)
                ShopObjects[i].LbName.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Orders by grade ascending, then by hero name with string.Compare; the same UID compares
    /// equal.
    /// </summary>
    int HeroSortDelegate(HeroInfo h1, HeroInfo h2)
    {
        if (h1.UID == h2.UID)
        {
            return 0;
        }

        if (h1.Grade > h2.Grade)
            return 1;
        else if (h1.Grade < h2.Grade)
            return -1;

        ResCreature res1 = ResouceManager.instance.GetRes(h1.ResID);
        ResCreature res2 = ResouceManager.instance.GetRes(h2.ResID);
        return string.Compare(res1.GetHeroName(h1.Transcend), res2.GetHeroName(h2.Transcend));
    }

    #region Item
    /// <summary>
    /// Orders by item grade ascending, then by item name.
    /// </summary>
    int ItemSortDelegate(ItemRes e1, ItemRes e2)
    {
        if (e1.ItemGrade > e2.ItemGrade)
            return 1;
        else if (e1.ItemGrade < e2.ItemGrade)
            return -1;

        return string.Compare(e1.ItemName, e2.ItemName);
    }
    #endregion

    /// <summary>
    /// Resets the queues and skip counts before closing, so a later open only shows what is queued
    /// afterwards.
    /// </summary>
    public void OnClose()
    {
        heros.Clear();
        items.Clear();
        ItemSkipCount = 0;
        HeroSkipCount = 0;
        CloseWindow(false);
    }
}
