/*
 * Reports device checks to the server with a CHECK_HACKING packet. It sends the result of the
 * Android activity's IsValid method, whether any package in HackApps is installed, and the hack
 * type, elapsed times and memory tag. The caller sets those last values beforehand through
 * write-only properties. The constructor raises the waiting indicator delay to 5 seconds. Ack_Hack
 * calls Succeed whether or not the reply carries an error.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleJSON;

public class WebProtocol_SendHackInfo : WebProtocol
{
	public WebProtocol_SendHackInfo()
	{
        fWaitingIndicatorDelayTime = 5f;
	}

	private static string[] HackApps =
	{
		"com.cih.gamecih2",
		"com.cih.game_cih",
		"cn.maocai.gamekiller",
		"idv.aqua.bulldog",
		"com.google.android.xyz",
		"com.google.android.kkk",
		"com.cih.gamecih ",
		"cn.luomao.gamekiller ",
		"com.android.xxx",
        "cn.maocai.gameki11er",
        "org.aqua.gg",
        "cn.mc.sq",
        "azg.new.eight",
        "az.lver.seven"
    };

    /// <summary>
    /// When the caller sets nothing, these zero and empty defaults are sent as they are.
    /// </summary>
    int HackType = 0;
    float ElapsedTime_Client = 0f;
    float ElapsedTime_Server = 0f;
    string MemoryTag = string.Empty;
    public int hackType { set { HackType = value; } }
    public float elapsedTime_Client { set { ElapsedTime_Client = value; } }
    public float elapsedTime_Server { set { ElapsedTime_Server = value; } }
    public string memoryTag { set { MemoryTag = value; } }
    protected override void Reset()
	{
		base.Reset();
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if(!base.Request(InOnSucceed, InOnFailed))
			return false;

		//--------------------------------------------------//
		List<Parameter> parameterList = new List<Parameter>();

		parameterList.Add(new Parameter("packet_type", ((int)eWeb_PACKET.CHECK_HACKING).ToString()));
		bool isRooting = false;
		bool isMemoryHacking = false;
		AndroidJavaClass jc1 = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo1 = jc1.GetStatic<AndroidJavaObject>("currentActivity");
		// If the IsValid call throws, the device is reported as rooted.
		try
        {
			isRooting = jo1.Call<bool>("IsValid");
		}
		catch (Exception)
        {
			isRooting = true;
		}
		
		// Stops at the first package found, so is_on is 1 if any listed package exists.
		for (int i = 0; i < HackApps.Length; i++)
        {
			isMemoryHacking = jo1.Call<bool>("IsExistPackage", HackApps[i]);
			if(isMemoryHacking)
            {
				break;
			}
		}

		parameterList.Add(new Parameter("is_rooting", isRooting ? "1" : "0"));
		parameterList.Add(new Parameter("is_on", isMemoryHacking ? "1" : "0"));
        parameterList.Add(new Parameter("hack_type", HackType.ToString()));
        // The float times are written with float.ToString, which uses the current culture's number
        // format.
        parameterList.Add(new Parameter("client_elapsed_time", ElapsedTime_Client.ToString()));
        parameterList.Add(new Parameter("server_elapsed_time", ElapsedTime_Server.ToString()));
        parameterList.Add(new Parameter("memory_type", MemoryTag));
        StartCoroutine(httpPost(parameterList, Ack_Hack));
		return true;
	}
	void Ack_Hack(bool bError, string result)
	{
		Ack(bError, result);

		if(ErrorCode != 0)
		{
			Succeed(result);
			return;
		}
        Succeed(result);
	}
}
