/*
 * Authenticates the device with the server through packet 2000, sending the OS code, the device id
 * and the stored auth id and auth type. When an OK reply carries a non-empty
 * new_guest_user_auth_seq, that value replaces AccountInfo.UniqueIdentifier and is saved under
 * "LocalGuestUserKey" in EncryptedPlayerPrefs, so later requests send it as auth_seq.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_AuthGlobal : WebProtocol
{
	public WebProtocol_AuthGlobal() : base()
	{
	}

	protected override void Reset()
	{
		base.Reset();
	}

	protected override void Completed( bool bError, string result )
	{
		base.Completed( bError, result );
	}

	public override bool Request( OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null )
	{
		if( base.Request( InOnSucceed, InOnFailed ) == false ) return false;

		List<Parameter> paramList = new List<Parameter> ();
		paramList.Add( new Parameter( "os", "2" ) ); // 1: PC, 2: Android
		paramList.Add( new Parameter( "deviceid", SystemInfo.deviceUniqueIdentifier ) );
		paramList.Add( new Parameter( "auth_seq", AccountInfo.UniqueIdentifier ) );
		paramList.Add( new Parameter( "auth_type", ( (int)AccountInfo.AuthType ).ToString() ) );
		paramList.Add( new Parameter( "packet_type", "2000" ) );
		
		StartCoroutine( httpPost( paramList, AckAuthGlobal ) );

		return true;
	}

    void AckAuthGlobal( bool bError, string result )
	{
		Ack( bError, result );
        if( ErrorCode != ERROR_OK )
		{
			Succeed( result );
			return;
		}
		
		string auth_seq = JsonData_Ack[ "new_guest_user_auth_seq" ].Value;
		// An empty or missing value leaves the current identifier and the saved key unchanged.
		if( string.IsNullOrEmpty( auth_seq ) == false )
		{
			AccountInfo.UniqueIdentifier = auth_seq;
			EncryptedPlayerPrefs.SetString( "LocalGuestUserKey", auth_seq );
		}

		Succeed( result );
	}
}
