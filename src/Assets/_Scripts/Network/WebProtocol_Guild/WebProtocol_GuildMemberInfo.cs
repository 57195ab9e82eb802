/*
 * Fetches guild member details in batches of up to GetLength seqs and adds one GuildUserInfo per
 * returned member to RefGInfo.userList. Callers set RefGInfo and MemberSeqs, then Request starts
 * RecursiveGetMemberInfo. The reply handler parses each batch and either requests the next one or,
 * once StartCount reaches the end of MemberSeqs, clears MemberSeqs, calls Succeed and shuts the
 * request down. The signed-in user's own entry also updates the account's guild fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class WebProtocol_GuildMemberInfo : WebProtocol
{
		public WebProtocol_GuildMemberInfo() : base() {fWaitingIndicatorDelayTime = 0f;}
		
		public List<string> MemberSeqs = new List<string>();
		public GuildInfo RefGInfo;
		
		/// <summary>
		/// Index in MemberSeqs of the first seq for the next batch; Reset sets it back to 0.
		/// </summary>
		private int StartCount;
		private int GetLength = 30;
		

		protected override void Reset()
		{
				base.Reset();
				
				StartCount = 0;
		}


		public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
		{
				if (base.Request(InOnSucceed, InOnFailed) == false)
						return false;
				
				RecursiveGetMemberInfo();
				return true; 
		}
		
		private void RecursiveGetMemberInfo()
		{
				List<Parameter> kParameters = new List<Parameter>();
				kParameters.Add(new Parameter("guild_seq", RefGInfo.UID));
				kParameters.Add(new Parameter("packet_type", "106"));
			
				List<string> MemberSeqsTemp = new List<string>();
				bool endFlg = false;
				// Takes seqs StartCount to StartCount+GetLength-1, and running past the list sets
				// endFlg. With 65 seqs and GetLength 30, StartCount goes 0, 30, 60, then 65,
				// giving posts of 30, 30 and 5 seqs. An empty list still sends one post with no
				// member parameters.
				for( int i = StartCount; i < StartCount + GetLength; ++i)
				{
					if( MemberSeqs.Count <= i)
					{
						endFlg = true;
						break;
					}
					MemberSeqsTemp.Add( MemberSeqs[i]);
				}
			
				if( endFlg)
					StartCount = MemberSeqs.Count;
				else
					StartCount += GetLength;
				
				// Parameters are numbered member1 upward within each batch. An empty seq is
				// skipped, which leaves a gap in the numbering.
				for (int i = 0 ; i < MemberSeqsTemp.Count ; ++ i)
				{
					if( !string.IsNullOrEmpty( MemberSeqsTemp[i]))
						kParameters.Add(new Parameter( string.Format("member{0}", i + 1), MemberSeqsTemp[i]));
				}
				
				StartCoroutine(httpPost( kParameters, AckMyGuildMemeberInfo));
		}
		
		private void AckMyGuildMemeberInfo(bool bError, string result)
		{
			Ack(bError, result);
			// On error the batches stop without Succeed, and the indicator, enabled flag and
			// bIsRequesting are reset here just as on the success path.
			if (ErrorCode != 0) {
				MemberSeqs.Clear();
				Singleton_PrefabUI<WaitingIndicator>.instance.Close();
				this.enabled = false;
				bIsRequesting = false;
				return;
			}
			
			SimpleJSON.JSONNode Array = JsonData_Ack["members"];
			for( int i = 0; i < Array.Count; ++i)
			{
				SimpleJSON.JSONNode GuildMemberListData = Array[i];
				GuildUserInfo guser = new GuildUserInfo();
				guser.GiveHeartCount = GuildMemberListData["heartdonation"].AsInt;
				guser.LastConnectTime = GuildMemberListData["lastjoin"].Value;
				string gtdpoint = GuildMemberListData["gtdpoint"].Value;
				// gtdpoint may arrive as an integer or as a decimal. A decimal string such as
				// "12.6" is parsed with the invariant culture and rounded to 13.
				if( string.IsNullOrEmpty(gtdpoint))
					guser.GtdPoint = 0;
				else
				{
					int ptTemp = 0;
					if( int.TryParse( gtdpoint, out ptTemp))
						guser.GtdPoint = ptTemp;
					else
						guser.GtdPoint = Mathf.RoundToInt( float.Parse( gtdpoint, System.Globalization.CultureInfo.InvariantCulture));
				}
				guser.GuildGrade = (GuildUserInfo.EGrade) GuildMemberListData["membergrade"].AsInt;
				guser.GuildRaidJoinCount = GuildMemberListData["guild_tower_count"].AsInt;
				if( guser.fInfo == null)
					guser.fInfo = new FriendInfo();
				guser.fInfo.HeroUID = GuildMemberListData["hero_share_seq"].Value;
				// The world version and the other version use different keys for the member's seq,
				// name and level.
				if (Launch.LaunchConfig.IsWorldVersion())
				{
					guser.fInfo.UID = GuildMemberListData["user_seq"].Value;
					guser.fInfo.NickName = GuildMemberListData["nickname"].Value;
					guser.fInfo.Level = GuildMemberListData["level"].AsInt;
				}
				else
				{
					guser.fInfo.UID = GuildMemberListData["memberaccountid"].Value;
					guser.fInfo.NickName = GuildMemberListData["membername"].Value;
					guser.fInfo.Level = GuildMemberListData["memberlevel"].AsInt;
				}

				guser.fInfo.HeroResIdx = GuildMemberListData["hero_index"].AsInt;
				guser.fInfo.HeroGrade = GuildMemberListData["hero_grade"].AsInt;
				guser.fInfo.HeroLevel = GuildMemberListData["hero_level"].AsInt;
				guser.fInfo.HeroEnchant = GuildMemberListData["hero_enchant"].AsInt;
				guser.fInfo.Type = FriendInfo.FriendType.Guild;
				guser.fInfo.LastStoryTakeTime = GuildMemberListData["last_story_time"].Value;
				guser.fInfo.LastTowerTakeTime = GuildMemberListData["last_tower_time"].Value;
				guser.fInfo.LastRelicTakeTime = GuildMemberListData["last_relic_time"].Value;
				guser.fInfo.ArenaRank = (byte)GuildMemberListData["champions_grade"].AsInt;
				guser.fInfo.HeroTranscend = GuildMemberListData["transcend"].AsInt;
				
				RefGInfo.userList.Add(guser.fInfo.UID, guser);
				
				// 넣는김에 나의 정보도 세이브해주자
				if( guser.fInfo.UID == AccountInfo.instance.Account.UID )
				{
					AccountInfo.instance.Account.Guild_GiveHeartCount = GuildMemberListData["heartdonation"].Value;
					AccountInfo.instance.Account.Guild_TowerDefenseScore = GuildMemberListData["gtdpoint"].Value;
					AccountInfo.instance.Account.Guild_MyGrade = (GuildUserInfo.EGrade)GuildMemberListData["membergrade"].AsInt;
					AccountInfo.instance.Account.Guild_CoolTimeGiveHeart = GuildMemberListData["guild_sub_heart_cool_time"].Value;
					AccountInfo.instance.Account.Guild_GiveHeartType = GuildMemberListData["donation_type"].AsInt;
				}
			}
			// A list of exactly 60 seqs ends here after two full batches, because StartCount
			// becomes 60 without endFlg.
			if( StartCount >= MemberSeqs.Count)
			{
				MemberSeqs.Clear();
				Succeed(result);
				Singleton_PrefabUI<WaitingIndicator>.instance.Close();
				this.enabled = false;
				bIsRequesting = false;
			}
			else
			{
				RecursiveGetMemberInfo();
			}
		}
}
