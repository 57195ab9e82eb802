using UnityEngine;
using System;

// 친구(게임, 카카오/밴드, 길드원, 멘티) 한 명의 정보
public class FriendInfo
{
	// WebProtocol_FriendSendHeart.ReqFriendType 과 같은 순서
	public enum FriendType
	{
		Game = 0,
		KakaoOrBand,
		Guild,
		Mentee,
	}

	public string		UID					= string.Empty;
	public FriendType	Type;
	public string		TypeUserID			= string.Empty;		// 카카오/밴드 쪽 사용자 ID
	public string		NickName			= string.Empty;
	public int			Level;

	// 공유 용병
	public string		HeroUID				= string.Empty;
	public int			HeroResIdx;
	public int			HeroGrade;
	public int			HeroLevel;
	public int			HeroEnchant;
	public int			HeroTranscend;

	public string		LastLoginTime		= string.Empty;
	public string		LastHeartGiveTime	= string.Empty;		// 내가 하트를 준 시간
	public string		LastHeartToSendTime	= string.Empty;		// 하트를 받은 시간
	public string		LastStoryTakeTime	= string.Empty;
	public string		LastRelicTakeTime	= string.Empty;
	public string		LastTowerTakeTime	= string.Empty;

	public byte			ArenaRank;

	public bool Is2ndTranscend
	{
		get { return HeroTranscend >= 2; }
	}

	// 하트는 하루에 한 번: 준 적이 없거나 준 지 하루가 지났으면 보낼 수 있다.
	public bool IsAllowSendHeart
	{
		get
		{
			if (string.IsNullOrEmpty(LastHeartGiveTime))
				return true;

			DateTime dt;
			if (DateTime.TryParse(LastHeartGiveTime, out dt) == false)
				return false;

			TimeSpan ts = Singleton<AccountInfo>.instance.serverTime.Subtract(dt);
			return ts.Days >= 1;
		}
	}
}
