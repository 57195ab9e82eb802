using System.Text;
using UnityEngine;
public class ModeUI : MainUIParent
{
    bool bInitUI;
    StringBuilder sb = new StringBuilder();
    GameObject[] ModeLocks = new GameObject[6];

    [HideInInspector]
    public bool[] bUnLocks;

    public enum EModeList : int
    {
        InfiniteTower = 0,
        HeroBattle = 1,
        Weekly = 2,
        GuildTower = 3,
        Champions = 4,
        Antique = 5,
        Max = 6,
    }

    void Awake()
    {
        InitUI();
    }

    void InitUI()
    {
        // 리소스 캐싱
        Transform Tables = transform.FindChild("Anchor_Center/VSRootPanel/DragMode/ModeTables");
        ModeLocks[0] = Tables.FindChild("ModeItem04_IT/SpLock").gameObject;
        ModeLocks[1] = Tables.FindChild("ModeItem01_BH/SpLock").gameObject;
        ModeLocks[2] = Tables.FindChild("ModeItem02_TD/SpLock").gameObject;
        ModeLocks[3] = Tables.FindChild("ModeItem03_GTD/SpLock").gameObject;
        ModeLocks[4] = Tables.FindChild("ModeItem06_Arena/SpLock").gameObject;
        ModeLocks[5] = Tables.FindChild("ModeItem05_AS/SpLock").gameObject;

        // UI갱신
        ModeLocks[(int)EModeList.InfiniteTower].transform.FindChild("Label01").GetComponent<UILabel>().text = GetUnlockActName(
            PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.InfiniteTower));

        ModeLocks[(int)EModeList.HeroBattle].transform.FindChild("Label01").GetComponent<UILabel>().text = GetUnlockActName(
            PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.BattleHero));

        ModeLocks[(int)EModeList.Weekly].transform.FindChild("Label01").GetComponent<UILabel>().text = GetUnlockActName(
            PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.Weekly));

        // 길드 여부에 따른 길드전 UI 갱신
        ModeLocks[(int)EModeList.GuildTower].transform.FindChild("Label01").GetComponent<UILabel>().text = Localization.Get("HasGuildText");

        ModeLocks[(int)EModeList.Champions].transform.FindChild("Label01").GetComponent<UILabel>().text = GetUnlockActName(
            PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.Champions));

        ModeLocks[(int)EModeList.Antique].transform.FindChild("Label01").GetComponent<UILabel>().text = GetUnlockActName(
            PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.Antique));
        
#if !LIVE_SERVER || !Live_Release
        if (Launch.LaunchConfig.ContentVersion <= 1.0999f)  // 챔피언, 유물전 오픈안됨
        {
            Tables.FindChild("ModeItem06_Arena/SpTitleBG").gameObject.SetActive(false);
            Tables.FindChild("ModeItem06_Arena/Background").GetComponent<UISprite>().spriteName = "ModeComingSoon";
            Tables.FindChild("ModeItem05_AS/SpTitleBG").gameObject.SetActive(false);
            Tables.FindChild("ModeItem05_AS/Background").GetComponent<UISprite>().spriteName = "ModeComingSoon";
        }
        else if (Launch.LaunchConfig.ContentVersion <= 1.1999f) // 유물전 오픈안됨
        {
            Tables.FindChild("ModeItem05_AS/SpTitleBG").gameObject.SetActive(false);
            Tables.FindChild("ModeItem05_AS/Background").GetComponent<UISprite>().spriteName = "ModeComingSoon";
        }
#endif

        bUnLocks = new bool[(int)EModeList.Max];
        SetUnLock();

        bInitUI = true;
    }

    string GetUnlockActName(int MapIndex)
    {
        if (MapIndex == 0)
            return string.Empty;

        MapIndex -= 2;

        sb.Append(Localization.Get("UITopInfoStoryTitle"));
        sb.AppendFormat(" {0}-{1}", MapIndex / 3 + 1, MapIndex % 3 + 1);
        string strAct = sb.ToString();

        sb.Length = 0;
        sb.AppendFormat(Localization.Get("AfterComplete"), strAct);
        strAct = sb.ToString();
        sb.Length = 0;
        return strAct;
    }

    public void OpenUI()
    {
        if (!bInitUI)
            InitUI();

        if (PopupUI_Tutorial2.bStartingNow)
            Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();

        SetUnLock();
    }

    void SetUnLock()
    {
        bool bUnLock = true;
        bUnLocks[(int)EModeList.InfiniteTower] = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.InfiniteTower) == 0;
        bUnLocks[(int)EModeList.HeroBattle] = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.BattleHero) == 0;
        bUnLocks[(int)EModeList.Weekly] = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.Weekly) == 0;
        bUnLocks[(int)EModeList.GuildTower] = Singleton<AccountInfo>.instance.Account.HasGuild() == bUnLock;
        bUnLocks[(int)EModeList.Champions] = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.Champions) == 0;
        bUnLocks[(int)EModeList.Antique] = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.Antique) == 0;

        for (int i = 0; i < bUnLocks.Length; ++i)
        {
            if (ModeLocks[i].activeSelf == bUnLocks[i])
                ModeLocks[i].SetActive(!bUnLocks[i]);
        }

#if !LIVE_SERVER || !Live_Release
        if (Launch.LaunchConfig.ContentVersion <= 1.0999f)  // 챔피언, 유물 오픈 안함
        {
            bUnLocks[(int)EModeList.Champions] = false;
            bUnLocks[(int)EModeList.Antique] = false;
            ModeLocks[(int)EModeList.Champions].SetActive(false);
            ModeLocks[(int)EModeList.Antique].SetActive(false);
        }
        else if (Launch.LaunchConfig.ContentVersion <= 1.1999f) // 유물 오픈 안함
        {
            bUnLocks[(int)EModeList.Antique] = false;
            ModeLocks[(int)EModeList.Antique].SetActive(false);
        }
#endif
    }

    public override void OnCloseUI()
    {
        gameObject.SetActive(false);
    }
}
