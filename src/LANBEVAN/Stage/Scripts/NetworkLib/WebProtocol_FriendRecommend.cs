/*
 * Recommends a user by nickname (packet type 110). Ack maps server code 771 to InvalidUserInfo and
 * 772 to HasRecommendFriend, reports both as ErrorCode_HandledException, and sends any other
 * non-zero code to Failed. AckRecommendFriend then calls Succeed whatever Ack returned, and
 * Completed shows a localized popup for the two known refusals. Reason is public so callers can
 * read which outcome occurred.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_FriendRecommend : WebProtocol
{
	public enum		FailedReason
	{
		None,
		InvalidUserInfo,
		HasRecommendFriend,
	}


	/// <summary>
	/// Assigned only in the 0, 771 and 772 branches of Ack; other outcomes leave the earlier value.
	/// </summary>
	public FailedReason	Reason;
	public string		nickName;

	public WebProtocol_FriendRecommend()
	{
	}

	protected override int Ack(bool bError, string result)
	{
		if (bError)
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode_CannotConnect;
		}

		ErrorCode = GetResultToJsonData(result, out JsonData_Ack);
		// 771 means no such user to recommend and 772 means a recommendation was already made;
		// each maps to a Reason and a popup in Completed.
		switch( ErrorCode )
		{
		case 0:
			Reason = FailedReason.None;
			break;

		// 추천 친구가 없다.
		case 771:
			Reason = FailedReason.InvalidUserInfo;
			break;

		// 이미 추천한 친구이다.
		case 772:
			Reason = FailedReason.HasRecommendFriend;
			break;

		default:
			Failed( ErrorCode.ToString() );
			return ErrorCode;
		}

		// Both known refusals come back as ErrorCode_HandledException; only Reason still tells
		// them apart.
		if (ErrorCode != 0)
		{
			ErrorCode = ErrorCode_HandledException;
		}
		return ErrorCode;
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);

		// None matches no case, so a success shows no popup.
		switch (Reason)
		{
		case FailedReason.InvalidUserInfo:
			{
				Singleton_PrefabUI<global::PopupMessageBox>.instance.MessageBox(
					MessageBoxType.MBT_Confirm,Localization.Get("ErrorFriendCall"),
					null, null, null, null,
					TextAlignment.Center,
					"Sound_Ui_lobby_button_click"
				);
			}
			break;

		case FailedReason.HasRecommendFriend:
			{
				Singleton_PrefabUI<global::PopupMessageBox>.instance.MessageBox(
					MessageBoxType.MBT_Confirm,Localization.Get("ErrorFriendHasRecommend"),
					null, null, null, null,
					TextAlignment.Center,
					"Sound_Ui_lobby_button_click"
				);
			}
			break;
		}
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (false == base.Request(InOnSucceed, InOnFailed))
			return false;

		List<Parameter> Params = new List<Parameter>();
		Params.Add( new Parameter("packet_type", "110") );
		Params.Add( new Parameter("nickname", nickName)	);
		StartCoroutine( httpPost(Params, new OnResultDelegate(AckRecommendFriend)) );
		 
		return true;
	}

	private void AckRecommendFriend(bool bError, string result)
	{
		// The return value is ignored; Succeed runs after every outcome, including those where Ack
		// called Failed.
		Ack(bError, result);
		Succeed(result);
	}
	
}
