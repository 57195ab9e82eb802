/*
 * Splits a hero by sending its UID with packet type 16. On success it removes the reply-named hero
 * and its three equipment pieces from AccountInfo, adds every hero listed under insert_heros, and
 * records their UIDs in list order for gainedHeroUID. Completed quests from the reply are queued,
 * and the quest popup is then opened.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[PosLogProtocol]
public class WebProtocol_HeroDivide : WebProtocol {
	
	private string HeroUID;
	public string heroUID {
		get {return HeroUID;}		
		set {HeroUID = value;}
	}
	
	/// <summary>
	/// Stays null until the first successful reply. Each success replaces it with a new array sized
	/// to insert_heros; three entries give a three-element array.
	/// </summary>
	private string[] GainedHeroUID;
	public string[] gainedHeroUID {
		get {return GainedHeroUID;}
	}
	
	public WebProtocol_HeroDivide() {}
	
	protected override void Reset () {
		base.Reset ();
	}
	
	protected override void Completed (bool bError, string result)
	{
		base.Completed (bError, result);
		
	}

	public override bool Request (OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if( false == base.Request( InOnSucceed, InOnFailed ) )
			return false;

		List<WebProtocol.Parameter> Params = new List<WebProtocol.Parameter>();
		
		Params.Add(new WebProtocol.Parameter("hero_seq", HeroUID));
		Params.Add(new WebProtocol.Parameter("packet_type", "16"));
		StartCoroutine( httpPost(Params,Ack_Req) );
		
		return true;
	}

	void Ack_Req(bool bError, string result)
	{
		base.Ack(bError, result);

		// On any non-OK code AccountInfo is left untouched and Succeed is not called.
		if(ErrorCode != ERROR_OK)
		{
			return;
		}

		// Deletions use the IDs the reply returns, not heroUID, and they run before the new heroes
		// are added.
		Singleton<AccountInfo>.instance.DeleteHero	( JsonData_Ack["remove_hero_seq"].Value );
		Singleton<AccountInfo>.instance.DeleteEquipment( JsonData_Ack["remove_weapon_seq"].Value );
		Singleton<AccountInfo>.instance.DeleteEquipment( JsonData_Ack["remove_armor_seq"].Value );
		Singleton<AccountInfo>.instance.DeleteEquipment( JsonData_Ack["remove_accessory_seq"].Value );

		SimpleJSON.JSONNode InsertHeroList = JsonData_Ack["insert_heros"];
		int len = InsertHeroList.Count;
		GainedHeroUID = new string[len];
		for(int i=0;i<len;++i)
		{
			SimpleJSON.JSONNode insertHero = InsertHeroList[i];

			HeroInfo item = new HeroInfo();
			
			item.UID			= insertHero["hero_seq"].Value;
			// int.Parse and float.Parse throw on a missing or non-numeric field, which stops the
			// loop partway, after earlier heroes have already been added.
			item.ResID			= int.Parse(insertHero["hero_index"].Value);
			item.Type			= insertHero["type"].Value;
			item.Level			= float.Parse(insertHero["level"].Value);
			item.Grade			= float.Parse(insertHero["grade"].Value);
			item.Enchant		= float.Parse(insertHero["enchant"].Value);
			item.MakeTime		= insertHero["make_time"].Value;
			
			Singleton<AccountInfo>.instance.AddHero(item);

			GainedHeroUID[i] = item.UID;
		}

		//퀘스트 완료리스트 넣기.
		SimpleJSON.JSONNode Quest_Array = JsonData_Ack["user_quest"];
		for(int i = 0; i < Quest_Array.Count; ++i)
		{
			SimpleJSON.JSONNode NodeData = Quest_Array[i];
			PopupMessageBox_QuestComplete.QuestInfo questData = new PopupMessageBox_QuestComplete.QuestInfo();
			questData.QuestIdx = NodeData["quest_index"].AsInt;
			questData.Qualification = NodeData["qualification"].AsInt;
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(questData);
		}

		// The popup is opened even when user_quest is empty, unlike the combine-selected handler,
		// which checks the queue size first.
		Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox(null);

		Succeed( result );
	}
}
