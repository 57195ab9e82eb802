// Stand-in for the Kakao SDK for Unity: KakaoResponseHandler, the callbacks the SDK answers through, and the last login callbacks handed to it.
public class KakaoResponseHandler
{
	public delegate void delegateInitComplete();
	public delegate void delegateTokens(string accessToken, string refreshToken);
	public delegate void delegateAuthorized(bool authorized);
	public delegate void delegateLoginComplete();
	public delegate void delegateLoginError(string status, string message);
	public delegate void delegateLocalUserComplete();
	public delegate void delegateLocalUserError(string status, string message);
	public delegate void delegateLogoutComplete();
	public delegate void delegateLogoutError(string status, string message);
	public delegate void delegateUnregisterComplete();
	public delegate void delegateUnregisterError(string status, string message);
	public delegate void delegateFriendsComplete();
	public delegate void delegateFriendsError(string status, string message);

	static KakaoResponseHandler instance;

	public static KakaoResponseHandler Instance
	{
		get
		{
			if (instance == null)
				instance = new KakaoResponseHandler();
			return instance;
		}
	}

	public delegateLoginComplete loginComplete;
	public delegateLoginError loginError;
}
