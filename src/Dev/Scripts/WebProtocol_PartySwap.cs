/*
 * Moves a hero between two slots of one party. The caller sets heroUID, partyIndex, fromSlotIndex
 * and toSlotIndex, then Request posts them. Ack_PartySwap then applies the server's load_hero_deck
 * rows to the AccountInfo singleton.
 */
using UnityEngine;
using System.Collections.Generic;


public class WebProtocol_PartySwap : WebProtocol
{
    string	HeroUID;

    int		PartyIndex;
    int		FromSlotIndex	;
    int		ToSlotIndex		;

    public WebProtocol_PartySwap()
	{
	}	

	public string heroUID
	{
		set { HeroUID = value; }
	}

	public int partyIndex
	{
		set { PartyIndex = value; }
	}

	public int fromSlotIndex
	{
		set { FromSlotIndex = value; }
	}

	public int toSlotIndex
	{
		set { ToSlotIndex = value;}
	}

    protected override void Reset()
    {
        base.Reset();
    }

    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);
    }

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (!base.Request(InOnSucceed, InOnFailed))
        {
            return false;
        }

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("hero_seq", HeroUID));
        parameters.Add(new Parameter("party", PartyIndex.ToString()));
		parameters.Add( new Parameter ( "from_slot", FromSlotIndex.ToString())); 
		parameters.Add( new Parameter ( "to_slot", ToSlotIndex.ToString()) );
        parameters.Add(new Parameter("packet_type", "44"));

        StartCoroutine(httpPost(parameters, new OnResultDelegate(Ack_PartySwap)));
        
        return true;
    }

    void Ack_PartySwap(bool bError, string result)
    {
		Ack (bError,result);
		// On any non-zero code the handler returns without touching decks or calling Succeed.
		if ( ErrorCode != 0 )
			return;

		// 파티영웅 정보 설정
		SimpleJSON.JSONNode deckList = JsonData_Ack["load_hero_deck"];
		// No deck is cleared first, so only slots named in the reply change. For example, rows for
		// slots 0 and 2 overwrite those two slots, and slot 1 keeps its previous hero.
		for( int heroIndex = 0; heroIndex < deckList.Count; heroIndex++ )
		{
			SimpleJSON.JSONNode item = deckList[heroIndex];
			string heroUID = item["hero_seq"].Value;
			int party = item["party"].AsInt;
			int slot = item["slot"].AsInt;
			Singleton<AccountInfo>.instance.SetDeckInfo( party, slot, heroUID);
		}
		Succeed(result);
    }
}
