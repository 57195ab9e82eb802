/*
 * Builds and drives the Kakao/Band game-friend list, where the player ticks friends and sends them
 * hearts. OpenUI finds the child widgets once, clears the selection and rebuilds FriendList from
 * AccountInfo's friends, then sorts it before handing its count and two row callbacks to the
 * draggable panel. Row toggles and the select-all, top-up-to-30 and deselect buttons change each
 * entry's bSendHeartChk and keep SelectedFriendList in step with it. A confirmed send passes the
 * selected entries to the send-heart protocol, and the reply either puts them on cooldown or
 * resets them. A Facebook login chain ends by rebuilding the same list.
 */
using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;

/// <summary>
/// 친구관리 카카오 UI
/// </summary>
public class FriendMng_KakaoUI : MonoBehaviour
{
/// <summary>
/// Upper bound on SelectedFriendList. Single-row ticking and the top-up button check it; the
/// select-all handler does not.
/// </summary>
private const int MAX_DEFINE_SEND_HEART_FRINEDS = 30;

	private FriendVisitUI VisitUI;		//방문하러 가기 UI

	/// <summary>
	/// Set at the end of InitUI, so OpenUI runs the widget lookup only once.
	/// </summary>
	private bool		bInitUI = false;

	#region 게임친구 변수
	/// <summary>
	/// Sorted rows of the panel. The panel's item index is a position in this list, so the list
	/// should only be rebuilt or reordered together with a fresh PnDragList.Init.
	/// </summary>
	private	List<SGameFriendInfo>	FriendList				= new List<SGameFriendInfo>();
	/// <summary>
	/// Holds references to entries of FriendList. MakeGameFriendList creates new entry objects, so
	/// this list is cleared before every rebuild.
	/// </summary>
	private List<SGameFriendInfo>	SelectedFriendList		= new List<SGameFriendInfo>();

	private UIDraggablePanelEx		PnDragList;
	private UIGrid					GridFriendList;

	private int						iSendHeartIndex			= 0;

	/// <summary>
	/// Reused buffer for formatting cooldown text; it is emptied after each use.
	/// </summary>
	private StringBuilder			sb						= new StringBuilder();
									
	#endregion
								
	#region UI 버튼
	private UIButton				BtSendHeartFriends;
	private UIButton				BtAllDeselectSedHeart;
	private UIButton				BtAllSelectSendHeart;
	
	private GameObject				FBLoginButton;
	#endregion
	//====================================================================================================

	private class SGameFriendInfo
	{
		/// <summary>
		/// The remaining fields are per-row state: bExistCool means the heart is still cooling
		/// down, CoolTime is the remaining-time text, and bSendHeartChk is the row's selection
		/// tick.
		/// </summary>
		public FriendInfo fInfo;
		public bool	bExistCool;
		public string CoolTime;
		public bool bSendHeartChk;

		/// <summary>
		/// Write-only switch. Setting true clears the cooldown and ticks the row. Setting false
		/// marks the row cooling, unticks it and resets the remaining-time text to a full "24:00".
		/// </summary>
		public bool CanSendHeart
		{
			set
			{
				bExistCool = !value;
				bSendHeartChk = value;

				if(value == false) 
				{
					Utility.Game.stringBuilder.Length = 0;
					Utility.Game.stringBuilder.Append("24:00");
					CoolTime = Utility.Game.stringBuilder.ToString();
					Utility.Game.stringBuilder.Length = 0;
				}
			}
		}
	}

	/// <summary>
	/// 하트주기 UI 초기화 (UI 비활성화 상태에서도 강제 초기화 할 수 있게 SendMessage 형식 사용 금지)
	/// </summary>
	private void InitUI()
	{
		// Found by name from the scene root, so the UI camera and its FriendVisitUI child must
		// exist when the UI is first opened.
		Transform UICamera	= GameObject.Find("UICamera").transform;

		VisitUI = UICamera.FindChild("FriendVisitUI").GetComponent<FriendVisitUI>();

		#region 게임친구
		PnDragList = transform.FindChild("PN_FrindList").GetComponent<UIDraggablePanelEx>();
		GridFriendList = PnDragList.transform.FindChild("GridFriendList").GetComponent<UIGrid>();
		#endregion

		BtSendHeartFriends = transform.FindChild("BT_SendHeartFriends").GetComponent<UIButton>();
		BtAllDeselectSedHeart = transform.FindChild("BT_AllDeselectSedHeart").GetComponent<UIButton>();
		BtAllSelectSendHeart = transform.FindChild("BT_AllSelectSendHeart").GetComponent<UIButton>();

		FBLoginButton = transform.FindChild("PN_FriendListBG/FBLoginButton").gameObject;

		bInitUI = true;
	}

	/// <summary>
	/// OnDisable
	/// </summary>
	private void OnDisable()
	{
		if (!bInitUI)	return;
	}

	/// <summary>
	/// UI 활성화 상태라면 정보 갱신
	/// </summary>
	public void	OpenUI()
	{
		if (bInitUI == false)	InitUI();

		// Cleared first because the rebuild replaces every entry object, which would otherwise
		// leave selections pointing at entries no longer in FriendList.
		SelectedFriendList.Clear();
		
		MakeGameFriendList();

		// The login button should be visible only while not logged in to Facebook. It is toggled
		// only when its current state disagrees with the login state.
		if(FBLoginButton.activeSelf == FB.IsLoggedIn)
			FBLoginButton.SetActive(!FB.IsLoggedIn);
	}

	#region 게임친구
	/// <summary>
	/// 방문하러가기 버튼 클릭
	/// </summary>
	/// <param name="fInfo"></param>
	public void OnClickVisitFriend(FriendInfo fInfo)
	{
		VisitUI.ActiveFriendVisitUI(fInfo.UID, fInfo.NickName);
	}

	/// <summary>
	/// 쿨타임 타이머 감소
	/// </summary>
	public void NotifyUpdateCoolTime(GameObject gm)
	{
		// Called with a row's GameObject when its heart has gone out. The row's index finds the
		// entry, which is set cooling, redrawn and dropped from the selection.
		UIScrollListItem item = gm.GetComponent<UIScrollListItem>();

		if (item != null)
		{
			int	iIndex = item.ListItem.nIndex;
			FriendList[iIndex].CanSendHeart = false;
			UIFriendInfo frInfo = item.ListItem.Target.GetComponent<UIFriendInfo>();
			frInfo.SetData(FriendList[iIndex].fInfo);
			frInfo.SetHeartCool(FriendList[iIndex].bExistCool, FriendList[iIndex].CoolTime);
			frInfo.SetSendHeartCheckBox(FriendList[iIndex].bSendHeartChk);

			SelectedFriendList.Remove(FriendList[iIndex]);
		}
	}

	/// <summary> 정렬 함수 Delegate </summary>
	int GameSortDelegate(SGameFriendInfo f1, SGameFriendInfo f2)
	{
		// Sort order: rows without cooldown come first, then by time since LastHeartToSendTime
		// ascending (most recent first), then by time since LastLoginTime ascending, then by
		// nickname. If a timestamp fails to parse on either side, that stage is skipped.
		if (f1.bExistCool == true && f2.bExistCool == false)
		{
			return 1;
		}
		else if(f1.bExistCool == false && f2.bExistCool == true)
		{
			return -1;
		}

		TimeSpan FirstTime;
		TimeSpan SecondTime;

		DateTime dtFirst;
		DateTime dtSecond;

		bool bParseResult_1 = false;
		bool bParseResult_2 = false;

		bParseResult_1 = DateTime.TryParse(f1.fInfo.LastHeartToSendTime, out dtFirst);
		bParseResult_2 = DateTime.TryParse(f2.fInfo.LastHeartToSendTime, out dtSecond);
		if (bParseResult_1 && bParseResult_2)
		{
			FirstTime	= Singleton<AccountInfo>.instance.serverTime.Subtract(dtFirst);
			SecondTime	= Singleton<AccountInfo>.instance.serverTime.Subtract(dtSecond);

			if (FirstTime > SecondTime)
			{
				return 1;
			}
			else if (FirstTime < SecondTime)
			{
				return -1;
			}
		}

		bParseResult_1 = DateTime.TryParse(f1.fInfo.LastLoginTime, out dtFirst);
		bParseResult_2 = DateTime.TryParse(f2.fInfo.LastLoginTime, out dtSecond);
		if (bParseResult_1 && bParseResult_2)
		{
			FirstTime = Singleton<AccountInfo>.instance.serverTime.Subtract(dtFirst);
			SecondTime = Singleton<AccountInfo>.instance.serverTime.Subtract(dtSecond);

			if (FirstTime > SecondTime)
			{
				return 1;
			}
			else if (FirstTime < SecondTime)
			{
				return -1;
			}
		}

		// String.Compare is culture-sensitive here, and a null nickname sorts before any other.
		return System.String.Compare(f1.fInfo.NickName, f2.fInfo.NickName);
	}

	/// <summary>
	/// 게임 친구 리스트 생성
	/// </summary>
	private void MakeGameFriendList()
	{
		FriendList.Clear();

		foreach(KeyValuePair<string, FriendInfo> pair in Singleton<AccountInfo>.instance.friends)
		{
			// Only KakaoOrBand friends are listed; every other friend type is skipped.
			if (pair.Value.Type == FriendInfo.FriendType.KakaoOrBand)
			{
				SGameFriendInfo gameFriend = new SGameFriendInfo();

				gameFriend.fInfo = pair.Value;
				// Defaults to cooling. If LastHeartGiveTime fails to parse, the entry stays
				// cooling with no CoolTime text.
				gameFriend.bExistCool = true;

				DateTime dt;
				if( DateTime.TryParse(pair.Value.LastHeartGiveTime, out dt) )
				{
					TimeSpan ts		= Singleton<AccountInfo>.instance.serverTime.Subtract(dt);

					// A full day or more since the last heart ends the cooldown.
					if(ts.Days >= 1)
					{
						gameFriend.bExistCool = false;
					}
					else
					{
						gameFriend.bExistCool = true;

						// Remaining time is 24 hours minus the elapsed time, at minute precision
						// with seconds ignored. For example, 3h20m elapsed gives hour 21, then 20,
						// and min 40, so "20:40"; 5h0m elapsed gives "19:00".
						int hour = 24 - ts.Hours;
						int min = 0;

						if(ts.Minutes > 0)
						{
							--hour;
							min = 60 - ts.Minutes;
						}

						sb.AppendFormat("{0}:{1:D2}", hour, min);
						gameFriend.CoolTime = sb.ToString();
						sb.Length = 0;
					}
				}

				FriendList.Add(gameFriend);
			}
		}

		FriendList.Sort(GameSortDelegate);

		GridFriendList.gameObject.SetActive(true);

		// The panel calls NotifyCreateGameFriend when it makes a row widget, and calls
		// NotifyUpdateGameFriend with an index into FriendList to fill that row.
		PnDragList.Init(FriendList.Count, NotifyUpdateGameFriend, NotifyCreateGameFriend);
	}

	/// <summary>
	/// 게임 친구 리스트 아이템 업데이트
	/// </summary>
	/// <param name="item"></param>
	/// <param name="index"></param>
	private void NotifyUpdateGameFriend(UIListItem item, int index)
	{
		UIFriendInfo friend = item.Target.GetComponent<UIFriendInfo>();
		if (friend != null)
		{
			friend.SetData(FriendList[index].fInfo);
			friend.SetHeartCool(FriendList[index].bExistCool, FriendList[index].CoolTime);
			friend.SetSendHeartCheckBox(FriendList[index].bSendHeartChk);
		}
	}
	#endregion

	#region 게임친구

	/// <summary>
	/// 게임 친구 리스트 아이템 생성
	/// </summary>
	/// <param name="item"></param>
	private void NotifyCreateGameFriend(UIListItem item)
	{
		UIFriendInfo friend = item.Target.GetComponent<UIFriendInfo>();
		if (friend != null)
		{
			// Row widgets are set up once here as Kakao rows; their data is filled in later by
			// NotifyUpdateGameFriend.
			friend.InitUI(UIFriendInfo.UIType.Kakao, gameObject);
		}
	}
	#endregion

	#region 선물하기
	/// <summary>
	/// 선물하기 버튼 클릭
	/// </summary>
	/// <param name="gm"></param>
	public void SendHeartOnOff(GameObject gm)
	{
		UIScrollListItem item = gm.GetComponent<UIScrollListItem>();
		if (item != null)
		{ 
			UIFriendInfo friend = item.ListItem.Target.GetComponent<UIFriendInfo>();
			if (friend != null)
			{
				// Unticking requires a non-empty selection, and ticking is refused once 30 are
				// selected. After that check the flag is flipped, the checkbox is redrawn, and the
				// entry is added or removed so SelectedFriendList matches the ticks.
				if (FriendList[item.ListItem.nIndex].bSendHeartChk)
				{
					if (SelectedFriendList.Count <= 0) return;
				}
				else
				{	
					// 30명 체크시 추가 금지 
					if(SelectedFriendList.Count >= MAX_DEFINE_SEND_HEART_FRINEDS) return;
				}

				FriendList[item.ListItem.nIndex].bSendHeartChk = !FriendList[item.ListItem.nIndex].bSendHeartChk;
				friend.SetSendHeartCheckBox(FriendList[item.ListItem.nIndex].bSendHeartChk);

				if (FriendList[item.ListItem.nIndex].bSendHeartChk)
				{
					SelectedFriendList.Add(FriendList[item.ListItem.nIndex]);
				}
				else
				{
					SelectedFriendList.Remove(FriendList[item.ListItem.nIndex]);
				}
			}
		}
	}

	/// <summary>
	/// 전체 선택 버튼 클릭
	/// </summary>
	public void OnClickAllSelectSendHeart()
	{
		// Returns early when the selection already has as many entries as FriendList. Otherwise it
		// rebuilds the selection from every friend whose IsAllowSendHeart is set, with no cap of
		// 30.
		if (SelectedFriendList.Count == FriendList.Count) return;

		SelectedFriendList.Clear();

		for (int i = 0; i < FriendList.Count; i++)
		{
			SGameFriendInfo data = FriendList[i];
			if (data.fInfo.IsAllowSendHeart)
			{
				data.bSendHeartChk = true;
				SelectedFriendList.Add(data);
			}
		}

		// Redraws the rows so their checkboxes reflect the changed flags.
		PnDragList.RefreshAll();
	}

	/// <summary>
	/// 30명 선택 버튼 클릭
	/// </summary>
	public void OnClickThirtySelectSendHeart()
	{
		// Tops the selection up to 30 in sorted order and keeps existing ticks. For example, with
		// 12 already ticked it adds up to 18 more allowed, unticked friends.
		if (SelectedFriendList.Count >= MAX_DEFINE_SEND_HEART_FRINEDS) return;

		for (int i = 0; i < FriendList.Count; i++)
		{
			if(SelectedFriendList.Count >= MAX_DEFINE_SEND_HEART_FRINEDS) break;

			SGameFriendInfo data = FriendList[i];
			if (data.fInfo.IsAllowSendHeart && data.bSendHeartChk == false)
			{
				data.bSendHeartChk = true;
				SelectedFriendList.Add(data);
			}
		}

		PnDragList.RefreshAll();
	}

	/// <summary>
	/// 전체 해제 버튼 클릭
	/// </summary>
	public void OnClickDeselectSendHeart()
	{
		if (SelectedFriendList.Count == 0) return;

		foreach (SGameFriendInfo gameFriend in SelectedFriendList)
		{
			gameFriend.bSendHeartChk = false;
		}

		SelectedFriendList.Clear();

		PnDragList.RefreshAll();
	}

	/// <summary>
	/// 선택된 친구에게 하트 보내기 클릭
	/// </summary>
	public void OnClickSendHeartFriends()
	{
		//NoFriends
		if (SelectedFriendList.Count == 0)
		{
			// With nothing ticked, only a confirm box is shown and nothing is sent. Otherwise a
			// yes/no box passes its answer to MessageBoxSendHeartFriends.
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("SendHeartNoFriendsMessage"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}

		//Request
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("SendHeartKaKaoFriendsMessage"), MessageBoxSendHeartFriends, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
	}

	/// <summary>
	/// On a yes, every selected friend is added to the send-heart protocol. The request then uses
	/// AckSendHeartFriends as both its success and failure callback.
	/// </summary>
	private void MessageBoxSendHeartFriends(bool bResult)
	{
		if (bResult)
		{
			if (KakaoHandler.IsUsable)
			{
				for (int i = 0; i < SelectedFriendList.Count; i++)
				{
					Utility.Game.stringBuilder.Length = 0;
					if (SelectedFriendList[i].fInfo != null && SelectedFriendList[i].fInfo.Type == FriendInfo.FriendType.KakaoOrBand)
					{
						KakaoFriends.Friend kakaoFriend = Singleton<KakaoHandler>.instance.GetKakaoFriend(SelectedFriendList[i].fInfo.TypeUserID);
						if(kakaoFriend == null)
						{
							continue;
						}
					}
				}
				Utility.Game.stringBuilder.Length = 0;
			}

			WebProtocol_FriendSendHeart protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_FriendSendHeart)) as WebProtocol_FriendSendHeart;
			if (protocol != null)
			{
				for (int i = 0; i < SelectedFriendList.Count; i++)
				{
					protocol.AddData(SelectedFriendList[i].fInfo);
				}

				protocol.Request(AckSendHeartFriends, AckSendHeartFriends);
			}
		}
	}

	/// <summary>
	/// 하트 보내기 요청 응답
	/// </summary>
	/// <param name="iErrorCode"></param>
	private void AckSendHeartFriends(int iErrorCode)
	{
		// Error code 0 means success: every selected entry goes on cooldown ("24:00", unticked),
		// the selection is emptied and the rows are redrawn.
		if (iErrorCode == 0)
		{
			for (int i = 0; i < SelectedFriendList.Count; i++)
			{
				SelectedFriendList[i].CanSendHeart = false;
			}

			SelectedFriendList.Clear();

			PnDragList.RefreshAll();
		}
		else
		{
			WebProtocol_FriendSendHeart protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_FriendSendHeart)) as WebProtocol_FriendSendHeart;
			if (protocol != null)
			{
				// When the server reports that some friends were not sent to, each selected
				// entry's cooldown is reset from IsAllowSendHeart. The setter ticks allowed
				// entries, so the tick is forced off right after it.
				if (protocol.Reason == WebProtocol_FriendSendHeart.FailedReason.NoSendSomeFriends)
				{
					for (int i = 0; i < SelectedFriendList.Count; i++)
					{
						SelectedFriendList[i].CanSendHeart = SelectedFriendList[i].fInfo.IsAllowSendHeart;
						SelectedFriendList[i].bSendHeartChk = false;
					}

					PnDragList.RefreshAll();
				}

				// The selection is emptied on any failure once the protocol is found, whether or
				// not the rows were reset.
				SelectedFriendList.Clear();
			}
		}
	}

	#endregion

	/// <summary>
	/// 페이스북 업적 연동 버튼
	/// </summary>
	public void OnClick_FacebookLink()
	{
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("AccountLinkPopup"), Callback_FacebookLink, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
	}

	private void Callback_FacebookLink(bool bResult)
	{
		if (bResult)
		{
			// Without an initialized Facebook SDK, the first scene is loaded instead of attempting
			// a login.
			if (FB.IsInitialized)
			{
				// The handler gets this GameObject as its target before the login call.
				Singleton<FacebookHandler>.instance.Target = gameObject;

				Singleton<FacebookHandler>.instance.CallFBLogin(true);
			}
			else
			{
				Application.LoadLevel(0);
			}
		}
	}

	/// <summary>
	/// After a successful login, and only while still logged in, fetches the app-friend list from
	/// Facebook.
	/// </summary>
	private void LoginCallback(bool bResult)
	{
		if (bResult)
		{
			if (FacebookHandler.IsUsable)
			{
				if(FB.IsLoggedIn)
				{
					Singleton<FacebookHandler>.instance.GetAppFriendList();
				}
			}
		}
	}

	private void SuccessLoadFacebookFriend()
	{
		// If there are Facebook app friends, the server load request runs and RequestGameFriend
		// handles either reply. With none, RequestGameFriend is called straight away with 0.
		if (FacebookHandler.IsUsable && Singleton<FacebookHandler>.instance.FBAppFriends.Count > 0)
		{
			Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_LoadFacebookFriends), RequestGameFriend, RequestGameFriend);
		}
		else
		{
			RequestGameFriend(0);
		}
	}

	private void RequestGameFriend(int iErrorCode)
	{
		// The error code is not read. While logged in, this empties the protocol's user id list,
		// hides the login button, clears the selection and rebuilds the friend list from scratch.
		if (FacebookHandler.IsUsable)
		{
			if (FB.IsLoggedIn)
			{
				WebProtocol_LoadFacebookFriends webprotocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_LoadFacebookFriends)) as WebProtocol_LoadFacebookFriends;
				webprotocol.userIds.Clear();

				if(FBLoginButton.activeSelf == FB.IsLoggedIn)
					FBLoginButton.SetActive(!FB.IsLoggedIn);

				SelectedFriendList.Clear();
				MakeGameFriendList();
			}
		}
	}
}
