using UnityEngine;
using System.Collections.Generic;

// 구글 플레이 인앱 결제 (IAB).
// 결제된 구매는 영수증을 서버에 보내 (WebProtocol_PurchaseCrystal_IAB) 크리스탈을 받은 뒤 스토어에서 소비한다.
// 결제되지 않으면 서버의 결제 상태를 풀고 (CheckBillingState 취소) 알린다.
public class InAppBillingHandler_IAB : Singleton<InAppBillingHandler_IAB> {
    public static bool IsUsable
    {
        get
        {
            return true;
        }
    }

    private bool bIsPurchasing = false;
    private Utility.Game.EPurcahseType PurchaseType = Utility.Game.EPurcahseType.Normal;
    private string FriendSeq = string.Empty;
    private ResultDelegate ResultCallback = null;

    // 서버에 보내는 중인 구매, 보낼 차례를 기다리는 구매 (지난 실행에서 서버에 알리지 못한 것)
    private IABPurchase CurrentPurchase = null;
    private List<IABPurchase> PendingPurchases = new List<IABPurchase>();

    protected override void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = this.gameObject.GetComponent<InAppBillingHandler_IAB>();
            DontDestroyOnLoad(this.gameObject);
        }
        else if (s_Instance != this)
        {
            Destroy(this);
        }
    }

    // productID : 스토어 상품 ID, payItem : 받을 아이템, payload : 구매를 서버가 확인할 정보 (계정.아이템.상품.시각)
    public void RequestPurchase(string productID, string payItem, string payload, Utility.Game.EPurcahseType type, string friendSeq, ResultDelegate callback)
    {
        if (bIsPurchasing == true)
            return;

        bIsPurchasing = true;
        PurchaseType = type;
        FriendSeq = friendSeq;
        ResultCallback = callback;

        Singleton_PrefabUI<WaitingIndicator>.instance.Open(0f);
        GoogleIAB.PurchaseProduct(productID, payload, OnPurchaseFinished);
    }

    private void OnPurchaseFinished(IABPurchase purchase, string error)
    {
        Singleton_PrefabUI<WaitingIndicator>.instance.Close();

        if (purchase == null)
        {
            Singleton<FacebookHandler>.instance.CheckBillingState(AckCancelBilling, true);
            return;
        }

        SendPurchase(purchase);
    }

    private void AckCancelBilling(int iErrorCode)
    {
        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("CantUseBillingServer"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
        Finish(false);
    }

    private void SendPurchase(IABPurchase purchase)
    {
        CurrentPurchase = purchase;

        WebProtocol_PurchaseCrystal_IAB protocol = (WebProtocol_PurchaseCrystal_IAB)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_PurchaseCrystal_IAB));
        protocol.orderID = purchase.orderId;
        protocol.developerPayload = purchase.developerPayload;
        protocol.purchaseToken = purchase.purchaseToken;
        protocol.PurcahseType = PurchaseType;
        protocol.FriendSeq = FriendSeq;
        protocol.Request(AckPurchase, AckPurchaseFailed);
    }

    // 서버가 받은 구매는 스토어에서 소비하고, 보낼 차례를 기다리는 구매가 남았으면 이어서 보낸다 (없으면 끝).
    private void AckPurchase(int iErrorCode)
    {
        if (iErrorCode != 0)
        {
            PurchaseRefused();
            return;
        }

        GoogleIAB.ConsumeProduct(CurrentPurchase, null);
        CurrentPurchase = null;
        SendNextPending();
    }

    // 서버가 구매를 받지 않았다 : 구매는 소비하지 않고 남겨 다음 확인 때 다시 보낸다.
    private void PurchaseRefused()
    {
        WebProtocol_PurchaseCrystal_IAB protocol = (WebProtocol_PurchaseCrystal_IAB)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_PurchaseCrystal_IAB));
        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("SystemError"), protocol.errorCode), null);
        AckPurchaseFailed(protocol.errorCode);
    }

    // 서버에 닿지 못했다 (알림은 WebProtocol 이 했다).
    private void AckPurchaseFailed(int iErrorCode)
    {
        CurrentPurchase = null;
        PendingPurchases.Clear();
        Finish(false);
    }

    // 결제되었지만 서버에 알리지 못한 구매를 다시 보낸다 (로그인 뒤). callback(모두 보냈으면 true)
    public void TryCheckPurchases(ResultDelegate callback)
    {
        bIsPurchasing = true;
        PurchaseType = Utility.Game.EPurcahseType.Normal;
        FriendSeq = string.Empty;
        ResultCallback = callback;

        GoogleIAB.QueryInventory(OnInventory);
    }

    private void OnInventory(List<IABPurchase> purchases)
    {
        PendingPurchases = purchases;
        SendNextPending();
    }

    private void SendNextPending()
    {
        if (PendingPurchases.Count == 0)
        {
            Finish(true);
            return;
        }

        IABPurchase purchase = PendingPurchases[0];
        PendingPurchases.RemoveAt(0);
        SendPurchase(purchase);
    }

    private void Finish(bool bResult)
    {
        bIsPurchasing = false;

        ResultDelegate callback = ResultCallback;
        ResultCallback = null;
        if (callback != null)
        {
            callback(bResult);
        }
    }
}
