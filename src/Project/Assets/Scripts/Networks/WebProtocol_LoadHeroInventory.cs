/*
 * Rebuilds the local hero list from the server in two stages. Request asks for the list of hero
 * UIDs. Ack_LoadHeroInventoryList clears every local hero, stores the UIDs and starts
 * RecursiveRequest, which asks for full details of up to RequestBlockSize heroes at a time. Each
 * Ack_LoadHeroInventoryInfo adds the returned heroes to AccountInfo and checks that the reply
 * holds as many entries as were asked for. It then chains the next block until none remain.
 */
using System;
using System.Collections.Generic;


using UnityEngine;

public class WebProtocol_LoadHeroInventory : WebProtocol {

	const int RequestBlockSize = 30;

	int	iStart = 0;
	int	iEnd   = 0;
	/// <summary>
	/// The total count from the list reply; iReqHeroInvenCnt is the size of the block currently in
	/// flight.
	/// </summary>
	int	iHeroInvenCnt;
	int	iReqHeroInvenCnt;
	
	List<string> HeroUIdList = new List<string>();

	public WebProtocol_LoadHeroInventory()
	{
	}
	
	protected override void Reset()
	{
		base.Reset();
		iStart  = 0;
		iEnd    = 0;
		HeroUIdList.Clear();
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
		
		List<WebProtocol.Parameter> parameters = new List<WebProtocol.Parameter>();
		
		// Set parameters
		parameters.Add(new WebProtocol.Parameter("packet_type", "141"));
		
		// Query
		StartCoroutine(httpPost(parameters, Ack_LoadHeroInventoryList));
		return true;
	}

	void Ack_LoadHeroInventoryList(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
		{
			return;
		}

		// Local heroes are deleted before any details arrive, so a stop partway through leaves
		// only the blocks already loaded.
		Singleton<AccountInfo>.instance.DeleteAllHero();
		
		SimpleJSON.JSONNode Herolist = JsonData_Ack["hero_list"];
		iHeroInvenCnt = Herolist.Count;

		HeroUIdList.Clear();
		for (int i = 0; i < Herolist.Count; i++)
		{
			SimpleJSON.JSONNode heroSeq = Herolist[i];
			
			HeroUIdList.Add( heroSeq["hero_seq"].Value );	
		}
		
		// An empty hero list ends through Failed rather than Succeed.
		if(HeroUIdList.Count == 0)
			Failed(result);
		else if(!RecursiveRequest())  {
			HeroUIdList.Clear();
			Succeed(result);
		}
	}

	bool RecursiveRequest()
	{
		iStart = iEnd;
		// With 65 heroes, the blocks are 0–30, 30–60 and 60–65, requesting 30, 30 and 5 heroes;
		// the next call gets iStart 65 and returns false.
		iEnd   = iStart + RequestBlockSize;
		
		if(iStart >= iHeroInvenCnt)
			return false;
		
		if(iEnd > iHeroInvenCnt)
			iEnd = iHeroInvenCnt;
		
		List<WebProtocol.Parameter> parameters = new List<WebProtocol.Parameter>();
		
		// Set parameters
		parameters.Add(new WebProtocol.Parameter("packet_type", "142"));
		
		iReqHeroInvenCnt = 0;
		
		int index = 1;
		for( int i = iStart ; i < iEnd ; ++i )
		{
			// Keys restart at hero1 for each block.
			string key = "hero" + index;
			index++;
			parameters.Add(new WebProtocol.Parameter(key, HeroUIdList[i]));
			iReqHeroInvenCnt++;
		}

		// Query
		StartCoroutine(httpPost(parameters, Ack_LoadHeroInventoryInfo));
		return true;
	}

	void Ack_LoadHeroInventoryInfo(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
		{
			return;
		}
		
		SimpleJSON.JSONNode LoadHeroInventory = JsonData_Ack["load_hero_inventory"];
		
		for (int i = 0; i < LoadHeroInventory.Count; i++)
		{
			SimpleJSON.JSONNode heroInfo = LoadHeroInventory[i];
			
			HeroInfo item = new HeroInfo();
			
			item.UID				= heroInfo["hero_seq"		].Value;
			// The owner comes from the current account, not from a field of the reply.
			item.OwnerAccountID		= Singleton<AccountInfo>.instance.Account.UID;
			item.ResID				= heroInfo["hero_index"		].AsInt;
			item.Type				= heroInfo["type"			].Value;			
			item.Level				= heroInfo["level"			].AsFloat;
			item.Grade				= heroInfo["grade"			].AsFloat;
			item.Enchant			= heroInfo["enchant"		].AsFloat;
			item.EnchantPoint		= heroInfo["enchant_point"	].AsFloat;
			item.EnchantScore		= heroInfo["reinforce_count"].AsInt;
			
			item.Exp				= heroInfo["exp"			].AsFloat;
			item.Transcend			= heroInfo["transcend"		].AsFloat;
			
			item.WeaponID			= heroInfo["weapon_seq"		].Value;
			item.ArmorID			= heroInfo["armor_seq"		].Value;
			item.AccessoryID		= heroInfo["accessory_seq"	].Value;
			item.MakeTime			= heroInfo["make_time"		].Value;
										
			item.TreeSkillIndex		= heroInfo["skill_index"	].AsFloat;
			item.TreeSkillPoint		= heroInfo["skill_point"	].AsInt;
			
			item.RebirthCount  		= heroInfo["rebirth_count"	].AsInt;
			
		  	Singleton<AccountInfo>.instance.AddHero(item);
		}
		
		// A count mismatch fails the whole load, but heroes from this block that were already
		// added stay in AccountInfo.
		if(iReqHeroInvenCnt != LoadHeroInventory.Count)
			Failed(result);
		else if(!RecursiveRequest()) {
			HeroUIdList.Clear();
			Succeed(result);
		}
	}	
}
