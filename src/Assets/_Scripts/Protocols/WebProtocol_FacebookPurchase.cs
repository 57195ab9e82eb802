/*
 * Reports a Facebook payment to the server with packet type 2003, sending the payment id, an
 * optional friend and the purchase type. On success it stores the returned crystal value as the
 * account's gems.
 */
using SimpleJSON;
using System.Collections.Generic;

public class WebProtocol_FacebookPurchase : WebProtocol
{
	public Utility.Game.EPurcahseType PurcahseType;
	public string FriendSeq;
	private string PaymentId;
	public string paymentId
	{
		set
		{
			this.PaymentId = value;
		}
	}

	public WebProtocol_FacebookPurchase()
	{
	}

	protected override void Reset()
	{
		base.Reset();
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
		// Purchase type and friend are reset after each request, so a gift purchase must set them
		// again every time.
		this.PurcahseType = Utility.Game.EPurcahseType.Normal;
		this.FriendSeq = string.Empty;
	}

	protected override int Ack(bool bError, string result)
	{
		int errorCode;
		if (bError)
		{
			// A transport error takes its code from GetLocalErrorCode rather than
			// ErrorCode_CannotConnect.
			base.ErrorCode = this.GetLocalErrorCode(result);
			base.Failed(result);
			errorCode = base.ErrorCode;
		}
		else
		{
			base.ErrorCode = WebProtocol.GetResultToJsonData(result, out this.JsonData_Ack, true);
			// Only codes above 800 are folded into ErrorCode_HandledException. For example, 801
			// becomes handled, while 500 stays 500 in ErrorCode.
			if (base.ErrorCode > 800)
			{
				base.ErrorCode = ErrorCode_HandledException;
			}
			errorCode = base.ErrorCode;
		}
		return errorCode;
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}
		List<WebProtocol.Parameter> mParams = new List<WebProtocol.Parameter>()
		{
			new WebProtocol.Parameter("payment_id", this.PaymentId),
			new WebProtocol.Parameter("friend_seq", this.FriendSeq),
			new WebProtocol.Parameter("purchase_type", ((int)this.PurcahseType).ToString()),
			new WebProtocol.Parameter("packet_type", "2003")
		};
		base.StartCoroutine(this.httpPost(mParams, new OnResultDelegate(this.Ack_ReqPurchase)));
		return true;
	}

	private void Ack_ReqPurchase(bool bError, string result)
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
