/*
 * Sends target and material hero IDs with packet type 159. On an OK reply it copies the returned
 * level and experience onto both heroes in AccountInfo and queues any completed quests. HeroUID
 * and MaterialUID must stay set after Request, because the reply handler looks both heroes up
 * again by those IDs.
 */
using UnityEngine;
using System.Collections.Generic;

[PosLogProtocol]
public class WebProtocol_HeroChangeExp : WebProtocol
{
	public string HeroUID;
	public string MaterialUID;

	public WebProtocol_HeroChangeExp()
	{
	}

	protected override void Reset ()
	{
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
		Params.Add(new WebProtocol.Parameter("material_seq", MaterialUID));
		Params.Add(new WebProtocol.Parameter("packet_type", "159"));
		StartCoroutine( httpPost(Params,AckHeroChangeExp) );
		
		return true;
	}

	void AckHeroChangeExp(bool bError, string result)
	{
		base.Ack (bError, result);

		// On any non-OK code the handler returns before Succeed, and both heroes keep their old
		// values.
		if(ErrorCode != ERROR_OK)
		{
			return;
		}
		
		HeroInfo main = Singleton<AccountInfo>.instance.GetHero( HeroUID );
		main.Level 						= JsonData_Ack["target_level"].AsFloat;	//레벨
		// PrevLevel is set to the new level rather than the old one, so the two fields agree after
		// this update.
		main.PrevLevel					= main.Level;
		main.Exp 						= JsonData_Ack["target_exp"].AsFloat;	//경험치

		HeroInfo eater = Singleton<AccountInfo>.instance.GetHero( MaterialUID );
		eater.Level 					= JsonData_Ack["hero_level"].AsFloat;	//레벨
		eater.PrevLevel					= eater.Level;
		eater.Exp 						= JsonData_Ack["hero_exp"].AsFloat;	//경험치

		//퀘스트 완료리스트 넣기.
		SimpleJSON.JSONNode Quest_Array = JsonData_Ack["user_quest"];
		// Each quest entry becomes a QuestInfo queued on the quest popup; this handler never opens
		// the popup.
		for(int i = 0; i < Quest_Array.Count; ++i)
		{
			SimpleJSON.JSONNode NodeData = Quest_Array[i];
			PopupMessageBox_QuestComplete.QuestInfo questData = new PopupMessageBox_QuestComplete.QuestInfo();
			questData.QuestIdx = NodeData["quest_index"].AsInt;
			questData.Qualification = NodeData["qualification"].AsInt;
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(questData);
		}

		Succeed( result );
	}

}
