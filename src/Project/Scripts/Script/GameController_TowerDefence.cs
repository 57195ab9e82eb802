/*
 * Runs the tower-defence battle, both the normal mode and the guild tower raid selected by
 * bIsGuildTower. Init spawns two tower units and sets the gold ceiling. InitEnemies spawns every
 * area's enemies up front, hidden until their area, wave or spawn time comes. The battle
 * coroutines cycle through ready, begin, end and moving states. Meanwhile Attack adds friendly
 * damage to DamagePoint and UpdateGoldTime raises TimePoint each second. At game end
 * RequestStoryModeEnd fills the end protocol with both values. The guild raid also reports damage
 * dealt to the boss, and its request is sent later from OnClickGuildTowerEnd.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class GameController_TowerDefence : GameController
{
    /// <summary>
    /// Score and gold are kept in these wrapper objects and reached only through the DamagePoint
    /// and TimePoint properties below.
    /// </summary>
    protected CryptoBigDoubleWithString encryptedDamagePoint = new CryptoBigDoubleWithString("TowerDefence_DamagePoint ");
    private CryptoBigFloatWithString encryptedTimePoint = new CryptoBigFloatWithString("TowerDefence_TimePoint");
    /// <summary>
    /// Gold ceiling for the guild tower, used regardless of Utility.Game.DefenceGold.
    /// </summary>
    private const float GUILD_MAX_GOLD = 6000.0f;

    //===============
    private struct STower
    {
        /// <summary>
        /// Groups a tower unit with the diamond mesh at a fixed bone path and its two child
        /// effects, so TowerOff can stop the animation and hide both effects. The constructor's
        /// FindChild lookups assume the tower model has that hierarchy.
        /// </summary>
        public Unit TowerUnit;
        public MeshRenderer Diamond;
        public GameObject[] TowerEff;

        public STower(Unit ut)
        {
            TowerUnit = ut;
            Diamond = ut.Model.transform.FindChild("Bone_Tower/Bone_Diamond/5013_Commontower/Tower_diamond").GetComponent<MeshRenderer>();

            TowerEff = new GameObject[2];
            TowerEff[0] = Diamond.transform.FindChild("Particle01").gameObject;
            TowerEff[1] = Diamond.transform.FindChild("star_ani").gameObject;
        }
    }

    //===============
    private STower[] TowerUnit = new STower[2];

    protected double DamagePoint
    {
        get { return encryptedDamagePoint.value; }
        set
        {
            encryptedDamagePoint.value = value;
        }
    }

    private float TimePoint
    {
        get { return encryptedTimePoint.value; }
        set
        {
            encryptedTimePoint.value = value;
        }
    }

    /// <summary>
    /// Gold added to TimePoint per UpdateGoldTime tick, set in Init to MAXGOLD / 200.
    /// </summary>
    private float TickGold;
    /// <summary>
    /// Read in Init to choose the gold ceiling, so it has to be set before Init runs.
    /// </summary>
    public bool bIsGuildTower = false;
    private PlayerController PC = null;
    private Unit GuildRaidBossUnit = null;  // 보스의 HP처리 위해
    /// <summary>
    /// True when the guild boss already had no HP left on the server. The battle then runs as a
    /// bonus stage with no boss unit tracked.
    /// </summary>
    private bool bGuildRaidBonusStage = false;
    private float MAXGOLD = 6000.0f;

    //==============
    protected override void Init()
    {
        base.Init();

        // TimePoint is reset before the result titles below read it.
        TimePoint = 0;

        // Spawn Tower
        int[] spawnPointIndex = { 5, 6 };
        for (int i = 0; i < TowerUnit.Length; i++)
        {
            GameObject obj = Instantiate(UnitPrefab) as GameObject;
            obj.name = string.Format("Tower_{0}", i);
            SpawnPoint SPoint = FindSpawnPoint(spawnPointIndex[i]);

            Unit Info = obj.AddComponent<Tower>();
            // Towers get a fixed creature index and level 1.0 and are spawned visible immediately.
            Info.Init(UnitIndex++, 11913,
                1.0f, 0, 0, 0,
                SPoint.AreaIndex, SPoint.Index, SPoint.gameObject.transform.position,
                SPoint.gameObject.transform.rotation,
                this,
                0, 0.0f);
            Info.Spawn(true);

            STower tower = new STower(Info);
            TowerUnit[i] = tower;
        }

        DamagePoint = 0;
        UIBattleResult.SetTowerPointTitle(DamagePoint);
        UIBattleResult.SetTowerTimeTitle(TimePoint.ToString());

        PC = (PlayerController)gameObject.GetComponent<PlayerController>();

        // A DefenceGold of zero or less falls back to 6000, and the guild tower overrides it
        // anyway. With 6000, TickGold is 30, so the ceiling is reached after 200 one-second ticks.
        MAXGOLD = Utility.Game.DefenceGold > 0 ? Utility.Game.DefenceGold : 6000;

        if (bIsGuildTower)
        {
            MAXGOLD = GUILD_MAX_GOLD;
        }

        TickGold = MAXGOLD / 200;
    }

    protected override void InitBattleMessage()
    {
        GameObject objCamera = GameObject.FindGameObjectWithTag("UIMsgCamera");
        Transform MsgParent = objCamera.transform.transform.FindChild("BattleMsgNormalAnchor");
        UIBattleMessage = MsgParent.FindChild("PN_BattleMsg").GetComponent<UIBattleMsg_Base>();
        UIBattleMessage.InitUI();
        UIBattleResult = UIBattleMessage.InitTowerDefMode();

        // Tower defence shows no map-name banner.
        GameObject obj = GameObject.Find("SP_BattleMapNameBG");
        obj.SetActive(false);
    }

    protected override void InitEnemies()
    {
        // The loop uses <= MaxArea so the last area's spawn data is included.
        for (int area = 0; area <= MaxArea; area++)
        {
            List<SpawnData> SpawnList = Singleton<SpawnManager>.instance.GetAreaSpawnData(area);

            for (int i = 0; i < SpawnList.Count; i++)
            {
                GameObject obj = Instantiate(UnitPrefab) as GameObject;
                obj.name = "Enemy" + area + i;

                SpawnPoint SPoint = FindSpawnPoint(SpawnList[i].SpawnPointIndex);

                ResCreature res = ResouceManager.instance.GetRes(SpawnList[i].UnitIndex);

                Unit Info = null;
                // Healer, summon and mixed-support classes get Unit_Healer instead of the plain
                // Unit component.
                if (res.Class == ResCreature.eClassType.Support_Heal || res.Class == ResCreature.eClassType.Summon || res.Class == ResCreature.eClassType.Support_Mix)
                {
                    Info = obj.AddComponent<Unit_Healer>();
                }
                else
                {
                    Info = obj.AddComponent<Unit>();
                }

                Info.Init(UnitIndex++, SpawnList[i].UnitIndex,
                    SpawnList[i].UnitLevel, res.Grade, res.Enchant, 1,
                    SpawnList[i].AreaIndex, SpawnList[i].SpawnPointIndex, SPoint.gameObject.transform.position,
                    SPoint.gameObject.transform.rotation,
                    this,
                    SpawnList[i].Wave, SpawnList[i].SpawnTime);

                ListUnits.Add(Info);
                Enemies.Add(Info);

                // Check Boss
                if (bIsGuildTower && res.CharType == ResCreature.eCharacterType.TDBoss)
                {
                    //참조 해뒀다가 Boss Death
                    if (Singleton<AccountInfo>.instance.Guild.GuildBossHP > 0) //서버기준 살려놓고
                    {
                        // The boss takes its max and current HP from the guild's server values, so
                        // the raid resumes at the HP left by earlier attempts.
                        Info.fMaxHP = Singleton<AccountInfo>.instance.Guild.GuildBossMaxHP;
                        Info.fHP = Singleton<AccountInfo>.instance.Guild.GuildBossHP;
                        this.GuildRaidBossUnit = Info;
                    }
                    else
                        this.bGuildRaidBonusStage = true;
                }

                // Enemies for a later area, a later wave or with a spawn delay are spawned hidden.
                // ChangeArea later spawns those of wave 0 with no remaining spawn time.
                if (SpawnList[i].AreaIndex > CurrentArea || SpawnList[i].Wave > 0 || SpawnList[i].SpawnTime > 0)
                {
                    Info.Spawn(false);
                }
                else
                {
                    Info.Spawn(true);
                }
            }
        }
    }

    private IEnumerator UpdateGoldTime()
    {
        // Adds TickGold each second until TimePoint reaches MAXGOLD or the map is won or lost.
        // Mathf.Min keeps the last step from overshooting: 5990 + 30 is held at 6000.
        while (true)
        {
            if (TimePoint >= MAXGOLD)
            {
                TimePoint = MAXGOLD;
                break;
            }

            if (BattleMsg == EBattleMsgState.WinMap || BattleMsg == EBattleMsgState.Failed)
                break;

            TimePoint += TickGold;

            TimePoint = Mathf.Min(MAXGOLD, TimePoint);

            UIBattleResult.SetTowerTimeTitle(TimePoint.ToString());

            yield return new WaitForSeconds(1);
        }
    }

    protected override IEnumerator BattleBegin()
    {
        // The gold timer is started only when entering area 1, so a single timer runs across all
        // areas.
        if (CurrentArea == 1)
        {
            StartCoroutine(UpdateGoldTime());
        }

        // 배틀시간을 계산하기 위함.
        CurrentAreaBattleStartTime = Time.time;
        CurrentWaveStartTime = Time.time;

        AreaTrigger atTempArea = null;
        // Every trigger is moved to the current area, and the last one in the list is passed on to
        // UpdateCurrentAreaEnemies.
        foreach (GameObject t in triggers)
        {
            AreaTrigger at = t.GetComponent<AreaTrigger>();
            at.AreaIndex = CurrentArea;
            vCurretnAreaTriggerPos = at.transform.position;

            atTempArea = at;
        }

        for (int i = 0; i < CurrentAreaUnits.Count; i++)
        {
            for (int j = 0; j < CurrentAreaUnits[i].Buffer.Count; j++)
            {
                CurrentAreaUnits[i].Buffer[j].StartBattleState(BattleState.BattleBegin);
            }
        }

        // 배틀 - 중간 과정..
        while (true)
        {
            // 에어리어 클리어 및 종료 판단
            if (UpdateAilveUnits())
            {
                break;
            }

            // Each 0.3 s pass spawns due enemies and wakes area units, and any tower left in Wait
            // is sent back to FindTarget.
            UpdateCurrentAreaEnemies(atTempArea);
            WakeUpCurrentAreaUnits();

            for (int i = 0; i < TowerUnit.Length; i++)
            {
                if (TowerUnit[i].TowerUnit.AICtrl.state == AIController.State.Wait)
                {
                    TowerUnit[i].TowerUnit.AICtrl.ChangeState(AIController.State.FindTarget, false);
                }
            }
            yield return new WaitForSeconds(0.3f);
        }

        // After the loop ends, one more second passes before BattleEndMsg picks the next state
        // from BattleMsg.
        yield return new WaitForSeconds(1f);

        // 전투 종료
        battleState = BattleEndMsg();
    }

    private void ClearEnemyList()
    {
        ListUnits.Clear();
    }

    protected override bool UpdateAilveUnits()
    {
        // The guild boss check comes first: its death ends the whole map at once, jumping
        // CurrentArea to MaxArea and clearing ListUnits. Team 1 is then checked before team 0, so
        // if both sides are empty the result is a win or area clear.
        if (this.GuildRaidBossUnit != null && this.bGuildRaidBonusStage == false && this.GuildRaidBossUnit.bIsDied == true)
        {
            BattleMsg = EBattleMsgState.WinMap;
            CurrentArea = MaxArea;

            ClearArea = CurrentArea;
            ClearWave = CurrentWave;

            ClearEnemyList();
            return true;
        }

        // 적이 더이상 없다면..
        if (GetAliveUnitNum(1) == 0)
        {
            // 만약 전부 잡은 상황 이면 승리 메세지 송출
            if (CurrentArea == MaxArea && CurrentWave == MaxWave)
            {
                BattleMsg = EBattleMsgState.WinMap;
            }
            else
            {
                BattleMsg = EBattleMsgState.AreaClear;
            }

            ClearArea = CurrentArea;
            ClearWave = CurrentWave;

            return true;
        }

        // 팀이 전부 죽었다면..
        if (GetAliveUnitNum(0) == 0)
        {
            // Losing team 0 counts as failure only while enemies remain, and the towers are then
            // shut down and faded out.
            StartCoroutine(TowerOff());

            // 실패 메세지 송출
            BattleMsg = EBattleMsgState.Failed;
            return true;
        }

        return false;
    }

    protected override void InitSpawnPoints()
    {
        GameObject[] SpawnPoints = GameObject.FindGameObjectsWithTag("SpawnPoint");
        MaxArea = Singleton<SpawnManager>.instance.GetMaxArea();

        for (int i = 0; i < SpawnPoints.Length; i++)
        {
            SpawnPoint sp = SpawnPoints[i].GetComponent<SpawnPoint>();

            if (sp.TeamIndex == 0)
            {
                ListFriendSpawnPoints.Add(sp);
            }
            else
            {
                ListEnemySpawnPoints.Add(sp);
            }

            // Spawn points are deactivated here. MaxArea comes from SpawnManager, not from the
            // points found.
            SpawnPoints[i].SetActive(false); // 전체 씬 준비시 활성화 필요
        }
    }

    protected override IEnumerator BattleMoving()
    {
        // At the last area there is nowhere to move, so the battle exits and every AI controller
        // is told to exit.
        if (CurrentArea == MaxArea)
        {
            battleState = BattleState.BattleExit;
            ChangeStateAIContollers(AIController.State.BattleExit);
            yield break;
        }

        CurrentArea += 1;

        // Enemy spawn points and, after the move, both towers are retagged with the new area
        // index.
        for (int i = 0; i < ListEnemySpawnPoints.Count; i++)
        {
            ListEnemySpawnPoints[i].AreaIndex = CurrentArea;
        }

        ChangeArea(CurrentArea);

        yield return new WaitForSeconds(0.1f);
        battleState = BattleState.BattleBegin;

        CompletedMoveArea();

        for (int i = 0; i < TowerUnit.Length; i++)
        {
            TowerUnit[i].TowerUnit.AreaIndex = CurrentArea;
        }
    }
    private IEnumerator TowerOff()
    {
        // Kills both towers, stops the diamond animation and hides both effects. It then lerps the
        // tint from white to 0.5 grey over 2 s in 0.05 s steps, so at t = 1 s each channel is
        // 0.75. After 2 s the final grey is set and the coroutine ends.
        float MaxTime = 2.0f;
        float StartTime = Time.time;
        Color TintColor = Color.white;
        TintColor.r = TintColor.g = TintColor.b = 0.5f;
        TintColor.a = 1f;


        for (int i = 0; i < TowerUnit.Length; i++)
        {
            TowerUnit[i].TowerUnit.Died();
            TowerUnit[i].Diamond.GetComponent<AnimateTiledTexture>().StopAllCoroutines();
            TowerUnit[i].TowerEff[0].SetActive(false);
            TowerUnit[i].TowerEff[1].SetActive(false);
        }
        while (true)
        {
            float t = Time.time - StartTime;
            if (t > MaxTime)
            {
                for (int i = 0; i < TowerUnit.Length; i++)
                {
                    TowerUnit[i].TowerUnit.GetSkin().SetColor("_TintColor", TintColor);
                }
                yield break;
            }
            for (int i = 0; i < TowerUnit.Length; i++)
            {
                Color InterP = Color.Lerp(Color.white, TintColor, t / MaxTime);
                TowerUnit[i].TowerUnit.GetSkin().SetColor("_TintColor", InterP);
            }

            yield return new WaitForSeconds(0.05f);
        }

    }
    protected override IEnumerator BattleReady()
    {
        float waitTime = StartBattleMessage();

        yield return new WaitForSeconds(waitTime);

        // Towers are set to Ready separately, then the other AI controllers, before moving to
        // BattleBegin.
        for (int i = 0; i < TowerUnit.Length; i++)
        {
            TowerUnit[i].TowerUnit.AICtrl.ChangeState(AIController.State.Ready, false);
        }
        ChangeStateAIContollers(AIController.State.Ready);

        battleState = BattleState.BattleBegin;
    }

    protected override void ChangeArea(int iAreaIndex)
    {
        CurrentArea = iAreaIndex;
        CurrentWave = 0;

        // Get MaxWave of Current Area
        MaxWave = 0;
        // MaxWave is the highest wave among enemies tagged with this area: waves 0, 0, 2 give 2,
        // and an area with no enemies leaves it at 0.
        for (int wave = 0; wave < Enemies.Count; wave++)
        {
            if (Enemies[wave].AreaIndex == CurrentArea && Enemies[wave].Wave > MaxWave)
            {
                MaxWave = Enemies[wave].Wave;
            }
        }

        CurrentAreaUnits.Clear();

        // Living, spawned team-0 units always join the area list. Enemies join only if they belong
        // to this area and wave 0 and have no spawn delay left, and they are spawned here.
        for (int i = 0; i < ListUnits.Count; i++)
        {
            if (ListUnits[i].GetTeamIndex() == 0)
            {
                if (ListUnits[i].bIsDied == true || ListUnits[i].IsSpawned == false)
                    continue;

                CurrentAreaUnits.Add(ListUnits[i]);
            }
            else if (ListUnits[i].AreaIndex == CurrentArea && ListUnits[i].Wave == CurrentWave)
            {
                if (ListUnits[i].ShouldSpawnTime <= 0)
                {
                    ListUnits[i].Spawn(true);
                    CurrentAreaUnits.Add(ListUnits[i]);
                }
            }
        }
    }

    protected override void RequestStoryModeEnd()
    {
        WebProtocol_TowerDefenceEnd infoProtocol = (WebProtocol_TowerDefenceEnd)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TowerDefenceEnd));

        // 여기서 각자의 포인트 정합 요구
        if (bIsGuildTower == false)
        {
            // Normal mode sends the whole-number score and the gold total straight away.
            infoProtocol.bIsGuildTower = false;
            infoProtocol.getPoint = "" + (int)DamagePoint;
            infoProtocol.getGold = TimePoint.ToString();
            infoProtocol.Request(NetworkCallback_EndStoryMode, NetworkCallback_EndStoryMode);
        }
        else
        {
            // In the guild raid the result is shown here and no request is sent;
            // OnClickGuildTowerEnd sends it later.
            UIBattleResult.SetTakeBattlePoint((int)TimePoint, (int)DamagePoint);

            // The boss's HP is clamped at zero before the damage is worked out.
            if ((long)PC.BossUnit.fHP <= 0)
                PC.BossUnit.fHP = 0;

            infoProtocol.bIsGuildTower = true;
            infoProtocol.getPoint = "" + (int)DamagePoint;
            infoProtocol.getGold = TimePoint.ToString();

            if (!bGuildRaidBonusStage)
            {
                // Damage dealt is the server HP at entry minus the remaining HP, never below 0:
                // 10000 - 7500 gives 2500. In a bonus stage no boss damage is set.
                long BossGiveDamage = (long)Singleton<AccountInfo>.instance.Guild.GuildBossHP - (long)PC.BossUnit.fHP;

                if (BossGiveDamage < 0)
                    BossGiveDamage = 0;

                infoProtocol.bossGiveDamage = "" + BossGiveDamage;

            }

            UIBattleMessage.EndGame();
        }
    }

    private bool CheckEndError(int iErrorCode)
    {
        // Code 0 passes. Each listed code shows its own localized confirm box that returns to the
        // lobby, and any other code returns false without a message.
        if (iErrorCode == 0) return true;

        // Error Code
        if (iErrorCode == 1091)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotTimeTowerDefence"),
                                                                      MessageBoxCallback_ReturnLobby, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
        }
        else if (iErrorCode == 893)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotTimeGuildPresent"),
                                                                      MessageBoxCallback_ReturnLobby, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
        }
        else if (iErrorCode == 764 ||
                 iErrorCode == 765)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorHackHeroBattle"),
                                                                        MessageBoxCallback_ReturnLobby, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
        }
        else if (iErrorCode == 913)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorHasGetReward"),
                                                                       MessageBoxCallback_ReturnLobby, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
        }


        return false;
    }

    public void OnClickGuildTowerEnd(bool bRetry)
    {
        // The boss HP left is saved to the account before the end request. IsRetry is 1 for a
        // retry and 0 otherwise.
        Singleton<AccountInfo>.instance.Guild.GuildBossHP = PC.BossUnit.fHP;

        WebProtocol_TowerDefenceEnd infoProtocol = (WebProtocol_TowerDefenceEnd)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TowerDefenceEnd));
        infoProtocol.IsRetry = bRetry ? 1 : 0;
        infoProtocol.Request(NetworkCallback_EndGuildTower, NetworkCallback_EndGuildTower);
    }

    private void NetworkCallback_EndGuildTower(int iErrorCode)
    {
        // On success the guild path goes straight back to the lobby; failures are handled by
        // CheckEndError's message boxes.
        if (CheckEndError(iErrorCode) == false) return;

        if (iErrorCode == 0)
        {
            ReturnLobby();
        }
    }

    protected override void NetworkCallback_EndStoryMode(int iErrorCode)
    {
        if (CheckEndError(iErrorCode) == false) return;

        if (iErrorCode == 0)
        {
            // The normal-mode result panel is filled only after the server accepts the end
            // request.
            UIBattleResult.SetTakeBattlePoint((int)TimePoint, (int)DamagePoint);
            UIBattleMessage.EndGame();
        }
    }

    private void MessageBoxCallback_ReturnLobby(bool bResult)
    {
        ReturnLobby();
    }

    protected override IEnumerator BattleEnd()
    {
        while (true)
        {
            // Targets are cleared, then the coroutine polls every 0.5 s until all AI controllers
            // are in Wait before moving on. The outer loop runs a single time.
            for (int i = 0; i < GetUnitNum(); i++)
            {
                GetUnit(i).UnLockTarget();
                GetUnit(i).SetTarget(null);
            }

            while (CheckStateAIContollers(AIController.State.Wait) == false)
            {
                // A guild boss that dies during this wait ends the battle at once instead of
                // moving to the next area.
                if (this.GuildRaidBossUnit != null && this.bGuildRaidBonusStage == false && this.GuildRaidBossUnit.bIsDied == true)
                {
                    battleState = BattleState.BattleExit;
                    ChangeStateAIContollers(AIController.State.BattleExit);
                    yield break;
                }
                yield return new WaitForSeconds(0.5f);
            }

            battleState = BattleState.BattleMoving;
            yield break;
        }
    }

    protected override BattleState BattleEndMsg()
    {
        // In the guild tower, a win and a failure show the same end text, chosen by whether this
        // is a bonus stage. Only Failed returns BattleExit.
        BattleState battleState = BattleState.BattleEnd;
        switch (BattleMsg)
        {
            case EBattleMsgState.AreaClear:
                {
                    ClientClearArea();

                    battleState = BattleState.BattleEnd;
                }
                break;
            case EBattleMsgState.WinMap:
                {
                    if (bIsGuildTower)
                    {
                        if (bGuildRaidBonusStage)
                            UIBattleMessage.WinMesssage(string.Format(Localization.Get("TowerGuildBonusEnd")));
                        else
                            UIBattleMessage.WinMesssage(string.Format(Localization.Get("TowerGuildEnd")));
                    }
                    else
                        UIBattleMessage.LastWinMesssage(Localization.Get("TowerBattleEnd"));
                    battleState = BattleState.BattleEnd;
                }
                break;
            case EBattleMsgState.Failed:
                {
                    // 실패 메세지 출력
                    ClientFailedArea();
                    if (bIsGuildTower)
                    {
                        if (bGuildRaidBonusStage)
                            UIBattleMessage.WinMesssage(string.Format(Localization.Get("TowerGuildBonusEnd")));
                        else
                            UIBattleMessage.WinMesssage(string.Format(Localization.Get("TowerGuildEnd")));
                    }
                    else
                        UIBattleMessage.FailMesssage(Localization.Get("TowerBattleEnd"));
                    battleState = BattleState.BattleExit;
                }
                break;
        }
        // Clearing BattleMsg keeps the same message from being handled again.
        BattleMsg = GameController.EBattleMsgState.None;
        return battleState;
    }

    protected override void ClientClearMap()
    {
    }

    protected override void ClientClearArea()  // 에어리어 클리어
    {
    }

    protected override void ClientFailedArea() // 실패
    {
    }

    protected override float StartBattleMessage()
    {
        // 처음 시작 한번만 알림.
        if (CurrentArea < 2)
        {
            // The guild raid chooses its start text by whether the boss was already at zero HP on
            // the server.
            if (bIsGuildTower)
            {
                if (bGuildRaidBonusStage)
                    UIBattleMessage.WinMesssage(string.Format(Localization.Get("TowerGuildBonus")));
                else
                    UIBattleMessage.WinMesssage(string.Format(Localization.Get("TowerGuildMsg")));

            }
            else
                UIBattleMessage.WinMesssage(string.Format(Localization.Get("TowerBattleMsg")));
        }
        return 0.2f;
    }

    public override void Attack(Unit Attacker, Unit Victim, Skill sk, float fFrequency = 1f)
    {
        // Once the battle is exiting, hits add no points.
        if (battleState == BattleState.BattleExit) return;

        double CurrentHP = Victim.fHP;

        float BasicDamage = Utility.Game.AAA(this, Attacker, Victim, sk, fFrequency);

        if (Victim.bIsInvincible == true)
            BasicDamage = 0;

        // Only team 0 attackers score, and only up to the victim's HP before the hit: 100 damage
        // on a 40 HP victim adds 40. Invincible victims add nothing.
        if (Attacker.GetTeamIndex() == 0)
        {
            // Over Kill 처리
            if (CurrentHP < BasicDamage)
            {
                DamagePoint += CurrentHP;
            }
            else
            {
                DamagePoint += BasicDamage;
            }
        }
        // 포인트 부여.
        UIBattleResult.SetTowerPointTitle(DamagePoint);
    }

    public override Unit SpawnMyFriend(int iIndex, Unit InOwner, float fDuration)
    {
        // Returns null when the friend list is empty, the index is out of range, or no living
        // owner can be found.
        if (MyFriends.Count == 0)
        {
            return null;
        }
        if (MyFriends.Count <= iIndex)
        {
            return null;
        }

        // A dead or missing owner is replaced by the first living unit in MyUnits.
        if (InOwner == null || InOwner.bIsDied == true)
        {
            InOwner = null;
            for (int i = 0; i < MyUnits.Count; ++i)
            {
                if (MyUnits[i].bIsDied == false)
                {
                    InOwner = MyUnits[i];
                    break;
                }
            }
        }

        if (InOwner == null)
            return null;

        MyFriends[iIndex].Spawn(true);
        MyFriends[iIndex].SetOwner(InOwner);
        MyFriends[iIndex].SetAutoPlay(true);
        MyFriends[iIndex].friendDurationTime = fDuration;


        Vector3 pos = InOwner.GetFeetPosition();
        float FindPositionRadius = 50;
        Vector3 ResultPos = Vector3.zero;
        // The friend is placed at the nearest position found within 50 units of the owner's feet,
        // lifted by 1. If none is found it keeps its position and the effect below plays at the
        // origin.
        if (MyFriends[iIndex].GetNearestPositionTarget(pos, ref ResultPos, FindPositionRadius))
        {
            ResultPos.y += 1;
            MyFriends[iIndex].SetPosition(ResultPos);
        }

        // 중요함, 이거 안하고 하게 되면 AI 상태가 변경 되면서 이쪽으로 다시 들어옴.
        if (MyFriends[iIndex].bIsDied == true)
            FriendRevive(MyFriends[iIndex]);

        AddUnitCurrentArea(MyFriends[iIndex]);

        Effect pEffect = Singleton<EffectPool>.instance.GetEffect(1132, MyFriends[iIndex].gameObject);
        pEffect.PlayEffect(ResultPos);
        return MyFriends[iIndex];
    }


    private void FriendRevive(Unit ut)
    {
        ut.bIsDied = false;
        ut.fHP = ut.GetMaxHP();

        ut.canMove = true;
        ut.bIsFreeze = false;
        ut.bBinding = false;
        ut.bIsDetected = false;
        ut.bIsHidden = false;
        ut.bIsInvincible = false;

        ut.CurrentSkill = null;
        ut.Model.animation.CrossFade("Idle");

        ut.CurrentAnimState = ut.Model.animation["Idle"];

        ut.CharacterCtrl.enabled = true;
        ut.MoveStop();

        ut.DiedTime = 0.0f;
        ut.AICtrl.ChangeState(AIController.State.FindTarget, false);

        for (int i = 0; i < ut.ActiveSkills.Count; ++i)
        {
            if (ut.ActiveSkills[i].gameObject.activeSelf == false)
                ut.ActiveSkills[i].gameObject.SetActive(true);
        }

        for (int i = 0; i < ut.AutoSkills.Count; ++i)
        {
            if (ut.AutoSkills[i].gameObject.activeSelf == false)
                ut.AutoSkills[i].gameObject.SetActive(true);
        }

        for (int i = 0; i < ut.Buffer.Count; i++)
        {
            ut.Buffer[i].Revive(ut);
        }
    }
}
