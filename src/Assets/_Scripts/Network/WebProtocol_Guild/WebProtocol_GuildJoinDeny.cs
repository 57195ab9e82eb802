/*
 * Rejects a pending request to join the current guild. Request posts the account's Guild_ID and
 * the target user's seq, and Ack turns the reply into ErrorCode and any popup before
 * Ack_AcceptDenyGuild reports back. Callers set targetUserUID before calling Request.
 */
using System.Collections.Generic;
using UnityEngine;


public class WebProtocol_GuildJoinDeny : WebProtocol
{		private string			TargetUserUID;

		public WebProtocol_GuildJoinDeny() : base() {}
		
		public string targetUserUID
		{
			get	{		return TargetUserUID;		}
			set {		TargetUserUID = value;		}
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
				if (base.Request(InOnSucceed, InOnFailed) == false)
						return false;
				
				List<Parameter> kParameters = new List<Parameter>();
				kParameters.Add(new Parameter("guild_seq", AccountInfo.instance.Account.Guild_ID));
				kParameters.Add(new Parameter("target_seq", TargetUserUID));
				// The packet_type value selects the server operation, and each protocol class
				// sends its own fixed value.
				kParameters.Add(new Parameter("packet_type", "40"));
				
				StartCoroutine(httpPost( kParameters, Ack_AcceptDenyGuild));
				return true;
		}
		
		private void Ack_AcceptDenyGuild(bool bError, string result)
		{
			Ack(bError, result);
			if (ErrorCode != 0) {
				Succeed(result);
				return;
			}
			
			Succeed(result);
		}

		/// <summary>
		/// A connection error sets ErrorCode_CannotConnect and calls Failed. Codes 1051 and 1073
		/// show a confirm popup and are then collapsed to ErrorCode_HandledException, so callers
		/// get one value for any error the user has already seen. Any other non-zero code calls
		/// Failed with the raw code and returns it unchanged.
		/// </summary>
		protected override int Ack(bool bError, string result)
		{
			if (bError)
			{
					ErrorCode = ErrorCode_CannotConnect;

					Failed(result);
	
					return (ErrorCode_CannotConnect);
			}
			
			
			ErrorCode = GetResultToJsonData(result, out JsonData_Ack, true);
			
			switch( ErrorCode )
			{
					case 0:
							break;
					case 1051: // 대기리스트에 유저가 없음
							Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("GuildNotWaitAccept"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
							break;
					case 1073: // 길드 멤버가 아님
							Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotGuildMember"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
							break;
					default:
							Failed( ErrorCode.ToString() );
							return( ErrorCode );
			}
			
			if (ErrorCode != 0) {
				ErrorCode = ErrorCode_HandledException;
			}
			
			return( ErrorCode );
		}
}
