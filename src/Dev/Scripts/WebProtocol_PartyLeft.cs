/*
 * Two requests that take a hero out of party decks: WebProtocol_PartyLeft removes one hero from
 * one party, and WebProtocol_PartyLeft_All removes it from every party. The caller sets heroUID
 * (and partyIndex for the single-party case) before calling Request. Request posts the parameters
 * and registers the class's Ack_PartyLeft as the reply handler. On a zero error code, the handler
 * wipes the affected deck state in the AccountInfo singleton, rebuilds it from the load_hero_deck
 * list the server returns, and then calls Succeed.
 */
using UnityEngine;
using System.Collections.Generic;

// 파티원을 파티에서 뺀다
public class WebProtocol_PartyLeft : WebProtocol
{
    string	HeroUID;
    int		PartyIndex;

    public WebProtocol_PartyLeft()
	{
	}

	public string heroUID
	{
		get { return HeroUID; }
		set { HeroUID = value; }
	}

	/// <summary>
	/// Write-only; the value is sent as party and also picks which deck Ack_PartyLeft clears.
	/// </summary>
	public int partyIndex
	{
		set { PartyIndex = value; }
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

		// The slot is looked up from the client's current deck when Request runs, so it reflects
		// local deck state at that moment.
		int slotIndex = Singleton<AccountInfo>.instance.GetSlotInDeck (PartyIndex, HeroUID);

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("hero_seq", HeroUID));
        parameters.Add(new Parameter("party", PartyIndex.ToString()));
		parameters.Add(new Parameter("slot", slotIndex.ToString()));        
        parameters.Add(new Parameter("packet_type", "26"));

        StartCoroutine(httpPost(parameters, new OnResultDelegate(Ack_PartyLeft)));
        
        return true;
    }

    void Ack_PartyLeft(bool bError, string result)
    {
		Ack (bError,result);
		// On any non-zero code the handler returns without touching the deck or calling Succeed.
		if ( ErrorCode != 0 )
			return;

		DeckInfo deck = Singleton<AccountInfo>.instance.GetDeckInfo (PartyIndex);
		// Only this party's deck is emptied. Each reply row is then written back under its own
		// party field, so a row for another party overwrites that slot without that deck being
		// cleared first.
		deck.Clear ();
			
		SimpleJSON.JSONNode deckList = JsonData_Ack["load_hero_deck"];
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

public class WebProtocol_PartyLeft_All : WebProtocol
{
    string HeroUID;

    public WebProtocol_PartyLeft_All()
    {
    }

    public string heroUID
    {
        get { return HeroUID; }
        set { HeroUID = value; }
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
        parameters.Add(new Parameter("packet_type", "42"));

        StartCoroutine(httpPost(parameters, new OnResultDelegate(Ack_PartyLeft)));

        return true;
    }

    void Ack_PartyLeft(bool bError, string result)
    {
        Ack(bError, result);
        if (ErrorCode != 0)
            return;

        // Every deck is emptied first, so any hero not listed in load_hero_deck ends up in no slot
        // of any party.
        Singleton<AccountInfo>.instance.ClearAllDeck();

        SimpleJSON.JSONNode deckList = JsonData_Ack["load_hero_deck"];
        for (int heroIndex = 0; heroIndex < deckList.Count; heroIndex++)
        {
            SimpleJSON.JSONNode item = deckList[heroIndex];
            string heroUID = item["hero_seq"].Value;
            int party = item["party"].AsInt;
            int slot = item["slot"].AsInt;
            Singleton<AccountInfo>.instance.SetDeckInfo(party, slot, heroUID);
        }
        Succeed(result);
    }
}
