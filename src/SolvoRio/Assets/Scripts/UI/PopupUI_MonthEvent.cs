/*
 * Shows a monthly event calendar popup. OpenEventWindow stores the month, sets the tab title and
 * requests event data from the server. Only a zero error code in AckLoadEvent activates the popup,
 * starts the server-time clock coroutine, builds the calendar and sets the visibility of the cash
 * tab and the recharge button. The calendar is rebuilt from week prefabs on each load and
 * destroyed again in CloseWindow. Clicking a day moves the selection outline onto that cell and
 * lists the day's event buffs. The shared StringBuilder is emptied after each use because the
 * title, the description and the clock all write into it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;


public class PopupUI_MonthEvent : Singleton_PrefabUI<PopupUI_MonthEvent> {

	/// <summary>
	/// True only between a successful load and CloseWindow.
	/// </summary>
	public bool bIsOpened = false;

	UIButton_Tab TopTabs;

	UILabel LbMonthTitle;

	int DaysInMonth;

	Transform TrSelectLine;

	UILabel LbEventTItle;
	UILabel LbEventDesc;

	/// <summary>
	/// When set at confirm, the popup writes a PlayerPrefs key.
	/// </summary>
	bool bDenyToday;

	/// <summary>
	/// Its year and month choose the calendar, and its day chooses the default selected cell; Init
	/// sets it from server time and OpenEventWindow replaces it.
	/// </summary>
	DateTime EventTime;

	Transform DragPanel;
	GameObject PnMonthEventBox;
	EventGrowPlan PnGrowPlan;

	UILabel LbServerTime;

	StringBuilder sb = new StringBuilder();

	public override void Init() {
		// The popup is moved under the object tagged UICamera, put on that camera's layer and
		// reset in place, and every UIAnchor is pointed at that camera; without such an object,
		// the popup stays where it is.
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

		PnMonthEventBox = transform.FindChild("Anchor_Center/PnMonthEventBox").gameObject;

		Transform RightParent = PnMonthEventBox.transform.FindChild ("RightParent");
		LbEventTItle = RightParent.FindChild("LbEventTItle").GetComponent<UILabel>();
		LbEventDesc = RightParent.FindChild("PnDragDesc/LbEventDesc").GetComponent<UILabel>();

		DragPanel = PnMonthEventBox.transform.FindChild("LeftParent/PnMonth");

		TopTabs = transform.FindChild("Anchor_Center/PnMain/Tabs").GetComponent<UIButton_Tab>();
		TopTabs.Init(StartIndex:0, bForceClick:false);

		LbMonthTitle = TopTabs.transform.FindChild("Bt01/Label").GetComponent<UILabel>();

		PnGrowPlan = transform.FindChild("Anchor_Center/PnGrowPlan").GetComponent<EventGrowPlan>();

		LbServerTime = RightParent.FindChild("LbServerTime").GetComponent<UILabel>();

		EventTime = Singleton<AccountInfo>.instance.serverTime;

		// The popup starts hidden, and AckLoadEvent shows it only after a successful load.
		gameObject.SetActive (false);
		bIsOpened = false;
	}

	public override void PressBackKey() {
		OnClickConfirm ();
	}

	void InitMonthUIInfo() {
		UIGrid gridDate = DragPanel.FindChild("GridsParent").GetComponent<UIGrid>();
	
		// Children are gathered first so the transform is not changed while it is being
		// enumerated.
		List<GameObject> removeList = new List<GameObject>();
		foreach(Transform each in gridDate.transform) {
			removeList.Add(each.gameObject);
		}
		foreach(GameObject each in removeList) {
			NGUITools.DestroyImmediate(each);
		}

		if (TrSelectLine == null) {
			TrSelectLine = DragPanel.FindChild("SpSelectLine");
		}

		// Leading blanks are added so the cells line up by weekday with Sunday as column 0. For a
		// 31-day month starting on Wednesday (3), TotalDays is 34, giving 4 full rows and a last
		// row of 6 cells, and the first row hides 3 cells.
		int TotalDays = DateTime.DaysInMonth(EventTime.Year, EventTime.Month);
		DateTime StartDate = new DateTime(EventTime.Year, EventTime.Month, 1);
		int StartDayOfWeek = (int)StartDate.DayOfWeek;

		TotalDays += StartDayOfWeek;

		int GridCount = TotalDays / 7;
		int RemainCell = TotalDays % 7;

		GameObject DefaultClicked = null;

		// The day number for the next visible cell; it runs from 1 through the full rows and then
		// the last row.
		int index = 1;
		for(int i = 0; i < GridCount; i++) {
			GameObject GridPrefab = Instantiate(Resources.Load("Prefabs/UI/MonthEventWeek"), Vector3.zero, Quaternion.identity) as GameObject;

			sb.AppendFormat ("MonthEventWeek{0:D2}", i + 1);
			GridPrefab.name = sb.ToString ();
			sb.Length = 0;

			Transform TrGrid = GridPrefab.transform;
			TrGrid.parent = gridDate.transform;
			TrGrid.localPosition = Vector3.zero;
			TrGrid.localScale = Vector3.one;

			// Each child of a week prefab is treated as one day cell.
			for(int k = 0; k < TrGrid.childCount; k++) {
				Transform TrCell = TrGrid.GetChild(k);
				// The first StartDayOfWeek cells of the first row are hidden, and the counter
				// falls to 0 as they are used up.
				if (i == 0 && StartDayOfWeek > 0) {
					TrCell.gameObject.SetActive(false);
					StartDayOfWeek--;
				} else {
					TrCell.GetComponent<UIButtonMessage>().target = gameObject;
					TrCell.FindChild("Label").GetComponent<UILabel>().text = index.ToString();

					// Stores the day number that OnClickEventItem reads back.
					UIButtonTabIndex TabIdx = TrCell.gameObject.AddComponent<UIButtonTabIndex>();
					TabIdx.TabIndex = index;

					// Only event slot 1 decides the cell's image, and days without it get an empty
					// sprite name.
					ResEventBuff check = ResouceManager.instance.GetEventResData(EventTime.Year, EventTime.Month, index, 1);
					if(check != null) {
						TrCell.FindChild ("Image").GetComponent<UISprite>().spriteName = check.ImageSource;
					} else {
						TrCell.FindChild ("Image").GetComponent<UISprite>().spriteName = string.Empty;
					}

					if(index == EventTime.Day) {
						DefaultClicked = TrCell.gameObject;
					}

					++index;
				}
			}
		}

		// In the last partial row, only the first RemainCell cells get days and the rest are
		// hidden.
		if(RemainCell > 0) {
			GameObject GridPrefab = Instantiate(Resources.Load("Prefabs/UI/MonthEventWeek"), Vector3.zero, Quaternion.identity) as GameObject;
			GridPrefab.name = "MonthEventWeekLast";

			Transform TrGrid = GridPrefab.transform;
			TrGrid.parent = gridDate.transform;
			TrGrid.localPosition = Vector3.zero;
			TrGrid.localScale = Vector3.one;
			for(int i = 0; i < TrGrid.childCount; i++) {
				Transform TrCell = TrGrid.GetChild(i);
				if (i >= RemainCell) {
					TrCell.gameObject.SetActive(false);
				} else {
					TrCell.GetComponent<UIButtonMessage>().target = gameObject;
					TrCell.FindChild("Label").GetComponent<UILabel>().text = index.ToString();

					UIButtonTabIndex TabIdx = TrCell.gameObject.AddComponent<UIButtonTabIndex>();
					TabIdx.TabIndex = index;

					ResEventBuff check = ResouceManager.instance.GetEventResData(EventTime.Year, EventTime.Month, index, 1);
					if(check != null) {
						TrCell.FindChild ("Image").GetComponent<UISprite>().spriteName = check.ImageSource;
					} else {
						TrCell.FindChild ("Image").GetComponent<UISprite>().spriteName = string.Empty;
					}

					if(index == EventTime.Day) {
						DefaultClicked = TrCell.gameObject;
					}

					++index;
				}
			}
		}

		// The default day is clicked to fill the description, then pulses with a looping scale
		// from 1 to 1.1 over 0.7 seconds.
		if (DefaultClicked != null) {
			OnClickEventItem(DefaultClicked);
		
			TweenScale ts = DefaultClicked.AddComponent<TweenScale>();
			ts.from = new Vector3(1f, 1f, 1f);
			ts.to = new Vector3(1.1f, 1.1f, 1.1f);
			ts.style = UITweener.Style.Loop;
			ts.duration = 0.7f;
		}

		gridDate.repositionNow = true;
	}

	public void OpenEventWindow(DateTime InEventTime, ResultDelegate InResultDelegate = null) {
		EventTime = InEventTime;
		UIButton.DisableAll = false;
		// The callback is stored directly, and the popup stays hidden until the server replies.
		um = InResultDelegate;
		
		sb.AppendFormat (Localization.Get ("MonthlyTitle"), EventTime.Month);
		LbMonthTitle.text = sb.ToString ();
		sb.Length = 0;
		
		WebProtocol_EventLoad protocol = (WebProtocol_EventLoad)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_EventLoad));
		// Both replies go to AckLoadEvent, which does nothing on a nonzero code, so a failed load
		// leaves the popup as it was.
		protocol.Request (AckLoadEvent, AckLoadEvent);
	}

	void AckLoadEvent(int iErrorCode) {
		if (iErrorCode == 0) {
			if(gameObject.activeSelf == false) {
				gameObject.SetActive(true);
			}
			
			// It is started by name so CloseWindow can stop it with the same string.
			StartCoroutine("DisplayServerTime");
			
			bIsOpened = true;
			InitMonthUIInfo();
			TopTabs.ForceClickTab(0);
			
			WebProtocol_EventLoad loadEvent = (WebProtocol_EventLoad)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_EventLoad));
			
			// Tab 1 is enabled only while a cash event runs, and the recharge button is shown only
			// when bMoreRechargeEvent is set.
			if(loadEvent.bCashEvent == false) {
				TopTabs.ActiveTab(1, false);
			} else {
				TopTabs.ActiveTab(1, true);
			}
			
			if(loadEvent.bMoreRechargeEvent == true) {
				transform.FindChild("Anchor_Center/PnMain/LeftButtons/BtRecharge").gameObject.SetActive(true);
			} else {
				transform.FindChild("Anchor_Center/PnMain/LeftButtons/BtRecharge").gameObject.SetActive(false);
			}
		}
	}

	public void OnClickEventItem(GameObject Clicked) {
		// The selection outline becomes a child of the clicked cell and is centred on it.
		TrSelectLine.transform.parent = Clicked.transform;
		TrSelectLine.transform.localPosition = Vector3.zero;
		TrSelectLine.transform.localScale = Vector3.one;

		int ClickedIndex = Clicked.GetComponent<UIButtonTabIndex>().TabIndex;

		DateTime ClickedDay = new DateTime(EventTime.Year, EventTime.Month, ClickedIndex);

		string WeekString = string.Empty;
		switch(ClickedDay.DayOfWeek) {
		case System.DayOfWeek.Monday:
			WeekString = Localization.Get("Week001");
			break;
		case System.DayOfWeek.Tuesday:
			WeekString = Localization.Get("Week002");
			break;
		case System.DayOfWeek.Wednesday:
			WeekString = Localization.Get("Week003");
			break;
		case System.DayOfWeek.Thursday:
			WeekString = Localization.Get("Week004");
			break;
		case System.DayOfWeek.Friday:
			WeekString = Localization.Get("Week005");
			break;
		case System.DayOfWeek.Saturday:
			WeekString = Localization.Get("Week006");
			break;
		case System.DayOfWeek.Sunday:
			WeekString = Localization.Get("Week007");
			break;
		}
		
		sb.AppendFormat (Localization.Get ("PopupEventTitle"), ClickedDay.Month, ClickedDay.Day, WeekString);
		LbEventTItle.text = sb.ToString ();
		sb.Length = 0;

		// Event slots 1 to 10 are checked; each one that has a matching global buff adds its time
		// and buff name as two colour-tagged lines.
		for(int i = 0; i < 10; i++) {
			ResEventBuff eventCheck = ResouceManager.instance.GetEventResData(ClickedDay.Year, ClickedDay.Month, ClickedDay.Day, i + 1);
			ResGlobalBuff globalBuffCheck = null;
			
			if(eventCheck != null) {
				globalBuffCheck = ResouceManager.instance.GetResGlobalBuff(eventCheck.BuffIndex);
				if(globalBuffCheck != null) {
					sb.AppendFormat("\n[FFF8CA]{0}\n[96FFFF]{1}\n", eventCheck.TimeDesc, globalBuffCheck.BuffName);
				}
			}
		}

		// This strips the leading newline of the first entry; with no entries the builder is
		// empty, so the description is cleared.
		if (sb.Length > 2)
		{
			sb.Remove(0, 1);
		}
		LbEventDesc.text = sb.ToString();

		sb.Length = 0;

		// Resizes the label's collider to fit the new text.
		NGUITools.UpdateWidgetCollider(LbEventDesc.gameObject);
	}

	public void OnClickDenyToday() {
		bDenyToday = !bDenyToday;
		
		// UIButton.current is the button that sent the click, so this only works when called from
		// a UIButton event.
		UIButton CheckButton = UIButton.current.transform.GetComponent<UIButton> ();
		if (bDenyToday) {
			CheckButton.normalSprite = "check";
		} else {
			CheckButton.normalSprite = "checkpanel";
		}
	}

	public void OnClickConfirm() {
		if (bDenyToday) {
			// The key is written only when the box is ticked; otherwise it keeps its old value.
			PlayerPrefs.SetInt ("Notice11", 9999);
		}

		CloseWindow (bConfirm: true);
	}

	/// <summary>
	/// The base method is always called with bConfirm true, whatever is passed in.
	/// </summary>
	public override void CloseWindow(bool bConfirm = true) {
		StopCoroutine ("DisplayServerTime");

		// The outline is moved back under DragPanel first; otherwise it would be destroyed along
		// with the cell it sits in.
		TrSelectLine.transform.parent = DragPanel;

		UIGrid gridDate = DragPanel.FindChild("GridsParent").GetComponent<UIGrid>();
		
		List<GameObject> removeList = new List<GameObject>();
		foreach(Transform each in gridDate.transform) {
			removeList.Add(each.gameObject);
		}
		foreach(GameObject each in removeList) {
			NGUITools.DestroyImmediate(each);
		}

		bIsOpened = false;
		
		base.CloseWindow(bConfirm:true);
	}	

	void OpenMainUI() {
		PnGrowPlan.CloseUI();
		PnMonthEventBox.SetActive(true);
	}

	/// <summary>
	/// This only hides the event box and leaves PnGrowPlan as it is.
	/// </summary>
	void OpenCashPlan() {
		if (PnMonthEventBox.activeSelf) {
			PnMonthEventBox.SetActive(false);
		}
	}

	public void OnClickTabsTop(int TabIdx, int OldTabIdx) {
		switch (TabIdx) {
		case 0:
			OpenMainUI();
			break;
		case 1:
			OpenCashPlan();
			break;
		case 2:
			break;
		}
	}

	public void OnClickMonthCard() {
		Singleton_PrefabUI<PopupUI_Recharge>.instance.OpenShop(false);
	}

	public void OnClickRecharge() {
		Singleton_PrefabUI<PopupUI_Recharge>.instance.OpenShop(false);
	}

	public void OnClickSellSail() {
		// Uses the category of the first on-sale entry priced below its full price, in dictionary
		// order, or 0 if there is none.
		int resShopIndex = 0;
		foreach(KeyValuePair<int, ResShop> each in ResouceManager.instance.GetResShopDic()) {
			if(each.Value.bIsSell == true && each.Value.DiscountPrice < each.Value.Price) {
				resShopIndex = each.Value.Category;
				break;
			}
		}
		
		// The shop tab is set on the ShopUI found under the object named UICamera, and
		// MainLobbyController is then messaged to open the shop; the popup closes either way.
		Transform uicamera = GameObject.Find ("UICamera").transform;
		ShopUI shopui = uicamera.transform.FindChild ("ShopUI").GetComponent<ShopUI> ();
		if (shopui != null) {
			shopui.SetInitTabNum(resShopIndex, 0f);
			GameObject.Find("MainLobbyController").SendMessage("OnClickShopUI");
		}

		CloseWindow (bConfirm : true);
	}

	/// <summary>
	/// Refreshes the hour and minute every 10 seconds until CloseWindow stops it by name.
	/// </summary>
	System.Collections.IEnumerator DisplayServerTime() {
		while (true) {
			sb.Length = 0;

			sb.AppendFormat(Localization.Get ("MonthServerTime"), Singleton<AccountInfo>.instance.serverTime.Hour, Singleton<AccountInfo>.instance.serverTime.Minute);
			LbServerTime.text = sb.ToString ();
			sb.Length = 0;

			yield return new WaitForSeconds(10f);
		}
	}
}
