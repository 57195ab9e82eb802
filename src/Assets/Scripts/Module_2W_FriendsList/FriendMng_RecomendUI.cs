/*
 * Shows the recommended-friend panel with two tabs: a list of mentees and a list of waiting
 * applicants, plus a row of level reward items. InitUI runs once from OpenUI, finding the widgets,
 * filling the rewards and building both lists from AccountInfo's mentees and applicantes.
 * Switching tabs shows one panel and recolours the tab backgrounds. It then either asks the server
 * for fresh data when AccountInfo says it is due, or reuses the local list; a successful reply
 * rebuilds that list and resets its scroll. Row callbacks remove entries or mark heart cooldowns,
 * keeping each data list aligned with its panel's item indexes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 친구관리 추천친구패널
/// </summary>
public class FriendMng_RecomendUI : MonoBehaviour
{
	private FriendVisitUI VisitUI;		// 방문하러 가기 UI

	private bool		bInitUI = false;

	/// <summary>
	/// The tab last chosen by OnChangeTabMenu.
	/// </summary>
	private MenteeInfo.MenteeType		eTabMenuType;

	#region 친구리스트 변수
	/// <summary>
	/// Index 0 is the applicant (waiting) panel and index 1 is the mentee panel; SpTabMeMenuBG uses
	/// the same indexes.
	/// </summary>
	private	UIDraggablePanelEx[]		PnFriendList		= new UIDraggablePanelEx[2];	// 0:대기중인 친구, 1:내가추천한 친구
	private List<SMenteeInfo>				MenteeDataList		= new List<SMenteeInfo>();
	private List<MenteeInfo>				ApplicantDataList   = new List<MenteeInfo>();

	#endregion

	#region UI 레이어
	/// <summary>
	/// Starts empty, so InitRewardInfo still works when no RewardGroup child exists.
	/// </summary>
	private UILevelRewardItem[]		RewardItemList		= new UILevelRewardItem[0];

	private UISprite[]				SpTabMeMenuBG		= new UISprite[2];
	/// <summary>
	/// One label shared by both tabs. UpdateMenteeCnt rewrites it with the count for the requested
	/// tab.
	/// </summary>
	private UILabel					LbMeeteeCnt;

	#endregion

	//=============================================================================================
	private class SMenteeInfo
	{
		public MenteeInfo fInfo;
		/// <summary>
		/// True while a heart given to this mentee is still within a day. It drives sorting and the
		/// row's cooldown display.
		/// </summary>
		public bool	bExistCool;
	}

	/// <summary>
	/// 추천친구 UI 초기화 (UI 비활성화 상태에서도 강제 초기화 할 수 있게 SendMessage 형식 사용 금지)
	/// </summary>
	private void InitUI()
	{
		Transform UICamera = GameObject.Find("UICamera").transform;

		VisitUI = UICamera.FindChild("FriendVisitUI").GetComponent<FriendVisitUI>();

		#region 친구리스트
		PnFriendList[1]		= transform.FindChild("PN_RecFriendList").GetComponent<UIDraggablePanelEx>();
		PnFriendList[0]		= transform.FindChild("PN_WaitFriendList").GetComponent<UIDraggablePanelEx>();

		SpTabMeMenuBG[1]		= transform.FindChild("Button_RecFriendList/Background").GetComponent<UISprite>();
		SpTabMeMenuBG[0]		= transform.FindChild("Button_WaitFriendList/Background").GetComponent<UISprite>();

		LbMeeteeCnt			= transform.FindChild("LB_MenteeCount").GetComponent<UILabel>();
		#endregion

		#region 보상조건
		Transform RootReward = transform.FindChild("RewardGroup");

		if (RootReward != null)
		{
			// The array size follows the child count. The children must be named LevelRewardItem1
			// up to that count for FindChild to find each one.
			RewardItemList = new UILevelRewardItem[RootReward.childCount];

			for (int i = 0; i < RewardItemList.Length; i++)
			{
				RewardItemList[i] = RootReward.FindChild(string.Format("LevelRewardItem{0}", i + 1)).GetComponent<UILevelRewardItem>();
			}
		}
		#endregion

		// Order matters here: InitApplicantInfo sets the label to the applicant count, so the
		// final UpdateMenteeCnt call leaves the mentee count showing.
		InitRewardInfo();

		InitMenteeInfo();
		InitApplicantInfo();

		UpdateMenteeCnt(MenteeInfo.MenteeType.Mentee);

		bInitUI = true;
	}

	/// <summary>
	/// UI 활성화 상태라면 정보 갱신
	/// </summary>
	public void	OpenUI()
	{
		if (bInitUI == false)	InitUI();

		// Every open lands on the mentee tab, which may trigger a server reload.
		OnChangeTabMenu(MenteeInfo.MenteeType.Mentee);
	}

#region 친구관리
	/// <summary>
	/// 친구정보 초기화
	/// </summary>
	void InitMenteeInfo()
	{
		MenteeDataList.Clear();

		foreach (KeyValuePair<string, MenteeInfo> pair in Singleton<AccountInfo>.instance.mentees)
		{
			SMenteeInfo info = new SMenteeInfo();

			info.fInfo = pair.Value;
			// Defaults to cooling. A missing timestamp or one a day or more old clears it, a
			// recent one keeps it, and an unparseable one leaves it set.
			info.bExistCool = true;

			if (string.IsNullOrEmpty(info.fInfo.LastHeartGiveTime))
			{
				info.bExistCool = false;
			}
			else
			{
				DateTime dt;
				if (DateTime.TryParse(pair.Value.LastHeartGiveTime, out dt))
				{
					TimeSpan ts = Singleton<AccountInfo>.instance.serverTime.Subtract(dt);

					if (ts.Days >= 1)
					{
						info.bExistCool = false;
					}
					else
					{
						info.bExistCool = true;
					}
				}
			}

			MenteeDataList.Add(info);
		}

		// Sorted before the panel gets its count, because panel indexes are positions in
		// MenteeDataList.
		MenteeDataList.Sort(MenteeSortDelegate);

		PnFriendList[1].Init(MenteeDataList.Count, NotifyUpdateMentee, NotifyCreateMentee);
	}

	/// <summary>
	/// 멘티정보 초기화
	/// </summary>
	void InitApplicantInfo()
	{
		ApplicantDataList.Clear();
		foreach (KeyValuePair<string, MenteeInfo> pair in Singleton<AccountInfo>.instance.applicantes)
		{
			// Applicants keep the dictionary's enumeration order; no sort is applied.
			ApplicantDataList.Add(pair.Value);
		}

		PnFriendList[0].Init(ApplicantDataList.Count, NotifyUpdateApplicant, NotifyCreateApplicant);

		UpdateMenteeCnt(MenteeInfo.MenteeType.Applicant);
	}

	#endregion

	#region 보상 정보
	/// <summary>
	/// 보상정보 초기화
	/// </summary>
	void InitRewardInfo()
	{
		List<ResFriendReward> RewardList = ResouceManager.instance.GetFriendReward(2);

		// Fills one reward item per reward entry, up to the shorter of the two lists, and hides
		// the leftover items. For example, 5 items and 3 rewards fill items 0 to 2 and hide items
		// 3 and 4.
		int RewardCnt = Mathf.Min(RewardItemList.Length, RewardList.Count);
		int index = 0;

		for (index = 0; index < RewardCnt; index++)
		{
			ResMessage ResMsg = ResouceManager.instance.GetResMessage(19, RewardList[index].MsgType);
			// An item whose message is missing is hidden; one whose item resource is missing is
			// left unchanged.
			if (ResMsg != null)
			{
				ItemRes ResItem = ResouceManager.instance.GetResItem(ResMsg.ItemIndex);
				if (ResItem != null)
				{
					RewardItemList[index].SetData(RewardList[index].Count, ResItem);
				}
			}
			else
			{
				RewardItemList[index].gameObject.SetActive(false);
			}
		}

		for (; index < RewardItemList.Length; index++)
		{
			RewardItemList[index].gameObject.SetActive(false);
		}
	}

	#endregion

	#region UI 버튼
	/// <summary>
	/// 추천친구리스트 버튼 클릭
	/// </summary>
	public void OnClickRecFriendList()
	{
		OnChangeTabMenu(MenteeInfo.MenteeType.Mentee);
	}

	/// <summary>
	/// 맴버(대기중)친구리스트 버튼 클릭
	/// </summary>
	public void OnClickWaitFriendList()
	{
		OnChangeTabMenu(MenteeInfo.MenteeType.Applicant);
	}

	/// <summary>
	/// 리스트 갱신
	/// </summary>
	/// <param name="InType"></param>
	void RefreshMenteeData(MenteeInfo.MenteeType InType)
	{
		if (InType == MenteeInfo.MenteeType.Mentee)
		{
			// Asks AccountInfo whether the mentee list is due for a server reload. If so, the
			// reply rebuilds it; otherwise the local list is re-sorted, handed to the panel again
			// and counted.
			if (Singleton<AccountInfo>.instance.IsRefreshTimeMenteeFriends(MenteeInfo.MenteeType.Mentee))
			{
				WebProtocol_LoadMenteeFriends webprotocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_LoadMenteeFriends)) as WebProtocol_LoadMenteeFriends;
				if (webprotocol != null)
				{
					webprotocol.MenteeType = MenteeInfo.MenteeType.Mentee;
					webprotocol.Request(AckLoadMentees, AckLoadMentees);
				}
			}
			else
			{
				MenteeDataList.Sort(MenteeSortDelegate);
				PnFriendList[1].Init(MenteeDataList.Count, NotifyUpdateMentee, NotifyCreateMentee);
				UpdateMenteeCnt(InType);
			}
		}
		else
		{
			// The applicant tab reloads only when due. Otherwise only the label is updated, and
			// the panel keeps its current contents.
			if (Singleton<AccountInfo>.instance.IsRefreshTimeMenteeFriends(MenteeInfo.MenteeType.Applicant))
			{
				WebProtocol_LoadMenteeFriends webprotocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_LoadMenteeFriends)) as WebProtocol_LoadMenteeFriends;
				if (webprotocol != null)
				{
					webprotocol.MenteeType = MenteeInfo.MenteeType.Applicant;
					webprotocol.Request(AckLoadApplicantes, AckLoadApplicantes);
				}
			}
			else
			{
				UpdateMenteeCnt(InType);
			}
		}
	}

	/// <summary>
	/// 프로토콜 응답 (멘티 목록) 
	/// </summary>
	/// <param name="iErrorCode"></param>
	void AckLoadMentees(int iErrorCode)
	{
		// Nonzero codes are ignored, leaving the old list on screen. On success the list is
		// rebuilt from AccountInfo, scrolled back to the start and counted.
		if (iErrorCode == 0)
		{
			InitMenteeInfo();
			PnFriendList[1].SetDragAmount(0f, 0f, false);
			UpdateMenteeCnt(MenteeInfo.MenteeType.Mentee);
		}
	}

	/// <summary>
	/// 프로토콜 응답 (어플리칸트 목록)
	/// </summary>
	/// <param name="iErrorCode"></param>
	void AckLoadApplicantes(int iErrorCode)
	{
		// Same handling as AckLoadMentees, applied to the applicant panel and list.
		if (iErrorCode == 0)
		{
			InitApplicantInfo();
			PnFriendList[0].SetDragAmount(0f, 0f, false);
			UpdateMenteeCnt(MenteeInfo.MenteeType.Applicant);
		}
	}


	/// <summary>
	/// 탭 메뉴 변경
	/// </summary>
	/// <param name="InTabMenuType"></param>
	void OnChangeTabMenu(MenteeInfo.MenteeType InTabMenuType)
	{
		eTabMenuType = InTabMenuType;

		switch (eTabMenuType)
		{
			case MenteeInfo.MenteeType.Mentee:
				{
					PnFriendList[1].gameObject.SetActive(true);
					PnFriendList[0].gameObject.SetActive(false);

					// The scroll is reset before the refresh. The active tab's background gets
					// "orange_square" and the other gets "green_square".
					PnFriendList[1].SetDragAmount(0f, 0f, false);

					SpTabMeMenuBG[1].spriteName = "orange_square";
					SpTabMeMenuBG[0].spriteName = "green_square";

					RefreshMenteeData(MenteeInfo.MenteeType.Mentee);
				}
				break;
			case MenteeInfo.MenteeType.Applicant:
				{
					PnFriendList[1].gameObject.SetActive(false);
					PnFriendList[0].gameObject.SetActive(true);

					PnFriendList[0].SetDragAmount(0f, 0f, false);

					SpTabMeMenuBG[1].spriteName = "green_square";
					SpTabMeMenuBG[0].spriteName = "orange_square";

					RefreshMenteeData(MenteeInfo.MenteeType.Applicant);
				}
				break;
		}
	}
#endregion

	#region 멘티 제거 및 방문
	/// <summary>
	/// 방문하러가기 버튼 클릭
	/// </summary>
	public void OnClickVisitFriend(MenteeInfo InInfo)
	{
		VisitUI.ActiveFriendVisitUI(InInfo.UID, InInfo.NickName);
	}

	/// <summary>
	/// 멘티수 갱신
	/// </summary>
	void UpdateMenteeCnt(MenteeInfo.MenteeType InType)
	{
		if (InType == MenteeInfo.MenteeType.Mentee)
		{
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("MenteeCount"), MenteeDataList.Count);
			LbMeeteeCnt.text = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;
		}		
		else		
		{		
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("ApplicantCount"), ApplicantDataList.Count);
			LbMeeteeCnt.text = Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length = 0;
		}
	}

	/// <summary>
	/// 쿨타임 타이머 감소
	/// </summary>
	public void NotifyUpdateCoolTime(GameObject gm)
	{
		// Called with a row's GameObject after a heart is given. Only that entry's flag and row
		// change, and the list is not re-sorted.
		UIScrollListItem item = gm.GetComponent<UIScrollListItem>();

		if (item != null)
		{
			int	iIndex		= item.ListItem.nIndex;

			MenteeDataList[iIndex].bExistCool = true;

			UIFriendInfo frInfo = item.ListItem.Target.GetComponent<UIFriendInfo>();
			if(frInfo != null)
			{
				frInfo.SetHeartCool(MenteeDataList[iIndex].bExistCool, string.Empty);
			}
		}
	}

	/// <summary>
	/// 멘티 제거
	/// </summary>
	public void RemovedFriend(GameObject gm)
	{
		UIScrollListItem item = gm.GetComponent<UIScrollListItem>();

		if (item != null)
		{
			int	iIndex		= item.ListItem.nIndex;
			// The entry and the panel item are removed at the same index so the remaining indexes
			// stay aligned.
			MenteeDataList.RemoveAt(item.ListItem.nIndex);
			PnFriendList[1].RemoveItem(item.ListItem.nIndex);
			UpdateMenteeCnt(MenteeInfo.MenteeType.Mentee);
		}
	}

	/// <summary>
	/// 멘토 제거
	/// </summary>
	public void RemoveApplicant(GameObject gm)
	{
		UIScrollListItem item = gm.GetComponent<UIScrollListItem>();

		if (item != null)
		{
			int	iIndex		= item.ListItem.nIndex;
			ApplicantDataList.RemoveAt(item.ListItem.nIndex);
			PnFriendList[0].RemoveItem(item.ListItem.nIndex);
			UpdateMenteeCnt(MenteeInfo.MenteeType.Applicant);

			// If AccountInfo's mentee count no longer matches the local list, the mentee list is
			// rebuilt from AccountInfo.
			if(MenteeDataList.Count != Singleton<AccountInfo>.instance.mentees.Count)
			{
				InitMenteeInfo();
			}
		}
	}

	#endregion

	#region 멘티 리스트
	/// <summary> 정렬 함수 Delegate </summary>
	int MenteeSortDelegate(SMenteeInfo f1, SMenteeInfo f2)
	{
		// Mentees not cooling come first, then they are ordered by culture-sensitive nickname
		// comparison.
		if (f1.bExistCool == true && f2.bExistCool == false)
		{
			return 1;
		}
		else if (f1.bExistCool == false && f2.bExistCool == true)
		{
			return -1;
		}

		return System.String.Compare(f1.fInfo.NickName, f2.fInfo.NickName);
	}

	/// <summary>
	/// 멘티 리스트 아이템 업데이트
	/// </summary>
	/// <param name="item"></param>
	/// <param name="index"></param>
	private void NotifyUpdateMentee(UIListItem item, int index)
	{
		UIFriendInfo friend = item.Target.GetComponent<UIFriendInfo>();

		if(friend != null)
		{
			friend.SetData(MenteeDataList[index].fInfo);
			// Mentee rows show only the cooling state, with no remaining-time text.
			friend.SetHeartCool(MenteeDataList[index].bExistCool, string.Empty);
		}
	}

	/// <summary>
	/// 멘티 리스트 아이템 생성
	/// </summary>
	/// <param name="item"></param>
	private void NotifyCreateMentee(UIListItem item)
	{
		UIFriendInfo friend = item.Target.GetComponent<UIFriendInfo>();

		if(friend != null)
		{
			// Row widgets are set up once as mentee rows; NotifyUpdateMentee fills them by index.
			friend.InitUI(UIFriendInfo.UIType.MenteeList, this.gameObject);
		}
	}

	/// <summary>
	/// 어플리칸트 리스트 아이템 업데이트
	/// </summary>
	/// <param name="item"></param>
	/// <param name="index"></param>
	private void NotifyUpdateApplicant(UIListItem item, int index)
	{
		UIFriendInfo friend = item.Target.GetComponent<UIFriendInfo>();

		if (friend != null)
		{
			// Applicant rows receive only their data; no cooldown is shown for them.
			friend.SetData(ApplicantDataList[index]);
		}
	}

	/// <summary>
	/// 어플리칸트 리스트 아이템 생성
	/// </summary>
	/// <param name="item"></param>
	private void NotifyCreateApplicant(UIListItem item)
	{
		UIFriendInfo friend = item.Target.GetComponent<UIFriendInfo>();

		if (friend != null)
		{
			friend.InitUI(UIFriendInfo.UIType.ApplicantList, this.gameObject);
		}
	}

	#endregion
}
