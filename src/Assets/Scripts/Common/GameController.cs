/*
 * Runs one battle scene from setup to leaving it. Awake builds the spawn-point lists, creates
 * friend-point, deck and enemy units, finds the camera and area triggers, and sets up the fade
 * screen and battle message UI. Start launches BattleRoutine, which runs one coroutine per
 * BattleState, named after the state, until the state becomes BattleExit, and then reports the
 * result to the server. CurrentAreaUnits is the shared working set: ChangeArea rebuilds it, and
 * GetUnit, targeting, area attacks and the AI state helpers all iterate it. Enemies are spawned by
 * area, wave and delay, and the party moves from area to area until the last one is cleared or no
 * deck hero is left alive.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



/// <summary>
/// 전체 전투를 관장. (유닛 생성, 구역 이동, 전투 상태 처리 등...)
/// </summary>
public class GameController : MonoBehaviour
{
    /// <summary>
    /// These statics are reset to zero in Init whenever a controller wakes, so they only hold
    /// values for the current battle scene.
    /// </summary>
    public static float MaxDmgPoint = 0;
    public static double MaxHealPoint = 0;
    public static int TotAttackCount = 0;
    public static int TotHealCount = 0;

    // 데이터의 거리 단위 하나가 월드에서의 거리.
    public const float UNIT_TO_POS = 10.0f;

    //---------------------------------------------------------------
    public GameObject UnitPrefab;
    /// <summary>
    /// Objects tagged AreaTrigger, found once in Init. ChangeArea keeps only the trigger whose
    /// AreaIndex equals CurrentArea active.
    /// </summary>
    protected GameObject[] triggers;
    public CameraMover cameraMover;
    /// <summary>
    /// World position of the active area trigger, written by ChangeArea.
    /// </summary>
    public Vector3 vCurretnAreaTriggerPos;

    /// <summary>
    /// InitSpawnPoints sends points with TeamIndex 0 to the friend list and every other TeamIndex
    /// to the enemy list.
    /// </summary>
    public List<SpawnPoint> ListFriendSpawnPoints = new List<SpawnPoint>();
    public List<SpawnPoint> ListEnemySpawnPoints = new List<SpawnPoint>();
    /// <summary>
    /// Every unit this controller creates: deck heroes, friend-point heroes, enemies, summons and
    /// illusions, whether or not they are spawned yet.
    /// </summary>
    public List<Unit> ListUnits = new List<Unit>();

    /// <summary>
    /// Deck heroes only. GetAliveUnitNum(0) counts this list, so friend-point units and summons
    /// never stop a battle from failing.
    /// </summary>
    public List<Unit> MyUnits = new List<Unit>();
    /// <summary>
    /// Every unit with a team index other than 0 created by InitEnemies, Spawn or SpawnIllusion.
    /// </summary>
    public List<Unit> Enemies = new List<Unit>();

    /// <summary>
    /// Both take Time.time. CurrentWaveStartTime is the base that UpdateCurrentAreaEnemies adds
    /// each unit's ShouldSpawnTime to when it times delayed spawns.
    /// </summary>
    public float CurrentAreaBattleStartTime;
    public float CurrentWaveStartTime;


    // beginning of battle 
    public int CurrentArea;
    /// <summary>
    /// Copied from CurrentArea when the area's enemies are all dead. RequestStoryModeEnd sends it
    /// to the server as a string.
    /// </summary>
    protected int ClearArea;
    /// <summary>
    /// ChangeArea sets CurrentWave to 0. UpdateAilveUnits reaches WinMap only in the last area when
    /// CurrentWave equals MaxWave, the highest Wave among that area's enemies.
    /// </summary>
    public int CurrentWave;
    protected int ClearWave;
    public int MaxWave;
    /// <summary>
    /// Highest AreaIndex among the scene's spawn points. InitEnemies loops from area 0 up to and
    /// including this value.
    /// </summary>
    public int MaxArea;
    /// <summary>
    /// Running id handed to Unit.Init and post-incremented for each unit created, in creation
    /// order.
    /// </summary>
    public int UnitIndex;

    /// <summary>
    /// Rebuilt by ChangeArea and extended by AddUnitCurrentArea. GetUnitNum and GetUnit read this
    /// list and not ListUnits.
    /// </summary>
    public List<Unit> CurrentAreaUnits = new List<Unit>();
    /// <summary>
    /// Friend-point heroes, created but not spawned. SpawnMyFriend brings one in by its position in
    /// this list.
    /// </summary>
    public List<Unit> MyFriends = new List<Unit>();

    public Effect_Dragable EffInterface;

    //---------------------------------------------------------------
    protected UIBattleMsg_Base UIBattleMessage = null;

    // screen result
    protected IUIBattleResult UIBattleResult;

    public bool bWon;
    public float BattleStartTime;
    /// <summary>
    /// Update uses this flag to start the fade-in only on the first frame.
    /// </summary>
    protected bool bIsStartedFadeIn;
    protected ScreenChanger screenChanger;
    /// <summary>
    /// UpdateAilveUnits sets this when a side is wiped out. BattleEndMsg reads it and resets it to
    /// None.
    /// </summary>
    public EBattleMsgState BattleMsg;


    /// <summary>
    /// Because Init runs in Awake, all lists and units exist before Start launches the battle
    /// coroutine.
    /// </summary>
    void Awake()
    {
        Init();
    }

    /// <summary>
    /// Order matters here. InitSpawnPoints must run before InitUnits and InitEnemies because both
    /// look up spawn points, and it computes MaxArea, which bounds the area loop in InitEnemies.
    /// </summary>
    protected virtual void Init()
    {
        InitEffect();

        MaxDmgPoint = 0;
        MaxHealPoint = 0;
        TotAttackCount = 0;
        TotHealCount = 0;

        Unit.ActiveSkillCount = 2;
        // Keeps the device screen from dimming or sleeping during battle.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // Reading instance and calling Dummy fetches both HUD manager singletons during Init
        // instead of at first use.
        Singleton<UnitInfoHUDManager>.instance.Dummy();
        Singleton<UnitDamageHUDManager>.instance.Dummy();

        // Index 0 is the friendly team and index 1 the enemy team. Both cooldowns end at the
        // current time, so IsEndGlobalCoolDown turns true as soon as Time.time moves past it.
        GlobalCoolDownEndTime = new float[2];
        GlobalCoolDownEndTime[0] = Time.time;
        GlobalCoolDownEndTime[1] = Time.time;

        GlobalCoolTime = new float[2];
        GlobalCoolTime[0] = 0.0f;
        GlobalCoolTime[1] = 0.0f;


        InitSpawnPoints();
        InitUnits();

        // CurrentArea is set before InitEnemies because that method compares each enemy's area
        // against it to decide which enemies start visible.
        CurrentArea = 1;
        UnitIndex = 0;

        // A negative index means no spawn data set is selected, so data set 1 is loaded before
        // enemies are read from it.
        if (Singleton<SpawnManager>.instance.iCurrentIndex < 0)
        {
            Singleton<SpawnManager>.instance.SetSpawnData(1);
        }

        InitEnemies();

        // Replaces any cameraMover assigned in the inspector with the component on the
        // MainCamera-tagged object.
        cameraMover = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraMover>();
        triggers = GameObject.FindGameObjectsWithTag("AreaTrigger");

        {
            // The screen-change prefab goes under the UI camera. Its local scale is reset after
            // reparenting, and its anchor is bound to that camera. Update later uses the
            // ScreenChanger found inside it to fade in, and ReturnLobby uses it to fade out.
            GameObject _ScreenChanger = (GameObject)Instantiate(Resources.Load("Prefabs/UI/Anchor_ChangeScreen"), Vector3.zero, Quaternion.identity);
            GameObject _uiCameraObj = GameObject.Find("UICamera");

            _ScreenChanger.transform.parent = _uiCameraObj.transform;
            _ScreenChanger.transform.localScale = Vector3.one;

            UIAnchor _uiAnchor = _ScreenChanger.GetComponent<UIAnchor>();
            _uiAnchor.uiCamera = _uiCameraObj.GetComponent<Camera>();

            screenChanger = _ScreenChanger.GetComponentInChildren<ScreenChanger>();
        }

        // Runs last so that subclasses can replace the message setup after all units exist.
        InitBattleMessage();
    }

    protected virtual void InitBattleMessage()
    {
        // 메시지창 팝업
        Transform MsgCamera = GameObject.FindGameObjectWithTag("UIMsgCamera").transform;
        // The message panel is found by path under the UIMsgCamera-tagged camera. InitNormalMode
        // returns the result screen that UIBattleResult stores.
        UIBattleMessage = MsgCamera.transform.FindChild("BattleMsgNormalAnchor/PN_BattleMsg").GetComponent<UIBattleMsg_Base>(); ;

        UIBattleMessage.InitUI();
        UIBattleResult = UIBattleMessage.InitNormalMode();


        UISprite sp_BG = GameObject.Find("SP_BattleMapNameBG").GetComponent<UISprite>();
        UILabel lb_MapName = sp_BG.transform.FindChild("LB_BattleMapName").GetComponent<UILabel>();

        ResMap mapInfo = SceneController.GetMapInfo();
        lb_MapName.text = mapInfo.MapName;

        // Sizes the map-name background to the label. For example, a label 200 wide at scale 1
        // gives lbWidth 212 and dif -18, so the width is ceil(230 - 18 + 35) = 247. The 230 terms
        // cancel, so the result is always lbWidth + 35.
        float lbWidth = lb_MapName.width * lb_MapName.gameObject.transform.localScale.x + 12;
        float dif = lbWidth - 230.0f;
        sp_BG.width = Mathf.CeilToInt(230.0f + (dif) + 35.0f);
    }

    /// <summary>
    /// Returns an empty string in this class. Subclasses can override it.
    /// </summary>
    public virtual string GetVS_UID()
    {
        return string.Empty;
    }

    //--------------------------------------------------------------------
    protected void InitEffect()
    {
        // Attaches the effect camera, creates the draggable interface effect object, and preloads
        // pooled effects that battle UI and buffs use right away.
        Singleton<UIEffectManager>.instance.AttachCamera();

        GameObject objNew = new GameObject("Eff_Interface");

        EffInterface = objNew.AddComponent<Effect_Dragable>();
        EffInterface.init();
        Singleton<EffectPool>.instance.ForcePrecache(1037, 4);

        // 스킬아이콘 눌러줄때 Active_SquareWave
        Singleton<EffectPool>.instance.ForcePrecache(1, 5);

        // 스킬아이콘이 Active상태일때 Active_Light_Circle
        Singleton<EffectPool>.instance.ForcePrecache(3, 5);

        // 버프 갱신 탈착 Buff_GainLose
        Singleton<EffectPool>.instance.ForcePrecache(1015, 5);
        // 버프 공용 리스트 Buff_Bar
        Singleton<EffectPool>.instance.ForcePrecache(1023, 5);
    }

    //--------------------------------------------------------------------
    // 적 초기화.
    protected virtual void InitEnemies()
    {
        // The area loop is inclusive, so spawn data for area 0 and for MaxArea are both read.
        for (int iIndex = 0; iIndex <= MaxArea; iIndex++)
        {
            List<SpawnData> list = Singleton<SpawnManager>.instance.GetAreaSpawnData(iIndex);
            for (int i = 0; i < list.Count; i++)
            {
                GameObject gObj = (GameObject)Instantiate(UnitPrefab);
                // The area and slot numbers are joined as text, so area 1 with unit 2 gives
                // "Enemy12".
                gObj.name = "Enemy" + iIndex + i;
                SpawnPoint sp = FindSpawnPoint(list[i].SpawnPointIndex);

                // Support_Heal, Summon and Support_Mix classes get a Unit_Healer component. Every
                // other class gets a plain Unit.
                ResCreature res = ResouceManager.instance.GetRes(list[i].UnitIndex);

                Unit ut;
                //보조(힐)
                if (res.Class == ResCreature.eClassType.Support_Heal
                    || res.Class == ResCreature.eClassType.Summon
                    || res.Class == ResCreature.eClassType.Support_Mix)
                {
                    ut = gObj.AddComponent<Unit_Healer>();
                }
                else
                {
                    ut = gObj.AddComponent<Unit>();
                }

                // The team index here is 1. Position and rotation come from the spawn point named
                // by the data's SpawnPointIndex.
                ut.Init(UnitIndex++, list[i].UnitIndex
                    , list[i].UnitLevel
                    , res.Grade
                    , res.Enchant
                    , 1, list[i].AreaIndex, list[i].SpawnPointIndex
                    , sp.gameObject.transform.position, sp.gameObject.transform.rotation, this
                    , list[i].Wave, list[i].SpawnTime);

                ListUnits.Add(ut);
                Enemies.Add(ut);

                // A unit starts unspawned if it belongs to a later area, a later wave or has a
                // spawn delay. For example, area 2 with CurrentArea 1, or wave 1, or SpawnTime 3
                // all give Spawn(false). Area 1, wave 0, time 0 gives Spawn(true). ChangeArea and
                // UpdateCurrentAreaEnemies spawn the rest later.
                if ((list[i].AreaIndex > CurrentArea) || (list[i].Wave > 0) || (list[i].SpawnTime > 0))
                {
                    ut.Spawn(false);
                }
                else
                {
                    ut.Spawn(true);
                }
            }
        }

    }

    //--------------------------------------------------------------------
    // 스폰 포인트 초기화.
    protected virtual void InitSpawnPoints()
    {
        // MaxArea is rebuilt as the largest AreaIndex found. Each point object is deactivated
        // after it is read, but it stays in its list for the lookups below.
        GameObject[] spawnObjets = GameObject.FindGameObjectsWithTag("SpawnPoint");
        MaxArea = 0;
        for (int i = 0; i < spawnObjets.Length; i++)
        {
            SpawnPoint sp = spawnObjets[i].GetComponent<SpawnPoint>();
            if (sp.TeamIndex == 0)
            {
                ListFriendSpawnPoints.Add(sp);
            }
            else
            {
                ListEnemySpawnPoints.Add(sp);
            }
            spawnObjets[i].SetActive(false);


            // 최대 구역 수 체크
            if (sp.AreaIndex > MaxArea)
            {
                MaxArea = sp.AreaIndex;
            }
        }
    }

    /// <summary>
    /// Called after a move finishes. It stamps CurrentArea on every living unit whose team is not
    /// 1, so area-filtered checks such as FindBestTarget treat them as present in the new area.
    /// </summary>
    protected void CompletedMoveArea()
    {
        for (int i = 0; i < ListUnits.Count; i++)
        {
            if (ListUnits[i].bIsDied || ListUnits[i].GetTeamIndex() == 1)
            {
                continue;
            }
            ListUnits[i].AreaIndex = CurrentArea;
        }
    }
    // 영역을 바꾼다.
    protected virtual void ChangeArea(int iAreaIndex)
    {
        // Resets the wave to 0 and recomputes MaxWave from the enemies whose AreaIndex matches the
        // new area.
        CurrentArea = iAreaIndex;
        CurrentWave = 0;
        MaxWave = 0;

        for (int i = 0; i < Enemies.Count; i++)
        {
            if (Enemies[i].AreaIndex == CurrentArea)
            {
                if (Enemies[i].Wave > MaxWave)
                {
                    MaxWave = Enemies[i].Wave;
                }
            }
        }

        // The list is rebuilt from scratch. It gets every living, already spawned team-0 unit,
        // whatever its area.
        CurrentAreaUnits.Clear();
        for (int i = 0; i < ListUnits.Count; i++)
        {
            if (ListUnits[i].GetTeamIndex() == 0)
            {
                if (ListUnits[i].bIsDied)
                {
                    continue;
                }

                if (ListUnits[i].IsSpawned == false)
                {
                    continue;
                }
                CurrentAreaUnits.Add(ListUnits[i]);
            }
            else
            {
                // From the other teams, only units of this area in wave 0 with no spawn delay are
                // spawned and added now. Later waves and delayed units are left to
                // UpdateCurrentAreaEnemies.
                if ((ListUnits[i].AreaIndex == CurrentArea) &&
                    (ListUnits[i].Wave == CurrentWave) &&
                    (ListUnits[i].ShouldSpawnTime <= 0.0f))
                {
                    ListUnits[i].Spawn(true);
                    CurrentAreaUnits.Add(ListUnits[i]);
                }
            }
        }

        // Only the current area's trigger stays active, and its position is kept for later use.
        for (int i = 0; i < triggers.Length; i++)
        {
            if (triggers[i].GetComponent<AreaTrigger>().AreaIndex == CurrentArea)
            {
                triggers[i].SetActive(true);
                vCurretnAreaTriggerPos = triggers[i].transform.position;
            }
            else
            {
                triggers[i].SetActive(false);
            }
        }
    }

    //--------------------------------------------------------------------
    // 영역에 유닛 추가.
    public bool AddUnitCurrentArea(Unit ut)
    {
        // Linear reference check. It returns false without adding when the unit is already listed,
        // so callers can call it without checking first.
        for (int i = 0; i < CurrentAreaUnits.Count; i++)
        {
            if (CurrentAreaUnits[i] == ut)
            {
                return false;
            }
        }

        CurrentAreaUnits.Add(ut);

        return true;
    }

    //--------------------------------------------------------------------
    public int GetUnitNum()
    {
        // Counts and indexes CurrentAreaUnits, not ListUnits. GetUnit does no range check.
        return CurrentAreaUnits.Count;
    }

    public Unit GetUnit(int i)
    {
        return CurrentAreaUnits[i];
    }

    //--------------------------------------------------------------------
    public Vector3 GetNextAreaPositionByClass(Unit ut)
    {
        // Defense-class units go 12 units forward of the slot-0 path point in the current area.
        // All other classes go 12 units behind the slot-3 point. The result adds the point's
        // localPosition to its world forward vector, and it is Vector3.zero when no point is
        // found.
        if (ut.ClassType == ResCreature.eClassType.Defense)
        {
            SpawnPoint sp = FindSpawnPointAreaBySlot(CurrentArea, 0);
            if (sp != null)
            {

                Vector3 PosLocal = (sp.gameObject.transform.localPosition + sp.gameObject.transform.forward * 12.0f);
                return PosLocal;
            }
        }
        else
        {
            SpawnPoint sp = FindSpawnPointAreaBySlot(CurrentArea, 3);

            if (sp != null)
            {
                Vector3 PosLocal = (sp.gameObject.transform.localPosition + sp.gameObject.transform.forward * -12.0f);
                return PosLocal;
            }
        }

        return Vector3.zero;
    }

    //--------------------------------------------------------------------
    public SpawnPoint FindSpawnPointAreaBySlot(int AreaIndex, int iSlot)
    {
        // Starts from the friendly player start point for the slot and follows the NextMoveIndex
        // chain until it reaches a point whose AreaIndex matches. The start point itself is never
        // tested. It returns null if the start point or any link in the chain is missing.
        SpawnPoint sp = FindPlayerStartPoint(iSlot);

        if (sp == null)
        {
            return null;
        }

        while (true)
        {
            sp = FindSpawnPoint(sp.NextMoveIndex);
            if (sp == null)
            {
                return null;
            }

            if (sp.AreaIndex == AreaIndex)
            {
                return sp;
            }
        }
    }


    //--------------------------------------------------------------------
    public SpawnPoint FindPlayerStartPoint(int iSlot, int InTeamIndex = 0)
    {
        // Team 0 searches the friend list. Any other team searches the enemy list. Only points
        // flagged bIsPlayerStart are considered, and the first one with a matching slot wins.
        if (InTeamIndex == 0)
        {
            for (int i = 0; i < ListFriendSpawnPoints.Count; i++)
            {
                if (ListFriendSpawnPoints[i].bIsPlayerStart == false)
                {
                    continue;
                }

                if (ListFriendSpawnPoints[i].SlotInex == iSlot)
                {
                    return ListFriendSpawnPoints[i];
                }
            }
        }
        else
        {
            for (int i = 0; i < ListEnemySpawnPoints.Count; i++)
            {
                if (ListEnemySpawnPoints[i].bIsPlayerStart == false)
                {
                    continue;
                }

                if (ListEnemySpawnPoints[i].SlotInex == iSlot)
                {
                    return ListEnemySpawnPoints[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// The friend list is searched first, so if both lists hold the same Index, the friendly point
    /// is returned.
    /// </summary>
    public SpawnPoint FindSpawnPoint(int iIndex)
    {
        for (int i = 0; i < ListFriendSpawnPoints.Count; i++)
        {
            if (ListFriendSpawnPoints[i].Index == iIndex)
            {
                return ListFriendSpawnPoints[i];
            }
        }

        for (int i = 0; i < ListEnemySpawnPoints.Count; i++)
        {
            if (ListEnemySpawnPoints[i].Index == iIndex)
            {
                return ListEnemySpawnPoints[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Same lookup as above, but limited to one team's list: team 0 means friends and any other
    /// value means enemies.
    /// </summary>
    public SpawnPoint FindSpawnPoint(int iTeamIndex, int iIndex)
    {
        if (iTeamIndex == 0)
        {
            for (int i = 0; i < ListFriendSpawnPoints.Count; i++)
            {
                if (ListFriendSpawnPoints[i].Index == iIndex)
                {
                    return ListFriendSpawnPoints[i];
                }
            }
        }
        else
        {
            for (int i = 0; i < ListEnemySpawnPoints.Count; i++)
            {
                if (ListEnemySpawnPoints[i].Index == iIndex)
                {
                    return ListEnemySpawnPoints[i];
                }
            }
        }

        return null;
    }

    /// <summary>
    /// 플레이어 포션위치에 플레이어 캐릭터 스폰.
    /// </summary>
    protected virtual void InitUnitsByDeck()
    {
        // Fills deck slots 0 to 3 and skips empty slots. Slot i uses the player start point of
        // slot i. The hero spawns there at once as team 0 and is added to MyUnits.
        for (int i = 0; i < 4; i++)
        {
            HeroInfo hi = Singleton<AccountInfo>.instance.GetHeroInfoFromCurrentDeckSlot(i);
            if (hi == null)
            {
                continue;
            }

            GameObject gObj = (GameObject)Instantiate(UnitPrefab);
            gObj.name = "MyUnit_" + i;
            ResCreature res = ResouceManager.instance.GetRes(hi.ResID);
            Unit ut;
            //보조(힐)
            if ((res.Class == ResCreature.eClassType.Support_Heal) ||
                (res.Class == ResCreature.eClassType.Summon) ||
                (res.Class == ResCreature.eClassType.Support_Mix))
            {
                ut = gObj.AddComponent<Unit_Healer>();
            }
            else
            {
                ut = gObj.AddComponent<Unit>();
            }


            SpawnPoint sp = FindPlayerStartPoint(i);
            // PlayerStartSlot is set before Init so that it holds the deck slot even though
            // MyUnits order skips empty slots.
            ut.PlayerStartSlot = i;
            
            ut.Init(UnitIndex++, hi.ResID, hi.Level
                , hi.Grade
                , hi.Enchant, 0, sp.AreaIndex, sp.Index
                , sp.gameObject.transform.position, sp.gameObject.transform.rotation, this, 0, 0.0f);

            ListUnits.Add(ut);
            MyUnits.Add(ut);
            ut.Spawn(true);
            ut.SetHeroInfo(hi);
        }
    }

    /// <summary>
    /// 우정포인트를 이용하여 플레이어 유닛을 생성한다.
    /// </summary>
    protected virtual void InitMyFriends()
    {
        // Preloads one revive effect per battle friend, the same id SpawnMyFriend plays. Friends
        // with no hero info are skipped, so later friends move down and a MyFriends index can
        // differ from the battleFriends index.
        Singleton<EffectPool>.instance.ForcePrecache(1132, Singleton<AccountInfo>.instance.battleFriends.Count);

        for (int i = 0; i < Singleton<AccountInfo>.instance.battleFriends.Count; i++)
        {
            FriendBattleInfo data = Singleton<AccountInfo>.instance.battleFriends[i];
            HeroInfo hi = data.heroInfo;

            if (hi == null)
            {
                continue;
            }

            GameObject gObj = (GameObject)Instantiate(UnitPrefab);
            gObj.name = "MyFriend_" + i;
            Unit ut;


            ResCreature res = ResouceManager.instance.GetRes(hi.ResID);
            //보조(힐)
            if ((res.Class == ResCreature.eClassType.Support_Heal) ||
                (res.Class == ResCreature.eClassType.Summon) ||
                (res.Class == ResCreature.eClassType.Support_Mix))
            {
                ut = gObj.AddComponent<Unit_Healer>();
            }
            else
            {
                ut = gObj.AddComponent<Unit>();
            }

            // Friend units start at the origin with area 0 and spawn index 0, stay unspawned, and
            // are marked IsFriend = 1. SpawnMyFriend positions them later.
            ut.Init(UnitIndex++, hi.ResID, hi.Level
                , hi.Grade
                , hi.Enchant, 0, 0, 0, Vector3.zero, Quaternion.identity, this, 0, 0.0f);

            ListUnits.Add(ut);
            MyFriends.Add(ut);
            ut.SetFriendInfo(data);
            ut.SetHeroInfo(hi);

            ut.IsFriend = 1;        //우정 포인트 구분.
            ut.Spawn(false);
        }
    }

    /// <summary>
    /// Two entries indexed by team, 0 friendly and 1 enemy. Init reallocates both arrays.
    /// </summary>
    public float[] GlobalCoolDownEndTime = new float[2];
    public float[] GlobalCoolTime = new float[2];


    /// <summary>
    /// Friends are created before deck heroes, so they take the lower UnitIndex values. Deck heroes
    /// are created only when the account reports a valid deck.
    /// </summary>
    protected virtual void InitUnits()
    {
        InitMyFriends();

        if (Singleton<AccountInfo>.instance.IsExistValidDeck() == true)
        {
            InitUnitsByDeck();
        }
    }


    /// <summary>
    /// The A* graph is scanned after Awake has placed all units and spawn points. The routine is
    /// started by name, and the tutorial advances only in area 1 during the Battle or Battle2
    /// steps.
    /// </summary>
    void Start()
    {
        AstarPath.active.Scan();

        battleState = BattleState.BattleWaiting;
        StartCoroutine("BattleRoutine");

        if (CurrentArea == 1 && PopupUI_Tutorial.IsTutorial())
        {
            if (Singleton<AccountInfo>.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.Battle
                || Singleton<AccountInfo>.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.Battle2)
            {
                Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
            }
        }
    }

    /// <summary>
    /// Uses a strict comparison, so the cooldown is still running at exactly the end time. The team
    /// index must be 0 or 1.
    /// </summary>
    public bool IsEndGlobalCoolDown(int iTeamIndex)
    {
        return (Time.time > GlobalCoolDownEndTime[iTeamIndex]);
    }

    /// <summary>
    /// For example, at Time.time 10 with fAddTime 3, the end time becomes 13 and GlobalCoolTime
    /// holds 3, the full length, which UI code can compare with the end time.
    /// </summary>
    public void SetGlobalCoolDownEndTime(int iTeamIndex, float fAddTime)
    {
        GlobalCoolDownEndTime[iTeamIndex] = Time.time + fAddTime;
        GlobalCoolTime[iTeamIndex] = fAddTime;
    }
    public float GetGlobalCoolTime(int iTeamIndex)
    {
        return GlobalCoolTime[iTeamIndex];
    }

    public float GetGlobalCoolDownEndTime(int iTeamIndex)
    {
        return GlobalCoolDownEndTime[iTeamIndex];
    }

    /// <summary>
    /// 전투 UI에 로비가 버튼.
    /// </summary>
    public void ReturnLobby()
    {
        // Hides the result screen and stops the map music if the map has a name for it. It clears
        // battle friends only when the web client is usable, then fades out over 0.3 seconds, and
        // CompletedFadeOut loads the Loading scene.
        UIBattleResult.HideObject();
        ResMap mapInfo = SceneController.GetMapInfo();
        if (mapInfo != null && mapInfo.MusicName != string.Empty)
        {
            Singleton<MusicManager>.instance.StopMusic(SceneController.GetMapInfo().MusicName, 1.0f);
        }

        if (Singleton<WebClientController>.instance.IsUsable == true)
        {

            Singleton<AccountInfo>.instance.battleFriends.Clear();
        }

        {
            screenChanger.gameObject.SetActive(true);
            screenChanger.FadeOut(0.3f, CompletedFadeOut);
        }
    }

    /// <summary>
    /// Time.timeScale is global and persists across scene loads, so it is set back to 1 before the
    /// pools are cleared and the Loading scene is loaded.
    /// </summary>
    public static void CompletedFadeOut()
    {
        Time.timeScale = 1;
        Utility.Game.PoolClear();
        LoadingController.SetLoadSceneInfo(null);
        Application.LoadLevel("Loading");
    }

    /// <summary>
    /// Passed as both the success and the failure callback. Only error code 0 ends the game.
    /// </summary>
    protected virtual void NetworkCallback_UpdateTutorialStep(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            UIBattleMessage.EndGame();
        }
    }

    /// <summary>
    /// When RequestProtocol returns null, no request was made, so the callback is called directly
    /// with 0 and the game still ends.
    /// </summary>
    protected virtual void RequestTutorialStep()
    {
        WebProtocol protocol = Singleton<WebClientController>.instance.RequestProtocol(
            typeof(WebProtocol_TutorialUpdate),
            NetworkCallback_UpdateTutorialStep,
            NetworkCallback_UpdateTutorialStep);

        if (protocol == null)
        {
            NetworkCallback_UpdateTutorialStep(0);
        }
    }

    /// <summary>
    /// On success, the same protocol object carries the rewards. The first gained hero is shown if
    /// there is one, otherwise the first equipment. A tutorial battle then updates the tutorial
    /// step first, and any other battle ends right away.
    /// </summary>
    protected virtual void NetworkCallback_EndStoryMode(int iErrorCode)
    {
        if (iErrorCode == 0)
        {
            WebProtocol_StoryMode_End protocol
                = (WebProtocol_StoryMode_End)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StoryMode_End));

            if (protocol != null)
            {
                if (protocol.gainedHeroes.Count > 0)
                {
                    HeroInfo hi = Singleton<AccountInfo>.instance.GetHero(protocol.gainedHeroes[0]);
                    UIBattleResult.SetTakeHero(hi);
                }
                else if (protocol.gainedEquipments.Count > 0)
                {
                    EquipmentInfo ei = Singleton<AccountInfo>.instance.GetEquipment(protocol.gainedEquipments[0]);
                    UIBattleResult.SetTakeItem(ei);
                }
            }

            if (PopupUI_Tutorial.IsTutorial())
            {
                RequestTutorialStep();
            }
            else
            {
                UIBattleMessage.EndGame();
            }
        }
    }

    /// <summary>
    /// If the end protocol is not available, the callback runs directly with 0, so the result flow
    /// still completes without a server round trip.
    /// </summary>
    protected virtual void RequestStoryModeEnd()
    {
        WebProtocol_StoryMode_End protocol
             = (WebProtocol_StoryMode_End)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StoryMode_End));

        if (protocol != null)
        {
            protocol.clearArea = ClearArea.ToString();
            protocol.Request(NetworkCallback_EndStoryMode, NetworkCallback_EndStoryMode);
        }
        else
        {
            NetworkCallback_EndStoryMode(0);
        }
    }

    #region 전투 상태.

    /// <summary>
    /// BattleRoutine turns this value into a coroutine name with ToString, so each state name must
    /// match a coroutine method of the same name. Renaming one without the other breaks the lookup.
    /// </summary>
    public BattleState battleState = BattleState.BattleWaiting;

    /// <summary>
    /// Normal flow is BattleWaiting, BattleReady, BattleBegin, BattleEnd, BattleMoving, then back
    /// to BattleReady for the next area. The last area or a failure leads to BattleExit.
    /// </summary>
    public enum BattleState
    {
        PlayerEnter = 0,
        BattleWaiting = 1,
        BattleReady = 2,
        BattleBegin = 3,
        BattleEnd = 4,
        BattleMoving = 5,
        BattleExit = 6,
    }

    public enum EBattleMsgState
    {
        None = 0,
        AreaClear = 1,
        WinMap = 2,
        Failed = 3,
    }

    /// <summary>
    /// Each pass starts the coroutine named after the current state and waits for it to finish.
    /// That coroutine sets battleState before it ends, which picks the next pass. After BattleExit,
    /// it waits 3 seconds before reporting the story mode end.
    /// </summary>
    private IEnumerator BattleRoutine()
    {
        while (battleState != BattleState.BattleExit)
        {
            yield return StartCoroutine(battleState.ToString());
        }

        yield return new WaitForSeconds(3.0f);

        RequestStoryModeEnd();
    }

    //--------------------------------------------------------
    // 전투 데이터 초기화.
    protected virtual IEnumerator BattleWaiting()
    {
        // Sets up area 1, waits 1 second, then finds the area's trigger. The search keeps the last
        // match, and trigger counting is turned on for it.
        bool bLoop = true;
        ChangeArea(CurrentArea);

        yield return new WaitForSeconds(1.0f);

        AreaTrigger at = null;
        for (int i = 0; i < triggers.Length; i++)
        {
            AreaTrigger temp = triggers[i].GetComponent<AreaTrigger>();

            if (temp.AreaIndex == CurrentArea)
            {
                at = temp;
            }
        }
        at.bCheckStart = true;

        // 유닛들이 도착할때까지 대기.
        while (CheckStateAIContollers(AIController.State.Wait, false) == false)
        {
            yield return new WaitForSeconds(0.5F);
        }
        ChangeStateAIContollers(AIController.State.MoveNextArea, 0, false);

        // 이후 배틀 시작 전에 유닛들 차례대로 등장하게함.
        cameraMover.speed = 1.0f;
        yield return new WaitForSeconds(0.1f);

        // The camera starts moving once at least half of the deck heroes have entered the trigger,
        // with a minimum of 1. For example, 4 heroes gives 2, and 1 hero gives 1 instead of 0.
        int iStartCount = MyUnits.Count / 2;
        if (iStartCount == 0)
        {
            iStartCount = 1;
        }

        // Polls every 0.1 seconds. The state turns to BattleReady only after the camera has
        // reached the area and every living current-area unit is back in Wait.
        while (bLoop)
        {
            //현재 구역으로 이동 완료 후 유닛들의 이동이 완료되면 battle state변경
            if (cameraMover.IsReachedTarget(CurrentArea))
            {
                if (CheckStateAIContollers(AIController.State.Wait, false))
                {
                    battleState = BattleState.BattleReady;
                    break;
                }
            }

            if (at.UnitCount >= iStartCount)
            {
                if (cameraMover.NextIndex != CurrentArea)
                {
                    cameraMover.NextIndex = CurrentArea;
                }
            }

            yield return new WaitForSeconds(0.1f);
        }
        // Turns off trigger counting and stamps the new area on the living units before
        // BattleReady begins.
        at.bCheckStart = false;
        CompletedMoveArea();

        yield return null;
    }


    // 전투 시작 대기.
    protected virtual float StartBattleMessage()
    {
        // The start message shows only in areas below 2. The returned 0.2 seconds is the delay
        // BattleReady waits.
        if (CurrentArea < 2)
        {
            UIBattleMessage.WinMesssage(Localization.Get("MissionStart"));
        }

        return 0.2f;
    }

    /// <summary>
    /// After the message delay, every living current-area unit of any team (-1) is set to Ready,
    /// and the battle begins.
    /// </summary>
    protected virtual IEnumerator BattleReady()
    {
        float time = StartBattleMessage();

        yield return new WaitForSeconds(time);

        ChangeStateAIContollers(AIController.State.Ready, -1, false);
        battleState = BattleState.BattleBegin;
    }

    /// <summary>
    /// Linear reference search of CurrentAreaUnits. Unlike IsExistCurrentAreaUnits, it gives dead
    /// units no special treatment.
    /// </summary>
    private bool IsExistCurrentAreaUnit(Unit ut)
    {

        for (int i = 0; i < CurrentAreaUnits.Count; i++)
        {
            if (CurrentAreaUnits[i] == ut)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The first pass counts current-area enemies of the current wave that still matter: unspawned
    /// ones and living spawned ones. When none are left, the wave number goes up and the wave timer
    /// restarts.
    /// </summary>
    protected virtual void UpdateCurrentAreaEnemies(AreaTrigger at)
    {
        Vector3 pos = at.transform.position;

        int iCount = 0;
        for (int i = 0; i < Enemies.Count; i++)
        {
            if (Enemies[i].AreaIndex != CurrentArea)
            {
                continue;
            }

            if (Enemies[i].IsSpawned == true && Enemies[i].bIsDied == true)
            {
                continue;
            }

            if (Enemies[i].Wave != CurrentWave)
            {
                continue;
            }

            iCount++;
        }
        if (iCount == 0)
        {
            CurrentWave++;
            CurrentWaveStartTime = Time.time;
        }

        // The second pass sends each living, active, waiting spawned enemy to the trigger position
        // at its own foot height. It spawns unspawned enemies of the current wave once their delay
        // has passed. For example, a wave started at 20 with ShouldSpawnTime 5 spawns on the first
        // poll at or after 25.
        for (int i = 0; i < Enemies.Count; i++)
        {
            if (Enemies[i].AreaIndex != CurrentArea)
            {
                continue;
            }

            if (Enemies[i].IsSpawned == true)
            {
                if ((Enemies[i].bIsDied == false) &&
                    (Enemies[i].AICtrl.bActiveState == true) &&
                    (Enemies[i].AICtrl.state == AIController.State.Wait))
                {
                    if (at != null)
                    {
                        pos.y = Enemies[i].GetFeetPosition().y;

                        Enemies[i].SetDestination(pos);
                        Enemies[i].AICtrl.ChangeState(AIController.State.MoveToBattleArea, false);
                    }
                }
            }
            else
            {
                if (Enemies[i].Wave == CurrentWave)
                {
                    if (CurrentWaveStartTime + Enemies[i].ShouldSpawnTime <= Time.time)
                    {
                        Enemies[i].Spawn(true);
                    }
                }
            }

        }
    }

    /// <summary>
    /// Applies level-ups and shows gold for the cleared area. ClientClearMap and ClientFailedArea
    /// below are empty hooks for subclasses.
    /// </summary>
    protected virtual void ClientClearArea()
    {
        ClientGainedExp();
        ClientGainedGold();
    }

    protected virtual void ClientClearMap()
    {
    }

    protected virtual void ClientFailedArea()
    {
    }

    /// <summary>
    /// Searches deck heroes that have hero info for a UID match, and returns null if there is none.
    /// </summary>
    private Unit GetMyUnitByUID(string uid)
    {
        for (int i = 0; i < MyUnits.Count; i++)
        {
            if (MyUnits[i].heroInfo == null)
            {
                continue;
            }

            if (MyUnits[i].heroInfo.UID == uid)
            {
                return MyUnits[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Applies the server's level-ups for CurrentArea to the matching deck heroes. It returns
    /// quietly if map info, the start protocol or the list is missing.
    /// </summary>
    private void ClientGainedExp()
    {
        ResMap mapInfo = SceneController.GetMapInfo();
        if (mapInfo == null)
        {
            return;
        }

        WebProtocol_StoryMode_Start protocol =
           (WebProtocol_StoryMode_Start)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StoryMode_Start));

        if (protocol == null)
        {
            return;
        }

        List<LevelUPElement> levelUPList = protocol.GetLevelUPHeroes(CurrentArea);
        if (levelUPList == null)
        {
            return;
        }

        for (int i = 0; i < levelUPList.Count; i++)
        {
            Unit ut = GetMyUnitByUID(levelUPList[i].UID);
            if (ut == null)
            {
                continue;
            }

            ut.LevelUP(levelUPList[i].LevelUP);
        }
    }

    /// <summary>
    /// Without a start protocol, all four values stay zero and zeros are displayed.
    /// </summary>
    private void ClientGainedGold()
    {
        float gold = 0;
        int originalVal = 0;
        int gaiedBuffGold = 0;
        int gaiedCharBuffGold = 0;

        WebProtocol_StoryMode_Start protocol
            = (WebProtocol_StoryMode_Start)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StoryMode_Start));
        if (protocol != null)
        {
            // The index is clamped to the last entry. For example, area 1 reads entry 0, and area
            // 3 with two entries reads entry 1. The gold amount is parsed from text, and the other
            // three values come from numeric arrays.
            int iArrayIndex = Mathf.Min(CurrentArea - 1, protocol.gainedGold.Length - 1);
            gold = float.Parse(protocol.gainedGold[iArrayIndex]);

            originalVal = protocol.OriginalGold[iArrayIndex];
            gaiedBuffGold = (int)(protocol.GaiedBuffGold[iArrayIndex]);
            gaiedCharBuffGold = (int)(protocol.GaiedCharBuffGold[iArrayIndex]);
        }

        UIBattleMessage.DisplayGoldGain((int)gold, originalVal, gaiedBuffGold, gaiedCharBuffGold);
    }

    private void ClientGainedItem()
    {
    }

    /// <summary>
    /// Any current-area unit in Wait is switched to FindTarget. BattleBegin calls this on every
    /// 0.3-second poll, so idle units keep being sent to look for targets.
    /// </summary>
    protected void WakeUpCurrentAreaUnits()
    {
        for (int i = 0; i < CurrentAreaUnits.Count; i++)
        {
            if (CurrentAreaUnits[i].AICtrl.state == AIController.State.Wait)
            {
                CurrentAreaUnits[i].AICtrl.ChangeState(AIController.State.FindTarget);
            }
        }
    }

    /// <summary>
    /// Resets the area and wave timers, takes the first trigger of the current area, and tells
    /// every buff on current-area units that the battle has begun.
    /// </summary>
    protected virtual IEnumerator BattleBegin()
    {
        CurrentAreaBattleStartTime = Time.time;
        CurrentWaveStartTime = Time.time;

        AreaTrigger at = null;
        for (int i = 0; i < triggers.Length; i++)
        {
            AreaTrigger temp = triggers[i].GetComponent<AreaTrigger>();

            if (temp.AreaIndex == CurrentArea)
            {
                at = temp;
                break;
            }
        }

        if (CurrentArea == 1)
        {
            if (PopupUI_Tutorial.IsTutorial())
            {
                if (Singleton<AccountInfo>.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.Battle
                    || Singleton<AccountInfo>.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.Battle2)
                {
                    Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
                }
            }
        }

        for (int i = 0; i < CurrentAreaUnits.Count; i++)
        {
            for (int j = 0; j < CurrentAreaUnits[i].Buffer.Count; j++)
            {
                CurrentAreaUnits[i].Buffer[j].StartBattleState(BattleState.BattleBegin);
            }
        }

        // Polls every 0.3 seconds until one side is wiped out. Then it waits 1 second and lets
        // BattleEndMsg choose the next state.
        while (true)
        {
            if (UpdateAilveUnits() == true)
            {
                break;
            }
            UpdateCurrentAreaEnemies(at);

            WakeUpCurrentAreaUnits();
            yield return new WaitForSeconds(0.3f);
        }
        yield return new WaitForSeconds(1.0f);

        battleState = BattleEndMsg();
    }

    /// <summary>
    /// AreaClear and WinMap both apply the area rewards and lead to BattleEnd. Failed leads
    /// straight to BattleExit, skipping the move. None leaves BattleEnd. The message is always
    /// reset afterwards.
    /// </summary>
    protected virtual BattleState BattleEndMsg()
    {
        BattleState retState = BattleState.BattleEnd;

        switch (BattleMsg)
        {
            case EBattleMsgState.AreaClear:
                ClientClearArea();
                UIBattleMessage.WinMesssage(string.Format(Localization.Get("MissionSuccess"), CurrentArea));
                retState = BattleState.BattleEnd;
                break;
            case EBattleMsgState.WinMap:
                ClientClearArea();
                ClientClearMap();
                UIBattleMessage.LastWinMesssage(Localization.Get("MissionWin"));
                retState = BattleState.BattleEnd;
                break;
            case EBattleMsgState.Failed:
                ClientFailedArea();
                UIBattleMessage.FailMesssage(Localization.Get("MissionFailed"));
                retState = BattleState.BattleExit;
                break;
        }

        BattleMsg = EBattleMsgState.None;
        return retState;
    }

    protected virtual IEnumerator BattleEnd()
    {
        while (true)
        {
            {
                // Every current-area unit drops its target lock and its target, so the AI can
                // settle into Wait.
                for (int i = 0; i < GetUnitNum(); i++)
                {
                    GetUnit(i).UnLockTarget();
                    GetUnit(i).SetTarget(null);
                }
            }


            // Uses realtimeSinceStartup, which time scaling does not affect. After 10 seconds,
            // every living team-0 unit is forced into Wait on each 0.5-second poll.
            float fTime = Time.realtimeSinceStartup;
            while (CheckStateAIContollers(AIController.State.Wait, false) == false)
            {
                if (Time.realtimeSinceStartup - fTime > 10.0f)
                {
                    ChangeStateAIContollers(AIController.State.Wait, 0, false, true);
                }

                // In the last area, living listed units whose AreaIndex is not MaxArea are killed
                // so that the Wait check can pass.
                if (CurrentArea == MaxArea)
                {
                    for (int i = 0; i < GetUnitNum(); i++)
                    {
                        Unit ut = GetUnit(i);
                        if (ut.AreaIndex != MaxArea && ut.bIsDied == false)
                        {
                            ut.Died();
                        }
                    }
                }

                yield return new WaitForSeconds(0.5f);
            }
            // The outer loop runs only once, since this line and the yield break end it on the
            // first pass.
            battleState = BattleState.BattleMoving;
            yield break;
        }
    }

    /// <summary>
    /// A team of -1 means every team. Only units whose died flag equals bIsDied are changed, so by
    /// default only living units are affected.
    /// </summary>
    protected void ChangeStateAIContollers(AIController.State InState, int iTeamIndex = -1, bool bIsDied = false, bool bForce = false)
    {
        for (int i = 0; i < GetUnitNum(); i++)
        {
            if (GetUnit(i).GetTeamIndex() == iTeamIndex || iTeamIndex == -1)
            {
                if (GetUnit(i).bIsDied == bIsDied)
                {
                    GetUnit(i).AICtrl.ChangeState(InState, bForce);
                }
            }
        }
    }

    /// <summary>
    /// Returns true when every unit whose died flag matches is in InState. Units with the other
    /// flag are ignored, and an empty list gives true.
    /// </summary>
    protected bool CheckStateAIContollers(AIController.State InState, bool bIsDied = false)
    {
        for (int i = 0; i < GetUnitNum(); i++)
        {
            if (GetUnit(i).AICtrl.state != InState)
            {
                if (GetUnit(i).bIsDied == bIsDied)
                {
                    return false;
                }
            }
        }
        return true;
    }

    protected virtual IEnumerator BattleMoving()
    {
        bool bLoop = true;

        // In the last area there is no further move: the battle exits, and every living unit gets
        // the BattleExit AI state.
        if (CurrentArea == MaxArea)
        {
            battleState = BattleState.BattleExit;
            ChangeStateAIContollers(AIController.State.BattleExit, -1, false, false);
            bLoop = false;
            yield break;
        }

        // Moves to the next area, rebuilds CurrentAreaUnits for it, and orders the living team-0
        // units to move there.
        CurrentArea++;
        ChangeArea(CurrentArea);
        ChangeStateAIContollers(AIController.State.MoveNextArea, 0, false);
        yield return new WaitForSeconds(0.1f);

        //-------------------
        float fAvg = 0.0f;
        // Camera speed comes from the average travel time of living, enabled team-0 units with a
        // positive spawn index: distance to the next spawn point divided by MoveSpeed. For
        // example, times of 4 and 6 seconds average 5, so the speed is 1/5 × 1.5 = 0.3. If no unit
        // qualifies, the speed is left unchanged.
        float f = 0.0f;
        int iCount = 0;
        for (int i = 0; i < GetUnitNum(); i++)
        {
            if ((GetUnit(i).GetTeamIndex() == 0) && (GetUnit(i).bIsDied == false) &&
                (GetUnit(i).CharacterCtrl.enabled == true) && (GetUnit(i).SpawnPointIndex > 0))
            {
                SpawnPoint sp = FindSpawnPoint(GetUnit(i).SpawnPointIndex);
                SpawnPoint NextSP = FindSpawnPoint(sp.NextMoveIndex);

                f = Vector3.Distance(GetUnit(i).GetFeetPosition(), NextSP.transform.position);
                f = f / GetUnit(i).MoveSpeed;
                fAvg += f;
                iCount++;
            }

        }
        if (iCount > 0)
        {
            fAvg = fAvg / iCount;
            cameraMover.speed = (1.0f / fAvg) * 1.5f;
        }
        // 다음 구간으로 변경.
        //--------------------


        cameraMover.NextIndex++;

        // Polls every 0.1 seconds. It re-issues MoveNextArea to qualifying units that are neither
        // moving nor waiting, and finishes once the camera has arrived and all living units wait.
        while (bLoop)
        {
            for (int i = 0; i < GetUnitNum(); i++)
            {
                Unit ut = GetUnit(i);

                // NOT ActiveState 유닛들에 이동 시킨다.
                if (ut.GetTeamIndex() == 0 && ut.bIsDied == false &&
                    ut.CharacterCtrl.enabled == true &&
                    ut.SpawnPointIndex > 0 &&
                    ut.AICtrl.state != AIController.State.MoveNextArea &&
                    ut.AICtrl.state != AIController.State.Wait)
                {
                    ut.AICtrl.ChangeState(AIController.State.MoveNextArea);
                }
            }

            //현재 구역으로 이동 완료 후 유닛들의 이동이 완료되면 battle state변경
            if (cameraMover.IsReachedTarget(cameraMover.NextIndex))
            {
                if (CheckStateAIContollers(AIController.State.Wait, false))
                {
                    battleState = BattleState.BattleReady;
                    break;
                }
            }

            yield return new WaitForSeconds(0.1f);
        }

        // Stamps the new area on living non-team-1 units before BattleReady runs.
        CompletedMoveArea();
    }


    /// <summary>
    /// Team 1 counts living Enemies in the current area. Any other value counts living deck heroes,
    /// wherever they are.
    /// </summary>
    protected virtual int GetAliveUnitNum(int iTeamIndex)
    {
        int iCount = 0;

        if (iTeamIndex == 1)
        {
            for (int i = 0; i < Enemies.Count; i++)
            {
                if (Enemies[i].AreaIndex == CurrentArea)
                {
                    if (Enemies[i].bIsDied == false)
                    {
                        iCount++;
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < MyUnits.Count; i++)
            {
                if (MyUnits[i].bIsDied == false)
                {
                    iCount++;
                }
            }
        }

        return iCount;
    }

    protected virtual bool UpdateAilveUnits()
    {
        // Enemies are checked first, so if both sides reach zero on the same poll, it counts as a
        // clear. WinMap needs both the last area and the last wave; otherwise it is AreaClear.
        if (GetAliveUnitNum(1) == 0)
        {
            if (CurrentArea == MaxArea &&
                CurrentWave == MaxWave)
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
        else if (GetAliveUnitNum(0) == 0)
        {
            // Failure is reached only when enemies remain and no deck hero is alive.
            BattleMsg = EBattleMsgState.Failed;
            return true;
        }

        return false;

    }

    #endregion

    /// <summary>
    /// Applies to every deck hero that has no owner.
    /// </summary>
    public void SetAutoPlay(bool b)
    {
        for (int i = 0; i < MyUnits.Count; i++)
        {
            if (MyUnits[i].Owner == null)
            {
                MyUnits[i].SetAutoPlay(b);
            }
        }
    }


    /// <summary>
    /// SlotIdx indexes MyUnits, which skips empty deck slots. For example, with slots 0 and 2
    /// filled, index 1 is the slot-2 hero.
    /// </summary>
    public void SetAutoPlay(int SlotIdx, bool b)
    {
        if (SlotIdx < MyUnits.Count)
        {
            if (MyUnits[SlotIdx].Owner == null)
            {
                MyUnits[SlotIdx].SetAutoPlay(b);
            }
        }
    }

    /// <summary>
    /// Empty in this class. Subclasses can override it.
    /// </summary>
    public virtual void SetAutoBattle(bool b)
    {
    }

    // 영역에 유닛이 있는지 없는지 검사.
    public bool IsExistCurrentAreaUnits(Unit ut)
    {
        // A dead unit always counts as present, whether or not it is in the list.
        if (ut.bIsDied)
        {
            return true;
        }

        for (int i = 0; i < CurrentAreaUnits.Count; i++)
        {
            if (CurrentAreaUnits[i] == ut)
            {
                return true;
            }
        }
        return false;
    }

    #region 공격
    //--------------------------------------------------------------------
    // 공격.
    public virtual void Attack(Unit Attacker, Unit Victim, Skill sk, float fFrequency = 1.0f)
    {
        // All damage work is handed to Utility.Game.AAA along with this controller.
        Utility.Game.AAA(this, Attacker, Victim, sk, fFrequency);
    }

    /// <summary>
    /// Hits every current-area unit of another team whose feet lie within fRadius of vPoint, using
    /// the default frequency. Dead units are not filtered here.
    /// </summary>
    public void AttackRadius(Unit Attacker, Skill sk, Vector3 vPoint, float fRadius)
    {
        for (int i = 0; i < GetUnitNum(); i++)
        {
            Unit ut = GetUnit(i);

            if (Attacker.GetTeamIndex() != ut.GetTeamIndex() && Vector3.Distance(vPoint, ut.GetFeetPosition()) <= fRadius)
            {
                Attack(Attacker, ut, sk);
            }
        }
    }

    /// <summary>
    /// Picks the living creature on the team with the lowest HP ratio. For example, 30/100 (0.3)
    /// beats 50/100 (0.5), and on a tie the earlier unit is kept. It returns null if none
    /// qualifies.
    /// </summary>
    public Unit FindLowHealthUnit(int TeamIndex)
    {
        Unit Target = null;
        //체력이 가장낮은 유닛
        for (int i = 0; i < GetUnitNum(); i++)
        {
            Unit ut = GetUnit(i);
            if (ut.GetTeamIndex() != TeamIndex)
            {
                continue;
            }

            if (ut.bIsDied == true)
            {
                continue;
            }

            if (ut.bCreature == false)
            {
                continue;
            }

            if (Target == null)
            {
                Target = ut;
            }

            // The first candidate becomes Target and is then compared with itself, which never
            // replaces it.
            if (Target.fHP / Target.GetMaxHP() > ut.fHP / ut.GetMaxHP())
            {
                Target = ut;
            }

        }
        return Target;
    }
    #endregion
    //--------------------------------------------------------------------
    // 유닛 생성.
    public virtual Unit SpawnMyFriend(int iIndex, Unit InOwner, float fDuration)
    {

        // The index must fall inside MyFriends. A null or dead owner is replaced by the first
        // living deck hero, and the call returns null if there is none.
        if (MyFriends.Count == 0)
        {
            return null;
        }

        if (MyFriends.Count <= iIndex)
        {
            return null;
        }

        if (InOwner == null || InOwner.bIsDied == true)
        {
            InOwner = null;
            for (int i = 0; i < MyUnits.Count; i++)
            {
                if (MyUnits[i].bIsDied == false)
                {
                    InOwner = MyUnits[i];
                    break;
                }
            }
        }

        if (InOwner == null)
        {
            return null;
        }

        {
            // Spawns the friend, ties it to the owner, enables auto play, and sets how long it
            // stays.
            MyFriends[iIndex].Spawn(true);
        }
        MyFriends[iIndex].SetOwner(InOwner);
        MyFriends[iIndex].SetAutoPlay(true);
        MyFriends[iIndex].friendDurationTime = fDuration;

        //---------------------------------------------------
        //우정 포인트 생성은 Owner 주변으로.
        Vector3 fPos = InOwner.GetFeetPosition();
        // The friend is moved to the nearest position found within 50 units of the owner's feet,
        // raised by 1. If none is found, vReturn stays at zero and the unit keeps its current
        // position.
        float iRange = 50.0f;
        Vector3 vReturn = Vector3.zero;
        if (MyFriends[iIndex].GetNearestPositionTarget(fPos, ref vReturn, iRange) == true)
        {
            vReturn.y += 1;
            MyFriends[iIndex].SetPosition(vReturn);
        }
        //---------------------------------------------------


        AddUnitCurrentArea(MyFriends[iIndex]);


        // 부활 이펙트
        Effect eff = Singleton<EffectPool>.instance.GetEffect(1132, MyFriends[iIndex].gameObject, false, 0.0f);
        // The revive effect plays at vReturn, which is the origin when no nearby position was
        // found.
        eff.PlayEffect(vReturn);

        return MyFriends[iIndex];
    }

    /// <summary>
    /// The CharType picks the component: Minion, Ward or Tower, and a plain Unit for anything else.
    /// </summary>
    public virtual Unit Spawn(int iResID, int iTeamIndex, Vector3 vPos, Quaternion qRot, Unit InOwner = null)
    {
        ResCreature res = ResouceManager.instance.GetRes(iResID);
        GameObject gObj = (GameObject)Instantiate(UnitPrefab);
        gObj.name = res.CharType.ToString();
        Unit ut;
        if (res.CharType == ResCreature.eCharacterType.Minion)
        {
            ut = gObj.AddComponent<Minion>();
        }
        else if (res.CharType == ResCreature.eCharacterType.Ward)
        {
            ut = gObj.AddComponent<Ward>();
        }
        else if (res.CharType == ResCreature.eCharacterType.Tower)
        {
            ut = gObj.AddComponent<Tower>();
        }
        else
        {
            ut = gObj.AddComponent<Unit>();
        }

        // Area, wave, level, grade and enchant come from the owner when there is one. Otherwise
        // they come from the current area and wave, level 1, and the resource's grade and enchant.
        int iAreaIndex = 0;
        int iWave = 0;

        if (InOwner != null)
        {
            iAreaIndex = InOwner.AreaIndex;
        }
        else
        {
            iAreaIndex = CurrentArea;
        }

        if (InOwner != null)
        {
            iWave = InOwner.Wave;
        }
        else
        {
            iWave = CurrentWave;
        }

        // Summons use spawn index -1, which BattleMoving's travel-time average and move orders
        // skip because they need a positive index.
        ut.SetOwner(InOwner);
        ut.Init(UnitIndex++, iResID, (InOwner != null) ? InOwner.Level : 1
            , (InOwner != null) ? InOwner.Grade : res.Grade
            , (InOwner != null) ? InOwner.Enchant : res.Enchant, iTeamIndex, iAreaIndex, -1, vPos, qRot, this, iWave, 0.0f);

        ListUnits.Add(ut);
        // Non-zero teams also join Enemies, so they count toward the area's living enemies. The
        // unit is added to CurrentAreaUnits, spawned and set to auto play.
        if (iTeamIndex != 0)
        {
            Enemies.Add(ut);
        }
        AddUnitCurrentArea(ut);
        ut.Spawn(true);
        ut.SetAutoPlay(true);

        return ut;
    }

    /// <summary>
    /// Always adds an Illusion component. Grade always comes from the resource, even when there is
    /// an owner.
    /// </summary>
    public Illusion SpawnIllusion(int iResID, int iTeamIndex, Vector3 vPos, Quaternion qRot, Unit InOwner = null)
    {
        ResCreature res = ResouceManager.instance.GetRes(iResID);
        GameObject gObj = (GameObject)Instantiate(UnitPrefab);
        gObj.name = res.CharType.ToString();
        Illusion ut;

        ut = gObj.AddComponent<Illusion>();


        int iAreaIndex = 0;
        int iWave = 0;

        if (InOwner != null)
        {
            iAreaIndex = InOwner.AreaIndex;
        }
        else
        {
            iAreaIndex = CurrentArea;
        }

        if (InOwner != null)
        {
            iWave = InOwner.Wave;
        }
        else
        {
            iWave = CurrentWave;
        }

        ut.SetOwner(InOwner);
        // The position is raised by 2000 on y before Init.
        vPos.y += 2000;
        ut.Init(UnitIndex++, iResID, (InOwner != null) ? InOwner.Level : 1
            , res.Grade
            , (InOwner != null) ? InOwner.Enchant : res.Enchant, iTeamIndex, iAreaIndex, -1, vPos, qRot, this, iWave, 0.0f);

        // Unlike Spawn, this does not add the unit to CurrentAreaUnits.
        ListUnits.Add(ut);
        if (iTeamIndex != 0)
        {
            Enemies.Add(ut);
        }
        ut.Spawn(true);
        ut.SetAutoPlay(true);

        return ut;
    }

    //--------------------------------------------------------------------
    // 화면전환
    protected void CompletedFadeIn()
    {
        // Hides the screen changer once the fade-in has finished.
        screenChanger.gameObject.SetActive(false);
    }

    /// <summary>
    /// Starts a 1-second fade-in on the first frame only.
    /// </summary>
    void Update()
    {
        if (!bIsStartedFadeIn)
        {
            screenChanger.FadeIn(1.0f, CompletedFadeIn);
            bIsStartedFadeIn = true;
        }
    }

    //--------------------------------------------------------------------
    // 유닛이 있는지 검사.
    public virtual bool IsExistEnemy(Unit Owner)
    {
        // True when any living current-area unit of another team is visible, meaning not hidden,
        // or hidden but detected.
        for (int i = 0; i < GetUnitNum(); i++)
        {
            Unit ut = GetUnit(i);

            if (ut.GetTeamIndex() == Owner.GetTeamIndex() ||
                ut.bIsDied == true ||
                (ut.bIsHidden && ut.bIsDetected == false))
            {
                continue;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// Scans every unit, not only the current area list, for a living unit of another team in
    /// CurrentArea. It does not look at whether that unit is spawned.
    /// </summary>
    public virtual bool IsExistLatencyEnemy(Unit ut)
    {
        int my = ut.GetTeamIndex();
        for (int i = 0; i < ListUnits.Count; ++i)
        {
            // NotIsDied and NotMine and NotSameTeam
            if (ListUnits[i].bIsDied) continue;
            if (ut == ListUnits[i]) continue;
            if (my == ListUnits[i].GetTeamIndex()) continue;

            if (ListUnits[i].AreaIndex == CurrentArea)
                return true;
        }

        return false;
    }

    // 현재 유닛에 맞는 공격 할 타겟을 반환.
    public virtual Unit FindBestTarget(Unit Owner)
    {
        // Units at 10000 or more away are never chosen, because Dist starts at that value.
        Unit Target = null;
        float Dist = 10000.0f;

        // The owner's priority target, when it has one, wins over the distance search.
        Target = Owner.FindPriorityTarget();
        if (Target != null)
        {
            return Target;
        }

        // Candidates must share the owner's area, be on another team, be alive and visible, not be
        // in the owner's failed list, and be in sight range. The nearest by GetPosition wins.
        for (int i = 0; i < GetUnitNum(); i++)
        {
            Unit ut = GetUnit(i);

            if (ut.AreaIndex != Owner.AreaIndex)
            {
                continue;
            }

            if (ut.GetTeamIndex() == Owner.GetTeamIndex())
            {
                continue;
            }

            if (ut.bIsDied == true)
            {
                continue;
            }

            if (ut.bIsHidden && ut.bIsDetected == false)
            {
                continue;
            }

            if (Owner.IsExistFailedTarget(ut))
            {
                continue;
            }

            if (Owner.IsInSiteRange(ut) == false)
            {
                continue;
            }
            float temp = Vector3.Distance(ut.GetPosition(), Owner.GetPosition());
            if (temp < Dist)
            {
                Dist = temp;
                Target = ut;
            }
        }

        return Target;
    }

    /// <summary>
    /// Empty in this class. Subclasses can override it.
    /// </summary>
    public virtual void DiedCallback(Unit Attacker, Unit Victim)
    {
    }

    #region Pause / Back key
    /// <summary>
    /// The back key first gives up on an open revive popup, then confirms an open NPC guide, and
    /// otherwise lets the result screen decide. True means the key was handled.
    /// </summary>
    public virtual bool PressBackKey()
    {
        if (GetRevivePopup() != null && GetRevivePopup().gameObject.activeSelf)
        {
            GetRevivePopup().OnClickGiveup();
            return true;
        }
        if (UIBattleMessage.UINpcGuide.gameObject.activeSelf)
        {
            UIBattleMessage.UINpcGuide.OnClickConfirm();
            return true;
        }

        return UIBattleResult.PressBackKey();
    }

    /// <summary>
    /// Returns null here, so this class never takes the revive branch of PressBackKey.
    /// </summary>
    public virtual UIBattleReviveInAntique GetRevivePopup()
    {
        return null;
    }
    #endregion
}
