/*
 * Sends a friend-accept request (packet type 68) for FriendUID and, when the server answers with
 * success or one of four known refusal codes, merges the returned "friends_info" record into the
 * account's friend list before calling Succeed. Ack turns server codes 1082 to 1085 into a private
 * FailedReason and reports them as ErrorCode_HandledException; a connection error or any other
 * code goes to Failed instead. Completed runs the base handling first and then shows one localized
 * confirm popup chosen by the Reason that Ack left behind. Reset and Request both clear Reason, so
 * a reused instance never shows an earlier refusal.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_FriendAccept : WebProtocol
{
	public string						FriendUID;		// 친구 UID
	/// <summary>
	/// Set only by Ack from the server code and read by Completed; None means no popup is shown.
	/// </summary>
	private FailedReason				Reason;

	/// <summary>
	/// Each member except None stands for one server code in Ack and one localization key in
	/// Completed, e.g. 1083 becomes HasFriend and shows "FriendErrorMyFriend".
	/// </summary>
	private enum	FailedReason
	{
		None,
		FriendMax,
		HasFriend,
		TargetFriendMax,
		TargetFriendWaitMax,
	}

	public WebProtocol_FriendAccept()
	{
	}

	protected override void Reset()
	{
		base.Reset();
		Reason = FailedReason.None;
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		// If the base refuses the request, nothing is posted and the caller gets false.
		if (false == base.Request(InOnSucceed, InOnFailed))
			return false;

		//친구 추가하는곳
		Reason = FailedReason.None;
		List<Parameter> Params = new List<Parameter>();
		Params.Add( new Parameter("friend_seq", FriendUID )	);
		Params.Add( new Parameter("packet_type", "68") );

		// The reply arrives later through the coroutine into AckAcceptFriend, so true here only
		// means the post was started.
		StartCoroutine( httpPost(Params, new OnResultDelegate(AckAcceptFriend)) );
		 
		return true;
	}

	private void AckAcceptFriend(bool bError, string result)
	{
		int nAck = Ack(bError, result);
		// Only success (0) or a refusal that Ack already mapped goes on; a connection error or an
		// unlisted code has already gone through Failed and ends here without Succeed.
		if (nAck != 0 && nAck != ErrorCode_HandledException)
			return;

		{
			SimpleJSON.JSONNode FriendsJson	= JsonData_Ack["friends_info"];
			// An empty "friends_info" leaves the friend list unchanged, but Succeed is still
			// called below.
			if( FriendsJson.Count > 0 )
			{
				// Only the first entry is read, even if the array holds more.
				SimpleJSON.JSONNode	InfoJson			= FriendsJson[0];

				string				kFriendUID			= InfoJson["friendid"].Value;
				FriendInfo			kFriend				= Singleton<AccountInfo>.instance.FindFriend( kFriendUID );
				bool				bIsNew				= false;
				// A UID not found locally, or one stored as a Guild friend, counts as new and is
				// passed to AddFriend; an existing Game entry is updated in place.
				if( kFriend == null )
				{
					bIsNew = true;
					kFriend							= new FriendInfo();
				}

				if( kFriend.Type == FriendInfo.FriendType.Guild )
					bIsNew = true;

				kFriend.UID								= kFriendUID;
				kFriend.Type							= FriendInfo.FriendType.Game;

				if (bIsNew)
					Singleton<AccountInfo>.instance.AddFriend(kFriendUID, kFriend);

				kFriend.LastHeartGiveTime				= InfoJson["lastgive"].Value;		// 하트 준 시간
				kFriend.NickName 						= InfoJson["nickname"].Value;		// 닉네임
				kFriend.Level							= InfoJson["level"].AsInt;			// 레벨
				kFriend.HeroUID							= InfoJson["hero_share_seq"].Value;	// 용병의 공유UID
				kFriend.HeroResIdx						= InfoJson["hero_index"].AsInt;		// 용병의 ResIdx
				kFriend.HeroGrade						= InfoJson["grade"].AsInt;			// 용병의 성급
				kFriend.HeroLevel						= InfoJson["hero_level"].AsInt;		// 용병의 레벨
				kFriend.HeroTranscend					= InfoJson["transcend"].AsInt;		// 용병의 초월
				kFriend.LastLoginTime					= InfoJson["last_login_date"].Value;// 최근 로그인 시간
				kFriend.LastStoryTakeTime				= InfoJson["laststory"].Value;		// 스토리팩 요청 시간
				kFriend.LastRelicTakeTime				= InfoJson["lastrelic"].Value;		// 전승룬 요청 시간
				// The cast keeps only the low 8 bits in an unchecked context, so a grade of 300
				// would become 44.
				kFriend.ArenaRank						= (byte)(InfoJson["champions_grade"].AsInt);

				// A missing or empty time is stored as the DEFAULT_DATE_TIME string, so the field
				// never holds an empty string.
				if( string.IsNullOrEmpty(InfoJson["heart_recv_time"].Value) )	// 하트 받은 시간
					kFriend.LastHeartToSendTime = Utility.Game.DEFAULT_DATE_TIME.ToString();
				else
					kFriend.LastHeartToSendTime = InfoJson["heart_recv_time"].Value;
			}
		}

		Succeed(result);
	}

	/// <summary>
	/// HTTP 응답 처리
	/// </summary>
	protected override int Ack(bool bError, string result)
	{
		if (bError)
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode_CannotConnect;
		}

		// Parses the body into JsonData_Ack and takes the server result code from it.
		ErrorCode = GetResultToJsonData(result, out JsonData_Ack);
		switch( ErrorCode )
		{
		case 0:
			break;

		case 1082:
			Reason = FailedReason.FriendMax;
			break;

		case 1083:
			Reason = FailedReason.HasFriend;
			break;

		case 1084:
			Reason = FailedReason.TargetFriendMax;
			break;

		case 1085:
			Reason = FailedReason.TargetFriendWaitMax;
			break;

		// Unlisted codes fail straight away and leave Reason at None, so Completed shows no popup
		// for them.
		default:
			Failed( ErrorCode.ToString() );
			return ErrorCode;
		}
	
		// The four listed refusals all come back as ErrorCode_HandledException; after this point
		// only Reason still tells them apart.
		if (ErrorCode != 0)
		{
			ErrorCode = ErrorCode_HandledException;
		}
		return ErrorCode;
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);

		// Reason None, the value after a success, matches no case and shows nothing.
		switch (Reason)
		{
		case FailedReason.FriendMax:
			{
				Singleton_PrefabUI<global::PopupMessageBox>.instance.MessageBox(
					MessageBoxType.MBT_Confirm,Localization.Get("FriendErrorMyFull"),
					null, null, null, null,
					TextAlignment.Center,
					"Sound_Ui_lobby_button_click"
				);
			}
			break;

		case FailedReason.HasFriend:
			{
				Singleton_PrefabUI<global::PopupMessageBox>.instance.MessageBox(
					MessageBoxType.MBT_Confirm,Localization.Get("FriendErrorMyFriend"),
					null, null, null, null,
					TextAlignment.Center,
					"Sound_Ui_lobby_button_click"
				);
			}
			break;

		case FailedReason.TargetFriendMax:
			{
				Singleton_PrefabUI<global::PopupMessageBox>.instance.MessageBox(
					MessageBoxType.MBT_Confirm,Localization.Get("FriendErrorFull"),
					null, null, null, null,
					TextAlignment.Center,
					"Sound_Ui_lobby_button_click"
				);
			}
			break;

		case FailedReason.TargetFriendWaitMax:
			{
				Singleton_PrefabUI<global::PopupMessageBox>.instance.MessageBox(
					MessageBoxType.MBT_Confirm,Localization.Get("FriendErrorFull2"),
					null, null, null, null,
					TextAlignment.Center,
					"Sound_Ui_lobby_button_click"
				);
			}
			break;
		}
	}
}
