/*
 * Leaves the current guild. Request posts the account's Guild_ID, and Ack maps the reply to
 * ErrorCode and Reason. On success, Ack_GuildOut resets the account and AccountInfo.instance.Guild
 * to the no-guild state. Completed shows the raid-time popup when Reason records that the server
 * refused the exit, and Reset clears Reason for reuse.
 */
using System.Collections.Generic;
using UnityEngine;


public class WebProtocol_GuildOut : WebProtocol
{		
		FailedReason Reason = FailedReason.None;
		
		public WebProtocol_GuildOut() : base() {}
		
		protected override void Reset()
		{
				base.Reset();
				
				Reason = FailedReason.None;
		}

		public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
		{
				if (base.Request(InOnSucceed, InOnFailed) == false)
						return false;
				
				List<Parameter> kParameters = new List<Parameter>();
				kParameters.Add(new Parameter("guild_seq", AccountInfo.instance.Account.Guild_ID));
				kParameters.Add(new Parameter("packet_type", "33"));
				
				StartCoroutine(httpPost( kParameters, Ack_GuildOut));
				return true; 
		}
		
		private void Ack_GuildOut(bool bError, string result)
		{
			Ack(bError, result);
			if (ErrorCode != 0) {
				Succeed(result);
				return;
			}
			
			// 길드에 없음으로 초기화
			AccountInfo.instance.Account.Guild_ID = "0";
			AccountInfo.instance.Account.Guild_MyGrade = GuildUserInfo.EGrade.Normal;
			AccountInfo.instance.Account.Guild_GiveHeartCount = string.Empty;
			AccountInfo.instance.Account.Guild_CoolTimeGiveHeart = string.Empty;
			AccountInfo.instance.Account.Guild_TowerDefensePlayNum = string.Empty;
			AccountInfo.instance.Account.Guild_TowerDefenseScore = string.Empty;
			// The guild fields reset here are the same ones InitGuildInfo in
			// WebProtocol_GuildMyInfo resets.
			var refGInfo = AccountInfo.instance.Guild;
			refGInfo.userList.Clear();
			refGInfo.UID = string.Empty;
			refGInfo.Name = string.Empty;
			refGInfo.MarkIcon = string.Empty;
			refGInfo.HeartCount = 0;
			refGInfo.Notice = string.Empty;
			refGInfo.gtdPoint = 0;
			refGInfo.trophy1 = 0;
			refGInfo.trophy2 = 0;
			refGInfo.trophy3 = 0;
			refGInfo.trophy4 = 0;
			refGInfo.trophy5 = 0;
			refGInfo.trophy6 = 0;
			refGInfo.Grade = 0;
			refGInfo.Ranking = 0;
			
			// Moving the last refresh time back ten minutes makes any elapsed-time check against
			// it treat the guild data as ten minutes older than it is.
			AccountInfo.instance.RefreshGuildInfoTime = AccountInfo.instance.RefreshGuildInfoTime.AddMinutes(-10);
			
			Succeed(result);
			
		}

		protected override void Completed(bool bError, string result)
		{
				base.Completed(bError, result);
				
				// Runs after the base handling, and only CantOutTime produces a popup.
				switch (Reason)
				{
					case FailedReason.CantOutTime:
							Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("ErrorRaidTimeNotOut"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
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
			
			switch( ErrorCode)
			{
					case 0:
							break;
					// 756 is the only handled refusal. It is stored as CantOutTime and collapsed
					// to ErrorCode_HandledException, while any other non-zero code calls Failed
					// and is returned raw.
					case 756:
							Reason = FailedReason.CantOutTime;
							break;
					default:
							Failed(ErrorCode.ToString());
							return ErrorCode;
			}
			
			if (ErrorCode != 0) {
				ErrorCode = ErrorCode_HandledException;
			}
			
			return( ErrorCode );
		}
		
		private enum FailedReason
		{
			None,
			CantOutTime,
		}
}
