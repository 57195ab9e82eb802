using UnityEngine;
using System;

// 커뮤니티 게시판의 글 하나
public struct SPostInfo
{
	public int		PostID;
	public int		GroupIndex;
	public string	UserSeq;
	public string	UserLevel;
	public string	UserName;
	public int		UserGrade;		// GuildUserInfo.EGrade
	public int		HeroIndex;
	public string	PostMessage;
	public DateTime	PostDate;
	public int		LikeCount;
	public bool		IsBest;
}
