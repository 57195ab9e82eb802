/*
 * Removes a friend on the server (packet type 99). On success it drops the entry from the local
 * friend dictionary, stores the server's daily delete count, and calls Succeed.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// G3_래거시::Protocol
/// 
/// -= 친구 삭제 =-
///    REQPacketType.Friend_Remove
/// </summary>
public class WebProtocol_FriendRemove : WebProtocol
{
	public string	FriendUID;		// 친구 UID

	public WebProtocol_FriendRemove()
	{
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (false == base.Request(InOnSucceed, InOnFailed))
			return false;

		List<Parameter> Params = new List<Parameter>();
		Params.Add( new Parameter("friend_seq", FriendUID )	);
		Params.Add( new Parameter("packet_type", "99") );

		StartCoroutine( httpPost(Params, new OnResultDelegate(AckRemoveFriend)) );
		return true;
	}

	private void AckRemoveFriend(bool bError, string result)
	{
		base.Ack(bError, result);
		// On error the local list and the delete count are left unchanged.
		if (0 != this.ErrorCode)
			return;

		// A UID that is not stored locally is a no-op, so removal still succeeds when the list is
		// out of date.
		if (Singleton<AccountInfo>.instance.friends.ContainsKey(FriendUID))
			 Singleton<AccountInfo>.instance.friends.Remove(FriendUID);

		// The count is taken from the server rather than incremented here, so it matches the
		// server's daily tally.
		Singleton<AccountInfo>.instance.Account.FriendDeleteCount	= JsonData_Ack["daily_delete_count"].AsInt;

		Succeed(result);
	}
}
