/*
 * Asks the server to start a tower defence run for the current deck and turns the reply into
 * updated account state or a failure reason. Ack maps the code to Reason. Ack_TowerDefenceStart
 * applies the time, daily play count and week day only on ERROR_OK. Completed shows a popup when
 * the reason is NotTimeTowerDefence.
 */
using System.Collections.Generic;
using UnityEngine;
using Nettention.Proud;

public class WebProtocol_TowerDefenceStart : WebProtocol
{
    public enum FailedReason
	{
		None,
		NotTimeTowerDefence,
		Error,
	}

	/// <summary>
	/// Taken from the reply's week_day; left unchanged when the start is refused.
	/// </summary>
	int WeekDay;
    public int weekDay { get { return WeekDay; } set { WeekDay = value; } }

	FailedReason Reason;
	public FailedReason reason { get { return Reason; } }

    public WebProtocol_TowerDefenceStart()
    {

    }

    protected override void Completed( bool bError, string result )
	{
		base.Completed( bError, result );

		// Reason was set by Ack for this request, and Reset returns it to None for the next one.
		switch( Reason )
		{
			case FailedReason.NotTimeTowerDefence:
			Singleton_PrefabUI< PopupMessageBox >.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get( "NotTimeTowerDefence" ), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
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

			case 1091: // 현재 타워 디펜스를 하실 수 없습니다.
			Reason = FailedReason.NotTimeTowerDefence;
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

		// A known refusal such as 1091 becomes ErrorCode_HandledException. The reply handler then
		// skips account updates and calls Succeed, and no Failed runs.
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

		int partyIndex = AccountInfo.instance.currentDeckIndex;
		Parameters.Add( new Parameter( "party_index", partyIndex.ToString() ) );

		Parameters.Add( new Parameter( "packet_type", "58" ) );
        StartCoroutine( httpPost( Parameters, new OnResultDelegate( Ack_TowerDefenceStart ) ) );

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

        // Helpers left from an earlier guild run are cleared, so this run starts with none.
        AccountInfo.instance.battleFriends.Clear();

		string TimeFromServer = JsonData_Ack["time"].Value;
        AccountInfo.instance.SetServerTime( TimeFromServer );
		HackChecker.HackChecker_Start_Speed(TimeFromServer);

        AccountInfo.instance.Account.TowerDefense_PlayNum_Day = JsonData_Ack["defence_count"].Value;

        WeekDay = JsonData_Ack["week_day"].AsInt;

		Succeed( result );
    }
}
