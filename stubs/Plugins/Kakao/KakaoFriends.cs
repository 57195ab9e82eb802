// Stand-in for the Kakao SDK for Unity: KakaoFriends, the friend lists the SDK fills; nobody signs in, so they stay empty.
using System.Collections.Generic;

public class KakaoFriends
{
	public class Friend
	{
		public string userid = string.Empty;
		public string nickname = string.Empty;
	}

	static KakaoFriends instance;

	public static KakaoFriends Instance
	{
		get
		{
			if (instance == null)
				instance = new KakaoFriends();
			return instance;
		}
	}

	// Friends who play the game, and the others.
	public List<Friend> appFriends = new List<Friend>();
	public List<Friend> friends = new List<Friend>();
}
