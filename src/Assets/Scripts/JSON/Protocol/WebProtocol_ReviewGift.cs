/*
 * Asks the server for the review gift and shows a notice when the gift was already taken. Ack maps
 * the reply's error code into Reason, Ack_ReviewGift then calls Succeed, and Completed reads
 * Reason to decide whether to show the popup. Reset sets Reason back to None so a reused instance
 * does not carry over an earlier reason.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_ReviewGift : WebProtocol
{
    public enum FailedReason
    {
        None,
        TakedGift,
    }

    private FailedReason Reason;

    //--------------------------------------------------//
    public WebProtocol_ReviewGift()
    {

    }

    protected override void Reset()
    {
        base.Reset();

        Reason = FailedReason.None;
    }

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (!base.Request(InOnSucceed, InOnFailed))
            return false;

        List<Parameter> parameterList = new List<Parameter>();

        parameterList.Add(new Parameter("packet_type", ((int)eWeb_PACKET.SNS_REQUEST_REVIEW_GIFT).ToString()));

        StartCoroutine(httpPost(parameterList, Ack_ReviewGift));
        return true;
    }

    void Ack_ReviewGift(bool bError, string result)
    {
        Ack(bError, result);

        Succeed(result);
    }

    /// <summary>
    /// Codes 0 and 788 return without calling Failed, and 788 also sets Reason to TakedGift. Any
    /// other code calls Failed with the code as text. A connection error sets
    /// ErrorCode_CannotConnect and fails at once, before the result is parsed.
    /// </summary>
    protected override int Ack(bool bError, string result)
    {
        if( bError == true )
        {
            ErrorCode = ErrorCode_CannotConnect;
            Failed(result);
            return ErrorCode_CannotConnect;
        }
        ErrorCode = GetResultToJsonData(result, out JsonData_Ack);

        switch(ErrorCode)
        {
            case 0:
                break;
            case 788:   // 이미 받음
                Reason = FailedReason.TakedGift;
                break;
            default:    // 알수없는 에러 코드임.
                Failed(ErrorCode.ToString());
                return ErrorCode;
        }

        return ErrorCode;
    }

    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);

        switch(Reason)
        {
            case FailedReason.TakedGift:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("HasReviewGift"), null, null, null, null);
                break;
            case FailedReason.None:
            default:
                break;
        }
    }
}
