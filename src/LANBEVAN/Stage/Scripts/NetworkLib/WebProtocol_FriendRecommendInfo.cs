/*
 * Asks the server (packet type 118) how many times the player has been recommended and whether the
 * player has already recommended someone. It stores both in public fields and then calls Succeed.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_FriendRecommendInfo : WebProtocol
{

	public int			RecommendedCount;
	public bool			bIsRecommend;

	public WebProtocol_FriendRecommendInfo()
	{
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (false == base.Request(InOnSucceed, InOnFailed))
			return false;

		List<Parameter> Params = new List<Parameter>();
		Params.Add( new Parameter("packet_type", "118") );
		StartCoroutine( httpPost(Params, new OnResultDelegate(AckRecommendInfo)) );
		 
		return true;
	}

	private void AckRecommendInfo(bool bError, string result)
	{
		// On any result other than ERROR_OK both fields keep their earlier values and Succeed is
		// not called.
		if (ERROR_OK != Ack(bError, result))
			return;

		RecommendedCount			= JsonData_Ack["friend_recommended_count"].AsInt;
		// Any positive integer counts as true; 0 or a negative value gives false.
		bIsRecommend				= JsonData_Ack["is_friend_recommend"].AsInt > 0 ? true : false;
		Succeed(result);
	}
	
}
