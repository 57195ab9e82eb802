using UnityEngine;

// 길드원 한 명의 정보
public class GuildUserInfo
{
	// 서버의 membergrade 값. 등급이 높을수록 작다 (Normal 미만이면 임명 권한).
	public enum EGrade
	{
		Master = 1,		// 길드장
		Elder,			// 중재
		Normal,			// 길드원
	}

	public FriendInfo	fInfo;
	public EGrade		GuildGrade			= EGrade.Normal;
	public int			GiveHeartCount;
	public int			GtdPoint;
	public int			GuildRaidJoinCount;
	public string		LastConnectTime		= string.Empty;
}
