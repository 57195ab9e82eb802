/*
 * Loads the signed-in user's guild and then its members. AckMyGuildInfo copies the first
 * guild_info entry into AccountInfo.instance.Guild and Guild_ID, collects member seqs from
 * enter_guild, and hands them to WebProtocol_GuildMemberInfo. An empty guild_info resets the
 * account to having no guild. Succeed runs before the member fetch. The second callback given to
 * Request is kept in tmpSucceed and called from AckFriendMember, which also resets the indicator,
 * the enabled flag and bIsRequesting.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;


public class WebProtocol_GuildMyInfo : WebProtocol
{		
		/// <summary>
		/// Holds the second callback passed to Request until the member fetch finishes.
		/// </summary>
		private OnAckDelegate tmpSucceed;
		public WebProtocol_GuildMyInfo() : base() {fWaitingIndicatorDelayTime = 0f;}
		
		/// <summary>
		/// Passed by reference to the member protocol as its MemberSeqs, so that protocol's Clear
		/// also empties this list.
		/// </summary>
		List<string> UserSeqList = new List<string>();
		protected override void Reset()
		{
				UserSeqList.Clear();
				base.Reset();
		}
		

		protected override void Completed(bool bError, string result)
		{
				base.Completed(bError, result);
		}

		public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
		{
				// The base receives no failure callback; the caller's second callback goes to
				// tmpSucceed instead.
				if (base.Request(InOnSucceed, null) == false)
						return false;
				
				tmpSucceed = InOnFailed;
				List<Parameter> kParameters = new List<Parameter>();
				kParameters.Add(new Parameter("packet_type", "98"));
				
				
				StartCoroutine(httpPost( kParameters, AckMyGuildInfo));
				return true; 
		}
		
		private void AckMyGuildInfo(bool bError, string result)
		{
			Ack(bError, result);
			if (ErrorCode != 0) {
				return;
			}

			var refGInfo = AccountInfo.instance.Guild;
			refGInfo.userList.Clear();
			
			SimpleJSON.JSONNode GuildInfoData = JsonData_Ack["guild_info"];
			if (GuildInfoData.Count > 0)
			{
				// Stamped only when a guild was found.
				AccountInfo.instance.RefreshGuildInfoTime = DateTime.Now;
				SimpleJSON.JSONNode ItemArray = GuildInfoData[0];

				if (Launch.LaunchConfig.IsWorldVersion())
				{
					refGInfo.UID = ItemArray["guild_seq"].Value;
				}
				else
				{
					refGInfo.UID = ItemArray["uid"].Value;
				}
				refGInfo.Name = ItemArray["guildname"].Value;
				refGInfo.MarkIcon = ItemArray["guildmark"].Value;
				refGInfo.HeartCount = ItemArray["guildheart"].AsInt;
				refGInfo.Notice = ItemArray["guildmessage"].Value;
				refGInfo.gtdPoint = 0;
				refGInfo.trophy1 = ItemArray["trophy1"].AsInt;
				refGInfo.trophy2 = ItemArray["trophy2"].AsInt;
				refGInfo.trophy3 = ItemArray["trophy3"].AsInt;
				refGInfo.trophy4 = ItemArray["trophy4"].AsInt;
				refGInfo.trophy5 = ItemArray["trophy5"].AsInt;
				refGInfo.trophy6 = ItemArray["trophy6"].AsInt;
				refGInfo.Grade = ItemArray["guildgrade"].AsInt;
				refGInfo.Ranking = ItemArray["guildranking"].AsInt;
				refGInfo.GuildMaxUserCount = ItemArray["max_member"].AsInt;
				refGInfo.GuildRaidMaxJoinCount = ItemArray["max_guild_raid_count"].AsInt;
				refGInfo.AutoJoinFlag = ItemArray["is_auto"].AsInt == 1;
				refGInfo.BoardNotice = ItemArray["board_message"].Value;

				AccountInfo.instance.Account.Guild_ID = refGInfo.UID;
				
				SimpleJSON.JSONNode ItemArray2 = JsonData_Ack["enter_guild"];
				for (int i = 0 ; i < ItemArray2.Count ; ++ i)
				{
					if (Launch.LaunchConfig.IsWorldVersion())
					{
						UserSeqList.Add(ItemArray2[i]["user_seq"].Value);
					}
					else
					{
						UserSeqList.Add(ItemArray2[i]["memberaccountid"].Value);
					}
				}
				
				Succeed(result);
				
				// 길드멤버의 정보를 갱신해준다.
				refGInfo.userList.Clear();
				
				WebProtocol_GuildMemberInfo InfoProtocol = (WebProtocol_GuildMemberInfo)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildMemberInfo));
				if( InfoProtocol != null )
				{
					InfoProtocol.RefGInfo = refGInfo;
					InfoProtocol.MemberSeqs = UserSeqList;
					// AckFriendMember is registered as both the success and the failure callback,
					// so the stored callback receives whatever code the member protocol passes.
					InfoProtocol.Request( AckFriendMember, AckFriendMember);
				}
			}
			else
			{
				InitGuildInfo();
				Succeed(result);
			}
		}

		private void AckFriendMember(int iErrorCode)
		{
			UserSeqList.Clear();
			Singleton_PrefabUI<WaitingIndicator>.instance.Close();
			this.enabled = false;
			bIsRequesting = false;
			if (tmpSucceed != null)
				tmpSucceed(iErrorCode);
		}
		
		private void InitGuildInfo()
		{
			// 길드에 없음으로 초기화
			AccountInfo.instance.Account.Guild_ID = "0";
			// Guild_ID "0" marks no guild, the same value GuildOut writes when the user leaves.
			AccountInfo.instance.Account.Guild_MyGrade = GuildUserInfo.EGrade.Normal;
			AccountInfo.instance.Account.Guild_GiveHeartCount = string.Empty;
			AccountInfo.instance.Account.Guild_CoolTimeGiveHeart = string.Empty;
			AccountInfo.instance.Account.Guild_TowerDefensePlayNum = string.Empty;
			AccountInfo.instance.Account.Guild_TowerDefenseScore = string.Empty;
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
		}
}
