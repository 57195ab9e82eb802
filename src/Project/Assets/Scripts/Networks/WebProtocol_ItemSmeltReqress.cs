/*
 * Posts one item UID and, on success, copies stat1_value and stat2_value from the reply onto the
 * local item's two stat values. Error codes go through the base Ack. A non-zero code still ends
 * through Succeed(result) without touching the item.
 */
using System.Collections.Generic;


using UnityEngine;

public class WebProtocol_ItemSmeltReqress : WebProtocol {

	string	ItemUID;
		
	public string
		itemUID
	{
		get { return ItemUID; }
		set { ItemUID = value; }
	}
	
	protected override void Reset()
	{
		base.Reset();
	}
	
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}

		List<WebProtocol.Parameter> parameters = new List<WebProtocol.Parameter>();

		parameters.Add(new WebProtocol.Parameter("packet_type"	, "138"));
		parameters.Add(new WebProtocol.Parameter("item_seq", ItemUID));
		
		// Query
		StartCoroutine(httpPost(parameters, Ack_SmeltItemReqress));
		
		return true;
	}

	void Ack_SmeltItemReqress(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
		{
			Succeed(result);
			return;
		}

		float[] stats = new float[2];

		stats[0] = JsonData_Ack["stat1_value"].AsFloat;
		stats[1] = JsonData_Ack["stat2_value"].AsFloat;
		
		EquipmentInfo item = Singleton<AccountInfo>.instance.GetEquipment(ItemUID);
		// An item missing from the local inventory is skipped, and Succeed still runs.
		if(item != null)
		{
			item.Stat1_Value = stats[0];
			item.Stat2_Value = stats[1];
		}
		
		Succeed(result);
	}
}
