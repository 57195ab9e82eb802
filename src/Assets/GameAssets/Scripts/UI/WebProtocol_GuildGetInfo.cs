/*
 * Loads one guild's details and then chains a member-list request before reporting the final
 * result. Request sends gInfo.UID. Ack_GetGuildInfo fills gInfo from "guild_info", collects member
 * ids from "enter_guild" into UserSeqList and calls Succeed. It then clears gInfo.userList and
 * hands gInfo and the id list to WebProtocol_GuildMemberInfo. When that request answers,
 * AckFriendMember closes the waiting indicator, disables this component, clears bIsRequesting and
 * calls tmpSucceed. gInfo must be assigned before Request.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_GuildGetInfo : WebProtocol
{
	public GuildInfo     gInfo;
	int				     StartCount;
	int				     GetLength = 15;
	List<string>	     UserSeqList = new List<string>();
	OnAckDelegate	     tmpSucceed;

	public WebProtocol_GuildGetInfo()
	{
		fWaitingIndicatorDelayTime = 0;
	}

	protected override void Reset()
	{
		UserSeqList.Clear();

		StartCount = 0;
		base.Reset();
	}
	
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
	}
	
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
        if (base.Request(InOnSucceed) == false)
            return false;

		// Only InOnSucceed goes to base.Request. InOnFailed is stored here and is the callback
		// AckFriendMember invokes with the member request's error code.
		tmpSucceed = InOnFailed;

		List<WebProtocol.Parameter>	Param = new List<WebProtocol.Parameter>();
		Param.Add(new WebProtocol.Parameter("guild_seq", gInfo.UID));
		Param.Add(new WebProtocol.Parameter("packet_type", "27"));
		StartCoroutine(httpPost(Param, Ack_GetGuildInfo));

        return true;
	}

	void Ack_GetGuildInfo(bool bError, string result)
	{
		base.Ack(bError, result);
		
		// A non-OK code returns before Succeed and before the member request is made.
		if (ErrorCode != ERROR_OK)
			return;

		// 길드 정보 파싱
		JSONNode	accounts = JsonData_Ack["guild_info"];
		if(accounts.Count > 0)
		{
			JSONNode user = accounts[0];

			if (Launch.LaunchConfig.IsWorldVersion())
				gInfo.UID = user["guild_seq"].Value;
			else
				gInfo.UID = user["uid"].Value;
			gInfo.Name = user["guildname"].Value;
			gInfo.MarkIcon = user["guildmark"].Value;
			gInfo.HeartCount = user["guildheart"].AsInt;
			gInfo.Notice = user["guildmessage"].Value;
			// gtdPoint is reset to 0 rather than read from the reply.
			gInfo.gtdPoint = 0;

			gInfo.trophy1 = user["trophy1"].AsInt;
			gInfo.trophy2 = user["trophy2"].AsInt;
			gInfo.trophy3 = user["trophy3"].AsInt;
			gInfo.trophy4 = user["trophy4"].AsInt;
			gInfo.trophy5 = user["trophy5"].AsInt;
			gInfo.trophy6 = user["trophy6"].AsInt;
			gInfo.Grade = user["guildgrade"].AsInt;
			gInfo.Ranking = user["guildranking"].AsInt;
			gInfo.GuildMaxUserCount = user["max_member"].AsInt;
			gInfo.GuildRaidMaxJoinCount = user["max_guild_raid_count"].AsInt;
			gInfo.AutoJoinFlag = (user["is_auto"].AsInt == 1);
		}

		// 마스터도 포함.
  		// enter_guild_count 개수만큼 보냄.
		JSONNode	waitUsers = JsonData_Ack["enter_guild"];
		// World builds take ids from "user_seq" and other builds from "memberaccountid"; these
		// become the ids sent to the member request.
		for (int i=0; i<waitUsers.Count; i++)
		{
			if (Launch.LaunchConfig.IsWorldVersion())
				UserSeqList.Add(waitUsers[i]["user_seq"].Value);
			else
				UserSeqList.Add(waitUsers[i]["memberaccountid"].Value);
		}

		Succeed(result);

		// The list is cleared only after Succeed, so anything Succeed triggers still sees the
		// previous members.
		gInfo.userList.Clear();

		WebProtocol_GuildMemberInfo protocol = (WebProtocol_GuildMemberInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildMemberInfo));
		if (protocol != null)
		{
			protocol.RefGInfo = gInfo;
			// The same List instance is handed over, not a copy; AckFriendMember clears it once
			// the member request answers.
			protocol.MemberSeqs = UserSeqList;
			// One handler serves both success and failure of the member request.
			protocol.Request(AckFriendMember, AckFriendMember);
		}

	}
    void AckFriendMember(int iErrorCode)
    {
		UserSeqList.Clear();
		Singleton_PrefabUI<WaitingIndicator>.instance.Close();
		this.enabled = false;
		bIsRequesting = false;
		tmpSucceed(iErrorCode);
    }
}
