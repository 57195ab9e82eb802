/*
 * Sends a friend request to FriendUID (packet type 67) and refuses at once, returning false, when
 * that UID is the player's own. Ack maps six server codes to a private FailedReason, reports them
 * as ErrorCode_HandledException, and sends any other non-zero code to Failed. AckRequestFriend
 * calls Succeed after every reply, and Completed shows the localized popup for the Reason. Codes
 * 1082 to 1085 use the same message keys as the accept request.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// G3_래거시::Protocol
/// 
/// -= 친구 요청 =-
/// req_protocol.Friend_PacketType.ADD_FRIEND
/// </summary>
public class WebProtocol_FriendRequest : WebProtocol 
{
	public string		FriendUID;		// 친구 UID
	/// <summary>
	/// Written by Ack and read by Completed; cleared in Reset and in Request.
	/// </summary>
	private FailedReason Reason;
	
	private enum	FailedReason
	{
		None,
		HasFriend,
		FriendMax,
		FriendMyMax,
		FriendWaitMax,
		HasRequest,				//이미 요청 진행중인 상태
		KakaoFriend
	}

	public WebProtocol_FriendRequest()
	{
	}

	protected override void Reset()
	{
		base.Reset();
		Reason = FailedReason.None;
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		// This check runs before base.Request, so a request to oneself calls neither the base nor
		// any callback.
		if (FriendUID == Singleton<AccountInfo>.instance.Account.UID)
		{
			return false;	//자기 자신은 친구 요청 할수 없게 수정
		}

		if (false == base.Request(InOnSucceed, InOnFailed))
			return false;

		//친구 추가하는곳
		Reason = FailedReason.None;
		List<Parameter> Params = new List<Parameter>();
		Params.Add( new Parameter("friend_seq", FriendUID )	);
		Params.Add( new Parameter("packet_type", "67") );

		StartCoroutine( httpPost(Params, new OnResultDelegate(AckRequestFriend)) );

		return true;
	}

	private void AckRequestFriend(bool bError, string result)
	{
		Ack(bError, result);
		// Succeed runs whatever Ack returned; failures are shown through Reason in Completed.
		Succeed(result);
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
		// 1082 means the player's own list is full and 1084 means the target's list is full,
		// matching FriendErrorMyFull and FriendErrorFull in Completed.
		switch( ErrorCode )
		{
		case 0:
			break;

        case 1082:
            Reason = FailedReason.FriendMyMax;
            break;

		case 1083:
			Reason = FailedReason.HasFriend;
			break;

		case 1084:
			Reason = FailedReason.FriendMax;
			break;

		case 1085:
			Reason = FailedReason.FriendWaitMax;
			break;

		case 888:
			Reason = FailedReason.HasRequest;
			break;

		case 878:
			Reason = FailedReason.KakaoFriend;
			break;

		// Unlisted codes fail at once and leave Reason at None, so no popup follows.
		default:
			Failed( ErrorCode.ToString() );
			return ErrorCode;
		}
	
		// All six known refusals come back as one handled code; only Reason keeps the detail.
		if (ErrorCode != 0)
		{
			ErrorCode = ErrorCode_HandledException;
		}
		return ErrorCode;
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);

		// Each Reason shows one confirm box with its own localization key; None shows nothing.
		switch (Reason)
		{
		case FailedReason.FriendMax:
			{
				Singleton_PrefabUI<global::PopupMessageBox>.instance.MessageBox(
					MessageBoxType.MBT_Confirm,Localization.Get("FriendErrorFull"),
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

        case FailedReason.FriendMyMax:
            {
                Singleton_PrefabUI<global::PopupMessageBox>.instance.MessageBox(
                    MessageBoxType.MBT_Confirm, Localization.Get("FriendErrorMyFull"),
                    null, null, null, null,
                    TextAlignment.Center,
                    "Sound_Ui_lobby_button_click"
                );
            }
            break;

		case FailedReason.FriendWaitMax:
			{
				Singleton_PrefabUI<global::PopupMessageBox>.instance.MessageBox(
					MessageBoxType.MBT_Confirm, Localization.Get("FriendErrorFull2"),
					null, null, null, null, 
					TextAlignment.Center,
					"Sound_Ui_lobby_button_click"
				);
			}
			break;

		case FailedReason.HasRequest:
			{
				Singleton_PrefabUI<global::PopupMessageBox>.instance.MessageBox(
					MessageBoxType.MBT_Confirm, Localization.Get("FriendErrorRequest"),
					null, null, null, null,
					TextAlignment.Center,
					"Sound_Ui_lobby_button_click"
					);
			}
			break;

		case FailedReason.KakaoFriend:
			{
				Singleton_PrefabUI<global::PopupMessageBox>.instance.MessageBox(
					MessageBoxType.MBT_Confirm, Localization.Get("FriendErrorKakaoFriend"),
					null, null, null, null,
					TextAlignment.Center,
					"Sound_Ui_lobby_button_click"
					);
			}
			break;
		}

	}
}
