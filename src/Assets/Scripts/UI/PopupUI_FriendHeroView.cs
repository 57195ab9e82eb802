/*
 * Shows a friend's hero list with a 3D view of the selected hero's items. Callers fill Heros
 * through AddHeroInfo and then call OpenWindow. In the lobby the list is built when the screen
 * stack calls SetActiveHeroList(true); elsewhere it is built at once. ActiveHeroList creates one
 * button per hero, sorts and fills them, and selects the first, which requests that hero's items
 * for AckHeroItemList to pass to HeroView. bLockClickHero blocks further selections while a
 * request is pending, and OnCloseButton destroys the buttons and resets the selection.
 */
using System.Collections.Generic;

using UnityEngine;


public class PopupUI_FriendHeroView : Singleton_PrefabUI<PopupUI_FriendHeroView>
{
    /// <summary>
    /// Hero data to show, filled by AddHeroInfo. ListHeroes holds the buttons built for it, and
    /// ActiveHeroItem counts how many of those buttons are in use.
    /// </summary>
    private List<HeroInfo> Heros = new List<HeroInfo>();
    private List<HeroItem> ListHeroes = new List<HeroItem>();
    MainLobbyController MainCtrl = null;

    private UILabel LbTopInfoTitle;
    private UILabel Label_HeroCount = null;
    private UITable HeroTable = null;

    string FriendUID = string.Empty;
    int ActiveHeroItem = 0;

    private HeroViewWithItem HeroView = null;
    private GameObject SelectedHero = null;

    /// <summary>
    /// Set while a hero-item request is pending. It is cleared by the reply, or at once when no
    /// button matches the click.
    /// </summary>
    private bool bLockClickHero = false;


    //=========================================================================
    public override void Init()
    {
        UIAnchor[] uiAnchor
            = base.gameObject.GetComponentsInChildren<UIAnchor>();

        GameObject go = null;
        // Find the UICamera.
        go = GameObject.FindGameObjectWithTag("UIMsgCamera");
        if (go == null)
            go = GameObject.FindGameObjectWithTag("UICamera");

        if (go != null)
        {
            // Make the object a child of the camera's parent
            // and move it to the camera's layer.
            base.gameObject.transform.parent = go.transform;
            NGUITools.SetLayer(base.gameObject, go.layer);
            base.gameObject.transform.localPosition = Vector3.zero;
            base.gameObject.transform.localRotation = Quaternion.identity;
            base.gameObject.transform.localScale = Vector3.one;

            for (int i = 0; i < uiAnchor.Length; i++)
                uiAnchor[i].uiCamera = go.GetComponent<Camera>();
        }

        // The top HUD title is optional; when TopUserInfoUI is missing, LbTopInfoTitle stays null
        // and ActiveHeroList skips it.
        Transform hudTr = go.transform.FindChild("TopUserInfoUI");

        if (hudTr != null)
        {
            LbTopInfoTitle
                = hudTr.FindChild("Anchor_Top/ModePanel_Top/Lb_ModeTitle")
                       .GetComponent<UILabel>();
        }


        // Whether MainCtrl is found decides, in OpenWindow, SetActiveHeroList and PressBackKey, if
        // the popup runs inside the lobby screen stack.
        GameObject o = GameObject.Find("MainLobbyController");
        if (o != null)
            MainCtrl = o.GetComponent<MainLobbyController>();

        Transform t = base.transform.FindChild("Anchor_Center/PnHeroView");

        Label_HeroCount = t.FindChild("HeroList/Label_HeroCount")
                           .GetComponent<UILabel>();

        HeroTable = t.FindChild("HeroList/Panel_HeroTable/HeroTable")
                     .GetComponent<UITable>();

        HeroView = t.FindChild("HeroView")
                     .GetComponent<HeroViewWithItem>();

        if (go != null)
        {
            // Find the UICamera.
            go = GameObject.FindGameObjectWithTag("UICamera");
        }

        HeroView.InitUI();

        gameObject.SetActive(false);
    }


    /// <summary>
    /// In the lobby, the popup is pushed as the FriendVisitHeroView state with SetActiveHeroList as
    /// its callback, and its close button is hidden. Without the lobby, the close button is shown
    /// and the list is built right away.
    /// </summary>
    public void OpenWindow(string InFriendUID, ResultDelegate InResultDelegate = null)
    {
        UIButton.DisableAll = false;
        this.um = InResultDelegate;
        FriendUID = InFriendUID;

        if (MainCtrl != null)
        {
            MainCtrl.screenChanger.PushUItack(
                                    new ActiveDelegate(SetActiveHeroList),
                                    ScreenChanger.ECurrentUIState.FriendVisitHeroView,
                                    0.2f, 0.05f, null);

            transform.FindChild("Anchor_Center/PnHeroView/BtClose")
                     .gameObject.SetActive(false);
        }
        else
        {
            transform.FindChild("Anchor_Center/PnHeroView/BtClose")
                     .gameObject.SetActive(true);
            ActiveHeroList();
        }
    }


    public void OnCloseButton()
    {
        ClearHeroItemInfo();

        // Heros keeps its entries when the top screen state is Shop or Gacha. In any other state
        // it is emptied, so the next AddHeroInfo calls start a new list.
        var cState = ScreenChanger.StackFunc.Peek().state;
        if (cState != ScreenChanger.ECurrentUIState.Shop &&
             cState != ScreenChanger.ECurrentUIState.Gacha)
        {
            Heros.Clear();
        }

        base.CloseWindow(true);
    }

    public override void PressBackKey()
    {
        // Inside the lobby, the back key returns to the lobby instead of closing the popup
        // directly.
        if (MainCtrl != null)
            MainCtrl.ReturnLobby();
        else
            OnCloseButton();
    }


    public void AddHeroInfo(HeroInfo hInfo)
    {
        Heros.Add(hInfo);
    }

    /// <summary>
    /// Destroys every button in use and empties ListHeroes, so the next build creates all buttons
    /// again. ActiveHeroItem and SelectedHero are reset so a stale selection cannot block a click.
    /// </summary>
    private void ClearHeroItemInfo()
    {
        Hero3DViewer.instance.ResetHeroView();

        for (int i = 0; i < ActiveHeroItem; i++)
        {
            ListHeroes[i].SelectItem(false);
            ListHeroes[i].gameObject.SetActive(false);
            DestroyImmediate(ListHeroes[i].gameObject);
        }

        ListHeroes.Clear();
        ActiveHeroItem = 0;
        SelectedHero = null;
    }


    private void PrecacheHeroList(int Count)
    {
        // Creates only the missing buttons and never a negative count, e.g. 10 heroes with 4
        // cached buttons make 6 new ones, while 3 heroes with 4 cached make none.
        int CreateItemCount = Mathf.Max(0, Count - ListHeroes.Count);
        for (int i = 0; i < CreateItemCount; i++)
        {
            GameObject go = Instantiate(Resources.Load("Prefabs/UI/HeroItemButton"),
                                Vector3.zero, Quaternion.identity) as GameObject;
            Transform itemtrans = go.transform;

            itemtrans.parent = HeroTable.transform;
            itemtrans.localPosition = Vector3.zero;
            itemtrans.localRotation = Quaternion.identity;
            itemtrans.localScale = Vector3.one;

            NGUITools.SetLayer(go, HeroTable.gameObject.layer);

            HeroItem item = go.GetComponent<HeroItem>();
            // Each button reports clicks by name to OnClick_HeroItem on this popup.
            item.target = base.gameObject;
            item.FunctionName = "OnClick_HeroItem";
            item.SelectItem(false);

            ListHeroes.Add(item);

            go.SetActive(false);
        }
    }


    private void ActiveHeroList()
    {
        PrecacheHeroList(Heros.Count);

        // Sorting happens before filling, so button order follows HeroSortDelegate.
        Heros.Sort(HeroSortDelegate);

        for (int i = 0; i < Heros.Count; i++)
        {
            if (ListHeroes.Count <= i)
                break;

            ListHeroes[i].gameObject.SetActive(true);
            ListHeroes[i].SetHeroInfo(Heros[i]);
            ActiveHeroItem++;
        }

        HeroTable.repositionNow = true;


        // Selecting the first button triggers its item request, so the view opens with a hero
        // shown.
        if (ActiveHeroItem > 0)
        {
            OnClick_HeroItem(ListHeroes[0].gameObject);
        }

        // Shows the friend's hero count against the account's MaxHeroInvenCount, e.g. 12 heroes
        // and a limit of 50 give 12/50.
        Label_HeroCount.text = string.Format("{0}/{1}",
                                        Heros.Count,
                                        (int)Singleton<AccountInfo>.instance.Account.MaxHeroInvenCount);

        if (LbTopInfoTitle != null)
        {
            LbTopInfoTitle.text = Localization.Get("UIFriendVisitHero");
        }
    }

    /// <summary>
    /// Callback from the screen stack: true builds and shows the list, and false runs the same
    /// close as the close button.
    /// </summary>
    private void SetActiveHeroList(bool b)
    {
        if (b)
        {
            ActiveHeroList();

            if (MainCtrl != null)
            {
                transform.FindChild("Anchor_Center/PnHeroView/BtClose")
                         .gameObject.SetActive(false);
            }
            else
            {
                transform.FindChild("Anchor_Center/PnHeroView/BtClose")
                         .gameObject.SetActive(true);
            }

            base.gameObject.SetActive(true);
        }
        else
        {
            OnCloseButton();
        }
    }



    public void OnClick_HeroItem(GameObject Clicked)
    {
        if (bLockClickHero == true)
            return;

        HeroInfo item = null;

        if (Clicked == null)
            return;

        // Clicking the already selected button does nothing. SelectedHero is set before the
        // request, so repeated clicks on the same button during it are ignored too.
        if (SelectedHero == Clicked)
            return;

        bLockClickHero = true;

        SelectedHero = Clicked;

        // Only the clicked button is highlighted, and its HeroInfo is taken for the request.
        for (int i = 0; i < ActiveHeroItem; i++)
        {
            if (ListHeroes[i].gameObject == Clicked)
            {
                ListHeroes[i].SelectItem(true);
                item = ListHeroes[i].GetHeroInfo();
            }
            else
            {
                ListHeroes[i].SelectItem(false);
            }
        }


        if (item != null)
        {
            WebProtocol_FriendVisitViewItem protocol
                =	(WebProtocol_FriendVisitViewItem)
                    Singleton<WebClientController>.instance.GetProtocol(
                                        typeof(WebProtocol_FriendVisitViewItem)
                                    );

            if (protocol != null)
            {
                protocol.friendSeq = FriendUID;
                protocol.heroInfo = item;
                // The same handler is given for both callbacks, so the lock is released whether
                // the request succeeds or fails.
                protocol.Request(AckHeroItemList, AckHeroItemList);
            }
        }
        else
        {
            bLockClickHero = false;
        }
    }


    private void AckHeroItemList(int iErrorCode)
    {
        // Zero means success. The reply's hero and item dictionary are read back from the shared
        // protocol instance.
        if (iErrorCode == 0)
        {
            WebProtocol_FriendVisitViewItem protocol
                = (WebProtocol_FriendVisitViewItem)Singleton<WebClientController>.instance.GetProtocol(
                                                        typeof(WebProtocol_FriendVisitViewItem));

            HeroView.SetHeroInfo(protocol.heroInfo, protocol.itemDic);

            if (gameObject.activeSelf == false)
                gameObject.SetActive(true);
        }

        bLockClickHero = false;
    }


    /// <summary>
    /// Sort order puts heroes with IsOnlyEnchant false first, then higher Grade, Transcend, Level
    /// and Enchant in turn, and finally name in ascending order. Example: for two non-enchant
    /// heroes with Grade 5 and Grade 4, the call returns -1, so the Grade 5 hero comes first. Equal
    /// UIDs compare as equal.
    /// </summary>
    private int HeroSortDelegate(HeroInfo h1, HeroInfo h2)
    {
        if (h1.UID == h2.UID)
            return 0;

        if (h1.IsOnlyEnchant == false && h2.IsOnlyEnchant == true)
            return -1;

        if (h1.IsOnlyEnchant == true && h2.IsOnlyEnchant == false)
            return 1;


        if (h1.Grade > h2.Grade)
            return -1;
        else if (h1.Grade < h2.Grade)
            return 1;

        if (h1.Transcend > h2.Transcend)
            return -1;
        else if (h1.Transcend < h2.Transcend)
            return 1;

        if (h1.Level > h2.Level)
            return -1;
        else if (h1.Level < h2.Level)
            return 1;

        if (h1.Enchant > h2.Enchant)
            return -1;
        else if (h1.Enchant < h2.Enchant)
            return 1;

        ResCreature r1 = ResouceManager.instance.GetRes(h1.ResID);
        ResCreature r2 = ResouceManager.instance.GetRes(h2.ResID);

        // Names come from each hero's creature resource at that hero's Transcend value.
        return string.Compare(r1.GetHeroName(h1.Transcend),
                              r2.GetHeroName(h2.Transcend));
    }
}
