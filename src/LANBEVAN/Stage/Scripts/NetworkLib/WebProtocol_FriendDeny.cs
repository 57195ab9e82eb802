/*
 * Sends a decline for the friend request from FriendUID (packet type 69). The ack runs the base
 * Ack and then calls Succeed whatever the resulting error code, and it changes no local friend
 * data.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_FriendDeny : WebProtocol
{
	public string	FriendUID;	// 친구 UID

	public WebProtocol_FriendDeny()
	{
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (false == base.Request(InOnSucceed, InOnFailed))
			return false;

		List<Parameter> Params = new List<Parameter>();
		Params.Add( new Parameter("friend_seq", FriendUID )	);
		Params.Add( new Parameter("packet_type", "69") );
		StartCoroutine( httpPost(Params, new OnResultDelegate(AckDenyFriend)) );

		return true;
	}

	private void AckDenyFriend(bool bError, string result)
	{
		base.Ack(bError, result);

		// Succeed runs even when base.Ack has set a non-zero ErrorCode.
		Succeed(result);
	}
}
