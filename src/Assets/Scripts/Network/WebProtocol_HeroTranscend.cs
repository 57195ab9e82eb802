/*
 * Sends a transcend request that pairs a target hero with a material hero, packet type 15. On a
 * zero ErrorCode, Ack_ReqItems updates the hero named by transcend_hero_seq with the new transcend
 * and enchant values and resets its enchant score. It then deletes the material hero and the
 * equipment the reply lists as removed, and queues each user_quest entry. Finally it opens the
 * quest popup and calls Succeed.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_HeroTranscend : WebProtocol
{
	private string HeroUID;
	private string MaterialHeroUID;

	public WebProtocol_HeroTranscend()
	{
	}

	public string heroUID
	{
		get
		{
			return HeroUID;
		}
		set
		{
			HeroUID = value;
		}
	}
	
	/// <summary>
	/// This setter has no getter; the value is read only when Request builds the parameter list.
	/// </summary>
	public string materialHeroUID
	{
		set
		{
			MaterialHeroUID = value;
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
		
		List< Parameter > parameters = new List< Parameter >();
		parameters.Add(new Parameter("hero_seq", HeroUID));
		parameters.Add(new Parameter("material_seq", MaterialHeroUID));
		parameters.Add(new Parameter("packet_type", "15"));

		StartCoroutine(httpPost(parameters, new OnResultDelegate(Ack_ReqItems)));
		
		return true;
	}
	
	private void Ack_ReqItems(bool bError, string result)
	{
		base.Ack(bError, result);
		
		if( ErrorCode != 0 ) 
			return;

		// The target is looked up by the uid in the reply, not the uid sent, and its fields are
		// edited in place on the stored HeroInfo.
		HeroInfo heroInfo = Singleton<AccountInfo>.instance.GetHero(JsonData_Ack["transcend_hero_seq"].Value);
		heroInfo.Transcend = float.Parse(JsonData_Ack["transcend_value"].Value);
		heroInfo.Enchant = float.Parse(JsonData_Ack["transcend_hero_enchant"].Value);
		// The enchant point is parsed with the invariant culture, so a decimal point reads the
		// same under any device locale.
		heroInfo.EnchantPoint = float.Parse(JsonData_Ack["transcend_hero_enchant_point"].Value, System.Globalization.CultureInfo.InvariantCulture);
		heroInfo.EnchantScore = 0;

		// The material hero is removed only after the target's values are set.
		Singleton<AccountInfo>.instance.DeleteHero (JsonData_Ack["remove_hero_seq"].Value);

		Singleton<AccountInfo>.instance.DeleteEquipment (JsonData_Ack["remove_weapon_seq"].Value);
		Singleton<AccountInfo>.instance.DeleteEquipment (JsonData_Ack["remove_armor_seq"].Value);		
		Singleton<AccountInfo>.instance.DeleteEquipment (JsonData_Ack["remove_accessory_seq"].Value);

		//퀘스트
		JSONNode quest_info = JsonData_Ack["user_quest"];
		// Every user_quest entry is queued as a quest index and qualification pair before the
		// popup opens.
		for (int i = 0; i < quest_info.Count; ++i)
		{
			JSONNode subNode = quest_info[i];

			PopupMessageBox_QuestComplete.QuestInfo add = new PopupMessageBox_QuestComplete.QuestInfo();
			add.QuestIdx = subNode["quest_index"].AsInt;
			add.Qualification = subNode["qualification"].AsInt;
			
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(add);
		}
		Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox();

		Succeed(result);
	}
}
