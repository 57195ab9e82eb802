/*
 * Requests invite-friend data from the server with packet type 93. On a successful ack it copies
 * both invite counts and each invite_list entry into the account held by Singleton<AccountInfo>,
 * then reports success.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_LoadKakaoInviteFriends : WebProtocol
{	
	public WebProtocol_LoadKakaoInviteFriends() : base() {}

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
		if (base.Request(InOnSucceed, InOnFailed) == true)
        {
			List<Parameter> ListParams = new List<Parameter>();
			
			ListParams.Add(new Parameter("packet_type", "93"));
			
			StartCoroutine(httpPost(ListParams, new OnResultDelegate(AckFriendGetInfo)));
			
			return true;
		}
		
		return false;
	}
	
	private void AckFriendGetInfo(bool bError, string result)
    {
		Ack(bError, result);
		
		// A nonzero ErrorCode after Ack stops here, so the account keeps its previous invite
		// values and Succeed is not called.
		if (ErrorCode != 0)
        {
            return;
        }

        Singleton<AccountInfo>.instance.Account.InviteFriendStackCount = JsonData_Ack["account_invite_count"].AsInt;
        Singleton<AccountInfo>.instance.Account.InviteFriendCount = JsonData_Ack["invite_count"].AsInt;

        // invite_list is read as a string-keyed JSON object. When it is missing or empty, the
        // existing invite friend entries stay untouched; otherwise each key is passed with its
        // node to SetInviteFriend.
        var inviteFriendList = JsonData_Ack["invite_list"].AsObject;

        if (inviteFriendList != null && inviteFriendList.Count > 0)
        {
            foreach (KeyValuePair<string, SimpleJSON.JSONNode> inviteFriend in inviteFriendList.dict)
            {
                Singleton<AccountInfo>.instance.Account.SetInviteFriend(inviteFriend.Key, inviteFriend.Value);
            }
        }

		Succeed(result);
	}
}
