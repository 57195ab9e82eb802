/*
 * Reports an nStore crystal purchase to the server, sending the order id as paymentSeq and a debug
 * flag taken from the receipt. On success it writes the returned crystal count to the account.
 * PurcahseType and FriendSeq must be set before each Request, since Completed resets them to
 * Normal and empty.
 */
using UnityEngine;
using System.Collections.Generic;

// 크리스탈 충전 구매(nStore)
public class WebProtocol_PurchaseCrystal_NStore : WebProtocol
{
    public Utility.Game.EPurcahseType PurcahseType;
    public string FriendSeq;

    private string OrderID;
    private string Receipt;

    /// <summary>
    /// Gives callers the raw code kept in RealErrorCode instead of the mapped ErrorCode.
    /// </summary>
    public override int errorCode { get { return RealErrorCode; } }
    private int RealErrorCode;

    public string orderID
    {
        set { OrderID = value; }
    }

    public string receipt
    {
        set { Receipt = value; }
    }

    public WebProtocol_PurchaseCrystal_NStore()
    {
        // Sets the inherited waiting-indicator delay to 0 for this request.
        fWaitingIndicatorDelayTime = 0;
    }

    protected override void Reset()
    {
        base.Reset();
    }

    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);

        PurcahseType = Utility.Game.EPurcahseType.Normal;
        FriendSeq = string.Empty;
    }

    protected override int Ack(bool bError, string result)
    {
        if (bError)
        {
            ErrorCode = GetLocalErrorCode(result);
            Failed(result);
            return ErrorCode;
        }

        ErrorCode = GetResultToJsonData(result, out JsonData_Ack, true);
        RealErrorCode = ErrorCode;
        // Here the cut-off is 700, so 750 becomes ErrorCode_HandledException while RealErrorCode
        // stays 750.
        if (ErrorCode > 700)
        {
            ErrorCode = ErrorCode_HandledException;
        }

        return ErrorCode;
    }

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (!base.Request(InOnSucceed, InOnFailed))
        {
            return false;
        }

        List<Parameter> parameters = new List<Parameter>();
        parameters.Add(new Parameter("packet_type", "145"));

        parameters.Add(new Parameter("paymentSeq", OrderID));

        // The receipt string must parse as JSON holding a receipt object, whose environment value
        // decides the debug flag.
        SimpleJSON.JSONNode jsonData = SimpleJSON.JSON.Parse(Receipt);
        SimpleJSON.JSONNode receipt = jsonData["receipt"];

        bool isTest = false;
        // Only the exact value "TEST" sends debug "1"; any other value sends "0".
        if (receipt["environment"].Value == "TEST")
        {
            isTest = true;
        }
        string debug = isTest ? "1" : "0";
        parameters.Add(new Parameter("debug", debug));

        parameters.Add(new Parameter("friend_seq", FriendSeq));
        parameters.Add(new Parameter("purchase_type", ((int)PurcahseType).ToString()));

        StartCoroutine(httpPost(parameters, new OnResultDelegate(Ack_ReqPurchase)));

        return true;
    }

    void Ack_ReqPurchase(bool bError, string result)
    {
        Ack(bError, result);
        // Errors still reach Succeed, just without updating Gem.
        if (ErrorCode != 0)
        {
            Succeed(result);
            return;
        }

        Singleton<AccountInfo>.instance.Account.Gem = JsonData_Ack["crystal"].Value;
        Succeed(result);
    }
}
