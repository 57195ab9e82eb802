/*
 * Fills one row of a quest list from a ResQuest and can unfold, under that row, pooled rows for
 * the earlier, finished steps of the same quest chain. InitUI must run first: it caches the row's
 * child widgets and creates two hidden step rows attached to the PopupUI_Achieve popup. SetData
 * writes the title, description, reward icon and a progress bar measured from the previous step's
 * qualification. OnClickViewComplete toggles: one press walks back through GetPrevResQuest and
 * fills step rows with SetCompleteListInfo, the next press hides them through ClearCompleteList,
 * and both ask the popup to reposition its items.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;


public class UIAchieveInfo : MonoBehaviour {
	int Index = 0;
	UISprite SpGuage = null;
	UISprite SpGiftIcon = null;
	UISprite SpBackGround = null;
	UILabel LbTitle = null;
	UILabel LbGiftCount = null;
	UILabel LbAchieveDesc = null;
	UILabel LbGuageCount = null;
	UILabel ViewCompleteLable = null;
	GameObject MissionComplete = null;
	GameObject BtCompleteView = null;

	GameObject SpNew = null;

	bool bSwitchButton = false;

	/// <summary>
	/// Progress count given to SetData; OnClickViewComplete reuses it as the starting point for
	/// finding the previous step.
	/// </summary>
	int CurrentQulification = 0;

	ResQuest Quest = null;
	
	/// <summary>
	/// Shared buffer; every use sets Length back to 0 afterwards so text from one format never
	/// leaks into the next.
	/// </summary>
	StringBuilder sb = new StringBuilder();

	/// <summary>
	/// Caches the widgets of one finished-step row; the prefab must contain all four child paths
	/// looked up in the constructor.
	/// </summary>
	struct SChildItem
	{
		public GameObject go;
		public UILabel LbAchieveDesc;
		public UISprite SpGiftIcon;
		public UILabel LbGiftCount;
		public UILabel LbQulification;

		public SChildItem(GameObject InGo)
		{
			go = InGo;
			LbAchieveDesc = go.transform.FindChild("LB_AchieveDesc").GetComponent<UILabel>();
			SpGiftIcon = go.transform.FindChild("SP_GiftIcon").GetComponent<UISprite>();
			LbGiftCount = go.transform.FindChild("LB_GiftCount").GetComponent<UILabel>();
			LbQulification = go.transform.FindChild("AchieveGuage/LB_Count").GetComponent<UILabel>();
		}
	};
	/// <summary>
	/// Pool of step rows that grows two at a time and never shrinks; entries at or past
	/// ActiveCompleteList are inactive.
	/// </summary>
	List<SChildItem> CompleteQuestList = new List<SChildItem>();
	
	/// <summary>
	/// Number of pooled rows in use, which is also the index of the next free row.
	/// </summary>
	int ActiveCompleteList = 0;
		

	public void InitUI()
	{
		BtCompleteView = transform.FindChild("BT_ViewComplete").gameObject;
		LbTitle = transform.FindChild("LB_Title").GetComponent<UILabel>() as UILabel;
		LbGiftCount = transform.FindChild("SP_GiftIconBG/LB_GiftCount").GetComponent<UILabel>() as UILabel;
		SpGiftIcon = transform.FindChild("SP_GiftIconBG/SP_GiftIcon").GetComponent<UISprite>() as UISprite;
		LbAchieveDesc = transform.FindChild("LB_AchieveDesc").GetComponent<UILabel>() as UILabel;
		SpGuage = transform.FindChild("AchieveGuage/SP_Guage").GetComponent<UISprite>() as UISprite;
		LbGuageCount = transform.FindChild("AchieveGuage/LB_Count").GetComponent<UILabel>() as UILabel; 
		SpBackGround = transform.FindChild("SP_BackGround").GetComponent<UISprite>() as UISprite;
		SpNew = transform.FindChild("SpNew").gameObject;

		ViewCompleteLable = transform.FindChild("BT_ViewComplete/Label").GetComponent<UILabel>() as UILabel;
		MissionComplete = transform.FindChild("MissionComplete").gameObject as GameObject;
		MissionComplete.SetActive(false);

		// Two rows are made up front, so a short chain can be shown without instantiating during
		// the click.
		PrecacheCompleteAchieveList(2);
	}

	/// <summary>
	/// Raises the background depth from 0 to 10 and shows the completion marker; SetData puts the
	/// depth back to 0 for unfinished quests because rows are rebound.
	/// </summary>
	public void Complete()
	{
		SpBackGround.depth = 10;
		MissionComplete.SetActive(true);
	}

	public void SetData(ResQuest InQuest, int Count, ResQuest.EQuestType type, int InIndex)
	{
		Index = InIndex;
		Quest = InQuest;

		CurrentQulification = Count;

		// The flag is cleared on the ResQuest itself, so the "new" marker appears only the first
		// time this quest is bound.
		if (InQuest.bIsNew == true)
		{
			SpNew.SetActive(true);
			InQuest.bIsNew = false;
		}
		else
		{
			if (SpNew.activeSelf == true)
			{
				SpNew.SetActive(false);
			}
		}
			
			
		if(InQuest.bComplete == true)
		{
			Complete();
		}
		else
		{
			SpBackGround.depth = 0;
			MissionComplete.SetActive(false);
		}
			

		switch(type)
		{
		case ResQuest.EQuestType.Normal:
		{
			LbTitle.text = Localization.Get("QuestNormal");
			sb.AppendFormat(Localization.Get("QuestItemDesc"), Quest.Level, Quest.Desc);
			LbAchieveDesc.text = sb.ToString();
			sb.Length = 0;
					
			// Only the Normal type gets the level-prefixed description and keeps the
			// view-completed button visible.
			BtCompleteView.SetActive(true);
			break;
		}

		case ResQuest.EQuestType.Day:
		{
			LbTitle.text = Localization.Get("QuestDay");
			LbAchieveDesc.text = Quest.Desc;
			BtCompleteView.SetActive(false);
			break;
		}
				
		case ResQuest.EQuestType.Week:
		{
			LbTitle.text = Localization.Get("QuestWeek");
			LbAchieveDesc.text = Quest.Desc;
			BtCompleteView.SetActive(false);
			break;
		}
		case ResQuest.EQuestType.QEvent:
		{
			LbTitle.text = Localization.Get("QuestEvent");
			LbAchieveDesc.text = Quest.Desc;
			BtCompleteView.SetActive(false);
			break;
		}
		}

		// A reward type outside these cases leaves the icon from whatever quest this row showed
		// before.
		switch(Quest.RewardType)
		{
		case ResQuest.ERwardType.Gold : { SpGiftIcon.spriteName = "MenuGold"; break; }
		case ResQuest.ERwardType.Jewel : { SpGiftIcon.spriteName = "MenuJewel"; break; }
		case ResQuest.ERwardType.Heart : { SpGiftIcon.spriteName = "MenuHeart"; break; }
		case ResQuest.ERwardType.Relic: { SpGiftIcon.spriteName = "relic_goldglass"; break; }
		case ResQuest.ERwardType.MagicPowder: { SpGiftIcon.spriteName = "relic_magicsand"; break; }
		}
			

		sb.AppendFormat(Localization.Get("ItemCount"), Quest.RewardCount);
		LbGiftCount.text = sb.ToString();
		sb.Length = 0;


		// Progress is shown relative to the previous step when its level differs: previous
		// qualification 10, this one 25, count 17 gives "7/15" and a fill of about 0.47.
		int maxQulification = Quest.Qualification;
		int currQulification = CurrentQulification;
		ResQuest prevQ = ResouceManager.instance.GetPrevResQuest(Quest.Index, CurrentQulification);
		if (null != prevQ)
		{
			if (prevQ.Level != Quest.Level)
			{
				maxQulification -= prevQ.Qualification;
				currQulification -= prevQ.Qualification;
			}
		}

		sb.AppendFormat("{0}/{1}", currQulification, maxQulification);	
		LbGuageCount.text = sb.ToString();
		sb.Length = 0;

		SpGuage.fillAmount  = (float)currQulification / (float)maxQulification;
		// Resets the toggle and its label so the next press of the button expands rather than
		// collapses.
		bSwitchButton = false;
		ViewCompleteLable.text = Localization.Get("QuestCompleteInfo");

		sb.AppendFormat("AchieveItem_{0}", InIndex);
		gameObject.name = sb.ToString();
		sb.Length = 0;
	}

	/// <summary>
	/// Instantiates Count rows from the prefab, attaches each to the popup, then resets local
	/// position, rotation and scale so they sit at the parent's origin until the popup repositions
	/// them; rows stay hidden until used.
	/// </summary>
	void PrecacheCompleteAchieveList(int Count)
	{
		for(int i = 0; i < Count; ++i)
		{
			GameObject go = Instantiate(Resources.Load("Prefabs/UI/AchieveItem_Complete"), Vector3.zero, Quaternion.identity) as GameObject;

			Transform MyTrn = go.transform;
			Singleton_PrefabUI<PopupUI_Achieve>.instance.AttachItem(MyTrn);
			MyTrn.localPosition = Vector3.zero;
			MyTrn.localRotation = Quaternion.identity;
			MyTrn.localScale = Vector3.one;

			SChildItem ChildItem = new SChildItem(go);
			CompleteQuestList.Add(ChildItem);

			go.SetActive(false);
		}
	}

	void SetCompleteListInfo(ResQuest quest, ResQuest PrevQuest)
	{	
		// The pool grows by two when the next index is past its end; each call uses one row, so
		// one growth is enough per call.
		if (ActiveCompleteList > (CompleteQuestList.Count -1))
		{
			PrecacheCompleteAchieveList(2);
		}

		CompleteQuestList[ActiveCompleteList].go.SetActive(true);
	
		CompleteQuestList[ActiveCompleteList].LbAchieveDesc.text = string.Format(Localization.Get("QuestItemDesc"), quest.Level, quest.Desc);

		switch(quest.RewardType)
		{
		case ResQuest.ERwardType.Gold : { CompleteQuestList[ActiveCompleteList].SpGiftIcon.spriteName = "MenuGold"; break; }
		case ResQuest.ERwardType.Jewel : { CompleteQuestList[ActiveCompleteList].SpGiftIcon.spriteName = "MenuJewel"; break; }
		case ResQuest.ERwardType.Heart : { CompleteQuestList[ActiveCompleteList].SpGiftIcon.spriteName = "MenuHeart"; break; }
		case ResQuest.ERwardType.Relic: { CompleteQuestList[ActiveCompleteList].SpGiftIcon.spriteName = "relic_goldglass"; break; }
		case ResQuest.ERwardType.MagicPowder: { CompleteQuestList[ActiveCompleteList].SpGiftIcon.spriteName = "relic_magicsand"; break; }
		}

		CompleteQuestList[ActiveCompleteList].LbGiftCount.text = string.Format(Localization.Get("ItemCount"),quest.RewardCount);

		// A finished step is shown as full, numerator equal to denominator, using the width of
		// that step: qualification 25 after a previous 10 gives "15/15", and with no previous step
		// the whole qualification is used.
		int NumerAndDenominator = quest.Qualification;
		if(PrevQuest != null)
		{
			NumerAndDenominator = quest.Qualification - PrevQuest.Qualification;
		}
		sb.AppendFormat("{0}/{1}", NumerAndDenominator, NumerAndDenominator);
		CompleteQuestList[ActiveCompleteList].LbQulification.text = sb.ToString();
		sb.Length = 0;

		// D2 pads the row number, so row 3's third step is named "AchieveItem_3_02".
		sb.AppendFormat("AchieveItem_{0}_{1:D2}",Index,ActiveCompleteList);
		CompleteQuestList[ActiveCompleteList].go.name = sb.ToString();
		sb.Length = 0;
		++ActiveCompleteList;
	}

	/// <summary>
	/// Hides only the rows in use and resets the counter, so the same pooled rows are reused next
	/// time; the toggle label returns to its "show" text.
	/// </summary>
	public void ClearCompleteList()
	{
		for (int i = 0; i < ActiveCompleteList; ++i)
		{
			CompleteQuestList[i].go.SetActive(false);	
		}
		ActiveCompleteList = 0;

		ViewCompleteLable.text = Localization.Get("QuestCompleteInfo");
		bSwitchButton = false;

		Singleton_PrefabUI<PopupUI_Achieve>.instance.RepositionItems();
	}

	public void OnClickViewComplete()
	{
		if (bSwitchButton == true)
		{
			ClearCompleteList();
		}
		else
		{
			int ChildCount = 0;

			// The walk starts from the current count; each further step is found by asking for the
			// step before curQuest at its qualification minus one, a count just under its
			// threshold, until GetPrevResQuest returns null, so rows are filled newest to oldest.
			ResQuest PrevQuest = ResouceManager.instance.GetPrevResQuest(Quest.Index, CurrentQulification);
			ResQuest curQuest = PrevQuest;
			while (curQuest != null)
			{
				PrevQuest = curQuest;
				++ChildCount;
		        
				curQuest = ResouceManager.instance.GetPrevResQuest(curQuest.Index, (curQuest.Qualification - 1));
				// PrevQuest is the step being shown and curQuest, already moved back, is its
				// predecessor, used only to compute the step's width.
				SetCompleteListInfo(PrevQuest, curQuest);
			}

			// With no earlier step the toggle stays in its "show" state and nothing is
			// repositioned.
			if (ChildCount == 0)
			{
				return;
			}
		        
			Singleton_PrefabUI<PopupUI_Achieve>.instance.RepositionItems();
			bSwitchButton = true;

			if (bSwitchButton == true)
			{
				ViewCompleteLable.text = Localization.Get("Close");
			}
		}
	}
}
