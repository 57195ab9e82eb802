/*
 * Refreshes the player's game friends in two stages. Request posts packet type 112; AckFriendList
 * records the refresh time, adds each UID from "enter_friend" as a Game friend, and copies the
 * UIDs of every Game-type friend into GameFriends. RecursiveRequest then posts packet type 111 for
 * a window of at most 30 of those UIDs, and each AckFriendGetInfo fills in details and asks for
 * the next window. Windows go one after another, each after the previous reply; Succeed runs only
 * once the list is used up, and any error stops the chain. GameFriends, iStart and iEnd are the
 * state shared along this chain, and Reset clears them.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_FriendGetInfo : WebProtocol
{
	/// <summary>
	/// 게임 친구들 인덱스
	/// </summary>
	private List<string>	GameFriends		= new List<string>();	// 게임 친구

	public WebProtocol_FriendGetInfo()
	{
		fWaitingIndicatorDelayTime = 0.0f;
	}

	protected override void Reset()
	{
		base.Reset();

		// Clears the account's Game-type friends before the refresh, so the list is rebuilt from
		// the responses below.
		Singleton<AccountInfo>.instance.ClearFriends(FriendInfo.FriendType.Game, false);
		// iEnd must start at 0 because RecursiveRequest begins its next window where the last one
		// ended.
		iStart				= 0;
		iEnd				= 0;
		GameFriends.Clear();
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (false == base.Request(InOnSucceed, InOnFailed))
			return false;

		// 요청 정보
		List<Parameter> Params = new List<Parameter>();
		Params.Add(new Parameter("packet_type", "112"));
		StartCoroutine( httpPost(Params, new OnResultDelegate(AckFriendList)) );

		return true;
	}

	private void AckFriendList(bool bError, string result)
	{
		base.Ack(bError, result);
		// On error the chain stops here; GameFriends stays empty and Succeed is not called.
		if (0 != this.ErrorCode)
			return;

		// 갱신된 입장 시간
		Singleton<AccountInfo>.instance.RefreshGameFriendTime	= System.DateTime.Now;

		// 친구 리스트
		SimpleJSON.JSONNode	FriendsListJson	= this.JsonData_Ack["enter_friend"];
		for (int i = 0; i < FriendsListJson.Count; ++i)
		{
			SimpleJSON.JSONNode FriendJson = FriendsListJson[i];

			string			FriendUID		= FriendJson["friendid"].Value;				// 게임 ID
			FriendInfo		kFriend			= Singleton<AccountInfo>.instance.FindFriend(FriendUID);
			bool			bIsNew			= false;
			if( kFriend == null )
			{
				bIsNew = true;
				kFriend	= new FriendInfo();
			}

			// A Guild-type record with this UID is turned into a Game friend and added again.
			if( kFriend.Type == FriendInfo.FriendType.Guild )
				bIsNew = true;

			// 타입 설정
			kFriend.UID						= FriendUID;
			kFriend.Type					= FriendInfo.FriendType.Game;

			// 신규 항목이면
			if (bIsNew == true)
			{
				Singleton<AccountInfo>.instance.AddFriend(FriendUID, kFriend);
			}
		}

		// 게임 친구 KEY && 요청해야하는 사람 수
		foreach( KeyValuePair< string, FriendInfo > kPair in Singleton<AccountInfo>.instance.friends )
		{
			if( kPair.Value.Type != FriendInfo.FriendType.Game )
				continue;

			GameFriends.Add( kPair.Value.UID );
		}

		//; 정보가 없으면 끝
		if( RecursiveRequest() == false )
		{
			GameFriends.Clear();
			Succeed(result);
		}
	}

	/// <summary>
	/// 자기 전체 친구 정보 갖고오기(30명씩)
	/// </summary>
	private const int RequestBlockSize = 30;
	private int iStart = 0;
	private int iEnd = 0;

	/// <summary>
	/// Moves the window forward and posts it; returns false once nothing is left. Example with 65
	/// UIDs: calls cover 0-30, 30-60, then 60-65 after clamping, and the fourth call sees iStart 65
	/// ≥ 65 and returns false.
	/// </summary>
	public bool RecursiveRequest()
	{
		iStart = iEnd;
		iEnd =	iStart + RequestBlockSize;

		if( iStart >= GameFriends.Count )
			return false;

		// 마지막에 도달하면
		if( iEnd	> GameFriends.Count )
			iEnd	=	GameFriends.Count;

		List<Parameter> Params = new List<Parameter>();
		Params.Add( new Parameter("packet_type", "111") );

		// Keys restart at friend1 for each window, so the second window of 30 is also sent as
		// friend1..friend30.
		int					iIndex	= 1;
		for( int i=iStart; i<iEnd; ++i )
		{
			string	key			= "friend" + iIndex++;
			Params.Add( new Parameter(key, GameFriends[i])	);
		}

		StartCoroutine( httpPost(Params, new OnResultDelegate(AckFriendGetInfo)) );
		return true;
	}

	private void AckFriendGetInfo(bool bError, string result)
	{
		base.Ack(bError, result);
		// An error stops the chain with GameFriends still filled; later windows are not requested.
		if (0 != this.ErrorCode)
			return;

		SimpleJSON.JSONNode FriendsListJson = this.JsonData_Ack["friends_info"];
		for (int i = 0; i < FriendsListJson.Count; ++i)
		{
			SimpleJSON.JSONNode FriendJson = FriendsListJson[i];

			string			FriendUID		= FriendJson["friendid"].Value;
			FriendInfo		kFriend			= Singleton<AccountInfo>.instance.FindFriend(FriendUID);
			// Only entries already known as Game friends are updated; unknown UIDs in the reply
			// are ignored.
			if( kFriend != null && kFriend.Type == FriendInfo.FriendType.Game)
			{
				kFriend.UID							= FriendJson["friendid"].Value;		// 게임 ID
				kFriend.LastHeartGiveTime			= FriendJson["lastgive"].Value;		// 하트 준 시간
				kFriend.NickName 					= FriendJson["nickname"].Value;		// 닉네임
				kFriend.Level						= FriendJson["level"].AsInt;			// 레벨
				kFriend.HeroUID						= FriendJson["hero_share_seq"].Value;	// 용병의 공유UID
				kFriend.HeroResIdx					= FriendJson["hero_index"].AsInt;		// 용병의 ResIdx
				kFriend.HeroGrade					= FriendJson["grade"].AsInt;			// 용병의 성급
				kFriend.HeroLevel					= FriendJson["hero_level"].AsInt;		// 용병의 레벨
				kFriend.HeroTranscend				= FriendJson["transcend"].AsInt;		// 용병의 초월
				kFriend.LastLoginTime				= FriendJson["last_login_date"].Value;// 최근 로그인 시간
				kFriend.LastStoryTakeTime			= FriendJson["laststory"].Value;		// 스토리팩 요청 시간
				kFriend.LastRelicTakeTime			= FriendJson["lastrelic"].Value;		// 전승룬 요청 시간

				if( string.IsNullOrEmpty(FriendJson["heart_recv_time"].Value) )	// 하트 받은 시간
					kFriend.LastHeartToSendTime = Utility.Game.DEFAULT_DATE_TIME.ToString();
				else
					kFriend.LastHeartToSendTime = FriendJson["heart_recv_time"].Value;

				kFriend.ArenaRank					= (byte)(FriendJson["champions_grade"].AsInt);

			}
		}

		//; 정보가 없으면 끝
		if( RecursiveRequest() == false )
		{
			GameFriends.Clear();
			Succeed(result);
		}
	}
}
