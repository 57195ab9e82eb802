/*
 * Posts the account UID with packet type 154 and, on success, stores the returned hero index and
 * the account's new gem value. Its Ack override runs the base parsing and maps three codes to a
 * FailedReason, calling Failed for any other non-OK code. Ack_OpenLastHero calls Succeed for both
 * OK and mapped codes. Completed then shows a localized message for each mapped reason.
 */
using UnityEngine;
using System.Collections.Generic;

[PosLogProtocol]
public class WebProtocol_HeroCombine_OpenLastHero : WebProtocol
{
	public enum FailedReason
	{
		None,
		HackCheck,
		AlreadyProcessed,
		LowGems,
		Illegality,
		NoHero,
	}
	
	/// <summary>
	/// Written by Ack and read by Completed to pick a message; None produces no message.
	/// </summary>
	FailedReason Reason = FailedReason.None;

	/// <summary>
	/// Starts empty, so OpenHeroID returns an empty string until a successful reply arrives.
	/// </summary>
	private string Reward_HeroResID = string.Empty;

	public WebProtocol_HeroCombine_OpenLastHero()
	{
	}

	public string OpenHeroID {
		get { return Reward_HeroResID; }
	}

	/// <summary>
	/// This override declares no default arguments, so callers using this type must pass both
	/// callbacks.
	/// </summary>
	public override bool Request (OnAckDelegate InOnSucceed, OnAckDelegate InOnFailed)
	{
		if( false == base.Request( InOnSucceed, InOnFailed ) )
			return false;

		List<WebProtocol.Parameter> Params = new List<WebProtocol.Parameter>();
		Params.Add( new WebProtocol.Parameter("user_seq", Singleton<AccountInfo>.instance.Account.UID ) );
		Params.Add( new WebProtocol.Parameter("packet_type", "154") );		
		StartCoroutine( httpPost(Params, Ack_OpenLastHero) );
		return true;
	}

	public void Ack_OpenLastHero(bool bError, string result)
	{
		Ack( bError, result );

		if(ErrorCode != ERROR_OK)
		{
			Succeed(result);		
			return;
		}

		// hero_index and crystal are kept as raw strings, and Gem receives the reply value
		// unconverted.
		Reward_HeroResID = JsonData_Ack["hero_index"].Value;

		Singleton<AccountInfo>.instance.Account.Gem = JsonData_Ack["crystal"].Value;

		Succeed( result );
	}

	protected override int Ack(bool bError, string result)
	{
		// base.Ack sets ErrorCode, and the switch records a reason for codes shown to the user.
		// Example: 1150 sets LowGems and returns 1150 without calling Failed, so Ack_OpenLastHero
		// takes its non-OK branch and calls Succeed. A code such as 1200 reaches the default
		// branch and calls Failed.
		base.Ack(bError, result);
		
		switch(ErrorCode)
		{
			case ERROR_OK:
				Reason = FailedReason.None;
				break;
			case 1149:
				Reason = FailedReason.AlreadyProcessed;
				break;
			case 1150:
				Reason = FailedReason.LowGems;
				break;
			case 1151:
				Reason = FailedReason.NoHero;
				break;
			default:
				Failed( ErrorCode.ToString() );
				return ErrorCode;
		}
		return ErrorCode;
	}

	protected override void Completed(bool bError, string result)
	{
		// base.Completed runs before the message is chosen.
		base.Completed (bError, result);
		
		switch(Reason)
		{
			case FailedReason.AlreadyProcessed:
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( 
				                                      MessageBoxType.MBT_Confirm, 
				                                      Localization.Get ("NoticeProcessed"), 
				                                      null, 
				                                      null, 
				                                      null, 
				                                      null);
				break;
			case FailedReason.LowGems:
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( 
				                                      MessageBoxType.MBT_Confirm, 
				                                      Localization.Get ("ErrorLowJewel2"), 
				                                      null, 
				                                      null, 
				                                      null, 
				                                      null);
				break;
			case FailedReason.NoHero:
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( 
				                                      MessageBoxType.MBT_Confirm, 
				                                      Localization.Get ("NoticeNoHero"), 
				                                      null, 
				                                      null, 
				                                      null, 
				                                      null);
				break;
		}
	}
}
