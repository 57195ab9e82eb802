/*
 * Sends packet type 147 with a mentor nickname. The overridden Ack maps codes 718, 719, 720 and
 * 1444 to FailedReason values and rewrites them to ErrorCode_HandledException, and Completed shows
 * a localized popup for the recorded reason. The ack handler calls Succeed whether or not a
 * handled error occurred.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_MentorRegister : WebProtocol
{
	private enum FailedReason
	{
		None = 0,
		NoFoundMentor,
		MaxWaitMenteeList,
		AlreadyMentor,
		NoRegisterMentorMySelf,
	}
	
	private FailedReason Reason = FailedReason.None;
	private string strMentorName = null;
	/// <summary>
	/// Write-only, and must be set before Request because it is sent as mentor_nickname.
	/// </summary>
	public string MentorName { set { strMentorName = value; } }
	
	public WebProtocol_MentorRegister() : base() {}

    protected override void Reset()
    {
        base.Reset();
    }
	
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
		if (base.Request(InOnSucceed, InOnFailed) == true)
        {
			List<Parameter> ListParams = new List<Parameter>();
			
			ListParams.Add(new Parameter("packet_type", "147"));
			ListParams.Add(new Parameter("mentor_nickname", strMentorName));
			
			StartCoroutine(httpPost(ListParams, new OnResultDelegate(AckMentorRegister)));
			
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// A connection error becomes ErrorCode_CannotConnect with Failed. Unmapped codes go to Failed
	/// as text and are returned unchanged.
	/// </summary>
	protected override int Ack(bool bError, string result)
    {
		if (bError == true)
        {
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);

			return ErrorCode_CannotConnect;
		}

        ErrorCode = WebProtocol.GetResultToJsonData(result, out JsonData_Ack,true);

        switch (ErrorCode)
        {
            case 0:
                Reason = FailedReason.None;
                break;
            case 718:
                Reason = FailedReason.NoFoundMentor;
                break;
            case 719:
                Reason = FailedReason.MaxWaitMenteeList;
                break;
            case 720:
                Reason = FailedReason.AlreadyMentor;
                break;
            case 1444:
                Reason = FailedReason.NoRegisterMentorMySelf;
                break;
            default:
                Failed(ErrorCode.ToString());
                return ErrorCode;
		}

        // Example: a 720 response sets Reason to AlreadyMentor, and this step returns
        // ErrorCode_HandledException.
        if (ErrorCode != 0)
        {
            ErrorCode = ErrorCode_HandledException;
        }

        return ErrorCode;
	}

    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);

        // Reason None shows no popup.
        switch (Reason)
        {
            case FailedReason.NoFoundMentor:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorNoFoundMentor"), null, null);
                break;
            case FailedReason.MaxWaitMenteeList:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorMaxWaitMenteeList"), null, null);
                break;
            case FailedReason.AlreadyMentor:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorAlreadyMentor"), null, null);
                break;
            case FailedReason.NoRegisterMentorMySelf:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorNoRegisterMentorMyself"), null, null);
                break;
        }
    }

    private void AckMentorRegister(bool bError, string result)
    {
		Ack(bError, result);
		
	    // Both branches call Succeed, so the success callback also runs after a mapped error; only
	    // the Failed paths in Ack behave differently.
	    if (ErrorCode != 0)
	    {
	        Succeed(result);
	        return;
	    }
		
	    Succeed(result);
	}
}
