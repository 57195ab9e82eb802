/*
 * Reports a UStore crystal purchase using product id, order id, ctn and ukey values supplied by
 * the caller, and on success stores the returned crystal count in the account. Each setter must be
 * called before Request. PurcahseType and FriendSeq must be set again for every request, because
 * Completed resets them to Normal and empty.
 */
using UnityEngine;
using System.Collections.Generic;

// 크리스탈 충전 구매(UStore)
public class WebProtocol_PurchaseCrystal_UStore : WebProtocol
{
    public Utility.Game.EPurcahseType PurcahseType;
    public string FriendSeq;
    
    private string OrderID;
    private string ProductID;
    private string CTN;
    private string UKey;

    /// <summary>
    /// Callers read the raw code held in RealErrorCode, not the mapped ErrorCode.
    /// </summary>
    public override int errorCode { get { return RealErrorCode; } }
    private int RealErrorCode;

    public string orderID
    {
        set { OrderID = value; }
    }

    public string productID
    {
        set { ProductID = value; }
    }

    public string ctn
    {
        set { CTN = value; }
    }

    public string uKey
    {
        set { UKey = value; }
    }

    public WebProtocol_PurchaseCrystal_UStore()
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
        // Above 700 the code is swapped for ErrorCode_HandledException. For 720, ErrorCode becomes
        // that constant while RealErrorCode stays 720.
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
        parameters.Add(new Parameter("packet_type", "156"));

        // The four caller-set values are sent under their own keys exactly as set, without checks.
        parameters.Add(new Parameter("pid", ProductID));
        parameters.Add(new Parameter("txid", OrderID));
        parameters.Add(new Parameter("ctn", CTN));
        parameters.Add(new Parameter("ukey", UKey));

        string debug = "0"; // 상용버전은 "0"으로 보내고, 테스트 모드(Sandbox라고 나옴)면, "1"로 보낸다.
        parameters.Add(new Parameter("debug", debug));

        parameters.Add(new Parameter("friend_seq", FriendSeq));
        parameters.Add(new Parameter("purchase_type", ((int)PurcahseType).ToString()));

        StartCoroutine(httpPost(parameters, new OnResultDelegate(Ack_ReqPurchase)));

        return true;
    }

    void Ack_ReqPurchase(bool bError, string result)
    {
        Ack(bError, result);
        // Non-zero codes end in Succeed without changing Gem.
        if (ErrorCode != 0)
        {
            Succeed(result);
            return;
        }

        Singleton<AccountInfo>.instance.Account.Gem = JsonData_Ack["crystal"].Value;
        Succeed(result);
    }
}
