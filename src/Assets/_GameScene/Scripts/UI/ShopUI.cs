/*
 * Shows the shop list for the selected tab in a draggable panel that binds ShopItem rows by index
 * through update and create callbacks. The first OnEnable only wires child references; later
 * enables force-click the stored tab, and DelegatedOnClickTabShop rebuilds ActiveShopList for that
 * tab and reinitialises PnDrag. SetInitTabNum sets the tab and horizontal drag offset for the next
 * build; the offset is used once.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopUI : MainUIParent
{
	public bool bGetFailedPackList = false;
	bool		bInitUI = false;
	
	UIGrid ShopGrid;
	List<ResShop> ActiveShopList = new List<ResShop>();
	
	public UIDraggablePanelEx	 	PnDrag;
	public UIButton_Tab				tabs;

	/// <summary>
	/// Values 3 and 4 are skipped, so Gift is 6; InitShopList maps Key, Gold and Item to their
	/// categories and every other value, Jewel and Gift included, to cash.
	/// </summary>
	public enum ETabShop{
		Key = 0,
		Gold=1,
		Item=2,
		Jewel=5,
		Gift,
	}

	int TabNum;
	float fDragAmountX;
	
	GameObject					TabShop06;
	GameObject					ButtonRecharge;

	private void InitUI()
	{

		PnDrag = transform.FindChild("ShopAnchor_Center/PN_ShopList").GetComponent<UIDraggablePanelEx>();
		ShopGrid = PnDrag.transform.FindChild("ShopGrid").GetComponent<UIGrid>();
		
		tabs = transform.FindChild("ShopAnchor_Center/PN_ShopListBG/ButtonTabShop").GetComponent<UIButton_Tab>();
		tabs.Init(0, true);

		ButtonRecharge = transform.FindChild("ShopAnchor_Center/PN_ShopListBG/Button_Recharge").gameObject;

		bInitUI = true;
	}
	
	public void SetInitTabNum(int InTabNum, float fInDragAmountX = 0f)
	{
		TabNum = InTabNum;
		fDragAmountX = fInDragAmountX;
	}
	
	public override void OnCloseUI()
	{
		TabNum = 0;
		
		gameObject.SetActive(false);
	}
	
	void OnEnable()
	{
		// On the first enable only references are wired, so no tab or popup logic runs that time.
		if( !bInitUI)
		{
			InitUI();
			return;
		}
		
		tabs.ForceClickTab(TabNum);

		if(!PopupUI_Tutorial.IsTutorial())
		{
			// The result is discarded; the method only reports whether the "Notice10" preference
			// is absent or 0 and the shop list has a package.
			OpenPackagePopup();
		}

		Singleton<AdFrescaHandler>.instance.ShowMarketingMoment();
	}
		
	private bool OpenFirstRecharge()
	{
		// True when the account has no first recharge and the "Notice12" preference is absent or
		// 0.
		int Notice12Value = PlayerPrefs.HasKey("Notice12")? PlayerPrefs.GetInt("Notice12"):0;
		
		if (Singleton<AccountInfo>.instance.Account.bFristRecharge==false && Notice12Value == 0)
		{
			return true;
		}
		return false;
	}
	
	private bool OpenPackagePopup()
	{
		WebProtocol_ShopListGet ptc = (WebProtocol_ShopListGet)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ShopListGet));
	
		int Notice10Value = PlayerPrefs.HasKey("Notice10")? PlayerPrefs.GetInt("Notice10"):0;
		if(Notice10Value == 0 && ptc.bHasPackage)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Ascending priority; List.Sort is unstable, so equal-priority entries have no guaranteed
	/// order.
	/// </summary>
	private int ShopItemSort(ResShop r1, ResShop r2)
	{
		if(r1.Priority < r2.Priority)
			return -1;
		else if(r1.Priority > r2.Priority)
			return 1;
		
		return 0;
	}
	
	private void InitShopList(int tab)
	{
		ShopGrid.gameObject.SetActive(true);
		
		int TapType = -1;
		
		switch((ETabShop)tab)
		{
			case ETabShop.Key:		TapType = (int)ES_CATEGORY.ES_CATEGORY_KEY; break;
			case ETabShop.Gold:		TapType = (int)ES_CATEGORY.ES_CATEGORY_GOLD; break;
			case ETabShop.Item:		TapType = (int)ES_CATEGORY.ES_CATEGORY_ITEM; break;
			default:				TapType = (int)ES_CATEGORY.ES_CATEGORY_CASH; break;
		}
		ActiveShopList.Clear();
	
		List<ResShop> Temp = new List<ResShop>(ResouceManager.instance.GetResShopDic().Values);
		Temp.Sort(ShopItemSort);
		
		for(int i = 0 ; i < Temp.Count ; ++i)
		{
			// Hero and Item buy types never appear; the rest must be on sale, buyable and in the
			// tab's category, and relic tickets stay hidden until the Antique tutorial check
			// returns All.
			if(Temp[i].BuyType == ResShop.EBuyType.Hero || Temp[i].BuyType == ResShop.EBuyType.Item)
				continue;

			if(Temp[i].bIsSell && Temp[i].Category == TapType && Temp[i].bCanBuy)
			{
				if(PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.Antique) != TutorialResult.All  && Temp[i].BuyType == ResShop.EBuyType.RelicTicket)
					continue;
				
				ActiveShopList.Add(Temp[i]);
			}
		}
		
		PnDrag.Init( ActiveShopList.Count, NotifyUpdateShopItem, NotifyCreateShopItem, null );
		Temp.Clear();
		
		// The stored offset is applied once and zeroed, so later tab switches start at 0.
		PnDrag.SetDragAmount(fDragAmountX, 0f, false);
		fDragAmountX = 0f;
		
	}	
	
	void NotifyUpdateShopItem(UIListItem item, int index)
    {
		ShopItem shop = item.Target.GetComponent<ShopItem>();
		
		if( shop != null )
			shop.SetShopItemInfo(ActiveShopList[index]);
    }
	
	void NotifyCreateShopItem(UIListItem item)
	{
		ShopItem shop = item.Target.GetComponent<ShopItem>();
		
		if( shop != null )
			shop.Init();
	}	
	
	/* 이벤트 */
	
	public void DelegatedOnClickTabShop(int TabIdx, int OldTabIdx)
	{
		if(!bInitUI )
			return;
		
		InitShopList(TabIdx);
	}
	
	public void OnClick_Recharge()
	{
		Singleton_PrefabUI<PopupUI_Recharge>.instance.OpenShop(true);
	}
}
