using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// 광물채굴 요청 - 부활
/// </summary>
public class WebProtocol_AntiqueRevive : WebProtocol {
	/// <summary>
	/// 생성자
	/// </summary>
	public WebProtocol_AntiqueRevive() {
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
		jsonDataList.Add( new WebProtocol.Parameter ( "packet_type",	"128" ) );
		
		StartCoroutine( httpPost( jsonDataList, AckAntiqueRevive ) );
		return true;
	}

	void AckAntiqueRevive(bool bError, string result)
	{
		Ack(bError, result);

		if (ErrorCode != 0) return;

		AccountInfo.instance.Account.Gem = JsonData_Ack["crystal"].Value;

		Succeed (result);
	}
}
