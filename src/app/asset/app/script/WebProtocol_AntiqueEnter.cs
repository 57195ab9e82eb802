using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// 광물채굴 요청 - 입장권 체크
/// </summary>
public class WebProtocol_AntiqueEnter : WebProtocol {
	/// <summary>
	/// 생성자
	/// </summary>
	public WebProtocol_AntiqueEnter() {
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
        jsonDataList.Add(new WebProtocol.Parameter("packet_type", "121"));
		
		StartCoroutine( httpPost( jsonDataList, AckAntiqueEnter ) );
		return true;
	}

	void AckAntiqueEnter(bool bError, string result)
	{
		Ack(bError, result);

		if (ErrorCode != 0) return;

		AccountInfo.instance.Account.Relic_TicketCount = JsonData_Ack["count"].AsInt;
		AccountInfo.instance.Account.Relic_PassedTimeAfterUpdated = JsonData_Ack["key_time"].AsFloat;

		Succeed (result);
	}
}
