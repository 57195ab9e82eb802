using UnityEngine;
using System.Text;
using System.Collections.Generic;

public class PopupUI_GuildTowerSelectParty : Singleton_PrefabUI<PopupUI_GuildTowerSelectParty > {

	// 출전 버튼
	private UILabel LB_ConsumeHeartCount;
	// 소모 하트
	private int ConsumeHeart;
	/// <summary>
	/// The same delegate receives both the success and the failure callback of the start request.
	/// </summary>
	private OnAckDelegate AckDele;

	/// <summary>
	/// Each selected member costs this many hearts. ConsumeHeart goes negative as slots fill: three
	/// members give -60.
	/// </summary>
	private const int ConsumeHeartCount = 20;
	private const int GuildTowerCoolTime = 24;

	// 좌측편
	private Transform Panel_Left;
	// 우측편
	private UIDraggablePanelEx Panel_FriendList;
	// 우측 그리드
	private UIGrid FriendsGrid;


	// 보이는 친구만 모아서 돌리기
	List<FriendInfo> ViewFriends = new List<FriendInfo>();
	List<FriendInfo> Friends = new List<FriendInfo>();
	StringBuilder sb = new StringBuilder();

	// 포메이션 버튼
	private FormationButton[] FB = new FormationButton[3];

	// 길드원의 턴횟수로 체크해야하기 때문에 가져올 수 있게한다.
	public FriendInfo[] SelectedFriend = new FriendInfo[3];

	public override void Init()
	{
		GameObject UI_Camera = GameObject.FindGameObjectWithTag("UICamera");
		// The popup is parented under the UI camera and reset to origin and unit scale so it
		// renders in the UI space.
		gameObject.transform.parent = UI_Camera.transform;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localScale = Vector3.one;


		Panel_Left = transform.FindChild("Anchor_Center/Panel_Root/Panel_Left");

		// 포메이션 버튼 세개
		for (int i = 0; i < FB.Length; i++ )
		{
			sb.AppendFormat("Formation/Panel/Formation_{0}", i+1);
			FB[i] = Panel_Left.FindChild(sb.ToString()).GetComponent<FormationButton>();
			// Clears the shared builder so the next path is not appended to this one.
			sb.Length = 0;
		}

		LB_ConsumeHeartCount = Panel_Left.transform.FindChild("LB_ConsumeHeartCount").GetComponent<UILabel>();
		LB_ConsumeHeartCount.text = ConsumeHeart.ToString();

		GameObject RightObject = transform.FindChild("Anchor_Center/Panel_Root/Panel_Right").gameObject;
		Panel_FriendList = RightObject.transform.FindChild("Panel_FriendList").GetComponent<UIDraggablePanelEx>();
		FriendsGrid = RightObject.transform.FindChild("Panel_FriendList/Grid").GetComponent<UIGrid>();

		for( int i = 0; i < SelectedFriend.Length;i++ )
		{
			SelectedFriend[i] = null;
		}

		// The popup starts hidden. OpenWindow activates it.
		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClickClose();
	}

	public void OpenWindow(OnAckDelegate InAckDele, ResultDelegate InResultDelegate=null)
	{
		AckDele = InAckDele;
		// GetGuildFriend only appends, so the list is emptied first to avoid duplicates.
		Friends.Clear();
		UpdateFriendList();

		if( false == gameObject.activeSelf )
			gameObject.SetActive(true);
	}

	// 길드원 리스트 가져오기
	private void GetGuildFriend()
	{
		foreach( var Item in Singleton<AccountInfo>.instance.Guild.userList )
		{
			// 정보 가져오기
			FriendInfo InFriendInfo = Item.Value.fInfo;

			// Guild entries without a UID are skipped, and so is the player's own account.
			if( string.IsNullOrEmpty( InFriendInfo.UID ) == true )
			{
				continue;
			}

			// 본인은 패스
			if( InFriendInfo.UID == Singleton<AccountInfo>.instance.Account.UID )
				continue;

			// 친구 리스트에 추가
			Friends.Add(InFriendInfo);
		}
	}

	/// <summary>
	/// 길드원 하트사용해서 타워 디펜스 시작하기
	/// </summary>
	public void OnClick_Confirm()
	{
		DeckInfo Info = Singleton<AccountInfo>.instance.GetDeckInfo(Singleton<AccountInfo>.instance.currentDeckIndex);
		if (false == Info.IsValid()) 
		{
			// 출전해야하는 수비덱이 이상합니다.
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NeedParty1"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}

		// 타워딜팬스 플레이 가능횟수 확인
		if( int.Parse( Singleton<AccountInfo>.instance.Account.Guild_TowerDefensePlayNum ) > 4 )
		{
			// 타워 디펜스 플레이 횟수를 초과 하였습니다.
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("TowerDefenceStartError"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}

		// 길드하트 소모량 확인
		if( Singleton<AccountInfo>.instance.Guild.HeartCount < -1 * ConsumeHeart )
		{
			// 우정하트가 부족합니다
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("ErrorGuildRaidStartLowHeart"), Singleton<AccountInfo>.instance.Guild.HeartCount), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}

		var TowerGuildStart = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TowerGuildStart)) as WebProtocol_TowerGuildStart;
		if (null != TowerGuildStart)
		{
			// Empty slots are sent as "0". SelectedFriend[i] is indexed by FriendUID's length, so
			// FriendUID must not be longer than SelectedFriend.
			for( int i = 0; i < TowerGuildStart.FriendUID.Length;i++ )
			{
				// 무과정보가 있는 경우
				if( SelectedFriend[i] != null )
				{
					TowerGuildStart.FriendUID[i] = SelectedFriend[i].UID;
				}
				else
				{
					TowerGuildStart.FriendUID[i] = "0";
				}
			}

			TowerGuildStart.Request(AckDele, AckDele);
		}

		// The popup is hidden directly instead of through OnClickClose, so SelectedFriend and
		// ConsumeHeart keep the chosen party.
		if (true == gameObject.activeSelf)
		{
			gameObject.SetActive(false);
		}
	}

	// 창닫기
	public void OnClickClose()
	{
		CloseWindow();

		ViewFriends.Clear();
		Friends.Clear();

		// 파티초기화
		for (int i = 0; i < SelectedFriend.Length; i++)
		{
			SelectedFriend[i] = null;
		}

		// 포메이션창 초기화
		for (int i = 0; i < FB.Length; i++)
		{
			FB[i].SetHeroInfo(null);
		}

		// 소비 하트 초기화
		ConsumeHeart = 0;

		LB_ConsumeHeartCount.text = ConsumeHeart.ToString();
	}

	/// <summary>
	/// 친구 리스트를 갱신한다
	/// </summary>
	private void UpdateFriendList()
	{
		// 길드원 정보 가져오기
		GetGuildFriend();

		// 보여지는 리스트 초기화
		ViewFriends.Clear();

		foreach (var item in Friends)
		{
			// 파티에 있는지 먼저 점검
			bool IsPartyMember = false;
			for (int j = 0; j < SelectedFriend.Length; j++)
			{
				if (SelectedFriend[j] == item)
				{
					IsPartyMember = true;
					break;
				}
			}

			// Members already in the party are always listed. Others are listed only when
			// FilterFriend returns false.
			if (true == IsPartyMember || false == Singleton_PrefabUI<PopupUI_PartyViewOption>.instance.FilterFriend(item))
			{
				ViewFriends.Add(item);
			}
		}

		// 전투에 쓰이지 않은 변수 초기화
		Friends.Clear();

		ViewFriends.Sort(FriendSortDelegate);

		// 리스트 초기화
		Panel_FriendList.Init(ViewFriends.Count, NotifyUpdateFriend, NotifyCreateFriend);
	}

	/// <summary>
	/// 길드원 출전 순서
	/// 턴 횟수 부족 : 쿨타임 : Hero정보, 선택여부, 희귀도 > 승급 > 레벨 > 인챈트 > 캐릭터 지정 번호
	/// </summary>
	private int FriendSortDelegate(FriendInfo h1, FriendInfo h2)
	{
		// Equal UIDs compare as equal before any time parsing.
		if (h1.UID == h2.UID)
			return 0;

		// 쿨타임 확인
		System.TimeSpan h1CoolTime = System.TimeSpan.Zero;
		System.TimeSpan h2CoolTime = System.TimeSpan.Zero;

		// 승리 횟수 쿨타임
		System.DateTime InTime;
		if (System.DateTime.TryParse(h1.LastTowerTakeTime, out InTime) == true)
		{
			// Remaining cooldown is last take time plus 24 hours minus server time. For example, a
			// take 10 hours ago leaves 14 hours.
			h1CoolTime = InTime.AddHours(GuildTowerCoolTime) - Singleton<AccountInfo>.instance.serverTime;
		}
		else
		{
			// An unparseable or empty take time counts as a full 24-hour cooldown.
			h1CoolTime = new System.TimeSpan(GuildTowerCoolTime, 00, 00);
		}

		if (System.DateTime.TryParse(h2.LastTowerTakeTime, out InTime) == true)
		{
			h2CoolTime = InTime.AddHours(GuildTowerCoolTime) - Singleton<AccountInfo>.instance.serverTime;
		}
		else
		{
			h2CoolTime = new System.TimeSpan(GuildTowerCoolTime, 00, 00);
		}

		// 쿨타임비교
		if (h1CoolTime.TotalHours > 0 && h2CoolTime.TotalHours > 0)
		{
			// When both members are on cooldown, the one with less time left sorts first. Any
			// member on cooldown sorts after all ready members.
			return h1CoolTime.CompareTo(h2CoolTime);
		}
		else if (h1CoolTime.TotalHours > 0)
		{
			// h1이 쿨타임에 잡혔다. 일단 아래로 내린다
			return 1;
		}
		else if (h2CoolTime.TotalHours > 0)
		{
			// h2가 쿨타임에 잡혔다. 일단 아래로 내린다
			return -1;
		}


		// 쿨타임이 다 돌았다
		// 선택여부 체크, 선택한거는 먼저 앞으로 간다
		for (int i = 0; i < SelectedFriend.Length; i++)
		{
			// Selected members sort before unselected ones. If both are selected, the one in the
			// earlier slot sorts first.
			if (SelectedFriend[i] == h1)
				return -1;

			if (SelectedFriend[i] == h2)
				return 1;
		}

		// 정보비교 시작
		if (h1.HeroGrade > h2.HeroGrade)
			return -1;
		else if (h1.HeroGrade < h2.HeroGrade)
			return 1;

		if (h1.HeroTranscend > h2.HeroTranscend)
			return -1;
		else if (h1.HeroTranscend < h2.HeroTranscend)
			return 1;

		if (h1.HeroLevel > h2.HeroLevel)
			return -1;
		else if (h1.HeroLevel < h2.HeroLevel)
			return 1;

		if (h1.HeroEnchant > h2.HeroEnchant)
			return -1;
		else if (h1.HeroEnchant < h2.HeroEnchant)
			return 1;

		// 여기까지 오면 FriedID비교인데 어차피 같은 리스트라서 같은 값이 나옴
		return 0;
	}

	/// <summary>
	/// 친구(길드원) 클릭시
	/// </summary>
	/// <param name="Selected"></param>
	public void OnClick_Friend(GameObject Selected)
	{
		if( null == Selected ) 
			return;

		// 친구정보 뽑기
		FriendInfo InFriend = Selected.GetComponent<FriendElement_SelectPartyAndFriend>().friendInfo;

		// 이미 선택이 되어있는가 체크
		for (int i = 0; i < SelectedFriend.Length; i++)
		{
			// 이미 있는경우 파티원에서 제외시켜버린다.
			if (SelectedFriend[i] == InFriend)
			{
				// Clicking a member who is already selected removes them and refunds their heart
				// cost.
				ConsumeHeart += ConsumeHeartCount;
				LB_ConsumeHeartCount.text = ConsumeHeart.ToString();

				SelectedFriend[i] = null;

				// 갱신
				UpdatePartyWindow();
				return;
			}
		}

		// 빈 파티원이 있는 경우 채워넣기
		for (int i = 0; i < SelectedFriend.Length; i++)
		{
			if (SelectedFriend[i] == null)
			{
				// Filling an empty slot charges the heart cost.
				ConsumeHeart -= ConsumeHeartCount;
				LB_ConsumeHeartCount.text = ConsumeHeart.ToString();

				SelectedFriend[i] = InFriend;
				// 갱신
				UpdatePartyWindow();
				return;
			}
		}

		// 빈 파티 없는경우는 올려치고 가장 마지막을 바꿔치기 해야한다.
		SelectedFriend[0] = SelectedFriend[1];
		SelectedFriend[1] = SelectedFriend[2];
		SelectedFriend[2] = InFriend;
		// 갱신
		UpdatePartyWindow();
	}

	/// <summary>
	/// 파티 UI를 업데이트한다
	/// </summary>
	public void UpdatePartyWindow()
	{
		// 배치자 창 업데이트
		for (int i = 0; i < FB.Length; i++)
		{
			if (SelectedFriend[i] != null)
			{
				// A HeroInfo is built from the member's hero fields so FormationButton can display
				// it.
				HeroInfo UniqueHero = new HeroInfo();
				UniqueHero.ResID = SelectedFriend[i].HeroResIdx;
				UniqueHero.Grade = SelectedFriend[i].HeroGrade;
				UniqueHero.Level = SelectedFriend[i].HeroLevel;
				UniqueHero.Enchant = SelectedFriend[i].HeroEnchant;
				UniqueHero.Transcend = SelectedFriend[i].HeroTranscend;
				UniqueHero.UID = SelectedFriend[i].UID;

				FB[i].SetHeroInfo(UniqueHero);
			}
			else
			{
				FB[i].SetHeroInfo(null);
			}
		}

		// 우측패널 표시 업데이트
		for (int i = 0; i < FriendsGrid.transform.childCount; i++)
		{
			FriendElement_SelectPartyAndFriend Info = FriendsGrid.transform.GetChild(i).GetComponent<FriendElement_SelectPartyAndFriend>();
			// Inactive grid children are skipped. Only visible list items get their selection mark
			// refreshed.
			if (false == Info.gameObject.activeSelf)
				continue;

			bool bCheck = false;


			for (int j = 0; j < SelectedFriend.Length; j++)
			{
				if (SelectedFriend[j] == Info.friendInfo)
				{
					Info.SelectFriend(true);
					bCheck = true;
					break;
				}
			}

			if (!bCheck) 
				Info.SelectFriend(false);
		}
	}

	/// <summary>
	/// 친구리스트 보기옵션
	/// </summary>
	public void OnClick_ViewOption()
	{
		if (false == Singleton_PrefabUI<PopupUI_PartyViewOption>.instance.gameObject.activeSelf)
		{
			Singleton_PrefabUI<PopupUI_PartyViewOption>.instance.OpenPopupWindow(ResultViewOption);
		}
	}

	/// <summary>
	/// 보기 옵션에서 나왔다.
	/// </summary>
	/// <param name="bResult"></param>
	private void ResultViewOption(bool bResult)
	{
		if (true == bResult)
		{
			UpdateFriendList();
		}
	}

    public void OnClickMonsterInfo()
    {
        var he = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroBattleEnter)) as WebProtocol_HeroBattleEnter; //래이드 맵
        // WinPoint from the HeroBattleEnter protocol is used as the map index for the boss view.
        PopupUI_GuildRaidBossView.instance.OpenWindow(he.WinPoint);
    }

	#region UI갱신 함수
	/// <summary>
	/// 친구 리스트를 갱신한다.
	/// </summary>
	/// <param name="item"></param>
	/// <param name="index"></param>
	private void NotifyUpdateFriend(UIListItem item, int index)
	{
		FriendElement_SelectPartyAndFriend FrindComponet = item.Target.GetComponent<FriendElement_SelectPartyAndFriend>();

		if (FrindComponet != null)
		{
			// 친구 정보 할당
			FrindComponet.SetFriendInfo(ViewFriends[index]);

			System.DateTime InTime;
			if (System.DateTime.TryParse(ViewFriends[index].LastTowerTakeTime, out InTime) == true)
			{
				InTime = InTime.AddHours(GuildTowerCoolTime);
				System.TimeSpan RemainTime = InTime.Subtract(Singleton<AccountInfo>.instance.serverTime);
				FrindComponet.SetRemainTime(RemainTime);
			}

			// 선택 여부 표시를 지운다
			FrindComponet.SelectFriend(false);

			// 선택 여부가 켜져있으면 표시해준다.
			for (int i = 0; i < SelectedFriend.Length; i++)
			{
				if (SelectedFriend[i] == ViewFriends[index])
				{
					FrindComponet.SelectFriend(true);
					break;
				}
			}
		}
	}

	private void NotifyCreateFriend(UIListItem item)
	{
		FriendElement_SelectPartyAndFriend FrindComponet = item.Target.GetComponent<FriendElement_SelectPartyAndFriend>();
		if (FrindComponet != null)
		{
			// This runs once per created item. Later updates reuse the item and keep ParentUI.
			FrindComponet.ParentUI = this.gameObject;
		}
	}

	#endregion
}
