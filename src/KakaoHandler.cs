/*
 * Wraps the native messenger SDK exposed through KakaoNativeExtension as a singleton that survives
 * scene loads. Request methods pass private callbacks to the native layer, and those callbacks
 * report results by SendMessage to the GameObject held in target (its "KakaoResult_..." methods)
 * or show a confirm popup whose callback reloads scene 0. Init records whether the messenger
 * package is installed, and Request_Login uses that to choose app login or web-view login. SDK
 * init completion triggers authorization, and both authorization and token results update
 * bAuthorized. The friends callback caches friends by user id, and IsRefreshTimeFriends tells when
 * that cache is over ten minutes old.
 */
using UnityEngine;
using System.Collections.Generic;

public class KakaoHandler : Singleton<KakaoHandler>
{
    bool isInitKakao = false;
    private GameObject Target;
	private bool bIsExistKakaoTalk = true;

    public bool IsInitKakao
    {
        get { return isInitKakao; }
    }

	private static bool isGuest = false;
    public static bool IsGuest
    {
        set { isGuest = value; }
    }

    /// <summary>
    /// Both usability checks always report false, whatever the guest or init state.
    /// </summary>
    public static bool IsUsableIgnoreGuest
    {
        get { return false; }
    }

    public static bool IsUsable
    {
        get { return false; }
    }

    /// <summary>
    /// Keyed by userid and rebuilt on every successful friends request, with app friends added
    /// before the other friends; a userid repeated across both lists makes Dictionary.Add throw.
    /// </summary>
    private Dictionary<string,KakaoFriends.Friend> DicFriends = new Dictionary<string, KakaoFriends.Friend>();

    private System.DateTime RefreshFriendTime;

    /// <summary>
    /// Resets guest, cached friends and authorization, but leaves isInitKakao, target and the
    /// refresh time unchanged.
    /// </summary>
    public void Clear()
    {
        isGuest = false;
        DicFriends.Clear();
        bAuthorized = false;
    }


    public GameObject target
    {
        get { return Target; }
        set { Target = value; }
    }

    public System.DateTime refreshFriendTime
    {
        set { RefreshFriendTime = value; }
    }


    /// <summary>
    /// The first instance registers itself and is kept across scene loads; any later duplicate
    /// removes only this component, not its GameObject.
    /// </summary>
    protected override void Awake()
    {
        if (Singleton<KakaoHandler>.s_Instance == null)
		{
			Singleton<KakaoHandler>.s_Instance = gameObject.GetComponent<KakaoHandler>();
			DontDestroyOnLoad(gameObject);
		}
		else if (Singleton<KakaoHandler>.s_Instance != this)
		{
            Destroy(this);
		}
    }


    /// <summary>
    /// Stamps the friend refresh time to now, so IsRefreshTimeFriends stays false for the next 600
    /// s.
    /// </summary>
    public override void Init()
    {
        CheckInstalledKakaoTalk();
        RefreshFriendTime = System.DateTime.Now;
    }

    public void Dummy()
    { }

    /// <summary>
    /// Uses Android JNI to call IsExistPackage on the current Unity activity, so it only runs on
    /// Android; the result picks the login path.
    /// </summary>
    public void CheckInstalledKakaoTalk()
    {
        AndroidJavaClass cls = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject obj = cls.GetStatic<AndroidJavaObject>("currentActivity");

		bIsExistKakaoTalk = obj.Call<bool>("IsExistPackage","com.kakao.talk");
    }

    /// <summary>
    /// Example: code "E1" and message "bad" produce "Error Code : E1\nError Message : bad"; with
    /// both null, an empty alert is shown.
    /// </summary>
    protected void showAlertErrorMessage(string code, string message)
    {
        string strMessage = string.Empty;

        if (code != null)
        {
            strMessage += "Error Code : " + code;
        }

        if (message != null)
        {
            strMessage += "\n";
            strMessage += "Error Message : " + message;
        }

        KakaoNativeExtension.Instance.ShowAlertMessage(strMessage);
    }

    //KakaoUserID로 알 수 있는 카카오친구만 들어있음.
    public KakaoFriends.Friend GetKakaoFriend(string KakaoUserID)
    {
        // Null or empty ids and ids absent from the cache return null.
        if (string.IsNullOrEmpty(KakaoUserID))
        {
            return null;
        }

        if(DicFriends.ContainsKey(KakaoUserID))
        {
            return DicFriends[KakaoUserID];
        }

        return null;
    }

    void Start() { }

    #region User request
    public void Init_Kakako()
    {
        KakaoNativeExtension.Instance.Init(new KakaoResponseHandler.delegateInitComplete(onInitComplete), new KakaoResponseHandler.delegateTokens(onTokens));
        // Set as soon as init is requested, not when it completes.
        isInitKakao = true;
    }

    public void Authorized()
    {
        KakaoNativeExtension.Instance.Authorized(new KakaoResponseHandler.delegateAuthorized(onAuthorized));
    }

    bool bAuthorized;
    private void onAuthorized(bool _authorized)
    {
        // Only a target named TitleController is told about authorization; bAuthorized is updated
        // for any target.
        if (target != null && target.name == "TitleController")
        {
            target.SendMessage("KakaoResult_Authorized", _authorized);
        }

        bAuthorized = _authorized;
    }

    private void onInitComplete()
    {
        KakaoNativeExtension.Instance.Authorized(new KakaoResponseHandler.delegateAuthorized(onAuthorized));
    }

    private void onTokens(string accessToken, string refreshToken)
    {
        KakaoNativeExtension.Instance.updateTokenCache(accessToken, refreshToken);

        // With a valid token cache the user counts as authorized. Otherwise the GameClient is
        // deleted and an expired-session popup is shown, and confirming it returns to scene 0.
        if (KakaoNativeExtension.Instance.hasValidTokenCache())
        {
            if (target != null && target.name == "TitleController")
            {
                target.SendMessage("KakaoResult_Authorized", true);
            }

            bAuthorized = true;
        }
        else
        {
            GameClient.ForceDelete();
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ExpireSession"), MessageBoxCallback_KakaoError, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
        }
    }


    public void Request_Login()
    {
        // When the package check found the messenger installed, login goes through the app;
        // otherwise it uses the web view, and the callbacks are also stored on
        // KakaoResponseHandler.
        if (bIsExistKakaoTalk == true)
        {
            KakaoNativeExtension.Instance.Login(new KakaoResponseHandler.delegateLoginComplete(onLoginComplete), new KakaoResponseHandler.delegateLoginError(onLoginError));
        }
        else
        {  // ID - Pass 로그인
            KakaoResponseHandler.Instance.loginComplete = new KakaoResponseHandler.delegateLoginComplete(onLoginComplete);
            KakaoResponseHandler.Instance.loginError = new KakaoResponseHandler.delegateLoginError(onLoginError);
            KakaoNativeExtension.Instance.LoginWithWebview(new KakaoResponseHandler.delegateLoginComplete(onLoginComplete), new KakaoResponseHandler.delegateLoginError(onLoginError));
        }
    }

    private void onLoginComplete()
    {
        if (target != null)
        {
            target.SendMessage("KakaoResult_Login", true);
        }
    }

    private void onLoginError(string status, string message)
    {
        showAlertErrorMessage(status, message);

        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("KakaoErrorLogin"), MessageBoxCallback_KakaoError, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
    }

    public void Request_LocalUser()
    {
        KakaoNativeExtension.Instance.LocalUser(new KakaoResponseHandler.delegateLocalUserComplete(onLocalUserComplete), new KakaoResponseHandler.delegateLocalUserError(onLocalUserError));
    }

    /// <summary>
    /// Reads the local user's profile fields and then reports success to target through
    /// KakaoResult_LocalUserInfo.
    /// </summary>
    private void onLocalUserComplete()
    {
        string KakaoNick = KakaoLocalUser.Instance.nickName;
        string KakaoID = KakaoLocalUser.Instance.hashedTalkUserId;
        string GiveKakaoID = KakaoLocalUser.Instance.userId;
        string prfImageUrl = KakaoLocalUser.Instance.profileImageUrl;
        string countryIso = KakaoLocalUser.Instance.countryIso;
        bool isMsgBlocked = KakaoLocalUser.Instance.messageBlocked;

        string strMessage = string.Empty;

        if (KakaoNick != null && KakaoNick.Length > 0)
        {
            strMessage += "nickName : ";
            strMessage += KakaoNick;
            strMessage += "\n";
        }
        if (KakaoID != null && KakaoID.Length > 0)
        {
            strMessage += "hashedTalkUserId :";
            strMessage += KakaoID;
            strMessage += "\n";
        }
        if (GiveKakaoID != null && GiveKakaoID.Length > 0)
        {
            strMessage += "userId :";
            strMessage += GiveKakaoID;
            strMessage += "\n";
        }
        if (prfImageUrl != null && prfImageUrl.Length > 0)
        {
            strMessage += "profileImageUrl :";
            strMessage += prfImageUrl;
            strMessage += "\n";
        }
        if (countryIso != null && countryIso.Length > 0)
        {
            strMessage += "countryIso :";
            strMessage += countryIso;
            strMessage += "\n";
        }

        strMessage += isMsgBlocked ? "true" : "false";

        if (target != null)
        {
            target.SendMessage("KakaoResult_LocalUserInfo", true);
        }
    }

    private void onLocalUserError(string status, string message)
    {
        showAlertErrorMessage(status, message);

        // The error popup is only shown while the user is not yet authorized; the alert above is
        // shown either way.
        if (bAuthorized == false)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("KakaoErrorUserInfo"), MessageBoxCallback_KakaoError, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
        }
    }

    public void Request_Logout()
    {
		// Each logout or unregister request opens the waiting indicator, and both its success and
		// error callbacks close it before notifying target.
		Singleton_PrefabUI<WaitingIndicator>.instance.Open(0.5f);
        KakaoNativeExtension.Instance.Logout(new KakaoResponseHandler.delegateLogoutComplete(onLogoutComplete), new KakaoResponseHandler.delegateLogoutError(onLogoutError));
    }

    public void Request_MemberLeave()
    {
		Singleton_PrefabUI<WaitingIndicator>.instance.Open(0.5f);
        KakaoNativeExtension.Instance.Unregister(new KakaoResponseHandler.delegateUnregisterComplete(onUnregisterComplete), new KakaoResponseHandler.delegateUnregisterError(onUnregisterError));
    }

    private void onLogoutComplete()
    {
		Singleton_PrefabUI<WaitingIndicator>.instance.Close();

        if (target != null)
        {
            target.SendMessage("KakaoResult_Logout", true);
        }
    }

    private void onLogoutError(string status, string message)
    {
		Singleton_PrefabUI<WaitingIndicator>.instance.Close();

        if (target != null)
        {
            target.SendMessage("KakaoResult_Logout", false);
        }
    }

    /// <summary>
    /// Quits the application whatever the popup result.
    /// </summary>
    private void MessageBoxCallback_UnregisterComplete(bool bResult)
    {
        Application.Quit();
    }

    private void onUnregisterComplete()
    {
		Singleton_PrefabUI<WaitingIndicator>.instance.Close();

        if (target != null)
        {
            target.SendMessage("KakaoResult_Unregister", true);
        }
    }

    private void onUnregisterError(string status, string message)
    {
		Singleton_PrefabUI<WaitingIndicator>.instance.Close();

        if (target != null)
        {
            target.SendMessage("KakaoResult_Unregister", false);
        }
    }

    #endregion

    /// <summary>
    /// Example: 601 s since the last refresh returns true, and exactly 600 s returns false.
    /// </summary>
    public bool IsRefreshTimeFriends()
    {
        System.TimeSpan ts = System.DateTime.Now.Subtract(RefreshFriendTime);
        if (ts.TotalSeconds > 600)
            return true;

        return false;
    }

    public void Request_Friends()
    {
        KakaoNativeExtension.Instance.Friends(new KakaoResponseHandler.delegateFriendsComplete(onFriendsComplete), new KakaoResponseHandler.delegateFriendsError(onFriendsError));
    }

    private void onFriendsComplete()
    {
        // Clearing first drops friends who are no longer returned; the refresh time is updated
        // only after target has been notified.
        DicFriends.Clear();

        for (int i = 0; i < KakaoFriends.Instance.appFriends.Count; i++)
        {
            DicFriends.Add(KakaoFriends.Instance.appFriends[i].userid, KakaoFriends.Instance.appFriends[i]);
        }
        for (int i = 0; i < KakaoFriends.Instance.friends.Count; i++)
        {
            DicFriends.Add(KakaoFriends.Instance.friends[i].userid, KakaoFriends.Instance.friends[i]);
        }

        if (target != null)
        {
            target.SendMessage("KakaoResult_FriendsInfo", true);
        }

        RefreshFriendTime = System.DateTime.Now;
    }

    private void onFriendsError(string status, string message)
    {
        if (target != null)
        {
            target.SendMessage("KakaoResult_FriendsInfo", false);
        }
        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("KakaoErrorFriends"), MessageBoxCallback_KakaoError, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
    }

    /// <summary>
    /// Loads scene index 0 regardless of the button result.
    /// </summary>
    void MessageBoxCallback_KakaoError(bool bResult)
    {
        //타이틀화면으로~!
        Application.LoadLevel(0);
    }
}
