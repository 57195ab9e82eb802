/*
 * Loads event state with packet type 163: the growth plan value, the recharge event flags and
 * points, and a list of cash event tiers with the event's start and end times. AckEventLoad fills
 * these public fields. WebProtocol_EventCashPlan later updates CashEventRecv on the shared
 * instance.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;

public class WebProtocol_EventLoad : WebProtocol
{
	/// <summary>
	/// Holds one cash event tier. RewardIndex keeps each reward entry's msg_item in reply order,
	/// and the caller sets SuccessValue after construction.
	/// </summary>
	public class SCashEventInfo
	{
		public int[] RewardIndex;
		public int SuccessValue;

		public SCashEventInfo(JSONNode reward)
		{
			this.RewardIndex = new int[reward.Count];
			for (int i = 0; i < this.RewardIndex.Length; i++)
			{
				this.RewardIndex[i] = reward[i]["msg_item"].AsInt;
			}
		}
	}

	public bool bMoreRechargeEvent;
	public bool bCashEvent;
	public int GrowPlanValue;
	public int CashEventPoint;
	public int CashEventRecv;
	public List<WebProtocol_EventLoad.SCashEventInfo> CashEventInfos = new List<WebProtocol_EventLoad.SCashEventInfo>();
	public DateTime EventStartTime;
	public DateTime EventEndTime;
	public WebProtocol_EventLoad()
	{
	}

	protected override void Reset()
	{
		base.Reset();
		this.CashEventInfos.Clear();
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}
		List<WebProtocol.Parameter> mParams = new List<WebProtocol.Parameter>()
		{
			new WebProtocol.Parameter("packet_type", "163")
		};
		base.StartCoroutine(this.httpPost(mParams, new OnResultDelegate(this.AckEventLoad)));
		return true;
	}

	/// <summary>
	/// Keeps the server code as it is, with no remapping. Only a transport error goes to Failed, as
	/// ErrorCode_CannotConnect. AckEventLoad calls base.Ack, not this override.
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
			errorCode = base.ErrorCode;
		}
		return errorCode;
	}

	private void AckEventLoad(bool bError, string result)
	{
		base.Ack(bError, result);
		if (base.ErrorCode != 0)
		{
			base.Succeed(result);
			return;
		}
		this.GrowPlanValue = this.JsonData_Ack["growthplan"].AsInt;
		JSONNode item = this.JsonData_Ack["live"];
		this.bMoreRechargeEvent = item["add_cry_stal_event"].AsInt > 0;
		this.bCashEvent = item["charge_event"].AsInt > 0;
		this.CashEventPoint = item["user_point"].AsInt;
		this.CashEventRecv = item["recv"].AsInt;
		// Start and end come from the first tier whose value is non-empty. If no tier has one, or
		// the text fails to parse, the time becomes DateTime.MinValue.
		string empty = string.Empty;
		string empty2 = string.Empty;
		JSONNode item2 = this.JsonData_Ack["charge_info"];
		for (int i = 0; i < item2.Count; i++)
		{
			JSONNode jSONNode = item2[i];
			WebProtocol_EventLoad.SCashEventInfo sCashEventInfo = new WebProtocol_EventLoad.SCashEventInfo(jSONNode["reward"])
			{
				SuccessValue = jSONNode["success"].AsInt
			};
			if (string.IsNullOrEmpty(empty))
			{
				empty = jSONNode["event_start"].Value;
			}
			if (string.IsNullOrEmpty(empty2))
			{
				empty2 = jSONNode["event_end"].Value;
			}
			// Tiers are appended, and only Reset empties the list.
			this.CashEventInfos.Add(sCashEventInfo);
		}
		if (!DateTime.TryParse(empty, out this.EventStartTime))
		{
			this.EventStartTime = DateTime.MinValue;
		}
		if (!DateTime.TryParse(empty2, out this.EventEndTime))
		{
			this.EventEndTime = DateTime.MinValue;
		}
		base.Succeed(result);
	}
}
