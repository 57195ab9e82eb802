/*
 * Asks the server to evolve one item and replaces the local copy with the item the server creates.
 * Request posts the item UID and the public FixEvolution value. Ack_ReqItemEvolution updates the
 * gem count and builds a new EquipmentInfo from the insert_item_* fields. It adds that item,
 * deletes the old one by ItemUID and keeps the new one in EvolutionGet for callers. It then may
 * open a Facebook request popup or post a chat message based on grade, queues any reported quests
 * and opens the quest-complete popup.
 */
using System.Collections.Generic;
using System.Globalization;


using UnityEngine;

public class WebProtocol_ItemEvolution : WebProtocol {

	/// <summary>
	/// Sent unchanged as the "fix" parameter, so callers set it before calling Request.
	/// </summary>
	public string	FixEvolution;
	/// <summary>
	/// Holds the newly created item after a successful evolution; it is read through evolutionGet.
	/// </summary>
	EquipmentInfo EvolutionGet;

	string ItemUID;
		
	public WebProtocol_ItemEvolution()
	{		
	}

	public EquipmentInfo evolutionGet
	{
		get { return EvolutionGet; }
		set { EvolutionGet = value; }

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
		parameters.Add(new WebProtocol.Parameter("fix", FixEvolution));
		
		parameters.Add(new WebProtocol.Parameter("packet_type", "21"));
		
		// Query
		StartCoroutine(httpPost(parameters, Ack_ReqItemEvolution));
		
		return true;
	}
	
	void Ack_ReqItemEvolution(bool bError, string result)
	{
		// No Ack override exists here, so the base handling sets ErrorCode, and any non-zero code
		// returns without changing local data.
		Ack(bError, result);			
		if (ErrorCode != 0)
		{
			return;
		}

		//	user_crystal 보유 재화 
		Singleton<AccountInfo>.instance.Account.Gem = JsonData_Ack["user_crystal"].Value;
		
		//	result equip data 변경 및 을 확보 
		EquipmentInfo item = new EquipmentInfo();
		
		// The float fields use the invariant culture, so a "." decimal separator parses the same
		// on any device locale. int.Parse and float.Parse throw if a field is missing or not
		// numeric.
		item.UID		= JsonData_Ack["insert_item_seq"].Value;
		item.ResID		= int.Parse(	JsonData_Ack["insert_item_index"].Value);
		item.Grade		= float.Parse(	JsonData_Ack["insert_item_grade"].Value, CultureInfo.InvariantCulture);
		item.Enchant 	= float.Parse(	JsonData_Ack["insert_item_enchant"].Value, CultureInfo.InvariantCulture);
		item.Enchant_Point = 0;
		item.EquipSlot	= JsonData_Ack["insert_item_slot"].Value;
		item.Stat1_Type = JsonData_Ack["insert_item_stat1_type"].Value;
		item.Stat1_Value = float.Parse(	JsonData_Ack["insert_item_stat1_value"].Value, CultureInfo.InvariantCulture);
		item.Stat2_Type = JsonData_Ack["insert_item_stat2_type"].Value;
		item.Stat2_Value = float.Parse(	JsonData_Ack["insert_item_stat2_value"].Value, CultureInfo.InvariantCulture);
		item.isEquip	= int.Parse(JsonData_Ack[	"insert_item_isequip"].Value);
		item.bIsNew		= true;
		Singleton<AccountInfo>.instance.AddEquipment(item);
		
		// The new item is added before the old one is removed; the old one is found by the UID the
		// caller set.
		Singleton<AccountInfo>.instance.DeleteEquipment(ItemUID);
		EvolutionGet = item;

		//페이스북 친구에게 요청하기
		//Grade가 5이상일 경우 팝업 호출
		if(item.Grade > 4)
		{			
			Singleton_PrefabUI<PopupMessageBox_FBRequest>.instance.OpenWindow(PopupMessageBox_FBRequest.EFBRequestType.ItemEvolve, new int[] {item.ResID});

			if (item.Grade > 5)	// 대화창에 메세지 표시
			{
				Singleton_PrefabUI<PopupUI_Chat>.instance.SendSystemMsg(UITextListChat.EMsgSystem.PlusItem, item.ResID.ToString());
			}
		}
				
		//	Mission Check result quest
		SimpleJSON.JSONNode questData = JsonData_Ack["user_quest"];
		// Each entry becomes a QuestInfo queued on the quest-complete popup. An empty list adds
		// nothing, but the popup is still opened below.
		for (int i = 0; i < questData.Count; i++)
		{
			SimpleJSON.JSONNode questInfo = questData[i];
			PopupMessageBox_QuestComplete.QuestInfo tempInfo = new PopupMessageBox_QuestComplete.QuestInfo();
			tempInfo.QuestIdx = questInfo["quest_index"].AsInt;
			tempInfo.Qualification = questInfo["qualification"].AsInt;
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(tempInfo);
		}
		
		Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox(null);		
		Succeed(result);
	}

}
