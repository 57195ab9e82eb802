/*
 * Combines two heroes by sending the target and material hero IDs with packet type 45. On success
 * it stores the two reward hero indexes, then deletes from AccountInfo the heroes and equipment
 * the reply names and queues any completed quests. Nothing changes locally on a non-OK reply.
 */
using UnityEngine;
using System.Collections.Generic;

[PosLogProtocol]
public class WebProtocol_HeroCombine : WebProtocol
{
	private string HeroUID;
	public string heroUID {
		get {return HeroUID;}		
		set {HeroUID = value;}
	}
	
	private string MaterialUID;
	public string materialUID {
		get {return MaterialUID;}		
		set {MaterialUID = value;}
	}
	
	/// <summary>
	/// Holds two fixed slots, filled from reward_hero_index1 and reward_hero_index2. The rewards
	/// getter returns this same array, so a later successful reply overwrites what callers already
	/// hold.
	/// </summary>
	private string[] Reward_HeroResID = new string[2];
	public string[] rewards {
		get {return Reward_HeroResID;}
	}
	
	public WebProtocol_HeroCombine() {}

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
		Params.Add(new WebProtocol.Parameter("packet_type", "45"));
		StartCoroutine( httpPost(Params,Ack_ReqHeroCombine) );
		
		return true;
	}
	
	void Ack_ReqHeroCombine(bool bError, string result)
	{
		base.Ack (bError, result);
		
		// A non-OK code returns before any deletion and without calling Succeed.
		if(ErrorCode != ERROR_OK)
		{
			return;
		}
		
		Reward_HeroResID[0] = JsonData_Ack["reward_hero_index1"].Value;
		Reward_HeroResID[1] = JsonData_Ack["reward_hero_index2"].Value;

		// Deletions use the IDs returned in the reply, not heroUID or materialUID: first two
		// heroes, then each hero's weapon, armor and accessory, six pieces in total.
		Singleton<AccountInfo>.instance.DeleteHero( JsonData_Ack["remove_hero_seq1"].Value );
		Singleton<AccountInfo>.instance.DeleteHero( JsonData_Ack["remove_hero_seq2"].Value );

		Singleton<AccountInfo>.instance.DeleteEquipment( JsonData_Ack["remove_hero_weapon1"].Value );
		Singleton<AccountInfo>.instance.DeleteEquipment( JsonData_Ack["remove_hero_armor1"].Value );
		Singleton<AccountInfo>.instance.DeleteEquipment( JsonData_Ack["remove_hero_accessory1"].Value );
		Singleton<AccountInfo>.instance.DeleteEquipment( JsonData_Ack["remove_hero_weapon2"].Value );
		Singleton<AccountInfo>.instance.DeleteEquipment( JsonData_Ack["remove_hero_armor2"].Value );
		Singleton<AccountInfo>.instance.DeleteEquipment( JsonData_Ack["remove_hero_accessory2"].Value );
		
		//퀘스트 완료리스트 넣기.
		SimpleJSON.JSONNode Quest_Array = JsonData_Ack["user_quest"];
		// Completed quests are queued only; the popup is not opened here.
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
