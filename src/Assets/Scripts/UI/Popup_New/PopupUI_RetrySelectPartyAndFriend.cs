/*
 * Shows a list of friends and guild members so the player can pick one helper, then closes with a
 * yes/no result for the caller. UpdateFriendList merges account friends and guild users into a
 * dictionary keyed by UID. It keeps those that pass the party view filter, sorts them and hands
 * the count to the draggable panel, which fills rows through NotifyUpdateFriend and
 * NotifyCreateFriend. The choice lives in SelectedFriendUID: confirming keeps it for the caller
 * and cancelling clears it. When auto battle is on and no tutorial runs, the popup confirms by
 * itself after one second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupUI_RetrySelectParty : Singleton_PrefabUI<PopupUI_RetrySelectParty>
{
	// 친구 리스트 페이지
	private UIDraggablePanelEx	Panel_FriendList;
	private UIGrid				FriendsGrid;

	private UILabel LbKey;

	public string			SelectedFriendUID;

	/// <summary>
	/// Scratch map used only to drop duplicate UIDs while merging friends and guild users; it is
	/// emptied at the end of every rebuild.
	/// </summary>
	private Dictionary<string, FriendInfo> Friends			= new Dictionary<string, FriendInfo>();

	/// <summary>
	/// Filtered and sorted list whose positions match the panel's item indexes read in
	/// NotifyUpdateFriend.
	/// </summary>
	private List<FriendInfo> ViewFriends					= new List<FriendInfo>();


	public PopupUI_RetrySelectParty()
	{
	}

	public override void Init()
	{
		// The popup is parented under the camera tagged UIMsgCamera and takes its layer, so that
		// camera draws it.
		GameObject UICamera = GameObject.FindGameObjectWithTag("UIMsgCamera");
		this.gameObject.transform.parent		= UICamera.transform;
		this.gameObject.transform.localPosition = Vector3.zero;
		this.gameObject.transform.localScale	= Vector3.one;

		NGUITools.SetLayer(this.gameObject, UICamera.layer);

		GameObject AnchorCenter = this.gameObject.transform.FindChild("Anchor_Center/Panel_Root").gameObject;
		GameObject Panel_Right  = AnchorCenter.transform.FindChild("Panel_Right").gameObject;
		LbKey = Panel_Right.transform.FindChild("LbKey").GetComponent<UILabel>();
		Panel_FriendList        = Panel_Right.transform.FindChild("Panel_FriendList").GetComponent<UIDraggablePanelEx>();
		FriendsGrid             = Panel_Right.transform.FindChild("Panel_FriendList/Grid").GetComponent<UIGrid>();

		gameObject.SetActive(false);		
	}

	public override void PressBackKey()
	{
		OnClick_Cancel();
	}

	public void OpenPopupWindow(int NeedKey, ResultDelegate rd)
	{
		LbKey.text = string.Format("-{0}", NeedKey);
		um = rd;

		// Cleared before the rebuild so the filter and the sort give no special place to a
		// previous pick.
		SelectedFriendUID = string.Empty;

		UpdateFriendList();
		
		if (gameObject.activeSelf == false)
		{
			gameObject.SetActive(true);
		}

		// After sorting, the first row is picked: with SelectedFriendUID empty, OnClick_Friend
		// selects it rather than toggling it off.
		if (Panel_FriendList.ActiveItemList.Count > 0 && ViewFriends.Count > 0)		
		{
			UIListItem ui = Panel_FriendList.FindListItem(0);
			if (ui != null)
			{
				OnClick_Friend(ui.Target);
			}
		}

		if (PopupUI_Tutorial2.CheckTutorial() == false && PopupUI_Tutorial.IsTutorial() == false)
		{
			if (Singleton<AutoStartBattleController>.instance.CheckHasAutoBattle() == true && Singleton<AutoStartBattleController>.instance.bUseAutoStartBattle == true)
			{
				StartCoroutine(WaitStartWithFriend());				
			}
		}
	}

	IEnumerator WaitStartWithFriend()
	{
		yield return new WaitForSeconds(1.0f);

		AutoConfirm();
	}

	private void GetGuildFriend()
	{
		foreach (var guildUser in Singleton<AccountInfo>.instance.Guild.userList)
		{
			FriendInfo fInfo = guildUser.Value.fInfo;

			// Guild entries with a UID shorter than five characters are skipped, as is the
			// player's own account.
			if (fInfo.UID.Length < 5)	continue;

			if (fInfo.UID == Singleton<AccountInfo>.instance.Account.UID)
				continue;

			// Friend-list entries are added first, so on a duplicate UID the friend entry is kept
			// and the guild entry is dropped.
			if (!Friends.ContainsKey(fInfo.UID))
			{
				Friends.Add(fInfo.UID, fInfo);
			}
		}
	}

	private void UpdateFriendList()
	{
		// 친구 리스트
		foreach (var friend in Singleton<AccountInfo>.instance.friends)
		{
			if (!Friends.ContainsKey(friend.Value.UID))
			{
				Friends.Add(friend.Value.UID, friend.Value);
			}
		}

		GetGuildFriend();

		ViewFriends.Clear();

		foreach(var friend in Friends)
		{
			// The current pick always stays listed; anyone else stays only when FilterFriend
			// returns false.
			if (SelectedFriendUID == friend.Value.UID || !Singleton_PrefabUI<PopupUI_PartyViewOption>.instance.FilterFriend(friend.Value))
				ViewFriends.Add(friend.Value);
		}

		Friends.Clear();

		ViewFriends.Sort(FriendSortDelegate);

		Panel_FriendList.Init(ViewFriends.Count, NotifyUpdateFriend, NotifyCreateFriend, null);
	}

	/// <summary>
	/// Friends still cooling down go after available ones. The cooldown is ts = (LastStoryTakeTime
	/// + 12h) - serverTime. For example, taken 3h ago gives ts = 9h, on cooldown; taken 15h ago
	/// gives -3h, available. An unparsable time counts as 12h, so it sorts as on cooldown. Cooling
	/// friends are ordered by shortest remaining time. Available ones are ordered with the pick
	/// first, then by grade, transcend, level and enchant, each descending.
	/// </summary>
	private int FriendSortDelegate(FriendInfo h1, FriendInfo h2)
	{		
		if (h1.UID == h2.UID)
			return 0;

		TimeSpan ts1 = TimeSpan.Zero;
		TimeSpan ts2 = TimeSpan.Zero;

		DateTime LastStoryTakeTime;
		if (DateTime.TryParse(h1.LastStoryTakeTime, out LastStoryTakeTime))
		{
			ts1 = LastStoryTakeTime.AddHours(12) - Singleton<AccountInfo>.instance.serverTime;
		}
		else
		{
			ts1 = new TimeSpan(12, 0, 0);
		}

		if (DateTime.TryParse(h2.LastStoryTakeTime, out LastStoryTakeTime))
		{
			ts2 = LastStoryTakeTime.AddHours(12) - Singleton<AccountInfo>.instance.serverTime;
		}
		else
		{
			ts2 = new TimeSpan(12, 0, 0);
			
		}

		if (ts1.TotalHours > 0 && ts2.TotalHours > 0)
		{
			if (ts1.TotalHours > ts2.TotalHours)
				return 1;
			else if (ts1.TotalHours < ts2.TotalHours)
				return -1;
			else
				return 0;
		}
		else if (ts1.TotalHours > 0)
		{
			return 1;
		}
		else if (ts2.TotalHours > 0)
		{
			return -1;
		}

		// 선택한 친구가 맨 위에 오게 한다.
		if (SelectedFriendUID == h1.UID)
			return -1;
		else if (SelectedFriendUID == h2.UID)
			return 1;

		if (h1.HeroGrade > h2.HeroGrade)
		{
			return -1;
		}
		else if (h1.HeroGrade < h2.HeroGrade)
		{
			return 1;
		}

		if (h1.HeroTranscend > h2.HeroTranscend)
		{
			return -1;
		}
		else if (h1.HeroTranscend < h2.HeroTranscend)
		{
			return 1;
		}

		if (h1.HeroLevel > h2.HeroLevel)
		{
			return -1;
		}
		else if (h1.HeroLevel < h2.HeroLevel)
		{
			return 1;
		}

		if (h1.HeroEnchant > h2.HeroEnchant)
		{
			return -1;
		}
		else if (h1.HeroEnchant < h2.HeroEnchant)
		{
			return 1;
		}

		return 0;
	}


	/// <summary>
	/// Walks every visible grid row with an enabled button. It flips the clicked row and deselects
	/// the rest. A second click on the picked row clears SelectedFriendUID.
	/// </summary>
	public void OnClick_Friend(GameObject Selected)
	{
		if (Selected == null)
			return;

		var friendinfo = Selected.GetComponent<FriendElement_SelectPartyAndFriend>().friendInfo;

		for (int i=0; i<FriendsGrid.transform.childCount; ++i)
		{
			FriendElement_SelectPartyAndFriend friend = FriendsGrid.transform.GetChild(i).GetComponent<FriendElement_SelectPartyAndFriend>();
			if (friend.gameObject.activeSelf == false || friend.Button.enabled == false)
				continue;

			if (Selected == friend.gameObject)
			{
				if (SelectedFriendUID == friendinfo.UID)
				{
					friend.SelectFriend(false);
					SelectedFriendUID = string.Empty;
				}
				else
				{
					friend.SelectFriend(true);
					SelectedFriendUID = friendinfo.UID;
				}
			}
			else
			{
				friend.SelectFriend(false);
			}
		}
	}

	public void OnClick_ViewOption()
	{
		// While the auto battle controller is locked, the view option, confirm and cancel buttons
		// do nothing.
		if (Singleton<AutoStartBattleController>.instance.bLock == true)
			return;

		if (Singleton_PrefabUI<PopupUI_PartyViewOption>.instance.gameObject.activeSelf == false)
		{
			Singleton_PrefabUI<PopupUI_PartyViewOption>.instance.OpenPopupWindow(ResultViewOption);			
		}
	}

	void ResultViewOption(bool bResult)
	{
		if (bResult)
		{
			// The list is rebuilt only when the option popup reports true.
			UpdateFriendList();
		}
	}

	public void OnClick_Confirm()
	{
		if (Singleton<AutoStartBattleController>.instance.bLock == true)
			return;

		// SelectedFriendUID is left as is, so the caller can read the pick after the window closes
		// with true.
		ViewFriends.Clear();
		Friends.Clear();

		CloseWindow(true);
	}

	/// <summary>
	/// The same as OnClick_Confirm, without the lock check, so the auto start path closes the popup
	/// even while locked.
	/// </summary>
	private void AutoConfirm()
	{
		ViewFriends.Clear();
		Friends.Clear();

		CloseWindow(true);
	}

	public void OnClick_Cancel()
	{
		if (Singleton<AutoStartBattleController>.instance.bLock == true)
			return;

		ViewFriends.Clear();
		Friends.Clear();

		SelectedFriendUID = string.Empty;

		CloseWindow(false);
	}

	// 친구리스트 캐릭터 정보 설정
	private void NotifyUpdateFriend(UIListItem item, int index)
	{
		FriendElement_SelectPartyAndFriend FriendElement = item.Target.GetComponent<FriendElement_SelectPartyAndFriend>();
		// The index check keeps a row beyond the current list from reading past ViewFriends.
		if (FriendElement != null && index < ViewFriends.Count)
		{
			FriendElement.SetFriendInfo(ViewFriends[index]);

			DateTime LastStoryTakeTime;
			// Remaining time is set only when the stored time parses; the span can be negative
			// once the 12 hours have passed.
			if (DateTime.TryParse(ViewFriends[index].LastStoryTakeTime, out LastStoryTakeTime))
			{
				LastStoryTakeTime = LastStoryTakeTime.AddHours(12);

				TimeSpan ts = LastStoryTakeTime.Subtract(Singleton<AccountInfo>.instance.serverTime);

				FriendElement.SetRemainTime(ts);
			}

			if (SelectedFriendUID == ViewFriends[index].UID)
			{
				FriendElement.SelectFriend(true);
			}
			else
			{
				FriendElement.SelectFriend(false);
			}
		}
	}

	// 친구리스트 캐릭터 초기 설정
	private void NotifyCreateFriend(UIListItem item)
	{
		// New rows get the popup's layer so the same camera draws them.
		NGUITools.SetLayer(item.Target, this.gameObject.layer);
		FriendElement_SelectPartyAndFriend FriendElement = item.Target.GetComponent<FriendElement_SelectPartyAndFriend>();

		if (FriendElement != null)
		{
			FriendElement.ParentUI = this.gameObject;
		}
	}
}
