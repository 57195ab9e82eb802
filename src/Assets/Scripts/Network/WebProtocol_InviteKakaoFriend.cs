/*
 * Sends a friend invite for the given friend auth seq with packet type 94. On a zero ErrorCode,
 * AckFriendGetInfo copies the invite stack count, the invite count and the key value from the
 * reply into the account, then calls Succeed.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_InviteKakaoFriend : WebProtocol
{
	/// <summary>
	/// If the setter is never called, the request sends an empty friend_auth_seq.
	/// </summary>
	private string FriendUserID = string.Empty;

	public WebProtocol_InviteKakaoFriend()
	{
	}

	/// <summary>
	/// This property is write-only; the value is read only by Request.
	/// </summary>
	public string friendUserID
	{
		set
		{
			FriendUserID = value;
		}
	}

	protected override void Reset()
	{
		base.Reset();
	}
	
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
	}
	
	public override bool Request( OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null  )
	{
		if( !base.Request( InOnSucceed, InOnFailed  ) ) 
			return false;
		
		List<Parameter> parameters = new List<Parameter>();

		parameters.Add(new Parameter("packet_type", "94"));
		parameters.Add(new Parameter("friend_auth_seq", FriendUserID));

		StartCoroutine(httpPost(parameters, new OnResultDelegate(AckFriendGetInfo)));
		
		return true;
	}
	
	private void AckFriendGetInfo(bool bError, string result)
	{
		base.Ack(bError, result);
		
		if( ErrorCode != 0 ) 
			return;

		Singleton<AccountInfo>.instance.Account.InviteFriendStackCount = JsonData_Ack["account_invite_count"].AsInt;
		Singleton<AccountInfo>.instance.Account.InviteFriendCount = JsonData_Ack["invite_count"].AsInt;
		// The key is stored as the raw string from the reply, replacing the local value.
		Singleton<AccountInfo>.instance.Account.Key = JsonData_Ack["game_key"].Value;
		
		Succeed(result);
	}
};
