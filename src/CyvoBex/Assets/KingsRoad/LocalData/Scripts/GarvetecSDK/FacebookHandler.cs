using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

// 페이스북 연동 : 로그인/로그아웃, 게임을 하는 친구와 초대할 수 있는 친구, 친구 초대, 담벼락 글.
// 결과는 Target 에 알린다 : LoginCallback(bool), LogoutCallback(bool), SuccessLoadFacebookFriend(), OnCompleteInviteFriend(string).
public class FacebookHandler : Singleton<FacebookHandler> {
    private bool bLinkLogin = false;

    public static bool IsUsable
    {
        get
        {
            return true;
        }
    }

    public GameObject Target = null;

    // 페이스북 계정의 나라 (locale 의 끝 두 글자). 계정 확인 때 서버에 보낸다.
    public string Locale = string.Empty;

    // 게임을 하는 친구 (페이스북 ID, 친구)
    public Dictionary<string, FBFriend> FBAppFriends = new Dictionary<string, FBFriend>();

    // 초대할 수 있는 친구
    public List<FBFriend> FBInvitableFriends = new List<FBFriend>();

    protected override void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = this.gameObject.GetComponent<FacebookHandler>();
            DontDestroyOnLoad(this.gameObject);
        }
        else if (s_Instance != this)
        {
            Destroy(this);
        }
    }

    public override void Init()
    {
        bLinkLogin = false;
    }

    // 타이틀 화면의 배너와 캔버스 배경은 안드로이드 쪽이 그린다.
    public void SetBanner()
    {
        CallActivity("SetBanner");
    }

    public void ConfigureCanvasBG()
    {
        CallActivity("ConfigureCanvasBG");
    }

    private void CallActivity(string methodName)
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call(methodName);
    }

    // 앱 실행을 알린 뒤 계정 인증을 시작한다 (Target 의 InitAccount).
    public void ActivateApp()
    {
        if (FB.IsInitialized)
        {
            OnInitActivateApp();
            return;
        }

        FB.Init(OnInitActivateApp);
    }

    private void OnInitActivateApp()
    {
        FB.ActivateApp();

        if (Target != null)
        {
            Target.SendMessage("InitAccount");
        }
    }

    // 저장된 페이스북 세션으로 로그인한다. 세션이 없으면 LoginCallback(false).
    public void InitSDK()
    {
        bLinkLogin = false;
        Singleton_PrefabUI<WaitingIndicator>.instance.Open(0.5f);

        if (FB.IsInitialized)
        {
            OnInitComplete();
            return;
        }

        FB.Init(OnInitComplete);
    }

    private void OnInitComplete()
    {
        if (FB.IsLoggedIn)
        {
            SuccessLogin(FB.UserId);
        }
        else
        {
            FailedLogin();
        }
    }

    public void CallFBLogin(bool bInLinkLogin = false)
    {
        this.bLinkLogin = bInLinkLogin;
        if (FB.IsLoggedIn == true)
            return;
        Singleton_PrefabUI<WaitingIndicator>.instance.Open(0.5f);
        FB.Login("public_profile,user_friends", LoginResult);
    }

    private void LoginResult(FBResult result)
    {
        if (result == null || !string.IsNullOrEmpty(result.Error) || !FB.IsLoggedIn)
        {
            FailedLogin();
            return;
        }

        SuccessLogin(FB.UserId);
    }

    private void SuccessLogin(string UserID)
    {
        AccountInfo.UniqueIdentifier = UserID;
        AccountInfo.AuthType = AccountInfo.EAuthType.Facebook;
        EncryptedPlayerPrefs.SetString("UniqueIdentifier", AccountInfo.UniqueIdentifier);
        EncryptedPlayerPrefs.SetInt("AuthType", (int)AccountInfo.AuthType);

        if (bLinkLogin == false)
        {
            AckAccountRegister(0);
        }
        else
        {
            WebProtocol_AccountRegister protocol = (WebProtocol_AccountRegister)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AccountRegister));
            protocol.Request(new OnAckDelegate(AckAccountRegister), new OnAckDelegate(AckAccountRegister));
        }
    }

    private void FailedLogin()
    {
        Singleton_PrefabUI<WaitingIndicator>.instance.Close();
        if (Target != null)
        {
            Target.SendMessage("LoginCallback", false);
        }
    }

    private void AckAccountRegister(int iErrorCode)
    {
        if (iErrorCode == 0 || iErrorCode == 2008)
        {
            EncryptedPlayerPrefs.DeleteKey("LocalGuestUserKey");
            Singleton_PrefabUI<WaitingIndicator>.instance.Close();
            if (iErrorCode == 0)
            {
                if (Target != null)
                {
                    Target.SendMessage("LoginCallback", true);
                }
            }
            else
                ResetApplication(true);
        }
        else
        {
            FB.Logout();
            EncryptedPlayerPrefs.DeleteKey("UniqueIdentifier");
            EncryptedPlayerPrefs.DeleteKey("AuthType");
            FailedLogin();
        }
    }

    public void CallFBLogout()
    {
        FB.Logout();

        FBAppFriends.Clear();
        FBInvitableFriends.Clear();

        EncryptedPlayerPrefs.DeleteKey("UniqueIdentifier");
        EncryptedPlayerPrefs.DeleteKey("AuthType");

        if (Target != null)
        {
            Target.SendMessage("LogoutCallback", true);
        }
    }

    // 게임을 하는 친구와 초대할 수 있는 친구를 받는다. 다 받으면 Target 의 SuccessLoadFacebookFriend.
    public void GetAppFriendList()
    {
        FB.API("me/friends?fields=id,name,picture", Facebook.HttpMethod.GET, CallbackAppFriends, null);
    }

    private void CallbackAppFriends(FBResult result)
    {
        FBAppFriends.Clear();
        foreach (FBFriend friend in ReadFriends(result))
        {
            FBAppFriends[friend.id] = friend;
        }

        FB.API("me/invitable_friends?fields=id,name,picture", Facebook.HttpMethod.GET, CallbackInvitableFriends, null);
    }

    private void CallbackInvitableFriends(FBResult result)
    {
        FBInvitableFriends = ReadFriends(result);

        if (Target != null)
        {
            Target.SendMessage("SuccessLoadFacebookFriend");
        }
    }

    // 그래프 API 의 친구 목록 : {"data":[{"id":"..","name":"..","picture":{"data":{"url":".."}}}, ...]}
    private static List<FBFriend> ReadFriends(FBResult result)
    {
        List<FBFriend> friends = new List<FBFriend>();
        if (result == null || !string.IsNullOrEmpty(result.Error) || string.IsNullOrEmpty(result.Text))
            return friends;

        JSONNode data = JSON.Parse(result.Text)["data"];
        for (int i = 0; i < data.Count; i++)
        {
            FBFriend friend = new FBFriend();
            friend.id = data[i]["id"].Value;
            friend.nickname = data[i]["name"].Value;
            friend.profileImageUrl = data[i]["picture"]["data"]["url"].Value;
            friends.Add(friend);
        }

        return friends;
    }

    // 게임을 하는 친구의 페이스북 이름. 모르는 사용자면 빈 문자열.
    public string GetFacebookFriendName(string UserID)
    {
        FBFriend friend;
        if (string.IsNullOrEmpty(UserID) || !FBAppFriends.TryGetValue(UserID, out friend))
            return string.Empty;

        return friend.nickname;
    }

    // 초대할 수 있는 친구에게 초대를 보낸다. 보내지면 서버에 초대를 기록하고 Target 의 OnCompleteInviteFriend.
    public void CallFriendMessage(int index)
    {
        if (index < 0 || index >= FBInvitableFriends.Count)
            return;

        FBFriend friend = FBInvitableFriends[index];
        FB.AppRequest(Localization.Get("FacebookInviteMessage"), new string[] { friend.id }, delegate(FBResult result)
        {
            if (result == null || !string.IsNullOrEmpty(result.Error))
                return;

            WebProtocol_InviteKakaoFriend protocol = (WebProtocol_InviteKakaoFriend)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_InviteKakaoFriend));
            protocol.friendUserID = friend.id;
            protocol.Request(delegate(int iErrorCode)
            {
                if (iErrorCode == 0 && Target != null)
                {
                    Target.SendMessage("OnCompleteInviteFriend", friend.id);
                }
            });
        });
    }

    // 담벼락에 글과 그림을 올린다.
    public void DoImpressing(string strDesc, string imageURL)
    {
        FB.Feed(strDesc, imageURL, null);
    }

    // 결제 전에 서버의 결제 상태를 확인한다. bIsFailed : 결제가 되지 않았음을 알려 상태를 푼다. 결과는 callback(에러 코드).
    public void CheckBillingState(OnAckDelegate callback, bool bIsFailed = false)
    {
        WebProtocol_BillingState protocol = (WebProtocol_BillingState)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_BillingState));
        protocol.IsFailed = bIsFailed;
        protocol.Request(callback, callback);
    }

    private void ResetApplication(bool bResult)
    {
        Application.LoadLevel( 0 );
    }
}
