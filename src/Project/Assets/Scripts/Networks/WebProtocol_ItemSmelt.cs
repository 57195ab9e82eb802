/*
 * Smelts one item and writes its two new stat values locally. Request posts the item UID. The
 * overridden Ack turns codes 1129 and 961 into Reason values and reports them as
 * ErrorCode_HandledException, and Completed then shows the matching localized popup. On success,
 * Ack_SmeltItem stores the new hammer count and writes stat1 and stat2 onto the local item if it
 * exists. It also queues reported quests on the quest-complete popup without opening it.
 */
using System.Collections.Generic;


using UnityEngine;

public class WebProtocol_ItemSmelt : WebProtocol {

	enum FailedReason { None, NoEnoughSmeltMaterial, NoExistItem }
	
	/// <summary>
	/// Written by Ack before Completed reads it.
	/// </summary>
	FailedReason	Reason	 =  FailedReason.None;
	string			ItemUID;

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
		
		// Set parameters
		parameters.Add(new WebProtocol.Parameter("packet_type", "137"));
		parameters.Add(new WebProtocol.Parameter("item_seq", ItemUID));
		
		// Query
		StartCoroutine(httpPost(parameters, Ack_SmeltItem));

		return true;
	}

	protected override int Ack(bool bError, string result)
	{
		if(bError)
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result); // Unfortunately, no error code.
			return ErrorCode_CannotConnect;
		}
		
		ErrorCode = GetResultToJsonData(result, out JsonData_Ack);
		// Codes 0, 1129 and 961 are kept: 1129 maps to NoEnoughSmeltMaterial and 961 to
		// NoExistItem, and both then become ErrorCode_HandledException. Any other code calls
		// Failed with the raw number and returns it.
		switch(ErrorCode)
		{
		case 0:
				Reason = FailedReason.None;
			break;
		case 1129:
			Reason = FailedReason.NoEnoughSmeltMaterial;
			break;
		case 961:
			Reason = FailedReason.NoExistItem;
			break;
		default:
			Failed(ErrorCode.ToString());
			return ErrorCode;
		}
		
		if(ErrorCode != 0)
		{
			ErrorCode = ErrorCode_HandledException;
		}
		
		return ErrorCode;
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);

		// Reason None shows no popup.
		switch(Reason)
		{
		case FailedReason.NoEnoughSmeltMaterial:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorNotEnoughSmeltMaterial"), null, null, null, null);
			break;
		case FailedReason.NoExistItem:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorNotExistItem"), null, null, null, null);
			break;
		}
	}

	void Ack_SmeltItem(bool bError, string result)
	{
		Ack(bError, result);
		// Any non-zero code, including the two handled ones, still ends through Succeed(result)
		// and skips the updates below.
		if (ErrorCode != 0)
		{
			Succeed(result);
			return;
		}

		float[] stats = new float[2];


		Singleton<AccountInfo>.instance.Account.Hammer = JsonData_Ack["hammer"].Value;
		
		// Index 0 goes to Stat1_Value and index 1 to Stat2_Value.
		stats[0] = JsonData_Ack["stat1"].AsFloat;
		stats[1] = JsonData_Ack["stat2"].AsFloat;
		
		EquipmentInfo item = Singleton<AccountInfo>.instance.GetEquipment(ItemUID);
		// If the item is not in the local inventory, the stats are dropped, but the hammer count
		// above has already been updated.
		if(item != null)
		{
			item.Stat1_Value = stats[0];
			item.Stat2_Value = stats[1];
		}	


		//	Mission Check result quest
		SimpleJSON.JSONNode questData = JsonData_Ack["user_quest"];
		// Quests are only queued here; this method does not open the quest-complete popup.
		for (int i = 0; i < questData.Count; i++)
		{
			SimpleJSON.JSONNode questInfo = questData[i];
			PopupMessageBox_QuestComplete.QuestInfo tempInfo = new PopupMessageBox_QuestComplete.QuestInfo();
			tempInfo.QuestIdx = questInfo["quest_index"].AsInt;
			tempInfo.Qualification = questInfo["qualification"].AsInt;
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(tempInfo);
		}
		Succeed(result);
	}
}
