using UnityEngine;

// 랭킹 목록의 사용자 한 명
public class UserRankInfo
{
	public string	UID				= string.Empty;
	public string	NickName		= string.Empty;
	public int		Level;
	public int		ResIndex;		// 대표 용병
	public int		Point;
	public int		Rank;
	public int		RankPer;		// 순위 퍼센트
	public byte		ArenaGrade;
	public bool		bIsGuild;
}
