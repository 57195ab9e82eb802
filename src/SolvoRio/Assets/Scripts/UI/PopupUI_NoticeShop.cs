/*
 * Lists purchasable package items in a popup. OpenPopup collects the shop entries that are on sale
 * with the package buy type, grows the item pool if needed, passes each entry to a pooled item by
 * SendMessage("SetData") and hides the surplus items. Closing records the "deny today" choice when
 * ticked, and buying a package closes the popup and then opens the recharge shop.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupUI_NoticeShop : Singleton_PrefabUI<PopupUI_NoticeShop> {

	UIGrid ShopItemGrid;

	UILabel LbTopDesc;

	UIButton BtTurnDenyToday;
	bool bDenyToday;
	
	public override void Init() {
		UIAnchor[] AnchorList = gameObject.GetComponentsInChildren<UIAnchor>();

		GameObject UICamera = GameObject.FindGameObjectWithTag("UICamera");
		if (UICamera != null) {
			gameObject.transform.parent = UICamera.transform;

			NGUITools.SetLayer(gameObject, UICamera.layer);
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localRotation = Quaternion.identity;
			gameObject.transform.localScale = Vector3.one;

			for(int i = 0; i < AnchorList.Length; i++) {
				AnchorList[i].uiCamera = UICamera.GetComponent<Camera>();
			}
		}

		BtTurnDenyToday = transform.FindChild ("Anchor_Center/PnNoticeShop/Bt_TurnOff").GetComponent<UIButton> ();
		ShopItemGrid = transform.FindChild ("Anchor_Center/PnNoticeShop/NoticeBodyCenter/PnDrag/Grid").GetComponent<UIGrid>();

		// Makes sure at least three item children exist before the popup is hidden.
		PrecacheShopList (Count : 3);
		gameObject.SetActive (false);
	}

	public override void PressBackKey() {
		OnClickClose ();
	}

	public void OpenPopup(int SelectIndex = 0, ResultDelegate InResultDelegate = null) {
		List<ResShop> TmpResShops = new List<ResShop> ();
		foreach (KeyValuePair<int, ResShop> shop in ResouceManager.instance.GetResShopDic()) {
			if(shop.Value.bIsSell == true && shop.Value.BuyType == ResShop.EBuyType.Package) {
				TmpResShops.Add(shop.Value);
			}
		}

		// The callback is stored and the popup is activated here.
		um = InResultDelegate;

		if (gameObject.activeSelf == false) {
			gameObject.SetActive(true);
		}

		// Adds children only when there are more entries than items; existing children are reused.
		PrecacheShopList (TmpResShops.Count);

		int i = 0;
		for (; i < TmpResShops.Count; i++) {
			GameObject package = ShopItemGrid.transform.GetChild(i).gameObject;
			package.SetActive(true);
			package.SendMessage("SetData", TmpResShops[i]);
		}
		
		// i carries over from the first loop, so every child from TmpResShops.Count onward is
		// hidden; with 2 entries and 3 children, only child 2 is hidden.
		for (; i < ShopItemGrid.transform.childCount; i++) {
			GameObject package = ShopItemGrid.transform.GetChild(i).gameObject;
			package.SetActive(false);
		}
		
		TmpResShops.Clear ();

		ShopItemGrid.repositionNow = true;
	}
	
	// 오늘은 더이상 보지 않는다를 체크
	public void OnClickDenyToday() {
		bDenyToday = !bDenyToday;

		if(bDenyToday) {
			BtTurnDenyToday.normalSprite = "check";
		} else {
			BtTurnDenyToday.normalSprite = "checkpanel";
		}
	}

	public void OnClickClose() {
		if(bDenyToday) {
			// Written only when the box is ticked.
			PlayerPrefs.SetInt ("Notice10", 9999);
		}

		CloseWindow (bConfirm : true);
	}

	private void PrecacheShopList(int Count) {
		// Only the shortfall is created, and Max keeps it at 0 or more; a request for 5 with 3
		// children creates 2.
		int count = Mathf.Max (0, Count - ShopItemGrid.transform.childCount);
		for(int i = 0; i < count; i++) {
			GameObject GridItemPrefab = Instantiate(Resources.Load("Prefabs/UI/UIShopEventItem"), Vector3.zero, Quaternion.identity) as GameObject;
			Transform ItemTransform = GridItemPrefab.transform;
			ItemTransform.parent = ShopItemGrid.transform;
			ItemTransform.localPosition = Vector3.zero;
			ItemTransform.localRotation = Quaternion.identity;
			ItemTransform.localScale = Vector3.one;
			
			// Each new item receives this popup's GameObject through its InitUI message.
			GridItemPrefab.SendMessage("InitUI", gameObject);
			
			GridItemPrefab.SetActive (false);
		}
	}

	public void OnBuyPackageItem() {
		OnClickClose ();
		
		// OnClickClose runs first, so a ticked deny choice is saved. The recharge shop gets true
		// only when the top ScreenChanger state is Shop.
		Singleton_PrefabUI<PopupUI_Recharge>.instance.OpenShop (ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.Shop);
	}
}
