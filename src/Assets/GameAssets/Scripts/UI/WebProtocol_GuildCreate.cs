/*
 * Creates a guild on the server and, on success, rebuilds the local guild state with the current
 * account as its only member. Request posts name, mark and notice. Ack_GuildMake runs the
 * overridden Ack and then fills the shared AccountInfo.Guild from the first "guild_make" entry. It
 * then resets the account's guild fields, inserts the creator as Master, subtracts 50000 from the
 * cached gold and stamps RefreshGuildInfoTime. guildName, guildMark and guildNotice must be set
 * before Request.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_GuildCreate : WebProtocol
{
	string				GuildName;
	string				GuildMark;
	string				GuildNotice;

	public string guildName
	{
		get { return GuildName; }
		set { GuildName = value; }
	}
	public string guildMark
	{
		get { return GuildMark; }
		set { GuildMark = value; }
	}
	public string guildNotice
	{
		get { return GuildNotice; }
		set { GuildNotice = value; }
	}
	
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
	
		Param.Add(new WebProtocol.Parameter("guild_name", GuildName));
		Param.Add(new WebProtocol.Parameter("guild_mark", GuildMark));
		Param.Add(new WebProtocol.Parameter("guild_message", GuildNotice));
		Param.Add(new WebProtocol.Parameter("packet_type", "28"));
		
		StartCoroutine(httpPost(Param, Ack_GuildMake));
		
		return true;
	}


	void Ack_GuildMake(bool bError, string result)
	{
		Ack(bError, result);

		if(ErrorCode != ERROR_OK)
		{
			Succeed(result);
			return;
		}
		
		GuildInfo		clsGuildInfo = Singleton<AccountInfo>.instance.Guild;
		// The member list is cleared before parsing, so members of any earlier guild do not
		// remain.
		clsGuildInfo.userList.Clear();
		// 길드 정보 파싱
		JSONNode	accounts = JsonData_Ack["guild_make"];
		// If "guild_make" is empty, the guild fields keep their old values, and the steps after
		// this block still run with them.
		if (accounts.Count > 0)
		{
			JSONNode	user = accounts[0];

			if(Launch.LaunchConfig.IsWorldVersion())
				clsGuildInfo.UID = user["guild_seq"].Value;
			else
				clsGuildInfo.UID = user["uid"].Value;

			clsGuildInfo.Name = user["guildname"].Value;
			clsGuildInfo.MarkIcon = user["guildmark"].Value;
			clsGuildInfo.HeartCount = user["guildheart"].AsInt;
			clsGuildInfo.Notice = user["guildmessage"].Value;
			// gtdpoint is read as a double and cast to long, which truncates toward zero; for
			// example, 12.9 becomes 12.
			clsGuildInfo.gtdPoint = (long)user["gtdpoint"].AsDouble;

			clsGuildInfo.trophy1 = user["trophy1"].AsInt;
			clsGuildInfo.trophy2 = user["trophy2"].AsInt;
			clsGuildInfo.trophy3 = user["trophy3"].AsInt;
			clsGuildInfo.trophy4 = user["trophy4"].AsInt;
			clsGuildInfo.trophy5 = user["trophy5"].AsInt;
			clsGuildInfo.trophy6 = user["trophy6"].AsInt;
			clsGuildInfo.Grade = user["trophy6"].AsInt;
			clsGuildInfo.Ranking = user["guildranking"].AsInt;
			clsGuildInfo.GuildMaxUserCount = user["max_member"].AsInt;
			// A missing or empty max_guild_raid_count is stored as 0.
			if (string.IsNullOrEmpty((string)user["max_guild_raid_count"]))
				clsGuildInfo.GuildRaidMaxJoinCount = 0;
			else
				clsGuildInfo.GuildRaidMaxJoinCount = user["max_guild_raid_count"].AsInt;
			clsGuildInfo.AutoJoinFlag = false;
		}

		// The account's guild id is copied from clsGuildInfo.UID, so it matches the key read above
		// for this build.
		Singleton<AccountInfo>.instance.Account.Guild_ID = clsGuildInfo.UID;
		Singleton<AccountInfo>.instance.Account.Guild_MyGrade = GuildUserInfo.EGrade.Master;
		Singleton<AccountInfo>.instance.Account.Guild_GiveHeartCount = "0";
		Singleton<AccountInfo>.instance.Account.Guild_CoolTimeGiveHeart = string.Empty;
		Singleton<AccountInfo>.instance.Account.Guild_TowerDefensePlayNum = "0";
		Singleton<AccountInfo>.instance.Account.Guild_TowerDefenseScore = "0";

		// 마스터는 멤버리스트에 넣어둔다
		GuildUserInfo myGuildUser = new GuildUserInfo();
		if (myGuildUser.fInfo == null)
			myGuildUser.fInfo = new FriendInfo();

		// The creator's entry is built from local account data, not from the reply. Level goes
		// through int.Parse, so Account.Level must hold a valid integer string.
		myGuildUser.fInfo.UID = Singleton<AccountInfo>.instance.Account.UID;
		myGuildUser.fInfo.NickName = Singleton<AccountInfo>.instance.Account.NickName;
		myGuildUser.fInfo.Level = int.Parse(Singleton<AccountInfo>.instance.Account.Level);
		myGuildUser.fInfo.ArenaRank = Singleton<AccountInfo>.instance.Account.ArenaRankGrade;
		myGuildUser.GiveHeartCount = 0;
		// The timestamp is server time in "yyyy-MM-dd HH:mm:ss", the same format the
		// heart-donation cooldown uses.
		myGuildUser.LastConnectTime = Singleton<AccountInfo>.instance.serverTime.ToString("yyyy-MM-dd HH:mm:ss");
		myGuildUser.GtdPoint = 0;
		myGuildUser.GuildGrade = GuildUserInfo.EGrade.Master;

		clsGuildInfo.userList.Add(myGuildUser.fInfo.UID, myGuildUser);
		// Gold is stored as a string, so it is parsed, reduced by 50000 and written back as text;
		// it must hold a valid integer.
		Singleton<AccountInfo>.instance.Account.Gold = (int.Parse(Singleton<AccountInfo>.instance.Account.Gold) - 50000).ToString();

		Singleton<AccountInfo>.instance.RefreshGuildInfoTime = DateTime.Now;
		Succeed(result);
	}
	
	/// <summary>
	/// Five creation-precondition codes (1042 to 1044, 1067, 1068) share one SystemError popup with
	/// the code formatted into it. A duplicate name (887) and invalid input (997) get their own
	/// messages. All of these become ErrorCode_HandledException, while unlisted codes call Failed.
	/// </summary>
	protected override int Ack(bool bError, string result)
	{
		if (bError)
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode_CannotConnect;
		}
		
		ErrorCode = GetResultToJsonData(result, out JsonData_Ack);
		switch (ErrorCode)
		{
		case ERROR_OK:
			break;
		case 1042:   //UMR11:	길드 보유 네크로 부족
		case 1043:   //UMR11:	길드 만드는데 필요한 영혼석 부족
		case 1044:   //UMR11:	길드 만드는데 필요한 골드 부족
		case 1067:   //UMR11:	길드 이미 가입되어있음
		case 1068:   //UMR11:	해당 길드원의 탈퇴 유예기간임
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("SystemError"), ErrorCode));
			break;
		case 887:    //UMR11:	길드 생성 실패-동일한 이름이 있음 
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildSameName"));
			break;
		case 997:    // 서버- 잘못됌 입력
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("InvaildString"));
			break;
		default:
			Failed(ErrorCode.ToString());
			return ErrorCode;
		}
		
		if (ErrorCode != ERROR_OK)
			ErrorCode = ErrorCode_HandledException;
		
		return ErrorCode;
	}
}
