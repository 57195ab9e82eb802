// Stand-in for the Kakao SDK for Unity (KakaoNativeExtension): it initializes and signs nobody in; no token is valid, a login ends in its error callback, the friend lists come back empty.
using System.Collections.Generic;

public class KakaoNativeExtension
{
	const string NotLoggedIn = "-1";

	static KakaoNativeExtension instance;

	public static KakaoNativeExtension Instance
	{
		get
		{
			if (instance == null)
				instance = new KakaoNativeExtension();
			return instance;
		}
	}

	string accessToken = string.Empty;
	string refreshToken = string.Empty;

	// The last alert the SDK was asked to show.
	public string AlertMessage { get; private set; }

	public void Init(KakaoResponseHandler.delegateInitComplete initComplete, KakaoResponseHandler.delegateTokens tokens)
	{
		if (initComplete != null)
			initComplete();
	}

	public void Authorized(KakaoResponseHandler.delegateAuthorized authorized)
	{
		if (authorized != null)
			authorized(hasValidTokenCache());
	}

	public void updateTokenCache(string accessToken, string refreshToken)
	{
		this.accessToken = accessToken ?? string.Empty;
		this.refreshToken = refreshToken ?? string.Empty;
	}

	// Only a login hands out tokens, and nobody logs in here.
	public bool hasValidTokenCache()
	{
		return false;
	}

	public void ShowAlertMessage(string message)
	{
		AlertMessage = message;
	}

	public void Login(KakaoResponseHandler.delegateLoginComplete complete, KakaoResponseHandler.delegateLoginError error)
	{
		if (error != null)
			error(NotLoggedIn, "not logged in");
	}

	public void LoginWithWebview(KakaoResponseHandler.delegateLoginComplete complete, KakaoResponseHandler.delegateLoginError error)
	{
		Login(complete, error);
	}

	public void LocalUser(KakaoResponseHandler.delegateLocalUserComplete complete, KakaoResponseHandler.delegateLocalUserError error)
	{
		if (error != null)
			error(NotLoggedIn, "not logged in");
	}

	public void Logout(KakaoResponseHandler.delegateLogoutComplete complete, KakaoResponseHandler.delegateLogoutError error)
	{
		accessToken = string.Empty;
		refreshToken = string.Empty;
		if (complete != null)
			complete();
	}

	public void Unregister(KakaoResponseHandler.delegateUnregisterComplete complete, KakaoResponseHandler.delegateUnregisterError error)
	{
		if (error != null)
			error(NotLoggedIn, "not logged in");
	}

	public void Friends(KakaoResponseHandler.delegateFriendsComplete complete, KakaoResponseHandler.delegateFriendsError error)
	{
		KakaoFriends.Instance.appFriends.Clear();
		KakaoFriends.Instance.friends.Clear();
		if (complete != null)
			complete();
	}
}
