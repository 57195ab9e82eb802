/*
 * Puts a hero into a party slot. The write-only properties set the hero UID, resource index, party
 * and slot, and Request posts them with packet 25. Ack_PartyJoin then rebuilds the local deck from
 * the server's reply and calls Succeed.
 */
using System.Collections.Generic;

// hero_seq		: String : 영웅 고유번호
// hero_index	: Number : 영웅 리소스 번호
// party		: Number : 파티 번호
// slot			: Number : 파티 슬롯 번호

public class WebProtocol_PartyJoin : WebProtocol
{
	private string				HeroUID;
	private int					PartyIndex;
	private int					SlotIndex;
    private int HeroResIndex;
    

	// property

	public string heroUID			{ set { HeroUID = value; } }
	public int partyIndex			{ set { PartyIndex = value; } }
	public int slotIndex			{ set { SlotIndex = value; } }
	public int heroResIndex			{ set { HeroResIndex = value; } }

	// method

	protected override void Reset()
    {
        base.Reset();
	}

	public override bool Request( OnAckDelegate InOnSucceed=null , OnAckDelegate InOnFailed=null )
	{
		if( !base.Request( InOnSucceed , InOnFailed ) )
			return false;

		List<Parameter> parameters = new List<Parameter>();
		
		parameters.Add(new Parameter("hero_seq", HeroUID));
		parameters.Add(new Parameter("hero_index", HeroResIndex.ToString()));
		parameters.Add(new Parameter("party", PartyIndex.ToString()));
		parameters.Add(new Parameter("slot", SlotIndex.ToString()));
		parameters.Add(new Parameter("packet_type", "25"));

		StartCoroutine( httpPost( parameters , Ack_PartyJoin ) );

		return true;
	}

	protected override void Completed( bool bError , string result )
	{
		base.Completed( bError , result );
	}


	void Ack_PartyJoin( bool bError , string result )
	{
		Ack( bError , result );

		// On an error code the method returns without calling Succeed and leaves the local deck
		// unchanged.
		if( ErrorCode != 0 )
		{
			return;
		}

		// The requested party is cleared, then refilled from load_hero_deck. Each entry carries
		// its own party and slot, so SetDeckInfo can also write to other parties.
		DeckInfo info = Singleton<AccountInfo>.instance.GetDeckInfo( PartyIndex );
		info.Clear();
		SimpleJSON.JSONNode temp = JsonData_Ack[ "load_hero_deck" ];
		for( int i = 0 ; i < temp.Count ; i++ )
		{
			SimpleJSON.JSONNode node	= temp[ i ];
			string heroUID				= node[ "hero_seq" ].Value;
			int partyIndex				= node[ "party" ].AsInt;
			int slotIndex				= node[ "slot" ].AsInt;
			Singleton<AccountInfo>.instance.SetDeckInfo( partyIndex , slotIndex , heroUID );
		}
		Succeed( result );
	}
}
