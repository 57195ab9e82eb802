using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// 광물채굴 요청 - 스킬초기화
/// </summary>
public class WebProtocol_AntiqueRollbackSkill : WebProtocol {
	public HeroInfo hInfo;
	public int SkillIndex;
	/// <summary>
	/// 생성자
	/// </summary>
	public WebProtocol_AntiqueRollbackSkill() {
	}

	/// <summary>
	/// 초기화
	/// </summary>
	protected override void Reset() {
		base.Reset();
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
		hInfo = null;
		SkillIndex = 0;
	}
	
	/// <summary>
	/// 데이터 요청
	/// </summary>
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if(hInfo == null)
			return false;

		if( base.Request( InOnSucceed, InOnFailed ) == false ) {
			return false;
		}

		List<WebProtocol.Parameter> jsonDataList = new List<WebProtocol.Parameter>();
		jsonDataList.Add( new WebProtocol.Parameter ( "hero_seq", hInfo.UID) );
		jsonDataList.Add( new WebProtocol.Parameter ( "packet_type", "146" ) );
		
		StartCoroutine( httpPost( jsonDataList, AckAntiqueRevive ) );
		return true;
	}

	void AckAntiqueRevive(bool bError, string result)
	{
		Ack(bError, result);

		if (ErrorCode != 0) return;
		AccountInfo.instance.Account.Gem = JsonData_Ack["crystal"].Value;
		SkillIndex = JsonData_Ack["skill_index"].AsInt;
		hInfo.TreeSkillIndex = SkillIndex;

		Succeed (result);
	}
}
