/*
 * Asks the server, with packet type 31, to make a guild member an elder, sending the account's
 * guild id and targetUserUID. Ack turns code 1051 into the handled reason HaveNotMemeber.
 * Completed then removes that user from the local guild member list and shows a message.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_GuildChangeElder : WebProtocol
{
	private enum FailedReason
	{
		None = 0,
		HaveNotMemeber,
	}

	private FailedReason Reason;
	/// <summary>
	/// Must be set through targetUserUID before Request, because it is posted as select_user_seq.
	/// </summary>
	private string TargetUserUID;

	public WebProtocol_GuildChangeElder ()
	{
	}

	public string targetUserUID
	{
		get { return TargetUserUID; }
		set { TargetUserUID = value; }
	}

	protected override void Reset()
	{
		base.Reset();
	}

	/// <summary>
	/// A transport error gives ErrorCode_CannotConnect. Code 1051 sets HaveNotMemeber and becomes
	/// ErrorCode_HandledException. Any other nonzero code goes to Failed unchanged.
	/// </summary>
	protected override int Ack(bool bError, string result)
	{
		if (bError)
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode_CannotConnect;
		}

		ErrorCode = WebProtocol.GetResultToJsonData(result, out JsonData_Ack, true);
		switch (ErrorCode)
		{
		// 정상
		case 0:
			Reason = FailedReason.None;
			break;
		// 길드 이탈
		case 1051:
			Reason = FailedReason.HaveNotMemeber;
			break;
			// error
		default:
			Failed(ErrorCode.ToString());
			return ErrorCode;
		}

		// The rewrite keeps ErrorCode nonzero, while Reason carries the detail for Completed.
		if (ErrorCode != 0)
		{
			ErrorCode = ErrorCode_HandledException;
		}

		return ErrorCode;
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);

		switch (Reason)
		{
		case FailedReason.HaveNotMemeber:
			// The ContainsKey check skips the removal when the user is already absent locally.
			if (Singleton<AccountInfo>.instance.Guild.userList.ContainsKey(TargetUserUID))
			{
				Singleton<AccountInfo>.instance.Guild.userList.Remove(TargetUserUID);
			}
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorNotGuildMember"));
			break;
		}
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}

		List<Parameter> postData = new List<Parameter>();
		postData.Add( new Parameter("guild_seq", Singleton<AccountInfo>.instance.Account.Guild_ID) );
		postData.Add( new Parameter("select_user_seq", TargetUserUID) );
		postData.Add( new Parameter("packet_type", "31") );
        
		StartCoroutine( httpPost(postData, new OnResultDelegate(Ack_ChangeElder)) );

		return true;
	}

	private void Ack_ChangeElder (bool bError, string result)
	{
		// Succeed is called whatever Ack returned.
		Ack(bError, result);
		
		Succeed (result);
	}
}
