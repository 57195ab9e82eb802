/*
 * Shop list screen with tabs. Start finds the draggable list, grid and tab bar, then force-clicks
 * the stored tab. The tab callback DelegatedOnClickTabShop rebuilds ActiveShopList for that tab.
 * PnDrag then creates and fills list items through NotifyCreateGachaItem and
 * NotifyUpdateGachaItem. SetInitTabNum lets the caller choose the starting tab and scroll position
 * before the screen opens.
 */
using UnityEngine;
using System.Collections.Generic;

public class GachaUI : MainUIParent {
    public bool bGetFailedPackList = false;

    private bool bInitUI = false;

    private UIGrid GachaGrid;

    public UIDraggablePanelEx PnDrag = null;
    public UIButton_Tab tabs = null;

    /// <summary>
    /// Filtered and sorted shop entries for the current tab; list item indices point into it.
    /// </summary>
    List<ResShop> ActiveShopList = new List<ResShop>();
    int ActiveShopCount = 0;

    int TabNum = 0;
    /// <summary>
    /// Scroll position applied once, on the next list rebuild, then reset to 0.
    /// </summary>
    float fDragAmountX = 0.0f;

    void Start()
    {
        PnDrag = transform.FindChild("GachaAnchor_Center/PN_GachaList").GetComponent<UIDraggablePanelEx>();
        GachaGrid = PnDrag.transform.FindChild("GachaGrid").GetComponent<UIGrid>();

        tabs = transform.FindChild("GachaAnchor_Center/PN_GachaListBG/ButtonTabShop").GetComponent<UIButton_Tab>();
        tabs.Init(0, true);
        fDragAmountX = 0.0f; // 드래그 정보 초기화
        bInitUI = true;

        // Force-clicking the tab builds the first list. bInitUI must already be true here, or the
        // tab callback returns without building.
        tabs.ForceClickTab(TabNum);
    }

    /// <summary>
    /// Must be called before the object is activated so that OnEnable or Start use these values.
    /// </summary>
    public void SetInitTabNum(int InTabNum, float fInDragAmountX = 0.0f)
    {
        TabNum = InTabNum;
        fDragAmountX = fInDragAmountX;
    }

    /// <summary>
    /// Resets the tab so the next open starts on tab 0 unless SetInitTabNum sets another.
    /// </summary>
    public override void OnCloseUI()
    {
        TabNum = 0;
        gameObject.SetActive(false);
    }

    void OnEnable()
    {        
        // OnEnable runs before Start on the first activation; this guard leaves that first setup
        // to Start.
        if (!bInitUI)
            return;

        tabs.ForceClickTab(TabNum); // 외부에서 들어오는 경우에는 탭번호가 지정된다.

        // Outside the tutorial, the package check runs only when the first-recharge check returns
        // false.
        if (!PopupUI_Tutorial.IsTutorial())
        {
            if (!OpenFirstRecharge())
            {
                OpenPackagePopup();
            }
        }

        Singleton<AdFrescaHandler>.instance.ShowMarketingMoment();
    }

    /// <summary>
    /// True when the account has no first recharge and the "Notice12" preference is 0 or missing.
    /// </summary>
    private bool OpenFirstRecharge()
    {
        //첫충전보상 아이콘 표시
        int FirstRecharge = PlayerPrefs.HasKey("Notice12") ? PlayerPrefs.GetInt("Notice12") : 0;
        if (!Singleton<AccountInfo>.instance.Account.bFristRecharge
            && FirstRecharge == 0)
        {

            return true;
        }

        return false;
    }

    /// <summary>
    /// True when the "Notice10" preference is 0 or missing and the shop list reply has a package.
    /// </summary>
    private bool OpenPackagePopup()
    {
        WebProtocol_ShopListGet shopListGetPtc = (WebProtocol_ShopListGet)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ShopListGet));
        int NotChecked = PlayerPrefs.HasKey("Notice10") ? PlayerPrefs.GetInt("Notice10") : 0;
        if (NotChecked == 0 && shopListGetPtc.bHasPackage)
        {            

            return true;
        }

        return false;
    }

    /// <summary>
    /// Orders entries by ascending Priority; equal priorities compare as 0.
    /// </summary>
    private int ShopItemSort(ResShop r1, ResShop r2)
    {
        if (r1.Priority < r2.Priority)
            return -1;
        else if (r1.Priority > r2.Priority)
            return 1;

        return 0;
    }

    /// <summary>
    /// Keeps entries that are on sale, in this category and buyable. During the tutorial, event
    /// entries are skipped. When the Antique tutorial check returns nonzero, relic-ticket entries
    /// are skipped. Tab 0 then keeps hero entries and tab 1 keeps item entries; any other tab keeps
    /// none.
    /// </summary>
    void InitGachaList(int tab)
    {
        GachaGrid.gameObject.SetActive(true);
        ActiveShopList.Clear();

        List<ResShop> ResShopList = new List<ResShop>(ResouceManager.instance.GetResShopDic().Values); // 데이터리스트를 가져온다.
        ResShopList.Sort(ShopItemSort);

        for (int i = 0; i < ResShopList.Count; ++i)
        {
            if (ResShopList[i].bIsSell && ResShopList[i].Category == tab)
            {
                if(ResShopList[i].bCanBuy)
                {
                    if (PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.Antique) != 0
                        && ResShopList[i].BuyType == ResShop.EBuyType.RelicTicket)
                        continue;

                    if (PopupUI_Tutorial.IsTutorial() && !string.IsNullOrEmpty(ResShopList[i].ShopEventType))
                        continue;
                    
                    if (tab == 0)
                    {
                        if (ResShopList[i].BuyType == ResShop.EBuyType.Hero)
                            ActiveShopList.Add(ResShopList[i]);
                    }
                    else if (tab == 1)
                    {
                        if (ResShopList[i].BuyType == ResShop.EBuyType.Item)
                            ActiveShopList.Add(ResShopList[i]);
                    }
                }
            }
        }

        // PnDrag is told how many entries exist and which callbacks create and fill its items.
        PnDrag.Init(ActiveShopList.Count, NotifyUpdateGachaItem, NotifyCreateGachaItem);
        ResShopList.Clear();

        // Applies the scroll position from SetInitTabNum, then clears it so later tab switches
        // start at 0.
        PnDrag.SetDragAmount(fDragAmountX, 0f, false);
        fDragAmountX = 0.0f;

        if (PopupUI_Tutorial.IsTutorial())
        {
            Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
        }
    }

    void NotifyUpdateGachaItem(UIListItem item, int index)
    {
        GachaItem comp = item.Target.GetComponent<GachaItem>();

        if (comp != null)
        {
            comp.gameObject.SetActive(true);
            // The modulo maps the list's item index onto ActiveShopList.
            comp.SetShopItemInfo(ActiveShopList[index % ActiveShopList.Count]);
        }
    }

    void NotifyCreateGachaItem(UIListItem item)
    {
        GachaItem comp = item.Target.GetComponent<GachaItem>();
        if (comp != null)
        {
            comp.Init();
        }
    }

    /// <summary>
    /// Ignores clicks that arrive before Start has finished setup.
    /// </summary>
    public void DelegatedOnClickTabShop(int TabIdx, int OldTabIdx)
    {
        if (!bInitUI)
            return;

        InitGachaList(TabIdx);
    }
}
