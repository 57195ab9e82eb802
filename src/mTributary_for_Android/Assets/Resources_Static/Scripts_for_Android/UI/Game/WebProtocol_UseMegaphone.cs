/*
 * Sends a megaphone use request (packet type 85) with no other fields, and calls Succeed only when
 * Ack reports ERROR_OK.
 */
using System.Collections.Generic;
using UnityEngine;
using Nettention.Proud;

public class WebProtocol_UseMegaphone : WebProtocol
{
    public WebProtocol_UseMegaphone()
    {

    }

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null) 
    {
        if (!base.Request(InOnSucceed, InOnFailed))
            return false;


        List<Parameter> Parameters = new List<Parameter>();

		Parameters.Add( new Parameter( "packet_type", "85" ) );
        StartCoroutine(httpPost(Parameters, new OnResultDelegate(AckUseMegaphone)));
        return true;
    }

    void AckUseMegaphone(bool bError, string result)
	{
		Ack( bError, result );

		// A failed reply returns without Succeed; only what Ack did applies.
		if( ErrorCode != ERROR_OK )
			return;

		Succeed( result );
	}                            
}
