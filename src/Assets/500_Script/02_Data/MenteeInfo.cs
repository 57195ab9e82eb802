using UnityEngine;

// 멘티, 멘티 신청자 한 명의 정보
public class MenteeInfo
{
	// 서버의 mentee_type 값
	public enum MenteeType
	{
		Applicant = 0,
		Mentee = 1,
	}

	// 받을 수 있는 멘티 수 (넘으면 서버도 MaxMenteeList 로 거절한다)
	public const int MaxMenteeCount = 10;

	public string		UID					= string.Empty;
	public MenteeType	Type;
	public string		NickName			= string.Empty;
	public int			Level;
	public int			HeroResIdx;
	public string		LastLoginTime		= string.Empty;
	public string		LastHeartGiveTime	= string.Empty;
}
