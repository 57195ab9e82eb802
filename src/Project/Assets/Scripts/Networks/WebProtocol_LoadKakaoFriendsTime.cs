/*
 * Provides a lookup that finds KakaoOrBand friends by TypeUserID, and a reply handler that copies
 * heart, story and relic use times from a friends_info list onto the matching friends. Request
 * runs the base check and returns true.
 */
using System;
using System.Collections.Generic;


using UnityEngine;

public class WebProtocol_LoadKakaoFriendsTime : WebProtocol {

	public WebProtocol_LoadKakaoFriendsTime()
	{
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
			return false;
		}
		
		List<WebProtocol.Parameter> parameters = new List<WebProtocol.Parameter>();

		return true;
	}
	
	FriendInfo FindKakaoFriend(string userid) {
		if (Singleton<AccountInfo>.instance.friends.Count <= 0)
		{ // 친구 리스트에 정보가 없다면 찾을 필요도 없음
			return null;
		}
		
		// Scans all friends in turn and returns the first KakaoOrBand entry whose TypeUserID
		// matches.
		foreach (KeyValuePair<string, FriendInfo> friend in Singleton<AccountInfo>.instance.friends)
		{
			if (friend.Value.Type == FriendInfo.FriendType.KakaoOrBand && friend.Value.TypeUserID == userid)
				return friend.Value;
		}
		return null;
	}
	void AckFriendGetTimeInfo(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
		{
			return;
		}
		
		SimpleJSON.JSONNode tempFriendInfo = JsonData_Ack["friends_info"];
		for (int i = 0; i < tempFriendInfo.Count; i++)
		{
			SimpleJSON.JSONNode friend = tempFriendInfo[i];
			
			// friend_seq from the reply is matched against TypeUserID, not UID, and entries for
			// unknown friends are skipped.
			string id = friend["friend_seq"].Value;
			FriendInfo info = FindKakaoFriend(id);

			if(info == null)
				continue;
			
			info.LastHeartGiveTime = friend["heart_use_time"].Value;
			info.LastStoryTakeTime = friend["story_use_time"].Value;
			info.LastRelicTakeTime = friend["relic_use_time"].Value;
		}
		
		Succeed(result);
	}
}
