using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 계정 인증 (기존 계정 확인, 신규 계정은 닉네임으로 생성)
/// </summary>
public class WebProtocol_AccountAuth : WebProtocol
{
	// 실패 이유 (닉네임)
	public enum FailedReason
	{
		None = 0,				// 없음
		ExistNickName,			// 존재하는 닉네임
		InvaildNickName,		// 잘못된 닉네임
		ShortNickName,			// 닉네임은 2자 이상
		UseSpecialCharacter,	// 특수문자 불가능
		UsableNickName,			// 사용할 수 있는 닉네임 (UI 에서 처리)
	}

	// 차단 상태 (서버가 보내는 값)
	public enum EBlackList
	{
		None = 0,
	}

	private string UniqueID = string.Empty;
	private string NickName = string.Empty;

	private FailedReason Reason = FailedReason.None;
	private int AccountValidType = 0;			// 0 : 계정 존재 1 : 계정 복구 2 : 계정 삭제
	private DateTime OutPrisonTime = DateTime.MinValue;
	private EBlackList BlackListType = EBlackList.None;

	public string uniqueID			{ set { UniqueID = value; } }
	public string nickName			{ set { NickName = value; } }
	public FailedReason reason		{ get { return Reason; } }
	public int accountValidType		{ get { return AccountValidType; } }
	public DateTime outPrisonTime	{ get { return OutPrisonTime; } }
	public EBlackList blackListType	{ get { return BlackListType; } }

	public WebProtocol_AccountAuth()
	{
	}

	protected override void Reset()
	{
		base.Reset();

		Reason = FailedReason.None;
		AccountValidType = 0;
		OutPrisonTime = DateTime.MinValue;
		BlackListType = EBlackList.None;
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (base.Request(InOnSucceed, InOnFailed) == false)
			return false;

		List<WebProtocol.Parameter> Params = new List<WebProtocol.Parameter>();
		Params.Add(new WebProtocol.Parameter("auth_seq", UniqueID));
		Params.Add(new WebProtocol.Parameter("auth_type", ((int)AccountInfo.AuthType).ToString()));
		Params.Add(new WebProtocol.Parameter("nickname", NickName));
		Params.Add(new WebProtocol.Parameter("packet_type", "4"));

		StartCoroutine(httpPost(Params, Ack_AccountAuth));
		return true;
	}

	protected override int Ack(bool bError, string result)
	{
		if (bError)
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode_CannotConnect;
		}

		ErrorCode = WebProtocol.GetResultToJsonData(result, out JsonData_Ack);
		switch (ErrorCode)
		{
		case 0:
			Reason = FailedReason.None;
			break;
		case 1107:	// 같은 닉네임이 있음
			Reason = FailedReason.ExistNickName;
			break;
		case 997:	// 서버- 잘못된 입력
			Reason = FailedReason.InvaildNickName;
			break;
		default:
			Failed(ErrorCode.ToString());
			return ErrorCode;
		}

		// 닉네임 거절은 창에서 이유를 보여준다.
		ErrorCode = ERROR_OK;
		return ErrorCode;
	}

	void Ack_AccountAuth(bool bError, string result)
	{
		Ack(bError, result);

		if (ErrorCode != ERROR_OK || Reason != FailedReason.None)
		{
			Succeed(result);
			return;
		}

		Singleton<AccountInfo>.instance.Account.UID = JsonData_Ack["user_seq"].Value;
		Singleton<AccountInfo>.instance.SetServerTime(JsonData_Ack["time"].Value);

		AccountValidType = JsonData_Ack["account_valid_type"].AsInt;
		BlackListType = (EBlackList)JsonData_Ack["black_list_type"].AsInt;
		if (!DateTime.TryParse(JsonData_Ack["out_prison_time"].Value, out OutPrisonTime))
			OutPrisonTime = DateTime.MinValue;

		Succeed(result);
	}
}
