/*
 * Loads info on the player's Facebook friends who use the app, in two stages. Request gathers
 * every key of FacebookHandler.FBAppFriends into userIds and posts them all in one request. Once
 * that succeeds, RecursiveRequest sends them again in blocks of RequestBlockSize. Each
 * AckFriendGetInfo merges the returned friend records into AccountInfo before asking for the next
 * block. iStart and iEnd carry the position between calls and are zeroed by Reset; Succeed runs
 * once no block remains.
 */
using System;
using System.Collections.Generic;


using UnityEngine;

public class WebProtocol_LoadFacebookFriends : WebProtocol {
	
	/// <summary>
	/// Rebuilt by every Request and read by each block request, so it must stay unchanged while the
	/// chain runs.
	/// </summary>
	public List<string>		userIds	=	new List<string>();

	const int RequestBlockSize = 10;

	int	iStart = 0;
	int iEnd = 0;
	
	public WebProtocol_LoadFacebookFriends()
	{
		fWaitingIndicatorDelayTime = 0.0f; // don't show
	}
	
	protected override void Reset()
	{
		base.Reset();
		iStart = 0;
		iEnd = 0;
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
		parameters.Add(new WebProtocol.Parameter("packet_type", "116"));

		// app사용자들 중 친구인 사용자에 대한 정보 획득
		userIds.Clear();
		foreach(KeyValuePair<string, FBFriend> idInfo in Singleton<FacebookHandler>.instance.FBAppFriends)
		{
			userIds.Add(idInfo.Key);
		}

		for(int i=0; i<userIds.Count; i++)
		{
				// Keys are numbered from 1 (friend1, friend2 and so on), one per user.
				string key = "friend" + (i+1);
				parameters.Add(new WebProtocol.Parameter(key, userIds[i]));
		}
			
		// Query
		StartCoroutine(httpPost(parameters, AckLoadFacebookFriend));
		return true;
	}

	void AckLoadFacebookFriend(bool bError, string result)
	{
		base.Ack(bError, result);
		if (ErrorCode != 0)
		{
			return;
		}
		
		if(!RecursiveRequest()) {
			// With an empty userIds and both indices at zero, the first RecursiveRequest returns
			// false and the load finishes with this fixed message.
			Succeed("No Facebook Friends");
		}
	}

	public bool RecursiveRequest()
	{
		// With 23 users, the blocks cover indices 0–10, 10–20 and 20–23; the fourth call sees
		// iStart 23 ≥ 23 and returns false. Keys restart at friend1 in each block.
		iStart = iEnd;
		iEnd = iStart + RequestBlockSize;
		
		if( iStart >= userIds.Count )
			return false;
		
		if( iEnd > userIds.Count )
			iEnd = userIds.Count;
		
		List<WebProtocol.Parameter> parameters = new List<WebProtocol.Parameter>();
		parameters.Add(new WebProtocol.Parameter("packet_type", "117"));

		int index = 1;
		for( int i = iStart ; i < iEnd ; ++i )
		{
			string friendKey = "friend" + (index++);
			parameters.Add(new WebProtocol.Parameter(friendKey, userIds[i]));
		}
		
		// Query
		StartCoroutine(httpPost(parameters, AckFriendGetInfo));
		return true;
	}

	void AckFriendGetInfo(bool bError, string result)
	{
		base.Ack(bError, result);
		if (ErrorCode != 0)
		{
			return;
		}
		
		SimpleJSON.JSONNode tempFriendInfo = JsonData_Ack["friends_info"];
		for (int i = 0; i < tempFriendInfo.Count; i++)
		{
			SimpleJSON.JSONNode friend = tempFriendInfo[i];
			
			string id = friend["friendid"].Value;
			FriendInfo info = Singleton<AccountInfo>.instance.FindFriend(id);
			bool bNew = false;
			if (info == null)
			{
				bNew = true;
				info = new FriendInfo();
			}
			// An existing entry of any other type is updated in place, while a Guild entry is
			// retyped below and also passed to AddFriend.
			if(info.Type == FriendInfo.FriendType.Guild)
				bNew = true; // This case works when there is an already known Guild friend.
			
			info.Type = FriendInfo.FriendType.KakaoOrBand;
			info.TypeUserID = friend["auth_seq"].Value;

			info.UID = id;
			info.NickName = friend["nickname"].Value;
			info.Level = friend["level"].AsInt;
			info.LastLoginTime = friend["last_login_date"].Value; 
			
			info.HeroResIdx = friend["hero_index"].AsInt;
			info.HeroUID = friend["hero_seq"].Value;			
			info.HeroLevel = friend["hero_level"].AsInt;
			info.HeroGrade = friend["grade"].AsInt;
			info.HeroEnchant = friend["enchant"].AsInt;
			info.HeroTranscend = friend["transcend"].AsInt;
			
			// An empty heart_recv_time falls back to Utility.Game.DEFAULT_DATE_TIME converted to a
			// string.
			if( string.IsNullOrEmpty(friend["heart_recv_time"].Value) == true )
				info.LastHeartToSendTime = Utility.Game.DEFAULT_DATE_TIME.ToString();
			else
				info.LastHeartToSendTime = friend["heart_recv_time"].Value;
			
			// 서버의 시간을 기록
			info.LastHeartGiveTime = friend["heart_use_time"].Value;
			info.LastStoryTakeTime = friend["story_use_time"].Value;
			info.LastRelicTakeTime = friend["relic_use_time"].Value;
			
			// Cast to byte, so values outside 0–255 wrap around.
			info.ArenaRank = (byte)friend["champions_grade"].AsInt;
			
			if (bNew)
			{
				Singleton<AccountInfo>.instance.AddFriend(id, info);
			}
		}
		
		if(!RecursiveRequest()) {
			Succeed(result);
		}
	}	
}
