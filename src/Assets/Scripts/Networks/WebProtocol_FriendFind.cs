/*
 * Searches for other players by name over HTTP and fills FindList with the server's matches.
 * Request posts the search text with packet type 66 once the base class accepts the request.
 * AckFindFriendInfo turns each JSON entry into a FriendInfo and then calls Succeed.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class Webprotocol_FriendFind : WebProtocol
{
	public string SearchName;
	public List<FriendInfo> FindList;

	protected override void Reset()
	{
		// 상위 클래스 Reset은 무조건 부른다
		base.Reset();
	}

	protected override void Completed(bool bError, string result)
	{
		// 상위 클래스의 Complete 함수는 무조건 부른다.
		base.Completed(bError, result);
	}

	// 친구검색
	public bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if(!base.Request(InOnSucceed, InOnFailed)) return false;

		List<Parameter> postData = new List<Parameter>();
		postData.Add(new Parameter("search_text", SearchName));
		postData.Add(new Parameter("packet_type", "66"));

		StartCoroutine(httpPost(postData, new OnResultDelegate(AckFindFriendInfo)));
		return true;
	}

	// 친구검색
	private void AckFindFriendInfo(bool bError, string result)
	{
		// 상위 클래스 Ack 함수는 무조건 부른다.
		Ack(bError, result);
		if(ErrorCode != ERROR_OK)
			return;
		JSONNode findList = JsonData_Ack["search_friend"];
		// Old results are cleared only when the reply has at least one entry, so an empty reply
		// leaves the previous list in place.
		if(findList.Count > 0)
			FindList.Clear();
		for(int i = 0; i < findList.Count; ++i)
		{
			JSONNode findInfo = findList[i];
			string userSeq = findInfo["user_seq"].Value;
			// Skips the player's own account, so a search that matches one's own name adds no
			// entry for it.
			if( userSeq == AccountInfo.instance.Account.UID)
				continue;
			FriendInfo newInfo = new FriendInfo();
			newInfo.UID = userSeq;
			// The search reply carries no heart time or hero UID, so both are set to empty
			// strings.
			newInfo.LastHeartGiveTime = string.Empty;
			
			newInfo.NickName = findInfo["nickname"].Value;
			newInfo.Level = findInfo["level"].AsInt;
			newInfo.HeroUID = string.Empty;
			newInfo.LastLoginTime = findInfo["last_login_date"].Value;
			newInfo.HeroResIdx = findInfo["hero_index"].AsInt;
			FindList.Add(newInfo);
		}
		// 로컬 정보 처리했으니, Succeed를 불러준다
		Succeed(result);
	}
}
