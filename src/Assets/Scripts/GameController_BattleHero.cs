/*
 * Runs a timed hero-versus-hero battle mode on top of GameController. Init builds up to four ally
 * heroes from the account deck and the enemy heroes from the start protocol, and records each
 * one's combat role in SUnitInfo. BattleReady plays the intro, then starts a five-minute
 * countdown. BattleBegin starts two coroutines that steer targeting and polls UpdateAilveUnits
 * until the battle has a result. Timeout, a wiped side or a cleared map sets BattleMsg and bIsWin.
 * RequestStoryModeEnd then reports the result to the server, and the network callbacks show the
 * result UI or an error box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameController_BattleHero : GameController
{
    /// <summary>
    /// Per-unit targeting state that the retargeting coroutines share; one entry is created for
    /// each spawned hero, in MyUnitsInfo or EnemysInfo.
    /// </summary>
    private class SUnitInfo
    {
        /// <summary>
        /// Role used for retargeting: melee classes map to Attacker and the three ranged classes
        /// map to Ranger. Every other class maps to None, and the targeting code skips those units.
        /// </summary>
        public enum EType
        {
            None = 0,
            Attacker,
            Ranger
        }

        public EType type;
        /// <summary>
        /// Time.time after which the unit may roll for a new target; it starts at 0, so the first
        /// targeting pass always rolls.
        /// </summary>
        public float fChangeSec;
        public Unit ut;

        public SUnitInfo(Unit InUt, float t, EType InType)
        {
            ut = InUt;
            fChangeSec = t;
            type = InType;
        }
    }

    /// <summary>
    /// HP fraction at or below which a unit counts as nearly dead: 0.1 means 100 of 1000 HP or
    /// less.
    /// </summary>
    private const float LowHealthRate = 0.1f;
    private const int TotalMinutes = 5;
    /// <summary>
    /// Set when the countdown starts and cleared on a win or an ally wipe. UpdateAilveUnits reads
    /// it together with RemainTime to detect a timeout.
    /// </summary>
    private bool bStartCount = false;
    private UILabel LbTimer = null;
    private UISprite SpTimer = null;
    private TimeSpan RemainTime;
    private bool bIsFriendBattle = false;
    private WebProtocol_HeroBattleEnd HeroEndPtc = null;
    private WebProtocol_HeroBattleStart HeroStartPtc = null;
    /// <summary>
    /// Result sent to the server: "1" after ClientClearMap, "0" after ClientFailedArea, and null
    /// until one of them runs.
    /// </summary>
    private string bIsWin = null;
    private UIBattleHeroStartInfo UIHeroStart = null;

    /// <summary>
    /// Rates are compared out of 1000 and the seconds are the centre of a ±1 second retarget
    /// interval. Init replaces these defaults whenever the Utility.Game values are positive.
    /// </summary>
    private int MeleeChangeRate = 330;
    private int RangeChangeRate = 160;
    private float MeleeChangedSeconds = 7;
    private float RangeChangedSeconds = 5;

    /// <summary>
    /// Parallel to MyUnits and Enemies but limited to heroes made in this mode, holding the role
    /// and the next-roll time of each.
    /// </summary>
    private List<SUnitInfo> MyUnitsInfo = new List<SUnitInfo>();
    private List<SUnitInfo> EnemysInfo = new List<SUnitInfo>();

    private void Awake()
    {
        Init();
    }

    protected override void Init()
    {
        // Each setting falls back to its built-in default when the configured value is zero or
        // negative.
        MeleeChangeRate = (Utility.Game.BattleHeroMeleeRate > 0) ? Utility.Game.BattleHeroMeleeRate : 330;
        RangeChangeRate = (Utility.Game.BattleHeroRangeRate > 0) ? Utility.Game.BattleHeroRangeRate : 160;
        MeleeChangedSeconds = (Utility.Game.BattleHeroMeleeSeconds > 0) ? Utility.Game.BattleHeroMeleeSeconds : 7;
        RangeChangedSeconds = (Utility.Game.BattleHeroRangeSeconds > 0) ? Utility.Game.BattleHeroRangeSeconds : 5;

        // Resets the static battle statistics so figures from an earlier battle do not carry over.
        GameController.MaxDmgPoint = 0;
        GameController.MaxHealPoint = 0;
        GameController.TotAttackCount = 0;

        HeroEndPtc = (WebProtocol_HeroBattleEnd)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroBattleEnd));
        HeroStartPtc = (WebProtocol_HeroBattleStart)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroBattleStart));

        // HeroStartPtc must already hold the match data here, because it is read without a null
        // check.
        bIsFriendBattle = HeroStartPtc.bIsFriendBattle;

        Unit.ActiveSkillCount = 2;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        Singleton<UnitInfoHUDManager>.instance.Dummy();
        Singleton<UnitDamageHUDManager>.instance.Dummy();

        InitEffect();

        // Index 0 and 1 hold one global skill cooldown slot per team; both start out ready at the
        // current time.
        GlobalCoolDownEndTime = new float[2];
        GlobalCoolDownEndTime[0] = Time.time;
        GlobalCoolDownEndTime[1] = Time.time;
        GlobalCoolTime = new float[2];
        GlobalCoolTime[0] = 0.0f;
        GlobalCoolTime[1] = 0.0f;

        // Spawn points must exist before allies and enemies are created, since both look up start
        // points through FindPlayerStartPoint.
        InitSpawnPoints();
        InitUnits();

        CurrentArea = 1;
        // UnitIndex is reset after the allies have been created, so enemy unit indices count up
        // from 0 again.
        UnitIndex = 0;

        // A negative index means no spawn data has been chosen yet, so the first entry is
        // selected.
        if (Singleton<SpawnManager>.instance.iCurrentIndex < 0)
            Singleton<SpawnManager>.instance.SetSpawnData(0);

        InitEnemies();

        cameraMover = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraMover>();
        triggers = GameObject.FindGameObjectsWithTag("AreaTrigger");

        // Loads the screen-transition overlay, parents it to the UI camera and points its anchor
        // at that camera.
        GameObject screenChangerAnchor = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Anchor_ChangeScreen"), Vector3.zero, Quaternion.identity);
        GameObject uiCameraObject = GameObject.Find("UICamera");
        screenChangerAnchor.transform.parent = uiCameraObject.transform;
        screenChangerAnchor.transform.localScale = Vector3.one;

        UIAnchor anchor = screenChangerAnchor.GetComponent<UIAnchor>();
        anchor.uiCamera = uiCameraObject.GetComponent<Camera>();

        screenChanger = screenChangerAnchor.GetComponentInChildren<ScreenChanger>();

        InitBattleMessage();
    }

    protected override void InitBattleMessage()
    {
        Transform UIMsgCameraTransform = GameObject.FindGameObjectWithTag("UIMsgCamera").transform;
        Transform BattleMsgNormalAnchor = UIMsgCameraTransform.FindChild("BattleMsgNormalAnchor");

        UIBattleMessage = BattleMsgNormalAnchor.FindChild("PN_BattleMsg").GetComponent<UIBattleMsg_Base>();
        UIBattleMessage.InitUI();

        // Switches the shared battle message panel into hero mode and keeps the result panel it
        // returns for NetworkCallback_EndStoryMode.
        UIBattleResult = UIBattleMessage.InitHeroBattleMode();

        GameObject heroStart = (GameObject)Instantiate(Resources.Load("Prefabs/UI/PnBattleHeroStart"), Vector3.zero, Quaternion.identity);
        heroStart.transform.parent = BattleMsgNormalAnchor;
        heroStart.transform.localPosition = new Vector3(800, 20, 0);
        heroStart.transform.localScale = Vector3.one;
        // Scales the intro panel for aspect ratios wider than 16:9. At 1920x1080 resolutionScale
        // is 2.4 and localscale is 1920/1920 = 1. At 2400x1080 localscale is 2400/1920 = 1.25.
        float resolutionScale = Screen.height / 450.0f;
        float localscale = Screen.width / (800 * resolutionScale);

        Vector3 scale = heroStart.transform.localScale;
        scale *= localscale;
        heroStart.transform.localScale = scale;

        UIHeroStart = heroStart.GetComponent<UIBattleHeroStartInfo>();
        UIHeroStart.InitUI(this,UIBattleMessage);

        UISprite heroModeInfoSprite = GameObject.Find("SP_BattleMapNameBG").GetComponent<UISprite>();
        UILabel lbHeroModeInfo = heroModeInfoSprite.transform.FindChild("LB_BattleMapName").GetComponent<UILabel>();
        // Shows "player VS enemy" in NGUI colour tags, using the account nickname and the opponent
        // nickname from the start protocol.
        lbHeroModeInfo.text = string.Format("[87FF00]{0}[FF0000]  VS  [FF7900]{1}", Singleton<AccountInfo>.instance.Account.NickName, HeroStartPtc.EnemyNickName);

        // Sizes the background to the scaled label width plus 47 pixels: 230 cancels out of the
        // formula. A label 300 wide at scale 1 gives 312, then margin 82, then width 347.
        float labelWidth = lbHeroModeInfo.width * lbHeroModeInfo.gameObject.transform.localScale.x + 12;
        float margin = labelWidth - 230;
        heroModeInfoSprite.width = Mathf.CeilToInt(230 + margin + 35);

        GameObject gobjUICamera = GameObject.FindGameObjectWithTag("UICamera");
        // The timer panel and its cached label and sprite are created only when an object tagged
        // UICamera exists.
        if (gobjUICamera != null)
        {
            GameObject gobjTimerAnchor = gobjUICamera.transform.FindChild("Anchor_Top").gameObject;

            GameObject BattleTimer = (GameObject)Instantiate(Resources.Load("Prefabs/UI/PnBattleTimer"), Vector3.zero, Quaternion.identity);
            BattleTimer.transform.parent = gobjTimerAnchor.transform;
            BattleTimer.transform.localPosition = new Vector3(0, -25, 0);
            BattleTimer.transform.localScale = Vector3.one;

            this.LbTimer = BattleTimer.transform.FindChild("LbTimer").GetComponent<UILabel>();
            this.SpTimer = BattleTimer.transform.FindChild("SpTimer").GetComponent<UISprite>();
        }
    }

    /// <summary>
    /// Countdown coroutine that starts at TotalMinutes and ticks once per second. The first tick
    /// subtracts before drawing, so the first display is 04:59 with a fill of 299/300. A second
    /// start is ignored while bStartCount is already true.
    /// </summary>
    private IEnumerator UpdateTime()
    {
        if (bStartCount == true)
        {
            yield break;
        }

        this.RemainTime = new TimeSpan(0, TotalMinutes, 0);
        bStartCount = true;

        while (true)
        {
            // Clearing bStartCount stops the countdown early, as on a win or when all allies die.
            if (bStartCount == false)
            {
                yield break;
            }

            // After the tick that reaches 00:00, the next pass redraws zero and ends the loop.
            // bStartCount stays true, and that lets UpdateAilveUnits see the timeout.
            if (this.RemainTime <= TimeSpan.Zero)
            {
                this.LbTimer.text = "00:00";

                this.SpTimer.fillAmount = 0.0f;
                break;
            }
            else
            {
                this.RemainTime = this.RemainTime.Subtract(new TimeSpan(0, 0, 1));
                this.LbTimer.text = string.Format("{0:00}:{1:00}", this.RemainTime.Minutes, this.RemainTime.Seconds);

                this.SpTimer.fillAmount = (float)this.RemainTime.TotalSeconds / (float)(TotalMinutes * 60);
            }

            yield return new WaitForSeconds(1f);
        }
    }

    public override string GetVS_UID()
    {
        return HeroStartPtc.enemyUserUID;
    }


    protected override void InitUnits()
    {
        InitUnitsByDeck();
    }

    /// <summary>
    /// Creates one enemy per occupied slot of the start protocol. Support_Heal, Summon and
    /// Support_Mix classes get Unit_Healer, and all other classes get Unit. Enemies go on team 1 in
    /// area 1. bExistHeros must be at least as long as EnemyHerosInfo.
    /// </summary>
    protected override void InitEnemies()
    {
        if (HeroStartPtc != null)
        {
            for (int i = 0; i < HeroStartPtc.EnemyHerosInfo.Length; i++)
            {
                if (HeroStartPtc.bExistHeros[i] == false)
                    continue;

                HeroInfo info = HeroStartPtc.EnemyHerosInfo[i];

                GameObject unit = Instantiate(UnitPrefab) as GameObject;
                unit.name = "Enemy" + i;

                ResCreature res = ResouceManager.instance.GetRes(info.ResID);

                Unit controller = null;

                // Healer-type classes need the Unit_Healer controller; everything else uses the
                // base Unit.
                if (res.Class == ResCreature.eClassType.Support_Heal || res.Class == ResCreature.eClassType.Summon || res.Class == ResCreature.eClassType.Support_Mix)
                {
                    controller = unit.AddComponent<Unit_Healer>();
                }
                else
                {
                    controller = unit.AddComponent<Unit>();
                }

                SpawnPoint points = FindPlayerStartPoint(i, 1);
                controller.Init(UnitIndex++, info.ResID, info.Level, info.Grade, info.Enchant, 1, 1, points.Index, points.gameObject.transform.position, points.gameObject.transform.rotation, this);

                ListUnits.Add(controller);
                Enemies.Add(controller);

                SUnitInfo.EType Type;
                if (controller.ClassType == ResCreature.eClassType.Melee_Deal || controller.ClassType == ResCreature.eClassType.Melee_Raid)
                {
                    Type = SUnitInfo.EType.Attacker;
                }
                else if (controller.ClassType == ResCreature.eClassType.Ranged_Explosion || controller.ClassType == ResCreature.eClassType.Ranged_Magic || controller.ClassType == ResCreature.eClassType.Ranged_Piercing)
                {
                    Type = SUnitInfo.EType.Ranger;
                }
                else
                {
                    Type = SUnitInfo.EType.None;
                }
                // The next-roll time of 0 makes the enemy eligible on the first pass of
                // SetEnemyUnitsTarget.
                EnemysInfo.Add(new SUnitInfo(controller, 0, Type));

                // Enemies get both hero-battle auto skills; allies built in InitUnitsByDeck get
                // only this first one. Each skill sits on its own inactive GameObject and is
                // reached through the unit's AutoSkills list.
                ResSkill res_skill = ResouceManager.instance.GetResSkill(35032); //global
                if (res_skill != null)
                {
                    GameObject skillObject = new GameObject("Skill_Herobattle_all");
                    Skill skillController = skillObject.AddComponent(res_skill.ClassName) as Skill;

                    skillController.Init(res_skill, string.Empty, controller, this);
                    controller.AutoSkills.Add(skillController);

                    skillController.gameObject.SetActive(false);
                }

                res_skill = ResouceManager.instance.GetResSkill(35031); //ai
                if (res_skill != null)
                {
                    GameObject skillObject = new GameObject("Skill_Herobattle_ai");
                    Skill skillController = skillObject.AddComponent(res_skill.ClassName) as Skill;

                    skillController.Init(res_skill, string.Empty, controller, this);
                    controller.AutoSkills.Add(skillController);

                    skillController.gameObject.SetActive(false);
                }

                // Spawn runs after the skills are attached, and SetHeroInfo is applied last.
                controller.Spawn();

                controller.SetHeroInfo(info);
            }

            // Empties the protocol's enemy slots so that this enemy data is used for one battle
            // only.
            for (int i = 0; i < HeroStartPtc.EnemyHerosInfo.Length; i++)
            {
                HeroStartPtc.bExistHeros[i] = false;
                HeroStartPtc.EnemyHerosInfo[i] = null;
            }
        }
    }

    /// <summary>
    /// Fills up to four ally slots from the account's ally deck and skips empty slots. Each hero is
    /// placed at its team-0 start point and gets that point's area index.
    /// </summary>
    protected override void InitUnitsByDeck()
    {
        for (int i = 0; i < 4; ++i)
        {
            HeroInfo info = Singleton<AccountInfo>.instance.GetHero((int)Unit.ETeam.Ally, i);
            if (info == null)
                continue;

            GameObject unit = Instantiate(UnitPrefab) as GameObject;
            unit.name = "MyUnit_" + i;

            Unit controller = null;

            ResCreature res = ResouceManager.instance.GetRes(info.ResID);
            if (res.Class == ResCreature.eClassType.Support_Heal || res.Class == ResCreature.eClassType.Summon || res.Class == ResCreature.eClassType.Support_Mix)
            {
                controller = unit.AddComponent<Unit_Healer>();
            }
            else
            {
                controller = unit.AddComponent<Unit>();
            }

            SpawnPoint watiPoint = FindPlayerStartPoint(i, 0);

            // Records the deck slot on the unit, which matches the slot index used to choose the
            // start point.
            controller.PlayerStartSlot = i;
            controller.Init(UnitIndex++, info.ResID, info.Level, info.Grade, info.Enchant, 0, watiPoint.AreaIndex, watiPoint.Index, watiPoint.gameObject.transform.position, watiPoint.gameObject.transform.rotation, this);

            ListUnits.Add(controller);
            MyUnits.Add(controller);

            SUnitInfo.EType Type;
            if (controller.ClassType == ResCreature.eClassType.Melee_Deal || controller.ClassType == ResCreature.eClassType.Melee_Raid)
            {
                Type = SUnitInfo.EType.Attacker;
            }
            else if (controller.ClassType == ResCreature.eClassType.Ranged_Explosion || controller.ClassType == ResCreature.eClassType.Ranged_Magic || controller.ClassType == ResCreature.eClassType.Ranged_Piercing)
            {
                Type = SUnitInfo.EType.Ranger;
            }
            else
            {
                Type = SUnitInfo.EType.None;
            }
            MyUnitsInfo.Add(new SUnitInfo(controller, 0, Type));

            ResSkill res_skill = ResouceManager.instance.GetResSkill(35032); //global
            if (res_skill != null)
            {
                GameObject skillObject = new GameObject("Skill_Herobattle_all");
                Skill skillController = skillObject.AddComponent(res_skill.ClassName) as Skill;

                skillController.Init(res_skill, string.Empty, controller, this);
                controller.AutoSkills.Add(skillController);
                skillController.gameObject.SetActive(false);

            }

            controller.Spawn();

            controller.SetHeroInfo(info);
        }
    }

    /// <summary>
    /// Restores each unit's character radius saved in AICtrl.fOldRadius and tells every buffer that
    /// the battle has begun. It then starts the targeting coroutines and checks for a result every
    /// 0.3 seconds.
    /// </summary>
    protected override IEnumerator BattleBegin()
    {
        CurrentAreaBattleStartTime = Time.time;
        CurrentWaveStartTime = Time.time;

        for (int i = 0; i < CurrentAreaUnits.Count; ++i)
        {
            CurrentAreaUnits[i].CharacterCtrl.radius = CurrentAreaUnits[i].AICtrl.fOldRadius;
        }

        for (int i = 0; i < CurrentAreaUnits.Count; ++i)
            for (int j = 0; j < CurrentAreaUnits[i].Buffer.Count; ++j)
            {
                CurrentAreaUnits[i].Buffer[j].StartBattleState(BattleState.BattleBegin);
            }

        StartCoroutine(UpdateUnitTarget());
        StartCoroutine(UpdateRangerUnitTarget());
        while (true)
        {
            if (UpdateAilveUnits() == true)
                break;

            //	유닛의 수와, 몬스터의 수가 0 이될때까지 루프
            WakeUpCurrentAreaUnits();
            yield return new WaitForSeconds(0.3f);
        }
        // Waits one second after a result before BattleEndMsg shows the win or fail message and
        // chooses the next state.
        yield return new WaitForSeconds(1.0f);
        battleState = BattleEndMsg();
    }

    /// <summary>
    /// Waits the six seconds from StartBattleMessage, so the five-minute countdown starts only
    /// after the intro. It then moves the state machine to BattleBegin.
    /// </summary>
    protected override IEnumerator BattleReady()
    {
        float t = StartBattleMessage();
        yield return new WaitForSeconds(t);
        StartCoroutine(UpdateTime());
        HeroStartPtc.enemyItems.Clear();

        battleState = BattleState.BattleBegin;
    }

    /// <summary>
    /// Friendly battles report through the friend-battle protocol and normal hero battles through
    /// HeroEndPtc. Success and failure both go to the same callback, so error codes arrive there.
    /// With no protocol to send, the code calls NetworkCallback_EndStoryMode(0) directly so the
    /// battle still ends.
    /// </summary>
    protected override void RequestStoryModeEnd()
    {
        if (bIsFriendBattle == false)
        {
            if (HeroEndPtc != null)
            {
                HeroEndPtc.isWin = bIsWin;
                HeroEndPtc.MatchUserSeq = HeroStartPtc.enemyUserUID;
                HeroEndPtc.Request(NetworkCallback_EndStoryMode, NetworkCallback_EndStoryMode);
            }
            else
                    NetworkCallback_EndStoryMode(0);
        }
        else
        {
            WebProtocol_FriendBattleEnd ptc = (WebProtocol_FriendBattleEnd)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_FriendBattleEnd));
            if (ptc != null && HeroStartPtc.fInfo != null)
            {
                ptc.type = HeroStartPtc.fInfo.Type;
                ptc.friendUID = HeroStartPtc.fInfo.UID;
                ptc.battleResult = bIsWin;
                ptc.Request(NetworkCallback_EndFriendMode, NetworkCallback_EndFriendMode);
                // Clearing fInfo after the request means a repeated call takes the else branch
                // below instead of sending a second friend report.
                HeroStartPtc.fInfo = null;
            }
            else
                NetworkCallback_EndStoryMode(0);
        }
    }

    /// <summary>
    /// The three listed nonzero codes each open a confirm box with their localized text, and
    /// closing it either returns to the lobby or logs out. Any other nonzero code does nothing
    /// here. Code 0 fills in the result panel and ends the game.
    /// </summary>
    protected override void NetworkCallback_EndStoryMode(int iErrorCode)
    {
        if (iErrorCode == 1087)
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotTimeHeroMode"), MessageBoxCallback_ReturnLobby, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
        else if (iErrorCode == 763)
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorHackNormal"), MessageBoxCallback_Logout, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
        else if (iErrorCode == 1040)
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorHasGetReward"), MessageBoxCallback_ReturnLobby, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
        else if (iErrorCode == 0)
        {
            if (HeroStartPtc != null && HeroEndPtc != null)
            {
                // Passes the start protocol's StartPoint plus 3, together with the server's
                // newPoint, to the result panel.
                UIBattleResult.SetTakeBattlePoint(HeroStartPtc.StartPoint + 3, HeroEndPtc.newPoint);
            }
            UIBattleMessage.EndGame();
        }
    }

    private void MessageBoxCallback_ReturnLobby(bool bResult)
    {
        ReturnLobby();
    }

    /// <summary>
    /// Stops the map music, restores normal time scale so a paused or sped-up battle does not carry
    /// over, clears the object pools and loads scene index 0.
    /// </summary>
    private void MessageBoxCallback_Logout(bool bResult)
    {
        ResMap mapInfo = SceneController.GetMapInfo();
        if (mapInfo != null && mapInfo.MusicName != string.Empty)
        {
            Singleton<MusicManager>.instance.StopMusic(SceneController.GetMapInfo().MusicName);
        }
        Time.timeScale = 1.0f;
        Utility.Game.PoolClear();
        Application.LoadLevel(0);
    }

    /// <summary>
    /// Only a successful friend-battle report shows the end screen; any error code leaves the
    /// screen as it is.
    /// </summary>
    private void NetworkCallback_EndFriendMode(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            UIBattleMessage.EndGame();
        }
    }

    /// <summary>
    /// The hero intro plays for 3 seconds only while CurrentArea is below 2. The six-second wait is
    /// returned in every case.
    /// </summary>
    protected override float StartBattleMessage()
    {
        if (CurrentArea < 2)
        {
            UIHeroStart.PlayHeroBattleInfo(3.0f,bIsFriendBattle);
        }
        return 6.0f;
    }

    /// <summary>
    /// A win leads to BattleEnd and a failure leads to BattleExit, and any other message value
    /// keeps the BattleEnd default. BattleMsg is reset so the same result is not handled twice.
    /// </summary>
    protected override BattleState BattleEndMsg()
    {
        BattleState nextState = BattleState.BattleEnd;

        switch (BattleMsg)
        {
            case EBattleMsgState.AreaClear:
            case EBattleMsgState.WinMap:
                // ClientClearMap sets bIsWin to "1"; ClientClearArea does nothing in this mode.
                ClientClearArea();
                ClientClearMap();
                if (bIsFriendBattle == true)
                    UIBattleMessage.LastWinMesssage(Localization.Get("FriendModeWin"));
                else
                    UIBattleMessage.LastWinMesssage(Localization.Get("HeroModeWin"));
                nextState = BattleState.BattleEnd;
                break;

            case EBattleMsgState.Failed:
                ClientFailedArea();
                if (bIsFriendBattle == true)
                    UIBattleMessage.FailMesssage(Localization.Get("FriendModeFailed"));
                else
                    UIBattleMessage.FailMesssage(Localization.Get("HeroModeFailed"));
                nextState = BattleState.BattleExit;
                break;
        }

        BattleMsg = EBattleMsgState.None;
        return nextState;
    }

    protected override void ClientClearMap()
    {
        bIsWin = "1";
    }

    protected override void ClientClearArea()
    {
    }

    protected override void ClientFailedArea()
    {
        bIsWin = "0";
    }

    /// <summary>
    /// The timeout is checked first, so running out of time counts as a failure even when both
    /// sides still have living units. The enemy wipe is checked before the ally wipe, so if both
    /// sides die in the same poll the result is a win. Returns true once a result is set.
    /// </summary>
    protected override bool UpdateAilveUnits()
    {
        if (bStartCount == true && RemainTime <= TimeSpan.Zero)
        {
            BattleMsg = EBattleMsgState.Failed;
            // Jumps to the last area and records it as cleared, then empties ListUnits.
            CurrentArea = MaxArea;
            ClearArea = CurrentArea;
            ClearWave = CurrentWave;

            ListUnits.Clear();

            return true;
        }

        if (GetAliveUnitNum((int)Unit.ETeam.Enemy) == 0)
        {
            if (CurrentArea == MaxArea && CurrentWave == MaxWave)
            {
                bStartCount = false;
                BattleMsg = EBattleMsgState.WinMap;
            }
            else
                BattleMsg = EBattleMsgState.AreaClear;
            ClearArea = CurrentArea;
            ClearWave = CurrentWave;

            return true;
        }

        if (GetAliveUnitNum((int)Unit.ETeam.Ally) == 0)
        {
            bStartCount = false;
            BattleMsg = EBattleMsgState.Failed;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the living enemy with the lowest GetDefLevel, or null when every enemy is dead. The
    /// comparison is strict, so on a tie the earlier entry wins. With defence levels 5, 3 and 3 it
    /// returns the second enemy.
    /// </summary>
    private Unit FindLowDefEnemies()
    {
        Unit unit = null;

        for (int i = 0; i < EnemysInfo.Count; ++i)
        {
            if (EnemysInfo[i].ut.bIsDied == false)
            {
                if (unit == null)
                {
                    unit = EnemysInfo[i].ut;
                }
                if (unit.GetDefLevel() > EnemysInfo[i].ut.GetDefLevel())
                {
                    unit = EnemysInfo[i].ut;
                }
            }
        }
        return unit;
    }

    /// <summary>
    /// Same selection as FindLowDefEnemies over the ally list: the first living ally with the
    /// lowest GetDefLevel, or null.
    /// </summary>
    private Unit FindLowDefMyUnits()
    {
        Unit unit = null;

        for (int i = 0; i < MyUnitsInfo.Count; ++i)
        {
            if (MyUnitsInfo[i].ut.bIsDied == false)
            {
                if (unit == null)
                {
                    unit = MyUnitsInfo[i].ut;
                }
                if (unit.GetDefLevel() > MyUnitsInfo[i].ut.GetDefLevel())
                {
                    unit = MyUnitsInfo[i].ut;
                }
            }
        }
        return unit;
    }

    /// <summary>
    /// Returns the first unit in CurrentAreaUnits, not the weakest one, that is alive, a creature,
    /// on the given team and at or below fRate of max HP. For example 90/1000 = 0.09 qualifies at
    /// 0.1. Returns null if none matches.
    /// </summary>
    private Unit FindLowHealth(int iTeamindex,float fRate)
    {
        for (int i = 0; i < CurrentAreaUnits.Count; ++i)
        {
            if (CurrentAreaUnits[i].bIsDied == false && CurrentAreaUnits[i].bCreature == true && CurrentAreaUnits[i].GetTeamIndex() == iTeamindex)
            {
                if (CurrentAreaUnits[i].fHP / CurrentAreaUnits[i].GetMaxHP() <= fRate)
                {
                    return CurrentAreaUnits[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Runs the role-based retargeting every 0.3 seconds, enemies first, and stops only once
    /// battleState becomes BattleExit.
    /// </summary>
    private IEnumerator UpdateUnitTarget()
    {
        while (true)
        {
            if (battleState == BattleState.BattleExit)
            {
                yield break;
            }
            SetEnemyUnitsTarget();
            SetMyUnitsTarget();
            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// Returns false while the unit is in Ready, UsingSkill, Freezing, Frozen or Sleeping, so that
    /// forced retargeting leaves those five states alone.
    /// </summary>
    private bool IsCanChangeState(AIController.State state)
    {
        if (state == AIController.State.Ready || state == AIController.State.UsingSkill || state == AIController.State.Freezing || state == AIController.State.Frozen || state == AIController.State.Sleeping)
        {
            return false;
        }
        return true;
    }

    private void SetMyUnitsTarget()
    {
        for (int i = 0; i < MyUnitsInfo.Count; ++i)
        {
            if (MyUnitsInfo[i].type == SUnitInfo.EType.None)
                continue;

            if (MyUnitsInfo[i].ut.bIsDied == true || IsCanChangeState(MyUnitsInfo[i].ut.AICtrl.state) == false)
                continue;

            // Once a unit's time is up, the next roll is scheduled whether or not this roll
            // succeeds. With the default 7 seconds, Random.Range picks a float from 6 to 8 seconds
            // ahead.
            if (Time.time > MyUnitsInfo[i].fChangeSec)
            {
                bool bIsChange = false;

                if (MyUnitsInfo[i].type == SUnitInfo.EType.Attacker)
                {
                    MyUnitsInfo[i].fChangeSec = Time.time + UnityEngine.Random.Range(MeleeChangedSeconds - 1, MeleeChangedSeconds + 1);
                    // The roll uses the role's rate out of 1000, so by default melee heroes pass
                    // 330 and rangers 160.
                    bIsChange = Utility.Math.IsInRandom(MeleeChangeRate, 1000);
                }
                else if (MyUnitsInfo[i].type == SUnitInfo.EType.Ranger)
                {
                    MyUnitsInfo[i].fChangeSec = Time.time + UnityEngine.Random.Range(RangeChangedSeconds - 1, RangeChangedSeconds + 1);
                    bIsChange = Utility.Math.IsInRandom(RangeChangeRate, 1000);
                }

                if (bIsChange == true)
                {
                    Unit target = MyUnitsInfo[i].ut.GetTargetUnit();
                    // A unit whose current target is at or below LowHealthRate keeps that target
                    // and does not switch away from a kill.
                    if (target != null && (target.fHP / target.GetMaxHP()) <= LowHealthRate)
                        continue;

                    Unit unit = FindLowDefEnemies();
                    if (unit != null)
                    {
                        // Retargets to the lowest-defence living enemy and forces the chase state
                        // without waiting for the AI's own choice.
                        MyUnitsInfo[i].ut.SetTarget(unit.gameObject);
                        MyUnitsInfo[i].ut.AICtrl.ChangeState(AIController.State.ChaseAndAttackTarget, false);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Mirror of SetMyUnitsTarget for enemy heroes: after the same timed, rate-based roll, they
    /// turn on the lowest-defence living ally.
    /// </summary>
    private void SetEnemyUnitsTarget()
    {
        for (int i = 0; i < EnemysInfo.Count; ++i)
        {
            if (EnemysInfo[i].type == SUnitInfo.EType.None)
                continue;

            if (EnemysInfo[i].ut.bIsDied == true || IsCanChangeState(EnemysInfo[i].ut.AICtrl.state) == false)
                continue;

            if (Time.time > EnemysInfo[i].fChangeSec)
            {
                bool bIsChange = false;

                if (EnemysInfo[i].type == SUnitInfo.EType.Attacker)
                {
                    EnemysInfo[i].fChangeSec = Time.time + UnityEngine.Random.Range(MeleeChangedSeconds - 1, MeleeChangedSeconds + 1);
                    bIsChange = Utility.Math.IsInRandom(MeleeChangeRate, 1000);
                }
                else if (EnemysInfo[i].type == SUnitInfo.EType.Ranger)
                {
                    EnemysInfo[i].fChangeSec = Time.time + UnityEngine.Random.Range(RangeChangedSeconds - 1, RangeChangedSeconds + 1);
                    bIsChange = Utility.Math.IsInRandom(RangeChangeRate, 1000);
                }
                if (bIsChange == true)
                {
                    Unit target = EnemysInfo[i].ut.GetTargetUnit();
                    if (target != null && (target.fHP / target.GetMaxHP()) <= LowHealthRate)
                        continue;


                    Unit unit = FindLowDefMyUnits();
                    if (unit != null)
                    {
                        EnemysInfo[i].ut.SetTarget(unit.gameObject);
                        EnemysInfo[i].ut.AICtrl.ChangeState(AIController.State.ChaseAndAttackTarget, false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Focus-fire loop: every Ranger on each side switches to the first opposing unit at or below
    /// LowHealthRate. Units that are dead, locked in a state or of another role are skipped. It
    /// stops at BattleExit.
    /// </summary>
    private IEnumerator UpdateRangerUnitTarget()
    {
        while (true)
        {
            if (battleState == BattleState.BattleExit)
            {
                yield break;
            }


            Unit LowHealthUnit = FindLowHealth((int)Unit.ETeam.Enemy, LowHealthRate);
            if (LowHealthUnit != null)
            {
                for (int i = 0; i < MyUnitsInfo.Count; ++i)
                {
                    if (MyUnitsInfo[i].type != SUnitInfo.EType.Ranger)
                    {
                        continue;
                    }

                    if (MyUnitsInfo[i].ut.bIsDied == true || IsCanChangeState(MyUnitsInfo[i].ut.AICtrl.state) == false)
                    {
                        continue;
                    }

                    // Reassigns only when the target differs, so a ranger already on that unit
                    // does not have its chase restarted on every pass.
                    if (MyUnitsInfo[i].ut.GetTarget() != LowHealthUnit.gameObject)
                    {
                        MyUnitsInfo[i].ut.SetTarget(LowHealthUnit.gameObject);
                        MyUnitsInfo[i].ut.AICtrl.ChangeState(AIController.State.ChaseAndAttackTarget, false);
                    }
                }
            }

            LowHealthUnit = FindLowHealth((int)Unit.ETeam.Ally, LowHealthRate);
            if (LowHealthUnit != null)
            {
                for (int i = 0; i < EnemysInfo.Count; ++i)
                {
                    if (EnemysInfo[i].type != SUnitInfo.EType.Ranger)
                    {
                        continue;
                    }

                    if (EnemysInfo[i].ut.bIsDied == true || IsCanChangeState(EnemysInfo[i].ut.AICtrl.state) == false)
                    {
                        continue;
                    }

                    if (EnemysInfo[i].ut.GetTarget() != LowHealthUnit.gameObject)
                    {
                        EnemysInfo[i].ut.SetTarget(LowHealthUnit.gameObject);
                        EnemysInfo[i].ut.AICtrl.ChangeState(AIController.State.ChaseAndAttackTarget, false);
                    }
                }
            }
            // The pause between passes reuses LowHealthRate, so the loop runs every 0.1 seconds.
            yield return new WaitForSeconds(LowHealthRate);
        }
    }
}
