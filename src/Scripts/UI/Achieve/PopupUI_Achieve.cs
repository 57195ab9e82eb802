/*
 * Shows an achievement popup with four quest tabs (Normal, Day, Week, QEvent), each backed by a
 * pool of reused UIAchieveInfo items under one grid. Init attaches the popup to a UI camera,
 * caches its widgets, creates five hidden items per type and gets the quest-info protocol.
 * OpenWindow sends a request, and AckGetQuestInfo fills the pools, totals completed levels,
 * selects tab 0 and shows the popup. Switching tabs hides the old tab's filled items and shows the
 * new one's.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupUI_Achieve : Singleton_PrefabUI<PopupUI_Achieve>
{
	ResQuest.EQuestType CurrentQuestType;
	
	WebProtocol_QuestGetInfo QuestPtc;

	/// <summary>
	/// ItemCount[t] is how many entries at the front of QuestList[t] hold data. Only those entries
	/// are shown or cleared; the rest are spare.
	/// </summary>
	int[] ItemCount = new int[4];
	List<UIAchieveInfo>[] QuestList = new List<UIAchieveInfo>[4];
	
	UILabel LbCompleteCount;
	
	UIScrollView PnAchieve;
	UIGrid AchieveGrid;
	UIButton_Tab Tabs;
	
	UILabel LbGameCenter;
	UIButton BtGameCenter;
	UISprite SpGameCenter;
	
	public override void Init()
	{
		UIAnchor[] anchors = gameObject.GetComponentsInChildren<UIAnchor>();
		
		// 현재 가능한 UI 카메라를 검색하여 붙인다.
		GameObject cameraObject = null;
		// The message camera is preferred over the plain UI camera. If neither exists, the popup
		// keeps its parent and its anchors keep their camera.
		cameraObject = GameObject.FindGameObjectWithTag("UIMsgCamera");
		if(cameraObject == null)
			cameraObject = GameObject.FindGameObjectWithTag("UICamera");
		if(cameraObject != null)
		{
			gameObject.transform.parent = cameraObject.transform;
			NGUITools.SetLayer(gameObject, cameraObject.layer);
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localRotation = Quaternion.identity;
			gameObject.transform.localScale = Vector3.one;
			
			for(int i=0;i<anchors.Length;i++)
			{
				anchors[i].uiCamera = cameraObject.GetComponent<Camera>();
			}
		}
		
		Transform PnNaGaYo = transform.FindChild("Anchor_Center/PnRoot/PN_NaGaYo");
		LbCompleteCount = PnNaGaYo.FindChild("LB_CompleteCount").GetComponent<UILabel>();
		
		LbGameCenter = PnNaGaYo.FindChild("LbGameCenter").GetComponent<UILabel>();
		SpGameCenter = PnNaGaYo.FindChild("GameCenterIcon").GetComponent<UISprite>();
		BtGameCenter = PnNaGaYo.FindChild("BtGameCenter").GetComponent<UIButton>();
		
		LbGameCenter.text = Localization.Get("GooglePlayAchive");
		
		SpGameCenter.spriteName = "PlayGameIcon";
		
		// The game-center label, icon and button start hidden.
		LbGameCenter.cachedGameObject.SetActive(false);
		SpGameCenter.cachedGameObject.SetActive(false);
		BtGameCenter.gameObject.SetActive(false);
				
		PnAchieve = transform.FindChild("Anchor_Center/PnRoot/PN_AchieveList").GetComponent<UIScrollView>();
		AchieveGrid = PnAchieve.transform.FindChild("AchieveGrid").GetComponent<UIGrid>();
		
		Tabs = transform.FindChild("Anchor_Center/PnRoot/AchieveTabs").GetComponent<UIButton_Tab>();
		
		for (int i=0;i<QuestList.Length;i++)
		{
			QuestList[i] = new List<UIAchieveInfo>();
		}
		
		// Creates 20 inactive items in total. SetAchieveListInfo adds more in blocks of five when
		// a type runs out.
		PrecacheAchieveList(5, ResQuest.EQuestType.Normal);
		PrecacheAchieveList(5, ResQuest.EQuestType.Day);
		PrecacheAchieveList(5,ResQuest.EQuestType.Week);
		PrecacheAchieveList(5,ResQuest.EQuestType.QEvent);
		
		
		QuestPtc = (WebProtocol_QuestGetInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_QuestGetInfo));
	}
	
	public override void PressBackKey()
	{
		OnCloseAchieve();
	}
	
	public void AttachItem(Transform tr)
	{
		tr.parent = AchieveGrid.transform;
	}
	
	public void RepositionItems()
	{
		AchieveGrid.repositionNow = true;
	}
	
	public override void OpenWindow(ResultDelegate resultDele = null)
	{
		UIButton_FoldMenu.bSetNewQuest = false;
		
		if(UIButton.current != null)
		{
			Transform TrNew = UIButton.current.transform.FindChild("SpNew");
			if(TrNew != null && TrNew.gameObject.activeSelf)
				TrNew.gameObject.SetActive(false);
		}
		
		// Web방식
		if(QuestPtc != null)
			QuestPtc.Request(AckGetQuestInfo, AckGetQuestInfo);
		
		UIButton.DisableAll = false;
		
		um = resultDele;
	}
	
	void AckGetQuestInfo(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			// Resets every count and hides every item, so entries from an earlier opening do not
			// stay visible.
			ClearAllList();
			
			int iQuestNum = 0;
			
			for(int i=0;i<QuestPtc.QuestList.Count;i++)
			{
				ResQuest tempQuest = ResouceManager.instance.GetResQuest(QuestPtc.QuestList[i].QuestIdx, QuestPtc.QuestList[i].Qualification);
				if(tempQuest == null)
				{
					continue;
				}
				
				// Each quest adds Level-1 to the completed total; for example, level 3 adds 2.
				// Quests missing from resources are skipped.
				iQuestNum += tempQuest.Level-1;
				SetAchieveListInfo(tempQuest, QuestPtc.QuestList[i].Qualification, QuestPtc.QuestList[i].type);
			}
			
			// Protocol entries are cleared after use.
			QuestPtc.QuestList.Clear();
			
			Tabs.ForceClickTab(0);
			
			LbCompleteCount.text = string.Format(Localization.Get("QuestNaGaYo"), iQuestNum, ResouceManager.instance.GetQuestNum());
			
			if(gameObject.activeSelf == false)
			{
				gameObject.SetActive(true);
			}
		}
	}
	
	public void DelegatedOnClickTabAchieve(int TabIdx, int OldTabIdx)
	{
		// The old tab's items are cleared and hidden only when the tab actually changes.
		if (OldTabIdx != TabIdx)
			DisableQuestList((ResQuest.EQuestType) OldTabIdx);
		
		// The tab index is cast straight to EQuestType, so tab i shows QuestList[i].
		CurrentQuestType = (ResQuest.EQuestType)TabIdx;
		ActiveList(CurrentQuestType);
	}
	
	void PrecacheAchieveList(int Count, ResQuest.EQuestType type)
	{
		for (int i=0;i<Count;i++)
		{
			GameObject ItemObject = Instantiate(Resources.Load("Prefabs/UI/AchieveItem"), Vector3.zero,Quaternion.identity) as GameObject;
			Transform tr = ItemObject.transform;
			tr.parent = AchieveGrid.transform;
			tr.localPosition = Vector3.zero;
			tr.localRotation = Quaternion.identity;
			tr.localScale = Vector3.one;
			UIAchieveInfo AchieveInfo = ItemObject.GetComponent<UIAchieveInfo>();
			AchieveInfo.InitUI();
			QuestList[(int)type].Add(AchieveInfo);
			
			ItemObject.SetActive(false);
		}
	}
	
	void ActiveList(ResQuest.EQuestType type)
	{
		for (int i=0;i<ItemCount[(int)type];i++)
		{
			QuestList[(int)type][i].gameObject.SetActive(true);
		}
		

		AchieveGrid.repositionNow = true;
		PnAchieve.ResetPosition();
		
	}
	
	void SetAchieveListInfo(ResQuest quest, int Qualification, ResQuest.EQuestType type)
	{
		// Quests with no rewards get no list entry, but they still count toward the completed
		// total.
		if (quest.RewardCount == 0)
			return;
		
		// Grows the pool when it is full; for example, with 5 items and ItemCount 5, 5 > 4 adds
		// five more, making 10.
		if (ItemCount[(int)type] > QuestList[(int)type].Count-1)
		{
			PrecacheAchieveList(5, type);
		}
		
		// The slot index is passed along with the quest data.
		QuestList[(int)type][ItemCount[(int)type]].SetData(quest,Qualification, type,ItemCount[(int)type]);
		
		ItemCount[(int)type] ++;
	}
	
	void ClearAllList()
	{
		// Covers all four quest types, including slots left from earlier pool growth.
		for (int type=0;type<4;type++)
		{
			ItemCount[(int)type] = 0;	
			for (int i=0;i<QuestList[(int)type].Count;i++)
			{
				QuestList[(int)type][i].gameObject.SetActive(false);
			}
		}
	}
	
	void DisableQuestList(ResQuest.EQuestType type)
	{
		for (int i=0;i<ItemCount[(int)type];i++)
		{
			// Each item's completion display is cleared before it is hidden.
			QuestList[(int)type][i].ClearCompleteList();
			QuestList[(int)type][i].gameObject.SetActive(false);
		}
	}
	
	
	public void OnClickGameCenterAchieve()
	{
		PlayGameCenterManager.Instance.ShowAchievementsUI();
	}
	
	public void OnCloseAchieve()
	{
		CloseWindow(true);
	}
}
