/*
 * Sends packet type 153 with MenteeUID. When the ack carries no error, it removes that user from
 * the mentee group in AccountInfo and reports success. It relies on the base Ack and Completed, so
 * no error code gets a specific popup here.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_MenteeRemove : WebProtocol
{
	private string strMenteeUID = null;
	public string MenteeUID { get { return strMenteeUID; } set { strMenteeUID = value; } }
	
	public WebProtocol_MenteeRemove() : base() {}

    protected override void Reset()
    {
        base.Reset();
    }

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
		if (base.Request(InOnSucceed, InOnFailed) == true)
        {
			List<Parameter> ListParams = new List<Parameter>();
			
			ListParams.Add(new Parameter("packet_type", "153"));
			ListParams.Add(new Parameter("mentee_seq", MenteeUID));
			
			StartCoroutine(httpPost(ListParams, new OnResultDelegate(AckMenteeRemove)));
			
			return true;
		}
		
		return false;
	}

	private void AckMenteeRemove(bool bError, string result)
    {
		Ack(bError, result);

        if (ErrorCode != 0)
        {
            return;
		}
		
		Singleton<AccountInfo>.instance.RemoveMentee(MenteeInfo.MenteeType.Mentee, MenteeUID);
		Succeed(result);
	}
}
