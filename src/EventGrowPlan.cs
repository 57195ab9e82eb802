/*
 * Drives one event panel that switches between two reward tracks. Both tracks share the same eight
 * item slots and two progress bars: one is a level-based plan bought with gems, the other a
 * point-based prepaid reward list. InitUI must run first to cache the slot widgets. OpenGrowPlanUI
 * and OpenCashPlanUI then fill those slots from the event-load protocol and the resource tables,
 * and set CurrentUI, which OnClickTakeReward reads to decide how a slot click is handled. Claims
 * go out as web protocol requests, and their success callbacks update the protocol's stored value
 * or reopen the panel so the buttons refresh.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class EventGrowPlan : MonoBehaviour
{
	/// <summary>
	/// Selects which track OnClickTakeReward serves; each of the two Open methods sets it.
	/// </summary>
	public enum UIState
	{
		GrowPlan,
		CashPlan,
	}
	
	/// <summary>
	/// Gem price of the level plan, shown on the buy button and compared with the account's gems
	/// before the purchase prompt appears.
	/// </summary>
	const int GrowPlanCost = 1000;
	
	UIState CurrentUI;

	GameObject GrowPlanInfo; // 성장계획 관련 UI 루트

	/// <summary>
	/// Slot index of the last clicked take button, kept so AckTakeGrowPlan and the cash branch know
	/// which reward a reply or prompt belongs to.
	/// </summary>
	int CurrentClickButton;	

	GameObject CashPlanInfo; // 선납보상 관련 UI 루트

	UILabel LbCashEventDate;

	#region Items
	/// <summary>
	/// Parallel per-slot arrays, all sized 8 by InitUI: slots 0-3 are the top row and slots 4-7 the
	/// bottom row.
	/// </summary>
	UISprite[] SpIcons;
	UILabel[] LbAmounts;
	UIButton[] BtTakes;
	UILabel[] LbButton;
	GameObject[] SpComplete;
	#endregion

	#region Progresses
	UISlider TopProgress;
	UISlider BottomProgress;
	#endregion

	Transform CenterInfos;
	
	/// <summary>
	/// Event state fetched again on every open. GrowPlanValue below 0 means the plan is not bought;
	/// it becomes 0 right after purchase and the claimed reward's Value after each claim.
	/// </summary>
	WebProtocol_EventLoad LoadPtc;	
	
	/// <summary>
	/// Level rewards filtered from the resource table. It is built once per open-close cycle,
	/// because OpenGrowPlanUI only fills it when it is empty and CloseUI clears it.
	/// </summary>
	List<ResNewbieReward> GrowRewards = new List<ResNewbieReward>();
	/// <summary>
	/// Center panel offset used in the level view; the cash view puts the panel back at zero.
	/// </summary>
	Vector3 vGrowPlanPos = new Vector3(0.0f, -25.0f, 0);	
	
	public void InitUI()
	{
		// Eight slot roots found by fixed paths; every per-slot array is indexed the same way.
		Transform[] trItemRoot = new Transform[8];
		
		LbAmounts = new UILabel[trItemRoot.Length];
		BtTakes = new UIButton[trItemRoot.Length];
		SpIcons = new UISprite[trItemRoot.Length];
		LbButton = new UILabel[trItemRoot.Length];
		SpComplete = new GameObject[trItemRoot.Length];
		
		CenterInfos = transform.FindChild("PnCenter");		
		
		trItemRoot[0] = CenterInfos.FindChild("Top/Items/UIGrowPlanItem00");			
		trItemRoot[1] = CenterInfos.FindChild("Top/Items/UIGrowPlanItem01");
		trItemRoot[2] = CenterInfos.FindChild("Top/Items/UIGrowPlanItem02");
		trItemRoot[3] = CenterInfos.FindChild("Top/Items/UIGrowPlanItem03");
		trItemRoot[4] = CenterInfos.FindChild("Bottom/Items/UIGrowPlanItem00");
		trItemRoot[5] = CenterInfos.FindChild("Bottom/Items/UIGrowPlanItem01");
		trItemRoot[6] = CenterInfos.FindChild("Bottom/Items/UIGrowPlanItem02");
		trItemRoot[7] = CenterInfos.FindChild("Bottom/Items/UIGrowPlanItem03");		
		
		for (int i = 0;  i < trItemRoot.Length; i++)
		{
			BtTakes[i] = trItemRoot[i].transform.FindChild("Button").GetComponent<UIButton>();			
			LbButton[i] = BtTakes[i].transform.FindChild("Label").GetComponent<UILabel>();
			// The added UIButtonTabIndex carries the slot index that OnClickTakeReward later reads
			// back from UIButton.current.
			UIButtonTabIndex tabScript = BtTakes[i].gameObject.AddComponent<UIButtonTabIndex>();
			tabScript.TabIndex = i; // 버튼 인덱스 설정

			LbAmounts[i] = trItemRoot[i].transform.FindChild("Label").GetComponent<UILabel>();
			SpIcons[i] = trItemRoot[i].transform.FindChild("SpIcon").GetComponent<UISprite>();
			SpComplete[i] = trItemRoot[i].transform.FindChild("SpComplete").gameObject;
		}

		// 성장계획 진행도		
		TopProgress = CenterInfos.FindChild("Top/Progress").GetComponent<UISlider>();
		BottomProgress = CenterInfos.FindChild("Bottom/Progress").GetComponent<UISlider>();
		// GrowPlan Context
		GrowPlanInfo = transform.FindChild("GrowInfos").gameObject;

		// CashPlan Context
		CashPlanInfo = transform.FindChild("CashInfos").gameObject;

		UILabel LbCost = GrowPlanInfo.transform.FindChild("BtBuy/LbCost").GetComponent<UILabel>();		
		// The shared builder is emptied before and after use so leftover text from other users
		// never reaches the cost label.
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.Append(GrowPlanCost.ToString());
		LbCost.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;		
		
		LbCashEventDate = CashPlanInfo.transform.FindChild("LbCashDesc1").GetComponent<UILabel>();		
	}
	
	public void CloseUI()
	{
		GrowRewards.Clear();
	
		if (gameObject.activeSelf)
			gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Shows the level track: it rebuilds GrowRewards if needed and fills both bars from the
	/// account level. Then, for each reward, it sets the take button, completion mark, gem amount
	/// and level label, and finally the total gem line.
	/// </summary>
	public void OpenGrowPlanUI()
	{
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);		
		
		LoadPtc = (WebProtocol_EventLoad)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_EventLoad));
		
		if (GrowRewards.Count <= 0)
		{ // 이벤트가 등록 된 것만 추가 시킨다.
			for (int i = 0; i < ResouceManager.instance.ListNewbieReward.Count; i++)
			{
				if (ResouceManager.instance.ListNewbieReward[i].GrowEventIndex > 0)
					GrowRewards.Add(ResouceManager.instance.ListNewbieReward[i]);
			}
		}
		
		CurrentUI = UIState.GrowPlan;
		CenterInfos.localPosition = vGrowPlanPos;
		
		if (!GrowPlanInfo.activeSelf)
			GrowPlanInfo.SetActive(true);
		
		if (CashPlanInfo.activeSelf)
			CashPlanInfo.SetActive(false);
	
		// The level is stored as a string; Int32.Parse throws on non-numeric text.
		int MyLevel = Int32.Parse(Singleton<AccountInfo>.instance.Account.Level);		
	
		// progress 처리
		// 상단진행 최고값	29Lv
		// 하단진행 최고값	48Lv
			
		int diffvalue = MyLevel - 8;
		if (diffvalue < 0) diffvalue = 0;	
	
		// The top bar spans 19 levels starting at level 8: level 18 gives (18 - 8) / 19 ≈ 0.53,
		// and levels below 8 clamp to 0.
		TopProgress.value = (float)(diffvalue) / 19;
		
		diffvalue = MyLevel - 27;					
		if (diffvalue < 0) diffvalue = 0;
		
		// The bottom bar starts at level 27: level 36 gives 9 / 19 ≈ 0.47.
		BottomProgress.value = (float)diffvalue / 19;		
		
		Utility.Game.stringBuilder.Length = 0;		
		
		bool bCanTake = false;		
		
		int TotalJewel = 0;
			
		for (int i = 0; i < GrowRewards.Count; i++)
		{			
			LbButton[i].text = Localization.Get("MessageBoxTake"); //"받기";			
			if (BtTakes.Length > i) // button
			{
				// A button is enabled only if the level is reached, the reward is above the last
				// claimed Value and no earlier slot was enabled, so rewards are claimed one at a
				// time in list order.
				bool bCan = GrowRewards[i].Value <= MyLevel && LoadPtc.GrowPlanValue < GrowRewards[i].Value && bCanTake == false;
				if (bCan)
					bCanTake = true;				

				BtTakes[i].isEnabled = bCan;				
			}
			
			// Rewards at or below the last claimed Value are marked done; while GrowPlanValue is
			// negative (not bought), none are.
			if (LoadPtc.GrowPlanValue >= GrowRewards[i].Value)
				SpComplete[i].SetActive(true);
			else
			{					
				if (SpComplete[i].activeSelf)
					SpComplete[i].SetActive(false);
			}
			
			// set icon
			if (LbAmounts.Length > i) // icon
			{
				ItemRes ItemRes = ResouceManager.instance.GetResItem(GrowRewards[i].GrowEventIndex);	
			
				if (ItemRes != null)
				{
					// Only rewards whose item resource exists add to the total shown as the
					// maximum gem count.
					TotalJewel += ItemRes.Amount;
					
					Utility.Game.stringBuilder.AppendFormat("X{0}", ItemRes.Amount);					
					LbAmounts[i].text = Utility.Game.stringBuilder.ToString();
					Utility.Game.stringBuilder.Length = 0;	
				}
			
				SpIcons[i].spriteName = "MenuJewel";
			
				SpIcons[i].width = 60; //아이템을 다 만들기전까지 이미지가 안나오고 있음 60 은 what to do 이미지 size
			}			
			
			// Slots 0-3 write the top bar's labels Lb01-Lb04, and slots 4-7 write the bottom bar's
			// Lb01-Lb04 through i - 3.
			if (i < 4) // Top
			{
				Utility.Game.stringBuilder.AppendFormat("Lb{0:D2}", (i + 1));

				TopProgress.transform.FindChild(Utility.Game.stringBuilder.ToString()).GetComponent<UILabel>().text = string.Format("LV{0}", GrowRewards[i].Value);
				Utility.Game.stringBuilder.Length = 0;
			}
			else
			{
				Utility.Game.stringBuilder.AppendFormat("Lb{0:D2}", (i - 3));
				
				BottomProgress.transform.FindChild(Utility.Game.stringBuilder.ToString()).GetComponent<UILabel>().text = string.Format("LV{0}", GrowRewards[i].Value);
				Utility.Game.stringBuilder.Length = 0;
			}			
		}
		
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("GrowPlanDesc3") /*"최대 {0}"*/, TotalJewel);
		GrowPlanInfo.transform.FindChild("LbGrowDesc3").GetComponent<UILabel>().text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;		
	}
	
	/// <summary>
	/// Shows the prepaid track: it writes the event period and updates both bars from the point
	/// total. Then, for each CashEventInfos entry, it sets the button label, enable state,
	/// completion mark and threshold label.
	/// </summary>
	public void OpenCashPlanUI()
	{
		if (!gameObject.activeSelf)
			gameObject.SetActive(true);		
		
		LoadPtc = (WebProtocol_EventLoad)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_EventLoad));		
		
		CurrentUI = UIState.CashPlan;
		CenterInfos.localPosition = Vector3.zero;
		
		if (GrowPlanInfo.activeSelf)
			GrowPlanInfo.SetActive(false);
		
		if (!CashPlanInfo.activeSelf)
			CashPlanInfo.SetActive(true);				
	
		// 선납 상품 기간 표시
		Utility.Game.stringBuilder.Length = 0;
		// The localized format receives the month, day and hour of the start time, followed by the
		// same three fields of the end time.
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("CashEventDate"),
			LoadPtc.EventStartTime.Month,LoadPtc.EventStartTime.Day,LoadPtc.EventStartTime.Hour,
			LoadPtc.EventEndTime.Month,LoadPtc.EventEndTime.Day,LoadPtc.EventEndTime.Hour);
		LbCashEventDate.text = Utility.Game.stringBuilder.ToString();
		
		Utility.Game.stringBuilder.Length = 0;
	
		// Progress Bar UPdate
		UpdateCashProgress();	
		
		bool bCanTake = false;
		
		for (int i = 0; i < LoadPtc.CashEventInfos.Count; i++)
		{
			bool bComplete = false;
			// Starts true; only an entry that is reached and already received (index below
			// CashEventRecv) turns it off.
			bool bCanTakeItem = true;
			
			// 포인트가 성공보상항목보다 크다!
			if (LoadPtc.CashEventInfos[i].SuccessValue <= LoadPtc.CashEventPoint)
			{
				LbButton[i].text = Localization.Get("MessageBoxTake"); //"받기";
				// 받은 갯수 보다 작으면 완료 표시!
				if (i < LoadPtc.CashEventRecv)
				{
					bCanTakeItem = false; // 버튼을 누르지 못한다.
					bComplete = true;
				}
			}			
			else
			{
				LbButton[i].text = Localization.Get("ArenaGiftMng");
			}
			
			// Only the first entry not yet received gets an enabled button, whether reached or
			// not. With CashEventRecv 2 and three entries reached, slots 0-1 are complete and
			// disabled, slot 2 is enabled and later slots are disabled.
			BtTakes[i].isEnabled = bCanTakeItem && !bCanTake;
			
			if (bCanTakeItem)
				bCanTake = true;
			
			SpComplete[i].SetActive(bComplete);
			
			SpIcons[i].spriteName = "junepackage_1";
			SpIcons[i].width = 80;
			LbAmounts[i].text = string.Empty;

			if (i < 4) // Top
			{
				Utility.Game.stringBuilder.AppendFormat("Lb{0:D2}", (i + 1));
				TopProgress.transform.FindChild(Utility.Game.stringBuilder.ToString()).GetComponent<UILabel>().text = string.Format("{0:n0}", LoadPtc.CashEventInfos[i].SuccessValue);
				Utility.Game.stringBuilder.Length = 0;
			}
			else
			{
				Utility.Game.stringBuilder.AppendFormat("Lb{0:D2}", (i - 3));

				BottomProgress.transform.FindChild(Utility.Game.stringBuilder.ToString()).GetComponent<UILabel>().text = string.Format("{0:n0}", LoadPtc.CashEventInfos[i].SuccessValue);
				Utility.Game.stringBuilder.Length = 0;
			}
		}
	}
	
	/// <summary>
	/// Places each bar between the two thresholds around the current points, with each quarter of a
	/// bar spanning one pair of thresholds. With top thresholds 100, 200, 300, 400 and 150 points,
	/// the first threshold at or above 150 is index 1, so (150 - 100) / (200 - 100) / 4 + 0.25 =
	/// 0.375. Points at or below the first threshold give 0, and points above all four give 1.
	/// </summary>
	void UpdateCashProgress()
	{	
		// The top bar is only updated with at least four entries, and the bottom bar with at least
		// eight.
		if (LoadPtc.CashEventInfos.Count > 3) // 상단
		{
			int iBigIndex = -1;
			
			for (int i = 0; i < 4; i++)
			{
				if (LoadPtc.CashEventPoint <= LoadPtc.CashEventInfos[i].SuccessValue)
				{
					iBigIndex = i;
					break;
				}
			}
			
			if (iBigIndex > 0)
			{
				int left = LoadPtc.CashEventInfos[iBigIndex - 1].SuccessValue;
				int right = LoadPtc.CashEventInfos[iBigIndex].SuccessValue;
				
				TopProgress.value = ((float)(LoadPtc.CashEventPoint - left) / (float)(right - left)) / 4 + 0.25f * iBigIndex;
			}
			else if (iBigIndex == -1)
			{// 클리어
				TopProgress.value = 1.0f;
			}
			else
			{// 0
				TopProgress.value = 0.0f; 
			}
		}
		
		// 하단 진행바 성공 
		if (LoadPtc.CashEventInfos.Count > 7) // 하단
		{	
			int iBigIndex = -1;
			
			for (int i = 4; i < 8; i++)
			{
				if (LoadPtc.CashEventPoint <= LoadPtc.CashEventInfos[i].SuccessValue)
				{
					iBigIndex = i;
					break;
				}
			}
			
			// Works like the top bar but offset by 4: index 4 means the points are at or below the
			// fifth threshold, which shows as 0.
			if (iBigIndex > 4)
			{
				int left = LoadPtc.CashEventInfos[iBigIndex - 1].SuccessValue;
				int right = LoadPtc.CashEventInfos[iBigIndex].SuccessValue;
				
				BottomProgress.value = ((float)(LoadPtc.CashEventPoint - left) / (float)(right - left)) / 4 + 0.25f * (iBigIndex - 4);
			}
			else if (iBigIndex == -1)
			{// 클리어
				BottomProgress.value = 1.0f;
			}
			else
			{// 0
				BottomProgress.value = 0.0f; 
			}
		}
	}
	
	/// <summary>
	/// For a lottery box item, returns the resource of the first entry in its lottery list;
	/// otherwise, or when that list is empty, returns the item unchanged.
	/// </summary>
	ItemRes GetLotteryFirstItem(ItemRes item)
	{	
		if (item.ItemType == ItemRes.EItemType.Lottery)
		{
			List<int> ListLotteryIndex = ResouceManager.instance.GetLotteryListOfBox(item.RefID);
			
			if (ListLotteryIndex.Count > 0)
			{
				ItemRes FstItemRes = ResouceManager.instance.GetResItem(ListLotteryIndex[0]);

				return FstItemRes;
			}
		}
		
		return item;
	}
	
	#region CallUI
	/// <summary>
	/// Checks run in order: VIP level at least 1, plan not yet bought, enough gems. Only when all
	/// three pass does the confirm box appear, and its yes answer calls BuyGrowPlan.
	/// </summary>
	public void OnClickBuyGrowPlan()
	{
		// VIP 1 이상이어야 함!
		// 서버 사이드에서 검점하지만 클라에서도 막아준다.
		if (Singleton<AccountInfo>.instance.Account.VIPLevel < 1)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox
				(MessageBoxType.MBT_Confirm, Localization.Get("GrowPlanLowLevel") /*"10 레벨 이상의 냥떙부터 구입하실 수 있습니다."*/);
			return;
		}	
		
		// 이미구입을했다면
		if (LoadPtc.GrowPlanValue >= 0)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox
				(MessageBoxType.MBT_Confirm, Localization.Get("GrowPlanHas") /*"이미 구입하신 이벤트 상품 입니다."*/);
			return;
		}
		
		// Gems are stored as a string and parsed for the comparison with GrowPlanCost.
		if (int.Parse(Singleton<AccountInfo>.instance.Account.Gem) < GrowPlanCost)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox
				(MessageBoxType.MBT_Both, Localization.Get("ErrorLowJewel") /*"보석이 부족합니다.\n상점에 가시겠습니까?"*/, ErrorLowJewel, null, Localization.Get("RechargeShop") /*"상점으로"*/);
				return;
		}
		
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox
			(MessageBoxType.MBT_Both, Localization.Get("GrowPlanAskBuy") /*"성장 계획을 구입하시겠습니까?"*/, BuyGrowPlan, null);
	}
	
	void ErrorLowJewel(bool bResult)
	{
		if (bResult)
			Singleton_PrefabUI<PopupUI_Recharge>.instance.OpenShop();		
	}
	
	void BuyGrowPlan(bool bResult)
	{
		if (bResult)
		{
			WebProtocol_EventGrowPlan ptc = (WebProtocol_EventGrowPlan)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_EventGrowPlan));
			ptc.TakeValue = 0; // 성장계획구입의 경우
			// One method handles both the success and the failure reply; it only acts on error
			// code 0.
			ptc.Request(AckBuyGrowPlan, AckBuyGrowPlan);
		}
	}
	
	void AckBuyGrowPlan(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			Utility.Game.stringBuilder.Length = 0;
			// GrowPlan 구입되었습니다.
			Utility.Game.stringBuilder.Append(Localization.Get("GrowPlan"));
			Utility.Game.stringBuilder.Append(Localization.Get("BuyItemSuccess"));
			string strMessage = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, strMessage);
			
			// WebProtocol_EventLoad 프로토콜을 다시 보내줘야 함 - 구입후 보상을 받아야 하기때문
			WebProtocol_EventLoad ptc = (WebProtocol_EventLoad)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_EventLoad ));
			
			// Writing 0 makes the checks that treat GrowPlanValue >= 0 as purchased see the plan
			// as bought. It also makes every level reward with a Value above 0 claimable on the
			// next open.
			ptc.GrowPlanValue = 0; // 재요청 처리를 잡아 준다.
		} 			
	}
	
	public void OnClickTakeReward() // 버튼 클릭 이벤트 함수(냥떙성장계획, 선납보상상품 공통)
	{
		// The index comes from the UIButtonTabIndex added in InitUI, so slot order matches the
		// per-slot arrays.
		int iClickIndex = UIButton.current.GetComponent<UIButtonTabIndex>().TabIndex;
		
		CurrentClickButton = iClickIndex;
		
		if (CurrentUI == UIState.GrowPlan)
		{
			if (LoadPtc.GrowPlanValue < 0)
			{ // 구입 안했다!
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox
					(MessageBoxType.MBT_Confirm, Localization.Get("GrowPlanNotBuy") /*"냥떙성장계획을 구입하여야 합니다.*/);
				return;				
			}	
			
			// Sends the reward's level Value as TakeValue; AckTakeGrowPlan finds the same reward
			// again through CurrentClickButton.
			if (GrowRewards.Count > iClickIndex)
			{
				WebProtocol_EventGrowPlan ptc = (WebProtocol_EventGrowPlan)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_EventGrowPlan));
				ptc.TakeValue = GrowRewards[iClickIndex].Value;				
				ptc.Request(AckTakeGrowPlan, AckTakeGrowPlan);
			}
		}
		else // Cash Plan : 선납
		{
			if (LoadPtc.CashEventInfos.Count <= CurrentClickButton)
				return;
			
			string strMessage = String.Empty;
			
			Utility.Game.stringBuilder.Length = 0;
			// 선납 보상 상품을 획득합니다.
			Utility.Game.stringBuilder.AppendFormat("[FFFF00]{0}\n", Localization.Get("CashEventTakeTitle"));
			Utility.Game.stringBuilder.Append("[FFFFFF]");
			
			for (int i = 0; i < LoadPtc.CashEventInfos[CurrentClickButton].RewardIndex.Length; i++)
			{
				ItemRes ResItem = ResouceManager.instance.GetResItem(LoadPtc.CashEventInfos[CurrentClickButton].RewardIndex[i]);
				if (ResItem != null)
				{
					// 보상 아이템 리스트!
					Utility.Game.stringBuilder.AppendFormat("- {0}\n", ResItem.ItemName);
				}
			}
			
			strMessage = Utility.Game.stringBuilder.ToString();
			
			// A reached entry not yet received opens a take box that calls Callback_TakeCashPlan.
			// A reached entry already received shows nothing, and an unreached entry shows the
			// reward list for information only.
			if (LoadPtc.CashEventInfos[CurrentClickButton].SuccessValue <= LoadPtc.CashEventPoint)
			{
				// 받을 수 있는 포인트 이상이다					
				if (CurrentClickButton >= LoadPtc.CashEventRecv)
				{
					// 보상 획득
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
					MessageBoxType.MBT_Both, strMessage, Callback_TakeCashPlan, null, Localization.Get("MessageBoxTake") /*"받기"*/, null, TextAlignment.Left, "Sound_Ui_lobby_button_click");					
				}
			}
			else
			{
				// 구매할 수 없다. 			
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
					MessageBoxType.MBT_Confirm, strMessage, null, null, null, null, TextAlignment.Left, "Sound_Ui_lobby_button_click");
			}
		}
	}
	
	/// <summary>
	/// On success, shows the gem amount, stores the claimed Value as GrowPlanValue and reopens the
	/// level view, which moves the enabled button to the next reward.
	/// </summary>
	void AckTakeGrowPlan(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			if (GrowRewards.Count > CurrentClickButton)
			{
				ItemRes ResItem = ResouceManager.instance.GetResItem(GrowRewards[CurrentClickButton].GrowEventIndex);
			
				if (ResItem != null)
				{
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm
					, string.Format(Localization.Get("BuyJewel") /*"보석 {0}개가 획득 되었습니다."*/, ResItem.Amount));					
				}
				
				// 수신결과를 받아야 한다.					
				WebProtocol_EventLoad ptc = (WebProtocol_EventLoad)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_EventLoad));
				ptc.GrowPlanValue = GrowRewards[CurrentClickButton].Value;
				
				OpenGrowPlanUI();
			}			
		}		
	}
	#endregion
	/// <summary>
	/// Sends the prepaid claim request without a slot index; on success, AckTakeCashPlan reopens
	/// the cash view to refresh points, marks and buttons.
	/// </summary>
	void Callback_TakeCashPlan(bool bResult)
	{
		if (bResult)
		{	
			// 선납 보상! 
			WebProtocol_EventCashPlan ptc = (WebProtocol_EventCashPlan)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_EventCashPlan));
			ptc.Request(AckTakeCashPlan, AckTakeCashPlan);			
		}
	}
	
	void AckTakeCashPlan(int iErrorCode)
	{
		if (iErrorCode == 0)
		{		
			OpenCashPlanUI();	
		}
	}
}
