using UnityEngine;
using System.Collections.Generic;

// 내 길드(또는 조회한 길드)의 정보와 길드원 목록
public class GuildInfo
{
	public string	UID						= string.Empty;
	public string	Name					= string.Empty;
	public string	MarkIcon				= string.Empty;
	public string	Notice					= string.Empty;
	public string	BoardNotice				= string.Empty;
	public int		HeartCount;
	public long		gtdPoint;
	public int		trophy1;
	public int		trophy2;
	public int		trophy3;
	public int		trophy4;
	public int		trophy5;
	public int		trophy6;
	public int		Grade;
	public int		Ranking;
	public int		GuildMaxUserCount;
	public int		GuildRaidMaxJoinCount;
	public bool		AutoJoinFlag;

	// 길드 타워 보스
	public double	GuildBossHP;
	public double	GuildBossMaxHP;

	// 길드원 (User UID, 정보)
	public Dictionary<string, GuildUserInfo> userList = new Dictionary<string, GuildUserInfo>();

	public int GuildUserCount
	{
		get { return userList.Count; }
	}
}
