/*
 * Sends an Apple purchase receipt for crystals to the server and, on success, stores the returned
 * crystal count in the account. The caller sets receipt, PurcahseType and FriendSeq before
 * Request. Completed resets PurcahseType to Normal and FriendSeq to empty once each request
 * finishes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// 크리스탈 충전 구매(Apple)
public class WebProtocol_PurchaseCrystal_IAP : WebProtocol
{
    public Utility.Game.EPurcahseType PurcahseType;
    public string FriendSeq;

    private string OrderID;
    public string date;
    private string Receipt;

    /// <summary>
    /// Exposes the raw server code saved in Ack rather than the possibly replaced ErrorCode.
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

    public WebProtocol_PurchaseCrystal_IAP()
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
        // Above 800 the code is replaced by ErrorCode_HandledException, while RealErrorCode keeps
        // the value, for example 805.
        if (ErrorCode > 800)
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
        parameters.Add(new Parameter("packet_type", "102"));

        // The receipt text is rewritten before parsing: " = " becomes " : " and each ";" becomes
        // ",". A fragment such as "k" = "v"; therefore turns into "k" : "v", which SimpleJSON can
        // read as a key and value.
        Receipt = Receipt.Replace(" = ", " : ");
        Receipt = Receipt.Replace(";", ",");
        SimpleJSON.JSONNode jsonData = SimpleJSON.JSON.Parse(Receipt);
        
        // Five fields of the parsed receipt are sent as separate parameters under the same key
        // names.
        parameters.Add(new Parameter("signature", jsonData["signature"].Value));
        parameters.Add(new Parameter("purchase-info", jsonData["purchase-info"].Value));
        parameters.Add(new Parameter("environment", jsonData["environment"].Value));
        parameters.Add(new Parameter("pod", jsonData["pod"].Value));
        parameters.Add(new Parameter("signing-status", jsonData["signing-status"].Value));

        parameters.Add(new Parameter("friend_seq", FriendSeq));
        parameters.Add(new Parameter("purchase_type", ((int)PurcahseType).ToString()));
        StartCoroutine(httpPost(parameters, new OnResultDelegate(Ack_ReqPurchase)));

        return true;
    }

    void Ack_ReqPurchase(bool bError, string result)
    {
        // Non-zero codes still call Succeed but leave the crystal count as it was.
        Ack(bError, result);
        if (ErrorCode != 0)
        {
            Succeed(result);
            return;
        }

        Singleton<AccountInfo>.instance.Account.Gem = JsonData_Ack["crystal"].Value;
        Succeed(result);
    }
}
