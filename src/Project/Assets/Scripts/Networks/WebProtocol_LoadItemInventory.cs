/*
 * Rebuilds the local equipment list in the same two stages. Request asks for the item UID list.
 * Ack_LoadItemInventoryList clears all local equipment and stores the UIDs, and RecursiveRequest
 * then asks for details of up to RequestBlockSize items at a time. Each Ack_LoadItemInventoryInfo
 * parses the returned items into EquipmentInfo, adds them to AccountInfo and continues until every
 * block is loaded. The load fails if a reply's count differs from the number of items sent.
 */
using System;
using System.Collections.Generic;


using UnityEngine;

public class WebProtocol_LoadItemInventory : WebProtocol {

	const int RequestBlockSize = 30;
	
	int	iStart = 0;
	int	iEnd   = 0;
	int	iItemInvenCnt;
	int	iReqItemInvenCnt;
	List<string> ItemUIdList = new List<string>();

	public WebProtocol_LoadItemInventory()
	{
	}

	protected override void Reset()
	{
		base.Reset();
		iStart  = 0;
		iEnd    = 0;
		ItemUIdList.Clear();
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
		parameters.Add(new WebProtocol.Parameter("packet_type", "143"));
		
		// Query
		StartCoroutine(httpPost(parameters, Ack_LoadItemInventoryList));
		return true;
	}

	void Ack_LoadItemInventoryList(bool bError, string result)
	{
		Ack(bError, result);			
		if (ErrorCode != 0)
		{
			return;
		}
		
		// All local equipment is deleted before any details arrive.
		Singleton<AccountInfo>.instance.DeleteAllEquipment();
		
		SimpleJSON.JSONNode Itemlist = JsonData_Ack["item_list"];		
		iItemInvenCnt = Itemlist.Count;
		
		ItemUIdList.Clear();
		for (int i = 0; i < Itemlist.Count; i++)
		{
			SimpleJSON.JSONNode ItemSeq = Itemlist[i];
			
			ItemUIdList.Add( ItemSeq["item_seq"].Value );
		}
		
		// An empty list is not treated as an error here: RecursiveRequest returns false at once
		// and Succeed runs with no items loaded.
		if(!RecursiveRequest()) {
			ItemUIdList.Clear();
			Succeed(result);
		}
	}

	bool RecursiveRequest()
	{
		iStart = iEnd;
		// With 31 items, the blocks are 0–30 and 30–31; the third call sees iStart 31 and stops.
		iEnd   = iStart + RequestBlockSize;
		
		if(iStart >= iItemInvenCnt)
			return false;
		
		if(iEnd > iItemInvenCnt)
			iEnd = iItemInvenCnt;
		
		List<WebProtocol.Parameter> parameters = new List<WebProtocol.Parameter>();
		
		// Set parameters
		parameters.Add(new WebProtocol.Parameter("packet_type", "144"));
		
		iReqItemInvenCnt = 0;
		
		int index = 1;
		for( int i = iStart ; i < iEnd ; ++i )
		{
			string key = "item" + index;
			index++;
			parameters.Add(new WebProtocol.Parameter(key, ItemUIdList[i]));
			iReqItemInvenCnt++;
		}
		
		// Query
		StartCoroutine(httpPost(parameters, Ack_LoadItemInventoryInfo));
		return true;
	}

	void Ack_LoadItemInventoryInfo(bool bError, string result)
	{
		Ack(bError, result);			
		if (ErrorCode != 0)
		{
			return;
		}
		
		SimpleJSON.JSONNode LoadItemInventory = JsonData_Ack["load_item_inventory"];
		
		for (int i = 0; i < LoadItemInventory.Count; i++)
		{
			SimpleJSON.JSONNode ItemInfo = LoadItemInventory[i];
			
			EquipmentInfo item = new EquipmentInfo();
			if (item != null)
			{
				item.UID				= ItemInfo["item_seq"].Value;	
				item.ResID				= int.Parse(ItemInfo["item_index"].Value);				
				// Grade and Enchant are parsed with the current culture, while Enchant_Point and
				// the stat values use the invariant culture. Any int.Parse or float.Parse here
				// throws on a missing or non-numeric field.
				item.Grade				= float.Parse(ItemInfo["grade"].Value);
				item.Enchant 			= float.Parse(ItemInfo["enchant"].Value);
				item.Enchant_Point		= float.Parse(ItemInfo["enchant_point"].Value, System.Globalization.CultureInfo.InvariantCulture);				
				item.EquipSlot			= ItemInfo["slot"].Value;				
				item.Stat1_Type			= ItemInfo["stat1_type"].Value;				
				item.Stat1_Value		= float.Parse(ItemInfo["stat1_value"].Value, System.Globalization.CultureInfo.InvariantCulture);				
				item.Stat2_Type			= ItemInfo["stat2_type"].Value;
				item.Stat2_Value		= float.Parse(ItemInfo["stat2_value"].Value, System.Globalization.CultureInfo.InvariantCulture);
				item.isEquip			= int.Parse(ItemInfo["isequip"].Value);
				item.EnchantScore		= ItemInfo["reinforce_count"].AsInt;
				
				Singleton<AccountInfo>.instance.AddEquipment(item);
			}
		}
		
		// iReqItemInvenCnt is the number of UIDs sent in this block. Any difference in the reply
		// fails the load, and items already added from it stay in AccountInfo.
		if(iReqItemInvenCnt != LoadItemInventory.Count)
			Failed(result);
		else if(!RecursiveRequest()) {
			ItemUIdList.Clear();
			Succeed(result);
		}
	}	
}
