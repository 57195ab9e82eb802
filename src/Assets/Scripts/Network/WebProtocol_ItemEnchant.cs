/*
 * Enchants one piece of equipment using another as material, packet type 20. On a zero ErrorCode,
 * Ack_ReqItemEnchant stores the success flag and the gold total, then deletes the consumed item.
 * Next it updates the target's enchant level, enchant point and reinforce count from the reply and
 * queues any quests. Outside the tutorial, a positive lotte value shows an extra notice before
 * Succeed.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_ItemEnchant : WebProtocol
{
	private string ItemUID;
	private string MaterialItemUID;
	/// <summary>
	/// Set from the reply only when ErrorCode is zero; otherwise it keeps its previous value.
	/// </summary>
	public bool isSuccess;
	
	public WebProtocol_ItemEnchant()
	{
	}
	
	public string itemUID
	{
		get
		{
			return ItemUID;
		}
		set
		{
			ItemUID = value;
		}
	}

	public string materialItemUID
	{
		get
		{
			return MaterialItemUID;
		}
		set
		{
			MaterialItemUID = value;
		}
	}
	
	protected override void Reset()
	{
		base.Reset();
	}
	
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
	}
	
	public override bool Request( OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null  )
	{
		if( !base.Request( InOnSucceed, InOnFailed  ) ) 
			return false;
		
		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("item_seq", ItemUID));
		parameters.Add(new Parameter("material_seq", MaterialItemUID));
		parameters.Add(new Parameter("packet_type", "20"));
		
		StartCoroutine(httpPost(parameters, new OnResultDelegate(Ack_ReqItemEnchant)));
		
		return true;
	}
	
	private void Ack_ReqItemEnchant(bool bError, string result)
	{
		base.Ack(bError, result);
		
		if( ErrorCode != 0 ) 
			return;
		
		// bool.Parse accepts only "true" or "false" text, in any letter case; other text throws a
		// FormatException.
		isSuccess = bool.Parse(JsonData_Ack["is_success"].Value);

		Singleton<AccountInfo>.instance.Account.Gold = JsonData_Ack["user_gold"].Value;		

		// The material is deleted before the target is fetched by the uid that was sent.
		Singleton<AccountInfo>.instance.DeleteEquipment (JsonData_Ack["delete_item_seq"].Value);

		EquipmentInfo equipmentInfo = Singleton<AccountInfo>.instance.GetEquipment(ItemUID);

		equipmentInfo.Enchant = float.Parse(JsonData_Ack["item_enchant"].Value);
		// The enchant point uses the invariant culture, while the enchant level uses the current
		// culture.
		equipmentInfo.Enchant_Point = float.Parse(JsonData_Ack["item_enchant_point"].Value, System.Globalization.CultureInfo.InvariantCulture);
		equipmentInfo.EnchantScore = JsonData_Ack["item_reinforce_count"].AsInt;

		//퀘스트
		JSONNode quest_info = JsonData_Ack["user_quest"];
		// Quests are only queued here; this method does not open the quest popup.
		for (int i = 0; i < quest_info.Count; ++i)
		{
			JSONNode subNode = quest_info[i];
			
			PopupMessageBox_QuestComplete.QuestInfo add = new PopupMessageBox_QuestComplete.QuestInfo();
			add.QuestIdx = subNode["quest_index"].AsInt;
			add.Qualification = subNode["qualification"].AsInt;
			
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(add);
		}

		// 주사위 파워링크 알림.
		if( false==PopupUI_Tutorial.IsTutorial() && 0<JsonData_Ack[ "lotte" ].AsInt )
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("LottoEnchant"), null);		

		Succeed(result);
	}
}
