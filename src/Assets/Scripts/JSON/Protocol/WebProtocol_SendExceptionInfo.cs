/*
 * Posts the stored dump text through httpPostDump when requested; dumpText is write-only and must
 * be set before Request. The waiting indicator is closed right after the post starts.
 */
using UnityEngine;
using SimpleJSON;

public class WebProtocol_SendExceptionInfo : WebProtocol
{
    string DumpText;
	public WebProtocol_SendExceptionInfo()
	{
		
	}

    public string dumpText
    {
        set { DumpText = value; }
    }

    //--------------------------------------------------//
    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (!base.Request(InOnSucceed, InOnFailed))
            return false;
        StartCoroutine(httpPostDump(DumpText));

        Singleton_PrefabUI<WaitingIndicator>.instance.Close();
        return true;
    }
}
