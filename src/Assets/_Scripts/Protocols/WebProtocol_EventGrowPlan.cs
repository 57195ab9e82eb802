/*
 * Claims a growth-plan reward with packet type 162, sending TakeValue as recv. On success it
 * stores the reply's crystal string as the account's gem count.
 */
using System.Collections.Generic;

public class WebProtocol_EventGrowPlan : WebProtocol
{
	public int TakeValue;
	public WebProtocol_EventGrowPlan()
	{
	}

	protected override void Reset()
	{
		base.Reset();
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
		// TakeValue goes back to 0 after each request, so the caller must set it before every
		// Request.
		this.TakeValue = 0;
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}
		List<WebProtocol.Parameter> mParams = new List<WebProtocol.Parameter>()
		{
			new WebProtocol.Parameter("packet_type", "162"),
			new WebProtocol.Parameter("recv", this.TakeValue.ToString())
		};
		base.StartCoroutine(this.httpPost(mParams, new OnResultDelegate(this.AckGrowPlan)));
		return true;
	}

	private void AckGrowPlan(bool bError, string result)
	{
		this.Ack(bError, result);
		if (base.ErrorCode != 0)
		{
			base.Succeed(result);
			return;
		}
		Singleton<AccountInfo>.instance.Account.Gem = this.JsonData_Ack["crystal"].Value;
		base.Succeed(result);
	}
}
