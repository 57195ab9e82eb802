using UnityEngine;

public class TwitterHandler : Singleton<TwitterHandler> {
    private bool bLinkLogin = false;

    public static bool IsUsable
    {
        get
        {
            return true;
        }
    }

    public bool IsLogined = false;

    public GameObject Target = null;

    protected override void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = this.gameObject.GetComponent<TwitterHandler>();
            DontDestroyOnLoad(this.gameObject);
        }
        else if (s_Instance != this)
        {
            Destroy(this);
        }
    }

    public void Init()
    {
        bLinkLogin = false;
    }

    public void Login()
    {
#if UNITY_ANDROID
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("TwitterLogin");
#endif
    }

    private void SuccessLogin(string UserID)
    {
        AccountInfo.UniqueIdentifier = UserID;
        AccountInfo.AuthType = AccountInfo.EAuthType.Twitter;
        EncryptedPlayerPrefs.SetString("UniqueIdentifier", AccountInfo.UniqueIdentifier);
        EncryptedPlayerPrefs.SetInt("AuthType", (int)AccountInfo.AuthType);

        IsLogined = true;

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

    private void FailedLogin(string ErrorMsg)
    {
        Singleton_PrefabUI<WaitingIndicator>.instance.Close();
        if (Target != null)
        {
            Target.SendMessage("LoginCallback", false);
        }
    }

    public void CallTWLogout()
    {
#if UNITY_ANDROID
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
        jo.Call("TwitterLogout");
#endif
    }

    public void SuccessLogout(string msg)
    {
        EncryptedPlayerPrefs.DeleteKey("UniqueIdentifier");
        EncryptedPlayerPrefs.DeleteKey("AuthType");

        IsLogined = false;

        Singleton_PrefabUI<WaitingIndicator>.instance.Close();

        if (Target != null)
        {
            Target.SendMessage("LogoutCallback", true);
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
            IsLogined = false;
            EncryptedPlayerPrefs.DeleteKey("UniqueIdentifier");
            EncryptedPlayerPrefs.DeleteKey("AuthType");
            FailedLogin("9999");
        }
    }

    public void CallTWLogin( bool bInLinkLogin = false)
    {
        this.bLinkLogin = bInLinkLogin;
        if (IsLogined == true)
            return;
        Singleton_PrefabUI<WaitingIndicator>.instance.Open(0.5f);
        Login();    
    }

    private void ResetApplication(bool bResult)
    {
        Application.LoadLevel( 0 );
    }
}
