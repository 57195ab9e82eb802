/*
 * Saves edits to the current guild's settings and copies them into the cached guild on success.
 * Request posts the guild id, name, mark, notice, board message and auto-join flag as "1" or "0".
 * On ERROR_OK, Ack_GuildModify writes mark, notice, auto-join flag and board notice into
 * AccountInfo.Guild. The public fields are read at Request time, so they must be set first.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_GuildInfoModify : WebProtocol
{
	public string		guildName;
	public string		guildMark;
	public string		guildNotice;
	public string       guildNoticeBoard;
	public bool			GuildAutoJoinFlag;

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
		Param.Add(new WebProtocol.Parameter("guild_name", guildName));
		Param.Add(new WebProtocol.Parameter("guild_mark", guildMark));
		Param.Add(new WebProtocol.Parameter("guild_message", guildNotice));
		Param.Add(new WebProtocol.Parameter("guild_board_message", guildNoticeBoard));
		if (GuildAutoJoinFlag)
			Param.Add(new WebProtocol.Parameter("is_auto", "1"));
		else
			Param.Add(new WebProtocol.Parameter("is_auto", "0"));
		Param.Add(new WebProtocol.Parameter("packet_type", "38"));

		StartCoroutine(httpPost(Param, Ack_GuildModify));

		return true;
	}

	void Ack_GuildModify(bool bError, string result)
	{
		Ack(bError, result);

		// A non-OK code still calls Succeed but skips the local copy, so the cached guild stays as
		// it was.
		if (ErrorCode != ERROR_OK)
		{
			Succeed(result);
			return;
		}
		// guildName is sent to the server but not copied into the cached guild; only the four
		// fields below are.
		Singleton<AccountInfo>.instance.Guild.MarkIcon = guildMark;
		Singleton<AccountInfo>.instance.Guild.Notice = guildNotice;
		Singleton<AccountInfo>.instance.Guild.AutoJoinFlag = GuildAutoJoinFlag;
        Singleton<AccountInfo>.instance.Guild.BoardNotice = guildNoticeBoard;

		Succeed(result);
	}

	/// <summary>
	/// Codes 1051 and 1066 both show the ErrorGuildGrade popup and become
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
		case 1051:   //UMR11:	길드원 아님
		case 1066:   //UMR11:	길드장이나 서브운영자가 아님
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildGrade"));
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
