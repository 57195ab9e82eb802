/*
 * Sends a request to join a guild. Request posts the guild seq, and Ack maps the reply's error
 * code to a popup whose text depends on whether the join was automatic. Callers set guildUID
 * before Request, and also GuildMaxCount and GuildAutoJoinFlag. Those two public fields are read
 * only when the server rejects the join because the wait list or the guild is full.
 */
using System.Collections.Generic;
using UnityEngine;


public class WebProtocol_GuildJoinSend : WebProtocol
{
		private string GuildUID;
	
		/// <summary>
		/// Shown in the full-guild message, and used only when GuildAutoJoinFlag is true.
		/// </summary>
		public int GuildMaxCount;
		public bool GuildAutoJoinFlag;
	
		public WebProtocol_GuildJoinSend() : base() {}
		
		public string guildUID
		{
			get	{		return GuildUID;		}
			set {		GuildUID = value;		}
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
				kParameters.Add(new Parameter("guild_seq", GuildUID));
				kParameters.Add(new Parameter("packet_type", "35"));
				
				StartCoroutine(httpPost( kParameters, Ack_GuildJoinSend));
				return true;
		}
		

		private void Ack_GuildJoinSend(bool bError, string result)
		{
				Ack(bError, result);
				if (ErrorCode != 0)
				{
						Succeed(result);
						return;
				}
				
				Succeed(result);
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
						case 1059: // 이미 길드원입니다
						case 1060: // 자동가입 신청인데 이미 신청했음.
                            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildIn"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
								break;
						case 1061: // 1061, 1062 가입 신청인데 대기유저가 많음. 신청안됨
						case 1062: // 자동가입 신청인데 대기유저가 많음. 신청안됨		
						case 1076: // 길드맥스유저가 되서 가입안됨
								// Without auto-join, a fixed wait-list text is shown. With it, the
								// localized template is formatted with GuildMaxCount, so a {0} in
								// the template and a count of 30 put 30 in that place.
								if( !GuildAutoJoinFlag)
									Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildWaitListMax"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
								else
								{
									System.Text.StringBuilder sb = Utility.Game.stringBuilder;
									// The builder is shared, so it is emptied before use and again
									// afterwards, leaving no text for its next user.
									sb.Length = 0;
									sb.AppendFormat(Localization.Get("ErrorGuildFullNoJoin"), GuildMaxCount);
                                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, sb.ToString(), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
									sb.Length = 0;
								}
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
