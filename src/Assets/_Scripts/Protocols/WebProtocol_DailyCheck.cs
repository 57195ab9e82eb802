/*
 * Fetches daily check-in state with packet type 104 and copies the reply into public fields: the
 * day counts, the monthly card flag and the card's end date. Reset zeroes the counts and the title
 * flag. AckDailyCheck fills the rest only when the error code is zero.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;

public class WebProtocol_DailyCheck : WebProtocol
{
	public bool bTitleReqSuccess;
	public int DayCount;
	public byte OldDayCount;
	public bool bHasMonthlyCard;
	public DateTime MonthlyCardDate;
	public WebProtocol_DailyCheck()
	{
	}

	protected override void Reset()
	{
		base.Reset();
		this.DayCount = 0;
		this.OldDayCount = 0;
		this.bTitleReqSuccess = false;
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}
		List<WebProtocol.Parameter> mParams = new List<WebProtocol.Parameter>()
		{
			new WebProtocol.Parameter("packet_type", "104")
		};
		base.StartCoroutine(this.httpPost(mParams, new OnResultDelegate(this.AckDailyCheck)));
		return true;
	}

	private void AckDailyCheck(bool bError, string result)
	{
		base.Ack(bError, result);
		if (base.ErrorCode != 0)
		{
			base.Succeed(result);
			return;
		}
		string value = this.JsonData_Ack["daycount"].Value;
		if (string.IsNullOrEmpty(value))
		{
			this.DayCount = 0;
		}
		else
		{
			// Only a null or empty value falls back to 0. A non-numeric string makes int.Parse
			// throw.
			this.DayCount = int.Parse(value);
		}
		string value2 = this.JsonData_Ack["old_daycount"].Value;
		if (string.IsNullOrEmpty(value2))
		{
			this.OldDayCount = 0;
		}
		else
		{
			this.OldDayCount = byte.Parse(value2);
		}
		// A positive daycount bumps OldDayCount by one; for example, old_daycount 4 with daycount
		// 1 gives 5. The byte cast wraps 255 round to 0.
		if (this.DayCount > 0)
		{
			this.OldDayCount = (byte)(this.OldDayCount + 1);
		}
		this.bHasMonthlyCard = this.JsonData_Ack["month_card"].AsInt > 0;
		// An unparsable month_card_max becomes DateTime.MinValue.
		if (!DateTime.TryParse(this.JsonData_Ack["month_card_max"].Value, out this.MonthlyCardDate))
		{
			this.MonthlyCardDate = DateTime.MinValue;
		}
		base.Succeed(result);
	}
}
