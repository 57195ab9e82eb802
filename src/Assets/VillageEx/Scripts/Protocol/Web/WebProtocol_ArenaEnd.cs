/*
 * Reports the end of an arena match to the server and applies the reply to the shared account.
 * Request sends the match id, the gold and points won, the map index and battle totals read from
 * GameController, then clears MatchUserSeq. AckArenaEnd runs when the post completes and first
 * passes the reply through Ack, which sets ErrorCode and JsonData_Ack. On an OK code it syncs
 * server time, gold, the new arena point total, quest completions and account experience and
 * level, and refills keys after a level-up.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_ArenaEnd : WebProtocol
{
	/// <summary>
	/// Arena point total read from "point" in the reply; Reset puts it back to 0 before each
	/// request.
	/// </summary>
	public int NewPoint = 0;
	public string MatchUserSeq;

	/// <summary>
	/// Gold won, held in a CryptoFloat and sent truncated to int as "get_gold".
	/// </summary>
	public CryptoFloat encryptedGd = new CryptoFloat("ArenaWinGold");
	private CryptoFloat encryptedWn = new CryptoFloat("ArenaWinPoint");

	/// <summary>
	/// Points won; reads and writes go through encryptedWn, and the value is sent truncated to int,
	/// so 12.9 is sent as "12".
	/// </summary>
	public float wn // win
	{
		get { return this.encryptedWn.value; }
		set { this.encryptedWn.value = value; }
	}

	/// <summary>
	/// Local clock at the first send, passed with the server time to HackChecker in AckArenaEnd.
	/// </summary>
	DateTime EndLocalTime;

	protected override void Reset()
	{
		base.Reset();

		NewPoint = 0;
	}

	public override bool Request( OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null )
	{
		if( base.Request( InOnSucceed, InOnFailed ) == false ) return false;

		List<Parameter> paramList = new List<Parameter> ();
		paramList.Add( new Parameter( "match_user_seq", MatchUserSeq ) );
		paramList.Add( new Parameter( "get_gold", ( (int)encryptedGd.value ).ToString() ) );
		paramList.Add( new Parameter( "get_point", ( (int)wn ).ToString() ) );

		ResMap map = SceneController.GetMapInfo();
		paramList.Add( new Parameter( "map_index", map.Index.ToString() ) );

		paramList.Add( new Parameter( "max_our_damaged", ( (int)GameController.MaxDmgPoint ).ToString() ) );
		paramList.Add( new Parameter( "action_count", GameController.TotAttackCount.ToString() ) );
		paramList.Add( new Parameter( "heal_count", GameController.TotHealCount.ToString() ) );
		paramList.Add( new Parameter( "max_our_healed", ( (int)GameController.MaxHealPoint ).ToString() ) );

		paramList.Add( new Parameter( "packet_type", "134" ) ); // ARENA_END

		// A retry keeps the time taken on the first attempt, so the comparison in AckArenaEnd
		// starts from the original end of the match.
		if( bIsRetry == false )
		{
			EndLocalTime = DateTime.Now;
		}

		StartCoroutine( httpPost( paramList, AckArenaEnd ) );

		// The parameter list already holds the id, so clearing it here does not change what this
		// request sends.
		MatchUserSeq = string.Empty;

		return true;
	}

    void AckArenaEnd( bool bError, string result )
	{
		Ack( bError, result );
		// Codes 763 and 1128 arrive here without Failed having been called, so the caller still
		// gets Succeed and must check ErrorCode.
		if( ErrorCode != ERROR_OK )
		{
			Succeed( result );
			return;
		}

		string NowTimeString;
		NowTimeString = JsonData_Ack["time"].Value;
		HackChecker.HackChecker_End_Speed(NowTimeString, EndLocalTime);
		Singleton<AccountInfo>.instance.SetServerTime(NowTimeString);

		NewPoint = JsonData_Ack["point"].AsInt;
		Singleton<AccountInfo>.instance.Account.Gold = JsonData_Ack["gold"].Value;

		// Each entry of user_quest is queued on the quest-complete popup; a reply without the key
		// skips this.
		if( JsonData_Ack["user_quest"] != null )
		{
			for( int nQuestCountIndex = 0; nQuestCountIndex < JsonData_Ack["user_quest"].Count; ++nQuestCountIndex )
			{
				JSONNode questNode = JsonData_Ack["user_quest"][nQuestCountIndex];
			
				PopupMessageBox_QuestComplete.QuestInfo questInfo = new PopupMessageBox_QuestComplete.QuestInfo();
				questInfo.QuestIdx = questNode["quest_index"].AsInt;
				questInfo.Qualification = questNode["qualification"].AsInt;
			
				Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest( questInfo );
			}
		}

		// The level and exp before this match are saved before the overwrite, and the level
		// comparison below relies on them.
		Singleton<AccountInfo>.instance.Account.PrevLevel = Singleton<AccountInfo>.instance.Account.Level;
		Singleton<AccountInfo>.instance.Account.PrevExp = Singleton<AccountInfo>.instance.Account.Exp;
		Singleton<AccountInfo>.instance.Account.Exp = JsonData_Ack["accountexp"].Value;
		Singleton<AccountInfo>.instance.Account.Level = JsonData_Ack["accountlevel"].Value;

		// Levels and keys are stored as strings and parsed here; for example level "9" to "10"
		// with Key "3" and Key_Max "20" sets Key to "20" and resets its timer, while a Key above
		// Key_Max is left unchanged.
		if( int.Parse( Singleton<AccountInfo>.instance.Account.PrevLevel ) < int.Parse( Singleton<AccountInfo>.instance.Account.Level ) )
		{
			if( int.Parse( Singleton<AccountInfo>.instance.Account.Key ) <= int.Parse( Singleton<AccountInfo>.instance.Account.Key_Max ) )
			{
				Singleton<AccountInfo>.instance.Account.Key = Singleton<AccountInfo>.instance.Account.Key_Max;
				Singleton<AccountInfo>.instance.Account.Key_PassedTimeAfterUpdated = 0f;
			}
		}

		Succeed( result );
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
		// 0, 763 and 1128 return without calling Failed; any other code calls Failed with the code
		// as text.
		switch( this.ErrorCode )
		{
		case 0: // ERR_NONE
			break;
			
		case 763: // 너의 아레나 정보를 얻을 수 없다.
			break;

		case 1128: // 아레나 매치를 할 수 없다.
			break;

		default:
			Failed( this.ErrorCode.ToString() );
			return ErrorCode;
		}

		return this.ErrorCode;
	}
}
