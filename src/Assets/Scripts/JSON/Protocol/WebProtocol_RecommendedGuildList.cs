/*
 * Requests the recommended guild list from the web server, parses each guild entry in the reply,
 * sorts the guilds by rank and hands them one by one to the caller's GuildInfoDele callback.
 * Callers set isAutoJoinFlag and GuildInfoDele before Request. Request posts the packet, and
 * Ack_GuildList runs when the reply arrives. A parsed reply also stamps AccountInfo's
 * recommended-list refresh time with the current time.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleJSON;

public class WebProtocol_RecommendedGuildList : WebProtocol
{
    private const int MAX_DEFINE_GUILD_COUNT	= 15;//추천 길드 가져올 개수 15개로 고정

    /// <summary>
    /// Receives one guild's fields per call, in sorted order; this callback is the only way the
    /// parsed results leave the class.
    /// </summary>
    public delegate void SetGuildDelegate(string InUID, int MemberCount, int MaxMemberCount, bool bIsAutoJoinFlag, string InName, string InIconName, int InRank, long InPoint);
    public SetGuildDelegate GuildInfoDele = null;

    public bool isAutoJoinFlag = false;
    //--------------------------------------------------//
	public WebProtocol_RecommendedGuildList()
	{
		
	}

    protected override void Reset()
    {
        base.Reset();
    }

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (!base.Request(InOnSucceed, InOnFailed))
            return false;

        List<Parameter> parameterList = new List<Parameter>();

        parameterList.Add(new Parameter("packet_type", ((int)eWeb_PACKET.GUILD_REC_GET_LIST).ToString()));

        if (isAutoJoinFlag == true)
            parameterList.Add(new Parameter("is_auto", "1"));
        else
            parameterList.Add(new Parameter("is_auto", "0"));

        StartCoroutine(httpPost(parameterList, Ack_GuildList));
        return true;
    }

    void Ack_GuildList(bool bError, string result)
    {
        base.Ack(bError, result);

        // With a nonzero error code or no callback, the reply is not parsed and the refresh time
        // stays unchanged, but Succeed is still called.
        if (ErrorCode != 0 || GuildInfoDele == null)
        {
            Succeed(result);
            return;
        }

        Singleton<AccountInfo>.instance.RefreshRecGuildListTime = DateTime.Now;

        List<SRecGuildInfo> guildList = new List<SRecGuildInfo>();
        JSONNode Condition = JsonData_Ack["search_guild_list"];
        for (int i = 0; i < Condition.Count; ++i)
        {
            JSONNode unit = Condition[i];

            SRecGuildInfo rec_guildinfo = new SRecGuildInfo();
            // World builds read the guild id from guild_seq; other builds read it from uid.
            if (Launch.LaunchConfig.IsWorldVersion())
            {
                rec_guildinfo.UID = unit["guild_seq"].Value;
            }
            else
            {
                rec_guildinfo.UID = unit["uid"].Value;
            }
            
            rec_guildinfo.IconName = unit["guildmark"].Value;
            rec_guildinfo.IsAutoJoinFlag = unit["is_auto"].AsInt == 1 ? true : false;
            rec_guildinfo.MaxUserCount = unit["max_member"].AsInt;
            // The point is read as a double and truncated, so 1234.9 becomes 1234.
            rec_guildinfo.GtdPoint = (long)unit["point"].AsDouble;
            rec_guildinfo.Name = unit["guildname"].Value;
            rec_guildinfo.UserCount = unit["member_count"].AsInt;
            rec_guildinfo.Rank = unit["rank"].AsInt;

            guildList.Add(rec_guildinfo);
        }

        //랭킹순으로 리스트 정렬
        guildList.Sort(GuildRankSortDelegate);

        for (int i = 0; i < guildList.Count; ++i)
        {
            GuildInfoDele.Invoke(guildList[i].UID, guildList[i].UserCount, guildList[i].MaxUserCount, guildList[i].IsAutoJoinFlag, guildList[i].Name, guildList[i].IconName, guildList[i].Rank, guildList[i].GtdPoint);
        }

        Succeed(result);
    }

    /// <summary>
    /// Orders guilds by ascending rank with rank 0 placed last, and breaks ties by name through
    /// String.Compare; for ranks 3, 0 and 1 the order becomes 1, 3, 0.
    /// </summary>
    int GuildRankSortDelegate(SRecGuildInfo lhs, SRecGuildInfo rhs)
    {
        if (lhs.Rank > rhs.Rank)
        {
            if (rhs.Rank == 0)
                return -1;

            return 1;
        }
        else if (lhs.Rank < rhs.Rank)
        {
            if (lhs.Rank == 0)
                return 1;

            return -1;
        }

        return String.Compare(lhs.Name, rhs.Name);
    }

    public struct SRecGuildInfo
    {
        public string UID;
        public string Name;
        public string IconName;
        public long GtdPoint;
        public int UserCount;
        public int MaxUserCount;
        public bool IsAutoJoinFlag;
        public int Rank;
    };
}
