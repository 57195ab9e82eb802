/*
 * Registers the player for an event by sending packet type 129 with the account nickname and the
 * entered event id. Ack turns the known rejection codes into a FailedReason. AckEventRegister then
 * clears the entered id and calls Succeed, and Completed shows a localized popup for that reason.
 */
using System.Collections.Generic;
using UnityEngine;

public class WebProtocol_EventRegister : WebProtocol
{
	public enum FailedReason
	{
		None,
		RegisteredID,
		FailedEventID,
		EndEvent
	}

	/// <summary>
	/// This is public so callers can read, after the callback, why a registration was refused.
	/// </summary>
	public WebProtocol_EventRegister.FailedReason Reason;

	public string EventNick;

	public WebProtocol_EventRegister()
	{
	}

	/// <summary>
	/// None and any unlisted reason return without a popup.
	/// </summary>
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
		switch (this.Reason)
		{
			case WebProtocol_EventRegister.FailedReason.RegisteredID:
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrprEventRegisteredID"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				break;
			}
			case WebProtocol_EventRegister.FailedReason.FailedEventID:
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorEventFailed"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				break;
			}
			case WebProtocol_EventRegister.FailedReason.EndEvent:
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorEventEnd"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				break;
			}
			default:
			{
				return;
			}
		}
	}

	/// <summary>
	/// Codes 748 and 749 mean RegisteredID, 745 means FailedEventID and 738 means EndEvent. Each of
	/// these codes is rewritten to ErrorCode_HandledException. Other nonzero codes go to Failed and
	/// are returned unchanged, and a transport error becomes ErrorCode_CannotConnect.
	/// </summary>
	protected override int Ack(bool bError, string result)
	{
		int errorCode;
		if (bError)
		{
			base.ErrorCode = ErrorCode_CannotConnect;
			base.Failed(result);
			errorCode = ErrorCode_CannotConnect;
		}
		else
		{
			base.ErrorCode = WebProtocol.GetResultToJsonData(result, out this.JsonData_Ack, true);
			switch (base.ErrorCode)
			{
				case 0:
				{
					this.Reason = WebProtocol_EventRegister.FailedReason.None;
					break;
				}
				case 748:
				case 749:
				{
					this.Reason = WebProtocol_EventRegister.FailedReason.RegisteredID;
					break;
				}
				case 745:
				{
					this.Reason = WebProtocol_EventRegister.FailedReason.FailedEventID;
					break;
				}
				case 738:
				{
					this.Reason = WebProtocol_EventRegister.FailedReason.EndEvent;
					break;
				}
				default:
				{
					base.Failed(base.ErrorCode.ToString());
					errorCode = base.ErrorCode;
					return errorCode;
				}
			}
			if (base.ErrorCode != 0)
			{
				base.ErrorCode = ErrorCode_HandledException;
			}
			errorCode = base.ErrorCode;
		}
		return errorCode;
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}
		List<WebProtocol.Parameter> mParams = new List<WebProtocol.Parameter>()
		{
			new WebProtocol.Parameter("packet_type", "129"),
			new WebProtocol.Parameter("nickname", Singleton<AccountInfo>.instance.Account.NickName),
			new WebProtocol.Parameter("event_id", this.EventNick)
		};
		base.StartCoroutine(this.httpPost(mParams, new OnResultDelegate(this.AckEventRegister)));
		return true;
	}

	private void AckEventRegister(bool bError, string result)
	{
		// EventNick is cleared and Succeed is called on every outcome, so callers must check
		// ErrorCode or Reason to learn the result.
		this.Ack(bError, result);
		this.EventNick = string.Empty;
		base.Succeed(result);
	}
}
