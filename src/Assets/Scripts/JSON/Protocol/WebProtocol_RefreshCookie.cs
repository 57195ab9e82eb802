/*
 * Checks the session with the server by reading a cookie string from the Android activity's
 * GetCookie method and posting it as xcode with a SESSION_CHECK packet. Ack_ReqState calls Succeed
 * only when the reply's error code is 0; otherwise it returns right after Ack.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_RefreshCookie : WebProtocol
{
    //--------------------------------------------------//
	public WebProtocol_RefreshCookie()
	{
		
	}

    protected override void Reset()
    {
        base.Reset();
    }

    //--------------------------------------------------//
    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (!base.Request(InOnSucceed, InOnFailed))
            return false;

        List<Parameter> parameterList = new List<Parameter>();


        // Uses Unity's Android bridge, so this request depends on the current activity exposing
        // GetCookie.
        AndroidJavaClass jc1 = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo1 = jc1.GetStatic<AndroidJavaObject>("currentActivity");
        string sCookie = jo1.Call<string>("GetCookie");

        parameterList.Add(new Parameter("xcode", sCookie));

        parameterList.Add(new Parameter("packet_type", ((int)eWeb_PACKET.SESSION_CHECK).ToString()));

        StartCoroutine(httpPost(parameterList, Ack_ReqState));
        return true;
    }
    void Ack_ReqState(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != 0)
        {
            // 에러 처리.
            return;
        }

        Succeed(result);
    }
}
