/*
 * Enchants a target hero by consuming a material hero, sent with packet type 14. On success it
 * records whether the enchant succeeded, updates gold, deletes the hero and equipment the reply
 * names, and writes the target's new enchant values into AccountInfo. It then queues and opens
 * quest completions and, outside the tutorial, may show a lotto message. Reset clears the success
 * flag so IsSuccess reflects only the latest reply.
 */
using UnityEngine;
using System.Collections.Generic;

[PosLogProtocol]
public class WebProtocol_HeroEnchant : WebProtocol
{
	private string HeroUID;
	public string heroUID
	{
		get { return HeroUID;}
		set { HeroUID = value;}
	}
	
	private string MaterialUID;
	public string materialUID
	{
		get { return MaterialUID; }
		set { MaterialUID = value; }
	}
	
	/// <summary>
	/// False until a successful reply sets it; Reset sets it back to false.
	/// </summary>
	private bool bIsSuccess = false;
	public bool IsSuccess
	{
		get{ return bIsSuccess; }
	}
	
	public WebProtocol_HeroEnchant()
	{}
	
	protected override void Reset ()
	{
		base.Reset ();

		bIsSuccess = false;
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
		Params.Add(new WebProtocol.Parameter("packet_type", "14"));
		StartCoroutine( httpPost(Params,Ack_ReqHeroEnchant) );
		
		return true;
	}

	private void Ack_ReqHeroEnchant(bool bError, string result)
	{
		base.Ack(bError, result);
		
		// A non-OK code returns with nothing changed. is_success is read with bool.Parse, which
		// accepts true or false in any letter case and throws on other text such as "1".
		if(ErrorCode != ERROR_OK)
		{
			return;
		}
		
		//JsonData_Ack로 자료접근.
		bIsSuccess = bool.Parse( JsonData_Ack["is_success"].Value );

		Singleton<AccountInfo>.instance.Account.Gold = JsonData_Ack["user_gold"].Value;

		//재료 장비삭제.
		Singleton<AccountInfo>.instance.DeleteHero(JsonData_Ack["delete_hero_seq"].Value);
		Singleton<AccountInfo>.instance.DeleteEquipment(JsonData_Ack["delete_weapon_seq"].Value);
		Singleton<AccountInfo>.instance.DeleteEquipment(JsonData_Ack["delete_armor_seq"].Value);
		Singleton<AccountInfo>.instance.DeleteEquipment(JsonData_Ack["delete_accessory_seq"].Value);
		
		//타겟 정보 업데이트.
		HeroInfo main = Singleton<AccountInfo>.instance.GetHero( HeroUID );
		// HeroUID must still name a hero in AccountInfo for this lookup. The old enchant is saved
		// before it is overwritten; for example, going from 3 to 4 leaves PrevEnchant 3 and
		// Enchant 4.
		main.PrevEnchant 				= main.Enchant;
		main.Enchant 					= JsonData_Ack["hero_enchant"].AsFloat;			//강화
		main.EnchantPoint				= JsonData_Ack["hero_enchant_point"].AsFloat;	//강화포인트
		main.EnchantScore				= JsonData_Ack["hero_reinforce_count"].AsInt;		//강화성공점수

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

		// Opened whether or not any quests were queued.
		Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox(null);

		// The lotto message appears only outside the tutorial and when lotte is above zero. It
		// uses MBT_Both with no callbacks.
		if(PopupUI_Tutorial.IsTutorial() == false)
		{
			if( JsonData_Ack["lotte"].AsInt > 0 )
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox
				( MessageBoxType.MBT_Both, Localization.Get( "LottoEnchant" ), null, null, null, null );
			}
		}

		Succeed( result );
	}
}
