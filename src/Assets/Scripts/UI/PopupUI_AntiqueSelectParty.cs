/*
 * Runs the party-selection popup for the antique battle mode. The player picks one of their own
 * heroes, up to two friend or guild heroes, and two of that hero's six antique skills, then views
 * the party or enters the map. Tab 0 builds a filtered, sorted hero list and tab 1 builds a merged
 * friend-and-guild list. Each list is fed into a recycling draggable panel through the Notify
 * callbacks. Selections are held in SelectedHeroUID, SelectedFriend and the static
 * SelectedSkillIndex/SkillArrayIdx pairs, and UpdateMyWindow or UpdatePartyWindow pushes each
 * change to the grids. Init must run before any handler, because every handler uses the transforms
 * it caches.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using System;
using System.Text;

public class PopupUI_AntiqueSelectParty : Singleton_PrefabUI<PopupUI_AntiqueSelectParty> {

	/// <summary>
	/// Number of hours added to a friend's LastRelicTakeTime to get the moment that friend can be
	/// used again; used by both the friend sort and the remaining-time display.
	/// </summary>
	private const int ANTIQUE_COOL = 2;		// 쿨타임 f

	private MainLobbyController MainCtrl;
	
	public int SelectedMapIndex;	//선택된 MapIndex

	private UIButton_Tab ButtonTabs;
	private int SelTabIdx;

	private Transform Panel_Left;
	private FormationButton FB;

	private UIDraggablePanelEx Panel_FriendList;
	private UIGrid FriendsGrid;

	private UIDraggablePanelEx Panel_HeroList;
	private UIGrid HeroGrid;

	private GameObject Panel_Right;
	public string SelectedHeroUID;

	private GameObject BtHeroInfo;
	
	
	private Vector3 vTest = new Vector3(0, 800f, 0);
	private StringBuilder sb = new StringBuilder();

	private List<HeroInfo> ViewHeros = new List<HeroInfo>();
	/// <summary>
	/// Scratch map used only inside UpdateFriendList to merge friends and guild members by UID
	/// without duplicates; it is cleared at the end of each rebuild.
	/// </summary>
	private Dictionary<string, FriendInfo> Friends = new Dictionary<string, FriendInfo>();
	private List<FriendInfo> ViewFriends = new List<FriendInfo>();

	private UISprite[] SpFriendHero = new UISprite[2];
	/// <summary>
	/// Two friend slots; string.Empty marks a free slot, and SetSelectedFriend and
	/// UpdatePartyWindow compare against string.Empty rather than null.
	/// </summary>
	public string[] SelectedFriend = new string[2];

	private GameObject PnPartyView;
	private FormationButton[] PartyFB = new FormationButton[3];

	private UISprite[] SkillSet = new UISprite[6];
	private TooltipWithTitle ToolTip;

	private GameObject SkillParent;
	private GameObject[] SkillSelect = new GameObject[2];
	private string[] SkillIndex = new string[6];
	/// <summary>
	/// Static, so the chosen skills survive the popup being closed and reopened; OnClickClose
	/// overwrites them with "0".
	/// </summary>
	public static string[] SelectedSkillIndex = new string[2];
	/// <summary>
	/// Positions (0..5) within SkillSet of the two chosen skills; also static, so UpdateMyWindow
	/// restores the same slots for the next hero.
	/// </summary>
	private static int[] SkillArrayIdx = new int[2];
	/// <summary>
	/// Selects which of the two skill slots the next click writes: bool.GetHashCode gives 1 for
	/// true and 0 for false.
	/// </summary>
	private bool SelCount;

	/// <summary>
	/// Caches every child widget by path, so a renamed prefab child makes the matching FindChild
	/// return null and the following GetComponent throws.
	/// </summary>
	public override void Init() {
		MainCtrl = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();

		GameObject goUICamera = GameObject.FindGameObjectWithTag("UICamera");
		// Re-parents the popup under the UI camera and resets its local transform so it is
		// centered and unscaled there.
		gameObject.transform.parent = goUICamera.transform;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localScale = Vector3.one;
		
		Transform tRoot = transform.FindChild("Anchor_Center/PnRoot");

		//왼쪽 파티짜기
		Panel_Left = tRoot.FindChild("Panel_Left");

		BtHeroInfo = Panel_Left.FindChild("BtHeroInfo").gameObject;

		FB = Panel_Left.FindChild("Formation/Panel/Formation").GetComponent<FormationButton>();
		SpFriendHero[0] = Panel_Left.FindChild("Formation/Panel/FriendFormation/SP_HeroItem01").GetComponent<UISprite>();
		SpFriendHero[0].spriteName = string.Empty;
		SpFriendHero[1] = Panel_Left.FindChild("Formation/Panel/FriendFormation/SP_HeroItem02").GetComponent<UISprite>();
		SpFriendHero[1].spriteName = string.Empty;

		//오른쪽 영웅이랑 친구탭
		Panel_Right = tRoot.FindChild("Panel_Right").gameObject;
		ButtonTabs = Panel_Right.transform.FindChild("ButtonTabs").GetComponent<UIButton_Tab>();
		ButtonTabs.Init(0, false);
		
		Panel_FriendList = Panel_Right.transform.FindChild("Panel_FriendList").GetComponent<UIDraggablePanelEx>();
		FriendsGrid = Panel_FriendList.transform.FindChild("Grid").GetComponent<UIGrid>();
		
		Panel_HeroList = Panel_Right.transform.FindChild("Panel_HeroList").GetComponent<UIDraggablePanelEx>();
		HeroGrid = Panel_HeroList.transform.FindChild("Grid").GetComponent<UIGrid>();

		ToolTip = tRoot.FindChild("Panel_ToolTip").GetComponent<TooltipWithTitle>();

		SkillParent = Panel_Left.FindChild("Formation/Panel/SkillSet").gameObject;
		SkillSet[0] = SkillParent.transform.FindChild("Skill01").GetComponent<UISprite>();
		SkillSet[1] = SkillParent.transform.FindChild("Skill02").GetComponent<UISprite>();
		SkillSet[2] = SkillParent.transform.FindChild("Skill03").GetComponent<UISprite>();
		SkillSet[3] = SkillParent.transform.FindChild("Skill04").GetComponent<UISprite>();
		SkillSet[4] = SkillParent.transform.FindChild("Skill05").GetComponent<UISprite>();
		SkillSet[5] = SkillParent.transform.FindChild("Skill06").GetComponent<UISprite>();
		
		SkillSelect[0] = SkillParent.transform.FindChild("SpLine1").gameObject;
		SkillSelect[1] = SkillParent.transform.FindChild("SpLine2").gameObject;

		SkillParent.SetActive(false);

		//파티보기
		PnPartyView = tRoot.FindChild("PnPartyConfirmView").gameObject;
		for (int i = 0; i < PartyFB.Length; i++) {
			// sb is reset after each use, so the loop looks up Formation_1, Formation_2 and
			// Formation_3 in turn.
			sb.AppendFormat("BattleResultParty/Formation/Formation_{0}", i + 1);
			PartyFB[i] = PnPartyView.transform.FindChild(sb.ToString()).GetComponent<FormationButton>();
			sb.Length = 0;
		}

		// Both static entries start at 0, which would put both skill markers on Skill01; moving
		// the second to slot 1 starts the pair on Skill01 and Skill02.
		if (SkillArrayIdx[0] == SkillArrayIdx[1]) {
			SkillArrayIdx[1] = 1;
		}

		PnPartyView.SetActive(false);
	}

	public override void PressBackKey() {
		// The party preview is dismissed first, so a second back press is needed to close the
		// whole popup.
		if (PnPartyView.activeSelf) {
			OnCloseViewParty();
		}
		else {
			OnClickClose();
		}
	}

	/// <summary>
	/// Clears the hero and friend choices but not the skill choices, then forces the hero tab.
	/// </summary>
	public void OpenPopupWindow(ResultDelegate rd = null) {
		//initializes
		SelectedHeroUID = string.Empty;
		for (int i = 0; i < SelectedFriend.Length; i++) {
			SelectedFriend[i] = string.Empty;
		}

		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}
		ButtonTabs.ForceClickTab(0);
	}

	/// <summary>
	/// Also re-run by ResultViewOption with the current tab, so a changed view filter rebuilds the
	/// visible list.
	/// </summary>
	public void OnClickTabAntique(int TabIdx, int OldTabIdx) {
		SelTabIdx = TabIdx;

		switch (TabIdx) {
			case 0:
				UpdateMyUnitList();
				break;
			case 1:
				UpdateFriendList();
				break;
			default:
				break;
		}
	}
	
	public void OnClickClose() {
		SpFriendHero[0].spriteName = string.Empty;
		SpFriendHero[1].spriteName = string.Empty;

		SelectedHeroUID = string.Empty;
		for (int i = 0; i < SelectedFriend.Length; i++) {
			SelectedFriend[i] = string.Empty;
		}
		FB.SetHeroInfo(null);

		// The skill arrays are reset to the literal "0" while SkillArrayIdx is kept, so the next
		// hero reopens with the same skill positions marked.
		for (int i = 0; i < SkillIndex.Length; i++) {
			SkillIndex[i] = "0";
		}

		for (int i = 0; i < SelectedSkillIndex.Length; i++) {
			SelectedSkillIndex[i] = "0";
		}

		SkillParent.SetActive(false);

		ViewFriends.Clear();
		ViewHeros.Clear();

		CloseWindow(false);
	}


	public void OnClickEnter() {

		// Integer division lets only map indices 5000 through 5999 proceed; any other index leaves
		// the popup unchanged.
		if (SelectedMapIndex / 1000 != 5) {
			return;
		}

		ResMap ResMap = ResouceManager.instance.GetResMap(SelectedMapIndex);
		if (ResMap == null) {
			return;
		}

		//액션사운드 추가
		Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_combat_entrance");
		// Spawn data, scene mode and loading info are all set before the start request is sent, so
		// they are already in place when the Loading scene is opened on success.
		Singleton<SpawnManager>.instance.SetSpawnData(ResMap.SpawnIndex);
		SceneController.SetMapInfo(ResMap, SceneController.EBattleMode.Antique);
		LoadingController.SetLoadSceneInfo(ResMap);	// Loading Info

		WebProtocol_AntiqueStart wpAS = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AntiqueStart)) as WebProtocol_AntiqueStart;
		if (wpAS != null) {
			// The same handler receives both the success and the failure callback, and it acts
			// only on error code 0.
			wpAS.Request(AckAntiqueStart, AckAntiqueStart);
		}
	}

	private void AckAntiqueStart(int iErrorCode) {
		if (iErrorCode == 0) {
			CompletedFadeOut();
		}
	}

	private void CompletedFadeOut() {
		Application.LoadLevel("Loading");
	}
	
	private void ShowSkillTooltip(int SkillSlot) {
		// SkillIndex holds encrypted strings that are decrypted and parsed to an int here; a value
		// of 0 or less means no skill, so no tooltip is shown.
		int SkillIdx = int.Parse(Utility.AES.AESDecrypt128(SkillIndex[SkillSlot]));
		if (SkillIdx <= 0) {
			return;
		}

		ResSkill ResSkill = ResouceManager.instance.GetResSkill(SkillIdx);
		if (ResSkill == null) {
			return;
		}

		string Title = string.Format(Localization.Get("TooltipTitleSkill"), ResSkill.Name, ResSkill.CoolTime);
		string Desc = ResSkill.Desc;

		Vector3 tPos = Vector3.zero;
		// The tooltip is parented to the clicked skill icon and lifted by half the icon's height,
		// so it sits at the icon's upper edge whatever slot was pressed.
		tPos.y = SkillSet[SkillSlot].height / 2;

		ToolTip.gameObject.transform.parent = SkillSet[SkillSlot].transform;
		ToolTip.gameObject.transform.localPosition = tPos;
		ToolTip.gameObject.transform.localRotation = Quaternion.identity;
		ToolTip.gameObject.transform.localScale = Vector3.one;
		ToolTip.ShowTooltip(Title, Desc, 3f, 4f);
	}

	/// <summary>
	/// The tooltip is shown on every click, but the selection changes only when the clicked skill
	/// is not already one of the two chosen.
	/// </summary>
	public void OnClickSkill(GameObject go) {
		UIButtonTabIndex Index = go.GetComponent<UIButtonTabIndex>();
		ShowSkillTooltip(Index.TabIndex);
		
		for (int i = 0; i < SelectedSkillIndex.Length; i++) {
			if (SelectedSkillIndex[i] == SkillIndex[Index.TabIndex]) {
				return;
			}
		}
		
		// SelCount flips before each write, so the slots alternate. After UpdateMyWindow sets it
		// to true, the first new click writes slot 0, the next writes slot 1, then slot 0 again,
		// so the older choice is the one replaced.
		SelCount = !SelCount;
		SelectedSkillIndex[SelCount.GetHashCode()] = SkillIndex[Index.TabIndex];
		SkillArrayIdx[SelCount.GetHashCode()] = Index.TabIndex;
		SkillSelect[SelCount.GetHashCode()].transform.localPosition = go.transform.localPosition;
	}
	
	private void UpdateMyUnitList() {
		ViewHeros.Clear();
		foreach (KeyValuePair<string, HeroInfo> iter in Singleton<AccountInfo>.instance.heroes) {
			// Only heroes at level 30 or above and grade 4 or above, and not flagged
			// IsOnlyEnchant, are eligible.
			if (iter.Value.Level > 29 && iter.Value.Grade > 3 && !iter.Value.IsOnlyEnchant) {
				ViewHeros.Add(iter.Value);
			}
		}

		if (ViewHeros.Count > 0) {
			Panel_FriendList.gameObject.SetActive(false);
			Panel_HeroList.gameObject.SetActive(true);

			// The sort runs before the panel is initialised, so NotifyUpdateHero indexes ViewHeros
			// in sorted order.
			ViewHeros.Sort(HeroSortDelegate);

			Panel_HeroList.DisableSpring();
			Panel_HeroList.Init(ViewHeros.Count, NotifyUpdateHero, NotifyCreateHero, null);

			// When no hero is stored yet, the first hero in the sorted list is stored. This is the
			// top-ranked one, because the sort only lifts an already stored UID to the front.
			if (string.IsNullOrEmpty(Singleton<AccountInfo>.instance.antiqueSelHeroUID)) {
				//앤틱에서 시작할 때 선택된 히어로가 없으면 첫번째 히어로를 선택해준다.
				Singleton<AccountInfo>.instance.antiqueSelHeroUID = ViewHeros[0].UID;
			}
			
			SelectedHeroUID = Singleton<AccountInfo>.instance.antiqueSelHeroUID;
			UpdateMyWindow();
		}
		else {
			// With no eligible hero the popup closes itself and only the message box remains.
			CloseWindow(false);
			
			//메시지 박스
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorEmptyAntiqueHero"),
				null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click"
				);
		}
	}
	
	/// <summary>
	/// Ordering: the stored antique hero first, then higher Grade, Transcend, Level and Enchant in
	/// that order, and finally the localized hero name by String.Compare.
	/// </summary>
	private int HeroSortDelegate(HeroInfo h1, HeroInfo h2) {
		if (h1.UID == h2.UID) {
			return 0;
		}
		
		if (h1.UID == Singleton<AccountInfo>.instance.antiqueSelHeroUID) {
			return -1;
		}
		if (h2.UID == Singleton<AccountInfo>.instance.antiqueSelHeroUID) {
			return 1;
		}
		
		//Grade, Transcend, Level 순
		if (h1.Grade > h2.Grade) {
			return -1;
		}
		else if (h1.Grade < h2.Grade) {
			return 1;
		}
		
		if (h1.Transcend > h2.Transcend) {
			return -1;
		}
		else if (h1.Transcend < h2.Transcend) {
			return 1;
		}
		
		if (h1.Level > h2.Level) {
			return -1;
		}
		else if (h1.Level < h2.Level) {
			return 1;
		}
		
		if (h1.Enchant > h2.Enchant) {
			return -1;
		}
		else if (h1.Enchant < h2.Enchant) {
			return 1;
		}
		
		ResCreature h1res = ResouceManager.instance.GetRes(h1.ResID);
		ResCreature h2res = ResouceManager.instance.GetRes(h2.ResID);
		return String.Compare(h1res.GetHeroName(h1.Transcend), h2res.GetHeroName(h2.Transcend));
	}
	
	/**
	 * Guild Member 중 아직 Friend 에 추가되지 않은 User 를 임시 리스트에 추가한다.
	 */
	private void GetGuildFriend() {
		// Guild members are added only when their UID is not already in Friends, so an entry from
		// the friend list wins over the guild copy of the same user.
		foreach (KeyValuePair<string, GuildUserInfo> iter in Singleton<AccountInfo>.instance.Guild.userList) {
			FriendInfo info = iter.Value.fInfo;
			
			// UIDs shorter than 5 characters are skipped, as is the player's own account.
			if (info.UID.Length < 5) {
				continue;
			}
			if (info.UID == Singleton<AccountInfo>.instance.Account.UID) {
				continue;
			}
			 
			if (!Friends.ContainsKey(info.UID)) {
				Friends.Add(info.UID, info);
			}
		}
	}

	private void UpdateFriendList() {
		Panel_HeroList.gameObject.SetActive(false);
		Panel_FriendList.gameObject.SetActive(true);
		
		foreach (KeyValuePair<string, FriendInfo> iter in Singleton<AccountInfo>.instance.friends) {
			if (!Friends.ContainsKey(iter.Value.UID)) {
				Friends.Add(iter.Value.UID, iter.Value);
			}
		}
		GetGuildFriend();
		
		
		ViewFriends.Clear();
		foreach (KeyValuePair<string, FriendInfo> iter in Friends) {
			// A friend is dropped only when both hero level is 29 or less and hero grade is 3 or
			// less. For example, level 25 with grade 4 stays in.
			if (iter.Value.HeroLevel <= 29 && iter.Value.HeroGrade <= 3) {
				continue;
			}
			
			// Already selected friends always stay visible so they can be deselected; the rest are
			// kept only when FilterFriend returns false.
			if (SelectedFriend[0] == iter.Value.UID || SelectedFriend[1] == iter.Value.UID || !Singleton_PrefabUI<PopupUI_PartyViewOption>.instance.FilterFriend(iter.Value)) {
				ViewFriends.Add(iter.Value);
			}
		}
		Friends.Clear();

		ViewFriends.Sort(FriendSortDelegate);

		Panel_FriendList.DisableSpring();
		Panel_FriendList.Init(ViewFriends.Count, NotifyUpdateFriend, NotifyCreateFriend, null);
	}
	
	/// <summary>
	/// Remaining cooldown is LastRelicTakeTime + 2 hours - serverTime. Friends with no time left
	/// sort first; those still cooling come after, shortest wait first. For example, a take 3 hours
	/// ago gives -1 hour and ranks before a take 30 minutes ago, which gives +1.5 hours. An
	/// unparsable time counts as a full 2 hours. Ties among available friends go to selected
	/// friends, then to higher grade, transcend, level and enchant.
	/// </summary>
	private int FriendSortDelegate(FriendInfo h1, FriendInfo h2) {
		if (h1.UID == h2.UID) {
			return 0;
		}

		System.TimeSpan lastRelicElapsedTime1 = System.TimeSpan.Zero;
		System.TimeSpan lastRelicElapsedTime2 = System.TimeSpan.Zero;
		System.DateTime tmpTime;

		if (DateTime.TryParse(h1.LastRelicTakeTime, out tmpTime)) {
			//LastRelicTakeTime 으로부터의 시간이 Friend 의 보상 시간이 된다.
			lastRelicElapsedTime1 = tmpTime.AddHours(ANTIQUE_COOL) - Singleton<AccountInfo>.instance.serverTime;
		}
		else {
			//LastRelic 이 없으면 2시간
			lastRelicElapsedTime1 = new System.TimeSpan(ANTIQUE_COOL, 0, 0);
		}
		
		if (DateTime.TryParse(h2.LastRelicTakeTime, out tmpTime)) {
			lastRelicElapsedTime2 = tmpTime.AddHours(ANTIQUE_COOL) - Singleton<AccountInfo>.instance.serverTime;
		}
		else {
			//LastRelic 이 없으면 2시간
			lastRelicElapsedTime2 = new System.TimeSpan(ANTIQUE_COOL, 0, 0);
		}
		
		if (lastRelicElapsedTime1.TotalHours > 0 && lastRelicElapsedTime2.TotalHours > 0) {
			if (lastRelicElapsedTime1.TotalHours > lastRelicElapsedTime2.TotalHours) {
				return 1;
			}
			else if (lastRelicElapsedTime1.TotalHours < lastRelicElapsedTime2.TotalHours) {
				return -1;
			}
			return 0;
		}
		else if (lastRelicElapsedTime1.TotalHours > 0) {
			return 1;
		}
		else if (lastRelicElapsedTime2.TotalHours > 0) {
			return -1;
		}

		for (int i = 0; i < SelectedFriend.Length; i++) {
			if (SelectedFriend[i] == h1.UID) {
				return -1;
			}
			if (SelectedFriend[i] == h2.UID) {
				return 1;
			}
		}
		
		//HeroGrade / HeroLevel / HeroEnchant 
		if (h1.HeroGrade > h2.HeroGrade) {
			return -1;
		}
		else if (h1.HeroGrade < h2.HeroGrade) {
			return 1;
		}
		
		if (h1.HeroTranscend > h2.HeroTranscend) {
			return -1;
		}
		else if (h1.HeroTranscend < h2.HeroTranscend) {
			return 1;
		}
		
		if (h1.HeroLevel > h2.HeroLevel) {
			return -1;
		}
		else if (h1.HeroLevel < h2.HeroLevel) {
			return 1;
		}
		
		if (h1.HeroEnchant > h2.HeroEnchant) {
			return -1;
		}
		else if (h1.HeroEnchant < h2.HeroEnchant) {
			return 1;
		}
		
		return 0;
	}

	/// <summary>
	/// A friend already selected is toggled off. Otherwise it fills the first empty slot. When both
	/// slots are full, slot 1 moves to slot 0 and the new UID takes slot 1. For example, A and B
	/// are selected and C is clicked, which gives B and C.
	/// </summary>
	private void SetSelectedFriend(GameObject Selected) {
		if (Selected == null) {
			return;
		}

		string UID = Selected.GetComponent<FriendElement_SelectPartyAndFriend>().UID;

		for (int i = 0; i < SelectedFriend.Length; i++) {
			if (SelectedFriend[i] == UID) {
				SelectedFriend[i] = string.Empty;

				UpdatePartyWindow();
				return;
			}
		}

		for (int i = 0; i < SelectedFriend.Length; i++) {
			if (SelectedFriend[i] == string.Empty) {
				SelectedFriend[i] = UID;

				UpdatePartyWindow();
				return;
			}
		}

		SelectedFriend[0] = SelectedFriend[1];
		SelectedFriend[1] = UID;

		UpdatePartyWindow();
	}

	/// <summary>
	/// Clicking the selected hero again clears the choice and hides the hero-info button. Clicking
	/// another hero selects it.
	/// </summary>
	private void SetSelectedMyUnit(GameObject Selected) {
		string UID = Selected.GetComponent<HeroElement_Select>().UID;

		if (SelectedHeroUID == UID) {
			SelectedHeroUID = string.Empty;

			BtHeroInfo.SetActive(false);
		}
		else {
			SelectedHeroUID = UID;

			BtHeroInfo.SetActive(true);
		}

		UpdateMyWindow();
	}

	public void OnClick_Friend(GameObject Selected) {

		if (Selected == null) {
			return;
		}

		SetSelectedFriend(Selected);	//내부에서 랩퍼런스 계산 갱신
	}

	public void OnClick_Hero(GameObject Selected) {
		if (Selected == null) {
			return;
		}

		SetSelectedMyUnit(Selected);	//내부에서 랩퍼런스 계산 갱신
	}

	/// <summary>
	/// Refreshes highlights on the active hero grid items, shows the hero in the formation and
	/// stores its UID in AccountInfo. It then loads that hero class's six encrypted skill indices
	/// and marks the two remembered skill slots.
	/// </summary>
	private void UpdateMyWindow() {
		for (int i = 0; i < HeroGrid.transform.childCount; i++) {
			HeroElement_Select Hero = HeroGrid.transform.GetChild(i).GetComponent<HeroElement_Select>();
			if (!Hero.gameObject.activeSelf) {
				continue;
			}

			if (SelectedHeroUID == Hero.UID) {
				Hero.SelectFriend(true);
			}
			else {
				Hero.SelectFriend(false);
			}
		}

		HeroInfo SelectedHero = Singleton<AccountInfo>.instance.GetHero(SelectedHeroUID);

		FB.SetHeroInfo(SelectedHero);

		if (SelectedHero == null) {
			// With no hero, the stored UID is cleared too, so OnClickViewParty will refuse to open
			// the party view.
			Singleton<AccountInfo>.instance.antiqueSelHeroUID = string.Empty;
			SkillParent.SetActive(false);
			return;
		}
		Singleton<AccountInfo>.instance.antiqueSelHeroUID = SelectedHero.UID;

		ResCreature ResCreature = ResouceManager.instance.GetRes(SelectedHero.ResID);
		ResAntiqueSkill ResAntiqueSkill = ResouceManager.instance.GetResAntiqueSkill(ResCreature.Class);

		SkillIndex[0] = ResAntiqueSkill.encryptedSkillIndex01;
		SkillIndex[1] = ResAntiqueSkill.encryptedSkillIndex02;
		SkillIndex[2] = ResAntiqueSkill.encryptedSkillIndex03;
		SkillIndex[3] = ResAntiqueSkill.encryptedSkillIndex04;
		SkillIndex[4] = ResAntiqueSkill.encryptedSkillIndex05;
		SkillIndex[5] = ResAntiqueSkill.encryptedSkillIndex06;

		SkillParent.SetActive(true);

		int SkillCount = 0;
		for (int i = 0; i < SkillIndex.Length; i++) {
			// Each encrypted index is decrypted and parsed; a slot with no matching ResSkill has
			// its icon hidden.
			ResSkill Res = ResouceManager.instance.GetResSkill(int.Parse(Utility.AES.AESDecrypt128(SkillIndex[i])));
			
			if (Res == null) {
				SkillSet[i].gameObject.SetActive(false);
				continue;
			}

			if (!SkillSet[i].gameObject.activeSelf) {
				SkillSet[i].gameObject.SetActive(true);
			}

			SkillSet[i].spriteName = Res.IconName;
			// SkillCount ends as one past the last slot that found a skill. The loop below hides
			// every slot from there to the end.
			SkillCount = i + 1;
		}

		for (int i = SkillCount; i < SkillSet.Length; i++) {
			SkillSet[i].gameObject.SetActive(false);
		}

		// Resetting SelCount to true makes the next skill click overwrite slot 0.
		SelCount = true;
		SelectedSkillIndex[0] = SkillIndex[SkillArrayIdx[0]];
		SelectedSkillIndex[1] = SkillIndex[SkillArrayIdx[1]];
		SkillSelect[0].transform.localPosition = SkillSet[SkillArrayIdx[0]].transform.localPosition;
		SkillSelect[1].transform.localPosition = SkillSet[SkillArrayIdx[1]].transform.localPosition;
	}

	private void UpdatePartyWindow() {
		for (int i = 0; i < SpFriendHero.Length; i++) {
			FriendInfo info = null;
			for (int j = 0; j < ViewFriends.Count; j++) {
				// Only friends in the current ViewFriends can show an icon. A selected UID that is
				// not in the list leaves its sprite blank.
				if (SelectedFriend[i] == ViewFriends[j].UID) {
					info = ViewFriends[j];
					break;
				}
			}

			if (info != null) {
				ResCreature ResCreature = ResouceManager.instance.GetRes(info.HeroResIdx);
				SpFriendHero[i].spriteName = ResCreature.IconName;
			}
			else {
				SpFriendHero[i].spriteName = string.Empty;
			}
		}

		// Selection highlights are reapplied to every active friend grid item on each change,
		// because the grid recycles its elements.
		for (int i = 0; i < FriendsGrid.transform.childCount; i++) {
			FriendElement_SelectPartyAndFriend Friend = FriendsGrid.transform.GetChild(i).GetComponent<FriendElement_SelectPartyAndFriend>();
			if (!Friend.gameObject.activeSelf) {
				continue;
			}

			bool Select = false;
			for (int j = 0; j < SelectedFriend.Length; j++) {
				if (SelectedFriend[j] == Friend.UID) {
					Friend.SelectFriend(true);
					Select = true;
					break;
				}
			}
			if (!Select) {
				Friend.SelectFriend(false);
			}
		}
	}

	public void OnClickMonsterInfo() {
		ResMap ResMap = ResouceManager.instance.GetResMap(SelectedMapIndex);
		if (ResMap == null) {
		    return;
		}

		Singleton_PrefabUI<PopupUI_MonsterInfoView>.instance.OpenWindow(ResMap.MapName, ResMap.SpawnIndex);
	}

	public void OnClick_ViewOption() {
		if (!Singleton_PrefabUI<PopupUI_PartyViewOption>.instance.gameObject.activeSelf) {
			Singleton_PrefabUI<PopupUI_PartyViewOption>.instance.OpenPopupWindow(ResultViewOption);
		}
	}

	private void ResultViewOption(bool bResult) {
		if (bResult) {
			OnClickTabAntique(SelTabIdx, SelTabIdx);
		}
	}

	public void OnClickViewInfoHero() {
		HeroInfo selectedHero = Singleton<AccountInfo>.instance.GetHero(SelectedHeroUID);
		
		if (selectedHero != null) {
			Singleton_PrefabUI<PopupUI_HeroViewWithItem>.instance.OpenWindow(selectedHero);
		}
	}
	
	/// <summary>
	/// Checks run in order: a hero must be stored, then the hero inventory, then the equipment
	/// inventory. Confirming a full-inventory warning sends the friend request directly, so a full
	/// hero inventory skips the equipment check.
	/// </summary>
	public void OnClickViewParty() {
		
		//선택이 안됐으면
		if (Singleton<AccountInfo>.instance.antiqueSelHeroUID == string.Empty) {
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("AntiqueStartErrorNotHero"),
				null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click"
			);
			return;
		}
		
		//상한 체크
		if (Singleton<AccountInfo>.instance.HeroCount >= Singleton<AccountInfo>.instance.Account.MaxHeroInvenCount) {
			string message = Localization.Get("FullHeroInventory");
			string leftButton = Localization.Get("WarningTitle");
			string rigthButton = Localization.Get("Enter");
			string title = Localization.Get("UITopInfoDeckTitle");

			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, message, MessageBoxCallBack_FullHero, leftButton, rigthButton, title, TextAlignment.Left, "Sound_Ui_lobby_button_click");
			return;
		}
		 
		int equipCountInInventory = Singleton<AccountInfo>.instance.EquipmentCount_InInventory;

		if (equipCountInInventory >= Singleton<AccountInfo>.instance.Account.MaxItemInvenCount) {
			string message = Localization.Get("FullEquipmentInventory");
			string title = Localization.Get("WarningTitle");
			string rigthButton = Localization.Get("Enter");

			string backTitle = Localization.Get("UITopInfoItemTitle");
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, message, MesssageBoxCallBack_FullEquipment,
				title, rigthButton, backTitle, TextAlignment.Left, "Sound_Ui_lobby_button_click"
				);
			return;
		}
		
		RequestGetFriendInfo();
	}

	private void RequestGetFriendInfo() {	//보낼 UID 채우고 Ack 

		WebProtocol_AntiqueFriendInfo wpAFI = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AntiqueFriendInfo)) as WebProtocol_AntiqueFriendInfo;
		if (wpAFI != null) {
			// Empty slots are sent as empty strings.
			wpAFI.FriendUID[0] = SelectedFriend[0];
			wpAFI.FriendUID[1] = SelectedFriend[1];

			wpAFI.Request(AckPartyView, AckPartyView);
		}
	}

	/// <summary>
	/// Party slot 0 always shows the player's hero. Slots 1 and 2 take battleFriends in order, and
	/// any slot without a friend is cleared. For example, with one battle friend, PartyFB[1] shows
	/// it, the loop breaks at i = 2, and PartyFB[2] is set to null.
	/// </summary>
	private void AckPartyView(int iErrorCode) {
		if (iErrorCode == 0) {
			PnPartyView.SetActive(true);

			HeroInfo Hero = Singleton<AccountInfo>.instance.GetHero(SelectedHeroUID);

			PartyFB[0].SetHeroInfo(Hero);

			int i = 1;
			for (; i < PartyFB.Length; i++) {
				if (Singleton<AccountInfo>.instance.battleFriends.Count <= i - 1) {
					break;
				}
				HeroInfo battleHero = Singleton<AccountInfo>.instance.battleFriends[i-1].heroInfo;
					
				PartyFB[i].SetHeroInfo(battleHero);
			}
			for (; i < PartyFB.Length; i++) {
				PartyFB[i].SetHeroInfo(null);
			}
		}
	}
	
	public void OnCloseViewParty() {
		PnPartyView.SetActive(false);
	}

	/// <summary>
	/// Declining closes this popup before opening the hero screen; nothing happens when MainCtrl is
	/// missing.
	/// </summary>
	private void MessageBoxCallBack_FullHero(bool bResult) {
		if (bResult) {
			RequestGetFriendInfo();
		}
		else {
			if (MainCtrl != null) {
				OnClickClose();	//파티 팝업 꺼주고..
				MainCtrl.ButtonClick_Hero();
			}
		}
	}

	private void MesssageBoxCallBack_FullEquipment(bool bResult) {
		if (bResult) {
			RequestGetFriendInfo();
		}
		else {
			if (MainCtrl != null) {
				OnClickClose();	//파티 팝업 꺼주고..
				MainCtrl.OnClickItemMng();
			}
		}
	}

	/// <summary>
	/// ViewHeros is indexed by the panel's item index, so it must not change between the panel's
	/// Init call and its updates.
	/// </summary>
	private void NotifyUpdateHero(UIListItem item, int index) {
		HeroElement_Select Elem = item.Target.GetComponent<HeroElement_Select>();

		if (Elem != null) {
			Elem.SetHeroInfo(ViewHeros[index]);

			if (SelectedHeroUID == ViewHeros[index].UID) {
				Elem.SelectFriend(true);
			}
			else {
				Elem.SelectFriend(false);
			}
		}
	}

	private void NotifyCreateHero(UIListItem item) {
		HeroElement_Select Elem = item.Target.GetComponent<HeroElement_Select>();

		if (Elem != null) {
			// Gives each list element a reference to this popup's GameObject.
			Elem.ParentUI = gameObject;
		}
	}

	private void NotifyUpdateFriend(UIListItem item, int index) {
		FriendElement_SelectPartyAndFriend Elem = item.Target.GetComponent<FriendElement_SelectPartyAndFriend>();

		if (Elem != null) {
			Elem.SetFriendInfo(ViewFriends[index]);

			System.DateTime LastRelicTime;

			// The remaining time is set only when LastRelicTakeTime parses. It is that time plus 2
			// hours minus serverTime, so it turns negative once the cooldown has passed.
			if (DateTime.TryParse(ViewFriends[index].LastRelicTakeTime, out LastRelicTime)) {
				LastRelicTime = LastRelicTime.AddHours(ANTIQUE_COOL);		//Last Relic + 2
				
				System.TimeSpan RemainRelicTime = LastRelicTime.Subtract(Singleton<AccountInfo>.instance.serverTime);	//현재시간까지
				
				Elem.SetRemainTime(RemainRelicTime);
			}
			
			// Each row is first unselected and then re-marked if its UID is in SelectedFriend,
			// because list items are reused for different friends.
			Elem.SelectFriend(false);
			for (int i = 0; i < SelectedFriend.Length; i++) {
				if (SelectedFriend[i] == ViewFriends[index].UID) {
					Elem.SelectFriend(true);
					break;
				}
			}
		}
	}

	private void NotifyCreateFriend(UIListItem item) {
		FriendElement_SelectPartyAndFriend Elem = item.Target.GetComponent<FriendElement_SelectPartyAndFriend>();

		if (Elem != null) {
			Elem.ParentUI = gameObject;
		}
	}
}
