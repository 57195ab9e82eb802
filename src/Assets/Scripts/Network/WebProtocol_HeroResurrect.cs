/*
 * Asks the server to resurrect the hero whose uid was given through heroUID, then swaps the local
 * roster entry for the rebuilt hero. Request posts the uid with packet type 136, and AckResurrect
 * runs when the reply arrives. On a zero ErrorCode it deletes the old hero and builds a fresh
 * level-1 HeroInfo from the reply's seq, index and rebirth count. It adds that hero and its
 * hero-book entry, queues any quests from the reply and opens the quest popup before calling
 * Succeed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_HeroResurrect : WebProtocol
{
	private string HeroUID;
	public HeroInfo GetHero;

	public WebProtocol_HeroResurrect()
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

	protected override void Reset()
	{
		base.Reset();
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);

		// The uid is cleared only after base completion, so a reused instance needs heroUID set
		// again before the next Request.
		HeroUID = string.Empty;
	}

	public override bool Request( OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null  )
	{
		if( !base.Request( InOnSucceed, InOnFailed  ) ) 
			return false;

		List< Parameter > parameters = new List< Parameter >();
		parameters.Add(new Parameter("hero_seq", HeroUID));
		parameters.Add(new Parameter("packet_type", "136"));
		
		// The reply is handled asynchronously by AckResurrect once the coroutine's POST finishes.
		StartCoroutine(httpPost(parameters, new OnResultDelegate(AckResurrect)));
		
		return true;
	}
	
	private void AckResurrect(bool bError, string result)
	{
		base.Ack(bError, result);
		
		if( ErrorCode != 0 ) 
			return;

		// The old record is removed by the uid that was sent, and the hero is then rebuilt from
		// the reply's hero_seq, which may differ from it.
		Singleton<AccountInfo>.instance.DeleteHero (HeroUID);

		GetHero = new HeroInfo();
		GetHero.UID 			= JsonData_Ack["hero_seq"].Value;
		GetHero.ResID 			= JsonData_Ack["hero_index"].AsInt;
		GetHero.RebirthCount    = JsonData_Ack["rebirth_count"].AsInt;
		GetHero.EnchantPoint 	= 0;
		GetHero.Enchant = 0;
		GetHero.Level = 1;
		GetHero.Exp = 0;
		GetHero.Grade = 6;
		GetHero.TreeSkillIndex = 0;
		GetHero.TreeSkillPoint = 0;
		GetHero.EnchantScore = 0;
		ResCreature resChar = ResouceManager.instance.GetRes(GetHero.ResID);
		// Character type becomes a string code: Material "1", EventCharacter "2", EventMaterial
		// "3", anything else "0"; only code "2" starts with Transcend 1.
		switch (resChar.CharType) {
			case ResCreature.eCharacterType.Material:			GetHero.Type = "1";		break;
			case ResCreature.eCharacterType.EventCharacter:		GetHero.Type = "2";		break;
			case ResCreature.eCharacterType.EventMaterial:		GetHero.Type = "3";		break;
		default:								GetHero.Type = "0";		break;
		}
		if (string.Compare(GetHero.Type, "2") == 0)
			GetHero.Transcend = 1;
		else
			GetHero.Transcend = 0;
		
		GetHero.bIsNew = true;
		
		Singleton<AccountInfo>.instance.AddHero(GetHero);
		Singleton<AccountInfo>.instance.AddHeroBookItem(GetHero.ResID, false);

		//퀘스트
		JSONNode quest_info = JsonData_Ack["user_quest"];
		// user_quest is null-checked before its entries are queued.
		if (quest_info != null)
		{
			for (int i = 0; i < quest_info.Count; ++i)
			{
				JSONNode subNode = quest_info[i];
				
				PopupMessageBox_QuestComplete.QuestInfo add = new PopupMessageBox_QuestComplete.QuestInfo();
				add.QuestIdx = subNode["quest_index"].AsInt;
				add.Qualification = subNode["qualification"].AsInt;
				
				Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(add);
			}
		}
		// The popup is opened even when no quest entry was queued.
		Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox();

		Succeed(result);
	}
}
