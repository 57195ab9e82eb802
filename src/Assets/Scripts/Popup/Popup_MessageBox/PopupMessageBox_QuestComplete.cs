/*
 * Queues completed quests, credits their rewards to the local account and then shows them one at a
 * time. AddQuest adds the reward to AccountInfo, keeps the balance from before the credit, and
 * inserts the quest and that balance at the front of two parallel lists. OpenMessageBox starts at
 * the last index, which holds the earliest added quest. Each OnClose steps one index toward 0 and
 * redraws through UpdateQuestInfo until the list runs out, and then CloseWindow empties both
 * lists. The shared StringBuilder sb must be empty when UpdateQuestInfo starts, because the title
 * is appended without clearing it first.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

public class PopupMessageBox_QuestComplete : Singleton_PrefabUI<PopupMessageBox_QuestComplete> {
	/// <summary>
	/// Input to AddQuest, naming a quest by its index and qualification.
	/// </summary>
	public struct QuestInfo
	{
		public int QuestIdx;
		public int Qualification;
		public ResQuest.EQuestType type;
	}
	
	UILabel LbTitle = null;
	
	UILabel LbOldDesc = null;
	
	UISprite SpOldGiftIcon = null;
	
	UILabel LbOldGiftCount = null;
	
	UILabel LbNewDesc = null;
	
	GameObject NewGift = null;
	
	UISprite SpNewGiftIcon = null;
	
	static int PrevGemCount;
	
	UILabel LbNewGiftCount = null;
	
	UILabel LbQuestDesc = null;
	
	Transform NewForeground = null;
	
	/// <summary>
	/// QuestList and OldCountList are parallel. The same position holds a quest and the balance of
	/// its reward currency from before the reward was added.
	/// </summary>
	List<ResQuest> QuestList = new List<ResQuest>();
	
	List<int> OldCountList = new List<int>();
	
	/// <summary>
	/// Position in both lists of the quest now on screen. It counts down to 0.
	/// </summary>
	int QuestSkipCount = 0;
	
	WebProtocol_StoryMode_End	StoryEndPtc	= null;
	
	/// <summary>
	/// Reused for every label, and each use clears it afterwards.
	/// </summary>
	StringBuilder sb = new StringBuilder();
	
	protected override void Awake()
	{
		// Keeps only the first instance and carries it across scene loads. A later duplicate
		// destroys only its component and leaves its GameObject.
		if(s_Instance == null)
		{
			s_Instance = gameObject.GetComponent<PopupMessageBox_QuestComplete>();
			DontDestroyOnLoad(gameObject);
		}
		else if(s_Instance != this)
		{
			Destroy (this);
		}
	}

	public override void Init ()
	{
		LbTitle = transform.FindChild("Anchor_Center/Panel/Label_Title").GetComponent<UILabel>();
		Transform trOld = transform.FindChild("Anchor_Center/Panel/ForegroundOld");
		LbOldDesc = trOld.transform.FindChild("LbDesc").GetComponent<UILabel>();
		SpOldGiftIcon = trOld.transform.FindChild("SPGiftBG/SpGiftIcon").GetComponent<UISprite>();
		LbOldGiftCount = trOld.transform.FindChild("SPGiftBG/LbGiftCount").GetComponent<UILabel>();
		NewForeground = transform.FindChild("Anchor_Center/Panel/ForegroundNew");
		LbNewDesc = NewForeground.transform.FindChild("LbDesc").GetComponent<UILabel>();
		NewGift = NewForeground.transform.FindChild("SPGiftBG").gameObject;
		SpNewGiftIcon = NewGift.transform.FindChild("SpGiftIcon").GetComponent<UISprite>();
		LbNewGiftCount = NewGift.transform.FindChild("LbGiftCount").GetComponent<UILabel>();
		
		LbQuestDesc = transform.FindChild("Anchor_Center/Panel/LbQuestDesc").GetComponent<UILabel>();
		
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClose();
	}
	
	public void AddQuest(QuestInfo qInfo)
	{
		// prev is the quest this popup reports and whose reward is credited; without it nothing is
		// queued or credited. res, looked up with the same arguments, is flagged new and raises
		// the fold menu's new-quest flag.
		ResQuest prev = ResouceManager.instance.GetPrevResQuest(qInfo.QuestIdx,qInfo.Qualification);
		if(prev == null)
			return;

		ResQuest res = ResouceManager.instance.GetResQuest(qInfo.QuestIdx,qInfo.Qualification);
		if(res != null)
		{
			res.bIsNew = true;
			UIButton_FoldMenu.bSetNewQuest = true;
		}


		int iOld = 0;
		// Gold, Gem and Heart are stored as text, so int.Parse throws on a non-numeric value. For
		// example, Gold "100" with reward 50 becomes "150", and 100 is kept as the old count. Any
		// other reward type credits nothing and records 0.
		switch(prev.RewardType)
		{
		case ResQuest.ERwardType.Gold:
			iOld = int.Parse(Singleton<AccountInfo>.instance.Account.Gold);
			Singleton<AccountInfo>.instance.Account.Gold = (iOld + prev.RewardCount).ToString();
			break;
		case ResQuest.ERwardType.Jewel:
			iOld = int.Parse(Singleton<AccountInfo>.instance.Account.Gem);
			Singleton<AccountInfo>.instance.Account.Gem = (iOld + prev.RewardCount).ToString();
			break;
		case ResQuest.ERwardType.Heart:
			iOld = int.Parse(Singleton<AccountInfo>.instance.Account.Heart);
			Singleton<AccountInfo>.instance.Account.Heart = (iOld + prev.RewardCount).ToString();
			break;
		case ResQuest.ERwardType.Relic:
			iOld = Singleton<AccountInfo>.instance.Account.Relic_Ancient_Num;
			Singleton<AccountInfo>.instance.Account.Relic_Ancient_Num = iOld + prev.RewardCount;
			break;
		case ResQuest.ERwardType.MagicPowder:
			iOld = Singleton<AccountInfo>.instance.Account.Relic_MagicMeal_Num;
			Singleton<AccountInfo>.instance.Account.Relic_MagicMeal_Num = iOld + prev.RewardCount;
			break;

		}

		// Inserting at the front reverses the order: adding A, B and C gives [C, B, A].
		OldCountList.Insert(0,iOld);
		QuestList.Insert(0,prev);
	}
	
	public int GetQeustListNum()
	{
		return QuestList.Count;
	}
	
	public void OpenMessageBox(ResultDelegate result = null)
	{
		// An empty queue opens nothing.
		if(QuestList.Count <= 0)
			return;

        // During either tutorial the BtOpenQuest button is hidden.
        if (PopupUI_Tutorial.IsTutorial() || PopupUI_Tutorial2.bStartingNow)
            transform.FindChild("Anchor_Center/Panel/BtOpenQuest").gameObject.SetActive(false);

		OpenWindow(result);
		
		// With three queued quests this is 2, the first quest added.
		QuestSkipCount = QuestList.Count-1;
		
		UpdateQuestInfo(QuestList[QuestSkipCount],OldCountList[QuestSkipCount]);

		// Achievements are unlocked for every queued quest at once, not as each one is shown.
		foreach (var item in QuestList)
		{
			PlayGameCenterManager.Instance.UnlockAchievement(item);
		}
	}
	
	void UpdateQuestInfo(ResQuest quest,int OldCount)
	{
		if(quest == null)
		{
			OnClose();
			return;
		}
		
		bool bRepeat = false;
		
		// The quest type comes from Index / 1000 - 1, cast straight to EQuestType: index 1003
		// gives 0 and 2005 gives 1.
		ResQuest.EQuestType type = (ResQuest.EQuestType)(quest.Index / 1000 - 1);
		
		switch(type)
		{
		// Only Normal shows the next-step gift. The repeating types hide it, set their own
		// follow-up text and skip the next-step lookup below through bRepeat.
		case ResQuest.EQuestType.Normal:
			sb.AppendFormat(Localization.Get("QuestPopupTitle"),Localization.Get("QuestNormal"));
			NewGift.SetActive(true);
			break;
		case ResQuest.EQuestType.Day:
			bRepeat = true;
			LbNewDesc.text = Localization.Get("QuestDaysNext");
			NewGift.SetActive(false);
			sb.AppendFormat(Localization.Get("QuestPopupTitle"),Localization.Get("QuestDay"));
			break;
		case ResQuest.EQuestType.Week:
			bRepeat = true;
			LbNewDesc.text = Localization.Get("QuestWeekNext");
			NewGift.SetActive(false);
			sb.AppendFormat(Localization.Get("QuestPopupTitle"),Localization.Get("QuestWeek"));
			break;
		case ResQuest.EQuestType.QEvent:
			bRepeat = true;
			LbNewDesc.text = string.Empty;
			NewGift.SetActive(false);
			sb.AppendFormat(Localization.Get("QuestPopupTitle"),Localization.Get("QuestEvent"));
			break;
		}
		
		// An unlisted type leaves sb empty, which gives an empty title.
		LbTitle.text = sb.ToString();
		sb.Length = 0;
		sb.AppendFormat(Localization.Get("QuestPopupOld"),quest.Level,quest.Desc);
		LbOldDesc.text = sb.ToString();
		sb.Length = 0;
		
		// Each reward type sets the icon, a two-line name and amount label, and a before-and-after
		// line. With old 100 and reward 50, the QuestCompleteIncCount text gets 100 and 150. An
		// unlisted type keeps whatever the previous quest showed.
		switch(quest.RewardType)
		{
		case ResQuest.ERwardType.Gold:
			SpOldGiftIcon.spriteName = "MenuGold";
			sb.AppendFormat("{0}\n",Localization.Get("Gold"));
			sb.Append(quest.RewardCount.ToString());
			LbOldGiftCount.text = sb.ToString();
			sb.Length = 0;
			sb.AppendFormat(Localization.Get("QuestCompleteIncCount"),Localization.Get("Gold"),OldCount,(OldCount+quest.RewardCount));
			LbQuestDesc.text = sb.ToString();
			sb.Length = 0;
			break;
		case ResQuest.ERwardType.Jewel:
			SpOldGiftIcon.spriteName = "MenuJewel";
			sb.AppendFormat("{0}\n",Localization.Get("Crystal"));
			sb.Append(quest.RewardCount.ToString());
			LbOldGiftCount.text = sb.ToString();
			sb.Length = 0;
			sb.AppendFormat(Localization.Get("QuestCompleteIncCount"),Localization.Get("Crystal"),OldCount,(OldCount+quest.RewardCount));
			LbQuestDesc.text = sb.ToString();
			sb.Length = 0;
			break;
		case ResQuest.ERwardType.Heart:
			SpOldGiftIcon.spriteName = "MenuHeart";
			sb.AppendFormat("{0}\n",Localization.Get("Heart"));
			sb.Append(quest.RewardCount.ToString());
			LbOldGiftCount.text = sb.ToString();
			sb.Length = 0;
			sb.AppendFormat(Localization.Get("QuestCompleteIncCount"),Localization.Get("Heart"),OldCount,(OldCount+quest.RewardCount));
			LbQuestDesc.text = sb.ToString();
			sb.Length = 0;
			break;
		case ResQuest.ERwardType.Relic:
			SpOldGiftIcon.spriteName = "relic_goldglass";
			sb.AppendFormat("{0}\n",Localization.Get("RelicObject"));
			sb.Append(quest.RewardCount.ToString());
			LbOldGiftCount.text = sb.ToString();
			sb.Length = 0;
			sb.AppendFormat(Localization.Get("QuestCompleteIncCount"),Localization.Get("RelicObject"),OldCount,(OldCount + quest.RewardCount));
			LbQuestDesc.text = sb.ToString();
			sb.Length = 0;
			break;
		case ResQuest.ERwardType.MagicPowder:
			SpOldGiftIcon.spriteName = "relic_magicsand";
			sb.AppendFormat("{0}\n",Localization.Get("MagicPowder"));
			sb.Append(quest.RewardCount.ToString());
			LbOldGiftCount.text = sb.ToString();
			sb.Length = 0;
			sb.AppendFormat(Localization.Get("QuestCompleteIncCount"),Localization.Get("MagicPowder"),OldCount,(OldCount + quest.RewardCount));
			LbQuestDesc.text = sb.ToString();
			sb.Length = 0;
			break;
		}
		
		// The new-quest panel may have been hidden for the previous quest, so it is shown again
		// before the next-step check.
		if(!NewForeground.gameObject.activeSelf )
			NewForeground.gameObject.SetActive(true);
		
		if(!bRepeat)
		{
			// A non-repeating quest previews the next qualification of the same index. If there is
			// none, the whole new-quest panel is hidden.
			ResQuest next = ResouceManager.instance.GetResQuest(quest.Index,quest.Qualification+1);
			if(next != null)
			{
				sb.AppendFormat(Localization.Get("QuestPopupNew"),next.Level,next.Desc);
				LbNewDesc.text = sb.ToString();
				sb.Length = 0;

				switch(next.RewardType)
				{
				case ResQuest.ERwardType.Gold:
					SpNewGiftIcon.spriteName = "MenuGold";
					sb.AppendFormat("{0}\n",Localization.Get("Gold"));
					break;
				case ResQuest.ERwardType.Jewel:
					SpNewGiftIcon.spriteName = "MenuJewel";
					sb.AppendFormat("{0}\n",Localization.Get("Crystal"));
					break;
				case ResQuest.ERwardType.Heart:
					SpNewGiftIcon.spriteName = "MenuHeart";
					sb.AppendFormat("{0}\n",Localization.Get("Heart"));
					break;
				case ResQuest.ERwardType.Relic:
					SpNewGiftIcon.spriteName = "relic_goldglass";
					sb.AppendFormat("{0}\n",Localization.Get("RelicObject"));
					break;
		        case ResQuest.ERwardType.MagicPowder:
		            SpNewGiftIcon.spriteName = "relic_magicsand";
		            sb.AppendFormat("{0}\n", Localization.Get("MagicPowder"));
		            break;
				}
				
				sb.Append(next.RewardCount.ToString());
				LbNewGiftCount.text = sb.ToString();
				sb.Length = 0;
			}
			else
			{
				NewForeground.gameObject.SetActive(false);
			}
		}
		
		Singleton<SoundManager>.instance.Active(null,"sound_Ui_lobby_achievement");
		Singleton<UIEffectManager>.instance.PlayLight();
	}
	
	public void OnClose()
	{
		// Moves one position toward the front of the lists. Once index 0 has been shown, the next
		// call closes the window.
		if(QuestSkipCount > 0)
		{
			--QuestSkipCount;
			UpdateQuestInfo(QuestList[QuestSkipCount],OldCountList[QuestSkipCount]);
		}
		else
		{
			CloseWindow(true);
		}
	}
	
	public void OnClickOpenQuest()
	{
		CloseWindow(true);
		Singleton_PrefabUI<PopupUI_Achieve>.instance.OpenWindow(null);
	}
	
	public override void CloseWindow ( bool bConfirm = true )
	{
		// Clearing here empties the queue on every close path. The base always receives confirm,
		// whatever bConfirm was.
		OldCountList.Clear();
		QuestList.Clear();
		
		base.CloseWindow(true);
	}
}
