/*
 * Drives the title scene from startup through login to the first game scene. Awake builds a fade
 * overlay and caches hidden UI objects. Start resets global singletons, forces Japanese and starts
 * the version check, which leads to patching and then CompletedPatch. From there the account is
 * authenticated and a chain of WebClientController requests runs, each success callback starting
 * the next, until the tutorial step is derived, an intro video and promotion are offered, and the
 * scene fades out to "Loading". LoadingStep is shared state: the flow writes it and the
 * DisplayLoadingStep coroutine reads it to choose the progress text.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using LitJson;
using Facebook;

public class TitleController : MonoBehaviour
{

    /// <summary>
    /// Selects the progress text DisplayLoadingStep shows: ConnectingPatchServer shows
    /// "Connecting", LoadingUserInfo shows "UserLoading", Initializing shows "Initializing"; None,
    /// Patching and Facebook map to no text, so the label keeps whatever it last showed.
    /// </summary>
    enum eLoadingStep
    {
        None,
        ConnectingPatchServer,
        Patching,
        Facebook,
        LoadingUserInfo,
        Initializing,
        Completed,
    }

    /// <summary>
    /// Set by ActiveTouchScreen and cleared when the intro video is chosen; OnClickTouchScreen only
    /// reacts while it is true.
    /// </summary>
    bool bActiveTouch = false;
    /// <summary>
    /// Set when a nickname has just been entered, so NetCallback_AccountAuth can offer mentor
    /// registration to the new account.
    /// </summary>
    bool bNewUser = false;
    bool bOpenWeb = false;

    ScreenChanger screenChanger;

    /// <summary>
    /// Guards Update so the fade-in starts only once; bIsStarted becomes true when that fade-in
    /// completes.
    /// </summary>
    bool bIsStartedFadeIn = false;
    bool bIsStarted = false;
    /// <summary>
    /// Set on the first accepted tap or when the server popup opens, so further taps on the touch
    /// screen are ignored.
    /// </summary>
    bool bIsChanging = false;

    GameObject TouchScreen;
    GameObject BtServerSelect;
    UILabel LbServerName;
    UISprite SpServerState;
    GameObject Process;
    UILabel ProcessText;
    GameObject FBLoginButton;
    GameObject TWLoginButton;
    GameObject EMLoginButton;
    GameObject GuestLoginButton;

    /// <summary>
    /// Written at each stage of the login flow and polled every 0.1 s by DisplayLoadingStep.
    /// </summary>
    eLoadingStep LoadingStep = eLoadingStep.ConnectingPatchServer;

    List<string> ClosedURL = new List<string>();
    Stack<string> StkURL = new Stack<string>();

    /// <summary>
    /// Stays true until PrepareProcess has reloaded resources; while it is true Update returns
    /// early after the fade-in check.
    /// </summary>
    bool bIsPatching = true;
    bool bTokenSent = true;

    /// <summary>
    /// Static, so the dot animation counter and its next-tick time are shared by all instances and
    /// persist across scene reloads; TimeCount is compared with Time.time.
    /// </summary>
    static int dotCount = 0;
    static float TimeCount = 0f;

    /// <summary>
    /// Time.time when CompletedPatch ran.
    /// </summary>
    static float fCheckTime = 0;

    /// <summary>
    /// Every FindChild path must match the scene hierarchy under UICamera; a missing child throws a
    /// NullReferenceException here and leaves the controller without its UI references.
    /// </summary>
    void Awake()
    {
        // The fade overlay is created from a prefab and parented to the UI camera, so
        // screenChanger is available for the fade-in started in the first Update.
        GameObject changeScreen
         = Instantiate(Resources.Load("Prefabs/UI/Anchor_ChangeScreen"), Vector3.zero, Quaternion.identity) as GameObject;

        GameObject UICamera = GameObject.Find("UICamera");
        changeScreen.transform.parent = UICamera.transform;
        // Reparenting can change the effective scale, so the scale is reset to one after setting
        // the parent.
        changeScreen.transform.localScale = Vector3.one;

        UIAnchor uiAnchor = changeScreen.GetComponent<UIAnchor>();
        uiAnchor.uiCamera = UICamera.GetComponent<Camera>();

        screenChanger = changeScreen.GetComponentInChildren<ScreenChanger>();

        GameObject MainPanel = UICamera.transform.FindChild("Anchor/MainPanel").gameObject;
        TouchScreen = MainPanel.transform.FindChild("TouchScreen").gameObject;
        // The touch screen, server button, login buttons and progress panel all start hidden;
        // later stages of the flow turn each one on.
        TouchScreen.SetActive(false);

        BtServerSelect = MainPanel.transform.FindChild("BtServerInfo").gameObject;

        LbServerName = BtServerSelect.transform.FindChild("LbServerName").GetComponent<UILabel>();
        SpServerState = BtServerSelect.transform.FindChild("SpServer").GetComponent<UISprite>();
        BtServerSelect.SetActive(false);

        FBLoginButton = UICamera.transform.FindChild("Anchor/MainPanel/FBLoginButton").gameObject;
        FBLoginButton.SetActive(false);
        TWLoginButton = UICamera.transform.FindChild("Anchor/MainPanel/TWLoginButton").gameObject;
        TWLoginButton.SetActive(false);
        EMLoginButton = UICamera.transform.FindChild("Anchor/MainPanel/EMLoginButton").gameObject;
        EMLoginButton.SetActive(false);
        GuestLoginButton = UICamera.transform.FindChild("Anchor/MainPanel/GuestLoginButton").gameObject;
        GuestLoginButton.SetActive(false);

        Process = MainPanel.transform.FindChild("Process").gameObject;
        ProcessText = Process.transform.FindChild("ProcessText").GetComponent<UILabel>();
        Process.SetActive(false);

        GameObject.Find("Label_Version").GetComponent<UILabel>().text = "v" + VersionChecker.instance.BundleVersion;

        KeyManager.InitKeyboard();
    }

    /// <summary>
    /// Runs at Start and again when the tutorial start request fails, so it must be safe to call
    /// more than once.
    /// </summary>
    void Init()
    {
        // One-time step: the first time the "tmpAndroidDeleted" flag is absent, the stored guest
        // key is deleted and the flag is set, so later runs keep the guest key.
        if (!PlayerPrefs.HasKey("tmpAndroidDeleted"))
        {
            EncryptedPlayerPrefs.DeleteKey("LocalGuestUserKey");
            PlayerPrefs.SetInt("tmpAndroidDeleted", 1);
        }

        Application.RegisterLogCallback(Utility.Game.LogCallback_Exception);
        Application.targetFrameRate = 60;

        ResetGameData();
    }

    /// <summary>
    /// Restores normal time scale and force-deletes the global singletons so the title scene starts
    /// from a fresh state even after returning from gameplay.
    /// </summary>
    void ResetGameData()
    {
        Time.timeScale = 1.0f;
        MainLobbyController.iRetryMapIndex = 0;
        SoundManager.instance.Clear();
        ScreenChanger.StackFunc.Clear();

        GameClient.ForceDelete();
        AccountInfo.ForceDelete();
        ResouceManager.ForceDelete();
        SpawnManager.ForceDelete();
        WebClientController.ForceDelete();
        AssetBundleManager.instance.Clear();
        PopupUI_Chat.SavedChats.Clear();
        InputTimeChecker.ForceDelete();
        HackException.bAlready = false;

        // Collection and unloading come after the singletons are deleted, so the objects they
        // released can be reclaimed.
        GC.Collect();
        Resources.UnloadUnusedAssets();
        Utility.Math.Init();
    }

    // Use this for initialization
    void Start()
    {
        Init();

        // The language is always forced to Japanese and stored in PlayerPrefs before the
        // language-dependent setup runs.
        Utility.Game.LanguageConfig = Utility.Game.ELanguage.Jp;
        PlayerPrefs.SetInt("LanguageValue", (int)Utility.Game.LanguageConfig);
        ResultLanguageSet(true);
    }

    /// <summary>
    /// Only Japanese maps to a Localization language here; any other value leaves
    /// Localization.language unchanged before the version check starts.
    /// </summary>
    void ResultLanguageSet(bool bResult)
    {
        Utility.Game.ELanguage nLang = Utility.Game.LanguageConfig;
        switch (nLang)
        {
            case Utility.Game.ELanguage.Jp:
                Localization.language = "Japan";
                break;
        }

        LoadingStep = eLoadingStep.ConnectingPatchServer;

        // The completion handler is passed by method name as a string, so renaming
        // CompletedCheckVersion must be matched here.
        VersionChecker.instance.StartChecker(this.gameObject, "CompletedCheckVersion");

        MusicManager.instance.PlayMusic("Music_Lobby", 1.0f, 0.5f);
    }

    public void CompletedCheckVersion()
    {
        ProcessPatch();
    }

    /// <summary>
    /// Shows the progress panel and adds LoadBundlesScene to this object to run the patch step.
    /// </summary>
    void ProcessPatch()
    {
        LoadingStep = eLoadingStep.Patching;

        Process.SetActive(true);

        gameObject.AddComponent<LoadBundlesScene>();
    }

    /// <summary>
    /// Null or empty text hides the whole progress panel; any other text makes sure both the panel
    /// and its label are active before setting it. ActiveTouchScreen passes null to hide it.
    /// </summary>
    void SetProcessText(string str)
    {
        if (string.IsNullOrEmpty(str))
        {
            if (Process.activeSelf)
            {
                Process.SetActive(false);
            }
            return;
        }

        if (!Process.activeSelf)
        {
            Process.SetActive(true);
        }

        if (!ProcessText.gameObject.activeSelf)
        {
            ProcessText.gameObject.SetActive(true);
        }

        ProcessText.text = str;
    }

    /// <summary>
    /// Waits one frame, shows the banner, then reloads the resource manager and clears dynamic
    /// atlas names before marking patching finished.
    /// </summary>
    IEnumerator PrepareProcess()
    {
        yield return null;

        FacebookHandler.instance.SetBanner();
         
        int iLoopCount = 0;
        while(!bTokenSent)
        {
            yield return null;
        }

        //묶어있는 에셋 번들을 다시 로딩해온다.
        ResouceManager ResManager = ResouceManager.instance;
        ResManager.Init();

        DynamicAtlasManager.Instance.ClearAssetNames();

        bIsPatching = false;

        // When Facebook is usable the coroutine ends here and does not call InitAccount itself;
        // the handler is only given this object as its Target and told to activate the app.
        if (FacebookHandler.IsUsable)
        {
            FacebookHandler.instance.Target = this.gameObject;
            FacebookHandler.instance.ActivateApp();

            yield break;
        }
        
        InitAccount();
    }

    /// <summary>
    /// Restores the saved auth type and picks a login route from it. Facebook initialises the SDK.
    /// Twitter restores a stored identifier if present and then reports success. EMail takes no
    /// branch here, so nothing further is started from this method. Any other value is treated as a
    /// guest.
    /// </summary>
    public void InitAccount()
    {
        // 인증 방식 저장
        if (EncryptedPlayerPrefs.HasKey("AuthType"))
        {
            AccountInfo.AuthType = (AccountInfo.EAuthType)EncryptedPlayerPrefs.GetInt("AuthType");
        }

        if (FacebookHandler.IsUsable)
        {
            FacebookHandler.instance.Target = this.gameObject;
        }

        if (TwitterHandler.IsUsable)
        {
            TwitterHandler.instance.Target = this.gameObject;
        }

        // 로컬에 저장된 이전 세션 정보를 얻어온다.
        // 기존에 사용자가 저장된 방식에 따라서 사용자 인증을 진행한다.
        LoadingStep = eLoadingStep.Facebook;

        if (AccountInfo.AuthType == AccountInfo.EAuthType.Facebook)
        {
            FacebookHandler.instance.InitSDK();
        }
        else if (AccountInfo.AuthType == AccountInfo.EAuthType.Twitter)
        {
            TwitterHandler.instance.Init();
            // The Twitter route calls LoginCallback(true) whether or not a stored identifier was
            // found.
            if (EncryptedPlayerPrefs.HasKey("UniqueIdentifier"))
            {
                TwitterHandler.instance.IsLogined = true;
                AccountInfo.UniqueIdentifier = EncryptedPlayerPrefs.GetString("UniqueIdentifier");
            }

            LoginCallback(true);
        }
        else if (AccountInfo.AuthType != AccountInfo.EAuthType.EMail)
        {
            // A stored local guest key is reused as the identifier and counts as a successful
            // login; without one, LoginCallback(false) opens the provision popup and shows the
            // login choices.
            bool isLocalGuest = false;
            if (EncryptedPlayerPrefs.HasKey("LocalGuestUserKey"))
            {
                AccountInfo.UniqueIdentifier = EncryptedPlayerPrefs.GetString("LocalGuestUserKey");
                isLocalGuest = true;
            }

            // Any non-Facebook, non-Twitter, non-EMail type, including an unset one, is rewritten
            // as Guest.
            AccountInfo.AuthType = AccountInfo.EAuthType.Guest;
            LoginCallback(isLocalGuest);
        }
    }

    public void OnClickTwitterLogin()
    {
        ActiveLoginObject(false);
        TwitterHandler.instance.Login();
    }

    /// <summary>
    /// If the SDK is not initialised yet, this only initialises it with this object as target and
    /// leaves the login buttons visible.
    /// </summary>
    public void OnClickFacebookLogin()
    {
        if (FB.IsInitialized)
        {
            ActiveLoginObject(false);
            FacebookHandler.instance.CallFBLogin(false);
        }
        else
        {
            FacebookHandler.instance.Target = this.gameObject;
            FacebookHandler.instance.InitSDK();
        }
    }

    /// <summary>
    /// On success, Game Center authentication runs first when the "HasGameCenter" pref is 1 and it
    /// is not yet authenticated; otherwise the global auth request is sent directly. On failure the
    /// provision popup opens. Either way the login buttons end up visible exactly when the login
    /// failed.
    /// </summary>
    public void LoginCallback(bool bResult)
    {
        // Stops a coroutine started by name; StopCoroutine with a string only affects coroutines
        // that were started with that same string.
        StopCoroutine("SetCanvasColor");

        if (bResult)
        {
            if (PlayerPrefs.GetInt("HasGameCenter", 0) == 1
            && !PlayGameCenterManager.Instance.Authenticated)
            {
                PlayGameCenterManager.Instance.Authenticate(this.gameObject);
            }
            else
            {
                GameCenterLoginOK();
            }
        }
        else
        {
            Singleton_PrefabUI<PopupUI_Provision>.instance.OpenWindow(new ResultDelegate(CallbackProvision));
        }

        ActiveLoginObject(!bResult);
    }

    /// <summary>
    /// Declining the provision terms quits the application; accepting does nothing further here.
    /// </summary>
    void CallbackProvision(bool bResult)
    {
        if (!bResult)
        {
            Application.Quit();
        }
    }
    void GameCenterLoginOK()
    {
        Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_AuthGlobal), AckAuthGlobal, AckAuthGlobal);
    }

    /// <summary>
    /// With neither Facebook nor Twitter usable there are no buttons to show, so a request to show
    /// them sends the global auth request instead. Example: a guest without a stored key gets
    /// LoginCallback(false), which opens the provision popup and then calls this with true, sending
    /// WebProtocol_AuthGlobal.
    /// </summary>
    void ActiveLoginObject(bool bActive)
    {
        if (!FacebookHandler.IsUsable && !TwitterHandler.IsUsable)
        {
            if (bActive)
            {
                GameCenterLoginOK();
            }
            return;
        }

        // The Facebook and guest buttons are shown and hidden together; activeSelf is checked so
        // SetActive is only called on a real change.
        if (FacebookHandler.IsUsable)
        {
            if (FBLoginButton.activeSelf != bActive)
            {
                FBLoginButton.SetActive(bActive);
            }

            if (GuestLoginButton.activeSelf != bActive)
            {
                GuestLoginButton.SetActive(bActive);
            }
        }

        if (TwitterHandler.IsUsable)
        {
            if (TWLoginButton.activeSelf != bActive)
            {
                TWLoginButton.SetActive(bActive);
            }
        }
    }

    /// <summary>
    /// Starts the progress-text coroutine alongside PrepareProcess, so the text follows LoadingStep
    /// from here on.
    /// </summary>
    public void CompletedPatch()
    {
        Localization.Clear();
        StartCoroutine(DisplayLoadingStep());
        StartCoroutine(PrepareProcess());

        fCheckTime = Time.time;
    }

    void OnFailedLogin(int iErrorCode)
    {
    }

    /// <summary>
    /// Starts the data-loading chain. Each step passes the next method as its success callback and
    /// OnFailedLogin as its failure callback, so a failed request ends the chain: StartLoadInfo,
    /// hack check, heroes, items, guild, Facebook friends, game friends, optional mentee lists,
    /// daily check and version check.
    /// </summary>
    void RequestAccountInfo(int iErrorCode)
    {
        LoadingStep = eLoadingStep.LoadingUserInfo;
        Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_StartLoadInfo), ReqeustHackCheck, OnFailedLogin);
    }

    /// <summary>
    /// A stored positive "HTime" value is sent as the block time of WebProtocol_AddBlockUser before
    /// loading continues; zero or a missing key goes straight to the hero request.
    /// </summary>
    void ReqeustHackCheck(int iErrorCode)
    {
        int nHTime = 0;
        if (EncryptedPlayerPrefs.HasKey("HTime"))
        {
            nHTime = int.Parse(EncryptedPlayerPrefs.GetString("HTime"));
        }

        if (nHTime > 0)
        {
            // 핵 탐지가 있습니다. AddBlockUser 프로토콜 보내고 영구 정지 아니면 이곳에서 영구 정지 메시지 뿌림
            WebProtocol_AddBlockUser request_BlockUser = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AddBlockUser)) as WebProtocol_AddBlockUser;

            if (request_BlockUser != null)
            {
                request_BlockUser.bResetLevel = false;
                request_BlockUser.blockTime = (WebProtocol_AddBlockUser.EBlockTime)nHTime;

                // If the block-user protocol cannot be obtained, nothing is requested and the
                // chain stops here.
                request_BlockUser.Request(RequestHeroInfo, OnFailedLogin);
            }
        }
        else
        {
            RequestHeroInfo(0);
        }
    }

    void RequestHeroInfo(int iErrorCode)
    {
        Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_LoadHeroInventory), RequestItemInfo, OnFailedLogin);
    }

    void RequestItemInfo(int iErrorCode)
    {
        Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_LoadItemInventory), RequestMyGuildInfo, OnFailedLogin);
    }

    /// <summary>
    /// Guild member info is only requested for an account with a guild, using the member list
    /// returned by StartLoadInfo. It uses RequestFacebookFriends for both outcomes, so a guild
    /// failure does not stop loading.
    /// </summary>
    void RequestMyGuildInfo(int iErrorCode)
    {
        if (Singleton<AccountInfo>.instance.Account.HasGuild())
        {
            WebProtocol_StartLoadInfo request = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StartLoadInfo)) as WebProtocol_StartLoadInfo;
            WebProtocol_GuildMemberInfo guildMemberInfo = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildMemberInfo)) as WebProtocol_GuildMemberInfo;
            guildMemberInfo.RefGInfo = Singleton<AccountInfo>.instance.Guild;
            // This must run before SuccessLoadFacebookFriend, which clears the same GuildMembers
            // list.
            guildMemberInfo.MemberSeqs = request.GuildMembers;
            guildMemberInfo.Request(RequestFacebookFriends, RequestFacebookFriends);
            return;
        }

        RequestFacebookFriends(0);
    }

    /// <summary>
    /// When logged in to Facebook the friend list is fetched through the handler, and this method
    /// does not continue the chain itself; otherwise it continues straight to
    /// SuccessLoadFacebookFriend.
    /// </summary>
    void RequestFacebookFriends(int iErrorCode)
    {
        if (FacebookHandler.IsUsable && FB.IsLoggedIn)
        {
            FacebookHandler.instance.GetAppFriendList();
        }
        else
        {
            SuccessLoadFacebookFriend();
        }
    }

    public void SuccessLoadFacebookFriend()
    {
        WebProtocol_StartLoadInfo request = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StartLoadInfo)) as WebProtocol_StartLoadInfo;

        request.GuildMembers.Clear();

        // The Facebook friends request is only sent when the app-friend list is non-empty;
        // otherwise loading skips to the game-friend step.
        if (FacebookHandler.IsUsable && FacebookHandler.instance.FBAppFriends.Count > 0)
        {
            Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_LoadFacebookFriends), RequestGameFriend, OnFailedLogin);
        }
        else
        {
            RequestGameFriend(0);
        }
    }

    void RequestKakaoInviteFriends(int iErrorCode)
    {
    }

    /// <summary>
    /// Clears the Facebook friend user IDs on the protocol instance when logged in, then requests
    /// friend info. With mentee support on, the chain goes through the two mentee-list requests
    /// before the daily check; otherwise it goes straight to the daily check.
    /// </summary>
    void RequestGameFriend(int iErrorCode)
    {
        if (FacebookHandler.IsUsable && FB.IsLoggedIn)
        {
            WebProtocol_LoadFacebookFriends loadFacebookProtocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_LoadFacebookFriends)) as WebProtocol_LoadFacebookFriends;
            loadFacebookProtocol.userIds.Clear();
        }

        if (Utility.Game.UseMentee)
        { 
            Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_FriendGetInfo), RequestMenteeFriend, OnFailedLogin); 
        }
        else
        {
            Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_FriendGetInfo), RequestDailyCheck, OnFailedLogin); 
        }
        
    }

    /// <summary>
    /// WebProtocol_LoadMenteeFriends is requested twice, first as Mentee and then as Applicant. The
    /// type is set on the instance from GetProtocol before each RequestProtocol, and only when the
    /// previous step reported error code 0; otherwise the instance keeps its previous type.
    /// </summary>
    void RequestMenteeFriend(int iErrorCode)
    {
        WebProtocol_LoadMenteeFriends loadProtocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_LoadMenteeFriends)) as WebProtocol_LoadMenteeFriends;
        if (loadProtocol != null && iErrorCode == 0)
        {
            loadProtocol.MenteeType = MenteeInfo.MenteeType.Mentee;
        }

        Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_LoadMenteeFriends), RequestApplicant, OnFailedLogin);
    }

    void RequestApplicant(int iErrorCode)
    {
        WebProtocol_LoadMenteeFriends loadProtocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_LoadMenteeFriends)) as WebProtocol_LoadMenteeFriends;
        if (loadProtocol != null && iErrorCode == 0)
        {
            loadProtocol.MenteeType = MenteeInfo.MenteeType.Applicant;
        }

        Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_LoadMenteeFriends), RequestDailyCheck, OnFailedLogin);
    }

    void RequestDailyCheck(int iErrorCode)
    {
        Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_DailyCheck), RequestCheckVersion, OnFailedLogin);
    }

    /// <summary>
    /// Marks the daily check as done from the title when it succeeded with a non-zero DayCount. A
    /// daily-check error stops here. Otherwise the server version is checked unless VersionChecker
    /// allows skipping it, in which case the chain goes straight to OnSucceedLogin.
    /// </summary>
    void RequestCheckVersion(int iErrorCode)
    {
        WebProtocol_DailyCheck loadProtocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_DailyCheck)) as WebProtocol_DailyCheck;
        if (loadProtocol != null && iErrorCode == 0 && loadProtocol.DayCount != 0)
        {
            loadProtocol.bTitleReqSuccess = true;
        }

        if (iErrorCode != 0)
        {
            OnFailedLogin(iErrorCode);
            return;
        }

        if (!VersionChecker.instance.canSkip)
        {
            Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_CheckVersion), OnSucceedLogin, OnFailedLogin);
            return;
        }

        OnSucceedLogin(0);
    }

    void CompletedPrecacheFriendsPhoto(bool bResult)
    {
        StartCoroutine("Initializing");
    }

    /// <summary>
    /// Derives the tutorial step from account data after loading. An account still in the tutorial
    /// whose Level parses to 2 or more is marked Completed and skips the rest of the checks.
    /// </summary>
    IEnumerator Initializing()
    {
        yield return null;

        // adjust - 해외 1.4.0 에서 튜토리얼 체크하는 조건
        var PrevStep = Singleton<AccountInfo>.instance.Account.tutorialStep;
        bool bPassTutorialCheck = false;

        int AccountLevel = 0;
        if (Singleton<AccountInfo>.instance.Account.tutorialStep < PopupUI_Tutorial.eTutorialStep.Completed
            && int.TryParse(Singleton<AccountInfo>.instance.Account.Level, out AccountLevel))
        {
            if (AccountLevel >= 2)
            {
                Singleton<AccountInfo>.instance.Account.tutorialStep = PopupUI_Tutorial.eTutorialStep.Completed;
                bPassTutorialCheck = true;
            }
        }

        // The checks run in order, and each can advance the step the next one tests, so one pass
        // can skip several steps. Example: Summon with 5 heroes, 4 valid heroes in deck 0, one
        // hero with Enchant of 1 or more and at least one equipment ends at Completed. A
        // non-numeric Level falls through to these checks.
        if (!bPassTutorialCheck)
        {
            if (Singleton<AccountInfo>.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.Summon
                && Singleton<AccountInfo>.instance.HeroCount >= 3)
            {
                Singleton<AccountInfo>.instance.Account.tutorialStep = PopupUI_Tutorial.eTutorialStep.JoinParty;
            }

            if (Singleton<AccountInfo>.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.JoinParty)
            {
                DeckInfo dInfo = Singleton<AccountInfo>.instance.GetDeckInfo(0);
                if (dInfo.ValidCount() >= 3)
                {
                    Singleton<AccountInfo>.instance.Account.tutorialStep = PopupUI_Tutorial.eTutorialStep.Battle;
                }
            }

            if (Singleton<AccountInfo>.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.Battle
                && Singleton<AccountInfo>.instance.HeroCount >= 4)
            {
                Singleton<AccountInfo>.instance.Account.tutorialStep = PopupUI_Tutorial.eTutorialStep.HeroEnchant;
            }

            if (Singleton<AccountInfo>.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.HeroEnchant)
            {
                foreach (var pair in Singleton<AccountInfo>.instance.heroes)
                {
                    HeroInfo hInfo = pair.Value;
                    if (hInfo.Enchant >= 1f)
                    {
                        Singleton<AccountInfo>.instance.Account.tutorialStep = PopupUI_Tutorial.eTutorialStep.Battle2;
                        break;
                    }
                }
            }

            if (Singleton<AccountInfo>.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.Battle2
                && Singleton<AccountInfo>.instance.HeroCount >= 4)
            {
                Singleton<AccountInfo>.instance.Account.tutorialStep = PopupUI_Tutorial.eTutorialStep.JoinParty2;
            }

            if (Singleton<AccountInfo>.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.JoinParty2)
            {
                DeckInfo dInfo = Singleton<AccountInfo>.instance.GetDeckInfo(0);
                if (dInfo.ValidCount() >= 4)
                {
                    Singleton<AccountInfo>.instance.Account.tutorialStep = PopupUI_Tutorial.eTutorialStep.ItemTake;
                }
            }

            if (Singleton<AccountInfo>.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.ItemTake
                && Singleton<AccountInfo>.instance.equipments.Count > 0)
            {
                Singleton<AccountInfo>.instance.Account.tutorialStep = PopupUI_Tutorial.eTutorialStep.ItemEquipEnchant;
            }

            // ItemEquipEnchant always advances to Shop; it has no condition.
            if (Singleton<AccountInfo>.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.ItemEquipEnchant)
            {
                Singleton<AccountInfo>.instance.Account.tutorialStep = PopupUI_Tutorial.eTutorialStep.Shop;
            }

            if (Singleton<AccountInfo>.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.Shop
                && Singleton<AccountInfo>.instance.HeroCount >= 5)
            {
                Singleton<AccountInfo>.instance.Account.tutorialStep = PopupUI_Tutorial.eTutorialStep.Completed;
            }
        }

        // Only a changed step is sent to the server; otherwise the flow continues directly to the
        // intro video check.
        if (PrevStep != Singleton<AccountInfo>.instance.Account.tutorialStep)
        {
            RequestTutorialStep();
        }
        else
        {
            CallbackPlayVideo(0);
        }
        
    }


    /// <summary>
    /// Clears LoadingStep so DisplayLoadingStep stops writing text, hides the progress panel, and
    /// shows the touch screen and server button so the player can start.
    /// </summary>
    public void ActiveTouchScreen()
    {
        float t = Time.time - fCheckTime;
        bActiveTouch = true;
        LoadingStep = eLoadingStep.None;
        SetProcessText(null);
        if (!TouchScreen.activeSelf)
        {
            TouchScreen.SetActive(true);
        }
        if (!BtServerSelect.activeSelf)
        {
            BtServerSelect.SetActive(true);
        }
    }

    /// <summary>
    /// The intro video is offered only while the "PlayedVideo" pref is missing or 0; otherwise the
    /// flow goes directly to the promotion step.
    /// </summary>
    protected virtual void CallbackPlayVideo(int iErrorCode)
    {
        int playedIntro = PlayerPrefs.HasKey("PlayedVideo") ? PlayerPrefs.GetInt("PlayedVideo") : 0;

        if (playedIntro == 0)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.
                MessageBox(MessageBoxType.MBT_Both, Localization.Get("AskVideo"), MessageBox_CallbackPlayVideo, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
        }
        else
        {
            DisplayPromotionView();
        }
    }

    /// <summary>
    /// The pref is set whatever the answer, so the video is only ever asked about once.
    /// </summary>
    void MessageBox_CallbackPlayVideo(bool bResult)
    {
        if (bResult)
        {
            bActiveTouch = false;
            StartCoroutine(playVideo(VersionChecker.instance.introURL));
        }
        else
        {
            DisplayPromotionView();
        }

        PlayerPrefs.SetInt("PlayedVideo", 1);
    }

    void MessageBox_Callback_FailedPlayMovie(bool bResult)
    {
    }

    /// <summary>
    /// An empty URL, or an exception from the player, shows a message with the "FailedPlayVideo"
    /// text; an empty URL fills it with "0" and an exception fills it with its text. Every path
    /// waits one second and then continues to the promotion view.
    /// </summary>
    IEnumerator playVideo(string URL)
    {
        if (!string.IsNullOrEmpty(URL))
        {
            // Waits one second and then until the end of the frame before starting the movie.
            yield return new WaitForSeconds(1.0f);

            yield return new WaitForEndOfFrame();

            string msg;
            try
            {
                Handheld.PlayFullScreenMovie(URL, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFill);
            }
            catch (Exception e)
            {
                msg = string.Format(Localization.Get("FailedPlayVideo"), e.ToString());
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, msg, null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            }
        }
        else
        {
            string msg = string.Format(Localization.Get("FailedPlayVideo"), "0");
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, msg, null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
        }

        yield return new WaitForSeconds(1.0f);

        DisplayPromotionView();
    }

    /// <summary>
    /// Stores a step one lower than the derived one before sending WebProtocol_TutorialUpdate, and
    /// continues to the video check on success or failure. If RequestProtocol returns null, the
    /// continuation is called directly so the flow does not stall.
    /// </summary>
    protected virtual void RequestTutorialStep()
    {
        int iStep = (int)Singleton<AccountInfo>.instance.Account.tutorialStep;
        --iStep;

        Singleton<AccountInfo>.instance.Account.tutorialStep = (PopupUI_Tutorial.eTutorialStep)iStep;

        if (Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_TutorialUpdate), CallbackPlayVideo, CallbackPlayVideo) == null)
        {
            CallbackPlayVideo(0);
        }
    }


    /// <summary>
    /// Shows the "Initializing" text and starts the tutorial derivation coroutine through
    /// CompletedPrecacheFriendsPhoto.
    /// </summary>
    void StartInitializing()
    {
        LoadingStep = eLoadingStep.Initializing;
        CompletedPrecacheFriendsPhoto(true);
    }

    void MessageBoxCallback_FailedPurchaseList(bool bResult)
    {
        StartInitializing();
    }

    void Result_CheckPurchase(bool bResult)
    {
        StartInitializing();
    }

    /// <summary>
    /// With in-app billing available, pending purchases are checked first, and initialising
    /// continues in the result callback whatever the result.
    /// </summary>
    void CheckPurchaseList()
    {
        if (InAppBillingHandler_IAB.IsUsable)
        {
            Singleton<InAppBillingHandler_IAB>.instance.TryCheckPurchases(Result_CheckPurchase);
            return;
        }

        StartInitializing();
    }

    void OnSucceedLogin(int iErrorCode)
    {
        CheckPurchaseList();
    }



    void CompletedFadeIn()
    {
        bIsStarted = true;
    }

    /// <summary>
    /// Loads the tutorial battle on Map_10 through the "Loading" scene.
    /// </summary>
    void CompletedFadeOut_Tutorial()
    {
        ResMap resMap = ResouceManager.instance.GetResMap((int)MapName.Map_10);

        SceneController.SetMapInfo(resMap, SceneController.EBattleMode.Tutorial_BasicBattle);
        LoadingController.SetLoadSceneInfo(resMap);
        Application.LoadLevel("Loading");
    }

    /// <summary>
    /// A failed tutorial start runs Init again, which resets the global game data.
    /// </summary>
    void NetworkCallBack_StartTutorial(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            screenChanger.FadeOut(0.5f, CompletedFadeOut_Tutorial);
        }
        else
        {
            Init();
        }
    }

    /// <summary>
    /// If the story-mode protocol is available, the tutorial battle is started on the server first;
    /// otherwise the scene fades out to "Loading" with no map info.
    /// </summary>
    void RequestTutorial()
    {
        WebProtocol_StoryMode_Start protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StoryMode_Start)) as WebProtocol_StoryMode_Start;

        // This test relies on the protocol's own truthiness, not on an explicit null comparison.
        if (protocol)
        {
            ResMap resMap = ResouceManager.instance.GetResMap((int)MapName.Map_10);

            SceneController.SetMapInfo(resMap, SceneController.EBattleMode.Tutorial_BasicBattle);

            protocol.friendUID = string.Empty;

            protocol.Request(NetworkCallBack_StartTutorial, NetworkCallBack_StartTutorial);

            return;
        }

        screenChanger.FadeOut(0.5f, CompletedFadeOut);
    }

    void CompletedFadeOut()
    {
        LoadingController.SetLoadSceneInfo(null);
        Application.LoadLevel("Loading");
    }

    public void OnClick_GuestLogin()
    {
        Singleton_PrefabUI<PopupMessageBox>.instance.
              MessageBox(MessageBoxType.MBT_Both, Localization.Get("QuickLoginMsg"), CallbackGuest, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
    }

    /// <summary>
    /// Cancelling the guest confirmation does nothing; confirming treats it as a successful login.
    /// </summary>
    void CallbackGuest(bool bResult)
    {
        if (!bResult)
        {
            return;
        }

        LoginCallback(true);
    }

    void MessageBoxCallback_RestoreAccountComplete(bool bResult)
    {
        RequestExistID();
    }

    void NetCallback_AccountRestore(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.
                MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("AccountRestoreCompleted"), MessageBoxCallback_RestoreAccountComplete, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
        }
    }

    /// <summary>
    /// Accepting sends the restore request; declining reloads scene index 0.
    /// </summary>
    void MessageBoxCallback_RestoreAccount(bool bResult)
    {
        if (bResult)
        {
            Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_AccountRestore), NetCallback_AccountRestore, NetCallback_AccountRestore);
        }
        else
        {
            Application.LoadLevel(0);
        }
    }

    void MessageBoxCallback_NewAccount(bool bResult)
    {
        RequestExistID();
    }

    /// <summary>
    /// accountValidType 0 continues loading, or opens mentor registration for a new user when
    /// mentee support is on. 1 asks whether to restore. Any other value reports a deleted account
    /// and checks the ID again.
    /// </summary>
    void NetCallback_AccountAuth(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            WebProtocol_AccountAuth protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AccountAuth)) as WebProtocol_AccountAuth;
            if (protocol.accountValidType == 0) // 0 : 계정 존재 1 : 계정 복구 2 : 계정 삭제
            {
                if (bNewUser && Utility.Game.UseMentee)
                {
                    Singleton_PrefabUI<PopupMessageBox_MentorRegister>.instance.OpenWindow(MessageBoxCallback_MentorRegister);
                }
                else
                {
                    RequestAccountInfo(0);
                }
            }
            else if (protocol.accountValidType == 1)
            {
                // 계정 복구
                Singleton_PrefabUI<PopupMessageBox>.instance.
                    MessageBox(MessageBoxType.MBT_Both, Localization.Get("AccountRestore"), MessageBoxCallback_RestoreAccount, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            }
            else
            {
                // 새 계정 생성
                Singleton_PrefabUI<PopupMessageBox>.instance.
                    MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("AccountDeleted"), MessageBoxCallback_NewAccount, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            }
        }

        // Runs whether or not auth succeeded. When the stored day-of-year differs from the
        // server's, it stores the server's day and resets the "SHCount" counter. Example: stored
        // 41, server day 42 stores 42 and sets the counter to "0".
        int dayOfYear = PlayerPrefs.HasKey("SHPlayDayOfYear") ? PlayerPrefs.GetInt("SHPlayDayOfYear") : 0;
        if (dayOfYear != Singleton<AccountInfo>.instance.serverTime.DayOfYear)
        {
            PlayerPrefs.SetInt("SHPlayDayOfYear", Singleton<AccountInfo>.instance.serverTime.DayOfYear);
            EncryptedPlayerPrefs.SetString("SHCount", "0");
        }
    }

    /// <summary>
    /// Loading continues only if the mentor registration popup returns true.
    /// </summary>
    void MessageBoxCallback_MentorRegister(bool bResult)
    {
        if (bResult)
        {
            RequestAccountInfo(0);
        }
    }

    public void RequestAccountAuth(string nickName)
    {
        WebProtocol_AccountAuth protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AccountAuth)) as WebProtocol_AccountAuth;

        if (null != protocol)
        {
            protocol.uniqueID = AccountInfo.UniqueIdentifier;
            protocol.nickName = nickName;
            protocol.Request(NetCallback_AccountAuth, NetCallback_AccountAuth);
        }
    }

    /// <summary>
    /// Accepting handles the result as a successful auth. It reads accountValidType from the
    /// WebProtocol_AccountAuth instance. bNewUser is set first so the mentee branch can open mentor
    /// registration.
    /// </summary>
    void MessageBoxCallback_NickName(bool bResult)
    {
        if (bResult)
        {
            PartyTrackHandler.SetEvent_PartyTrack(PartyTrackHandler.ePartyTrackKey.NickGachaInput);
            bNewUser = true;
            NetCallback_AccountAuth(0);
        }
    }

    /// <summary>
    /// Opening the server popup sets bIsChanging, which blocks touch-screen taps, and hides the
    /// touch screen and server button.
    /// </summary>
    public void OnClickServerSelect()
    {
        Singleton_PrefabUI<PopupUI_ServerSelect>.instance.OpenWindow(Callback_ServerSelect);
        bIsChanging = true;
        if (TouchScreen.activeSelf)
        {
            TouchScreen.SetActive(false);
        }
        if (BtServerSelect.activeSelf)
        {
            BtServerSelect.SetActive(false);
        }
    }

    /// <summary>
    /// Only a successful reply is handled; bIsCreated picks the existing-user or new-user path in
    /// Callback_ServerSelect.
    /// </summary>
    public void NetCallback_ExistID(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            WebProtocol_ExistID protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ExistID)) as WebProtocol_ExistID;
            Callback_ServerSelect(protocol.bIsCreated);
        }
    }

    /// <summary>
    /// An existing user is authenticated with an empty nickname; a new user gets the nickname popup
    /// and the loading text is cleared.
    /// </summary>
    void Callback_ServerSelect(bool bResult)
    {
        if (bResult)
        {
            // 기존 유저
            RequestAccountAuth(string.Empty);
        }
        else
        {
            // 신규 유저
            LoadingStep = eLoadingStep.None;
            Singleton_PrefabUI<PopupMessageBox_NickName>.instance.OpenWindow(MessageBoxCallback_NickName);
        }
    }

    void AckAuthGlobal(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            RequestExistID();
        }
    }

    /// <summary>
    /// When logged in to Facebook, the locale is fetched first and ExistID runs from its callback;
    /// otherwise ExistID runs directly.
    /// </summary>
    public void RequestExistID(bool bIsGuest = false)
    {
        LoadingStep = eLoadingStep.LoadingUserInfo;

        if (FacebookHandler.IsUsable && FB.IsLoggedIn)
        {
            // API 에 접속할 때 Locale 을 대신 얻는다
            FB.API("me?fields=locale", Facebook.HttpMethod.GET, CallbackLocale, null);
        }
        else
        {
            ExistID();
        }
    }

    /// <summary>
    /// Keeps the last two characters of a locale longer than two characters. Example: "ja_JP" has
    /// length 5, so Substring(3, 2) gives "JP". A shorter locale or a null result leaves Locale
    /// empty.
    /// </summary>
    void CallbackLocale(FBResult result)
    {
        FacebookHandler.instance.Locale = string.Empty;
        if (result != null)
        {
            var obj = SimpleJSON.JSON.Parse(result.Text);
            if (obj != null)
            {
                string locale = obj["locale"].Value;
                int nLength = locale.Length;
                if (nLength > 2)
                {
                    FacebookHandler.instance.Locale = locale.Substring(nLength - 2, 2);
                }
            }
        }
        ExistID();
    }

    /// <summary>
    /// If the ExistID protocol cannot be obtained, the ID and auth steps are skipped and the flow
    /// goes straight to the purchase check and initialising.
    /// </summary>
    public void ExistID()
    {
        WebProtocol_ExistID protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ExistID)) as WebProtocol_ExistID;

        if (null != protocol)
        {
            protocol.uniqueID = AccountInfo.UniqueIdentifier;
            protocol.Request(NetCallback_ExistID, NetCallback_ExistID);
        }
        else
        {
            OnSucceedLogin(0);
        }
    }

    void MessageBoxCallback_ExitGame(bool bResult)
    {
        if (bResult)
        {
            Application.Quit();
        }
    }

    /// <summary>
    /// Runs until the object is destroyed. Every 0.1 s it rebuilds the progress text from
    /// LoadingStep, and every 0.5 s it advances the dot count through 0, 1, 2, 3 and back to 0.
    /// Example: the LoadingUserInfo step with a count of 2 shows the "UserLoading" text followed by
    /// "..".
    /// </summary>
    IEnumerator DisplayLoadingStep()
    {
        while (true)
        {
            if (TimeCount < Time.time)
            {
                TimeCount = Time.time + 0.5f;

                dotCount++;
                if (dotCount > 3)
                {
                    dotCount = 0;
                }
            }

            string localizeKey = string.Empty;
            switch (LoadingStep)
            {
                case eLoadingStep.None: { break; }
                case eLoadingStep.ConnectingPatchServer: { localizeKey = "Connecting"; break; }
                case eLoadingStep.Patching: { break; }
                case eLoadingStep.Facebook: { localizeKey = string.Empty; break; }
                case eLoadingStep.LoadingUserInfo: { localizeKey = "UserLoading"; break; }
                case eLoadingStep.Initializing: { localizeKey = "Initializing"; break; }
            }

            string msg = string.Empty;
            if (!string.IsNullOrEmpty(localizeKey))
            {
                msg = Localization.Get(localizeKey);
            }

            string strDot = string.Empty;
            switch (dotCount)
            {
                case 1: { strDot = "."; break; }
                case 2: { strDot = ".."; break; }
                case 3: { strDot = "..."; break; }
            }

            // Steps without text leave the label unchanged instead of clearing it.
            if (!string.IsNullOrEmpty(msg))
            {
                SetProcessText(msg + strDot);
            }

            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// A tap is accepted only after the fade-in has finished, while touch is active and no change
    /// is already under way. It then authenticates as an existing user and hides the touch
    /// controls.
    /// </summary>
    public void OnClickTouchScreen()
    {
        if (bIsStarted && !bIsChanging && bActiveTouch)
        {
            bIsChanging = true;
            Callback_ServerSelect(true);
            if (TouchScreen.activeSelf)
            {
                TouchScreen.SetActive(false);
            }
            if (BtServerSelect.activeSelf)
            {
                BtServerSelect.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Escape asks to quit when no popup is open and otherwise passes the back key to the top
    /// popup. The first frame starts the fade-in, whose completion sets bIsStarted.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!Singleton_PrefabUI_Count.IsExistPopupObject)
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.
                    MessageBox(MessageBoxType.MBT_Both, Localization.Get("NoticeWantExitGame"), MessageBoxCallback_ExitGame, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            }
            else
            {
                Singleton_PrefabUI_Count.PressBackKeyLastPrefabUI();
            }
        }

        if (!bIsStartedFadeIn)
        {
            screenChanger.FadeIn(0.5f, CompletedFadeIn);

            bIsStartedFadeIn = true;
            return;
        }

        if (bIsPatching)
            return;

        // 웹페이지 열기 - 두번 하지 마라.
        if (bOpenWeb)
            return;
    }

    /// <summary>
    /// Stores the current server index. An account still at the Summon step is sent to the tutorial
    /// battle; any other step fades out to "Loading".
    /// </summary>
    void StartGameScene(bool bResult)
    {
        PlayerPrefs.SetInt("PrevServerIndex", WebProtocol.ServerIndex);
        if (Singleton<AccountInfo>.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.Summon)
        {
            RequestTutorial();
        }
        else
        {
            screenChanger.FadeOut(0.5f, CompletedFadeOut);
        }
    }

    /// <summary>
    /// The promotion popup opens only when StartLoadInfo returned at least one URL; either way the
    /// game scene is started afterwards.
    /// </summary>
    void DisplayPromotionView()
    {
        WebProtocol_StartLoadInfo protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StartLoadInfo)) as WebProtocol_StartLoadInfo;
        if (protocol.URLs.Count > 0)
        {
            Singleton_PrefabUI<PopupUI_Promotion>.instance.OpenWindow(StartGameScene);
        }
        else
        {
            StartGameScene(true);
        }
    }

    /// <summary>
    /// On resume, with Facebook initialised but not logged in, the login buttons are shown again.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == false && FacebookHandler.IsUsable && FB.IsInitialized && !FB.IsLoggedIn)
        {
            ActiveLoginObject(true);
        }
    }

    /// <summary>
    /// Reapplies the canvas background every 0.5 s until it is stopped by name in LoginCallback.
    /// </summary>
    IEnumerator SetCanvasColor()
    {
        while (true)
        {
            FacebookHandler.instance.ConfigureCanvasBG();

            yield return new WaitForSeconds(0.5f);
        }
    }
}
