/*
 * Fetches a list of recommended users (packet type 65) and rebuilds FindList from it, skipping the
 * player's own account and anyone already in the friend list. FindList is not created here; the
 * caller supplies it, and this code touches it only when the response has entries. Each kept entry
 * becomes a new FriendInfo with nickname, level, last login and leader hero index; fields the
 * response does not give are set to empty strings.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// G3_래거시::Protocol
/// 
/// -= 친구 추천 정보 =-
///    REQPacketType.Friend_RecommendUser
/// </summary>
public class WebProtocol_FriendRecomend : WebProtocol
{
	/// <summary>
	/// Supplied by the caller and filled by AckRecFriendInfo.
	/// </summary>
	public List<FriendInfo> FindList;

	public WebProtocol_FriendRecomend()
	{
	}

	/// <summary>
	/// 초기화
	/// </summary>
	protected override void Reset()
	{
		base.Reset();
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
	}

	/// <summary>
	/// 요청
	/// </summary>
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (false == base.Request(InOnSucceed, InOnFailed))
			return false;

		// 요청 정보
		List<Parameter> Params = new List<Parameter>();
		Params.Add( new Parameter("packet_type", "65") );	// REQ_Protocol::FRIEND_RECOMMEND_USER
		StartCoroutine( httpPost(Params, new OnResultDelegate(AckRecFriendInfo)) );
		return true;
	}

	/// <summary>
	/// 응답
	/// </summary>
	private void AckRecFriendInfo(bool bError, string result)
	{
		base.Ack(bError, result);
		// A non-zero code leaves FindList as it was and skips Succeed.
		if (0 != ErrorCode)
			return;

		SimpleJSON.JSONNode FriendsListJson = this.JsonData_Ack["friend_search_menu"];
		// An empty response keeps the previous list; a non-empty one clears it first, so it can
		// end up empty if every entry is filtered out below.
		if( FriendsListJson.Count > 0 )
			FindList.Clear();

		for (int i = 0; i < FriendsListJson.Count; ++i)
		{
			SimpleJSON.JSONNode FriendJson =	FriendsListJson[i];

			string UID	= FriendJson["user_seq"].Value;

			// 자기 자신이면
			if(Singleton<AccountInfo>.instance.Account.UID == UID)
				continue;

			// 이미 친구이면
			if( Singleton<AccountInfo>.instance.FindFriend( UID ) != null )
				continue;

			FriendInfo kFriendInfo				= new FriendInfo();
			kFriendInfo.UID						= UID;
			// The response has no heart time or shared hero for these users, so both are set to
			// empty strings.
			kFriendInfo.LastHeartGiveTime		= string.Empty;
			kFriendInfo.NickName 				= FriendJson["nickname"].Value;			// 닉네임
			kFriendInfo.Level					= FriendJson["level"].AsInt;			// 레벨
			kFriendInfo.HeroUID					= string.Empty;							// 용병의 공유UID
			kFriendInfo.LastLoginTime			= FriendJson["last_login_date"].Value;	// 최근 로그인 시간
			kFriendInfo.HeroResIdx				= FriendJson["hero_index"].AsInt;		// 리더 용병 인덱스

			FindList.Add(kFriendInfo);
		}

		Succeed(result);
	}
}
