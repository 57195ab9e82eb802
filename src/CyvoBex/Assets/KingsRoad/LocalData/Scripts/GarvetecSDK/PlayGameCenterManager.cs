using UnityEngine;
using GooglePlayGames;

// 구글 플레이 게임 : 로그인과 업적.
// 로그인에 성공하면 다음 실행부터 자동으로 로그인한다 (PlayerPrefs "HasGameCenter").
public class PlayGameCenterManager {
    private static PlayGameCenterManager instance = null;

    public static PlayGameCenterManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PlayGameCenterManager();
            }
            return instance;
        }
    }

    public bool Authenticated
    {
        get { return PlayGamesPlatform.Instance.IsAuthenticated(); }
    }

    // 로그인 결과와 상관없이 끝나면 Target 의 GameCenterLoginOK 로 게임 로그인을 이어간다.
    public void Authenticate(GameObject Target)
    {
        PlayGamesPlatform.Instance.Authenticate(delegate(bool bSuccess)
        {
            PlayerPrefs.SetInt("HasGameCenter", bSuccess ? 1 : 0);

            if (Target != null)
            {
                Target.SendMessage("GameCenterLoginOK");
            }
        });
    }

    // 로그인되어 있지 않으면 로그인부터 한다.
    public void ShowAchievementsUI()
    {
        if (Authenticated)
        {
            PlayGamesPlatform.Instance.ShowAchievementsUI();
            return;
        }

        PlayGamesPlatform.Instance.Authenticate(delegate(bool bSuccess)
        {
            PlayerPrefs.SetInt("HasGameCenter", bSuccess ? 1 : 0);

            if (bSuccess)
            {
                PlayGamesPlatform.Instance.ShowAchievementsUI();
            }
        });
    }

    // 퀘스트를 끝내면 같은 번호의 업적을 연다.
    public void UnlockAchievement(ResQuest quest)
    {
        if (quest == null || !Authenticated)
            return;

        PlayGamesPlatform.Instance.ReportProgress(quest.Index.ToString(), 100.0, null);
    }
}
