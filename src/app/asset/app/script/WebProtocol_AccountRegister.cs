using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 계정 연동 : 지금 계정에 새 로그인 (AccountInfo.UniqueIdentifier, AuthType) 을 등록
/// </summary>
public class WebProtocol_AccountRegister : WebProtocol
{
	// 이미 다른 계정에 연동된 로그인 : 그 계정으로 다시 시작한다.
	public const int ErrorCode_AlreadyRegistered = 2008;

	public WebProtocol_AccountRegister()
	{
	}

	protected override void Reset()
	{
		base.Reset();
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
		Params.Add(new WebProtocol.Parameter("user_seq", Singleton<AccountInfo>.instance.Account.UID));
		Params.Add(new WebProtocol.Parameter("auth_seq", AccountInfo.UniqueIdentifier));
		Params.Add(new WebProtocol.Parameter("auth_type", ((int)AccountInfo.AuthType).ToString()));
		Params.Add(new WebProtocol.Parameter("packet_type", "7"));

		StartCoroutine(httpPost(Params, Ack_AccountRegister));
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
		case ErrorCode_AlreadyRegistered:	// 받는 쪽이 코드로 처리한다.
			break;
		default:
			Failed(ErrorCode.ToString());
			return ErrorCode;
		}

		return ErrorCode;
	}

	void Ack_AccountRegister(bool bError, string result)
	{
		Ack(bError, result);

		Succeed(result);
	}
}
