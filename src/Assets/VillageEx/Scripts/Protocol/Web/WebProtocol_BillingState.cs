/*
 * Queries billing state with packet 115 and tells the server through is_cancel whether the
 * purchase failed, as set through IsFailed before Request. Ack keeps the server's own code in
 * RealErrorCode, which the errorCode override returns, while ErrorCode itself is remapped.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_BillingState : WebProtocol
{
	/// <summary>
	/// Written only through IsFailed and not cleared by Reset, so it stays set across requests.
	/// </summary>
	private bool bIsFailed = false;
	private int RealErrorCode;

	public WebProtocol_BillingState() : base()
	{
		// The inherited waiting-indicator delay is zero for this request.
		fWaitingIndicatorDelayTime = 0f;
	}
	
	protected override void Reset()
	{
		base.Reset();
	}
	
	protected override int Ack( bool bError, string result )
	{
		if( bError )
		{
			// Connection errors take their code from GetLocalErrorCode on the result text rather
			// than from a fixed constant.
			this.ErrorCode = GetLocalErrorCode( result );
			Failed( result );
			return ErrorCode;
		}
		
		ErrorCode = GetResultToJsonData( result, out this.JsonData_Ack, true );
        RealErrorCode = ErrorCode;
		// Codes above 758 become ErrorCode_HandledException while RealErrorCode keeps them; a
		// reply of 1200 gives ErrorCode_HandledException with errorCode 1200, while 500 stays 500
		// in both.
		if ( ErrorCode > 758 )
            		ErrorCode = ErrorCode_HandledException;

		return this.ErrorCode;
	}

	public override bool Request( OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null )
	{
		if( base.Request( InOnSucceed, InOnFailed ) == false ) return false;
		
		List<Parameter> paramList = new List<Parameter> ();
		paramList.Add( new Parameter( "packet_type", "115" ) );
		paramList.Add( new Parameter( "billing_type", "0" ) ); // 0~2: 안드로이드, 아이폰, 페이팔, 3~5: google, itune, paypal
		
		// true is sent as "1", false as "0".
		string isCancel = (this.bIsFailed ? "1" : "0");
		paramList.Add( new Parameter( "is_cancel", isCancel ) );

		StartCoroutine( httpPost( paramList, Ack_ReqState ) );

		return true;
	}

	void Ack_ReqState( bool bError, string result )
	{
		Ack( bError, result );
        if( ErrorCode != ERROR_OK )
		{
			Succeed( result );
			return;
		}
		
		Succeed( result );
	}

	public bool IsFailed
	{
		set{ bIsFailed = value;}
	}
	
	public override int errorCode
	{
		get{ return RealErrorCode; }
	}
}
