/*
 * Sends packet 135 and always calls Succeed after Ack has set ErrorCode and JsonData_Ack; nothing
 * from the reply is read here.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_ArenaGetPoint : WebProtocol
{
	public WebProtocol_ArenaGetPoint() : base()
	{
	}

	protected override void Reset()
	{
		base.Reset();
	}

	public override bool Request( OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null )
	{
		if( base.Request( InOnSucceed, InOnFailed ) == false ) return false;

		List<Parameter> paramList = new List<Parameter> ();
		paramList.Add( new Parameter( "packet_type", "135" ) );

		StartCoroutine( httpPost( paramList, AckGetPoint ) );

		return true;
	}

    void AckGetPoint( bool bError, string result )
	{
		Ack( bError, result );
		Succeed(result);
    }
}
