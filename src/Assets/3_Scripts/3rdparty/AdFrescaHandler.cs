using UnityEngine;
using AdFresca;

// 애드프레스카 연동 : 마케팅 모멘트 (Load 로 받고 Show 로 띄운다), 커스텀 파라미터, 게임 재화 구매 기록.
// 커스텀 파라미터 : 1 계정 레벨, 2 스토리 진행, 3 무한의 탑 층, 5~7 글로벌 버프 쿨타임, 8 스토리 연속 실패, 9 무한의 탑 연속 실패.
public class AdFrescaHandler : Singleton<AdFrescaHandler>
{
    // 튜토리얼 완료가 서버에 저장되었다.
    public static bool bSavedCompleteTutorial = false;

    // 연속 실패 횟수 (이기면 0)
    public int StoryFailedCount = 0;
    public int InfiniteFailedCount = 0;

    private bool bStarted = false;

    protected override void Awake()
    {
        if (s_Instance == null)
        {
            s_Instance = gameObject.GetComponent<AdFrescaHandler>();
            DontDestroyOnLoad(gameObject);
        }
        else if (s_Instance != this)
        {
            Destroy(this);
        }
    }

    // 계정 정보를 받은 뒤 세션을 시작한다 (실행 중 한 번).
    public void AdFrescaStart()
    {
        if (bStarted)
            return;

        bStarted = true;
        Plugin.Instance.StartSession();
    }

    public void LoadMarketingMoment(int eventIndex)
    {
        Plugin.Instance.Load(eventIndex);
    }

    public void LoadMarketingMoment(AdFrescaInfo.eMarketingMomentType type)
    {
        LoadMarketingMoment((int)type);
    }

    public void ShowMarketingMoment()
    {
        Plugin.Instance.Show();
    }

    public void SetCustomParameter(int index, long value)
    {
        Plugin.Instance.SetCustomParameter(index, value);
    }

    public void SetCustomParameter(int index, bool value)
    {
        Plugin.Instance.SetCustomParameter(index, value);
    }

    // 게임 재화(보석, 골드, 하트)로 산 아이템을 기록한다.
    public void SendSoftItemPurchased(string itemID, string itemName, float price, string currencyCode)
    {
        Purchase purchase = new PurchaseBuilder(Purchase.Type.SOFT_ITEM)
            .WithItemId(itemID)
            .WithItemName(itemName)
            .WithPrice(price)
            .WithCurrencyCode(currencyCode)
            .WithPurchaseDate(System.DateTime.Now);
        Plugin.Instance.LogPurchase(purchase);
    }

    // 푸시 알림의 딥링크로 들어왔으면 링크가 가리키는 로비 화면을 연다 (링크는 로비의 메서드 이름).
    public void CheckPushEnterDeepLink(MonoBehaviour lobby)
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = jc.GetStatic<AndroidJavaObject>("currentActivity");
        string deepLink = activity.Call<string>("GetPushDeepLink");
        if (string.IsNullOrEmpty(deepLink) || lobby == null)
            return;

        activity.Call("ClearPushDeepLink");
        lobby.SendMessage(deepLink, SendMessageOptions.DontRequireReceiver);
    }
}
