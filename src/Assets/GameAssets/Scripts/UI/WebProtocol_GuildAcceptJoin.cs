/*
 * Accepts one pending applicant into the current guild and adds that applicant to the locally
 * cached guild member list. Request posts the account's guild id and targetUserUID. The reply goes
 * to Ack_AcceptJoinGuild, which first runs the overridden Ack to set ErrorCode and JsonData_Ack.
 * Only when ErrorCode is ERROR_OK does it read the first "members" entry into a GuildUserInfo
 * stored in AccountInfo.Guild.userList. targetUserUID must be set before Request is called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_GuildAcceptJoin : WebProtocol
{
	/// <summary>
	/// Applicant id, sent as "target_seq"; it is read when Request builds its parameters.
	/// </summary>
	string		TargetUserUID;

	public string targetUserUID
	{
		get { return TargetUserUID; }
		set { TargetUserUID = value; }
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

		Param.Add(new WebProtocol.Parameter("guild_seq", Singleton<AccountInfo>.instance.Account.Guild_ID));
		Param.Add(new WebProtocol.Parameter("target_seq", TargetUserUID));
		Param.Add(new WebProtocol.Parameter("packet_type", "39"));

		StartCoroutine(httpPost(Param, Ack_AcceptJoinGuild));

		return true;
	}

	void Ack_AcceptJoinGuild(bool bError, string result)
	{
		Ack(bError, result);

		// Any code other than ERROR_OK skips the member parsing, including
		// ErrorCode_HandledException after Ack has shown a popup.
		if (ErrorCode != ERROR_OK)
		{
			Succeed(result);
			return;
		}

		JSONNode	waitUsers = JsonData_Ack["members"];
		// Only element 0 of "members" is used; an empty array leaves the cached member list
		// untouched.
		if (waitUsers.Count > 0)
		{
			JSONNode	user = waitUsers[0];
			GuildUserInfo	clsGuildUser = new GuildUserInfo();

			clsGuildUser.GiveHeartCount = user["heartdonation"].AsInt;
			clsGuildUser.LastConnectTime = user["lastjoin"].Value;
			// gtdpoint may arrive empty, as an integer string or as a decimal string. For example,
			// "12.6" fails int.TryParse, is parsed with the invariant culture as 12.6 and rounds
			// to 13. The invariant culture keeps "." as the decimal separator whatever the device
			// locale is.
			string gtdPoint = user["gtdpoint"].Value;
			if( string.IsNullOrEmpty(gtdPoint) )
				clsGuildUser.GtdPoint = 0;
			else
			{
				int tryParseResult;
				if (int.TryParse(gtdPoint, out tryParseResult))
				{
					clsGuildUser.GtdPoint = tryParseResult;
				}
				else
				{
					clsGuildUser.GtdPoint = Mathf.RoundToInt(float.Parse(gtdPoint, System.Globalization.CultureInfo.InvariantCulture));
				}
			}
				
			clsGuildUser.GuildGrade = (GuildUserInfo.EGrade)user["membergrade"].AsInt;

			if (clsGuildUser.fInfo == null)
				clsGuildUser.fInfo = new FriendInfo();

			clsGuildUser.fInfo.HeroUID = user["hero_share_seq"].Value;
			// World builds and other builds read the member's id, name and level from different
			// JSON keys.
			if (Launch.LaunchConfig.IsWorldVersion())
			{
				clsGuildUser.fInfo.UID = user["user_seq"].Value;
				clsGuildUser.fInfo.NickName = user["nickname"].Value;
				clsGuildUser.fInfo.Level = user["level"].AsInt;
			}
			else
			{
				clsGuildUser.fInfo.UID = user["memberaccountid"].Value;
				clsGuildUser.fInfo.NickName = user["membername"].Value;
				clsGuildUser.fInfo.Level = user["memberlevel"].AsInt;
			}

			clsGuildUser.fInfo.HeroResIdx = user["hero_index"].AsInt;
			clsGuildUser.fInfo.HeroGrade = user["hero_grade"].AsInt;
			clsGuildUser.fInfo.HeroLevel = user["hero_level"].AsInt;
			clsGuildUser.fInfo.Type = FriendInfo.FriendType.Guild;
			clsGuildUser.fInfo.LastStoryTakeTime = user["last_story_time"].Value;
			clsGuildUser.fInfo.LastTowerTakeTime = user["last_tower_time"].Value;
			clsGuildUser.fInfo.LastRelicTakeTime = user["last_relic_time"].Value;
			clsGuildUser.fInfo.ArenaRank = (byte)user["champions_grade"].AsInt;
			clsGuildUser.fInfo.HeroTranscend = user["transcend"].AsInt;

			// The key is the UID picked in the branch above, so it comes from "user_seq" or
			// "memberaccountid" depending on the build.
			Singleton<AccountInfo>.instance.Guild.userList.Add(clsGuildUser.fInfo.UID, clsGuildUser);
		}

		Succeed(result);
	}

	/// <summary>
	/// Turns the raw reply into ErrorCode. A transport error becomes ErrorCode_CannotConnect and
	/// calls Failed. Listed guild codes show a localized popup and are rewritten to
	/// ErrorCode_HandledException. Any other code calls Failed and is returned unchanged.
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
		case 1076:   //UMR11:	길드원 초과로 가입에 실패하였습니다.
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildUserMax"));
			break;
		case 1074:   //UMR11:	해당 신청자의 가입신청 정보가 없음
		case 1051:   //UMR11:	길드원 아님
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotGuildMember"));
			break;
		case 1073:   //UMR11:	해당 신청자는 이미 다른 길드에 가입되어있음
		case 1075:   //UMR11:	해당 신청자의 가입신청 정보가 없음
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("GuildNotWaitAccept"));
			break;
		default:
			Failed(ErrorCode.ToString());
			return ErrorCode;
		}

		// Every code that reached this point has already shown a popup, so callers see one value
		// for all of them.
		if (ErrorCode != ERROR_OK)
			ErrorCode = ErrorCode_HandledException;

		return ErrorCode;
	}
}
