/*
 * Sells one item. Request posts its UID. On success, Ack_ReqItemSell stores the gold balance
 * returned by the server and deletes the item the server names. Error codes go through the base
 * Ack, and any non-zero code leaves local data untouched.
 */
using System.Collections.Generic;


using UnityEngine;

public class WebProtocol_ItemSell : WebProtocol {

	string ItemUID;

	public WebProtocol_ItemSell()
	{
	}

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
		parameters.Add(new WebProtocol.Parameter("item_seq", ItemUID));
		
		parameters.Add(new WebProtocol.Parameter("packet_type", "22"));
		
		// Query
		StartCoroutine(httpPost(parameters, Ack_ReqItemSell));
		
		return true;
	}

	void Ack_ReqItemSell(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
		{
			return;
		}
		
		//	gold 보유 재화 
		Singleton<AccountInfo>.instance.Account.Gold = JsonData_Ack["gold"].Value;

		// The deleted item is taken from remove_item_seq in the reply rather than from ItemUID.
		Singleton<AccountInfo>.instance.DeleteEquipment(JsonData_Ack["remove_item_seq"].Value);

		Succeed(result);
	}
}
