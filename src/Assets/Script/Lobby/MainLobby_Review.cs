/*
 * Decides on lobby start whether to ask for an app review, storing the outcome in PlayerPrefs
 * "AppReview" as level times ten plus a state digit. Start may show a two-button popup at levels
 * divisible by five. CallbackReview either opens the store URL or saves "later". On resume after
 * that URL, OnApplicationPause requests the review gift and AckReview records the result.
 */
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

public class MainLobby_Review : MonoBehaviour
{
	int CurLevel;
	bool bOpenWeb;

	// Use this for initialization
	void Start () 
	{
		CurLevel = int.Parse(Singleton<AccountInfo>.instance.Account.Level);

		// 리뷰 상태를 체크한다 0 : 안함 , 1 : 리뷰완료, 2 : 다음에
		int nReview = 0;
		if(PlayerPrefs.HasKey("AppReview") == false)
		{
			PlayerPrefs.SetInt("AppReview", 0);
		}
		else
		{
			nReview = PlayerPrefs.GetInt("AppReview");
		}

		// For example, a stored 152 gives state 2 here and level 15 below.
		int nReviewState = nReview % 10;

		// State 1 is final: the component disables itself and never prompts again.
		if(nReviewState == 1 || Singleton<WebClientController>.instance.IsUsable == false)
		{
			enabled = false;
			return;
		}

		int nReviewLevel = nReview / 10;

		if(CurLevel % 5 == 0)
		{
			// At a new level both states 0 and 2 prompt; at the stored level only 0 does, so
			// "later" waits for the next multiple of five.
			if(nReviewLevel != CurLevel)
			{
				// 리뷰를 하지 않았거나 다음에 버튼을 선택한 경우
				if(nReviewState == 0 || nReviewState == 2)
				{
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("ReviewDesc"), CallbackReview, Localization.Get("ReviewTitle"));
				}
			}
			else
			{
				// 모든 레벨에서 처음 평가
				if(nReviewState == 0)
				{
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("ReviewDesc"), CallbackReview, Localization.Get("ReviewTitle"));
				}
			}
		}
	}

	// 리뷰하기
	void CallbackReview(bool bResult)
	{

		if(bResult == true)
		{
			bOpenWeb = true;
			Application.OpenURL(Singleton<VersionChecker>.instance.appURL);
		}
		else
		{
			// 0과 2의 조합 - 0은 평가하지 않음, 2는 다음에평가를 의미한다 
			PlayerPrefs.SetInt("AppReview", CurLevel * 10 + 2);
		}
	}

	void OnApplicationPause(bool pause)
    {
        // Clearing the flag sends the gift request once, only on the resume after the URL opened.
        if (!pause && bOpenWeb)
        {
			bOpenWeb = false;
			(Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ReviewGift)) as WebProtocol_ReviewGift).Request(AckReview, AckReview);
        }
    }

	void AckReview(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ReviewEnd"));
			PlayerPrefs.SetInt("AppReview", CurLevel * 10 + 1);
		}
		else if(iErrorCode == 788)
		{
			// Error 788 also marks the review done, without a message.
			PlayerPrefs.SetInt("AppReview", CurLevel * 10 + 1);
		}
		else
		{
			// 0과 0의 조합 평가하지 않음을 의미
			PlayerPrefs.SetInt("AppReview", CurLevel * 10);
		}
	}
}
