// Stand-in for the Kakao SDK for Unity: KakaoLocalUser, the signed-in user's profile; nobody signs in, so it stays blank.
public class KakaoLocalUser
{
	static KakaoLocalUser instance;

	public static KakaoLocalUser Instance
	{
		get
		{
			if (instance == null)
				instance = new KakaoLocalUser();
			return instance;
		}
	}

	public string nickName = string.Empty;
	public string hashedTalkUserId = string.Empty;
	public string userId = string.Empty;
	public string profileImageUrl = string.Empty;
	public string countryIso = string.Empty;
	public bool messageBlocked = false;
}
