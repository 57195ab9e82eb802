/*
 * Fetches pending friend requests with packet type 86 and appends each one as a FriendInfo to the
 * caller-supplied WaitList, then calls Succeed.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_FriendWaitList : WebProtocol
{
	/// <summary>
	/// Not created here, so it must be assigned before the reply arrives. Entries are appended,
	/// never replaced.
	/// </summary>
	public List<FriendInfo> WaitList;
	
	public WebProtocol_FriendWaitList()
	{
		;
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
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return  false;
		}
		
		List<Parameter> postData = new List<Parameter>();
		postData.Add( new Parameter("packet_type", "86") );
		
		StartCoroutine( httpPost(postData, new OnResultDelegate(AckGetFriendWaitList)) );
		
		return true;
	}
	
	private void AckGetFriendWaitList(bool bError, string result)
	{
		Ack(bError, result);
		
		if (ErrorCode != 0)
		{
			// On any error, WaitList is untouched and Succeed is not called.
			return;
		}

		// 대기 친구 추가		
		SimpleJSON.JSONNode obj = JsonData_Ack["friend_request"];
		for (int i = 0; i < obj.Count; ++i)
		{
			SimpleJSON.JSONNode _friend = obj[i];
			var wLastPlayTime = _friend["last_login_date"].Value;
			
			FriendInfo tmpInfo = new FriendInfo();
			// The request's account id serves as the friend UID.
			tmpInfo.UID = _friend["accountid"].Value;
			// Heart time and main hero UID are not in this reply and are set empty.
			tmpInfo.LastHeartGiveTime = string.Empty;
			tmpInfo.NickName = _friend["nickname"].Value;
			tmpInfo.Level = _friend["level"].AsInt;
			tmpInfo.HeroUID = string.Empty; // Main Hero
			tmpInfo.LastLoginTime = wLastPlayTime; // Last play
			tmpInfo.HeroResIdx = _friend["hero_index"].AsInt;
			
			// 친구 목록에 추가				
			WaitList.Add(tmpInfo);
		}

		Succeed(result);
	}
}
