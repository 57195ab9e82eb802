/*
 * Claims the cash-plan event reward with packet type 165. On success it writes the reply's
 * recv_index into the shared WebProtocol_EventLoad instance held by WebClientController, so that
 * instance's CashEventRecv reflects the claim without reloading events.
 */
using System.Collections.Generic;

public class WebProtocol_EventCashPlan : WebProtocol
{
	public int TakeValue;
	public WebProtocol_EventCashPlan()
	{
	}

	protected override void Reset()
	{
		base.Reset();
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
		// TakeValue is reset after every completion, whether the request succeeded or not.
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
			new WebProtocol.Parameter("packet_type", "165")
		};
		base.StartCoroutine(this.httpPost(mParams, new OnResultDelegate(this.AckCashPlan)));
		return true;
	}

	private void AckCashPlan(bool bError, string result)
	{
		this.Ack(bError, result);
		if (base.ErrorCode != 0)
		{
			base.Succeed(result);
			return;
		}
		WebProtocol_EventLoad protocol = (WebProtocol_EventLoad)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_EventLoad));
		protocol.CashEventRecv = this.JsonData_Ack["recv_index"].AsInt;
		base.Succeed(result);
	}
}
