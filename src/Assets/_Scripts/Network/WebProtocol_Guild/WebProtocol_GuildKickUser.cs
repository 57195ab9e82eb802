/*
 * Removes a member from the current guild. Request posts the guild ID and the chosen member's seq,
 * Ack records known refusals in Reason, and Completed turns Reason into a popup. The member is
 * dropped from the local guild user list whatever the server answered. Reset clears Reason so a
 * reused instance starts with no pending popup.
 */
using System.Collections.Generic;
using UnityEngine;


public class WebProtocol_GuildKickUser : WebProtocol
{
		private string TargetUserUID;
		
		public WebProtocol_GuildKickUser() : base() {}
		
		public string targetUserUID
		{
			get	{		return TargetUserUID;		}
			set {		TargetUserUID = value;		}
		}
		
		/// <summary>
		/// Set by Ack from the server code and read by Completed; None means no popup.
		/// </summary>
		FailedReason Reason = FailedReason.None;
		
		protected override void Reset()
		{
				base.Reset();
				
				Reason = FailedReason.None;
		}
		
		private enum FailedReason
		{
			None,
			CantOutTime,
			HaveNotMemeber,
		}
		
		public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
		{
				if (base.Request(InOnSucceed, InOnFailed) == false)
						return false;
				
				List<Parameter> kParameters = new List<Parameter>();
				kParameters.Add(new Parameter("guild_seq", AccountInfo.instance.Account.Guild_ID));
				kParameters.Add(new Parameter("select_user_seq", TargetUserUID));
				kParameters.Add(new Parameter("packet_type", "34"));
				
				StartCoroutine(httpPost( kParameters, Ack_GuildKickUser));
				return true; 
		}
		
		private void Ack_GuildKickUser(bool bError, string result)
		{
			// Ack runs first so that Reason and ErrorCode are set before Succeed reports.
			Ack(bError, result);
			// 실패시에도 유저 지워지긴 해야 한다.
			if( AccountInfo.instance.Guild.userList.ContainsKey( TargetUserUID))
				AccountInfo.instance.Guild.userList.Remove( TargetUserUID);
			
			Succeed(result);

		}

		protected override void Completed(bool bError, string result)
		{
				base.Completed(bError, result);
				
				switch (Reason)
				{
					case FailedReason.CantOutTime:
							Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("ErrorRaidTimeNotOut"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
							break;
							
					// For a target who is not a member, the entry is removed here as well, and the
					// not-a-member popup is shown.
					case FailedReason.HaveNotMemeber:
							// 있는데 지운거면 지인목록에서 제외
							if( AccountInfo.instance.Guild.userList.ContainsKey( TargetUserUID))
								AccountInfo.instance.Guild.userList.Remove( TargetUserUID);
							Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorNotGuildMember"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
							break;
				}
		}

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
					// 755 maps to the raid-time refusal and 1051 to a target who is not a member.
					// Both become ErrorCode_HandledException below, while unknown codes call
					// Failed with the raw code.
					case 755:
							Reason = FailedReason.CantOutTime;
							break;
					case 1051:
							Reason = FailedReason.HaveNotMemeber;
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
