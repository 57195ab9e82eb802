/*
 * Runs the main lobby scene. It finds every sub-screen under the UI camera and hides it, rebuilds
 * the static ScreenChanger stack, then opens whichever screen is on top of that stack. Each
 * sub-screen has a SetActive method that opens it when given true and closes it when given false.
 * OnClick handlers and server replies push these methods through screenChanger, and Escape or
 * ReturnLobby pops them. Start begins a chain of server callbacks that ends by setting the static
 * GetDataState, which Update polls to finish setup. In the lobby state, the current deck's four
 * hero models can be dragged to rotate them and tapped to animate them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Env = Launch.LaunchConfig;

public class MainLobbyController : MonoBehaviour
{
	/// <summary>
	/// Map index of the last story battle started from here, set by RequestStoryModeStart. It is
	/// static, so it survives the scene load. When the lobby returns, Update reopens the party
	/// popup for that map. SetActiveLobbyUI(true) resets it to 0, which stops that popup from
	/// appearing.
	/// </summary>
	public static int iRetryMapIndex = 0;
	
	/// <summary>
	/// Progress of the startup server chain. The numbers do not match the order of use. Awake sets
	/// RequestData, the last callback in the chain sets SuccessGetData, and Update changes that to
	/// Complete after its one-time finishing work.
	/// </summary>
	public enum EGetDataState
	{
		None	 = 0,
		Complete = 1,
		RequestData = 2,
		SuccessGetData = 3,
	}
	/// <summary>
	/// Static, so Awake resets it every time the lobby scene loads. SetActiveLobbyUI only refreshes
	/// global buffs once it reads Complete.
	/// </summary>
	public static EGetDataState GetDataState = EGetDataState.None;
	
    GameObject BackPanel;

    LobbyUI lobby;

    GameObject MsgBoxNewMark;

    UIStickerManager StickerMng;

    GameObject lobbyIndicator;

    GlobalBuffController GlobalBuffCont;
    
    /// <summary>
    /// Per-slot arrays indexed by current-deck slot 0 to 3. They hold the display anchors found in
    /// Start and the hero models spawned on them. UpdateCurrentDeck and SetActiveLobbyUI keep them
    /// in step with the effect arrays below.
    /// </summary>
    public GameObject[] DisplayPoint = new GameObject[4];
    public GameObject[] Models = new GameObject[4];
	
	/// <summary>
	/// Effects taken from UIEffectManager for heroes with Transcend of at least 1 (first array) or
	/// at least 2 (second array, attached to the model's spine bone). Before an entry is dropped,
	/// it is unparented and deactivated, not destroyed.
	/// </summary>
	public GameObject[] TranscendEffect = new GameObject[4];
	public GameObject[] Transcend2ndEffect = new GameObject[4];
	
	/// <summary>
	/// UIDs of the heroes whose models were last built, one per slot. This array is static but
	/// Models belongs to the instance, so a matching UID only allows reuse when Models[i] is also
	/// still alive. An empty string means no hero is recorded.
	/// </summary>
	private static string[] DisplayHeroUIDs = new string[] {string.Empty,string.Empty,string.Empty,string.Empty};

    NormalModeUI normalModeUI;
    ModeUI modeUI;
	ModeHeroUI modeHeroUI;
    public ModeArenaUI modeArenaUI;
	ModeWeeklyDungeonUI modeWeeklyDungeonUI;
	AntiqueModeUI ModeAntiqueUI;
	InfiniteTowerUI ModeInfiniteTowerUI;
	public DeckManager DeckMgrUI;
    HeroEnchantManager HeroEnchantMgrUI;
    HeroCombineManager HeroCombineMgrUI;
    DeckResurrectionUI HeroResurrectionUI;
	HeroChangeExpUI heroChangeExpUI;
	HeroTranscendManager HeroTranscendMgrUI;
    HeroBookUI herobook;

    public ShopUI shop;
    public GachaUI gacha;
    public GuildUI guild;
    FriendMngUI friend;
    
    ItemMngUI ItemMngUI;
    ItemMngUI_Enchant ItemEnchantUI;
    ItemMngUI_Smelt ItemSmeltUI;

    /// <summary>
    /// Info panels above the four model slots. Start looks them up by path and UpdateCurrentDeck
    /// fills them.
    /// </summary>
    UILobby_UnitInfo[] UnitInfos = new UILobby_UnitInfo[4];
    public UILabel LbTopInfoTitle;
    GameObject TopUserInfoUI;

    public ScreenChanger screenChanger;
    /// <summary>
    /// False until the first Update, which starts a one-second fade-in and skips the rest of that
    /// frame.
    /// </summary>
    bool bIsFadeInStarted;
    bool bIsTouched;
    /// <summary>
    /// The top stack entry's delegate, taken in Start and called with true to open the screen the
    /// player should land on.
    /// </summary>
    ActiveDelegate StartUIFunc;

    
    /// <summary>
    /// Runs before Start. It builds the screen-change anchor under the UI camera and registers the
    /// prison screen as root for blocked accounts. It then marks the data chain as requested and
    /// restores the screen stack. uiCamera is assigned here, so every later child lookup depends on
    /// Awake having run.
    /// </summary>
    void Awake()
    {
        // The anchor prefab is parented to the UI camera and its local scale reset to one after
        // reparenting. Its UIAnchor is pointed at the same camera.
        GameObject AnchorObj = Instantiate(Resources.Load("Prefabs/UI/Anchor_ChangeScreen"), Vector3.zero, Quaternion.identity) as GameObject;

        uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();
        AnchorObj.transform.parent = uiCamera.gameObject.transform;
        AnchorObj.transform.localScale = Vector3.one;
        UIAnchor newUIAnchor = AnchorObj.GetComponent<UIAnchor>();
        newUIAnchor.uiCamera = uiCamera;
        
        screenChanger = AnchorObj.GetComponentInChildren<ScreenChanger>();
        
        // 차단 패킷 체크
        if(Singleton<WebClientController>.instance.IsUsable)
        {
            WebProtocol_AccountAuth blockCheck = (WebProtocol_AccountAuth)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AccountAuth));

            // The account counts as blocked when its release time is still ahead of server time
            // (positive seconds) or any blacklist type is set. Example: release at 10:00 with
            // server time 09:30 gives 1800 seconds, so the prison screen is registered as root.
            System.TimeSpan TestTime = blockCheck.outPrisonTime.Subtract(Singleton<AccountInfo>.instance.serverTime);
            if(TestTime.TotalSeconds > 0 || blockCheck.blackListType != WebProtocol_AccountAuth.EBlackList.None)
            {
                screenChanger.AddRootDelegate(SetActivePrison, ScreenChanger.ECurrentUIState.Prison);
            }
        }
	 	
		// The waiting indicator is hidden by Update only once the data chain reaches
		// SuccessGetData.
		lobbyIndicator = uiCamera.transform.FindChild("LobbyWaitingIndicator").gameObject;
        GetDataState = EGetDataState.RequestData;
        
        InitStackUIFunc();

        UIPlaySound.SetCommonClickSound("Sound_Ui_lobby_button_click");
    }

    /// <summary>
    /// ScreenChanger.StackFunc is static and keeps its entries across scene loads, but each entry's
    /// delegate targets the controller that pushed it. This method drains the stack into two
    /// arrays, top first. It then pushes the entries back bottom first, rebinding each one by
    /// method name to this instance, so both order and states are preserved. An empty stack instead
    /// gets the lobby as root.
    /// </summary>
    void InitStackUIFunc()
    {
        // 처음 UI(로비)는 어떤방법으로 오든 들어와야 할 정보는 처리하고 있기 때문에 들어온다.(StartUIFunc으로 처리하면 안됨)
        if (ScreenChanger.StackFunc.Count < 1)
        {
            ScreenChanger.StackFunc.Clear();
            screenChanger.AddRootDelegate(SetActiveLobbyUI, ScreenChanger.ECurrentUIState.Lobby);
            return;
        }
        // Example: with Lobby at the bottom and Shop on top, index 0 gets SetActiveShop and index
        // 1 gets SetActiveLobbyUI. The loop below pushes index 1 and then index 0, so Shop is on
        // top again.
        ScreenChanger.ECurrentUIState[] ArrayStackState = new ScreenChanger.ECurrentUIState[ScreenChanger.StackFunc.Count];
        string[] ArrayStackFunc = new string[ScreenChanger.StackFunc.Count];
        int i = 0;
        while (ScreenChanger.StackFunc.Count != 0)
        {
            ScreenChanger.SUIState tempState = ScreenChanger.StackFunc.Pop();
            ArrayStackFunc[i] = tempState.Func.Method.Name;
            ArrayStackState[i] = tempState.state;
            ++i;
        }
        ScreenChanger.StackFunc.Clear();


        for (i = ArrayStackFunc.Length - 1; i >= 0; --i)
        {
            // CreateDelegate looks the name up on this class. Every method name stored in the
            // stack must exist here with the ActiveDelegate signature, or this call throws.
            ActiveDelegate tempdel = (ActiveDelegate)Delegate.CreateDelegate(typeof(ActiveDelegate), this, ArrayStackFunc[i]);

            ScreenChanger.SUIState newState = new ScreenChanger.SUIState(tempdel, ArrayStackState[i]);
            ScreenChanger.StackFunc.Push(newState);
        }
    }

    /// <summary>
    /// Finds each sub-screen by a fixed hierarchy path and deactivates it. It then closes the lobby
    /// view, opens the stack's top screen, shows the level-up, unlock and quest popups, and starts
    /// the server data chain. Renaming or moving any child object looked up here breaks Start.
    /// </summary>
    void Start()
    {
        Singleton<GameClient>.instance.m_userseq = Singleton<AccountInfo>.instance.Account.UID;

        // UI 이펙트 초기화
        Singleton<UIEffectManager>.instance.AttachCamera();
        
        // 캐릭터 보여줄 포지션
        DisplayPoint[0] = GameObject.Find("Display_Slot0");
        DisplayPoint[1] = GameObject.Find("Display_Slot1");
        DisplayPoint[2] = GameObject.Find("Display_Slot2");
        DisplayPoint[3] = GameObject.Find("Display_Slot3");
        // The anchors are hidden. UpdateCurrentDeck only reads their transforms to place models
        // and effects.
        for (int i=0 ; i<4 ; ++i)
            DisplayPoint[i].SetActive(false);
        

        // 로비.
        BackPanel = uiCamera.transform.FindChild("UIBackPanel").gameObject;
        lobby = uiCamera.transform.FindChild("LobbyUI").GetComponent<LobbyUI>();
        ChatSprite = lobby.transform.FindChild("Anchor_Top/Parent/Panel_Top/Bt_Chat/Background").GetComponent<UISprite>();

        // StickerMng and GlobalBuffCont are two components on the same UIStickerManager object.
        // Both are initialised against the lobby root.
        GameObject tempObj = GameObject.Find("UIStickerManager");
        StickerMng = tempObj.GetComponent<UIStickerManager>();
        StickerMng.InitUI(lobby.gameObject);
        
        GlobalBuffCont = tempObj.GetComponent<GlobalBuffController>();
        GlobalBuffCont.Init(lobby.gameObject);

        MsgBoxNewMark = lobby.transform.FindChild("Anchor_Bottom/Panel_Bottom_Menu/Button_VSubMenu3/SpNew").gameObject;
        UnitInfos[0] = lobby.transform.FindChild("Anchor_Center/Lobby_Panel_UnitInfo0").GetComponent<UILobby_UnitInfo>();
        UnitInfos[1] = lobby.transform.FindChild("Anchor_Center/Lobby_Panel_UnitInfo1").GetComponent<UILobby_UnitInfo>();
        UnitInfos[2] = lobby.transform.FindChild("Anchor_Center/Lobby_Panel_UnitInfo2").GetComponent<UILobby_UnitInfo>();
        UnitInfos[3] = lobby.transform.FindChild("Anchor_Center/Lobby_Panel_UnitInfo3").GetComponent<UILobby_UnitInfo>();


        // 친구 목록.
        friend = uiCamera.transform.FindChild("FriendMngUI").GetComponent<FriendMngUI>();
        friend.gameObject.SetActive(false);

        TopUserInfoUI = uiCamera.transform.FindChild("TopUserInfoUI").gameObject;
        LbTopInfoTitle = TopUserInfoUI.transform.FindChild("Anchor_Top/ModePanel_Top/Lb_ModeTitle").GetComponent<UILabel>();
        TopUserInfoUI.SetActive(false);


        // 아이템 UI 설정.
        ItemMngUI = uiCamera.transform.FindChild("ItemMngUI").GetComponent<ItemMngUI>();
        ItemEnchantUI = uiCamera.transform.FindChild("ItemEnchantUI").GetComponent<ItemMngUI_Enchant>();

        ItemMngUI.gameObject.SetActive(false);
        ItemEnchantUI.gameObject.SetActive(false);

        ItemSmeltUI = uiCamera.transform.FindChild("ItemSmeltUI").GetComponent<ItemMngUI_Smelt>();
        ItemSmeltUI.gameObject.SetActive(false);

        // 덱 관리.
        DeckMgrUI = uiCamera.transform.FindChild("DeckMgrUI").GetComponent<DeckManager>();
        DeckMgrUI.gameObject.SetActive(false);
        
        // 강화 매니저
        HeroEnchantMgrUI = uiCamera.transform.FindChild("HeroEnchantMgrUI").GetComponent<HeroEnchantManager>();
        HeroEnchantMgrUI.gameObject.SetActive(false);
        
        // 조합 매니저
        HeroCombineMgrUI = uiCamera.transform.FindChild("HeroCombineMgrUI").GetComponent<HeroCombineManager>();
        HeroCombineMgrUI.gameObject.SetActive(false);
        
        // 부활 매니저
        HeroResurrectionUI = uiCamera.transform.FindChild("DeckResurrectionUI").GetComponent<DeckResurrectionUI>();
        HeroResurrectionUI.gameObject.SetActive(false);
        
		// 경험치 교환 매니저
		heroChangeExpUI = uiCamera.transform.FindChild("HeroChangeExpUI").GetComponent<HeroChangeExpUI>();
        heroChangeExpUI.gameObject.SetActive(false);
		
		// 초월 매니저
		HeroTranscendMgrUI = uiCamera.transform.FindChild("HeroTranscendMgrUI").GetComponent<HeroTranscendManager>();
        HeroTranscendMgrUI.gameObject.SetActive(false);
		
        // 일반 모드 
        normalModeUI = uiCamera.transform.FindChild("NormalModeUI").GetComponent<NormalModeUI>();
        normalModeUI.gameObject.SetActive(false);
        
        // Mode  UI모음 
        modeUI = uiCamera.transform.FindChild("ModeUI").GetComponent<ModeUI>();
        // Closing through SetActiveModeUI also hides BackPanel and calls modeUI.OnCloseUI, unlike
        // the plain SetActive(false) used for the other screens.
        SetActiveModeUI(false);

        modeHeroUI = uiCamera.transform.FindChild("ModeHeroUI").GetComponent<ModeHeroUI>();
        modeHeroUI.gameObject.SetActive(false);
        
        modeWeeklyDungeonUI = uiCamera.transform.FindChild("ModeWeeklyDungeonUI").GetComponent<ModeWeeklyDungeonUI>();
        modeWeeklyDungeonUI.gameObject.SetActive(false);

        modeArenaUI = uiCamera.transform.FindChild("ModeArenaUI").GetComponent<ModeArenaUI>();
        modeArenaUI.gameObject.SetActive(false);

        ModeAntiqueUI = uiCamera.transform.FindChild("AntiqueUI").GetComponent<AntiqueModeUI>();
        ModeAntiqueUI.gameObject.SetActive(false);

		// 무한의 탑
		ModeInfiniteTowerUI = uiCamera.transform.FindChild("ModeInfiniteTower").GetComponent<InfiniteTowerUI>();
        ModeInfiniteTowerUI.gameObject.SetActive(false);

       
        // 영웅 도감.
        herobook = uiCamera.transform.FindChild("HeroBookUI").GetComponent<HeroBookUI>();
        herobook.gameObject.SetActive(false);

        // 상점 매니저
        shop = uiCamera.transform.FindChild("ShopUI").GetComponent<ShopUI>();
        shop.gameObject.SetActive(false);

        gacha = uiCamera.transform.FindChild("GachaUI").GetComponent<GachaUI>();
        gacha.gameObject.SetActive(false);

        guild = uiCamera.transform.FindChild("GuildUI").GetComponent<GuildUI>();
        guild.gameObject.SetActive(false);
        
        // 화면 이동 방식
        // 초기화 함수 한 곳에서 제어 해줘야 할 것들
        // 오픈시 처리할 사항이 있고 오픈 이후 팝업이 겹쳐 계속 이동하는 경우에는 스택을 건드리지 않고 바로 해당 UI func으로 이동됨
        SetActiveLobbyUI(false);
        
        // The lobby was closed just above, so its models stay hidden and the top bar shows; if the
        // top entry is the lobby, this call reopens it. Peek relies on Awake's InitStackUIFunc
        // having already rebuilt the stack or registered the lobby root.
        StartUIFunc = ScreenChanger.StackFunc.Peek().Func;
        StartUIFunc(true);

        Singleton<MusicManager>.instance.PlayMusic("Music_Lobby", 1f, 0.5f);
        
		//. 프레스카 마케팅 모멘트 팝업은 모든 UI 정리 이후에 떠야함
		 // 레벨업 팝업. 
        if (Singleton<AccountInfo>.instance.Account.Level != Singleton<AccountInfo>.instance.Account.PrevLevel)
        {
            Singleton<AdFrescaHandler>.instance.LoadMarketingMoment(16);
            Singleton_PrefabUI<PopupUI_AccountLevelUP>.instance.OpenWindow();
            Singleton<AccountInfo>.instance.Account.PrevLevel = Singleton<AccountInfo>.instance.Account.Level;
            
            ResAccountInfo resInfo = ResouceManager.instance.GetAccountLevelInfo(int.Parse(Singleton<AccountInfo>.instance.Account.Level));
        }
        
        // 전부 해금시 처리
        WebProtocol_StoryMode_End wp = (WebProtocol_StoryMode_End)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StoryMode_End));
        if (wp != null)
        {
            if (wp.MasterHeros.Count > 0)
            {
                ResCreature res = ResouceManager.instance.GetRes(wp.MasterHeros[wp.MasterHeros.Count-1]);
                if (res != null)
                {
                    // 307 모든 캐릭터 해금 축하!
                    Singleton_PrefabUI<PopupUI_MaxLevel>.instance.OpenWindow((string)res.GetHeroName(0));
                }
            }
        }

        // 보상 퀘스트 처리. 2014.06.17.
        if (Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.GetQeustListNum() > 0)
        {
            Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox();
        }

        // 채팅 모델 연결.
        Singleton_PrefabUI<PopupUI_Chat>.instance.Dummy();

        // Started after StartUIFunc(true). So when the start screen is the lobby, iRetryMapIndex
        // has already been cleared before Update can see SuccessGetData.
        GetSequenceServerData();

		Singleton<InputTimeChecker>.instance.UpdateCheckInputTime();
        
        Singleton<AutoStartBattleController>.instance.Init();
    }
    
    /// <summary>
    /// First link of the startup chain. Offline, it marks data as ready at once. If the title
    /// screen already obtained the daily check, it reuses that result once and clears the flag.
    /// Otherwise the locally stored day of year decides: a different day sends a request, and the
    /// same day goes straight to AckDailyCheck with -99, a non-zero code that skips the daily
    /// popups.
    /// </summary>
    void GetSequenceServerData()
    {
        if (Singleton<WebClientController>.instance.IsUsable == false)
        {
            GetDataState = EGetDataState.SuccessGetData;
            return;
        }

        WebProtocol_DailyCheck wp = (WebProtocol_DailyCheck)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DailyCheck));
        if (wp.bTitleReqSuccess == true)
        {
            wp.bTitleReqSuccess = false;
            AckDailyCheck(0);   // 게임 타이틀에서 요청했기 때문에 다시 요청하지 않는다.
        }
        else
        {
            // The stored day is written only when AckDailyCheck gets code 0. A failed request
            // leaves it unchanged, so the next lobby entry asks again.
            int iConnectDayOfYear = PlayerPrefs.HasKey("ConnectDayOfYear") ? PlayerPrefs.GetInt("ConnectDayOfYear") : 0;
            if (iConnectDayOfYear != DateTime.Now.DayOfYear)
            {
                wp.Request(AckDailyCheck, AckDailyCheck);
            }
            else
            {
                AckDailyCheck(-99);
            }
        }
    }
    void ClearNoticePlayerPref()
    {
        // Deletes the keys Notice00 to Notice12, since {0:D2} pads to two digits. Notice10,
        // Notice11 and Notice12 gate OpenPackagePopup, the event window in AckDailyCheck and
        // OpenFirstRecharge. Clearing them on a new day lets the checks for 0 pass again.
        for (int i = 0; i < 13; ++i)
        {
            string strNoticeKey = string.Format("Notice{0:D2}", i);
            PlayerPrefs.DeleteKey(strNoticeKey);
        }
    }

    /// <summary>
    /// Handles the daily-check reply or a code passed in locally, such as 0 or -99. Code 0 records
    /// the day, resets FriendBattleKey, clears the notice keys and may open the attendance popup.
    /// The rest routes by tutorial state to the newbie reward step. During the first tutorial it
    /// instead requests global buffs and marks data ready directly, skipping the newbie and friend
    /// steps.
    /// </summary>
    void AckDailyCheck(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            PlayerPrefs.SetInt("ConnectDayOfYear", DateTime.Now.DayOfYear);
            Singleton<AccountInfo>.instance.Account.FriendBattleKey = 0;
    
            // 새로운 접속 날짜가 갱신 될때 시스템 공지 키 초기화
            ClearNoticePlayerPref();
            
            WebProtocol_DailyCheck wp = (WebProtocol_DailyCheck)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DailyCheck));
            // A DayCount of 0 opens no popup and leaves the mail mark alone. Otherwise the mark is
            // lit, and the monthly card box follows the attendance popup when the account has a
            // card.
            if (wp.DayCount != 0)
            {
                SetActiveMsgNew(true);
                Singleton_PrefabUI<PopupUI_Daily>.instance.OpenWindow(wp.DayCount, true);

                // 월정액
                if (wp.bHasMonthlyCard == true)
                {
                    Singleton_PrefabUI<PopupMessageBox_MonthlyCard>.instance.OpenMessageBox(wp.MonthlyCardDate);
                }
            }
        }

        // 튜토리얼 진행 중에는 팝업 띄우지 말자.
        if (!PopupUI_Tutorial.IsTutorial() && PopupUI_Tutorial2.CheckTutorial() == false)
        {
            // 일일 체크 성공 후 공지 / 채팅 시스템 시작.
            if(ScreenChanger.StackFunc.Count <= 1) 
            {
                WebProtocol_StartLoadInfo startLoadInfo = (WebProtocol_StartLoadInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StartLoadInfo));
                foreach (KeyValuePair<int, string> info in startLoadInfo.Notices)
                {
                    Singleton_PrefabUI<PopupUI_Notice>.instance.AddNotice(info.Key, info.Value);
                }

                if (startLoadInfo.Notices.Count > 0)
                {
                    Singleton_PrefabUI<PopupUI_Notice>.instance.OpenWindow((ResultDelegate)null);
                }
                // Clearing the list after queuing stops a later pass through this method from
                // adding the same notices again.
                startLoadInfo.Notices.Clear();
                
                // 이벤트 공지
                int OldDayNotice = PlayerPrefs.HasKey("Notice11") ? PlayerPrefs.GetInt("Notice11") : 0;
                // The event window opens only while Notice11 is missing or 0.
                if(OldDayNotice == 0)
                {
                    Singleton_PrefabUI<PopupUI_MonthEvent>.instance.OpenEventWindow(Singleton<AccountInfo>.instance.serverTime);        
                }
            
                // 서버에 뉴비 캐릭터 보상 요청 
                RequestNewbieRewardStart(0);
            }
            else
            {
                RequestNewbieRewardStart(1);
            }
        }
        else if (PopupUI_Tutorial2.CheckTutorial())        
        {
            RequestNewbieRewardStart(1);
        }
        else
        {
            Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_GlobalBuffGet), null, null);
            GetDataState = EGetDataState.SuccessGetData;
        }
    }

    /// <summary>
    /// While the static flag is false, NewbieRewardNextTime is first reset to DateTime.MinValue. A
    /// timer request is then sent only for accounts below level 10 whose NewbieRewardIndex is under
    /// 5. Every other path calls AckNewbieRewardTime(1), which leaves the timer alone and continues
    /// the chain.
    /// </summary>
    void RequestNewbieRewardStart(int iErrorCode)
    {
        if(AccountInfo.bRequestNewbieReward == false)
        {
            Singleton<AccountInfo>.instance.NewbieRewardNextTime = DateTime.MinValue;
            if (int.Parse(Singleton<AccountInfo>.instance.Account.Level) < 10)
            {
                if(Singleton<AccountInfo>.instance.Account.NewbieRewardIndex < 5)
                {
                    WebProtocol_NewbieRewardTake wp = (WebProtocol_NewbieRewardTake)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_NewbieRewardTake));
                    wp.StartTimeCount = 1;
                    wp.Request(AckNewbieRewardTime, AckNewbieRewardTime);
                    return;
                }
            }
        }
        
        AckNewbieRewardTime(1);
    }
    
    /// <summary>
    /// On success it sets the static flag so the timer is requested only once, and sets the next
    /// reward time from the current index's Value in minutes. Example: server time 12:00:00 with
    /// Value 30 gives 12:30:02. Global buffs are then requested, and both success and failure
    /// continue to RefreshGameFriends.
    /// </summary>
    void AckNewbieRewardTime(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            AccountInfo.bRequestNewbieReward = true;
            ResNewbieReward resInfo = ResouceManager.instance.ListNewbieReward[Singleton<AccountInfo>.instance.Account.NewbieRewardIndex];
            DateTime nextTime = Singleton<AccountInfo>.instance.serverTime.AddMinutes(resInfo.Value).AddSeconds(2);        // 도달시간 += 2초 서버와 미세한 오차가 있어서 2초 더해줌.
            Singleton<AccountInfo>.instance.NewbieRewardNextTime = nextTime;
        }
        
        // 보상 팝업 체크
        if (ScreenChanger.StackFunc.Count <= 1 && !PopupUI_Tutorial.IsTutorial() && PopupUI_Tutorial2.CheckTutorial() == false)
        {
            OpenPackagePopup();
        }
        
        // 글로벌 버프 정보 리퀘스트
        Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_GlobalBuffGet), RefreshGameFriends, RefreshGameFriends);
    }

    // 첫 결제 팝업 관련
    bool OpenFirstRecharge()
    {
        // True only when the account's bFristRecharge is false and Notice12 is missing or 0. It
        // reads state and opens nothing.
        int OldDayNotice = PlayerPrefs.HasKey("Notice12") ? PlayerPrefs.GetInt("Notice12") : 0;
        if (Singleton<AccountInfo>.instance.Account.bFristRecharge == false && OldDayNotice == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true when Notice10 is missing or 0 and the cached shop list reports a package. It
    /// only reads state and opens nothing itself.
    /// </summary>
    bool OpenPackagePopup()
    {

        WebProtocol_ShopListGet wp = (WebProtocol_ShopListGet)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ShopListGet));
        int  OldDayNotice = PlayerPrefs.HasKey("Notice10")?PlayerPrefs.GetInt("Notice10"):0;
        if(OldDayNotice == 0 && wp.bHasPackage == true)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Asks the server for friend info only when AccountInfo reports the refresh interval has
    /// passed; otherwise it continues at once with code 0. Either branch reaches AckCheckVersion.
    /// </summary>
    void RefreshGameFriends(int iErrorCode)
    {
        if (Singleton<AccountInfo>.instance.IsRefreshTimeGameFriends() == true)
        {
            Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_FriendGetInfo), AckEndRefreshFriend, AckEndRefreshFriend);
        }
        else
        {
            AckEndRefreshFriend(0);
        }
    }

    void AckEndRefreshFriend(int iErrorCode)
    {
        AckCheckVersion(0);
    }
    
    /// <summary>
    /// Last link of the chain. It hands this controller to the deep-link check, then sets
    /// SuccessGetData so the next Update finishes setup.
    /// </summary>
    void AckCheckVersion(int iErrorCode)
    {
        Singleton<AdFrescaHandler>.instance.CheckPushEnterDeepLink(this);
		
		GetDataState = EGetDataState.SuccessGetData;
    }
    
    /// <summary>
    /// Called each time the lobby opens. It polls the lobby call again for the mail mark when the
    /// message-box refresh interval has passed; otherwise it updates straight from the cached
    /// reply.
    /// </summary>
    public void RefreshMsgInfo()
    {
        if (Singleton<AccountInfo>.instance.IsRefreshTimeMessageBox() == true)
        {
            WebProtocol_MainLobbyCall wp = (WebProtocol_MainLobbyCall)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_MainLobbyCall));
            if (wp != null)
            {
                wp.Request(AckCallMainLobby, AckCallMainLobby);
            }
        }
        else
        {
             AckCallMainLobby(0);
        }


        float f;
        // Parsed with the invariant culture so a decimal point reads the same under any device
        // locale. A non-numeric string throws FormatException here. If this value or any of the
        // five Unit check values is below 0.1, a ValueState request is sent with no callbacks.
        f = float.Parse(HackChecker.strExtraMulti, System.Globalization.CultureInfo.InvariantCulture);


        if(Unit.checkMinMulti.value < 0.1 ||
           Unit.checkMaxLevel10.value < 0.1 ||
           Unit.checkMaxLevel20.value < 0.1 ||
           Unit.checkMaxLevel33.value < 0.1 ||
           Unit.checkCriticalMulti.value < 0.1 ||
           f < 0.1)
        {
            Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_ValueState), null, null);
        }
    }

    void AckCallMainLobby(int iErrorCode)
    {
        // Does nothing unless scene index 1 is loaded, since the reply can arrive after the scene
        // has changed. The cookie refresh is sent for any error code; the mail mark changes only
        // on code 0 and while MsgBoxNewMark still exists.
        if (Application.loadedLevel != 1)
            return;

        // 쿠키를 갱신하자.
        Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_RefreshCookie), null, null);
        if (iErrorCode == 0)
        {
            if (MsgBoxNewMark == null)
                return;

            WebProtocol_MainLobbyCall wp = (WebProtocol_MainLobbyCall)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_MainLobbyCall));
            if (wp.MsgNewValue > 0)
            {
                MsgBoxNewMark.SetActive(true);
            }
            else
            {
                MsgBoxNewMark.SetActive(false);
            }
        }
    }
    
    public void SetActiveMsgNew(bool bActive)
    {
        // Compares with activeSelf so SetActive is called only on an actual change. Relies on
        // Start having found MsgBoxNewMark.
        if (MsgBoxNewMark.activeSelf != bActive)
            MsgBoxNewMark.SetActive(bActive);
    }
    
    /// <summary>
    /// Root screen registered in Awake for blocked accounts. It opens or closes the prison popup
    /// rather than a screen object.
    /// </summary>
    private void SetActivePrison(bool b)
    {
        if (b == true)
        {
            Singleton_PrefabUI<PopupUI_Prison>.instance.OpenWindow(null);
        }
        else
        {
            Singleton_PrefabUI<PopupUI_Prison>.instance.CloseWindow(true);
        }
    }
    
    public void OnClick_HeroTranscend(HeroInfo hInfo)
    {
    	// Each hero OnClick sets the target hero on its manager before pushing, so the hero is set
    	// before the SetActive callback opens that manager. Every PushUItack call in this class
    	// passes the same 0.2 and 0.05.
    	HeroTranscendMgrUI.SetTargetHeroInfo(hInfo);
        screenChanger.PushUItack(SetActiveHeroTranscendMgr, ScreenChanger.ECurrentUIState.HeroTranscendMgr, 0.2f, 0.05f);
    }
    
    public void OnClick_HeroCombine(HeroInfo hInfo)
    {
        HeroCombineMgrUI.SetTargetHeroInfo(hInfo);
        screenChanger.PushUItack(SetActiveHeroCombineMgr, ScreenChanger.ECurrentUIState.HeroCombineMgr, 0.2f, 0.05f);
    }

    public void OnClick_HeroEnchant(HeroInfo hInfo)
    {
        HeroEnchantMgrUI.SetTargetHeroInfo(hInfo);
        screenChanger.PushUItack(SetActiveHeroEnchantMgr, ScreenChanger.ECurrentUIState.HeroEnchantMgr, 0.2f, 0.05f);

        // 튜토리얼 중
        if (PopupUI_Tutorial.IsTutorial())
        {
            Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
        }
    }

    public void OnClick_HeroResurrect(HeroInfo hInfo)
    {
        HeroResurrectionUI.SetTargetHeroInfo(hInfo);
        screenChanger.PushUItack(SetActiveHeroResurrect, ScreenChanger.ECurrentUIState.HeroResurrect, 0.2f, 0.05f);
    }

    public void OnClick_HeroChangeExp(HeroInfo hInfo)
    {
        heroChangeExpUI.SetTargetHeroInfo(hInfo);
        screenChanger.PushUItack(SetActiveHeroChangeExp, ScreenChanger.ECurrentUIState.HeroChangeExp, 0.2f, 0.05f);
    }

    public void ButtonClick_Hero()
    {
        // The first tutorial is advanced only after the deck screen has been pushed.
        screenChanger.PushUItack(SetActiveDeckMgr, ScreenChanger.ECurrentUIState.DeckMgr, 0.2f, 0.05f);

        if (PopupUI_Tutorial.IsTutorial())
        {
            Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
        }
    }

    /// <summary>
    /// Syncs the four lobby display slots with the current deck. If the current deck is invalid,
    /// the first valid deck among indexes 0 to 2 becomes current; if none is valid, the invalid
    /// deck is used as it is. Each slot is then emptied, reused when its hero UID still matches a
    /// live model, or rebuilt.
    /// </summary>
    public void UpdateCurrentDeck()
    {
        DeckInfo deckInfo = Singleton<AccountInfo>.instance.GetCurrentDeckInfo();
        if(deckInfo.IsValid() == false)
        {
            for (int i =0 ; i<3 ; ++i)
            {
                if(Singleton<AccountInfo>.instance.GetDeckInfo(i).IsValid())
                {
                    Singleton<AccountInfo>.instance.currentDeckIndex = i;
                    deckInfo = Singleton<AccountInfo>.instance.GetCurrentDeckInfo();
                    break;
                }
            }
        }
        
        for (int i = 0; i < 4; ++i)
        {
            HeroInfo hInfo = Singleton<AccountInfo>.instance.GetHeroInfoFromCurrentDeckSlot(i);
          
			// A null hero, or a ResID of 0 or less, clears the slot. The model is destroyed, the
			// info panel hidden, and both effects detached and dropped.
			if (hInfo == null || hInfo.ResID <= 0)	// 무조건 비움.
            {
                DestroyImmediate(Models[i]);
                if (UnitInfos[i].gameObject.activeSelf)
                    UnitInfos[i].gameObject.SetActive(false);

				// 초월에 따른 이펙트 관련.
				if(TranscendEffect[i] != null)
				{
					TranscendEffect[i].transform.parent = null;
					TranscendEffect[i].SetActive(false);
					TranscendEffect[i] = null;
				}
				if(Transcend2ndEffect[i] != null)
				{
					Transcend2ndEffect[i].transform.parent = null;
					Transcend2ndEffect[i].SetActive(false);
					Transcend2ndEffect[i] = null;
				}
            }
            else
            {
                ResCreature resCreature = ResouceManager.instance.GetRes(hInfo.ResID);

                // Reuse path: the same hero is still in this slot and its model survived, for
                // example after SetActiveLobbyUI(false) only hid it. The model is shown again with
                // its default clip restarted. Its effects are fetched again because closing the
                // lobby dropped the active ones.
                if (DisplayHeroUIDs[i] != string.Empty && hInfo.UID == DisplayHeroUIDs[i] && Models[i] != null)
                {
                    if (Models[i].activeSelf == false)
                    {
                        Models[i].SetActive(true);
                        Models[i].animation.Play(Models[i].animation.clip.name);
                    }

                    if (!UnitInfos[i].gameObject.activeSelf)
                        UnitInfos[i].gameObject.SetActive(true);
                    UnitInfos[i].SetUnitInfo((int)hInfo.Level, (int)hInfo.Enchant, resCreature.GetHeroName(hInfo.Transcend), (int)hInfo.Grade,hInfo.ResID,hInfo.Is2ndTranscend);

					// Transcend 1 adds the ground effect at the slot anchor, scaled like the
					// model. Transcend 2 also adds the star effect on the model's spine bone, but
					// only when that bone path exists.
					if(hInfo.Transcend >= 1)
					{
						GameObject EffectObj = Singleton<UIEffectManager>.instance.GetEffect(UIEffectManager.EUIEffect.HeroTenthTranscend, false, true);
						if(EffectObj != null)
						{
							EffectObj.transform.localPosition = DisplayPoint[i].transform.position;
							
							EffectObj.transform.localScale *= resCreature.Scale;
							EffectObj.SetActive(true);
							TranscendEffect[i] = EffectObj;
						}
						if(hInfo.Transcend >= 2)
						{
							EffectObj = Singleton<UIEffectManager>.instance.GetEffect(UIEffectManager.EUIEffect.Equip_Star, false, true);
							if(EffectObj != null)
							{
								Transform ParentTransform = Models[i].transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine");
								if(ParentTransform != null)
								{
									EffectObj.transform.parent = ParentTransform;									
									
									EffectObj.transform.localPosition = ParentTransform.transform.localPosition;
									EffectObj.transform.localRotation = ParentTransform.transform.localRotation;
									
									EffectObj.SetActive(true);
									Transcend2ndEffect[i] = EffectObj;
								}
							}
						}	
					}
                }
                else
                {
                    // Rebuild path: a different hero, or no live model. The old effects are
                    // detached before the old model is destroyed, because the second effect is
                    // parented to that model and would otherwise be destroyed with it.
                    if (Models[i] != null)
					{
						// 초월에 따른 이펙트 관련.
						if(TranscendEffect[i] != null)
						{
							TranscendEffect[i].transform.parent = null;
							TranscendEffect[i].SetActive(false);
							TranscendEffect[i] = null;
						}
						if(Transcend2ndEffect[i] != null)
						{
							Transcend2ndEffect[i].transform.parent = null;
							Transcend2ndEffect[i].SetActive(false);
							Transcend2ndEffect[i] = null;
						}
						
                        DestroyImmediate(Models[i]);
					}
                    
                    // Variant 1 of the model is requested for Transcend of 2 or more, and variant
                    // 0 otherwise. The model is then rotated and placed from the slot anchor and
                    // scaled by the resource's Scale factor.
                    Models[i] = ResouceManager.instance.Create3DModel(hInfo.ResID, hInfo.Transcend >= 2 ? 1 : 0);  //2차 초월 이면.
                    Models[i].transform.rotation = DisplayPoint[i].transform.localRotation;
                    Models[i].transform.localPosition = DisplayPoint[i].transform.position;
                    Models[i].transform.localScale *= resCreature.Scale; 

                    if(hInfo.Transcend >= 1)
					{
						GameObject EffectObj = Singleton<UIEffectManager>.instance.GetEffect(UIEffectManager.EUIEffect.HeroTenthTranscend, false, true);
						if(EffectObj != null)
						{
							EffectObj.transform.localPosition = DisplayPoint[i].transform.position;
							EffectObj.transform.localScale *= resCreature.Scale;
							
							EffectObj.SetActive(true);
							TranscendEffect[i] = EffectObj;
						}
						if(hInfo.Transcend >= 2)
						{
							EffectObj = Singleton<UIEffectManager>.instance.GetEffect(UIEffectManager.EUIEffect.Equip_Star, false, true);
							if(EffectObj != null)
							{
								Transform ParentTransform = Models[i].transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine");
								if(ParentTransform != null)
								{
									EffectObj.transform.parent = ParentTransform;
									EffectObj.transform.localPosition = ParentTransform.transform.localPosition;									
									EffectObj.transform.localRotation = ParentTransform.transform.localRotation;
									EffectObj.SetActive(true);
									Transcend2ndEffect[i] = EffectObj;
								}						 			
							}
						}	
					}
                    
                    // Spawns effect resource 5 as a child of the new model, half a unit below its
                    // origin. As a child, it is destroyed along with the model.
                    UnityEngine.GameObject objHitFx = (GameObject)GameObject.Instantiate(Resources.Load(ResouceManager.instance.GetResEffect(5).ResEffectPath),
                        Vector3.zero, Quaternion.identity) as UnityEngine.GameObject;
                    objHitFx.transform.parent = Models[i].transform;

                    Vector3 tempPos = Vector3.zero;
                    tempPos.y = -0.5f;
                    objHitFx.transform.localPosition = tempPos;
                    objHitFx.transform.localScale = Vector3.one;
                    objHitFx.SetActive(true);

                    if (!UnitInfos[i].gameObject.activeSelf)
                        UnitInfos[i].gameObject.SetActive(true);
                    UnitInfos[i].SetUnitInfo((int)hInfo.Level, (int)hInfo.Enchant, resCreature.GetHeroName(hInfo.Transcend), (int)hInfo.Grade, hInfo.ResID,hInfo.Is2ndTranscend);
                    // Recorded only on the rebuild path. The next call reuses this model for as
                    // long as the UID stays the same.
                    DisplayHeroUIDs[i] = hInfo.UID;
                }
            }
        }
    }
    
    private void MessageBoxCallback_ExitGame(bool bResult)
    {
        // Only a true answer from the exit confirmation quits.
        if (bResult == true)
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// The first frame only starts the fade-in. Later frames handle Escape, finish setup once the
    /// data chain reports SuccessGetData, and run lobby touch input.
    /// </summary>
    void Update()
    {
        if (!bIsFadeInStarted)
        {
            screenChanger.FadeIn(1.0f);
            bIsFadeInStarted = true;
            return;
        }

        // Escape is ignored during either tutorial and while UIButton.DisableAll is set. An open
        // popup takes the back key first. Otherwise, a screen above the root either forwards it to
        // that screen's own handler (item list, item enchant or evolution, arena) or pops back. At
        // the root, it asks whether to quit.
        if (Input.GetKeyDown(KeyCode.Escape) && !PopupUI_Tutorial2.bStartingNow && !PopupUI_Tutorial.IsTutorial())
        {
            if (UIButton.DisableAll == true)
                return;
            if (Singleton_PrefabUI_Count.IsExistPopupObject == false)
            {
                if (ScreenChanger.StackFunc.Count > 1)
                {
                    if (ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.ItemMng)
                    {
                        ItemMngUI.PressBackKey();
                    }
                    else if (ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.ItemEnchantMng || ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.ItemEvolutionMng)
                    {
                        ItemEnchantUI.PressBackKey();
                    }
                    else if (ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.Arena)
                    {
                        modeArenaUI.PressBackKey();
                    }
                    else
                    {
                        ReturnLobby();
                    }
                }
                else
                {
                    // 어플리케이션 종료.
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("NoticeWantExitGame"), MessageBoxCallback_ExitGame, null, null, null, TextAlignment.Center,"Sound_Ui_lobby_button_click");
                }
            }
            else
            {
                Singleton_PrefabUI_Count.PressBackKeyLastPrefabUI();
            }
        }
        
        // Runs once per data chain, because switching to Complete stops repeats. After a retried
        // battle whose start screen was not the lobby, the party popup reopens for that map.
        // Global buffs are refreshed here since SetActiveLobbyUI only refreshes them once the
        // state is Complete.
        if (GetDataState == EGetDataState.SuccessGetData)
        {
            
            GetDataState = EGetDataState.Complete;
            if (iRetryMapIndex > 0)
            {
                Singleton_PrefabUI<PopupUI_SelectPartyAndFriend>.instance.OpenPopupWindow(iRetryMapIndex, MessageBoxCallBack_EnterBattleState);
            }
			
			GlobalBuffCont.UpdateGlobalBuff();

            if (lobbyIndicator != null)
            {
                if (lobbyIndicator.activeSelf == true)
                {
                    lobbyIndicator.SetActive(false);
                }
            }
            // 배틀모드 진입 중 공지를 맨 처음에 받았을 경우 완료된 후에 공지 표시.
            if (PopupUI_Tutorial2.bWaitOpenMessageBox)
            {
                PopupUI_Tutorial2.bWaitOpenMessageBox = false;
                OnClickMessageBox();
            }
        }
		
		UpdateInput();
    }

    /// <summary>
    /// Each SetActive method is a stack callback: true opens its screen and sets the top-bar title,
    /// and false closes it. This one leaves BackPanel alone and advances the first tutorial on both
    /// open and close.
    /// </summary>
    void SetActiveNormalModeUI(bool bActive)
    {
        if ( bActive == true )
        {
            LbTopInfoTitle.text = Localization.Get("UITopInfoStoryTitle");
            normalModeUI.gameObject.SetActive(true);
            normalModeUI.OpenUI();
        }else
        {
            normalModeUI.OnCloseUI();
        }

        if (PopupUI_Tutorial.IsTutorial())
        {
            Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
        }
    }

    /// <summary>
    /// Start also calls this with false to hide the mode screen, which hides BackPanel too.
    /// </summary>
    void SetActiveModeUI(bool bActive)
    {
        BackPanel.SetActive(bActive);

        if (bActive == true)
        {
            modeUI.gameObject.SetActive(bActive);
            LbTopInfoTitle.text = Localization.Get("UITopInfoVSTitle");
			modeUI.OpenUI();
        }
        else
        {
			modeUI.OnCloseUI();
        }
    }

    /// <summary>
    /// The hero battle, guild tower and tower screens all reuse modeHeroUI, switched with
    /// SetModeUI. Only the mode type and the title differ.
    /// </summary>
    void SetActiveModeHeroUI( bool bActive ) {
        BackPanel.SetActive(bActive);
        
        if ( bActive == true ) {
            modeHeroUI.gameObject.SetActive(true);
            modeHeroUI.SetModeUI(ModeHeroUI.EModeUIType.HeroBattle);
            LbTopInfoTitle.text = Localization.Get("UITopInfoHeroBattle");
        }else
        {
            modeHeroUI.OnCloseUI();
        }
    }
    void SetActiveModeWeeklyDungeonUI( bool bActive )
    {
        BackPanel.SetActive(bActive);

        if (bActive == true)
        {
            modeWeeklyDungeonUI.gameObject.SetActive(true);
            modeWeeklyDungeonUI.OpenUI();
            LbTopInfoTitle.text = Localization.Get("UITopInfoWeeklyDungeon_MenuTitle");
        }else
        {
            modeWeeklyDungeonUI.OnCloseUI();
        }
    }
    void SetActiveArenaUI( bool bActive ) 
    {
        BackPanel.SetActive(bActive);
        
        if ( bActive == true ) {
            modeArenaUI.gameObject.SetActive(true);
			modeArenaUI.OpenUI();
            LbTopInfoTitle.text = Localization.Get("UITopInfoHeroArena");
        }
        else
		{
            modeArenaUI.OnCloseUI();
		}
    }
    void SetActiveModeGuildTowerUI( bool bActive )
    {
        BackPanel.SetActive(bActive);
        
        if ( bActive == true )
        {
            modeHeroUI.gameObject.SetActive(true);
            modeHeroUI.SetModeUI(ModeHeroUI.EModeUIType.GuildTowerDefence);
            LbTopInfoTitle.text = Localization.Get("UITopInfoGuildTowerDefence");
        }else
        {
            modeHeroUI.OnCloseUI();
        }
    }
    void SetActiveModeTowerUI( bool bActive )
    {
        BackPanel.SetActive(bActive);
        
        if ( bActive == true )
        {
            modeHeroUI.gameObject.SetActive(bActive);
            modeHeroUI.SetModeUI(ModeHeroUI.EModeUIType.TowerDefence);
            LbTopInfoTitle.text = Localization.Get("UITopInfoTowerDefence");
        }else
        {
            modeHeroUI.OnCloseUI();
        }
    }

    void SetActiveAntiqueUI( bool bActive )
    {
		// Does nothing at all while the antique screen's hero view is open. Closing deactivates
		// the object directly instead of calling OnCloseUI, and BackPanel is never touched.
		if(ModeAntiqueUI.bOpenHeroView == false)
		{
        	if ( bActive == true )
        	{
				LbTopInfoTitle.text = Localization.Get("UIAntiqueTitle");
				ModeAntiqueUI.OpenUI();
        	}else
        	{
            	ModeAntiqueUI.gameObject.SetActive(false);
        	}
		}
    }

    /// <summary>
    /// Opening only activates the object and sets the title. BackPanel is not touched on open or
    /// close.
    /// </summary>
    void SetActiveInfiniteTowerUI(bool bActive)
    {
        if (bActive == true)
        {
            ModeInfiniteTowerUI.gameObject.SetActive(bActive);
            LbTopInfoTitle.text = Localization.Get("UIInfiniteTower");
        }
        else
        {
            ModeInfiniteTowerUI.OnCloseUI();
        }
    }

    /// <summary>
    /// Opening rebuilds or reuses the deck models, clears iRetryMapIndex, advances tutorials,
    /// refreshes mail and stickers, and resumes global buffs if data is Complete. Closing drops the
    /// active transcend effects and stops buffs. Models are only hidden, not destroyed, so
    /// UpdateCurrentDeck can reuse them later.
    /// </summary>
    void SetActiveLobbyUI(bool bActive)
    {
        if (bActive == true)
        {
            lobby.OpenUI();

            UpdateCurrentDeck();
            iRetryMapIndex = 0;
        }else
        {
            lobby.OnCloseUI();

			// Only active effects are detached and dropped. An inactive one stays referenced in
			// its slot.
			for(int i=0 ; i<TranscendEffect.Length ; ++i)
			{
				if(TranscendEffect[i] != null && TranscendEffect[i].gameObject.activeSelf == true)
				{
					TranscendEffect[i].transform.parent = null;
					TranscendEffect[i].gameObject.SetActive(false);
					TranscendEffect[i] = null;
				}
				if(Transcend2ndEffect[i] != null && Transcend2ndEffect[i].gameObject.activeSelf == true)
				{
					Transcend2ndEffect[i].transform.parent = null;
					Transcend2ndEffect[i].gameObject.SetActive(false);
					Transcend2ndEffect[i] = null;
				}
			}
        }
    
        for (int i = 0; i < 4; ++i)
        {
            if (Models[i] != null)
            {
                Models[i].SetActive(bActive);
            }
        }

        // The top user bar shows on every screen except the lobby.
        TopUserInfoUI.SetActive(!bActive);

        if (bActive == true)
        {
            // 튜토리얼 중
            if (PopupUI_Tutorial.IsTutorial())
            {
                Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
            }
            if (PopupUI_Tutorial2.CheckTutorial() == true)
            {
                Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
            }

           RefreshMsgInfo();
           StickerMng.UpdateNewItemHero();			

            if (GetDataState == EGetDataState.Complete)
            { 
                GlobalBuffCont.UpdateGlobalBuff();
            }
        }
        else
        {
            GlobalBuffCont.StopGlobalBuff();
        }
    }

    /// <summary>
    /// During the guide tutorial, a DeckManager_Tut component is added and the regular DeckManager
    /// is disabled. Closing while bStartingNow is set goes through that component, so it assumes
    /// the open happened under the same flag.
    /// </summary>
    void SetActiveDeckMgr(bool bActive)
    {
        BackPanel.SetActive(bActive);

        if (bActive == true)
        {
            DeckMgrUI.gameObject.SetActive(bActive);
            LbTopInfoTitle.text = Localization.Get("UITopInfoDeckTitle");
            
            // 튜토리얼 중
            if (PopupUI_Tutorial.IsTutorial())
            {
                Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
            }
            
            // 가이드 튜토리얼 중
            if(PopupUI_Tutorial2.bStartingNow == true)
            {
                DeckManager_Tut deckTutorial = DeckMgrUI.gameObject.AddComponent<DeckManager_Tut>();
                DeckMgrUI.enabled = false;
                deckTutorial.OpenUI();
            }
            else
            {
                DeckMgrUI.OpenUI();
            }
        }else if (PopupUI_Tutorial2.bStartingNow == true)       // 가이드 튜토리얼 중
        {
            DeckManager_Tut deckTutorial = DeckMgrUI.gameObject.GetComponent<DeckManager_Tut>() ;
            deckTutorial.OnCloseUI();
        }else
        {
            DeckMgrUI.OnCloseUI();
        }
    }

    void SetActiveHeroEnchantMgr(bool bActive)
    {
        BackPanel.SetActive(bActive);

        if (bActive == true)
        {
            HeroEnchantMgrUI.gameObject.SetActive(bActive);
            LbTopInfoTitle.text = Localization.Get("UITopInfoHeroEnchant");

            // 튜토리얼 중
            if (PopupUI_Tutorial.IsTutorial())
            {
                Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
            }
        }else
        {
            HeroEnchantMgrUI.OnCloseUI();
        }
    }

    void SetActiveHeroResurrect(bool bActive)
    {
        BackPanel.SetActive(bActive);

        if (bActive == true)
        {
            HeroResurrectionUI.gameObject.SetActive(bActive);
            LbTopInfoTitle.text = Localization.Get("UIDeckResurect");
        }else
        {
            HeroResurrectionUI.OnCloseUI();
        }
    }

	void SetActiveHeroChangeExp(bool bActive)
    {
        BackPanel.SetActive(bActive);

        if (bActive == true)
        {
            heroChangeExpUI.gameObject.SetActive(true);

            // 튜토리얼 중
            if(PopupUI_Tutorial2.bStartingNow == true)
            {
                // Same tutorial swap as the deck screen. The tutorial component replaces the
                // regular one for this open, and the close below expects to find it.
                HeroChangeExpUI_Tut expTutorial = heroChangeExpUI.gameObject.AddComponent<HeroChangeExpUI_Tut>();
                heroChangeExpUI.enabled = false;
                expTutorial.OpenUI();
            }
            else
            {
                heroChangeExpUI.OpenUI();    
            }
            LbTopInfoTitle.text = Localization.Get("UIHeroChangeExp");
        }else if(PopupUI_Tutorial2.bStartingNow == true)       // 튜토리얼 중
        {
            HeroChangeExpUI_Tut expTutorial = heroChangeExpUI.gameObject.GetComponent<HeroChangeExpUI_Tut>();
            expTutorial.OnCloseUI();
        }else
        {
            heroChangeExpUI.OnCloseUI();       
        }
    }

    void SetActiveHeroTranscendMgr(bool bActive)
    {
        BackPanel.SetActive(bActive);

        if (bActive == true)
        {
            HeroTranscendMgrUI.gameObject.SetActive(true);

            // 튜토리얼 중
            if(PopupUI_Tutorial2.bStartingNow == true)
            {
                HeroTranscendManager_Tut temp = HeroTranscendMgrUI.gameObject.AddComponent<HeroTranscendManager_Tut>();
                HeroTranscendMgrUI.enabled = false;
                temp.OpenUI();    
            }
            else
            {
                HeroTranscendMgrUI.OpenUI();    
            }
            
            // The title is chosen after the screen opens. It uses the second-stage title when
            // IsTranscend2ndState reports true.
            if (HeroTranscendMgrUI.IsTranscend2ndState())
                LbTopInfoTitle.text = Localization.Get("UITopInfoHeroTranscend2nd");
            else
                LbTopInfoTitle.text = Localization.Get("UITopInfoHeroTranscend");
        }else if(PopupUI_Tutorial2.bStartingNow == true)       // 튜토리얼 중
        {
            HeroTranscendManager_Tut temp = HeroTranscendMgrUI.gameObject.GetComponent<HeroTranscendManager_Tut>();
            temp.OnCloseUI();
        }else
        {
            HeroTranscendMgrUI.OnCloseUI();       
        }
    }
    
    void SetActiveHeroCombineMgr(bool bActive)
    {
        BackPanel.SetActive(bActive);

        if (bActive == true)
        {
            HeroCombineMgrUI.gameObject.SetActive(true);
            
            // 튜토리얼 중
            if(PopupUI_Tutorial2.bStartingNow == true)
            {
                HeroCombineManager_Tut combineTutorial = HeroCombineMgrUI.gameObject.AddComponent<HeroCombineManager_Tut>();
                HeroCombineMgrUI.enabled = false;
                combineTutorial.OpenUI();
            }
            else
            {
                HeroCombineMgrUI.OpenUI();    
            }
            LbTopInfoTitle.text = Localization.Get("UITopInfoHeroCombine");
        }else if(PopupUI_Tutorial2.bStartingNow == true)       // 튜토리얼 중
        {
            HeroCombineManager_Tut combineTutorial = HeroCombineMgrUI.gameObject.GetComponent<HeroCombineManager_Tut>();
            combineTutorial.OnCloseUI();
        }else
        {
            HeroCombineMgrUI.OnCloseUI();       
        }
    }

    void SetActiveHeroBook(bool bActive)
    {
        BackPanel.SetActive(bActive);

        if (bActive == true)
        {
            herobook.gameObject.SetActive(true);
            LbTopInfoTitle.text = Localization.Get("UITopInfoHeroBook");
        }else
        {
            herobook.OnCloseUI();
        }
    }

    void SetActiveShop(bool bActive)
    {
		BackPanel.SetActive(bActive);

        if (bActive == true)
        {
            shop.gameObject.SetActive(true);
            LbTopInfoTitle.text = Localization.Get("UITopInfoShop");
			
        }else
        {
            shop.OnCloseUI();
			
        }
    }

    void SetActiveGuild(bool bActive)
    {
        BackPanel.SetActive(bActive);

        if (bActive == true)
        {
            guild.gameObject.SetActive(bActive);
            LbTopInfoTitle.text = Localization.Get("UITopInfoGuild");

        }else
        {
            guild.OnCloseUI();        
        }
    }

    void SetActiveFriendMng(bool bActive)
    {
        BackPanel.SetActive(bActive);

        if (bActive == true)
        {
            friend.gameObject.SetActive(true);
            LbTopInfoTitle.text = Localization.Get("UITopInfoFriendTitle");
        }else
        {
            friend.OnCloseUI();
        }
    }

    void SetActiveItemMngUI(bool bActive)
    {
        BackPanel.SetActive(bActive);

        if (bActive == true)
        {
            ItemMngUI.gameObject.SetActive(true);

            // If the hero window holds a hero, that hero becomes the item screen's selected hero
            // before OpenUI.
            if (Singleton_PrefabUI<HeroWindow>.instance.HeroInfo != null)
            {
                ItemMngUI.SetSelectedHeroInfo(Singleton_PrefabUI<HeroWindow>.instance.HeroInfo);
            }
            LbTopInfoTitle.text = Localization.Get("UITopInfoItemTitle");
            
            // 튜토리얼2 중
            if(PopupUI_Tutorial2.bStartingNow == true)
            {
                ItemMngUI_Tut itemTutorial = ItemMngUI.gameObject.AddComponent<ItemMngUI_Tut>();
                ItemMngUI.enabled = false;
                itemTutorial.OpenUI();
            }
            else
            {
                ItemMngUI.OpenUI();         
            }

            // 일반 튜토리얼 중
            if(PopupUI_Tutorial.IsTutorial())
            {
                Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
            }
        }else if(PopupUI_Tutorial2.bStartingNow == true)       // 튜토리얼 중
        {
            ItemMngUI_Tut itemTutorial = ItemMngUI.gameObject.GetComponent<ItemMngUI_Tut>();
            itemTutorial.OnCloseUI();
        }else
        {
            ItemMngUI.OnCloseUI();
        }
    }

    void SetActiveItemEnchantUI(bool bActive)
    {
        BackPanel.SetActive(bActive);

        if (bActive == true)
        {
            ItemEnchantUI.gameObject.SetActive(true);
            LbTopInfoTitle.text = Localization.Get("UITopInfoEnchantTitle");

            // Enchant, divide and evolution all open the same ItemMngUI_Enchant and are told apart
            // by eMngUIState. Each copies the item list's selected item in when there is one.
            ItemEnchantUI.eMngUIState = ItemMngUI_Enchant.EMngUIState.Enchant;
            if (ItemMngUI.SelectedItem != null)
            {
                ItemEnchantUI.SetSelectedItem(ItemMngUI.SelectedItem);
            }
            ItemEnchantUI.OpenUI();

            // 튜토리얼 중
            if (PopupUI_Tutorial.IsTutorial())
            {
                Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
            }

        }else
        {
            ItemEnchantUI.OnCloseUI();
        }
    }

    void SetActiveItemSmeltUI(bool bActive)
    {
        BackPanel.SetActive(bActive);

        if (bActive == true)
        {
            LbTopInfoTitle.text = Localization.Get("UITopInfoSmeltTitle");
            ItemSmeltUI.gameObject.SetActive(true);
            
            // 튜토리얼 중
            if(PopupUI_Tutorial2.bStartingNow == true)
            {
                ItemMngUI_Smelt_Tut temp = ItemSmeltUI.gameObject.AddComponent<ItemMngUI_Smelt_Tut>();
                ItemSmeltUI.enabled = false;
                temp.OpenUI();
            }
            else
            {
                if (ItemMngUI.SelectedItem != null)
                {
                    ItemSmeltUI.SetSelectedItem(ItemMngUI.SelectedItem);
                }
                ItemSmeltUI.OpenUI();   
            }
        }else if(PopupUI_Tutorial2.bStartingNow == true)       // 튜토리얼 중
        {
            ItemMngUI_Smelt_Tut temp = ItemSmeltUI.gameObject.GetComponent<ItemMngUI_Smelt_Tut>();
            temp.OnCloseUI();
        }else
        {
            ItemSmeltUI.OnCloseUI();
        }
    }

    void SetActiveItemDivideUI(bool bActive)
    {
        BackPanel.SetActive(bActive);

        if (bActive == true)
        {
            LbTopInfoTitle.text = Localization.Get("UITopInfoDivideTitle");
            ItemEnchantUI.gameObject.SetActive(true);
            
            // 튜토리얼 중
            if(PopupUI_Tutorial2.bStartingNow == true)
            {
                // In the guide tutorial, neither the state nor the selected item is set; the
                // tutorial component opens instead.
                ItemMngUI_Enchant_Tut temp = ItemEnchantUI.gameObject.AddComponent<ItemMngUI_Enchant_Tut>();
                ItemEnchantUI.enabled = false;
                temp.OpenUI();
            }
            else
            {
                if (ItemMngUI.SelectedItem != null)
                {
                    ItemEnchantUI.SetSelectedItem(ItemMngUI.SelectedItem);
                }
                ItemEnchantUI.eMngUIState = ItemMngUI_Enchant.EMngUIState.Divide;
                ItemEnchantUI.OpenUI();   
            }
        }else if(PopupUI_Tutorial2.bStartingNow == true)       // 튜토리얼 중
        {
            ItemMngUI_Enchant_Tut temp = ItemEnchantUI.gameObject.GetComponent<ItemMngUI_Enchant_Tut>();
            temp.OnCloseUI();
        }else
        {
            ItemEnchantUI.OnCloseUI();
        }
    }

    void SetActiveItemEvolutionUI(bool bActive)
    {
        BackPanel.SetActive(bActive);

        if (bActive == true)
        {
            ItemEnchantUI.gameObject.SetActive(true);
            LbTopInfoTitle.text = Localization.Get("UITopInfoEvolutionTitle");
            
            // 튜토리얼 중
            if(PopupUI_Tutorial2.bStartingNow == true)
            {
                ItemMngUI_Enchant_Tut temp = ItemEnchantUI.gameObject.AddComponent<ItemMngUI_Enchant_Tut>();
                ItemEnchantUI.enabled = false;
                temp.OpenUI();
            }
            else
            {
                if (ItemMngUI.SelectedItem != null)
                {
                    ItemEnchantUI.SetSelectedItem(ItemMngUI.SelectedItem);
                }
                ItemEnchantUI.eMngUIState = ItemMngUI_Enchant.EMngUIState.Evolution;
                ItemEnchantUI.OpenUI();   
            }
        }else if(PopupUI_Tutorial2.bStartingNow == true)       // 튜토리얼 중
        {
            ItemMngUI_Enchant_Tut temp = ItemEnchantUI.gameObject.GetComponent<ItemMngUI_Enchant_Tut>();
            temp.OnCloseUI();
        }else
        {
            ItemEnchantUI.OnCloseUI();
        }
    }
    
    /// <summary>
    /// The community screens have no object of their own here. They open and close the shared
    /// community popup and leave BackPanel alone.
    /// </summary>
    void SetActiveGuildComm(bool bActive)
    {
        if (bActive == true)
        {
            LbTopInfoTitle.text = Localization.Get("GuildTab05");
            
            // 커뮤니티 쪽 UI 코드가 열려 있는 곳과의 충돌이 있어서 모두 포함시킴.
            Singleton_PrefabUI<PopupUI_CommunitUI>.instance.OpenGuildCommunity();
        }
        else
        {
            Singleton_PrefabUI<PopupUI_CommunitUI>.instance.OnCloseWindow();
        }
    }
    
    void SetActiveHeroComm(bool bActive)
    {
        if (bActive == true)
        {
            LbTopInfoTitle.text = Localization.Get("CommHeroInfo");
            // Reads HeroInfo from the hero window, so a hero must be set there when
            // OnClickHeroCommunity pushes this screen.
            Singleton_PrefabUI<PopupUI_CommunitUI>.instance.OpenHeroCommunity(Singleton_PrefabUI<HeroWindow>.instance.HeroInfo.ResID);
        }
        else
        {
            Singleton_PrefabUI<PopupUI_CommunitUI>.instance.OnCloseWindow();
        }
    }
    
    
    public void OnClickConfiguration()
    {
        Singleton_PrefabUI<PopupUI_Configuration>.instance.OpenWindow(null);
    }

    public void OnClickHeroBookUI()
    {
        screenChanger.PushUItack(this.SetActiveHeroBook, ScreenChanger.ECurrentUIState.HeroBook, 0.2f, 0.05f);
    }

    public void OnClickCostumeBookUI()
    {
    }

    public void OnClickShopUI()
    {
		Singleton<AdFrescaHandler>.instance.LoadMarketingMoment(4);
        // The shop screen is pushed only after a successful shop list reply. On an error, nothing
        // opens.
        Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_ShopListGet), AckShopList, AckShopList);
    }

    void AckShopList(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            screenChanger.PushUItack(SetActiveShop, ScreenChanger.ECurrentUIState.Shop, 0.2f, 0.05f);
        }
    }

    public void OnClickGuildUI()
    {
        screenChanger.PushUItack(SetActiveGuild, ScreenChanger.ECurrentUIState.Guild, 0.2f, 0.05f);
    }

    public void OnClickModeHeroUI()
    {
        // The bUnLocks indexes used by these handlers are 0 infinite tower, 1 hero mode, 2 weekly
        // dungeon, 4 arena and 5 antique. A locked entry returns silently in every case except the
        // arena.
        if (modeUI.bUnLocks[1] == false)
            return;

        //튜토리얼2중
        if(PopupUI_Tutorial2.bStartingNow == true)
        {
            Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
            screenChanger.PushUItack(this.SetActiveModeHeroUI, ScreenChanger.ECurrentUIState.ModeHero, 0.2f, 0.05f);
        }
        else
        {
            Singleton<AdFrescaHandler>.instance.LoadMarketingMoment(8);
            screenChanger.PushUItack(this.SetActiveModeHeroUI, ScreenChanger.ECurrentUIState.ModeHero, 0.2f, 0.05f);
        }
    }    

    public void OnClickArenaUI()
    {
		if(modeUI.bUnLocks[4] == false)
		{
			//.미해금 처리
			if (Launch.LaunchConfig.ContentVersion > 1.0999f)
			{
				int iIndex = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.Champions);
				iIndex -= 2;
				string strText = string.Format(Localization.Get("ChampionsCanOpen"), (iIndex / 3) + 1, (iIndex % 3) + 1);
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, strText,null,null,null,null,TextAlignment.Center,"Sound_Ui_lobby_button_click");
			}
			return;
		}
		
        // bClickEnter blocks a second request while one is pending. It is set to true after
        // sending and cleared when AckEnterArenaMode runs, whatever the error code.
        if (modeArenaUI.bClickEnter == false)
        {
            WebProtocol_ArenaEnter wp = (WebProtocol_ArenaEnter)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaEnter));
            if (wp != null)
            {
                wp.bIsRequesting = false;
                wp.Request(AckEnterArenaMode,AckEnterArenaMode);
            }
        }
        modeArenaUI.bClickEnter = true;
    }

    void AckEnterArenaMode(int iErrorCode)
    {
        modeArenaUI.bClickEnter = false;

        //튜토리얼2중
        if(PopupUI_Tutorial2.bStartingNow == true)
        {
            Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
            screenChanger.PushUItack(this.SetActiveArenaUI, ScreenChanger.ECurrentUIState.Arena, 0.2f, 0.05f);
        }
        else
        {
            if (iErrorCode != 0)
                return;
            Singleton<AdFrescaHandler>.instance.LoadMarketingMoment(7);
            screenChanger.PushUItack(this.SetActiveArenaUI, ScreenChanger.ECurrentUIState.Arena, 0.2f, 0.05f);
        }  
    }

    public void OnClickModeTowerUI()
    {
        System.DateTime dtServerTime =  Singleton<AccountInfo>.instance.serverTime;
        // Refuses entry on Monday before 01:00 server time. Passing the check pushes the weekly
        // dungeon screen directly, without the lobby-info request that OnClickModeWeekyDungeonUI
        // sends.
        if (dtServerTime.DayOfWeek == DayOfWeek.Monday && dtServerTime.Hour < 1)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("TowerEnterTimeError"),null,null,null,null,TextAlignment.Center,"Sound_Ui_lobby_button_click");
            return;
        }
        screenChanger.PushUItack(SetActiveModeWeeklyDungeonUI, ScreenChanger.ECurrentUIState.ModeWeeklyDungeon, 0.2f, 0.05f);
    }
    
    public void OnClickModeWeekyDungeonUI()
    {
        if (modeUI.bUnLocks[2] == false)
            return;

        WebProtocol_WeeklyDungeon wp = (WebProtocol_WeeklyDungeon)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_WeeklyDungeon));
        if (wp != null)
        {
            // The request type is set to LobbyInfo before sending. The screen is pushed only on a
            // successful reply.
            wp.reqType = WebProtocol_WeeklyDungeon.ReqType.LobbyInfo;
            wp.Request(AckWeeklyDungeonEnter, AckWeeklyDungeonEnter);
        }
    }

    public void OnClickModeGuildTowerUI()
    {
        if (Singleton<AccountInfo>.instance.Account.HasGuild() == false)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("GuildTowerEnterError"),null,null,null,null,TextAlignment.Center,"Sound_Ui_lobby_button_click");
            return;
        }
        //튜토리얼2중
        if(PopupUI_Tutorial2.bStartingNow == true)
        {
            Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
            screenChanger.PushUItack(this.SetActiveModeGuildTowerUI, ScreenChanger.ECurrentUIState.ModeGuildTower, 0.2f, 0.05f);
        }
        else
        {
            Singleton<AdFrescaHandler>.instance.LoadMarketingMoment(10);
            screenChanger.PushUItack(this.SetActiveModeGuildTowerUI, ScreenChanger.ECurrentUIState.ModeGuildTower, 0.2f, 0.05f);
        }
    }    

    public void OnClickAntiqueUI()
    {
        if (modeUI.bUnLocks[5] == false)
            return;
        
        //튜토리얼2중
        if(PopupUI_Tutorial2.bStartingNow == true)
        {
            Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
        }
		Singleton<AdFrescaHandler>.instance.LoadMarketingMoment(6);
        screenChanger.PushUItack(this.SetActiveAntiqueUI, ScreenChanger.ECurrentUIState.ModeAntique, 0.2f, 0.05f);       
    }

    void AckWeeklyDungeonEnter(int iErrorCode) 
    {
        if (iErrorCode == 0)
        {
            //튜토리얼2중
            if(PopupUI_Tutorial2.bStartingNow == true)
            {
                Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
            }
            Singleton<AdFrescaHandler>.instance.LoadMarketingMoment(11);
            screenChanger.PushUItack(SetActiveModeWeeklyDungeonUI, ScreenChanger.ECurrentUIState.ModeWeeklyDungeon, 0.2f, 0.05f);
        }    
    }
    
    public void OnClickInfiniteTowerUI()
    {
        if (modeUI.bUnLocks[0] == false)
            return;

        Webprotocol_InfiniteTowerStart wp = (Webprotocol_InfiniteTowerStart)Singleton<WebClientController>.instance.GetProtocol(typeof(Webprotocol_InfiniteTowerStart));
        // The start info is requested only when its cached list is empty; otherwise the cached
        // data is reused with code 0.
        if (wp.fInfos.Count <= 0)
        {
            wp.Request(AckRefreshInfiniteInfo, AckRefreshInfiniteInfo);
        }
        else
        {
            AckRefreshInfiniteInfo(0);
        }
    }

    void AckRefreshInfiniteInfo(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            //튜토리얼2중
            if(PopupUI_Tutorial2.bStartingNow == true)
            {
                Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
            }
            Singleton<AdFrescaHandler>.instance.LoadMarketingMoment(9);
            screenChanger.PushUItack(this.SetActiveInfiniteTowerUI, ScreenChanger.ECurrentUIState.ModeInfiniteTower, 0.2f, 0.05f);
        }
    }

    public void OnClickFriendMng()
    {
        screenChanger.PushUItack(SetActiveFriendMng, ScreenChanger.ECurrentUIState.FriendMng, 0.2f, 0.05f);
    }

    public void OnClickItemMng()
    {
        screenChanger.PushUItack(SetActiveItemMngUI, ScreenChanger.ECurrentUIState.ItemMng, 0.2f, 0.05f);
    }

    public void OnClickItemEnchantMng()
    {
        // Enchant is offered only while the item list is active and an item is selected. An item
        // at enchant 7 or higher gets the max message instead.
        if (ItemMngUI.gameObject.activeSelf)
        {
            if (ItemMngUI.SelectedItem == null)
            {
                return;
            }

            if (ItemMngUI.SelectedItem.userItem.Enchant >= 7)
            {
               Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("MaxEnchant"),null,null,null,null,TextAlignment.Center,"Sound_Ui_lobby_button_click");
               return;
            }

            screenChanger.PushUItack(SetActiveItemEnchantUI, ScreenChanger.ECurrentUIState.ItemEnchantMng, 0.2f, 0.05f);
        }
    }
    
    public void OnClickItemSmeltMng()
    {
        if (ItemMngUI.gameObject.activeSelf)
        {
            // During the guide tutorial, the selected-item check is skipped.
            if (PopupUI_Tutorial2.bStartingNow == false && ItemMngUI.SelectedItem == null)
            {
                return;
            }

            screenChanger.PushUItack(SetActiveItemSmeltUI, ScreenChanger.ECurrentUIState.ItemSmeltMng, 0.2f, 0.05f);
        }
    }

    public void OnClickItemDivideMng()
    {
        if (ItemMngUI.gameObject.activeSelf)
        {
            // Outside the guide tutorial, an item must be selected and must not be equipped by any
            // hero.
            if (PopupUI_Tutorial2.bStartingNow == false)
            {
                if (ItemMngUI.SelectedItem == null)
                {
                    return;
                }
			
                if (Singleton<AccountInfo>.instance.GetHeroInfoByEquipment(ItemMngUI.SelectedItem.userItem.UID) != null)
                {
                	Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ItemNotDivide"),null,null,null,null,TextAlignment.Center,"Sound_Ui_lobby_button_click");
                	return;
                }
            }
            screenChanger.PushUItack(SetActiveItemDivideUI, ScreenChanger.ECurrentUIState.ItemDivideMng, 0.2f, 0.05f);
        }
    }

    public void OnClickItemEvolutionMng()
    {
        if (ItemMngUI.gameObject.activeSelf)
        {
            if (PopupUI_Tutorial2.bStartingNow == false)
            {
                if (ItemMngUI.SelectedItem == null)
                {
                    return;
                }
            
                if (Singleton<AccountInfo>.instance.GetHeroInfoByEquipment(ItemMngUI.SelectedItem.userItem.UID) != null)
                {
                	Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ItemNotEvolution"),null,null,null,null,TextAlignment.Center,"Sound_Ui_lobby_button_click");
                    return;
                }
			
                // Evolution also needs grade below 6 and enchant of at least 7. So grade 5 at
                // enchant 7 passes, while grade 5 at enchant 6 is refused.
                if(ItemMngUI.SelectedItem.userItem.Grade >= 6)
                {
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ItemCantCombine6Grade"),null,null,null,null,TextAlignment.Center,"Sound_Ui_lobby_button_click");
                    return;
                }
                if (ItemMngUI.SelectedItem.userItem.Enchant < 7)
                {
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ItemNotEvolution2"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                    return;
                }
            }
           screenChanger.PushUItack(SetActiveItemEvolutionUI, ScreenChanger.ECurrentUIState.ItemEvolutionMng, 0.2f, 0.05f);
        }
    }

    public void OnClickStartBattle()
    {
        // Ignored while a fade-out is running, so no screen is pushed during a scene change
        // already in progress.
        if (screenChanger.isFadeOut)
            return;
		
		Singleton<AdFrescaHandler>.instance.LoadMarketingMoment( 5 );
         
		screenChanger.PushUItack(SetActiveNormalModeUI, ScreenChanger.ECurrentUIState.BattleMode, 0.2f, 0.05f);

        if (PopupUI_Tutorial.IsTutorial())
        {
            Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
        }
    }

    public void OnClickStartVS()
    {
        //.튜토리얼2중
        if(PopupUI_Tutorial2.bStartingNow == true)
        {
            Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
        }
        screenChanger.PushUItack(SetActiveModeUI, ScreenChanger.ECurrentUIState.VSMode, 0.2f, 0.05f);
    }

    public void OnClickGuildCommunity()
    {
        screenChanger.PushUItack(SetActiveGuildComm, ScreenChanger.ECurrentUIState.GuildCommunity, 0.2f, 0.05f);
    }

    public void OnClickHeroCommunity()
    {
		if(Singleton_PrefabUI<HeroWindow>.instance.gameObject.activeSelf)
		{
			Singleton_PrefabUI<HeroWindow>.instance.CloseWindow(true);
		}
        screenChanger.PushUItack(SetActiveHeroComm, ScreenChanger.ECurrentUIState.HeroCommunity, 0.2f, 0.05f);
    }

    public void OnClickVIP()
    {
        Singleton_PrefabUI<PopupUI_Recharge>.instance.OpenWindowVIPInfo();
    }
	
	void AckShopListOnVIPClick(int iErrorCode)
	{
	}


	public void OnClickRewardInfo()
	{
		Singleton_PrefabUI<PopupUI_TimeLevelReward>.instance.OpenPopup();
	}

    public void ReturnLobby()
    {
        // Used by Escape and RefreshCurrentUI. It advances the first tutorial after popping.
        screenChanger.PopUIStack(0.2f, 0.05f, null);

        if (PopupUI_Tutorial.IsTutorial())
        {
            Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
        }
    }

    public void RefreshCurrentUI()      // 증가된 Lv을 받으면 UI 새로고침.
    {
        // The top entry is duplicated so that the single pop done by ReturnLobby leaves the same
        // screen on top instead of going back a level.
        ScreenChanger.SUIState currentUIState = ScreenChanger.StackFunc.Peek();
        ScreenChanger.StackFunc.Push(currentUIState);
        ReturnLobby();
    }    
    
    void CompletedFadeOut()
    {
        Application.LoadLevel("Loading");
    }

    /// <summary>
    /// Reads the map chosen in the party popup; an unknown map aborts. It sets the retry index,
    /// spawn data and scene info, then sends the start request with the selected friend. Without a
    /// protocol object, it proceeds as if the reply succeeded.
    /// </summary>
    void RequestStoryModeStart()
	{
		int mapIndex = Singleton_PrefabUI<PopupUI_SelectPartyAndFriend>.instance.currentMapIndex;
        ResMap resMap = ResouceManager.instance.GetResMap(mapIndex);
        if (resMap == null)
            return;

        iRetryMapIndex = mapIndex;
        Singleton<SpawnManager>.instance.SetSpawnData(resMap.SpawnIndex);
        SceneController.SetMapInfo(resMap, SceneController.EBattleMode.Normal);
        LoadingController.SetLoadSceneInfo( resMap );

        int _lastEntermapIdx = PlayerPrefs.HasKey("LastEnterMapIdx") ? PlayerPrefs.GetInt("LastEnterMapIdx") : 0;
        // Stored only when larger, so LastEnterMapIdx never decreases. Entering map 12 after map
        // 15 leaves 15.
        if (mapIndex > _lastEntermapIdx)
        {
            PlayerPrefs.SetInt("LastEnterMapIdx", mapIndex);
        }

        WebProtocol_StoryMode_Start wp = (WebProtocol_StoryMode_Start)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StoryMode_Start));
        if (wp != null)
        {
			wp.friendUID = Singleton_PrefabUI<PopupUI_SelectPartyAndFriend>.instance.SelectedFriendUID;  
            wp.Request(NetworkCallBack_StartStoryMode, NetworkCallBack_StartStoryMode);
        }
        else
            NetworkCallBack_StartStoryMode(0);
    }

    /// <summary>
    /// Answers to the full-inventory warnings. Confirming still starts the battle; cancelling goes
    /// to the deck or item screen instead.
    /// </summary>
    void MessageBoxCallBack_FullHero(bool bResult)
    {
        if (bResult == true)
        { 
           RequestStoryModeStart();
        }else
        {
            ButtonClick_Hero();
        }
    }

    void MesssageBoxCallBack_FullEquipment(bool bResult)
    {
        if (bResult == true)
        {
            RequestStoryModeStart();
        }else
        {
            OnClickItemMng();
        }
    }

    /// <summary>
    /// Called by the party popup. The hero inventory is checked first, and when it is full the
    /// equipment check is skipped. A count equal to the maximum counts as full.
    /// </summary>
    void MessageBoxCallBack_EnterBattleState(bool bResult)
    {
        if (bResult == false)
            return;
            
        if (Singleton<AccountInfo>.instance.HeroCount >= Singleton<AccountInfo>.instance.Account.MaxHeroInvenCount)
        {
            string strText = Localization.Get("FullHeroInventory");
            string strTitle = Localization.Get("WarningTitle");
            string strConfirmText = Localization.Get("Enter");
            string strCancelText = Localization.Get("UITopInfoDeckTitle");

            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, strText, MessageBoxCallBack_FullHero,
                strTitle, strConfirmText, strCancelText, TextAlignment.Left, "Sound_Ui_lobby_button_click");

        }else
        {
            int iItemCount = Singleton<AccountInfo>.instance.EquipmentCount_InInventory;
            if (iItemCount >= Singleton<AccountInfo>.instance.Account.MaxItemInvenCount)
            {
                string strText = Localization.Get("FullEquipmentInventory"); 
                string strTitle = Localization.Get("WarningTitle");
                string strConfirmText = Localization.Get("Enter");
                string strCancelText = Localization.Get("UITopInfoItemTitle");

                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, strText, MesssageBoxCallBack_FullEquipment,
                    strTitle, strConfirmText, strCancelText, TextAlignment.Left,"Sound_Ui_lobby_button_click");
            }else
            {
                RequestStoryModeStart();
            }
        }
        
    }
    
    public void OnClickButtonInMap()
    {
        // The map index comes from the UIButtonTabIndex on the clicked button, so every map button
        // needs that component.
        int tabIndex = UIButton.current.gameObject.GetComponent<UIButtonTabIndex>().TabIndex;

        ResMap resMap = ResouceManager.instance.GetResMap(tabIndex);
        if (resMap == null)
            return;

        Singleton_PrefabUI<PopupUI_SelectPartyAndFriend>.instance.OpenPopupWindow(tabIndex, MessageBoxCallBack_EnterBattleState);

        //  임시 로비 튜토리얼
        if (PopupUI_Tutorial.IsTutorial())
        {
            Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
        }
    }
    
    void NetworkCallBack_StartStoryMode(int iErrorCode)
    {
		if (iErrorCode == 0)
		{
			// Only a successful start request fades out. The fade's completion callback then loads
			// the Loading scene.
			screenChanger.FadeOut(0.5f, CompletedFadeOut);
		}
	}
    
    public void OnClickChat()
    {
        Singleton_PrefabUI<PopupUI_Chat>.instance.OpenWindow(null, ChatSprite);
    }

    /// <summary>
    /// Chat button background, handed to the chat popup.
    /// </summary>
    UISprite ChatSprite;
    public void OnClickMessageBox()
    {
        SetActiveMsgNew(false);
        Singleton_PrefabUI<PopupUI_MessageBox>.instance.OpenWindow();
    }    
    
    public void OnClickAchieveBox()
    {
        Singleton_PrefabUI<PopupUI_Achieve>.instance.OpenWindow((ResultDelegate)null);
    }
    
    // 일일 출석부.
    public void OnClickDailycheck()
    {
        // Reopens attendance from the cached reply with OldDayCount and false, whereas
        // AckDailyCheck passes DayCount and true.
        WebProtocol_DailyCheck wp = (WebProtocol_DailyCheck)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DailyCheck));
        if (wp != null)
            Singleton_PrefabUI<PopupUI_Daily>.instance.OpenWindow(wp.OldDayCount, false);
    }   
    
	private bool IsHitUI()
    {
        int nUIMask = 0;
        // The mask selects layers 12 and 15 (4096 | 32768 = 36864). The zero-direction 2D ray
        // tests only the point under the pointer in UI camera space.
        nUIMask |= 1 << 12;	//Popup
        nUIMask |= 1 << 15;	//Window

        Vector2 wp = (Vector2)uiCamera.ScreenToWorldPoint(Input.mousePosition);
        Ray2D raycastOrigin = new Ray2D(wp, Vector2.zero);
        RaycastHit2D hit = Physics2D.Raycast(raycastOrigin.origin, raycastOrigin.direction, Mathf.Infinity, nUIMask);
        if (hit.collider != null)
            return true;
        return false;
    }

    Camera uiCamera;
	/// <summary>
	/// Touch state for model rotation: the root object of the model under the press, and the
	/// pointer position from the previous frame.
	/// </summary>
	GameObject TouchedModel = null;
    Vector3 TouchedPosition;
    void UpdateInput()
    {
        // Active only while the lobby is the top screen. A press that is not over a popup or
        // window picks the root object of whatever layer-10 collider the main camera ray hits.
        // Dragging rotates it, and releasing over any layer-10 collider plays a random animation.
        if (ScreenChanger.StackFunc.Peek().state != ScreenChanger.ECurrentUIState.Lobby)
            return;

        if (Input.GetButtonDown("Fire1"))
        {
            if (IsHitUI() == false)
            {
                int nMask = 1 << 10;

                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit t_hit;
                if (Physics.Raycast(ray, out t_hit, Mathf.Infinity, nMask))
                {
                    TouchedModel = t_hit.collider.gameObject.transform.root.gameObject;
                    TouchedPosition = Input.mousePosition;
                }
            }
        }

        if (Input.GetButtonUp("Fire1"))
        {
            // The release test accepts any layer-10 collider, not only the model that was pressed.
            if (TouchedModel != null)
            {
                int nMask = 1 << 10;

                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                RaycastHit t_hit;
                if (Physics.Raycast(ray, out t_hit, Mathf.Infinity, nMask))
                {
                    PlayModelAnimation(TouchedModel);
                }

                TouchedModel = null;
            }
        }

        if (TouchedModel != null)
        {
            Vector3 angle = TouchedModel.transform.localEulerAngles;

            // Horizontal movement since the last frame, as a fraction of screen width, times 800
            // degrees. Example: on an 800-pixel-wide screen, moving left 100 pixels adds 100
            // degrees to Y. Updating TouchedPosition every frame makes the turn follow each step
            // rather than the total drag.
            float deltaY = TouchedPosition.x - Input.mousePosition.x;
            deltaY /= Screen.width;
            deltaY *= 800;

            angle.y += deltaY;

            TouchedPosition = Input.mousePosition;
            TouchedModel.transform.localEulerAngles = angle;
        }
    }

    /// <summary>
    /// Plays a random clip, then returns to the model's default clip. Names containing Clone are
    /// skipped, and the list is shuffled. The first name that is not Run, Idle, LobbyIdle or Die is
    /// crossfaded in, with the default clip queued to fade back over 0.5 seconds once that clip
    /// completes.
    /// </summary>
    void PlayModelAnimation(GameObject TouchedModel)
    {
        string original_clip_name = TouchedModel.animation.clip.name;

        string[] animation_names = new string[TouchedModel.animation.GetClipCount()];

        // animation name 가져오기.
        int count = 0;
        foreach (AnimationState clip in TouchedModel.animation)
        {
            if (clip.name.Contains("Clone") == true)
            {
            	continue;
            }
            animation_names[count++] = clip.name;
        }

        // Fisher-Yates Shuffle.
        int n = animation_names.Length;
        // Each pass picks r from the first n entries, swaps it into position n - 1, then shrinks
        // n. With 3 names, the first pass fills the last slot from 3 choices and the second fills
        // the middle slot from 2.
        for (int i = 0; i < animation_names.Length - 1; ++i)
        {
            int r = UnityEngine.Random.Range(0, n);
            string temp = animation_names[n - 1];
            animation_names[n - 1] = animation_names[r];
            animation_names[r] = temp;
            --n;
        }

        int index = 0;
        for (; index < animation_names.Length; ++index)
        {
            if (animation_names[index] == "Run" || animation_names[index] == "Idle" || animation_names[index] == "LobbyIdle" || animation_names[index] == "Die")
                continue;

            break;
        }

        TouchedModel.animation.CrossFade(animation_names[index]);
        TouchedModel.animation.CrossFadeQueued(original_clip_name, 0.5f, QueueMode.CompleteOthers);
    }


    public void OnClickGachaUI()
    {
        // Sends the same marketing call argument and shop list request as the shop button. A
        // successful reply pushes the gacha screen instead.
        Singleton<AdFrescaHandler>.instance.LoadMarketingMoment(4);
        Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_ShopListGet), AckGachaList, AckGachaList);
        
    }

    void AckGachaList(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            screenChanger.PushUItack(SetActiveGacha, ScreenChanger.ECurrentUIState.Gacha, 0.2f, 0.05f);
        }
    }

    void SetActiveGacha(bool bActive)
    {
        BackPanel.SetActive(bActive);

        if (bActive == true)
        {
            gacha.gameObject.SetActive(true);
            LbTopInfoTitle.text = Localization.Get("Gacha");
        }
        else
        {
            gacha.OnCloseUI();
        }
    }

}
