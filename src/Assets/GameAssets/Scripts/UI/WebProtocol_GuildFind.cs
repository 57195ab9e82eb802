/*
 * Searches guilds by name and keeps the results in findGuilds, ordered by rank. Request posts
 * guildName. Ack_FindGuild clears findGuilds, parses each "search_guild" entry into an
 * SFindGuildInfo and sorts them before calling Succeed, so callbacks see the sorted list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_GuildFind : WebProtocol
{
	public struct SFindGuildInfo
	{
		public string UID;
		public string Name;
		public string IconName;
		public long GtdPoint;
		public int UserCount;
		public int MaxUserCount;
		public bool IsAutoJoinFlag;
		public int Rank;
	}

	string				GuildName;

	public string guildName
	{
		get { return GuildName; }
		set { GuildName = value; }
	}

	List<SFindGuildInfo>		FindGuilds = new List<SFindGuildInfo>();
	public List<SFindGuildInfo> findGuilds { get { return FindGuilds; } }

	protected override void Reset()
	{
		base.Reset();
	}
	
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
	}
	
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (base.Request(InOnSucceed, InOnFailed) == false)
			return false;

		List<WebProtocol.Parameter>	Param = new List<WebProtocol.Parameter>();

		Param.Add(new WebProtocol.Parameter("guild_name", guildName));
		Param.Add(new WebProtocol.Parameter("packet_type", "36"));

		StartCoroutine(httpPost(Param, Ack_FindGuild));
		
		return true;
	}

	void Ack_FindGuild(bool bError, string result)
	{
		Ack(bError, result);

		// On a non-OK code it returns without calling Succeed, and findGuilds still holds the
		// previous search.
		if (ErrorCode != ERROR_OK)
			return;

		findGuilds.Clear();

		JSONNode	accounts = JsonData_Ack["search_guild"];
		for (int i=0; i<accounts.Count; i++)
		{
			JSONNode user = accounts[i];
			SFindGuildInfo	guild;

			guild = new SFindGuildInfo();
			if (Launch.LaunchConfig.IsWorldVersion())
				guild.UID = user["guild_seq"].Value;
			else
				guild.UID = user["uid"].Value;

			guild.Name = user["guildname"].Value;
			guild.IconName = user["guildmark"].Value;
			// The double is cast to long, so any fraction is dropped.
			guild.GtdPoint = (long)user["gtdpoint"].AsDouble;
			guild.UserCount = user["count"].AsInt;
			guild.MaxUserCount = user["max_member"].AsInt;
			// Only an is_auto of exactly 1 counts as auto-join; any other value, including a
			// missing one, gives false.
			guild.IsAutoJoinFlag = (user["is_auto"].AsInt == 1);
			guild.Rank = user["rank"].AsInt;

			findGuilds.Add(guild);
		}

		findGuilds.Sort(GuildRankSortDelegate);

		Succeed(result);
	}

	/// <summary>
	/// Sorts by ascending Rank, treats 0 as unranked and places it after every ranked guild, and
	/// breaks ties with string.Compare on Name. For example, ranks 3, 0, 1 sort as 1, 3, 0:
	/// comparing 3 with 0 returns -1 because rhs is 0.
	/// </summary>
	int GuildRankSortDelegate(SFindGuildInfo lhs, SFindGuildInfo rhs)
	{
		if (lhs.Rank > rhs.Rank)
		{
			if (rhs.Rank == 0)	return -1;
			return 1;
		}
		else if (lhs.Rank < rhs.Rank)
		{
			if (lhs.Rank == 0)	return 1;
			return -1;
		}

		return string.Compare(lhs.Name, rhs.Name);
	}
}
