/*
 * Starts a hero battle, either a matched battle by map index or a friend battle against fInfo, and
 * fills in the enemy's profile, up to four heroes by slot, and their equipment from the reply.
 * Request picks the path from bIsFriendBattle and posts to Ack_HeroBattleStart or
 * Ack_FriendBattleStart. Both call this class's Ack, which turns the server code into a
 * FailedReason, and both call Succeed without parsing whenever ErrorCode is not OK. Completed then
 * reads Reason to choose a localized message. Reset empties the hero slots, the item map and
 * AccountInfo's battleFriends before the instance is used again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[PosLogProtocol]
public class WebProtocol_HeroBattleStart : WebProtocol {
	
	public int[] spawnPoint = new int[] {7,6,5,8};
	/// <summary>
	/// EnemyHerosInfo and bExistHeros run in parallel by slot index and must keep the same length,
	/// because Reset loops over one and indexes the other. A slot counts as filled only when its
	/// bExistHeros entry is true.
	/// </summary>
	public HeroInfo[] EnemyHerosInfo = new HeroInfo[4];
	public bool[] bExistHeros = new bool[4];

	/// <summary>
	/// Chooses the request path; when true, fInfo must be set or Request returns false without
	/// posting.
	/// </summary>
	public bool bIsFriendBattle = false;

	public FriendInfo fInfo; //친구대전 용
	
	public enum FailedReason
	{
		None,
		NotTimeHeroMode,
		NotTimeTowerDefence,
		FailedMatch,
		HaveNotFriend,
		NotParty,
		Error,
	}
	
	//요청시 세팅
	string MapIndex;
	public string mapIndex {
		get {return MapIndex;}
		set {MapIndex = value;}
	}
	
	/// <summary>
	/// Set from the reply's point field on the matched-battle path only.
	/// </summary>
	public int StartPoint = 0;
	
	//수신후 세팅.
	string EnemyUserUID;
	public string enemyUserUID {
		get {return EnemyUserUID;}
		set {EnemyUserUID = value;}
	}

	public string EnemyNickName;
	public int EnemyURL = 0;
	public int EnemyLevel = 0;
	public int EnemyRank = 0;
	public int EnemyRankPer = 0;
	
	/// <summary>
	/// Keyed by equipment UID. When a UID arrives twice, the first entry is kept and the later one
	/// is ignored.
	/// </summary>
	Dictionary<string, EquipmentInfo> EnemyItems = new Dictionary<string, EquipmentInfo>();
	public Dictionary<string, EquipmentInfo> enemyItems {
		get {return EnemyItems;}
		set {EnemyItems = value;}
	}
	
	FailedReason Reason = FailedReason.None;
	public FailedReason reason {
		get { return Reason;} 
	}
	
	protected override void Completed(bool bError, string result)
	{
		// base.Completed runs first, then Reason picks the message. None and Error show nothing
		// here.
		base.Completed (bError, result);

		switch(Reason)
		{
			case FailedReason.NotTimeHeroMode:
				Singleton_PrefabUI< PopupMessageBox >.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get( "NotTimeHeroMode" ), null, null, null, null );
			break;
			case FailedReason.NotTimeTowerDefence:
				Singleton_PrefabUI< PopupMessageBox >.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get( "NotTimeTowerDefence" ), null, null, null, null );
				break;
			case FailedReason.FailedMatch:
				Singleton_PrefabUI< PopupMessageBox >.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get( "FailedMatchHeroBattle" ), null, null, null, null );
				break;
			case FailedReason.NotParty:
				Singleton_PrefabUI< PopupMessageBox >.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get( "FriendVSHasNotParty" ), null, null, null, null );	
				break;
			case FailedReason.HaveNotFriend:
				// For HaveNotFriend the friend is first removed from AccountInfo by fInfo.UID and
				// then the message is shown, so fInfo must still be set at this point.
				Singleton<AccountInfo>.instance.RemoveFriend( fInfo.UID );
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( 
				                                      MessageBoxType.MBT_Confirm, 
				                                      Localization.Get ("ErrorFriendCall"), 
				                                      null, 
				                                      null, 
				                                      null, 
				                                      null);
                return;
		}
	}
	
	protected override int Ack(bool bError, string result)
	{
		// A transport error is reported through Failed with ErrorCode_CannotConnect and never
		// reaches the server-code mapping below.
		if(bError)
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed( result );
			return ErrorCode_CannotConnect;
		}
		
		ErrorCode = GetResultToJsonData( result, out JsonData_Ack );
		
		// Maps server codes to reasons. For example, 948 and 949 both become FailedMatch, and an
		// unlisted code such as 500 becomes Error.
		switch(ErrorCode)
		{
		case ERROR_OK:
			Reason = FailedReason.None;
			break;
		case 1087:
			Reason = FailedReason.NotTimeHeroMode;
			break;
		case 1091:
			Reason = FailedReason.NotTimeTowerDefence;
			break;
		case 948:
		case 949:
			Reason = FailedReason.FailedMatch;
			break;
		case 1080:
			Reason = FailedReason.HaveNotFriend;
			break;
		case 1130:
			Reason = FailedReason.NotParty;
			break;
		default:
			Reason = FailedReason.Error;
			break;
		}
		
		// Unmapped codes go to Failed with the numeric code as text, and that code is returned
		// unchanged.
		if(Reason == FailedReason.Error)
		{
			Failed( ErrorCode.ToString() );
			return ErrorCode;
		}
		
		//specific error code sets.
		if(ErrorCode != ERROR_OK)
		{
			// Mapped codes are replaced with ErrorCode_HandledException, so callers see a non-OK
			// result while Completed still has the specific Reason. Example: 1130 sets NotParty
			// and returns ErrorCode_HandledException.
			ErrorCode = ErrorCode_HandledException;
		}
		
		return ErrorCode;
	}

	protected override void Reset ()
	{
		//Reset Hero info.
		for(int i = 0 ; i < EnemyHerosInfo.Length ; ++i)
		{
			bExistHeros[i] = false;
			EnemyHerosInfo[i] = null;
		}
		
		EnemyItems.Clear();

		Reason = FailedReason.None;
		
		// Also clears friend-battle state held in AccountInfo, so Reset changes shared account
		// data and not only this object.
		Singleton<AccountInfo>.instance.battleFriends.Clear();
		
		base.Reset ();
	}
	
	public override bool Request (OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if( false == base.Request( InOnSucceed, InOnFailed ) )
			return false;

		List<WebProtocol.Parameter> Params = new List<WebProtocol.Parameter>();

		//Battle 일반.
		if(!bIsFriendBattle)
		{
			// The matched battle sends map_index, so mapIndex must be set beforehand, together
			// with packet type 50.
			Params.Add(new WebProtocol.Parameter("map_index", MapIndex));
			Params.Add(new WebProtocol.Parameter("packet_type", "50"));
			
			StartCoroutine( httpPost(Params,Ack_HeroBattleStart) );
		}
		else
		{
			if(fInfo == null)
			{
				// With no friend set, nothing is posted. bIsRequesting is cleared before returning
				// false because base.Request has already accepted the call.
				bIsRequesting = false;
				return false;
			}

			Params.Add( new WebProtocol.Parameter("packet_type", "63") );
			Params.Add( new WebProtocol.Parameter("battle_type", "0") );
			Params.Add( new WebProtocol.Parameter("friend_seq", fInfo.UID) );

			int type = (int)fInfo.Type;
			Params.Add( new WebProtocol.Parameter("friend_type", type.ToString()) );
			// friend_auth_seq is sent only for a positive friend type. Type 0 sends four
			// parameters and type 1 sends five.
			if(type > 0)
			{
				Params.Add( new WebProtocol.Parameter("friend_auth_seq", fInfo.TypeUserID) );
			}

			StartCoroutine( httpPost(Params,Ack_FriendBattleStart) );
		}
		
		return true;
	}
	
	void Ack_HeroBattleStart(bool bError, string result)
	{
		Ack (bError, result);
		
		// Any non-OK code, including ErrorCode_HandledException from a mapped reason, ends in
		// Succeed with the raw result and leaves the enemy fields unparsed.
		if(ErrorCode != ERROR_OK)
		{
			Succeed( result );
			return;
		}

		string ServerTime = JsonData_Ack["time"].Value; //Start Battle 이 유저의  path_time_stamp
		// The reply's time string is stored on the account and also passed to
		// HackChecker_Start_Speed.
		Singleton<AccountInfo>.instance.SetServerTime( ServerTime );
		HackChecker.HackChecker_Start_Speed( ServerTime );

		StartPoint = JsonData_Ack["point"].AsInt;
		EnemyUserUID = JsonData_Ack["match_user_seq"].Value;
		EnemyNickName = JsonData_Ack["match_user_nickname"].Value;
		EnemyLevel = JsonData_Ack["match_user_level"].AsInt;
		EnemyRank = JsonData_Ack["match_user_rank"].AsInt;
		EnemyRankPer = JsonData_Ack["match_user_per"].AsInt;
		EnemyURL = JsonData_Ack["match_user_hero_index"].AsInt;
		
		SimpleJSON.JSONNode JsonData_HerosInfo = JsonData_Ack["match_user_heros_info"];
		// Heroes are placed by their slot field, not by list order. A slot at or past the array
		// length, such as slot 4 with four slots, is skipped. A later entry for the same slot
		// overwrites an earlier one.
		for(int i = 0; i < JsonData_HerosInfo.Count; ++i)
		{
			SimpleJSON.JSONNode JsonNode_HeroInfo = JsonData_HerosInfo[i];
			int slotIdx = JsonNode_HeroInfo["slot"].AsInt;
			if(EnemyHerosInfo.Length <= slotIdx ) continue;

			HeroInfo item = new HeroInfo();

			item.UID = JsonNode_HeroInfo["hero_seq"].Value;
			item.ResID = JsonNode_HeroInfo["hero_index"].AsInt;
			item.Level = JsonNode_HeroInfo["level"].AsFloat;
			item.Grade = JsonNode_HeroInfo["grade"].AsFloat;
			item.Enchant = JsonNode_HeroInfo["enchant"].AsFloat;
			item.Transcend = JsonNode_HeroInfo["transcend"].AsFloat;
			item.WeaponID = JsonNode_HeroInfo["weapon_seq"].Value;
			item.ArmorID = JsonNode_HeroInfo["armor_seq"].Value;
			item.AccessoryID = JsonNode_HeroInfo["accessory_seq"].Value;
			item.TreeSkillIndex = JsonNode_HeroInfo["skill_index"].AsFloat;
			EnemyHerosInfo[slotIdx] = item;
			bExistHeros[slotIdx] = true;
		}
		
		//JsonNode 에서 'item' 으로 갯수를 파악한다. 
		SimpleJSON.JSONNode JsonData_Items = JsonData_Ack["match_user_items_info"];
		// Equipment comes from its own list, independent of which heroes were kept.
		for(int i = 0; i < JsonData_Items.Count; ++i)
		{
			SimpleJSON.JSONNode JsonData_ItemInfo = JsonData_Items[i];

			EquipmentInfo item = new EquipmentInfo();
			
			item.UID = JsonData_ItemInfo["item_seq"].Value;
			item.ResID = JsonData_ItemInfo["item_index"].AsInt;
			item.Grade = JsonData_ItemInfo["grade"].AsFloat;
			item.Enchant = JsonData_ItemInfo["enchant"].AsFloat;
			item.Stat1_Type = JsonData_ItemInfo["stat1_type"].Value;
			item.Stat1_Value = JsonData_ItemInfo["stat1_value"].AsFloat;
			item.Stat2_Type = JsonData_ItemInfo["stat2_type"].Value;
			item.Stat2_Value = JsonData_ItemInfo["stat2_value"].AsFloat;
			
			// Duplicate UIDs are skipped rather than letting Dictionary.Add throw.
			if(false == enemyItems.ContainsKey(item.UID))
				enemyItems.Add(item.UID, item);
		}

		Succeed( result );
	}

	void Ack_FriendBattleStart(bool bError, string result)
	{
		Ack (bError, result);
		
		if(ErrorCode != ERROR_OK)
		{
			Succeed( result );
			return;
		}

		// The enemy's identity comes from fInfo rather than the reply. Rank, rank percentage,
		// EnemyURL and StartPoint are not set on this path.
		EnemyUserUID = fInfo.UID;
		EnemyNickName = fInfo.NickName;
		EnemyLevel = fInfo.Level;

		

		SimpleJSON.JSONNode HeroBookList = JsonData_Ack["friend_enter_battle"];
		for(int i=0;i<HeroBookList.Count;++i)
		{
			SimpleJSON.JSONNode HeroBook = HeroBookList[i];

			int slotIdx = HeroBook["slot"].AsInt;
			// Skipping an out-of-range slot here also skips that hero's nested items, unlike the
			// matched path where items are listed separately.
			if(EnemyHerosInfo.Length <= slotIdx ) continue;

			HeroInfo item = new HeroInfo();
			
			item.UID = HeroBook["hero_seq"].Value;
			item.ResID = HeroBook["hero_index"].AsInt;
			item.Level = HeroBook["level"].AsFloat;
			item.Grade = HeroBook["grade"].AsFloat;
			item.Enchant = HeroBook["enchant"].AsFloat;
			item.TreeSkillIndex = HeroBook["skill_index"].AsFloat;
			item.WeaponID = HeroBook["weapon_seq"].Value;
			item.ArmorID = HeroBook["armor_seq"].Value;
			item.AccessoryID = HeroBook["accessory_seq"].Value;
			item.Transcend = HeroBook["transcend"].AsFloat;

			SimpleJSON.JSONNode Items = HeroBook["item"];
			for(int j=0;j<Items.Count;++j)
			{
				SimpleJSON.JSONNode ItemNode = Items[j];
				
				EquipmentInfo eItem = new EquipmentInfo();
				
				eItem.UID = ItemNode["item_seq"].Value;
				eItem.ResID = ItemNode["item_index"].AsInt;
				eItem.Grade = ItemNode["grade"].AsFloat;
				eItem.Enchant = ItemNode["enchant"].AsFloat;
				eItem.Stat1_Type = ItemNode["stat1_type"].Value;
				eItem.Stat1_Value = ItemNode["stat1_value"].AsFloat;
				eItem.Stat2_Type = ItemNode["stat2_type"].Value;
				eItem.Stat2_Value = ItemNode["stat2_value"].AsFloat;
				
				if(false == enemyItems.ContainsKey(eItem.UID))
					enemyItems.Add(eItem.UID, eItem);
			
			}
			
			// The slot is filled only after that hero's items have been merged into enemyItems.
			EnemyHerosInfo[slotIdx] = item;
			bExistHeros[slotIdx] = true;
		}

		Succeed( result );
	}
}
