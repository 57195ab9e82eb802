/*
 * Fetches the player's arena status on entering the arena and stores it in public fields and on
 * the shared account. Request posts packet 132, and AckArenaBattleEnter calls Ack, which sorts the
 * server code into a FailedReason. It then either copies point, rank, previous season, formation,
 * attempt count and spare win data from the reply, or fills fixed dummy values while the tutorial
 * is running. Completed runs after the base completion and, when the arena is closed, shows a
 * message and sends the player back to the lobby. GetLastGrade turns a previous-season rank and
 * percentage into the grade byte kept on the account.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_ArenaEnter : WebProtocol
{
	/// <summary>
	/// Outcome of the last reply, set in Ack and cleared by Reset; only Error leads to Failed.
	/// </summary>
	public enum FailedReason
	{
		None = 0,
		NotTimeArenaMode,
		RankCalcTime,
		Error
	};
	
	private FailedReason Reason = FailedReason.None;
	public FailedReason reason { get { return Reason; } }
	
	/// <summary>
	/// Set only after a full OK reply has been copied; Reset here does not clear it.
	/// </summary>
	public bool bGetData = false;
	public int Point = 0;
	public int Rank = 0;
	public int RankPer = 0;
    public int WinCount = 0;
	
	// 이전 시즌 정보
	public int LastRank = 0;
	public int LastRankPer = 0;
	public int LastPoint = 0;

	// 남은 관대한 승리, 카드
	public int AIWinCount = 0;
	public int AIWinPoint = 0;
	
	protected override void Reset()
	{
		base.Reset();
		
		Reason = FailedReason.None;
	}

	/// <summary>
	/// Runs the base completion first, then reacts to the Reason left by Ack.
	/// </summary>
	protected override void Completed( bool bError, string result )
	{
		base.Completed( bError, result );
		
		// Only NotTimeArenaMode has a reaction here; the other reasons show nothing.
		switch( Reason )
        {
		case FailedReason.NotTimeArenaMode:
	        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("NotTimeArenaMode"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );

            ReturnLobby();

            break;
        }            
	}

	void ReturnLobby()
	{
        // The lobby controller is found by object name; if no such object exists, nothing happens.
        GameObject root = GameObject.Find( "MainLobbyController" );
        if( root != null )
        {
            MainLobbyController controller = root.GetComponent<MainLobbyController>();
            controller.ReturnLobby();
        }
	}

	protected override int Ack( bool bError, string result )
	{
		if( bError )
		{
			this.ErrorCode = WebProtocol.ErrorCode_CannotConnect;
			Failed( result );
			return ErrorCode;
		}

		ErrorCode = GetResultToJsonData( result, out this.JsonData_Ack, true );
        // While the tutorial runs, every server code is treated as None, so Failed is never called
        // and the ack handler uses dummy data for non-zero codes.
        if (PopupUI_Tutorial2.bStartingNow)
        {
            Reason = FailedReason.None;
        }
        else
        {
            switch (this.ErrorCode)
            {
                case 0: // ERR_NONE
                    Reason = FailedReason.None;
                    break;

                case 1128: // 아레나 매치를 할 수 없다
                    Reason = FailedReason.NotTimeArenaMode;
                    break;

                default:
                    Reason = FailedReason.Error;
                    break;
            }
        }

        if (Reason == FailedReason.Error)
        {
            Failed(this.ErrorCode.ToString());
            return ErrorCode;
        }

        // Non-zero codes reaching this point are 1128, or any code during the tutorial; they are
        // reported as ErrorCode_HandledException instead of their own value.
        if (ErrorCode != 0)
            ErrorCode = ErrorCode_HandledException;

        return ErrorCode;	
    }
	
	public override bool Request( OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null )
	{
		if( base.Request( InOnSucceed, InOnFailed ) == false ) return false;

		List<Parameter> paramList = new List<Parameter> ();
		paramList.Add( new Parameter( "packet_type", "132" ) ); // ARENA_ENTER

		StartCoroutine( httpPost( paramList, AckArenaBattleEnter ) );

		return true;
	}

	/// <summary>
	/// Zeroes the status fields and sets a 10 of 10 attempt count; used only for a non-OK reply
	/// during the tutorial, and the grade comes out 0 because rank 0 maps to 0.
	/// </summary>
	void MakeArenaBattleDummy()
	{
		Point = 0;
		Rank = 0;
		RankPer = 0;
		WinCount = 0;

		LastRank = 0;
		LastPoint = 0;
		LastRankPer = 0;
		Singleton<AccountInfo>.instance.Account.ArenaRankGrade = GetLastGrade( this.LastRank, this.LastRankPer );

		Singleton<AccountInfo>.instance.Account.ArenaPartyFormation = 0;

		Singleton<AccountInfo>.instance.Account.ArenaMax = 10;
		Singleton<AccountInfo>.instance.Account.ArenaCount = 10;
		Singleton< AccountInfo >.instance.Account.Arena_PassedTimeAfterUpdated = 0f;

		AIWinCount = 0;
		AIWinPoint = 0;
	}

	/// <summary>
	/// 아레나 기본 정보(Enter)를 요청(ack) 받는다.
	/// </summary>
	/// <param name="bError">error의 존재 여부.</param>
	/// <param name="result">요청(ack)에 대한 결과</param>
	void AckArenaBattleEnter( bool bError, string result )
	{
		Ack( bError, result );
		// On a non-OK code the fields keep their old values unless the tutorial is running;
		// Succeed is called either way.
		if( ErrorCode != ERROR_OK )
		{
            if ( PopupUI_Tutorial2.bStartingNow )
            {
                MakeArenaBattleDummy();
            }

            Succeed(result);
			return;
		}
		
        Point = JsonData_Ack["point"].AsInt;
        Rank = JsonData_Ack["rank"].AsInt;
        RankPer = JsonData_Ack["per"].AsInt;
        WinCount = JsonData_Ack["win"].AsInt;

		// Previous-season values feed GetLastGrade just below.
		LastRank = JsonData_Ack["last_rank"].AsInt;
		LastPoint = JsonData_Ack["last_point"].AsInt;
		LastRankPer = JsonData_Ack["last_per"].AsInt;
		// The formation that follows is capped at Max - 1, so a server value of Max or more
		// selects the last formation.
		Singleton<AccountInfo>.instance.Account.ArenaRankGrade = GetLastGrade( this.LastRank, this.LastRankPer );
		
		// 파티 형태
		Singleton<AccountInfo>.instance.Account.ArenaPartyFormation = Mathf.Min( JsonData_Ack["formation"].AsInt, (int)(ArenaFormationTable.EFormationType.Max - 1) );

		// 아레나 현재 진행 횟수
        Singleton<AccountInfo>.instance.Account.ArenaCount = JsonData_Ack["count"].AsInt;
		Singleton< AccountInfo >.instance.Account.Arena_PassedTimeAfterUpdated = JsonData_Ack[ "key_time" ].AsFloat;
		
		// 남은 관대한 승리, 카드
        AIWinCount = JsonData_Ack["spare_count"].AsInt;
        AIWinPoint = JsonData_Ack["spare_point"].AsInt;
		
		bGetData = true;

		Succeed(result);
	}
	
	/// <summary>
	/// Rank 0 means no grade; ranks 1, 2 to 20 and 21 to 100 give grades 1 to 3; any other rank
	/// falls through to percentage bands giving 4 (0 to 1) up to 15 (91 to 100). For example rank
	/// 250 with percentage 7 gives 6.
	/// </summary>
	public byte GetLastGrade( int rank, int percentage )
	{
		if( rank == 0 )
			return 0; // 0 : 없다
		
		else if( rank == 1 )
			return 1; // 천하제일
		
		else if( rank >= 2 && rank <= 20 )
			return 2; // 2~20위
		
		else if( rank >= 21 && rank <= 100 )
			return 3; // 21~100위
		
		else if( percentage >= 0 && percentage <= 1 )
			return 4;
		
		else if( percentage >= 2 && percentage <= 5 )
			return 5;
		
		else if( percentage >= 6 && percentage <= 10 )
			return 6;
		
		else if( percentage >= 11 && percentage <= 20 )
			return 7;
		
		else if( percentage >= 21 && percentage <= 30 )
			return 8;
		
		else if( percentage >= 31 && percentage <= 40 )
			return 9;
		
		else if( percentage >= 41 && percentage <= 50 )
			return 10;
		
		else if( percentage >= 51 && percentage <= 60 )
			return 11;
		
		else if( percentage >= 61 && percentage <= 70 )
			return 12;
		
		else if( percentage >= 71 && percentage <= 80 )
			return 13;
		
		else if( percentage >= 81 && percentage <= 90 )
			return 14;
		
		else if( percentage >= 91 && percentage <= 100 )
			return 15;
		
		// Reached only for a rank above 100 or below 0 whose percentage lies outside 0 to 100.
		return 0;
	}
}
