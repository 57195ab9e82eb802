/*
 * Donates guild hearts and mirrors the donation in the local account and guild data. Request posts
 * the guild id and the numeric donation type. On ERROR_OK, Ack_GiveHeart adds to the account's
 * donated count, records the donation time and type, and moves hearts from the account to the
 * guild. It then queues quests from "user_quest" into the quest-complete popup and opens it before
 * Succeed.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_GuildGiveHeart : WebProtocol
{
	/// <summary>
	/// The server receives the integer value: Heart1 is 1 and each later member is one more, so
	/// HeartNew50 is sent as "5".
	/// </summary>
	public enum EDonationType
	{
		Heart1 = 1,
		Heart10,
		Heart20,
		HeartNew10,
		HeartNew50,
		HeartNew100,
	}

	EDonationType		GiveHeartType;

	public EDonationType giveHeartType { get { return GiveHeartType; } set { GiveHeartType = value; } }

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
		Param.Add(new WebProtocol.Parameter("donation_type", ((int)GiveHeartType).ToString()));
		Param.Add(new WebProtocol.Parameter("packet_type", "29"));

		StartCoroutine(httpPost(Param, Ack_GiveHeart));

		return true;
	}

	/// <summary>
	/// Parses count and adds add; text that int.TryParse rejects counts as 0. For example,
	/// AddCount("", 10) returns "10" and AddCount("7", 50) returns "57".
	/// </summary>
	static string AddCount(string count, int add)
	{
		int value;
		int.TryParse(count, out value);
		return (value + add).ToString();
	}

	// HEART까마구 던져 줬습니다.
	void	Ack_GiveHeart(bool bError, string result)
	{
		Ack(bError, result);

		if (ErrorCode != ERROR_OK)
		{
			Succeed(result);
			return;
		}

		// 로컬 데이터 갱신.
		switch (GiveHeartType)
		{
		case EDonationType.HeartNew10:
			Singleton<AccountInfo>.instance.Account.Guild_GiveHeartCount = AddCount(Singleton<AccountInfo>.instance.Account.Guild_GiveHeartCount, 10);
			break;
		case EDonationType.HeartNew50:
			Singleton<AccountInfo>.instance.Account.Guild_GiveHeartCount = AddCount(Singleton<AccountInfo>.instance.Account.Guild_GiveHeartCount, 50);
			break;
		case EDonationType.HeartNew100:
			Singleton<AccountInfo>.instance.Account.Guild_GiveHeartCount = AddCount(Singleton<AccountInfo>.instance.Account.Guild_GiveHeartCount, 100);
			break;
		}

		// The cooldown stamp is server time in "yyyy-MM-dd HH:mm:ss".
		Singleton<AccountInfo>.instance.Account.Guild_CoolTimeGiveHeart = Singleton<AccountInfo>.instance.serverTime.ToString("yyyy-MM-dd HH:mm:ss");
		Singleton<AccountInfo>.instance.Account.Guild_GiveHeartType = (int)GiveHeartType;

		switch (GiveHeartType)
		{
		case EDonationType.HeartNew10:
			Singleton<AccountInfo>.instance.Guild.HeartCount += 10;
			// Unlike the donated count, Heart goes through int.Parse, so it must hold a valid
			// integer string.
			Singleton<AccountInfo>.instance.Account.Heart = (int.Parse(Singleton<AccountInfo>.instance.Account.Heart) - 10).ToString();
			break;
		case EDonationType.HeartNew50:
			Singleton<AccountInfo>.instance.Guild.HeartCount += 50;
			Singleton<AccountInfo>.instance.Account.Heart = (int.Parse(Singleton<AccountInfo>.instance.Account.Heart) - 50).ToString();
			break;
		case EDonationType.HeartNew100:
			Singleton<AccountInfo>.instance.Guild.HeartCount += 100;
			Singleton<AccountInfo>.instance.Account.Heart = (int.Parse(Singleton<AccountInfo>.instance.Account.Heart) - 100).ToString();
			break;
		}

		JSONNode userquest = JsonData_Ack["user_quest"];
		for (int i = 0; i < userquest.Count; i++)
		{
			JSONNode quest = userquest[i];
			PopupMessageBox_QuestComplete.QuestInfo questInfo;
			questInfo = new PopupMessageBox_QuestComplete.QuestInfo();
			questInfo.QuestIdx = quest["quest_index"].AsInt;
			questInfo.Qualification = quest["qualification"].AsInt;

			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(questInfo);
		}

		// The popup is opened even when "user_quest" is empty.
		Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox();

		Succeed(result);
	}

	/// <summary>
	/// Code 1046 (cooldown not over) and code 1045 (not a member) each show a popup and become
	/// ErrorCode_HandledException; any other code calls Failed and is returned unchanged.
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
		case 1046:   //UMR11:	헌금 시간이 아직 지나지 않음
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildHeartCool"));
			break;
		case 1045:   //UMR11:	길드원 아님
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotGuildMember"));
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
