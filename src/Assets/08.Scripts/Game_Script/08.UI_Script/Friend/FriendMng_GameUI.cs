/*
 * Shows the player's in-game friends as a scrolling list and lets them select friends and send
 * them hearts, with a 24-hour cooldown per friend. OpenUI builds FriendList from the cached
 * account friends, refreshing from the server first when a refresh is due. The list is sorted and
 * handed to the draggable panel, whose row callbacks read FriendList by index. SelectedFriendList
 * holds the same objects as FriendList, so changing a flag on a selected entry also changes the
 * row. After a heart-send reply, the selection is cleared and every row is redrawn.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class FriendMng_GameUI : MonoBehaviour {

	/// <summary>
	/// Per-friend row state. bExistCool means a cooldown is running and CoolTime is the text shown
	/// for it.
	/// </summary>
	private class SGameFriendInfo
	{
		public FriendInfo			fInfo;
		public bool					bExistCool;
		public string				CoolTime;
		public bool					bSendHeartChk;

		/// <summary>
		/// Assigning false starts a fresh cooldown: it shows "24:00" and unchecks the row.
		/// Assigning true only clears bExistCool and leaves CoolTime and the check as they were.
		/// </summary>
		public bool CanSendHeart
		{
			set {
				bExistCool = !value;
				if (!value) {
					Utility.Game.stringBuilder.Length = 0;
					Utility.Game.stringBuilder.Append("24:00");
					CoolTime = Utility.Game.stringBuilder.ToString();
					Utility.Game.stringBuilder.Length = 0;
					bSendHeartChk = false;
				}
			}
		}
	}

	FriendVisitUI								VisitUI;

	bool										bInitUI = false;
	UILabel										LbFriendCount;
	UIDraggablePanelEx							PnDragList;
	UIGrid										GridFriendList;

	List<SGameFriendInfo>						FriendList = new List<SGameFriendInfo>();
	List<SGameFriendInfo>						SelectedFriendList = new List<SGameFriendInfo>();

	StringBuilder								sb = new StringBuilder();

	public void InitUI()
	{
		Transform t = GameObject.Find("UICamera").transform;
		VisitUI = t.FindChild("FriendVisitUI").GetComponent<FriendVisitUI>();

		LbFriendCount = transform.FindChild("LB_FriendCount").GetComponent<UILabel>();
		PnDragList = transform.FindChild("PN_FrindList").GetComponent<UIDraggablePanelEx>();
		GridFriendList = PnDragList.transform.FindChild("GridFriendList").GetComponent<UIGrid>();

		bInitUI = true;
	}

	void OnDisable()
	{
		if(!bInitUI)
		{
			return;
		}

		// Only the built list is dropped; the next OpenUI rebuilds it from account data.
		FriendList.Clear();
	}

	public void OpenUI()
	{
		if(!bInitUI)
		{
			InitUI();
		}

		SelectedFriendList.Clear();

		// When no refresh is due, the ack handler is called directly with OK so the list is built
		// from the cached friends.
		if (Singleton<AccountInfo>.instance.IsRefreshTimeGameFriends()) {
			Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_FriendGetInfo), AckFriendGetInfo, AckFriendGetInfo);
		}
		else
		{
			AckFriendGetInfo(ERROR_CODE.OK);
		}
	}

	void AckFriendGetInfo(int iErrorCode)
	{
		// On an error the list and the count label are left as they were.
		if(iErrorCode == ERROR_CODE.OK)
		{
			MakeGameFriendList();

			sb.AppendFormat(Localization.Get("FriendCount"), FriendList.Count);
			LbFriendCount.text = sb.ToString();
			sb.Length = 0;
		}
	}

	public void OnClickVisitFriend(FriendInfo fInfo)
	{
		VisitUI.ActiveFriendVisitUI(fInfo.UID, fInfo.NickName, null);
	}

	public void RemovedFriend(GameObject gm)
	{
		UIScrollListItem slt = gm.GetComponent<UIScrollListItem>();
		if (slt != null)
		{
			// The selection is updated before RemoveAt, because the entry must still be at that
			// index to be found.
			SelectedFriendList.Remove(FriendList[slt.ListItem.nIndex]);
			FriendList.RemoveAt(slt.ListItem.nIndex);
			PnDragList.RemoveItem(slt.ListItem.nIndex);

			sb.AppendFormat(Localization.Get("FriendCount"), FriendList.Count);
			LbFriendCount.text = sb.ToString();
			sb.Length = 0;
		}
	}

	public void SendHeartOnOff(GameObject gm)
	{
		UIScrollListItem slt = gm.GetComponent<UIScrollListItem>();
		if (slt != null)
		{
			UIFriendInfo info = slt.ListItem.Target.GetComponent<UIFriendInfo>();
			if (info != null)
			{
				// Toggles the row's check and keeps SelectedFriendList in step, adding the entry
				// when checked and removing it when unchecked.
				FriendList[slt.ListItem.nIndex].bSendHeartChk = !FriendList[slt.ListItem.nIndex].bSendHeartChk;
				info.SetSendHeartCheckBox(FriendList[slt.ListItem.nIndex].bSendHeartChk);
				if (FriendList[slt.ListItem.nIndex].bSendHeartChk)
				{
					SelectedFriendList.Add(FriendList[slt.ListItem.nIndex]);
				}
				else
				{
					SelectedFriendList.Remove(FriendList[slt.ListItem.nIndex]);
				}
			}
		}
	}

	public void NotifyUpdateCoolTime(GameObject gm)
	{
		UIScrollListItem slt = gm.GetComponent<UIScrollListItem>();
		if (slt != null)
		{
			int index = slt.ListItem.nIndex;
			// Puts this friend on a fresh 24-hour cooldown and redraws its row at once. The friend
			// is then dropped from the selection so no heart is sent to it.
			FriendList[index].CanSendHeart = false;

			UIFriendInfo info = slt.ListItem.Target.GetComponent<UIFriendInfo>();
			info.SetData(FriendList[index].fInfo);
			info.SetHeartCool(FriendList[index].bExistCool, FriendList[index].CoolTime);
			info.SetSendHeartCheckBox(FriendList[index].bSendHeartChk);

			SelectedFriendList.Remove(FriendList[index]);
		}
	}

	/// <summary>
	/// Order: friends without a cooldown come first. Next, the more recent LastHeartToSendTime
	/// comes first, then the more recent LastLoginTime, then NickName. A time key is used only when
	/// both values parse.
	/// </summary>
	int GameSortDelegate(SGameFriendInfo f1, SGameFriendInfo f2)
	{
		if (f1.bExistCool && !f2.bExistCool)
		{
			return 1;
		}
		else if (!f1.bExistCool && f2.bExistCool)
		{
			return -1;
		}

		System.TimeSpan	tsF1;
		System.TimeSpan	tsF2;
		System.DateTime	dtF1;
		System.DateTime	dtF2;

		bool bParseF1	= false;
		bool bParseF2	= false;

		bParseF1 = System.DateTime.TryParse(f1.fInfo.LastHeartToSendTime, out dtF1);
		bParseF2 = System.DateTime.TryParse(f2.fInfo.LastHeartToSendTime, out dtF2);
		if (bParseF1 && bParseF2)
		{
			tsF1 = Singleton<AccountInfo>.instance.serverTime.Subtract(dtF1);
			tsF2 = Singleton<AccountInfo>.instance.serverTime.Subtract(dtF2);

			if (tsF1 > tsF2)
			{
				return 1;
			}
			else if (tsF1 < tsF2)
			{
				return -1;
			}
		}

		bParseF1 = System.DateTime.TryParse(f1.fInfo.LastLoginTime, out dtF1);
		bParseF2 = System.DateTime.TryParse(f2.fInfo.LastLoginTime, out dtF2);
		if (bParseF1 && bParseF2)
		{
			tsF1 = Singleton<AccountInfo>.instance.serverTime.Subtract(dtF1);
			tsF2 = Singleton<AccountInfo>.instance.serverTime.Subtract(dtF2);

			if (tsF1 > tsF2)
			{
				return 1;
			}
			else if (tsF1 < tsF2)
			{
				return -1;
			}
		}

		return string.Compare(f1.fInfo.NickName, f2.fInfo.NickName);
	}

	void MakeGameFriendList()
	{
		FriendList.Clear();

		foreach (KeyValuePair<string, FriendInfo> _fs in Singleton<AccountInfo>.instance.friends)
		{
			if (_fs.Value.Type == FriendInfo.FriendType.Game)
			{
				SGameFriendInfo _sfs = new SGameFriendInfo();
				_sfs.fInfo				= _fs.Value;
				// Cooldown is assumed; it is cleared only when a parsable LastHeartGiveTime is at
				// least a day older than server time.
				_sfs.bExistCool			= true;
				_sfs.bSendHeartChk		= false;

				System.DateTime dt;
				if (System.DateTime.TryParse(_fs.Value.LastHeartGiveTime, out dt))
				{
					System.TimeSpan ts = Singleton<AccountInfo>.instance.serverTime.Subtract(dt);
					if (ts.Days >= 1)
					{
						_sfs.bExistCool = false;
					}
					else
					{
						_sfs.bExistCool = true;
						// Remaining time is 24h minus the elapsed time, rounded to whole minutes.
						// Elapsed 3h20m gives 21 hours, which drops to 20, and 40 minutes, shown
						// as "20:40". Elapsed 5h00m gives "24-5" with no minutes, shown as
						// "19:00".
						int hours = 24 - ts.Hours;
						int mins = 0;
						if (ts.Minutes > 0)
						{
							hours--;
							mins = 60 - ts.Minutes;
						}

						sb.AppendFormat("{0}:{1:D2}", hours, mins);
						_sfs.CoolTime = sb.ToString();
						sb.Length = 0;
					}
				}

				FriendList.Add(_sfs);
			}
		}

		FriendList.Sort(GameSortDelegate);

		// The panel only receives the count; it pulls row data through NotifyUpdateGameFriend
		// using indexes into the sorted FriendList.
		PnDragList.Init(FriendList.Count, NotifyUpdateGameFriend, NotifyCreateGameFriend);
	}
	void NotifyUpdateGameFriend(UIListItem item, int index)
	{
		UIFriendInfo ctlr = item.Target.GetComponent<UIFriendInfo>();
		if (ctlr != null)
		{
			ctlr.SetData(FriendList[index].fInfo);
			ctlr.SetHeartCool(FriendList[index].bExistCool, FriendList[index].CoolTime);
			ctlr.SetSendHeartCheckBox(FriendList[index].bSendHeartChk);
		}
	}

	void NotifyCreateGameFriend(UIListItem item)
	{
		UIFriendInfo ctlr = item.Target.GetComponent<UIFriendInfo>();
		if (ctlr != null)
		{
			ctlr.InitUI(UIFriendInfo.UIType.Game, this.gameObject);
		}
	}

	public void OnClickAllSelectSendHeart()
	{
		// When every friend is already selected there is nothing to add. Otherwise the selection
		// is rebuilt from scratch, using only friends whose IsAllowSendHeart is set.
		if (SelectedFriendList.Count == FriendList.Count)
		{
			return;
		}

		// 초기화
		SelectedFriendList.Clear();

		// 리셋
		foreach (SGameFriendInfo sFI in FriendList)
		{
			if (sFI.fInfo.IsAllowSendHeart)
			{
				sFI.bSendHeartChk = true;
				SelectedFriendList.Add(sFI);
			}
		}

		PnDragList.RefreshAll();
	}

	public void OnClickDeselectSendHeart()
	{
		if (SelectedFriendList.Count == 0)
		{
			return;
		}

		foreach (SGameFriendInfo sFI in SelectedFriendList)
		{
			sFI.bSendHeartChk = false;
		}
		SelectedFriendList.Clear();

		PnDragList.RefreshAll();
	}

	public void OnClickSendHeartFriends()
	{
		if (SelectedFriendList.Count == 0)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("SendHeartNoFriendsMessage"), null);
			return;
		}

		// Asks for confirmation; the send happens in MessageBoxSendHeartFriends only if the player
		// agrees.
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("SendHeartGameFriendsMessage"), MessageBoxSendHeartFriends);
	}

	void MessageBoxSendHeartFriends(bool bResult)
	{
		if (bResult)
		{
			WebProtocol_FriendSendHeart protocol_send_heart = (WebProtocol_FriendSendHeart)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_FriendSendHeart));
			if (protocol_send_heart != null)
			{
				for (int i = 0; i < SelectedFriendList.Count; i++)
				{
					// Every selected friend is queued on the shared protocol object, and one
					// request is made. The same handler serves both success and failure.
					protocol_send_heart.AddData(SelectedFriendList[i].fInfo);
				}

				protocol_send_heart.Request(AckSendHeartFriends, AckSendHeartFriends);
			}
		}
	}

	void AckSendHeartFriends(int iErrorCode)
	{
		if(iErrorCode == ERROR_CODE.OK)
		{
			for (int i = 0; i < SelectedFriendList.Count; i++)
			{
				// On success every friend who was sent a heart gets a fresh 24-hour cooldown,
				// which also unchecks its row.
				SelectedFriendList[i].CanSendHeart = false;
			}

			SelectedFriendList.Clear();
			PnDragList.RefreshAll();
		}
		else
		{
			WebProtocol_FriendSendHeart protocol_send_heart = (WebProtocol_FriendSendHeart)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_FriendSendHeart));
			if (protocol_send_heart != null)
			{
				if (protocol_send_heart.Reason == WebProtocol_FriendSendHeart.FailedReason.NoSendSomeFriends)
				{
					// 선택된 친구 리셋
					for (int i = 0; i < SelectedFriendList.Count; i++)
					{
						// Friends still allowed to receive a heart have their cooldown cleared.
						// The others get a fresh 24:00 cooldown. Either way the row is unchecked.
						SelectedFriendList[i].CanSendHeart = SelectedFriendList[i].fInfo.IsAllowSendHeart;
						SelectedFriendList[i].bSendHeartChk = false;
					}

					SelectedFriendList.Clear();
					PnDragList.RefreshAll();
				}
				else if (protocol_send_heart.Reason == WebProtocol_FriendSendHeart.FailedReason.HaveNotFriend)
				{
					// A friend in the request no longer exists, so the whole list is rebuilt from
					// account data.
					SelectedFriendList.Clear();
					MakeGameFriendList();
				}
			}
		}
	}
}
