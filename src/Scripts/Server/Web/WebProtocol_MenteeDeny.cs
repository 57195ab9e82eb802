/*
 * Sends packet type 149 with MenteeUID to refuse an applicant, and on success removes that
 * applicant from AccountInfo. The overridden Ack maps server code 717 to
 * FailedReason.NoRegisterMentee and rewrites it to ErrorCode_HandledException. Completed then
 * shows the localized popup for that reason.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_MenteeDeny : WebProtocol
{
	private enum FailedReason
	{
		None = 0,
		NoRegisterMentee,
	}
	
	private FailedReason Reason = FailedReason.None;
	
	private string strMenteeUID = null;
	public string MenteeUID { get { return strMenteeUID; } set { strMenteeUID = value; } }
	
	public WebProtocol_MenteeDeny() : base() {}

    protected override void Reset()
    {
        base.Reset();
    }

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
		if (base.Request(InOnSucceed, InOnFailed) == true)
        {
			List<Parameter> ListParams = new List<Parameter>();
			
			ListParams.Add(new Parameter("packet_type", "149"));
			ListParams.Add(new Parameter("mentee_seq", MenteeUID));
			
			StartCoroutine(httpPost(ListParams, new OnResultDelegate(AckMenteeRefuse)));
			
			return true;
		}
		
		return false;
	}

	protected override int Ack(bool bError, string result)
    {
		if (bError == true)
        {
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			
			return ErrorCode_CannotConnect;
		}

        ErrorCode = WebProtocol.GetResultToJsonData(result, out JsonData_Ack,true);

        // Only 0 and 717 are handled. Any other code, including 719, goes to Failed as text and is
        // returned unchanged.
        switch (ErrorCode)
        {
            case 0:
                Reason = FailedReason.None;
                break;
            case 717:
                Reason = FailedReason.NoRegisterMentee;
                break;
            default:
                Failed(ErrorCode.ToString());
                return ErrorCode;
        }

		if (ErrorCode != 0)
        {
            ErrorCode = ErrorCode_HandledException;
        }

        return ErrorCode;
	}

    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);

        switch (Reason)
        {
            case FailedReason.NoRegisterMentee:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorNoRegisterMentee"), null, null);
                break;
        }
    }

	private void AckMenteeRefuse(bool bError, string result)
    {
		Ack(bError, result);
		
		if (ErrorCode != 0)
        {
            return;
		}

        // Only the applicant group is touched; the mentee group stays as it was.
        Singleton<AccountInfo>.instance.RemoveMentee(MenteeInfo.MenteeType.Applicant, MenteeUID);
		Succeed(result);
	}
}
