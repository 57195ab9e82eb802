/*
 * Lets the player pick up to two helpers from their friends and guild members before retrying an
 * antique battle, then shows the resulting party. OpenPopupWindow clears the selection and the
 * account's battleFriends, builds a filtered and sorted list, pre-selects the first two rows and
 * may continue automatically after one second. Confirm sends both selected UIDs through
 * WebProtocol_AntiqueFriendInfo. AckPartyView fills the confirm view with your hero and the
 * returned battleFriends. Viewing the party closes with true and Cancel closes with false; most
 * click handlers return early while AutoStartBattleController.bLock is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PopupUI_RetryAntiqueSelectParty : Singleton_PrefabUI<PopupUI_RetryAntiqueSelectParty>
{
	private const int ANTIQUE_COOL = 2;

	private UIDraggablePanelEx Panel_FriendList;

	private UIGrid FriendsGrid;

	private GameObject PnPartyView;

	/// <summary>
	/// Scratch map keyed by UID that merges the friend and guild lists without duplicates.
	/// UpdateFriendList empties it after each build.
	/// </summary>
	private Dictionary<string, FriendInfo> Friends = new Dictionary<string, FriendInfo>();

	/// <summary>
	/// Backs the draggable list: list item index i shows ViewFriends[i].
	/// </summary>
	private List<FriendInfo> ViewFriends = new List<FriendInfo>();

	/// <summary>
	/// Slot 0 shows your own hero, and slots 1 and 2 show the helpers' heroes.
	/// </summary>
	private FormationButton[] PartyFB = new FormationButton[3];

	/// <summary>
	/// Two UID slots, where string.Empty marks an unused slot.
	/// </summary>
	public string[] SelectedFriend = new string[2];

	/// <summary>
	/// Reparents the popup under the object tagged UIMsgCamera and copies that object's layer. It
	/// then caches the list and the three formation buttons, named Formation_1 to Formation_3.
	/// </summary>
	public override void Init()
	{
		GameObject gameObject = GameObject.FindGameObjectWithTag("UIMsgCamera");
		base.gameObject.transform.parent = gameObject.transform;
		base.gameObject.transform.localPosition = Vector3.zero;
		base.gameObject.transform.localScale = Vector3.one;
		NGUITools.SetLayer(base.gameObject, gameObject.layer);
		GameObject gameObject2 = base.gameObject.transform.FindChild("Anchor_Center/Panel_Root").gameObject;
		GameObject gameObject3 = gameObject2.transform.FindChild("Panel_Right").gameObject;
		this.Panel_FriendList = gameObject3.transform.FindChild("Panel_FriendList").GetComponent<UIDraggablePanelEx>();
		this.FriendsGrid = gameObject3.transform.FindChild("Panel_FriendList/Grid").GetComponent<UIGrid>();
		this.PnPartyView = base.transform.FindChild("Anchor_Center/PnPartyConfirmView").gameObject;
		for (int i = 0; i < this.PartyFB.Length; i++)
		{
			this.PartyFB[i] = this.PnPartyView.transform.FindChild(string.Format("BattleResultParty/Formation/Formation_{0}", i + 1)).GetComponent<FormationButton>();
		}
		base.gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		this.OnClick_Cancel();
	}

	/// <summary>
	/// Stores the caller's callback in um, which CloseWindow uses when the popup closes.
	/// </summary>
	public void OpenPopupWindow(ResultDelegate rd)
	{
		this.um = rd;
		for (int i = 0; i < this.SelectedFriend.Length; i++)
		{
			this.SelectedFriend[i] = string.Empty;
		}
		if (Singleton<AccountInfo>.instance.battleFriends.Count > 0)
		{
			Singleton<AccountInfo>.instance.battleFriends.Clear();
		}
		this.UpdateFriendList();
		if (!base.gameObject.activeSelf)
		{
			base.gameObject.SetActive(true);
		}
		if (this.PnPartyView.activeSelf)
		{
			this.PnPartyView.SetActive(false);
		}
		// Pre-selects the first two visible rows. Each OnClick_Friend call fills the next empty
		// slot, so row 0 goes to slot 0 and row 1 to slot 1.
		if (this.Panel_FriendList.ActiveItemList.Count > 0 && this.ViewFriends.Count > 0)
		{
			UIListItem uIListItem = this.Panel_FriendList.FindListItem(0);
			if (uIListItem != null)
			{
				this.OnClick_Friend(uIListItem.Target);
			}
		}
		if (this.Panel_FriendList.ActiveItemList.Count > 1 && this.ViewFriends.Count > 1)
		{
			UIListItem uIListItem2 = this.Panel_FriendList.FindListItem(1);
			if (uIListItem2 != null)
			{
				this.OnClick_Friend(uIListItem2.Target);
			}
		}
		// Auto-start runs only outside both tutorials and while auto battle is on and enabled.
		// After one second it sends the same request as Confirm.
		if (!PopupUI_Tutorial2.CheckTutorial() && !PopupUI_Tutorial.IsTutorial() && Singleton<AutoStartBattleController>.instance.CheckHasAutoBattle() && Singleton<AutoStartBattleController>.instance.bUseAutoStartBattle)
		{
			base.StartCoroutine(this.WaitStartWithFriend());
		}
	}

	private IEnumerator WaitStartWithFriend()
	{
		yield return new WaitForSeconds(1f);
		this.RequestGetFriendInfo();
		yield break;
	}

	/// <summary>
	/// Adds guild members but skips UIDs shorter than 5 characters, your own UID and UIDs already
	/// present. Friends are merged first, so their entries win.
	/// </summary>
	private void GetGuildFriend()
	{
		foreach (KeyValuePair<string, GuildUserInfo> current in Singleton<AccountInfo>.instance.Guild.userList)
		{
			FriendInfo value = current.Value.fInfo;
			if (value.UID.Length >= 5)
			{
				if (!(value.UID == Singleton<AccountInfo>.instance.Account.UID))
				{
					if (!this.Friends.ContainsKey(value.UID))
					{
						this.Friends.Add(value.UID, value);
					}
				}
			}
		}
	}

	/// <summary>
	/// A friend is listed only if their hero level is above 29 or their grade is above 3. They must
	/// also either be in a selected slot or pass PopupUI_PartyViewOption.FilterFriend, so a
	/// selected friend stays visible even when the filter would hide them.
	/// </summary>
	private void UpdateFriendList()
	{
		foreach (KeyValuePair<string, FriendInfo> current in Singleton<AccountInfo>.instance.friends)
		{
			if (!this.Friends.ContainsKey(current.Value.UID))
			{
				this.Friends.Add(current.Value.UID, current.Value);
			}
		}
		this.GetGuildFriend();
		this.ViewFriends.Clear();
		foreach (KeyValuePair<string, FriendInfo> current2 in this.Friends)
		{
			if (current2.Value.HeroLevel > 29 || current2.Value.HeroGrade > 3)
			{
				if (this.SelectedFriend[0] == current2.Value.UID || this.SelectedFriend[1] == current2.Value.UID || !Singleton_PrefabUI<PopupUI_PartyViewOption>.instance.FilterFriend(current2.Value))
				{
					this.ViewFriends.Add(current2.Value);
				}
			}
		}
		this.Friends.Clear();
		this.ViewFriends.Sort(new Comparison<FriendInfo>(this.FriendSortDelegate));
		this.Panel_FriendList.Init(this.ViewFriends.Count, new UIDraggablePanelEx.deleNotifyChangeIndex(this.NotifyUpdateFriend), new UIDraggablePanelEx.deleNotifyCreateItem(this.NotifyCreateFriend), null);
	}

	/// <summary>
	/// The remaining cooldown is LastRelicTakeTime plus 2 hours, minus the server time, and an
	/// unparsable time counts as 2 hours. Friends still cooling down sort after ready ones,
	/// shortest wait first, so 30 minutes left comes before 90. Ready friends sort by slot 0, then
	/// slot 1, then higher grade, transcend, level and enchant.
	/// </summary>
	private int FriendSortDelegate(FriendInfo h1, FriendInfo h2)
	{
		if (h1.UID == h2.UID)
		{
			return 0;
		}
		TimeSpan timeSpan = TimeSpan.Zero;
		TimeSpan timeSpan2 = TimeSpan.Zero;
		DateTime dateTime;
		if (DateTime.TryParse(h1.LastRelicTakeTime, out dateTime))
		{
			timeSpan = dateTime.AddHours(2.0) - Singleton<AccountInfo>.instance.serverTime;
		}
		else
		{
			timeSpan = new TimeSpan(2, 0, 0);
		}
		if (DateTime.TryParse(h2.LastRelicTakeTime, out dateTime))
		{
			timeSpan2 = dateTime.AddHours(2.0) - Singleton<AccountInfo>.instance.serverTime;
		}
		else
		{
			timeSpan2 = new TimeSpan(2, 0, 0);
		}
		if (timeSpan.TotalHours > 0.0 && timeSpan2.TotalHours > 0.0)
		{
			if (timeSpan.TotalHours > timeSpan2.TotalHours)
			{
				return 1;
			}
			return (timeSpan.TotalHours < timeSpan2.TotalHours) ? -1 : 0;
		}
		else
		{
			if (timeSpan.TotalHours > 0.0)
			{
				return 1;
			}
			if (timeSpan2.TotalHours > 0.0)
			{
				return -1;
			}
			if (this.SelectedFriend[0] == h1.UID)
			{
				return -1;
			}
			if (this.SelectedFriend[0] == h2.UID)
			{
				return 1;
			}
			if (this.SelectedFriend[1] == h1.UID)
			{
				return -1;
			}
			if (this.SelectedFriend[1] == h2.UID)
			{
				return 1;
			}
			if (h1.HeroGrade > h2.HeroGrade)
			{
				return -1;
			}
			if (h1.HeroGrade < h2.HeroGrade)
			{
				return 1;
			}
			if (h1.HeroTranscend > h2.HeroTranscend)
			{
				return -1;
			}
			if (h1.HeroTranscend < h2.HeroTranscend)
			{
				return 1;
			}
			if (h1.HeroLevel > h2.HeroLevel)
			{
				return -1;
			}
			if (h1.HeroLevel < h2.HeroLevel)
			{
				return 1;
			}
			if (h1.HeroEnchant > h2.HeroEnchant)
			{
				return -1;
			}
			if (h1.HeroEnchant < h2.HeroEnchant)
			{
				return 1;
			}
			return 0;
		}
	}

	/// <summary>
	/// Ignores null, inactive or disabled rows. Clicking a selected UID frees its slot, and
	/// otherwise the UID fills the first empty slot. When both slots are full, slot 1 moves to slot
	/// 0 and the new UID takes slot 1, so [A,B] plus C gives [B,C].
	/// </summary>
	public void OnClick_Friend(GameObject Selected)
	{
		if (Selected == null)
		{
			return;
		}
		FriendElement_SelectPartyAndFriend component = Selected.GetComponent<FriendElement_SelectPartyAndFriend>();
		if (!component.gameObject.activeSelf || !component.Button.enabled)
		{
			return;
		}
		for (int i = 0; i < this.SelectedFriend.Length; i++)
		{
			if (this.SelectedFriend[i] == component.UID)
			{
				this.SelectedFriend[i] = string.Empty;
				this.UpdatePartyWindow();
				return;
			}
		}
		for (int j = 0; j < this.SelectedFriend.Length; j++)
		{
			if (this.SelectedFriend[j] == string.Empty)
			{
				this.SelectedFriend[j] = component.UID;
				this.UpdatePartyWindow();
				return;
			}
		}
		this.SelectedFriend[0] = this.SelectedFriend[1];
		this.SelectedFriend[1] = component.UID;
		this.UpdatePartyWindow();
	}

	/// <summary>
	/// Refreshes the highlight on the active rows only, marking each row whose UID is in a slot.
	/// </summary>
	private void UpdatePartyWindow()
	{
		for (int i = 0; i < this.FriendsGrid.transform.childCount; i++)
		{
			FriendElement_SelectPartyAndFriend component = this.FriendsGrid.transform.GetChild(i).GetComponent<FriendElement_SelectPartyAndFriend>();
			if (component.gameObject.activeSelf)
			{
				bool flag = false;
				for (int j = 0; j < this.SelectedFriend.Length; j++)
				{
					if (this.SelectedFriend[j] == component.UID)
					{
						component.SelectFriend(true);
						flag = true;
						break;
					}
				}
				if (!flag)
				{
					component.SelectFriend(false);
				}
			}
		}
	}

	/// <summary>
	/// Opens the filter popup only if it is not already showing. A true result rebuilds the list
	/// with the new filter.
	/// </summary>
	public void OnClick_ViewOption()
	{
		if (Singleton<AutoStartBattleController>.instance.bLock)
		{
			return;
		}
		if (!Singleton_PrefabUI<PopupUI_PartyViewOption>.instance.gameObject.activeSelf)
		{
			Singleton_PrefabUI<PopupUI_PartyViewOption>.instance.OpenPopupWindow(new ResultDelegate(this.ResultViewOption));
		}
	}

	private void ResultViewOption(bool bResult)
	{
		if (bResult)
		{
			this.UpdateFriendList();
		}
	}

	public void OnClick_Confirm()
	{
		if (Singleton<AutoStartBattleController>.instance.bLock)
		{
			return;
		}
		this.RequestGetFriendInfo();
	}

	/// <summary>
	/// Copies both slots, including empty ones, into the request. Success and failure share one
	/// handler, which checks the error code.
	/// </summary>
	private void RequestGetFriendInfo()
	{
		WebProtocol_AntiqueFriendInfo webProtocol_AntiqueFriendInfo = (WebProtocol_AntiqueFriendInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AntiqueFriendInfo));
		if (webProtocol_AntiqueFriendInfo != null)
		{
			webProtocol_AntiqueFriendInfo.FriendUID[0] = this.SelectedFriend[0];
			webProtocol_AntiqueFriendInfo.FriendUID[1] = this.SelectedFriend[1];
			webProtocol_AntiqueFriendInfo.Request(new OnAckDelegate(this.AckPartyView), new OnAckDelegate(this.AckPartyView));
		}
	}

	/// <summary>
	/// On code 0, slot 0 gets the hero from antiqueSelHeroUID and later slots take battleFriends in
	/// order. Once battleFriends runs out, the remaining slots are cleared; with one entry, slot 1
	/// is filled and slot 2 gets null.
	/// </summary>
	private void AckPartyView(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			this.PnPartyView.SetActive(true);
			HeroInfo hero = Singleton<AccountInfo>.instance.GetHero(Singleton<AccountInfo>.instance.antiqueSelHeroUID);
			this.PartyFB[0].SetHeroInfo(hero);
			int i = 1;
			while (i < this.PartyFB.Length)
			{
				if (Singleton<AccountInfo>.instance.battleFriends.Count <= i - 1)
				{
					for (int j = i; j < this.PartyFB.Length; j++)
					{
						this.PartyFB[j].SetHeroInfo(null);
					}
					break;
				}
				this.PartyFB[i].SetHeroInfo(Singleton<AccountInfo>.instance.battleFriends[i - 1].heroInfo);
				i++;
			}
			if (!PopupUI_Tutorial2.CheckTutorial() && !PopupUI_Tutorial.IsTutorial() && Singleton<AutoStartBattleController>.instance.CheckHasAutoBattle() && Singleton<AutoStartBattleController>.instance.bUseAutoStartBattle)
			{
				base.StartCoroutine(this.WaitViewParty());
			}
		}
	}

	private IEnumerator WaitViewParty()
	{
		yield return new WaitForSeconds(1f);
		this.AutoClickViewParty();
		yield break;
	}

	/// <summary>
	/// Closes with true, the same as OnClickViewParty but without the bLock check. It keeps
	/// SelectedFriend, which only Cancel clears.
	/// </summary>
	private void AutoClickViewParty()
	{
		this.ViewFriends.Clear();
		this.Friends.Clear();
		base.CloseWindow(true);
	}

	public void OnClickViewParty()
	{
		if (Singleton<AutoStartBattleController>.instance.bLock)
		{
			return;
		}
		this.ViewFriends.Clear();
		this.Friends.Clear();
		base.CloseWindow(true);
	}

	/// <summary>
	/// Returns from the confirm view to the list, clearing battleFriends and keeping the current
	/// selection.
	/// </summary>
	public void OnCloseViewParty()
	{
		if (Singleton<AutoStartBattleController>.instance.bLock)
		{
			return;
		}
		Singleton<AccountInfo>.instance.battleFriends.Clear();
		this.PnPartyView.SetActive(false);
	}

	/// <summary>
	/// Closes with false after emptying the working lists and both slots.
	/// </summary>
	public void OnClick_Cancel()
	{
		if (Singleton<AutoStartBattleController>.instance.bLock)
		{
			return;
		}
		this.ViewFriends.Clear();
		this.Friends.Clear();
		for (int i = 0; i < this.SelectedFriend.Length; i++)
		{
			this.SelectedFriend[i] = string.Empty;
		}
		base.CloseWindow(false);
	}

	/// <summary>
	/// Rows are recycled, so each fill resets the highlight to false and then re-checks the slots.
	/// The remaining time is set only when LastRelicTakeTime parses, using the same 2-hour rule as
	/// the sort.
	/// </summary>
	private void NotifyUpdateFriend(UIListItem item, int index)
	{
		FriendElement_SelectPartyAndFriend component = item.Target.GetComponent<FriendElement_SelectPartyAndFriend>();
		if (component != null)
		{
			component.SetFriendInfo(this.ViewFriends[index]);
			DateTime dateTime;
			if (DateTime.TryParse(this.ViewFriends[index].LastRelicTakeTime, out dateTime))
			{
				dateTime = dateTime.AddHours(2.0);
				TimeSpan remainTime = dateTime.Subtract(Singleton<AccountInfo>.instance.serverTime);
				component.SetRemainTime(remainTime);
			}
			component.SelectFriend(false);
			for (int i = 0; i < this.SelectedFriend.Length; i++)
			{
				if (this.SelectedFriend[i] == this.ViewFriends[index].UID)
				{
					component.SelectFriend(true);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Puts each new row on the layer that Init copied from the camera object, and links the row
	/// back to this popup through ParentUI.
	/// </summary>
	private void NotifyCreateFriend(UIListItem item)
	{
		NGUITools.SetLayer(item.Target, base.gameObject.layer);
		FriendElement_SelectPartyAndFriend component = item.Target.GetComponent<FriendElement_SelectPartyAndFriend>();
		if (component != null)
		{
			component.ParentUI = base.gameObject;
		}
	}
}
