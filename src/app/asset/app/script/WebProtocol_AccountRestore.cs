using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 계정 복구 : 삭제 대기 중인 계정을 되살린다.
/// </summary>
public class WebProtocol_AccountRestore : WebProtocol
{
	public WebProtocol_AccountRestore()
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
		Params.Add(new WebProtocol.Parameter("packet_type", "97"));

		StartCoroutine(httpPost(Params, Ack_AccountRestore));
		return true;
	}

	void Ack_AccountRestore(bool bError, string result)
	{
		Ack(bError, result);

		if (ErrorCode != ERROR_OK)
			return;

		Succeed(result);
	}
}
