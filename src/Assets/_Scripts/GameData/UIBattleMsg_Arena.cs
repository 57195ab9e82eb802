/*
 * Drives the arena result panel shown after a battle. InitUI caches its labels, spawns a companion
 * unit-result panel beside it and fills its seven hero slots, then hides both panels.
 * SetTakeBattlePoint and SetArenaKillCount supply scores, and BattleEnd reveals everything and
 * animates the current point from the old value to the new one. Friend7vs7 battles hide the
 * remaining-count, retry and auto-start controls and show a friend result block instead. The
 * shared AutoStartBattleController.bLock flag gates the click handlers while a restart is pending,
 * and EnterBattle with AckHeroArenaStart requests a new arena run and loads the Loading scene on
 * success.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using LitJson;

public class UIBattleMsg_Arena : MonoBehaviour, IUIBattleResult
{
    /// <summary>
    /// Game controller passed to InitUI. OnClickOK uses it to return to the lobby, and
    /// OnClickEnemyInfoView reads its GameController_Arena7 component.
    /// </summary>
    GameController GC;

    /// <summary>
    /// Separate panel that InitUI creates as a sibling of this object, so it is shown and hidden
    /// alongside this panel rather than with it.
    /// </summary>
    UIBattleMsg_UnitResult_Arena UnitResult;

    UILabel LbCurPoint;
    UILabel LbIncPoint;
    UILabel LbOldPoint;
    UILabel LbResultMsg;

    /// <summary>
    /// Stored by SetTakeBattlePoint and used later by BattleEnd's counting animation; both stay 0
    /// if SetTakeBattlePoint is never called.
    /// </summary>
    int OldPoint;
    int NewPoint;

    GameObject ArenaResult;
    GameObject GoldInfo;

    /// <summary>
    /// Stays null in Friend7vs7 mode because InitUI never looks it up there; BattleEnd checks for
    /// that before touching it.
    /// </summary>
    UISprite SpAutoStart;

    /// <summary>
    /// One builder is reused by every formatting step, and each use resets Length to 0 so text from
    /// one label never carries into the next.
    /// </summary>
    StringBuilder sb = new StringBuilder();

    public void InitUI(GameController InGC)
    {
        GC = InGC;

        // These FindChild paths must match the prefab hierarchy; a missing child makes the chained
        // gameObject or GetComponent access throw.
        ArenaResult = transform.FindChild("ArenaResultInfo").gameObject;
        LbCurPoint = ArenaResult.transform.FindChild("LB_CurPoint").GetComponent<UILabel>();
        LbIncPoint = ArenaResult.transform.FindChild("LB_IncPoint").GetComponent<UILabel>();
        LbOldPoint = ArenaResult.transform.FindChild("LB_OldPoint").GetComponent<UILabel>();
        LbResultMsg = ArenaResult.transform.FindChild("LB_ResultMsg").GetComponent<UILabel>();
        ArenaResult.SetActive(false);

        GoldInfo = transform.FindChild("GoldSumInfo").gameObject;
        GoldInfo.SetActive(false);

        GameObject go = Instantiate(Resources.Load("Prefabs/UI/PnBattleResulUnit_Arena"), Vector3.zero, Quaternion.identity) as GameObject;
        // Parented to this panel's parent rather than to the panel itself, so activating or hiding
        // this panel does not affect it.
        go.transform.parent = transform.parent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;

        UnitResult = go.GetComponent<UIBattleMsg_UnitResult_Arena>();
        UnitResult.InitUI();

        if (SceneController.Mode == SceneController.EBattleMode.Friend7vs7)
        {
            //친구 7vs7 대결인 경우 
            //남은 횟수, 재도전, 자동 재시작은 사용 금지합니다. 
            transform.FindChild("LbRemainedCount").gameObject.SetActive(false);
            transform.FindChild("RightWindow/BT_Retry").gameObject.SetActive(false);
            transform.FindChild("RightWindow/BT_AutoStart").gameObject.SetActive(false);            
        }
        else
        {
            SpAutoStart = transform.FindChild("RightWindow/BT_AutoStart/Background").GetComponent<UISprite>();
            // The localized format receives the account's current ArenaCount and ArenaMax as its
            // two arguments.
            sb.AppendFormat(Localization.Get("RemainedCount"), Singleton<AccountInfo>.instance.Account.ArenaCount, Singleton<AccountInfo>.instance.Account.ArenaMax);
            transform.FindChild("LbRemainedCount").GetComponent<UILabel>().text = sb.ToString();
            sb.Length = 0;
        }        

        // 사용중인 AI 영웅을 넘겨준다.
        for (int i = 0; i < 7; ++i)
        {
            // Slots 0 to 6 each receive the hero that GetHero returns for first argument 4 and
            // that slot index.
            UnitResult.SetHero(i, Singleton<AccountInfo>.instance.GetHero(4, i));
        }

        // Both panels start hidden; BattleEnd is what shows them.
        UnitResult.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns true only when the pending arena-start protocol names an enemy that is in the friend
    /// list, has type KakaoOrBand and is found by KakaoHandler.GetKakaoFriend; a null at any step
    /// returns false.
    /// </summary>
    bool IsKakaoFriend_VS()
    {
        WebProtocol_ArenaStart ack = (WebProtocol_ArenaStart)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaStart));
        if (ack == null) return false;

        FriendInfo finfo = Singleton<AccountInfo>.instance.FindFriend(ack.enemyUserUID);
        if (finfo == null) return false;

        if (finfo.Type != FriendInfo.FriendType.KakaoOrBand) return false;

        KakaoFriends.Friend kakaoFriendInfo = Singleton<KakaoHandler>.instance.GetKakaoFriend(finfo.TypeUserID);
        if (kakaoFriendInfo == null) return false;

        return true;
    }

    /// <summary>
    /// Friend7vs7 branch of BattleEnd. It shows the friend result block and sets the title for a
    /// win or a loss. The send-message button and the body text appear only when IsKakaoFriend_VS
    /// passes; otherwise the description stays empty.
    /// </summary>
    void InitFriendBattleUI(bool bWin)
    {
        GameObject go = transform.FindChild("RightWindow/BT_SendMessage").gameObject;
        GameObject goFriendInfo = transform.FindChild("FriendBattleResultInfo").gameObject;
        UILabel lbDesc = goFriendInfo.transform.FindChild("LB_Desc").GetComponent<UILabel>();
        UILabel lbTitle = goFriendInfo.transform.FindChild("LB_Title").GetComponent<UILabel>();

        bool bKakao = IsKakaoFriend_VS();

        goFriendInfo.SetActive(true);

        if (bKakao)
            go.SetActive(true);
        else
            go.SetActive(false);

        lbDesc.text = string.Empty;
        if (bWin)
        {
            if (bKakao)
            {
                string Msg = string.Format(Localization.Get("Friend7VSBodyText"), Localization.Get("WinMsg"));
                lbDesc.text = Msg;
            }

            lbTitle.text = Localization.Get("FriendMode7Win");
        }
        else
        {
            if (bKakao)
            {
                string Msg = string.Format(Localization.Get("Friend7VSBodyText"), Localization.Get("LoseMsg"));
                lbDesc.text = Msg;
            }

            // The loss title is prefixed with the red color tag that the label renders as colored
            // text.
            lbTitle.text = string.Format("[FF0000]{0}", Localization.Get("FriendMode7Failed"));
        }
    }

    /// <summary>
    /// Stores the points for BattleEnd and fills the old-point, gained-point and result labels at
    /// once. Call it before BattleEnd so the counting animation has real values.
    /// </summary>
    public void SetTakeBattlePoint(int InOldPoint, int InNewPoint)
    {
        OldPoint = InOldPoint;
        NewPoint = InNewPoint;

        ArenaResult.SetActive(true);
        GoldInfo.SetActive(true);

        // 원래 포인트, 획득 포인트, 현재 포인트 표시
        sb.AppendFormat(Localization.Get("HeroModeResultOldPoint"), OldPoint);
        LbOldPoint.text = sb.ToString();
        sb.Length = 0;

        // The gain may be zero or negative. For example, old 1000 and new 1020 give 20 and a win
        // message, while old 1000 and new 990 give -10.
        int GetPoint = NewPoint - OldPoint;
        sb.AppendFormat(Localization.Get("HeroModeResultIncPoint"), GetPoint);
        LbIncPoint.text = sb.ToString();
        sb.Length = 0;

        // Only a strictly positive gain counts as a win here, so an unchanged score shows the red
        // fail text.
        if (GetPoint > 0)
        {
            sb.Append("[FFFF00]");
            sb.Append(Localization.Get("ArenaModeWin"));
        }
        else
        {
            sb.Append("[FF0000]");
            sb.Append(Localization.Get("ArenaModeFail"));
        }

        sb.Append("!!!");

        LbResultMsg.text = sb.ToString();
        sb.Length = 0;
    }

    /// <summary>
    /// Counts a label from From to To over IncMaxTime seconds, refreshing about every 0.05 s. With
    /// From 100, To 130 and 1.5 s, the label shows 115 at t = 0.75. Once the time passes 1.5 s it
    /// writes To exactly and stops, so truncation by the int cast never leaves the final value
    /// short.
    /// </summary>
    IEnumerator AnimateRaiseScore(UILabel lb, string format, int From, int To, float IncMaxTime)
    {
        float StartTime = Time.time;

        int Score = From;

        while (true)
        {
            float t = Time.time - StartTime;

            // Checked before the lerp so the last update always shows exactly To.
            if (IncMaxTime < t)
            {
                sb.AppendFormat(format, To);
                lb.text = sb.ToString();
                sb.Length = 0;
                yield break;
            }

            Score = (int)Mathf.Lerp(From, To, t / IncMaxTime);

            sb.AppendFormat(format, Score);
            lb.text = sb.ToString();
            sb.Length = 0;
            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// Runs when the fight ends. It takes the lock first so no button acts during setup, then shows
    /// both panels, fills the mode-specific content, reports the outcome to the unit panel and may
    /// open the level-up popup. Finally it either hands EnterBattle to the auto-restart controller
    /// with the lock still held, or releases the lock.
    /// </summary>
    public void BattleEnd(bool bInWin, float GetGold = 0, int OrigGold = 0, int BuffGold = 0, int CharGold = 0)
    {
        Singleton<AutoStartBattleController>.instance.bLock = true;
        gameObject.SetActive(true);
        UnitResult.gameObject.SetActive(true);

        if (SceneController.Mode == SceneController.EBattleMode.Friend7vs7)
        {
            InitFriendBattleUI(bInWin);
        }
        else
        {
            // 골드 획득 결과
            UILabel LBGold = transform.FindChild("GoldSumInfo/LB_GoldSum").GetComponent<UILabel>();
            LBGold.text = GetGold.ToString();

            // Animates from the OldPoint and NewPoint stored by SetTakeBattlePoint over 1.5
            // seconds.
            StartCoroutine(AnimateRaiseScore(LbCurPoint, Localization.Get("HeroModeResultCurPoint"), OldPoint, NewPoint, 1.5f));
        }

        // Time.time and WaitForSeconds both follow timeScale, so setting it to 1 keeps the
        // counting animation at its stated 1.5 seconds.
        Time.timeScale = 1.0f;

        UnitResult.SetResultWin(bInWin);

        CheckResultPopup();

        // Auto restart needs three things: a mode other than Friend7vs7, an auto battle reported
        // by the controller, and the player's auto-start setting switched on.
        if (SceneController.Mode != SceneController.EBattleMode.Friend7vs7
            && Singleton<AutoStartBattleController>.instance.CheckHasAutoBattle()
            && Singleton<AutoStartBattleController>.instance.bUseAutoStartBattle)
        {
            Singleton<AutoStartBattleController>.instance.StartRestart(EnterBattle);
        }
        else
        {
            // No restart is pending, so the buttons are unlocked again.
            Singleton<AutoStartBattleController>.instance.bLock = false;
        }

        // Matches the toggle sprite to the current auto-start setting. This is skipped in
        // Friend7vs7, where the sprite was never looked up.
        if (SpAutoStart != null)
        {
            if (Singleton<AutoStartBattleController>.instance.bUseAutoStartBattle)
                SpAutoStart.spriteName = "AutoStart_button_on";
            else
                SpAutoStart.spriteName = "AutoStart_button_off";
        }
    }

    /// <summary>
    /// When the account level differs from PrevLevel, opens the level-up popup and copies Level
    /// into PrevLevel, so the popup appears once per change. Level is held as a string and parsed
    /// with int.Parse.
    /// </summary>
    void CheckResultPopup()
    {
        //계정의 플레이어업되면이벤트체크
        if (Singleton<AccountInfo>.instance.Account.Level != Singleton<AccountInfo>.instance.Account.PrevLevel)
        {
            Singleton<AdFrescaHandler>.instance.LoadMarketingMoment(16);

            Singleton_PrefabUI<PopupUI_AccountLevelUP>.instance.OpenWindow(null);
            Singleton<AccountInfo>.instance.Account.PrevLevel = Singleton<AccountInfo>.instance.Account.Level;
            
            
            ResAccountInfo info = ResouceManager.instance.GetAccountLevelInfo(int.Parse(Singleton<AccountInfo>.instance.Account.Level));
        }
    }

    public void HideObject()
    {
        UnitResult.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Ignored while the lock is held, so a pending restart cannot be cut off by returning to the
    /// lobby. Also resets MainLobbyController.iRetryMapIndex to 0.
    /// </summary>
    public void OnClickOK()
    {
        if (Singleton<AutoStartBattleController>.instance.bLock) return;

        if (GC != null) GC.ReturnLobby();

        MainLobbyController.iRetryMapIndex = 0;
    }

    /// <summary>
    /// Copies each enemy unit's heroInfo from the GameController_Arena7 component into the hero
    /// view popup. It then opens the popup for the enemy user UID from the arena-start protocol.
    /// </summary>
    public void OnClickEnemyInfoView()
    {
        if (Singleton<AutoStartBattleController>.instance.bLock) return;

        GameController_Arena7 GCArena7 = GC.gameObject.GetComponent<GameController_Arena7>();

        for (int i = 0; i < GCArena7.EnemysInfo.Count; i++)
        {
            //유닛들의 정보들을 HeroInfo로 만들어서 전달하시오
            Singleton_PrefabUI<PopupUI_FriendHeroView>.instance.AddHeroInfo(GCArena7.EnemysInfo[i].ut.heroInfo);
        }

        WebProtocol_ArenaStart ack = (WebProtocol_ArenaStart)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaStart));
        Singleton_PrefabUI<PopupUI_FriendHeroView>.instance.OpenWindow(ack.enemyUserUID, null); 
    }

    public void SetArenaKillCount(int iIndex, int KillCount)
    {
        UnitResult.UpdateResult(iIndex, KillCount);
    }

    public void OnClick_SendKakaoMessage()
    {
    }

    /// <summary>
    /// Every outcome of the message box, whether from onSendMessageComplete or onSendMessageError,
    /// ends by going back to the lobby through OnClickOK.
    /// </summary>
    void MessageBoxCallback_SendMessage(bool bResult)
    {
        OnClickOK();
    }

    void onSendMessageComplete()
    {
        Singleton_PrefabUI<WaitingIndicator>.instance.Close();
        MessageBoxCallback_SendMessage(true);
    }

    void onSendMessageError(string status, string message)
    {
        Singleton_PrefabUI<WaitingIndicator>.instance.Close();

        // The error text is looked up by appending the status string to "KakaoError" to form a
        // localization key.
        string Msg = string.Format(Localization.Get("NotSendKakaoMessage"), Localization.Get("KakaoError" + status));
        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Msg, MessageBoxCallback_SendMessage, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
    }

    /// <summary>
    /// Members required by IUIBattleResult that have no arena behavior and do nothing.
    /// </summary>
    public void SetTakeHero(HeroInfo hInfo) { }

    public void SetTakeItem(EquipmentInfo item) { }

    public void SetTowerTimeTitle(string time) { }

    public void SetTowerPointTitle(double point) { }

    public void SetTakeETC(string IconName, int amount) { }	// 기타 아이템 획득 했을 경우

    /// <summary>
    /// Manual retry. It is blocked in Friend7vs7 and while the lock is held, then follows the same
    /// EnterBattle path as auto restart, passing true.
    /// </summary>
    public void OnClickRestart()
    {
        if (SceneController.Mode == SceneController.EBattleMode.Friend7vs7) return;
        if (Singleton<AutoStartBattleController>.instance.bLock) return;
        EnterBattle(true);
    }

    /// <summary>
    /// Callback with a confirm flag; false does nothing. When ArenaCount is 0 or below, it releases
    /// the lock and shows the low-count message. Otherwise it takes the lock again and sends the
    /// arena-start request for map index "1002", with AckHeroArenaStart handling both success and
    /// failure.
    /// </summary>
    void EnterBattle(bool bResult)
    {
        if (bResult)
        {
            Singleton<AutoStartBattleController>.instance.bLock = false;

            if (Singleton<AccountInfo>.instance.Account.ArenaCount <= 0)
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ArenaLowCount"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                return;
            }

            Singleton<AutoStartBattleController>.instance.bLock = true;

            WebProtocol_ArenaStart instance = (WebProtocol_ArenaStart)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaStart));

            if (instance != null)
            {
                instance.bIsFriendBattle = false;
                instance.mapIndex = "1002";
                instance.Request(AckHeroArenaStart, AckHeroArenaStart);
            }
        }
    }

    /// <summary>
    /// On error code 0, loads map resource 1002, clears the pools, stops the current music when the
    /// new map names its own, sets the map info with mode Arena7 and loads the Loading scene. On a
    /// nonzero code, only the lock release at the end runs.
    /// </summary>
    void AckHeroArenaStart(int iErrorCode)
    {
        if (0 == iErrorCode)
        {
            ResMap info = ResouceManager.instance.GetResMap(1002);
            if (null == info)
            {
                return;
            }

            WebProtocol_ArenaEnd protoArenaEnd = (WebProtocol_ArenaEnd)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaEnd));
            WebProtocol_ArenaEnter protoArenaEnter = (WebProtocol_ArenaEnter)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaEnter));

            // Carries NewPoint from the end protocol into the enter protocol as Point, so the next
            // battle starts from the updated score.
            protoArenaEnter.Point = protoArenaEnd.NewPoint;

            Utility.Game.PoolClear();

            // 배경 음악 변경
            if (string.IsNullOrEmpty(info.MusicName) == false)
            {
                Singleton<MusicManager>.instance.StopMusic(SceneController.GetMapInfo().MusicName, 1.0f);
            }

            SceneController.SetMapInfo(info, SceneController.EBattleMode.Arena7);
            LoadingController.SetLoadSceneInfo(info);
            Application.LoadLevel("Loading");
        }

        Singleton<AutoStartBattleController>.instance.bLock = false;
    }

    //자동시작 버튼 클릭
    public void OnClickAutoStart()
    {
        // Turning the toggle off clears the lock and deactivates auto start. Turning it on
        // requires CheckHasAutoBattle; without it, a message explains that the level is below
        // Utility.Game.AutoRestartLevel or that no auto start is available. With it, a
        // confirmation box routes to Callback_ActiveAutoStart.
        if (Singleton<AutoStartBattleController>.instance.bUseAutoStartBattle)
        {
            Singleton<AutoStartBattleController>.instance.bLock = false;
            Singleton<AutoStartBattleController>.instance.DeactiveAutoStartBattle();

            SpAutoStart.spriteName = "AutoStart_button_off";
        }
        else
        {
            if (Singleton<AutoStartBattleController>.instance.CheckHasAutoBattle() == false)
            {
                if (int.Parse(Singleton<AccountInfo>.instance.Account.Level) < Utility.Game.AutoRestartLevel)
                {
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("AutoBattleLowLevel"), Utility.Game.AutoRestartLevel), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                }
                else
                {
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("HasNotAutoStart"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                }
            }
            else
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("AskAutoStart"), Callback_ActiveAutoStart, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            }
        }
    }

    //다시시작
    void Callback_ActiveAutoStart(bool bResult)
    {
        // On confirm, takes the lock, turns auto start on and starts a restart at once with
        // EnterBattle as the callback; EnterBattle then releases or keeps the lock as it proceeds.
        if (bResult)
        {
            Singleton<AutoStartBattleController>.instance.bLock = true;
            Singleton<AutoStartBattleController>.instance.ActiveAutoStartBattle();

            SpAutoStart.spriteName = "AutoStart_button_on";

            Singleton<AutoStartBattleController>.instance.StartRestart(EnterBattle);
        }
    }

    /// <summary>
    /// Returns false while the panel is hidden. Otherwise it behaves like OK, including the lock
    /// check, and reports the key as handled.
    /// </summary>
    public bool PressBackKey()
    {
        if (gameObject.activeSelf == false) return false;

        OnClickOK();

        return true;
    }

}
