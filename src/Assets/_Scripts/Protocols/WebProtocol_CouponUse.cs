/*
 * Redeems a coupon: Request posts packet type 109 with CouponSeq, and AckCouponUse runs Ack and
 * then calls Succeed whatever the outcome. Ack maps codes 774 to 778 to the public Reason, which
 * the caller reads after the callback. It also replaces those codes with
 * ErrorCode_HandledException.
 */
using SimpleJSON;
using System.Collections.Generic;

public class WebProtocol_CouponUse : WebProtocol
{
	public enum FailedReason
	{
		None,
		FullMessageBox,
		CouponCount,
		NotExistCoupon,
		NotFreshCoupon,
		UsedCoupon
	}

	public WebProtocol_CouponUse.FailedReason Reason;

	public string CouponSeq;

	public WebProtocol_CouponUse()
	{
	}

	/// <summary>
	/// For example, 776 sets Reason to NotExistCoupon and ErrorCode to ErrorCode_HandledException.
	/// An unlisted nonzero code goes to Failed and is returned raw. A transport error becomes
	/// ErrorCode_CannotConnect.
	/// </summary>
	protected override int Ack(bool bError, string result)
	{
		int errorCode;
		if (bError)
		{
			base.ErrorCode = ErrorCode_CannotConnect;
			base.Failed(result);
			errorCode = ErrorCode_CannotConnect;
		}
		else
		{
			base.ErrorCode = WebProtocol.GetResultToJsonData(result, out this.JsonData_Ack, true);
			switch (base.ErrorCode)
			{
				case 0:
				{
					this.Reason = WebProtocol_CouponUse.FailedReason.None;
					break;
				}
				case 774:
				{
					this.Reason = WebProtocol_CouponUse.FailedReason.FullMessageBox;
					break;
				}
				case 775:
				{
					this.Reason = WebProtocol_CouponUse.FailedReason.CouponCount;
					break;
				}
				case 776:
				{
					this.Reason = WebProtocol_CouponUse.FailedReason.NotExistCoupon;
					break;
				}
				case 777:
				{
					this.Reason = WebProtocol_CouponUse.FailedReason.NotFreshCoupon;
					break;
				}
				case 778:
				{
					this.Reason = WebProtocol_CouponUse.FailedReason.UsedCoupon;
					break;
				}
				default:
				{
					base.Failed(base.ErrorCode.ToString());
					errorCode = base.ErrorCode;
					return errorCode;
				}
			}
			if (base.ErrorCode != 0)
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
			new WebProtocol.Parameter("packet_type", "109"),
			new WebProtocol.Parameter("coupon_seq", this.CouponSeq)
		};
		base.StartCoroutine(this.httpPost(mParams, new OnResultDelegate(this.AckCouponUse)));
		return true;
	}

	private void AckCouponUse(bool bError, string result)
	{
		this.Ack(bError, result);
		// Succeed runs even on failure, so success callbacks must check ErrorCode and Reason.
		base.Succeed(result);
	}
}
