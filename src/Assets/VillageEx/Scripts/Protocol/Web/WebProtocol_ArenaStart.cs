/*
 * Starts an arena battle, either against an opponent chosen by the server or against a friend, and
 * stores the opponent's heroes, equipment and formation for the battle. Request picks the path
 * from bIsFriendBattle: packet 133 with map and formation goes to AckArenaStart, and packet 63
 * with friend details goes to Ack_FriendBattleStart. Both handlers first call Ack, which maps
 * server codes to a FailedReason, then fill EnemyHerosInfo and bExistHeros by slot and collect
 * items into enemyItems. Completed shows a message for each handled failure reason, and Reset
 * empties the slots, items and the account's battle friend list.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_ArenaStart : WebProtocol
{
	public enum FailedReason
	{
		None = 0,
		NotTimeArena,
		FailedMatch,
		HaveNotFriend,
		NotParty,
		Error
	}

	/// <summary>
	/// Parallel arrays of 7 indexed by the slot number in the reply; a slot counts as filled only
	/// where bExistHeros is true.
	/// </summary>
	public HeroInfo[] EnemyHerosInfo = new HeroInfo[7];
	public bool[] bExistHeros = new bool[7];

	/// <summary>
	/// Selects the friend path in Request; fInfo must be set for that path or Request returns
	/// false.
	/// </summary>
	public bool bIsFriendBattle = false;
	public FriendInfo fInfo = null;

	private string MapIndex;
	public string mapIndex { get { return this.MapIndex; } set { this.MapIndex = value; } }

	private string EnemyUserUID;
	public string enemyUserUID { get { return EnemyUserUID; } set { EnemyUserUID = value; } }

	public string EnemyNickName = null;
	/// <summary>
	/// Opponent equipment keyed by item UID; when a UID repeats, the first item seen is kept.
	/// </summary>
	private Dictionary<string, EquipmentInfo> EnemyItems = new Dictionary<string, EquipmentInfo>();

	public Dictionary<string, EquipmentInfo> enemyItems { get { return EnemyItems; } set { EnemyItems = value; } }

	// 전투의 대상 정보
	public int EnemyURL = 0; // (unique resource index)
	public int EnemyLevel = 0; // 대표자 캐릭터 정보

	public int EnemyRank = 0;
	public int EnemyRankPer = 0;

	public byte EnemyGrade = 0;

	/// <summary>
	/// Read from "point" in the regular start reply; the friend path leaves it unchanged, as it
	/// does EnemyRank and EnemyRankPer.
	/// </summary>
	public int StartPoint = 0; // 잃는 숫자

	public ArenaFormationTable.EFormationType EnemyFormation; // 배틀 순서에 대한 정보

	private FailedReason Reason = FailedReason.None;
	public FailedReason reason { get { return Reason; } }

	protected override void Completed( bool bError, string result )
	{
		base.Completed( bError, result );
		
		// HaveNotFriend also removes the friend from the account by fInfo.UID before its message;
		// Error gets no message here, since Ack already called Failed.
		switch( Reason )
        {
		case FailedReason.NotTimeArena:
	        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("NotTimeArenaMode"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
			break;
		case FailedReason.FailedMatch:
	        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("FailedMatchHeroBattle"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" ); 
			break;
		case FailedReason.NotParty:
	        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("FriendVSHasNotParty"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" ); 
			break;
		case FailedReason.HaveNotFriend:
			Singleton<AccountInfo>.instance.RemoveFriend(this.fInfo.UID);
	      	Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("ErrorFriendCall"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" ); 
			break;
        }            
	}

	protected override int Ack( bool bError, string result )
	{
		if( bError )
		{
			this.ErrorCode = WebProtocol.ErrorCode_CannotConnect;
			Failed( result );
			return WebProtocol.ErrorCode_CannotConnect;
		}

		ErrorCode = GetResultToJsonData( result, out this.JsonData_Ack, true );
		// 1128 and 1087 mean the arena cannot be entered, 946, 948 and 949 a match that could not
		// be made, and 1080 and 1130 map to the two friend reasons; any unlisted code becomes
		// Error.
		switch( this.ErrorCode )
		{
		case 0: // ERR_NONE
			Reason = FailedReason.None;
			break;
			
		case 1128: // 아레나 매치를 할 수 없다
		case 1087: // 본인의 아레나 기본 정보 데이타를 얻을 수 없다.)
			Reason = FailedReason.NotTimeArena;
			break;

		case 946: // ARENA_MATCH_ERR_USER_NOT_FOUND: // 상대를 찾을 수 없다
		case 948: // ARENA_MATCH_ERR_OWN_ARENA_INFO_NOT_FOUND: // 본인의 아레나 기본 정보 데이타를 얻을 수 없다
		case 949: // ARENA_MATCH_ERR_OPPONENT_ARENA_INFO_NOT_FOUND: // 전투 상대의 아레나 기본 정보 데이타를 얻을 수 없다
			Reason = FailedReason.FailedMatch;
            		break;
        case 1080: // ERR_FRIEND_MATCH_MAYBE_CHEAT
            		Reason = FailedReason.HaveNotFriend;
            		break;
        case 1130: // ERR_FRIEND_MATCH_UNAVAILABLE
		            Reason = FailedReason.NotParty;
		            break;

		default:
			Reason = FailedReason.Error;
			break;
		}

		if( Reason == FailedReason.Error )
		{
			Failed( this.ErrorCode.ToString() );
			return ErrorCode;
		}

		// Handled non-zero codes are reported as ErrorCode_HandledException, and Reason keeps
		// which one it was.
		if( ErrorCode != 0 )
			ErrorCode = ErrorCode_HandledException;

		return this.ErrorCode;
	}

	protected override void Reset()
	{
		// The bound comes from EnemyHerosInfo but also serves bExistHeros, as both arrays have 7
		// entries.
		for( int index = 0 ; index < EnemyHerosInfo.Length ; ++index )
		{
			bExistHeros[ index ] = false;
			EnemyHerosInfo[ index ] = null;
		}
		EnemyItems.Clear();

		Reason = FailedReason.None;
		
		// The shared account's battle friend list is emptied with each reset.
		Singleton< AccountInfo >.instance.battleFriends.Clear(); // 참여 친구 정보

		base.Reset();
	}

	public override bool Request( OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null )
	{
		if( base.Request( InOnSucceed, InOnFailed ) == false ) return false;
		
		// A stored formation of Max or more is reset to 0 before it is sent.
		if( Singleton< AccountInfo >.instance.Account.ArenaPartyFormation >= (int)ArenaFormationTable.EFormationType.Max )
			Singleton< AccountInfo >.instance.Account.ArenaPartyFormation = 0;
		
		List<Parameter> paramList = new List<Parameter> ();
		if( bIsFriendBattle == false )
		{
			paramList.Add( new Parameter( "map_index", this.MapIndex ) );
			paramList.Add( new Parameter( "formation", Singleton< AccountInfo >.instance.Account.ArenaPartyFormation.ToString() ) );
			paramList.Add( new Parameter( "packet_type", "133" ) ); // ARENA_START

			StartCoroutine( httpPost( paramList, AckArenaStart ) );
		}
		else
		{
			// With no friend there is nothing to send; bIsRequesting is set back to false before
			// returning false.
			if( fInfo == null )
			{
				bIsRequesting = false;
				return false;
			}
			paramList.Add( new Parameter( "packet_type", "63" ) );
			paramList.Add( new Parameter( "battle_type", "1" ) ); //1: 대전
			paramList.Add( new Parameter( "friend_seq", fInfo.UID ) );
			int friendType = (int)fInfo.Type;
			paramList.Add( new Parameter( "friend_type", friendType.ToString() ) ); //0: 일반, 1: 페이스북
			// Only a non-zero friend type adds friend_auth_seq; type 0 sends just friend_seq and
			// friend_type.
			if( friendType > 0 )
			{
				paramList.Add( new Parameter( "friend_auth_seq", fInfo.TypeUserID ) ); //페이스북 ID
			}
			
			StartCoroutine( httpPost( paramList, Ack_FriendBattleStart ) );
		}

		return true;
	}

	void AckArenaStart( bool bError, string result )
	{
		Ack( bError, result );
		if( ErrorCode != ERROR_OK )
		{
			Succeed( result );
			return;
		}

		// Server time goes to the account and to HackChecker at battle start, and ArenaEnd makes
		// the matching end call.
		string NowTimeString;
		NowTimeString = JsonData_Ack["time"].Value;
		Singleton< AccountInfo >.instance.SetServerTime( NowTimeString );
		HackChecker.HackChecker_Start_Speed( NowTimeString );

		// The attempt count and key_time are refreshed from this reply.
		Singleton< AccountInfo >.instance.Account.ArenaCount = JsonData_Ack["count"].AsInt;
		Singleton< AccountInfo >.instance.Account.Arena_PassedTimeAfterUpdated = JsonData_Ack["key_time"].AsFloat;

		EnemyUserUID = JsonData_Ack["match_user_seq"].Value;
		EnemyNickName = JsonData_Ack["match_user_nickname"].Value; // 상대의 대표자 이름
		EnemyLevel = JsonData_Ack["match_user_level"].AsInt; // 상대의 대표자 레벨

		EnemyRank = JsonData_Ack["match_user_rank"].AsInt;
		EnemyRankPer = JsonData_Ack["match_user_per"].AsInt;

		EnemyGrade = (byte)JsonData_Ack["match_user_grade"].AsInt;

		EnemyFormation = (ArenaFormationTable.EFormationType)JsonData_Ack["match_user_formation"].AsInt;

		StartPoint = JsonData_Ack["point"].AsInt;

		EnemyURL = JsonData_Ack["match_user_hero_index"].AsInt;

		JSONNode HerosInfo = JsonData_Ack["match_user_heros_info"];
		// A node with slot 3 fills EnemyHerosInfo[3] and sets bExistHeros[3]; slot 7 or above is
		// skipped, and a repeated slot is overwritten by the later node.
		for( int i = 0 ; i < HerosInfo.Count ; ++i )
		{
			JSONNode curNode = HerosInfo[i];
			
			int slot = curNode["slot"].AsInt;
			if( EnemyHerosInfo.Length <= slot )
				continue;
			
			HeroInfo enemyHeroInfo = new HeroInfo();
			
			enemyHeroInfo.UID = curNode["hero_seq"].Value;
			enemyHeroInfo.ResID = curNode["hero_index"].AsInt;
			enemyHeroInfo.Level = curNode["level"].AsFloat;
			enemyHeroInfo.Grade = curNode["grade"].AsFloat;
			enemyHeroInfo.Enchant = curNode["enchant"].AsFloat;
			enemyHeroInfo.Transcend = curNode["transcend"].AsFloat;
			enemyHeroInfo.WeaponID = curNode["weapon_seq"].Value;
			enemyHeroInfo.ArmorID = curNode["armor_seq"].Value;
			enemyHeroInfo.AccessoryID = curNode["accessory_seq"].Value;
			enemyHeroInfo.TreeSkillIndex = curNode["skill_index"].AsFloat;
			
			EnemyHerosInfo[slot] = enemyHeroInfo;
			bExistHeros[slot] = true;
		}

		JSONNode ItemsInfo = JsonData_Ack["match_user_items_info"];
		for( int i = 0 ; i < ItemsInfo.Count ; ++i )
		{
			JSONNode curNode = ItemsInfo[i];
			
			EquipmentInfo ItemInfo = new EquipmentInfo();
			ItemInfo.UID = curNode["item_seq"].Value;
            ItemInfo.ResID = curNode["item_index"].AsInt;
			ItemInfo.Grade = curNode["grade"].AsFloat;
			ItemInfo.Enchant = curNode["enchant"].AsFloat;
			ItemInfo.Stat1_Type = curNode["stat1_type"].Value;
			ItemInfo.Stat1_Value = curNode["stat1_value"].AsFloat;
			ItemInfo.Stat2_Type = curNode["stat2_type"].Value;
			ItemInfo.Stat2_Value = curNode["stat2_value"].AsFloat;
			
			if( enemyItems.ContainsKey( ItemInfo.UID ) == false )
				enemyItems.Add( ItemInfo.UID, ItemInfo );
		}
		
		Succeed(result);
	}
	
	void Ack_FriendBattleStart( bool bError, string result )
	{
		Ack( bError, result );
		if( ErrorCode != ERROR_OK )
		{
			Succeed( result );
			return;
		}
		
		// On the friend path the player's own formation comes from "my_formation", capped at Max -
		// 1, and the opponent's name, level, grade and hero index come from fInfo instead of the
		// reply.
		Singleton< AccountInfo >.instance.Account.ArenaPartyFormation = Mathf.Min( JsonData_Ack["my_formation"].AsInt, (int)(ArenaFormationTable.EFormationType.Max - 1) );
		
		EnemyUserUID = fInfo.UID;
		EnemyNickName = fInfo.NickName; // 상대의 대표자 이름
		EnemyLevel = fInfo.Level; // 상대의 대표자 레벨
		EnemyGrade	= fInfo.ArenaRank;

		EnemyFormation = (ArenaFormationTable.EFormationType)JsonData_Ack["formation"].AsInt;
		
		EnemyURL = fInfo.HeroResIdx;
		
		// Each hero node carries its own "item" array, merged into enemyItems with the same
		// first-UID-wins rule.
		JSONNode EnemyInfo = JsonData_Ack["friend_enter_battle"];
		for( int i = 0 ; i < EnemyInfo.Count ; ++i )
		{
			JSONNode curNode = EnemyInfo[i];
			
			int slot = curNode["slot"].AsInt;
			if( EnemyHerosInfo.Length <= slot )
				continue;
			
			HeroInfo enemyHeroInfo = new HeroInfo();
			
			enemyHeroInfo.UID = curNode["hero_seq"].Value;
			enemyHeroInfo.ResID = curNode["hero_index"].AsInt;
			enemyHeroInfo.Level = curNode["level"].AsFloat;
			enemyHeroInfo.Grade = curNode["grade"].AsFloat;
			enemyHeroInfo.Enchant = curNode["enchant"].AsFloat;
			enemyHeroInfo.TreeSkillIndex = curNode["skill_index"].AsFloat;
			enemyHeroInfo.WeaponID = curNode["weapon_seq"].Value;
			enemyHeroInfo.ArmorID = curNode["armor_seq"].Value;
			enemyHeroInfo.AccessoryID = curNode["accessory_seq"].Value;
			enemyHeroInfo.Transcend = curNode["transcend"].AsFloat;
			
			JSONNode ItemsInfo = curNode["item"];
			for( int p = 0 ; p < ItemsInfo.Count ; ++p )
			{
				JSONNode pNode = ItemsInfo[p];
				
				EquipmentInfo pItem = new EquipmentInfo();
				pItem.UID = pNode["item_seq"].Value;
				pItem.ResID = pNode["item_index"].AsInt;
				pItem.Grade = pNode["grade"].AsFloat;
				pItem.Enchant = pNode["enchant"].AsFloat;
				pItem.Stat1_Type = pNode["stat1_type"].Value;
				pItem.Stat1_Value = pNode["stat1_value"].AsFloat;
				pItem.Stat2_Type = pNode["stat2_type"].Value;
				pItem.Stat2_Value = pNode["stat2_value"].AsFloat;
				
				if( enemyItems.ContainsKey( pItem.UID ) == false )
					enemyItems.Add( pItem.UID, pItem );
			}
			
			EnemyHerosInfo[slot] = enemyHeroInfo;
			bExistHeros[slot] = true;
		}
		
		Succeed(result);
	}
}
