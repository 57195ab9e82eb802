/*
 * Logs in by device id with packet type 5. It sends the id set through uniqueID, a country code
 * taken from the SIM, a locale and the auth type. Ack maps the reply code to an EMacCheckState. On
 * success, Ack_ReqLogin copies the first server's index, name and URLs into static fields shared
 * by all protocols and the chat client, then passes the push settings to the Android activity.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class WebProtocol_ExistID : WebProtocol
{
	public enum EMacCheckState
	{
		None,
		ExistID,
		NoneID,
		FailedCoupon,
		UsedCoupon
	}

	/// <summary>
	/// Callers read this after the reply: ExistID on code 0, NoneID on -1, FailedCoupon on -3 or -5
	/// and UsedCoupon on -4.
	/// </summary>
	public WebProtocol_ExistID.EMacCheckState MacState;
	private string UniqueID;
	public bool bIsCreated;
	/// <summary>
	/// This property is write-only. Set it before Request, because its value is sent as mac_addr.
	/// </summary>
	public string uniqueID
	{
		set
		{
			this.UniqueID = value;
		}
	}

	public WebProtocol_ExistID()
	{
	}

	protected override void Reset()
	{
		base.Reset();
		this.MacState = WebProtocol_ExistID.EMacCheckState.None;
	}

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
					this.MacState = WebProtocol_ExistID.EMacCheckState.ExistID;
					break;
				}
				case -1:
				{
					this.MacState = WebProtocol_ExistID.EMacCheckState.NoneID;
					break;
				}
				case -3:
				case -5:
				{
					this.MacState = WebProtocol_ExistID.EMacCheckState.FailedCoupon;
					break;
				}
				case -4:
				{
					this.MacState = WebProtocol_ExistID.EMacCheckState.UsedCoupon;
					break;
				}
				default:
				{
					base.Failed(base.ErrorCode.ToString());
					errorCode = base.ErrorCode;
					return errorCode;
				}
			}
			// Any mapped nonzero code, such as -1, is replaced by ErrorCode_HandledException so
			// that Ack_ReqLogin skips parsing.
			if (base.ErrorCode != 0)
			{
				base.ErrorCode = ErrorCode_HandledException;
			}
			errorCode = base.ErrorCode;
		}
		return errorCode;
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}
		string empty = string.Empty;
		string empty2 = string.Empty;
		string empty3 = string.Empty;
		AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
		empty = androidJavaObject.Call<string>("GetUsimInfo", new object[0]);
		if (!string.IsNullOrEmpty(empty))
		{
			// The first three characters of the SIM info are sent as mcc. An empty result sends an
			// empty mcc, and a string shorter than three characters makes Substring throw.
			empty2 = empty.Substring(0, 3);
		}
		// The Facebook locale is used when the handler is usable and has one. Otherwise the
		// current Android activity supplies the locale.
		if (FacebookHandler.IsUsable && !string.IsNullOrEmpty(Singleton<FacebookHandler>.instance.Locale))
		{
			empty3 = Singleton<FacebookHandler>.instance.Locale;
		}
		else
		{
			empty3 = androidJavaObject.Call<string>("GetLocaleInfo", new object[0]);
		}
		List<WebProtocol.Parameter> mParam = new List<WebProtocol.Parameter>()
		{
			new WebProtocol.Parameter("mac_addr", this.UniqueID),
			new WebProtocol.Parameter("mcc", empty2),
			new WebProtocol.Parameter("locale", empty3),
			new WebProtocol.Parameter("auth_type", ((int)AccountInfo.AuthType).ToString()),
			new WebProtocol.Parameter("packet_type", "5")
		};
		base.StartCoroutine(this.httpPost(mParam, new OnResultDelegate(this.Ack_ReqLogin)));
		return true;
	}

	private void Ack_ReqLogin(bool bError, string result)
	{
		this.Ack(bError, result);
		if (base.ErrorCode != 0)
		{
			base.Succeed(result);
			return;
		}
		JSONNode item = this.JsonData_Ack["server_list"];
		// Only the first server in the list is used. An empty list leaves the static server fields
		// and bIsCreated unchanged.
		if (item.Count > 0)
		{
			JSONNode jSONNode = item[0];
			WebProtocol.ServerIndex = jSONNode["server_index"].AsInt;
			WebProtocol.DBIndex = jSONNode["db_index"].AsInt;
			WebProtocol.ServerName = jSONNode["server_name"].Value;
			string value = jSONNode["server_url"].Value;
			// An empty URL keeps the previous url2 or chat server address.
			if (!string.IsNullOrEmpty(value))
			{
				WebProtocol.url2 = value;
			}
			string value2 = jSONNode["chatserver_url"].Value;
			if (!string.IsNullOrEmpty(value2))
			{
				GameClient.ServerIP = value2;
			}
			this.bIsCreated = (jSONNode["iscreate"].AsInt > 0);
		}
		// push_name, push_hub and push_tag are passed, in that order, as HubName, ConnectionString
		// and Tag to SendRegisterPush.
		this.RegisterPush((string)this.JsonData_Ack["push_name"], (string)this.JsonData_Ack["push_hub"], (string)this.JsonData_Ack["push_tag"]);
		base.Succeed(result);
	}

	private void RegisterPush(string HubName, string ConnectionString, string Tag)
	{
		string[] args = new string[]
		{
			HubName,
			ConnectionString,
			Tag
		};
		AndroidJavaClass androidJavaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject androidJavaObject = androidJavaClass.GetStatic<AndroidJavaObject>("currentActivity");
		androidJavaObject.Call("SendRegisterPush", args);
	}
}
