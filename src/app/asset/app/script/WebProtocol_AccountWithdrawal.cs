using UnityEngine;
using System.Collections.Generic;
using System.Security.Cryptography;

/// <summary>
/// 계정 삭제
/// </summary>
public class WebProtocol_AccountWithdrawal : WebProtocol {
	private enum FailedReason {
		None = 0,				// 없음
		HasGuildMaster = 1,			// 길드마스터를 넘겨주지 않음
	}
	
	// 실패 이유.
	private FailedReason Reason;

	// 생성자
	public WebProtocol_AccountWithdrawal() {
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
		switch(Reason)
		{
		case FailedReason.HasGuildMaster:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, 
				                                                    Localization.Get("ErrorAccountCantOutMaster"), 
				                                                    null, null, null, null, 
				                                                    UnityEngine.TextAlignment.Center, "Sound_Ui_lobby_button_click" );
			break;
		}
	}
	
	/// <summary>
	/// 데이터 요청
	/// </summary>
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if( base.Request( InOnSucceed, InOnFailed ) == false ) {
			return false;
		}
		
		// 계정 삭제 요청
		List<WebProtocol.Parameter> jsonDataList = new List<WebProtocol.Parameter>();
		jsonDataList.Add( new WebProtocol.Parameter ( "packet_type",		"96" ) );
		
		StartCoroutine( httpPost( jsonDataList, Ack_ReqAccountLeave ) );
		return true;
	}


	/// <summary>
	/// Ack 공용
	/// </summary>
	protected override int Ack( bool bError, string result )
	{
		if( bError == true ) {			
			ErrorCode = (int)ErrorCode_CannotConnect;
			Failed( result );
			return (int)ErrorCode_CannotConnect;
		}
		
		ErrorCode = WebProtocol.GetResultToJsonData( result, out JsonData_Ack, true );
		switch( ErrorCode ) {
		case 0:
			Reason = FailedReason.None;
			break;
		case 727:
			Reason = FailedReason.HasGuildMaster;
			break;
		default:
			Failed( ErrorCode.ToString() );
			return ErrorCode;
		}
		
		// 에러 World 패킷 처리
		if( ErrorCode != 0 ) {
			ErrorCode = ErrorCode_HandledException;
			return ErrorCode;
		}
		
		return ErrorCode;
	}

	//=========================================================================
	void Ack_ReqAccountLeave(bool bError, string result)
	{
		Ack(bError, result);

		Succeed(result);
	}
	//=========================================================================
}
