using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// 광물채굴 요청 - 스킬강화
/// </summary>
public class WebProtocol_AntiqueSkillEnchant : WebProtocol {
	public bool bIsSuccess;
	public string SkillIndex;
	public string HeroSeq;

	/// <summary>
	/// 생성자
	/// </summary>
	public WebProtocol_AntiqueSkillEnchant() {
	}

	/// <summary>
	/// 초기화
	/// </summary>
	protected override void Reset() {
		base.Reset();
	}
	
	/// <summary>
	/// 데이터 요청
	/// </summary>
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if( base.Request( InOnSucceed, InOnFailed ) == false ) {
			return false;
		}

		List<WebProtocol.Parameter> jsonDataList = new List<WebProtocol.Parameter>();
		jsonDataList.Add( new WebProtocol.Parameter ( "hero_seq", HeroSeq) );
		jsonDataList.Add( new WebProtocol.Parameter ( "skill_index", SkillIndex ) );
		jsonDataList.Add( new WebProtocol.Parameter ( "packet_type", "126" ) );
		
		StartCoroutine( httpPost( jsonDataList, AckSkillEnchant ) );
		return true;
	}

	void AckSkillEnchant(bool bError, string result)
	{
		Ack(bError, result);

		if (ErrorCode != 0) return;

		bIsSuccess = JsonData_Ack["is_success"].AsInt == 1;

		var heroInfo = AccountInfo.instance.GetHero(HeroSeq);
		heroInfo.TreeSkillIndex = JsonData_Ack["skill_index"].AsFloat;
		heroInfo.TreeSkillPoint = JsonData_Ack["skill_point"].AsInt;
		
		AccountInfo.instance.Account.Relic_Ancient_Num = JsonData_Ack["refresh_relic_count"].AsInt;
		AccountInfo.instance.Account.Relic_MagicMeal_Num = JsonData_Ack["refresh_powder_count"].AsInt;
		
		JSONNode questNode = JsonData_Ack["user_quest"];
		if(questNode != null)
		{
			for (var j=0; j<questNode.Count; j++)
			{
				JSONNode tempNode = questNode[j];
				
				PopupMessageBox_QuestComplete.QuestInfo questInfo = new PopupMessageBox_QuestComplete.QuestInfo();
				questInfo.QuestIdx = tempNode["quest_index"].AsInt;
				questInfo.Qualification = tempNode["qualification"].AsInt;
				
				Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(questInfo);
			}
		}
		
		Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox(null);

		Succeed (result);
	}
}
