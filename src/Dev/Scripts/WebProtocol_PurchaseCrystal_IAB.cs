/*
 * Sends a Google purchase of crystals to the server for checking and, on success, copies the
 * returned crystal count into the account. The caller sets orderID, purchaseToken and
 * developerPayload, plus PurcahseType and FriendSeq, then calls Request. Completed puts
 * PurcahseType back to Normal and FriendSeq to empty after each request, so both must be set again
 * every time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// 크리스탈 충전 구매(Google)
public class WebProtocol_PurchaseCrystal_IAB : WebProtocol
{
    public Utility.Game.EPurcahseType  PurcahseType;
    public string FriendSeq;

    private string		OrderID;
	private string		DeveloperPayload;
	private string      PurchaseToken;
	
    /// <summary>
    /// Returns the server's raw code saved by Ack, not the ErrorCode that Ack may replace.
    /// </summary>
    public override int errorCode { get { return RealErrorCode; } }
    private int RealErrorCode;

	public string orderID
	{
		set { OrderID = value; }
	}

	public string developerPayload
	{
		set { DeveloperPayload = value; }
	}

	public string purchaseToken
	{
		set { PurchaseToken = value; }
	}
    
    public WebProtocol_PurchaseCrystal_IAB()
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

        ErrorCode	= GetResultToJsonData(result, out JsonData_Ack, true);
        RealErrorCode = ErrorCode;
        // Codes above 800 become ErrorCode_HandledException in ErrorCode. For example, 812 leaves
        // RealErrorCode at 812 while ErrorCode holds the handled constant.
        if(ErrorCode > 800)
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
        parameters.Add(new Parameter("packet_type", "95"));

		parameters.Add( new Parameter("orderid", OrderID));
		parameters.Add( new Parameter("receipt", PurchaseToken));
		parameters.Add( new Parameter("payload", DeveloperPayload));

		// 디폴로퍼 페이로드 풀어서 productid 를 만든다.
		string[] split = DeveloperPayload.Split('.');
		// The product id is the third dot-separated part of the payload, so "a.b.c" gives "c". A
		// payload with fewer than three parts throws IndexOutOfRangeException here.
		parameters.Add( new Parameter("productid", split[2]));

        parameters.Add(new Parameter("friend_seq", FriendSeq));
        parameters.Add(new Parameter("purchase_type", ((int)PurcahseType).ToString()));

        StartCoroutine(httpPost(parameters, new OnResultDelegate(Ack_ReqPurchase)));

        return true;
    }

    void Ack_ReqPurchase(bool bError, string result)
    {
        Ack(bError, result);
        // A non-zero code still ends in Succeed but skips the crystal update.
        if (ErrorCode != 0)
        {
            Succeed(result);
            return;
        }

        Singleton<AccountInfo>.instance.Account.Gem = JsonData_Ack["crystal"].Value;
        Succeed(result);
    }
}
