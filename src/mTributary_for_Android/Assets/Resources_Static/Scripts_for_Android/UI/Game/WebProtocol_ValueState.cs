/*
 * Loads server-set game constants with packet type 120. These include the content version, boss
 * defence gold, melee and range rates and switch times for battle and arena, the damage limits
 * checked by Unit, the speed multiplier for HackChecker, the auto restart level and the last guide
 * stage. Values are stored as they arrive and checked afterwards.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Nettention.Proud;

//value that are generate state when game start
public class WebProtocol_ValueState : WebProtocol
{
    public WebProtocol_ValueState()
    {

    }

    protected override void Reset()
    {
        base.Reset();
    }

    public override bool Request( OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null )
    {
        if( !base.Request( InOnSucceed, InOnFailed ) ) return false;

        List<Parameter> Parameters = new List<Parameter>();
        Parameters.Add( new Parameter( "packet_type", "120" ) );
        StartCoroutine( httpPost( Parameters, new OnResultDelegate( Ack_ReqState ) ) );

        return true;
    }

    void Ack_ReqState( bool bError, string result )
    {
        Ack( bError, result );

        if ( ErrorCode != ERROR_OK ) return;

        Launch.LaunchConfig.ContentVersion = JsonData_Ack["client_ver"].AsFloat;
        Utility.Game.DefenceGold = JsonData_Ack["boss_defence_gold"].AsInt;

        Utility.Game.BattleHeroMeleeRate = JsonData_Ack["battle_hero_melee_rate"].AsInt;
        Utility.Game.BattleHeroRangeRate = JsonData_Ack["battle_hero_range_rate"].AsInt;
        Utility.Game.BattleHeroMeleeSeconds = JsonData_Ack["melee_changed_seconds"].AsInt;
        Utility.Game.BattleHeroRangeSeconds = JsonData_Ack["range_changed_seconds"].AsInt;

        Utility.Game.ArenaHeroMeleeRate = JsonData_Ack["arena_melee_rate"].AsInt;
        Utility.Game.ArenaHeroRangeRate = JsonData_Ack["arena_range_rate"].AsInt;
        Utility.Game.ArenaHeroMeleeSeconds = JsonData_Ack["arena_melee_changed_seconds"].AsInt;
        Utility.Game.ArenaHeroRangeSeconds = JsonData_Ack["arena_range_changed_seconds"].AsInt;

        // Parsed with InvariantCulture so "1.5" reads as 1.5 whatever the device locale.
        Unit.checkMinMulti.value = float.Parse( JsonData_Ack["mindmg_multiply"].Value, CultureInfo.InvariantCulture );
        Unit.checkMaxLevel10.value = float.Parse( JsonData_Ack["lv_10_maxdmg"].Value, CultureInfo.InvariantCulture );
        Unit.checkMaxLevel20.value = float.Parse( JsonData_Ack["lv_20_maxdmg"].Value, CultureInfo.InvariantCulture );
        Unit.checkMaxLevel33.value = float.Parse( JsonData_Ack["lv_33_maxdmg"].Value, CultureInfo.InvariantCulture );
        Unit.checkCriticalMulti.value = float.Parse( JsonData_Ack["cri_thing_multiply"].Value, CultureInfo.InvariantCulture );

        HackChecker.strExtraMulti = JsonData_Ack["speed_hack_multiply"].Value;
        Utility.Game.AutoRestartLevel = JsonData_Ack["auto_restart_level"].AsInt;
        Utility.Game.GuideLastStage = JsonData_Ack["guide_last_stage"].AsInt;
        // Parsed from the string just stored, so the check below tests the same value HackChecker
        // holds.
        float speedMulti = float.Parse( HackChecker.strExtraMulti, CultureInfo.InvariantCulture );
        // For example, a mindmg_multiply of "0.05" fails here. Values already written above stay
        // in place even on failure.
        if ( Unit.checkMinMulti.value < 0.1 ||
             Unit.checkMaxLevel10.value < 0.1 ||
             Unit.checkMaxLevel20.value < 0.1 ||
             Unit.checkMaxLevel33.value < 0.1 ||
             Unit.checkCriticalMulti.value < 0.1 ||
             speedMulti < 0.1 )
        {
            // The caller sees ErrorCode_CannotConnect with "Not Receive" rather than a server
            // error code.
            ErrorCode = ErrorCode_CannotConnect;
            Failed("Not Receive");
            return;
        }
        Succeed( result );
    }
}
