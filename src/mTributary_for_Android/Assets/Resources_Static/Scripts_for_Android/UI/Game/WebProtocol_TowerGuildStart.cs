/*
 * Starts a guild tower run with up to three chosen guild members and loads their heroes into
 * AccountInfo.battleFriends. The caller fills FriendUID before Request, which sends the entries as
 * member1 to member3 along with the deck index. Ack maps known server codes to a FailedReason, and
 * Completed turns each reason into a message box. Only ERROR_OK lets Ack_TowerDefenceStart store
 * the play count, guild hearts, map index, helper heroes with their gear, the members' last take
 * time and the boss HP.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Nettention.Proud;

public class WebProtocol_TowerGuildStart : WebProtocol
{
    public enum FailedReason
	{
		None,
        NotTimeHeroMode,
        NotTimeGuildTowerDefence,
		NotTimeTowerDefence,
        HaveNotFriend,
        LowGuildHeart,
		Error,
	}

    /// <summary>
    /// Holds the reply's map_index in a CryptoFloat and exposes it through wd.
    /// </summary>
    CryptoFloat encWeekDay = new CryptoFloat("WeekDay");
    public float wd { get { return encWeekDay.value; } set { encWeekDay.value = value; } }

	FailedReason Reason;
	public FailedReason reason { get { return Reason; } }

    /// <summary>
    /// Three slots filled by the caller, where "0" marks an empty slot. Each entry is sent exactly
    /// as stored.
    /// </summary>
    public string[] FriendUID = new string[3];

    public WebProtocol_TowerGuildStart()
    {

    }

    protected override void Completed( bool bError, string result )
	{
		base.Completed( bError, result );

		// Shows one popup for each refusal reason set by Ack; None and Error show nothing here.
		// HaveNotFriend also moves the guild refresh time to DateTime.MinValue first.
		switch( Reason )
		{
            case FailedReason.NotTimeGuildTowerDefence:
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get( "NotTimeGuildTowerDefence" ), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
            break;

            case FailedReason.NotTimeHeroMode:
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get( "NotTimeHeroMode" ), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
            break;

			case FailedReason.NotTimeTowerDefence:
			Singleton_PrefabUI< PopupMessageBox >.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get( "NotTimeTowerDefence" ), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
            break;

            case FailedReason.HaveNotFriend:
            AccountInfo.instance.RefreshGuildInfoTime = System.DateTime.MinValue;
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get( "ErrorFriendCall" ), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
            break;

            case FailedReason.LowGuildHeart:
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get( "ErrorGuildRaidStartLowHeart2" ), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
            break;
        }
	}

	protected override int Ack( bool bError, string result )
    {
		if( bError )
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode_CannotConnect;
		}

		ErrorCode = GetResultToJsonData( result, out JsonData_Ack, true );

		switch( ErrorCode )
		{
			case ERROR_OK:
			Reason = FailedReason.None;
			break;
            case 1097:
            Reason = FailedReason.NotTimeHeroMode;
            break;
			case 1091: // 현재 타워 디펜스를 하실 수 없습니다.
			Reason = FailedReason.NotTimeTowerDefence;
			break;
            case 1111:
            case 893:
            Reason = FailedReason.NotTimeGuildTowerDefence;
            break;
            case 869:
            case 907:
            Reason = FailedReason.HaveNotFriend;
            break;
            case 1113:
            Reason = FailedReason.LowGuildHeart;
            break;
			default:
			Reason = FailedReason.Error;
			break;
		}

		if( Reason == FailedReason.Error )
		{
			// error
			Failed( ErrorCode.ToString() );
			return ErrorCode;
		}

		// Any recognised refusal becomes ErrorCode_HandledException, so Ack_TowerDefenceStart
		// calls Succeed without touching state and Completed shows the matching popup. Only
		// unrecognised codes go through Failed.
		if( ErrorCode != ERROR_OK )
			ErrorCode = ErrorCode_HandledException;

		return ErrorCode;
	}

    protected override void Reset()
	{
		base.Reset();

		Reason = FailedReason.None;
	}

    public override bool Request( OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null )
    {
        if( !base.Request( InOnSucceed, InOnFailed ) )
			return false;

        List<Parameter> Parameters = new List<Parameter>();
        Parameters.Add(new Parameter("member1", FriendUID[0]));
        Parameters.Add(new Parameter("member2", FriendUID[1]));
        Parameters.Add(new Parameter("member3", FriendUID[2]));

        int partyIndex = AccountInfo.instance.currentDeckIndex;
		Parameters.Add( new Parameter( "party_index", partyIndex.ToString() ) );

        Parameters.Add(new Parameter("packet_type", "73"));
        StartCoroutine(httpPost(Parameters, new OnResultDelegate(Ack_TowerDefenceStart)));

        return true;
    }

    void Ack_TowerDefenceStart( bool bError, string result )
    {
        Ack( bError, result );

        // fail
        if( ErrorCode != ERROR_OK )
        {
            Succeed( result );
            return;
        }

		string TimeFromServer = JsonData_Ack["time"].Value;
        AccountInfo.instance.SetServerTime( TimeFromServer );
		HackChecker.HackChecker_Start_Speed(TimeFromServer);

        AccountInfo.instance.Account.Guild_TowerDefensePlayNum = JsonData_Ack["defence_count"].Value;
        AccountInfo.instance.Guild.HeartCount = JsonData_Ack["guild_heart"].AsInt;

        wd = JsonData_Ack["map_index"].AsFloat;

        // Cleared before refilling so only this run's helpers remain.
        AccountInfo.instance.battleFriends.Clear();
        JSONNode batFriendsHeroInfo = JsonData_Ack["member_heros"];

        int idx = 0;
        // Packs the chosen UIDs to the front: FriendUID {"0", "A", "B"} gives tmpFrUid {"A", "B",
        // "0"}. Reply entry f is then paired with the f-th chosen member.
        string[] tmpFrUid = new string[] { "0", "0", "0" };
        for ( int i = 0; i < FriendUID.Length; i++ )
        {
            if ( string.Compare( FriendUID[i], "0" ) != 0 )
            {
                tmpFrUid[idx++] = FriendUID[i];
            }
        }

        for ( int f = 0; f < batFriendsHeroInfo.Count; f++ )
        {
            // A reply entry with no chosen member at its position is skipped. With two chosen
            // members, a third entry is ignored.
            if ( string.Compare( tmpFrUid[f], "0" ) == 0 ) continue;
            FriendBattleInfo fInfo = new FriendBattleInfo( tmpFrUid[f] );
            // Covers the case where the FriendBattleInfo constructor leaves heroInfo null, so the
            // fields below can be written.
            if ( fInfo.heroInfo == null )
            {
                fInfo.heroInfo = new HeroInfo();
            }

            JSONNode frHeroInfo = batFriendsHeroInfo[f];
            fInfo.heroInfo.UID = frHeroInfo["hero_seq"].Value;
            fInfo.heroInfo.ResID = frHeroInfo["hero_index"].AsInt;
            fInfo.heroInfo.Type = frHeroInfo["type"].Value;
            fInfo.heroInfo.Level = frHeroInfo["level"].AsFloat;
            fInfo.heroInfo.Enchant = frHeroInfo["enchant"].AsFloat;
            fInfo.heroInfo.Transcend = frHeroInfo["transcend"].AsFloat;
            fInfo.heroInfo.Grade = frHeroInfo["grade"].AsFloat;
            fInfo.heroInfo.WeaponID = frHeroInfo["weapon_seq"].Value;
            fInfo.heroInfo.ArmorID = frHeroInfo["armor_seq"].Value;
            fInfo.heroInfo.AccessoryID = frHeroInfo["accessory_seq"].Value;
            fInfo.heroInfo.MakeTime = frHeroInfo["make_time"].Value;
            fInfo.heroInfo.TreeSkillIndex = frHeroInfo["skill_index"].AsFloat;

            JSONNode frHeroItems = frHeroInfo["items"];
            for ( int e = 0; e < frHeroItems.Count; e++ )
            {
                JSONNode frItem = frHeroItems[e];
                EquipmentInfo eInfo = new EquipmentInfo();
                eInfo.UID = frItem["item_seq"].Value;
                eInfo.ResID = frItem["item_index"].AsInt;
                eInfo.Grade = frItem["grade"].AsFloat;
                eInfo.Enchant = frItem["enchant"].AsFloat;
                eInfo.Stat1_Type = frItem["stat1_type"].Value;
                eInfo.Stat1_Value = frItem["stat1_value"].AsFloat;
                eInfo.Stat2_Type = frItem["stat2_type"].Value;
                eInfo.Stat2_Value = frItem["stat2_value"].AsFloat;
                // Each item is attached to the slot whose ID matches its item_seq. An item
                // matching none of the three slots is dropped.
                if ( fInfo.heroInfo.WeaponID == eInfo.UID ) fInfo.WeaponInfo = eInfo;
                else if ( fInfo.heroInfo.ArmorID == eInfo.UID ) fInfo.ArmorInfo = eInfo;
                else if ( fInfo.heroInfo.AccessoryID == eInfo.UID ) fInfo.AccessoryInfo = eInfo;
            }
            AccountInfo.instance.battleFriends.Add( fInfo );
        }

        GuildInfo guild = AccountInfo.instance.Guild;

        // Stamps the take time on each chosen member found in the guild list, using serverTime
        // after SetServerTime has received this reply's time. UIDs not in the list are skipped.
        if ( guild.userList.ContainsKey( FriendUID[0] ) )
            guild.userList[FriendUID[0]].fInfo.LastTowerTakeTime = AccountInfo.instance.serverTime.ToString( "yyyy-MM-dd HH:mm:ss" );

        if ( guild.userList.ContainsKey( FriendUID[1] ) )
            guild.userList[FriendUID[1]].fInfo.LastTowerTakeTime = AccountInfo.instance.serverTime.ToString( "yyyy-MM-dd HH:mm:ss" );

        if ( guild.userList.ContainsKey( FriendUID[2] ) )
            guild.userList[FriendUID[2]].fInfo.LastTowerTakeTime = AccountInfo.instance.serverTime.ToString( "yyyy-MM-dd HH:mm:ss" );

        // WebProtocol_TowerDefenceEnd reads these values before its own reply overwrites them.
        guild.GuildBossHP = JsonData_Ack["guild_tower_boss_hp"].AsDouble;
        guild.GuildBossMaxHP = JsonData_Ack["guild_tower_boss_max_hp"].AsDouble;
        Succeed(result);
    }
}
