/*
 * Reports the end of a friend battle (packet type 64) with the friend's UID, the result string and
 * the friend type as an integer. On success it updates local account state: it clears the taken
 * friend, raises FriendBattleKey by one while it is below 50, stores the new game key, stamps the
 * friend's LastHeartGiveTime with server time, and queues each quest named in "user_quest" on the
 * quest-complete popup before calling Succeed. Any non-zero ErrorCode after base.Ack stops all of
 * this.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// G3_래거시::Protocol
/// 
/// -= 친구 대전에서 승리했을때 보상을 받기 위한 프로토콜 =-
/// </summary>
public class WebProtocol_FriendBattleEnd : WebProtocol 
{
	/// <summary>
	/// Sent as its integer value in "friend_type"; defaults to Game unless the caller changes it.
	/// </summary>
	public FriendInfo.FriendType type = FriendInfo.FriendType.Game;
	/// <summary>
	/// 친구 대전 결과. 승리 overwin/ 패배 lose/ overwin_lose 패배시 오버킬
	/// </summary>
	private string	BattleResult;
	public string battleResult
	{
		get	{ return	BattleResult;	}
		set	{ BattleResult = value;		}
	}

	/// <summary>
	/// 친구의 UID
	/// </summary>
	private string	FriendUID;
	public string friendUID
	{
		get	{ return	FriendUID;	}
		set	{ FriendUID = value;	}
	}

	public WebProtocol_FriendBattleEnd() : base()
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

		List<Parameter> Params = new List<Parameter>();
		Params.Add( new Parameter("friend_seq", friendUID)						);
		Params.Add( new Parameter("battle_result", BattleResult)				);
		Params.Add( new Parameter("friend_type", ((int)type).ToString())		);
		// The request carries the friend UID, the battle result string and the friend type, sent
		// as the enum's integer value.
		Params.Add( new Parameter("packet_type", "64")	);	// REQ_Protocol::FRIEND_BATTLE_END
		StartCoroutine(httpPost(Params, new OnResultDelegate(Ack_FriendBattleEnd)));

		return true;
	}

	/// <summary>
	/// 응답
	/// </summary>
	private void Ack_FriendBattleEnd(bool bError, string result)
	{
		base.Ack(bError, result);
		// Any non-zero code leaves account state untouched and skips Succeed.
		if (0 != this.ErrorCode)
			return;

		Singleton<AccountInfo>.instance.ClearTakeFriend();
		// The key is capped at 50: a value of 49 becomes 50, and 50 stays 50.
		if(Singleton<AccountInfo>.instance.Account.FriendBattleKey < 50)
			Singleton<AccountInfo>.instance.Account.FriendBattleKey++;
		Singleton<AccountInfo>.instance.Account.Key  = this.JsonData_Ack["game_key"].Value;

		FriendInfo kFriend = Singleton<AccountInfo>.instance.FindFriend(FriendUID);
		// If the friend is not in the local list, no time is stamped and the rest still runs.
		if (kFriend != null)
		{
			kFriend.LastHeartGiveTime = Singleton<AccountInfo>.instance.serverTime.ToString("yyyy-MM-dd HH:mm:ss");
		}

		// 신규 퀘스트 갱신
		SimpleJSON.JSONNode	QuestListJson	= JsonData_Ack["user_quest"];
		// Each entry becomes a QuestInfo holding its index and qualification, handed to the popup
		// singleton in response order.
		for( int i=0; i<QuestListJson.Count; ++i )
		{
			SimpleJSON.JSONNode	QuestJson	= QuestListJson[i];
			PopupMessageBox_QuestComplete.QuestInfo    QuestInfo;
			QuestInfo					= new PopupMessageBox_QuestComplete.QuestInfo();
			QuestInfo.QuestIdx			= 	QuestJson["quest_index"].AsInt;
			QuestInfo.Qualification		=	QuestJson["qualification"].AsInt;
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(QuestInfo);	
		}
        
		Succeed(result);
	}
}
