/*
 * Asks the server for a generated nickname. Request posts packet 160 with no other parameters, and
 * AckAutoNickname stores the reply's name field in Nickname before calling Succeed. On an error
 * code, Nickname keeps its previous value.
 */
using System.Collections.Generic;

public class WebProtocol_NicknameAuto : WebProtocol
{
    public string Nickname = string.Empty;

	// method

	protected override void Reset()
	{
		base.Reset();
	}


	protected override void Completed( bool bError , string result )
	{
		base.Completed( bError , result );
	}

	public override bool Request( OnAckDelegate InOnSucceed=null , OnAckDelegate InOnFailed=null )
	{
		if( !base.Request( InOnSucceed , InOnFailed ) )
			return false;

		List<Parameter> parameters = new List<Parameter> ();
		parameters.Add(new Parameter("packet_type", "160"));
		
		StartCoroutine( httpPost( parameters , AckAutoNickname ) );

		return true;
	}

	void AckAutoNickname( bool bError , string result )
	{
		Ack( bError , result );

		if( ErrorCode != 0 )
		{
			Succeed( result );
			return;
		}

		// Read only after a zero error code, so callers check success before using Nickname.
		Nickname = JsonData_Ack[ "name" ].Value;

		Succeed( result );
	}
}
