/*
 * Shows the weekly dungeon lobby: Awake caches child widgets by path, and OpenUI either fetches
 * lobby info from the server or reuses the cached protocol data, then hands it to
 * AckDungeonLobbyInfo. That callback picks the day's boss type and map index, then refreshes the
 * boss deck, reward and owned-stone widgets and the enter button. Difficulty and boss-type clicks
 * change eDungeonLevel or eBossType and re-run UpdateBossDeck, which recomputes iSelectMapIdx. The
 * selected difficulty persists in PlayerPrefs, and eBossType is static, so both outlive a single
 * opening of this UI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ModeWeeklyDungeonUI : MainUIParent
{
    #region 상수선언
    /// <summary>
    /// Marks that no playable map is chosen yet; set on open, on weekend days and when the lobby
    /// request fails.
    /// </summary>
    const int DEFINE_INVALID_MAP_INDEX = -1;            // 잘못된 맵 인덱스
    #endregion

    MainLobbyController MainCtrl;
    /// <summary>
    /// Static, so the boss type chosen in one opening is still set the next time, including on days
    /// where AckDungeonLobbyInfo does not assign it.
    /// </summary>
    static ResWeeklyDungeonInfo.EBossType eBossType = ResWeeklyDungeonInfo.EBossType.None;
    ResWeeklyDungeonInfo.EDifficulty eDungeonLevel;
    DayOfWeek eDayOfWeek;                   // 열리는 요일
    int iSelectMapIdx;
    UIButton BtEnterDungeon;
    /// <summary>
    /// Filled in Awake in the order VeryHard, Hard, Normal, Easy, VeryEasy; the DungeonLevel setter
    /// indexes it by difficulty value minus one.
    /// </summary>
    Transform[] BtLevelList = new Transform[5];
    SummonPageUI summonPageUI;
    /// <summary>
    /// Indexed by the EBossType value, so it is sized for the four typed bosses and must not be
    /// indexed with None.
    /// </summary>
    UISummonStoneItem[] MySummonStone = new UISummonStoneItem[4];
    UISummonStoneItem RewardSummonStone;
    GameObject GmSelectedLevelMark;
    GameObject BossTypeSelectGroup;
    UILabel LbBossType;
    UIMonsterListView BossDeckInfo;
    UILabel LbMonsterListTitle;

    public ResWeeklyDungeonInfo.EDifficulty DungeonLevel
    {
        set
        {
            eDungeonLevel = value;

            // A difficulty value of 1 selects BtLevelList[0]; a value outside 1..5 would index
            // past the five buttons.
            GmSelectedLevelMark.transform.parent = BtLevelList[((int)eDungeonLevel - 1)].transform;
            GmSelectedLevelMark.transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// 몬스터 등급 플레이시 PlayerPrefs에 저장 키값
    /// </summary>
    ResWeeklyDungeonInfo.EDifficulty DefaultDungeonLevel
    {
        get
        {
            // On the first read this also writes Normal into PlayerPrefs, so the getter has a side
            // effect.
            if (!PlayerPrefs.HasKey("ModeWeeklyDungeonDifficulty"))
                PlayerPrefs.SetInt("ModeWeeklyDungeonDifficulty", (int)ResWeeklyDungeonInfo.EDifficulty.Normal);

            return (ResWeeklyDungeonInfo.EDifficulty)PlayerPrefs.GetInt("ModeWeeklyDungeonDifficulty");
        }
        set
        {
            PlayerPrefs.SetInt("ModeWeeklyDungeonDifficulty", (int)value);
        }
    }

    void Awake()
    {
        GameObject UICam = GameObject.Find("UICamera");
        // The summon page is hidden at start and shown later only through SetActiveSummonPageUI.
        summonPageUI = UICam.transform.FindChild("SummonPageUI").GetComponent<SummonPageUI>();
        summonPageUI.gameObject.SetActive(false);
        
        MainCtrl = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();
        Transform Levels = transform.FindChild("PnDungeonMain/LevelSelectGroup");
        GmSelectedLevelMark = Levels.FindChild("SelectedMark").gameObject;
        RewardSummonStone = Levels.FindChild("RewardDesc").GetComponent<UISummonStoneItem>();

        string[] LvBtName = { "BT_VeryHard", "BT_Hard", "BT_Normal", "BT_Easy", "BT_VeryEasy" };
        for (int i = 0; i < LvBtName.Length; ++i)
            BtLevelList[i] = Levels.FindChild(LvBtName[i]);

        Transform BossLists = transform.FindChild("PnDungeonMain/WeeklyMonsterList");
        BossDeckInfo = BossLists.FindChild("MonsterViewGroup").GetComponent<UIMonsterListView>();
        BossTypeSelectGroup = BossLists.FindChild("BossTypeSelectGroup").gameObject;
        LbBossType = BossLists.FindChild("Lb_BossType").GetComponent<UILabel>();
        LbMonsterListTitle = BossLists.FindChild("SP_UITitleBG/Label").GetComponent<UILabel>();

        Transform GetSummonStones = transform.FindChild("PnDungeonMain/SummonStone");
        // Each stone widget is stored at its boss type's index so UpdateMySummonStone can address
        // it by type.
        MySummonStone[(int)ResWeeklyDungeonInfo.EBossType.Defence] = GetSummonStones.FindChild("SummonStoneItem01").GetComponent<UISummonStoneItem>();
        MySummonStone[(int)ResWeeklyDungeonInfo.EBossType.Melee] = GetSummonStones.FindChild("SummonStoneItem02").GetComponent<UISummonStoneItem>();
        MySummonStone[(int)ResWeeklyDungeonInfo.EBossType.Ranged] = GetSummonStones.FindChild("SummonStoneItem03").GetComponent<UISummonStoneItem>();
        MySummonStone[(int)ResWeeklyDungeonInfo.EBossType.Heal] = GetSummonStones.FindChild("SummonStoneItem04").GetComponent<UISummonStoneItem>();

        BtEnterDungeon = GetSummonStones.FindChild("BT_Enter").GetComponent<UIButton>();
    }

    public void OpenUI()
    {
        // When the party/boss popup's DeckOption is set, the popup is reopened with the values
        // from the previous opening and no lobby data is fetched.
        if (!Singleton_PrefabUI<PopupUI_SelectPartyAndBoss>.instance.DeckOption)
        {
            DungeonLevel = DefaultDungeonLevel;
            iSelectMapIdx = DEFINE_INVALID_MAP_INDEX;
            WebProtocol_WeeklyDungeon Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_WeeklyDungeon)) as WebProtocol_WeeklyDungeon;
            if (Protocol != null)
            {
                // 갱신 시간이 지났는지 확인
                if (Singleton<AccountInfo>.instance.IsRefreshTimeWeekyDungeon()) 
                {
                    Protocol.reqType = WebProtocol_WeeklyDungeon.ReqType.LobbyInfo;
                    // The same handler is passed for success and failure; it tells them apart by
                    // the error code.
                    Protocol.Request(AckDungeonLobbyInfo, AckDungeonLobbyInfo);
                }
                else
                {
                    // The refresh time has not passed, so the data already held by the protocol
                    // object is used as if a request had succeeded.
                    AckDungeonLobbyInfo(0);
                }
            }

        }
        else
        {
            // Reuses iSelectMapIdx, eDayOfWeek, eBossType and eDungeonLevel as left by the last
            // run of AckDungeonLobbyInfo or UpdateBossDeck.
            Singleton_PrefabUI<PopupUI_SelectPartyAndBoss>.instance.OpenPopupWindow(iSelectMapIdx, eDayOfWeek, eBossType, eDungeonLevel, null);
        }
    }

    void AckDungeonLobbyInfo(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            Singleton<AdFrescaHandler>.instance.ShowMarketingMoment();

            WebProtocol_WeeklyDungeon Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_WeeklyDungeon)) as WebProtocol_WeeklyDungeon;
            if (Protocol != null)
            {
                // iDayOfWeek is cast straight to System.DayOfWeek, where Sunday is 0 and Monday is
                // 1.
                eDayOfWeek = (DayOfWeek)Protocol.iDayOfWeek;
                switch (eDayOfWeek)
                {
                    case DayOfWeek.Monday:
                    case DayOfWeek.Tuesday:
                    case DayOfWeek.Wednesday:
                    case DayOfWeek.Thursday:
                        {
                            const int MonthlyDungeonMapIdx = 3100;            // 월간던전 시작 Idx
                            // Each weekday gets a block of five maps. Wednesday (3) at difficulty
                            // value 2 gives 3100 + (3 - 1) * 5 + 2 = 3112.
                            iSelectMapIdx = MonthlyDungeonMapIdx + (((int)eDayOfWeek - 1) * 5) + (int)DefaultDungeonLevel;
                            // 맵이 유효한 경우
                            BossTypeSelectGroup.SetActive(false);

                            // Monday to Thursday fix the boss type, so the boss selector is
                            // hidden.
                            eBossType = GetBossType(eDayOfWeek);

                        } break;
                    default:
                        {
                            //맵이 유효하지 않은 경우
                            iSelectMapIdx = DEFINE_INVALID_MAP_INDEX;

                            // On the other days the player picks the boss with the OnClick_*Boss
                            // handlers; eBossType is not reset here.
                            BossTypeSelectGroup.SetActive(true);
                        }
                        break;
                }
                // 몬스터리스트 타이틀 갱신
                Utility.Game.stringBuilder.Length = 0;
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("BossMonsterListTitle"), Utility.Game.GetDayOfWeekString(eDayOfWeek));
                LbMonsterListTitle.text = Utility.Game.stringBuilder.ToString();
                Utility.Game.stringBuilder.Length = 0;
                // 보스 덱정보 및 자신이 가지고있는 보석들 갱신
                UpdateBossDeck();
                // Must run after the day has been decoded, because UpdateBossDeck uses eBossType
                // and eDayOfWeek set above.
                UpdateMySummonStone();
                if (IsCanDungeonEnter())
                {
                    BtEnterDungeon.isEnabled = true;
                }
                else
                {
                    BtEnterDungeon.isEnabled = false;
                }
            }

            if (PopupUI_Tutorial2.bStartingNow)
            {
                // During the tutorial the server is told about the step, and the step advances
                // only in AckTutorial after success.
                Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_TutorialUpdate), AckTutorial, AckTutorial);
            }
        }
        else
            iSelectMapIdx = -1;
    }

    void AckTutorial(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
        }
    }
    
    /// <summary>
    /// 현재 유아이가 닫혔을때 처리할 핸들러 호출
    /// </summary>
    public override void OnCloseUI()
    {
        gameObject.SetActive(false);
    }

    void UpdateBossDeck()
    {
        // With no boss or no difficulty the deck is shown as unknown; the reward lookup below
        // still runs with these values.
        if (eBossType == ResWeeklyDungeonInfo.EBossType.None || eDungeonLevel == ResWeeklyDungeonInfo.EDifficulty.None)
        {
            BossDeckInfo.SetUnknown();
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.Append(Utility.Game.GetDayOfWeekString(eDayOfWeek));
            Utility.Game.stringBuilder.Append(" ");
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("BossTypeInfo"), Localization.Get("BossUnknownType"));
            LbBossType.text = Utility.Game.stringBuilder.ToString();
            Utility.Game.stringBuilder.Length = 0;
        }
        else
        {
            const int MonthlyDungeonMapIdx = 3100; // 월간던전 맵 Idx값
            const int LevelCount = 5;
            // Same formula as the weekday case, keyed by boss type: boss value 2 at difficulty
            // value 3 gives 3100 + 2 * 5 + 3 = 3113. A boss picked on a weekend day overwrites the
            // invalid index here.
            iSelectMapIdx = MonthlyDungeonMapIdx + ((int)eBossType * LevelCount) + (int)eDungeonLevel;
            BossDeckInfo.SetMap(iSelectMapIdx);
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.Append(Utility.Game.GetDayOfWeekString(eDayOfWeek));
            Utility.Game.stringBuilder.Append(" ");
            switch (eBossType)
            {
                case ResWeeklyDungeonInfo.EBossType.Defence:
                    Utility.Game.stringBuilder.AppendFormat(Localization.Get("BossTypeInfo"), Localization.Get("BossDefType"));
                    break;
                case ResWeeklyDungeonInfo.EBossType.Melee:
                    Utility.Game.stringBuilder.AppendFormat(Localization.Get("BossTypeInfo"), Localization.Get("BossMeleeType"));
                    break;
                case ResWeeklyDungeonInfo.EBossType.Ranged:
                    Utility.Game.stringBuilder.AppendFormat(Localization.Get("BossTypeInfo"), Localization.Get("BossRangeType"));
                    break;
                case ResWeeklyDungeonInfo.EBossType.Heal:
                    Utility.Game.stringBuilder.AppendFormat(Localization.Get("BossTypeInfo"), Localization.Get("BossHealType"));
                    break;
            }
            LbBossType.text = Utility.Game.stringBuilder.ToString();
            // The popup keeps its own copy of the label so it can show the boss type when it
            // opens.
            Singleton_PrefabUI<PopupUI_SelectPartyAndBoss>.instance.BossTypeInfo = Utility.Game.stringBuilder.ToString();
            Utility.Game.stringBuilder.Length = 0;
        }

        // When no reward item matches the type and difficulty, the reward widget shows an amount
        // of zero.
        ItemRes Item = ResouceManager.instance.GetWeeklyRewardItem((int)eBossType, (int)eDungeonLevel);
        if (Item != null)
        {
            RewardSummonStone.SetData(eBossType, Item.Amount);
        }
        else
        {
            RewardSummonStone.SetData(eBossType, 0);
        }
    }

    void UpdateMySummonStone()
    {
        // Stone counts are held as strings on the account; int.Parse throws if one is not a valid
        // integer.
        MySummonStone[(int)ResWeeklyDungeonInfo.EBossType.Defence].SetData(ResWeeklyDungeonInfo.EBossType.Defence, int.Parse(Singleton<AccountInfo>.instance.Account.defStone));
        MySummonStone[(int)ResWeeklyDungeonInfo.EBossType.Melee].SetData(ResWeeklyDungeonInfo.EBossType.Melee, int.Parse(Singleton<AccountInfo>.instance.Account.meleeStone));
        MySummonStone[(int)ResWeeklyDungeonInfo.EBossType.Ranged].SetData(ResWeeklyDungeonInfo.EBossType.Ranged, int.Parse(Singleton<AccountInfo>.instance.Account.rangeStone));
        MySummonStone[(int)ResWeeklyDungeonInfo.EBossType.Heal].SetData(ResWeeklyDungeonInfo.EBossType.Heal, int.Parse(Singleton<AccountInfo>.instance.Account.healStone));
    }

    #region 유아이 버튼 핸들러
    public void OnClick_Enter()
    {
        // Only the boss type is checked here; the difficulty always has a value from PlayerPrefs.
        if(eBossType == ResWeeklyDungeonInfo.EBossType.None)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("MessageNoSelectBossType"));
            return;
        }
        Singleton_PrefabUI<PopupUI_SelectPartyAndBoss>.instance.OpenPopupWindow(iSelectMapIdx, eDayOfWeek, eBossType, eDungeonLevel, null);
    }

    public void OnClick_Summon()
    {
        // The hero list is built only once; later clicks push the summon screen at once.
        if (!summonPageUI.IsInit)
            StartCoroutine("LoadingSummonPageUI");
        else
            MainCtrl.screenChanger.PushUItack(SetActiveSummonPageUI, ScreenChanger.ECurrentUIState.SummonPage, 0.2f, 0.05f);
    }

    IEnumerator LoadingSummonPageUI()
    {
        // Adds heroes in batches of 30 per frame so a large creature table does not stall a single
        // frame. With 95 creatures it pauses after 30, 60 and 90, and adds the last 5 in the final
        // frame.
        int minLoadHeroCnt = 30;
        int curLoadHeroCnt = 0;

        Singleton_PrefabUI<WaitingIndicator>.instance.Open(.5f);

        summonPageUI.InitHeroList();

        // Skips one frame after InitHeroList so the waiting indicator can appear before the loop
        // starts.
        yield return null;

        Dictionary<int, ResCreature> dic = ResouceManager.instance.GetCreatureDic();
        foreach (var pair in dic)
        {
            summonPageUI.AddHero(pair.Value);

            curLoadHeroCnt++;

            if (minLoadHeroCnt <= curLoadHeroCnt)
            {
                curLoadHeroCnt = 0;
                yield return null;
            }
        }

        Singleton_PrefabUI<WaitingIndicator>.instance.Close();

        // Set only after every creature is added, so a click during loading starts the coroutine
        // again.
        summonPageUI.IsInit = true;
        MainCtrl.screenChanger.PushUItack(SetActiveSummonPageUI, ScreenChanger.ECurrentUIState.SummonPage, 0.2f, 0.05f);
    }

    public void OnClick_VeryHard()
    {
        DungeonLevel = ResWeeklyDungeonInfo.EDifficulty.VeryHard;
        // Saves the choice so OpenUI restores it through DefaultDungeonLevel next time.
        DefaultDungeonLevel = eDungeonLevel;
        UpdateBossDeck();
    }

    public void OnClick_Hard()
    {
        DungeonLevel = ResWeeklyDungeonInfo.EDifficulty.Hard;
        DefaultDungeonLevel = eDungeonLevel;
        UpdateBossDeck();
    }

    public void OnClick_Normal()
    {
        DungeonLevel = ResWeeklyDungeonInfo.EDifficulty.Normal;
        DefaultDungeonLevel = eDungeonLevel;
        UpdateBossDeck();
    }

    public void OnClick_Easy()
    {
        DungeonLevel = ResWeeklyDungeonInfo.EDifficulty.Easy;
        DefaultDungeonLevel = eDungeonLevel;
        UpdateBossDeck();
    }

    public void OnClick_VeryEasy()
    {
        DungeonLevel = ResWeeklyDungeonInfo.EDifficulty.VeryEasy;
        DefaultDungeonLevel = eDungeonLevel;
        UpdateBossDeck();
    }

    public void OnClick_DefBoss()
    {
        eBossType = ResWeeklyDungeonInfo.EBossType.Defence;
        UpdateBossDeck();
    }

    public void OnClick_MeleeBoss()
    {
        eBossType = ResWeeklyDungeonInfo.EBossType.Melee;
        UpdateBossDeck();
    }

    public void OnClick_RangeBoss()
    {
        eBossType = ResWeeklyDungeonInfo.EBossType.Ranged;
        UpdateBossDeck();
    }

    public void OnClick_HealBoss()
    {
        eBossType = ResWeeklyDungeonInfo.EBossType.Heal;
        UpdateBossDeck();
    }
    #endregion

    ResWeeklyDungeonInfo.EBossType GetBossType(DayOfWeek InDayOfWeek)
    {
        switch (InDayOfWeek)
        {
            case DayOfWeek.Monday:
            case DayOfWeek.Tuesday:
            case DayOfWeek.Wednesday:
            case DayOfWeek.Thursday:
                {
                    // Monday (1) maps to boss value 0 and Thursday (4) to 3; every other day
                    // returns None.
                    return (ResWeeklyDungeonInfo.EBossType)((int)InDayOfWeek - 1);
                }
        }
        return ResWeeklyDungeonInfo.EBossType.None;
    }

    /// <summary>
    /// Called by the screen changer with true when the summon page is pushed and false when it is
    /// removed.
    /// </summary>
    void SetActiveSummonPageUI(bool b)
    {
        if (b)
        {
            summonPageUI.gameObject.SetActive(true);
            summonPageUI.OpenUI();
            MainCtrl.LbTopInfoTitle.text = Localization.Get("UITopInfoWeeklyDungeon_MenuTitle");
        }
        else
            summonPageUI.OnCloseUI();
    }

    /// <summary>
    /// 주간/월간 던젼 입장가능 여부 확인(하루 1회 제한) [true:가능, false:불가능]
    /// </summary>
    /// <returns></returns>
    bool IsCanDungeonEnter()
    {
        WebProtocol_WeeklyDungeon Protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_WeeklyDungeon)) as WebProtocol_WeeklyDungeon;
        DateTime t1;
        if (Protocol != null && DateTime.TryParse(Protocol.lastClearTime, out t1))
        {
            // Entry is allowed when the last clear was on a different calendar date than the
            // server time: the day, month or year differs. Time of day is ignored, so a clear late
            // one evening allows entry again just after midnight.
            if (t1.Day != Singleton<AccountInfo>.instance.serverTime.Day)
                return true;
            if (t1.Month != Singleton<AccountInfo>.instance.serverTime.Month)
                return true;
            if (t1.Year != Singleton<AccountInfo>.instance.serverTime.Year)
                return true;
        }

        // Returns false when the protocol is missing or lastClearTime cannot be parsed, so the
        // enter button stays disabled.
        return false;
    }
}
