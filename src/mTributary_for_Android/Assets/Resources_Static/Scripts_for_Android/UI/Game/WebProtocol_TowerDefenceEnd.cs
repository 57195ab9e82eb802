/*
 * Reports the end of a tower defence run to the server and applies the reply to the shared
 * AccountInfo state. Request collects battle totals from GameController, the map and the party
 * index. For a guild tower run it also adds up to three helper UIDs, the retry flag and the boss
 * damage, then posts everything with httpPost. On the reply, Ack sorts the error code. Only a zero
 * code lets Ack_TowerDefenceEnd update server time, gold, points, guild boss state, quests,
 * experience, level and keys before it calls Succeed.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Nettention.Proud;

public class WebProtocol_TowerDefenceEnd : WebProtocol
{
    /// <summary>
    /// Local clock reading stamped in Request; HackChecker_End_Speed compares it with the time in
    /// the reply.
    /// </summary>
    System.DateTime EndLocalTime;

    /// <summary>
    /// False sends packet type 59 only. True adds the helper, retry and damage fields with packet
    /// type 74, and makes the reply handler apply the guild boss crystals and HP.
    /// </summary>
    public bool bIsGuildTower = false;


    string GetGold = null, GetPoint = null;
    public string getGold { get { return GetGold; } set { GetGold = value; } }
    public string getPoint { get { return GetPoint; } set { GetPoint = value; } }

    public int BossGiftCrystal = 0;
    string BossGiveDamage = null;
    public string bossGiveDamage { get { return BossGiveDamage; } set { BossGiveDamage = value; } }

	/// <summary>
	/// Completed sets this back to 0 after each finished request, so a caller must set it again
	/// before each retry.
	/// </summary>
	public int IsRetry = 0;

    public 	WebProtocol_TowerDefenceEnd()
    {

    }

    protected override void Reset()
    {
        base.Reset();

        BossGiftCrystal = 0;
    }
    protected override void Completed( bool bError, string result )
    {
        base.Completed( bError, result );

        IsRetry = 0;
    }
    public override bool Request( OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null )
    {
        if( !base.Request( InOnSucceed, InOnFailed ) )
			return false;

        List<Parameter> Parameters = new List<Parameter>();
        Parameters.Add( new Parameter( "point", GetPoint ) );
        Parameters.Add(new Parameter("gold", GetGold));

		ResMap Info_Map = SceneController.GetMapInfo();
		Parameters.Add(new Parameter("map_index", Info_Map.Index.ToString()));
        // Damage and heal maxima are truncated to int before sending, so 1234.9 goes out as 1234.
        Parameters.Add(new Parameter("max_our_damaged", ((int)GameController.MaxDmgPoint).ToString()));
        Parameters.Add(new Parameter("action_count", GameController.TotAttackCount.ToString()));
        Parameters.Add(new Parameter("heal_count", GameController.TotHealCount.ToString()));
        Parameters.Add(new Parameter("max_our_healed", ((int)GameController.MaxHealPoint).ToString()));

        int partyIndex = AccountInfo.instance.currentDeckIndex;
        Parameters.Add(new Parameter("party_index", partyIndex.ToString()));

        if ( !bIsGuildTower )
            Parameters.Add( new Parameter( "packet_type", "59" ) );
        else
        {
            for ( int i=0; i<AccountInfo.instance.battleFriends.Count; i++ )
            {
                if ( i >= 3 ) break;

                // The builder is shared through Utility.Game, so it is emptied before formatting
                // and again after use.
                Utility.Game.stringBuilder.Length = 0;
                Utility.Game.stringBuilder.AppendFormat( "member_hero_seq{0}", i + 1 );
                Parameters.Add( new Parameter( Utility.Game.stringBuilder.ToString(), AccountInfo.instance.battleFriends[i].FriendUID ) );
                Utility.Game.stringBuilder.Length = 0;
            }

            // Pads missing slots with "0" so all three keys are always sent. With one helper: seq1
            // = its UID, seq2 = "0", seq3 = "0".
            for ( int i = AccountInfo.instance.battleFriends.Count; i < 3; ++i )
            {
                Utility.Game.stringBuilder.Length = 0;
                Utility.Game.stringBuilder.AppendFormat( "member_hero_seq{0}", i + 1 );
                Parameters.Add( new Parameter( Utility.Game.stringBuilder.ToString(), "0" ) );
                Utility.Game.stringBuilder.Length = 0;
            }

            Parameters.Add( new Parameter( "is_retry", IsRetry.ToString() ) );
            Parameters.Add( new Parameter( "damage", BossGiveDamage ) );
            Parameters.Add( new Parameter( "packet_type", "74" ) );

        }

		// While bIsRetry is set, the earlier EndLocalTime is kept, so the speed check measures
		// from the first send.
		if( !bIsRetry )
			EndLocalTime = System.DateTime.Now;

        StartCoroutine( httpPost( Parameters, new OnResultDelegate( Ack_TowerDefenceEnd ) ) );

        return true;
    }


    void Ack_TowerDefenceEnd( bool bError, string result )
    {
        Ack( bError, result );

		// fail
		if( ErrorCode != 0 )
		{
			// A nonzero code ends here without touching account state. Codes that Ack let through
			// reach the success callback with the raw result.
			Succeed( result );
			return;
		}

		string TimeFromServer = JsonData_Ack["time"].Value;
		HackChecker.HackChecker_End_Speed( TimeFromServer, EndLocalTime );
		AccountInfo.instance.SetServerTime( TimeFromServer );
		AccountInfo.instance.ClearTakeFriend();
		AccountInfo.instance.Account.Gold = JsonData_Ack["gold"].Value;
        AccountInfo.instance.Account.TowerDefense_Point = JsonData_Ack["defence_point"].Value;

        if ( bIsGuildTower )
        {
            BossGiftCrystal = JsonData_Ack["guild_tower_raid_clear_crystal"].AsInt;
            // Gem is held as a string, so it is parsed, increased and written back: "100" plus 30
            // crystals becomes "130".
            AccountInfo.instance.Account.Gem = (int.Parse(AccountInfo.instance.Account.Gem) + BossGiftCrystal).ToString();

            // Reads the boss HP held before this reply, because the reply's HP is only stored
            // further down.
            if ( AccountInfo.instance.Guild.GuildBossHP <= 0 )
            {
                ModeHeroUI.bOpenGuildRaidBossKill = true;
            }

            if ( BossGiftCrystal > 0 )
            {
                // Uses the max HP known before this reply: 120000000 / 50000000 = 2.4, truncated
                // to 2.
                int AnnouncementBossBoxNum = (int)( AccountInfo.instance.Guild.GuildBossMaxHP / 50000000f );
                Singleton_PrefabUI<PopupUI_Chat>.instance.SendGuildRaidBossKill( AnnouncementBossBoxNum );
            }

            AccountInfo.instance.Guild.GuildBossHP = JsonData_Ack["guild_tower_boss_hp"].AsDouble;
            AccountInfo.instance.Guild.GuildBossMaxHP = JsonData_Ack["guild_tower_boss_max_hp"].AsDouble;
        }

        JSONNode getQuest = JsonData_Ack["user_quest"];
        for ( int i = 0; i < getQuest.Count; i++ ) 
        {
            JSONNode refine = getQuest[i];
            PopupMessageBox_QuestComplete.QuestInfo nowQuest = new PopupMessageBox_QuestComplete.QuestInfo();
            nowQuest.QuestIdx = refine["quest_index"].AsInt;
            nowQuest.Qualification = refine["qualification"].AsInt;
            Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest( nowQuest );

        }

        // Earlier level and experience are saved before being replaced so the level check below
        // can see the change.
        AccountInfo.instance.Account.PrevLevel = AccountInfo.instance.Account.Level;
        AccountInfo.instance.Account.PrevExp = AccountInfo.instance.Account.Exp;
        AccountInfo.instance.Account.Exp = JsonData_Ack["accountexp"].Value;
        AccountInfo.instance.Account.Level = JsonData_Ack["accountlevel"].Value;

        // A level gain with keys at or below the cap refills keys to Key_Max. For example,
        // PrevLevel "9", Level "10", Key "4" and Key_Max "20" set Key to "20". A non-numeric value
        // makes int.Parse throw.
        if( ( int.Parse( AccountInfo.instance.Account.PrevLevel ) < int.Parse( AccountInfo.instance.Account.Level ) )
			&& int.Parse( AccountInfo.instance.Account.Key ) <= int.Parse( AccountInfo.instance.Account.Key_Max ) )
		{
			AccountInfo.instance.Account.Key = AccountInfo.instance.Account.Key_Max;
			AccountInfo.instance.Account.Key_PassedTimeAfterUpdated = 0.0f;	// 레벨업 후 열쇠 보충 시 3분 보상 갯수를 받도록
		}

        Succeed(result);
    }

    /// <summary>
    /// A transport error becomes ErrorCode_CannotConnect. Parsed codes outside the listed ones call
    /// Failed, while the listed codes return without Failed.
    /// </summary>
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
			case 893:
			case 1091: // 타워 디펜스는 일이십삼사 진행이고 현재는 수요일입니다.
			case 765: // CRITICAL_DAMAGE
			case 764: // CRITICAL_HP
			case 913: // is_win is 0
			// hack check ignore
			break;
			default:
			Failed( ErrorCode.ToString() );
			return ErrorCode;
		}

		return ErrorCode;
	}
}
