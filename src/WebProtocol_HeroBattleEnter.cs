/*
 * Enters one of three battle modes and loads that mode's ranking summary. Request uses UIType to
 * choose the packet and the matching callback; each callback runs Ack, then copies response fields
 * into the BattleInfo struct and mirrors them into the account singleton. Ack maps known server
 * codes to a FailedReason that Completed turns into a popup and a return to the lobby. While
 * PopupUI_Tutorial2.bStartingNow is set, Ack suppresses failures, and the hero and guild tower
 * callbacks fill dummy values instead.
 */
using System.Collections.Generic;
using LitJson;

public class WebProtocol_HeroBattleEnter : WebProtocol
{
    // 정보 구조
    public struct SHeroBattleInfo
    {
        public long Point;          // 마력의 제단 내 포인트, 1등의 경우 남은 시간이 표기됨.
        public int Rank;            // 마력의 제단 순위
        public int RankPer;         // 마력의 제단 순위 퍼센트
        public int WinCount;
        public int BattleCount;

        public int LastRank;        // 이전 보상 순위
        public int LastPoint;
        public int LastRankPer;     // 이전 보상 순위 퍼센트
    }

    /// <summary>
    /// HeroBattle and TowerDefence each have their own packet; any other value takes the guild
    /// tower path in Request.
    /// </summary>
    public ModeHeroUI.EModeUIType UIType;  // Hero or TDefence or Guild T.Def
    /// <summary>
    /// Holds arena_spare_point in hero mode but map_index in guild tower mode, and 0 in the guild
    /// dummy.
    /// </summary>
    public int WinPoint;

    // 실패 이유
    public enum FailedReason
    {
        None,
        NotTimeHeroMode,    // 히어로 모드가 오픈일정에 없음.
        RankCalcTime,       // 순위 산정 시간입니다.
        NotTimeTowerDefence, // 타워 디펜스 허용 상태가 아님
        Error,
    }

    // 정보
    protected SHeroBattleInfo BattleInfo = new SHeroBattleInfo();
    /// <summary>
    /// SHeroBattleInfo is a struct, so this getter returns a copy; changing the copy leaves
    /// BattleInfo untouched.
    /// </summary>
    public SHeroBattleInfo battleInfo
    {
        get { return BattleInfo; }
    }

    // 실패 정보
    FailedReason Reason;
    public FailedReason reason
    {
        get { return Reason; }
    }

    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);

        // Each handled reason shows its message and then tries to leave the mode screen; Error and
        // None do nothing here.
        switch (Reason)
        {
            case FailedReason.RankCalcTime: // 순위 산정은 일단위이다
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                    string.Format(Localization.Get("NotTimeGuildPresent"), new object[0]), null, null, null, null, UnityEngine.TextAlignment.Center, "Sound_Ui_lobby_button_click");
                ReturnLobby();
                break;
            case FailedReason.NotTimeHeroMode:  // 히어로 모드는 오픈일정 안에서 할 수 있음
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                    Localization.Get("NotTimeHeroMode"), null, null, null, null, UnityEngine.TextAlignment.Center, "Sound_Ui_lobby_button_click");
                ReturnLobby();
                break;
            case FailedReason.NotTimeTowerDefence:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                    Localization.Get("NotTimeTowerDefence"), null, null, null, null, UnityEngine.TextAlignment.Center, "Sound_Ui_lobby_button_click");
                ReturnLobby();
                break;
        }
    }

    void ReturnLobby()
    {
        // Nothing happens while the top screen state is VSMode, or when no object named
        // MainLobbyController exists.
        if (ScreenChanger.StackFunc.Peek().state != ScreenChanger.ECurrentUIState.VSMode)
        {
            UnityEngine.GameObject lobbyControllerObj = UnityEngine.GameObject.Find("MainLobbyController");
            if (lobbyControllerObj != null)
            {
                MainLobbyController mlctrl = lobbyControllerObj.GetComponent<MainLobbyController>();
                mlctrl.ReturnLobby();
            }
        }
    }

    protected override int Ack(bool bError, string result)
    {
        if (bError)
        {
            ErrorCode = ErrorCode_CannotConnect;
            Failed(result);

            return ErrorCode_CannotConnect;
        }

        ErrorCode = GetResultToJsonData(result, out JsonData_Ack);

        // During the tutorial every server code counts as None, so nothing is reported through
        // Failed and no popup appears; a nonzero code still becomes ErrorCode_HandledException
        // below.
        if(PopupUI_Tutorial2.bStartingNow)
        {
            Reason = FailedReason.None;
        }
        else
        {
            switch (ErrorCode)
            {
                case 0:
                    Reason = FailedReason.None;
                    break;
                case 893:
                    Reason = FailedReason.RankCalcTime;
                    break;
                case 1087:
                    Reason = FailedReason.NotTimeHeroMode;
                    break;
                case 1091:
                    Reason = FailedReason.NotTimeTowerDefence;
                    break;
                default:
                    Reason = FailedReason.Error;
                    break;
            }
        }

        // Unknown codes are reported through Failed with the raw server code and returned
        // unchanged.
        if (Reason == FailedReason.Error)
        {
            Failed(ErrorCode.ToString());

            return ErrorCode;
        }

        // For example, code 1087 outside the tutorial sets NotTimeHeroMode and is returned as
        // ErrorCode_HandledException.
        if (ErrorCode != 0)
            ErrorCode = ErrorCode_HandledException;

        return ErrorCode;
    }

    protected override void Reset()
    {
        base.Reset();

        Reason = FailedReason.None;
    }

    // Request Battle
    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (!base.Request(InOnSucceed, InOnFailed))
            return false;

        // 패킷 보낼 값을 리스트에 더한다.
        List<Parameter> send_data_list = new List<Parameter>();

        // Each branch pairs a packet type with its own callback, so the response is parsed with
        // the field names of that mode.
        if (UIType == ModeHeroUI.EModeUIType.HeroBattle)
        {
            send_data_list.Add(new Parameter("packet_type", "49")); // 히어로매치
            StartCoroutine(httpPost(send_data_list, this.Ack_HeroBattleEnter));
        }
        else if (UIType == ModeHeroUI.EModeUIType.TowerDefence)
        {
            send_data_list.Add(new Parameter("packet_type", "57")); // 타워 디펜스
            StartCoroutine(httpPost(send_data_list, this.Ack_TowerDefEnter));
        }
        else
        {
			send_data_list.Add(new Parameter("packet_type", "72")); // 길드 타워 디펜스
            StartCoroutine(httpPost(send_data_list, this.Ack_GuildTowerDefEnter));
        }
        
        return true;
    }

    void MakeHeroBattleDummy()
    {
        // Dummy values: a battle maximum and count of 10, the timer reset, and all ranking fields
        // zero.
        Singleton<AccountInfo>.instance.Account.HeroBattleMax = 10;

        BattleInfo.Point = 0;
        BattleInfo.Rank = 0;
        BattleInfo.RankPer = 0;
        BattleInfo.WinCount = 0;
        BattleInfo.BattleCount = 0;
        BattleInfo.LastRank = 0;
        BattleInfo.LastPoint = 0;
        BattleInfo.LastRankPer = 0;

        Singleton<AccountInfo>.instance.Account.HeroMatchPoint = BattleInfo.Point.ToString();
        Singleton<AccountInfo>.instance.Account.HeroMatchNum = BattleInfo.BattleCount.ToString();
        Singleton<AccountInfo>.instance.Account.HeroMatchWinNum = BattleInfo.WinCount.ToString();
        Singleton<AccountInfo>.instance.Account.HeroMatchRanking = BattleInfo.Rank.ToString();
        Singleton<AccountInfo>.instance.Account.HeroMatchLastRanking = BattleInfo.LastRank.ToString();

        // This still reads arena_spare_point from the response, so the dummy depends on whatever
        // the server sent.
        WinPoint = JsonData_Ack["arena_spare_point"].AsInt;

        Singleton<AccountInfo>.instance.Account.HeroBattleCount = 10;
        Singleton<AccountInfo>.instance.Account.HeroBattle_PassedTimeAfterUpdated = 0;
    }

    void Ack_HeroBattleEnter(bool bError, string result)
    {
        Ack(bError, result);

        // Inside the tutorial a failed entry still gets usable dummy data before the success
        // callback runs.
        if (ErrorCode != 0)
        {
            if(PopupUI_Tutorial2.bStartingNow)
            {
                MakeHeroBattleDummy();
            }

            Succeed(result);
            return;
        }

        // The point arrives as a double and is cast to long, dropping any fraction; 1234.9 becomes
        // 1234.
        BattleInfo.Point = (long)JsonData_Ack["arena_point"].AsDouble;
        BattleInfo.Rank = JsonData_Ack["arena_rank"].AsInt;
        BattleInfo.RankPer = JsonData_Ack["arena_per"].AsInt;
        BattleInfo.WinCount = JsonData_Ack["arena_win"].AsInt;
        BattleInfo.BattleCount = JsonData_Ack["arena_count"].AsInt;
        BattleInfo.LastRank = JsonData_Ack["arena_last_rank"].AsInt;
        BattleInfo.LastPoint = JsonData_Ack["arena_last_point"].AsInt;
        BattleInfo.LastRankPer = JsonData_Ack["arena_last_per"].AsInt;

        Singleton<AccountInfo>.instance.Account.HeroMatchPoint = BattleInfo.Point.ToString();
        Singleton<AccountInfo>.instance.Account.HeroMatchNum = BattleInfo.BattleCount.ToString();
        Singleton<AccountInfo>.instance.Account.HeroMatchWinNum = BattleInfo.WinCount.ToString();
        Singleton<AccountInfo>.instance.Account.HeroMatchRanking = BattleInfo.Rank.ToString();
        Singleton<AccountInfo>.instance.Account.HeroMatchLastRanking = BattleInfo.LastRank.ToString();

        // 남은 점수
        WinPoint = JsonData_Ack["arena_spare_point"].AsInt;
        // Stamina and its elapsed timer come from the server, replacing any local count.
        Singleton<AccountInfo>.instance.Account.HeroBattleCount = JsonData_Ack["stamina"].AsInt;
        Singleton<AccountInfo>.instance.Account.HeroBattle_PassedTimeAfterUpdated = JsonData_Ack["stamina_time"].AsFloat;

        Succeed(result);
    }

    void Ack_TowerDefEnter(bool bError, string result)
    {
        Ack(bError, result);

        // Tower defence has no tutorial dummy; a nonzero code leaves BattleInfo as it was.
        if (ErrorCode != 0)
        {
            Succeed(result);
            return;
        }

        BattleInfo.Point = (long)JsonData_Ack["defence_point"].AsDouble;
        BattleInfo.Rank = JsonData_Ack["defence_rank"].AsInt;
        BattleInfo.RankPer = JsonData_Ack["defence_per"].AsInt;
        BattleInfo.WinCount = JsonData_Ack["defence_win"].AsInt;
        BattleInfo.BattleCount = JsonData_Ack["defence_count"].AsInt;
        BattleInfo.LastRank = JsonData_Ack["defence_last_rank"].AsInt;
        // The last point is read as a float and cast to int, so 77.6 becomes 77.
        BattleInfo.LastPoint = (int)JsonData_Ack["defence_last_point"].AsFloat;
        BattleInfo.LastRankPer = JsonData_Ack["defence_last_per"].AsInt;

        Singleton<AccountInfo>.instance.Account.TowerDefense_Point = (BattleInfo.Point).ToString();
        Singleton<AccountInfo>.instance.Account.TowerDefense_Ranking = (BattleInfo.Rank).ToString();
        Singleton<AccountInfo>.instance.Account.TowerDefense_RankingRate = (BattleInfo.RankPer).ToString();
        Singleton<AccountInfo>.instance.Account.TowerDefense_PlayNum_Day = (BattleInfo.BattleCount).ToString();
        Singleton<AccountInfo>.instance.Account.TowerDefense_LastRanking = (BattleInfo.LastRank).ToString();
        Singleton<AccountInfo>.instance.Account.TowerDefense_LastPoint = (BattleInfo.LastPoint).ToString();
        Singleton<AccountInfo>.instance.Account.TowerDefense_LastRankingRate = (BattleInfo.LastRankPer).ToString();

        Succeed(result);
    }
    
    void MakeGuildTowerDummy()
    {
        // Clears the fields this mode shows and sets the guild play count to "0".
        BattleInfo.Point = 0;
        BattleInfo.Rank = 0;
        BattleInfo.RankPer = 0;
        
        Singleton<AccountInfo>.instance.Account.Guild_TowerDefensePlayNum = "0";
        
        BattleInfo.BattleCount = 0;
        BattleInfo.LastRank = 0;
        BattleInfo.LastPoint = 0;
        BattleInfo.LastRankPer = 0;

        // Current and maximum boss HP are set to the same value, so the boss appears at full
        // health.
        Singleton<AccountInfo>.instance.Guild.GuildBossHP = 50000000;
        Singleton<AccountInfo>.instance.Guild.GuildBossMaxHP = 50000000;

        WinPoint = 0;
    }

    void Ack_GuildTowerDefEnter(bool bError, string result)
    {
        Ack(bError, result);

        if (ErrorCode != 0)
        {
            if(PopupUI_Tutorial2.bStartingNow)
            {
                MakeGuildTowerDummy();
            }

            Succeed(result);
            return;
        }

        BattleInfo.Point = (long)JsonData_Ack["guild_tower_point"].AsDouble;    // 컨텐츠 기여도
        BattleInfo.Rank = JsonData_Ack["guild_tower_rank"].AsInt;
        BattleInfo.RankPer = JsonData_Ack["guild_tower_per"].AsInt;
        
        // The join count is stored twice: as a string on the account and as an int in BattleInfo.
        Singleton<AccountInfo>.instance.Account.Guild_TowerDefensePlayNum = (string)JsonData_Ack["guild_tower_join_count"];  // 컨텐츠 도전횟수
		BattleInfo.BattleCount = JsonData_Ack["guild_tower_join_count"].AsInt;  // 컨텐츠 도전횟수

        // The last-ranking fields are zeroed on every entry in this mode, not read from the
        // response.
        BattleInfo.LastRank = 0; // 길드 컨텐츠 랭킹이 미산정되었을 경우 순위 산정중이라고 뜸.(순위 보상이 없으니)
        BattleInfo.LastPoint = 0;
        BattleInfo.LastRankPer = 0;

        Singleton<AccountInfo>.instance.Guild.GuildBossHP = JsonData_Ack["guild_tower_boss_hp"].AsDouble; // 보스 체력
        Singleton<AccountInfo>.instance.Guild.GuildBossMaxHP = JsonData_Ack["guild_tower_boss_max_hp"].AsDouble; // 보스 체력

        WinPoint = JsonData_Ack["map_index"].AsInt;

        Succeed(result);
    }
}
