/*
 * Runs one battle unit on top of the A* AIPath mover: it holds the unit's combat stats, moves it
 * along seeker paths, plays its animations, fires its attacks and skills, and routes heal and
 * damage through a sorted list of buff skills. Init must run first: it loads the resource row,
 * model, AI controller, base stats, effects and skill objects. Unity's Start then adds equipment,
 * activates the skills and fills HP. Once the unit is active, the Tick coroutine re-sums buffs
 * every 0.2 s, FixedUpdate moves it and Update animates and tints it. Spawning and revival happen
 * by toggling the GameObject, which restarts Tick through OnEnable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Pathfinding;

// CharacterController는 기본적으로 설정되어 있어야 함.
[RequireComponent(typeof(Seeker))]
public class Unit : AIPath
{
	/// <summary>
	/// Parsed as a float in CheckDamagePoint; MinDmgPoint must be above this value (1) before the
	/// minimum-damage comparison runs at all.
	/// </summary>
	public const string      MinDamage = "1";
	/// <summary>
	/// Baseline height for CheckFalling. Init sets it from the spawn position, and a unit more than
	/// 60 units below it is moved back. CheckFalling then resets it to the new Y.
	/// </summary>
	protected float          FirstSpawnYPos = 0f;
	
	/// <summary>
	/// Static, so one set is shared by every unit. CheckDamagePoint writes 10 into fffff and stores
	/// its expected and observed values here when a minimum check fails; ForceDelete zeroes fffff,
	/// expect and realdmg.
	/// </summary>
	public static CryptoBigFloatWithString fffff = new CryptoBigFloatWithString("fffff");
	public static CryptoBigFloatWithString heroIndex = new CryptoBigFloatWithString("hero");
	public static CryptoBigFloatWithString expect = new CryptoBigFloatWithString("expect");
	public static CryptoBigFloatWithString realdmg = new CryptoBigFloatWithString("realdmg");

	/// <summary>
	/// Written by the upper-bound branch of CheckDamagePoint. ForceDelete does not reset these
	/// three.
	/// </summary>
	public static CryptoBigFloatWithString heroIndexMax = new CryptoBigFloatWithString("heroMax");
	public static CryptoBigFloatWithString expectMax = new CryptoBigFloatWithString("expectMax");
	public static CryptoBigFloatWithString realdmgMax = new CryptoBigFloatWithString("realdmgMax");

	/// <summary>
	/// Per-unit observed damage values compared in CheckDamagePoint. Init sets MinDmgPoint to -1,
	/// which keeps the minimum check off until its value rises above MinDamage.
	/// </summary>
	public CryptoBigFloatWithString MaxDmgPoint = new CryptoBigFloatWithString("MaxD");
    public CryptoBigFloatWithString MinDmgPoint = new CryptoBigFloatWithString("MinD");

	/// <summary>
	/// Multipliers and level-bracket caps read by CheckDamagePoint; nothing in this class assigns
	/// them.
	/// </summary>
	public static CryptoBigFloatWithString checkMinMulti = new CryptoBigFloatWithString("MinMulti");
	public static CryptoBigFloatWithString checkMaxLevel10 = new CryptoBigFloatWithString("MaxLevel10");
	public static CryptoBigFloatWithString checkMaxLevel20 = new CryptoBigFloatWithString("MaxLevel20");
	public static CryptoBigFloatWithString checkMaxLevel33 = new CryptoBigFloatWithString("MaxLevel33");
	public static CryptoBigFloatWithString checkCriticalMulti = new CryptoBigFloatWithString("CriticalMulti");

	/// <summary>
	/// Clears the flag and the minimum-check records only; heroIndex and the three Max records keep
	/// their values.
	/// </summary>
	public static void ForceDelete()
	{
		fffff.value = 0;
		expect.value = 0;
		realdmg.value = 0;
	}

    /// <summary>
    /// Bit flags combined and tested with &amp; in FindPriorityTarget: Normal 1, Melee 2, Ranged 4,
    /// Support 8. PFT_Summon is 22, binary 10110, so a mask holding it also matches Melee (2) and
    /// Ranged (4) units. FLYINGRANGE is the same value as PFT_Ranged.
    /// </summary>
    public enum PriorityTarget
    {
        PFT_Normal = 1 << 0,
        PFT_Melee = 1 << 1,
        PFT_Ranged = 1 << 2,
        PFT_Support = 1 << 3,
		PFT_Summon = 22,
		FLYINGRANGE = PFT_Ranged,
    }

	//팀 (TeamIndex).
	public enum ETeam
	{
		Ally = 0,
		Enemy = 1,
	}

    /// <summary>
    /// This unit's own category, set from its class in InitPriority; other units test their
    /// Priority_Search mask against it.
    /// </summary>
    public PriorityTarget PriorityType = PriorityTarget.PFT_Normal;

    /// <summary>
    /// Categories this unit hunts first. It starts as PFT_Normal and InitPriority ORs one more bit
    /// in, so for any AIType other than 0 it no longer equals PFT_Normal and FindPriorityTarget
    /// searches.
    /// </summary>
    public PriorityTarget Priority_Search = PriorityTarget.PFT_Normal;

    //캐릭터.
    public GameObject Model = null;
    public Material Skin = null;
    public Renderer mesh = null;

    //리소스정보
    public ResCreature Res_Creature = null;
    public HeroInfo heroInfo;

    //s주인
    public Unit Owner = null;     //소환한 유닛.
	public FriendBattleInfo friendInfo = null;

	/// <summary>
	/// Zero marks an ordinary unit. Any nonzero value turns on the lifetime and owner logic in
	/// UpdateFriend, and Spawn skips boss registration. Only the value 1 also shows the friend HUD.
	/// </summary>
	private byte bIsFriend;
	public FriendBattleInfo FriendInfo { get { return friendInfo; } }
	public byte IsFriend
	{
		get { return bIsFriend; }
		set { bIsFriend = value; }
	}

	//레벨.
	CryptoFloatWithString encryptedLevel = new CryptoFloatWithString("Unit_Level");
	/// <summary>
	/// Stored inside a CryptoFloatWithString and read back through its value property on every
	/// access.
	/// </summary>
	public float Level 
	{ 
		get { return encryptedLevel.value; } 
		set { encryptedLevel.value = value; } 
	}

	//등급
	CryptoFloatWithString encryptedGrade = new CryptoFloatWithString("Unit_Grade");
	public float Grade 
	{ 
		get { return encryptedGrade.value; } 
		set { encryptedGrade.value = value; } 
	}
	
	//강화
	CryptoFloatWithString encryptedEnchant = new CryptoFloatWithString("Unit_Enchant");
	public float Enchant 
	{ 
		get { return encryptedEnchant.value; } 
		set { encryptedEnchant.value = value; } 
	}
	
	//전투속성,
	public string strEncryptedHP = null;
	public string strEncryptedMaxHP = null;
	
	//공격속도
	CryptoFloat encryptedAttackSpeed = new CryptoFloat("Unit_AttackSpeed");
	public float fAttackSpeed
	{
		get { return encryptedAttackSpeed.value; } 
		set { encryptedAttackSpeed.value = value; } 
	}
	
	/// <summary>
	/// fHP uses one of two stores. Boss, TDBoss and team-0 units use the double-precision
	/// string-backed store; everyone else goes through a float. Res_Creature must already be set,
	/// so this property cannot be touched before Init resolves it. A value written under one
	/// TeamIndex is not visible after the team changes.
	/// </summary>
	CryptoBigDoubleWithString encryptedHPString = new CryptoBigDoubleWithString("Unit_HP");
	CryptoFloat encryptedHP = new CryptoFloat("Unit_HP");
	public double fHP
	{
		get 
		{ 
			if(Res_Creature.CharType == ResCreature.eCharacterType.Boss || Res_Creature.CharType == ResCreature.eCharacterType.TDBoss || TeamIndex == 0) 
				return encryptedHPString.value;
			return encryptedHP.value;
		}
		set 
		{ 
			if(Res_Creature.CharType == ResCreature.eCharacterType.Boss || Res_Creature.CharType == ResCreature.eCharacterType.TDBoss || TeamIndex == 0) 
				encryptedHPString.value = value;
			else 
				encryptedHP.value = (float)value;
		}
	}
	
	CryptoBigDoubleWithString encryptedMaxHPString = new CryptoBigDoubleWithString("Unit_MaxHP");
	CryptoFloat encryptedMaxHP = new CryptoFloat("Unit_MaxHP");
	/// <summary>
	/// Chooses between the same two kinds of store as fHP, and under the same rule.
	/// </summary>
	public double fMaxHP
	{
		get 
		{ 
			if(Res_Creature.CharType == ResCreature.eCharacterType.Boss || Res_Creature.CharType == ResCreature.eCharacterType.TDBoss || TeamIndex == 0) 
				return encryptedMaxHPString.value;
			return encryptedMaxHP.value;
		}
		set 
		{ 
			if(Res_Creature.CharType == ResCreature.eCharacterType.Boss || Res_Creature.CharType == ResCreature.eCharacterType.TDBoss || TeamIndex == 0) 
				encryptedMaxHPString.value = value;
			else 
				encryptedMaxHP.value = (float)value;
		}
	}
	
	//공격력
	CryptoFloatWithString encryptedAtkLevelString = new CryptoFloatWithString("Unit_AtkLevel");
	CryptoFloat encryptedAtkLevel = new CryptoFloat("Unit_AtkLevel");
	/// <summary>
	/// Same store choice as fHP, but both branches hold a float.
	/// </summary>
	public float fAtkLevel
	{
		get 
		{ 
			if(Res_Creature.CharType == ResCreature.eCharacterType.Boss || Res_Creature.CharType == ResCreature.eCharacterType.TDBoss || TeamIndex == 0) 
				return encryptedAtkLevelString.value;
			return encryptedAtkLevel.value;
		}
		set 
		{ 
			if(Res_Creature.CharType == ResCreature.eCharacterType.Boss || Res_Creature.CharType == ResCreature.eCharacterType.TDBoss || TeamIndex == 0) 
				encryptedAtkLevelString.value = value;
			else 
				encryptedAtkLevel.value = value;
		}
	}
	
	//방어력
	CryptoFloatWithString encryptedDefLevelString = new CryptoFloatWithString("Unit_DefLevel");
	CryptoFloat encryptedDefLevel = new CryptoFloat("Unit_DefLevel");
	public float fDefLevel
	{
		get 
		{ 
			if(Res_Creature.CharType == ResCreature.eCharacterType.Boss || Res_Creature.CharType == ResCreature.eCharacterType.TDBoss || TeamIndex == 0) 
				return encryptedDefLevelString.value;
			return encryptedDefLevel.value;
		}
		set 
		{ 
			if(Res_Creature.CharType == ResCreature.eCharacterType.Boss || Res_Creature.CharType == ResCreature.eCharacterType.TDBoss || TeamIndex == 0) 
				encryptedDefLevelString.value = value;
			else 
				encryptedDefLevel.value = value;
		}
	}




	//치명타확률
	CryptoFloatWithString encryptedCriticalRateString = new CryptoFloatWithString("Unit_CriticalRate");
	CryptoFloat encryptedCriticalRate = new CryptoFloat("Unit_CriticalRate");
	/// <summary>
	/// Kept as a float and truncated to int on read. InitStats fills it with the rounded
	/// CriticalRate × 1000, so a table rate of 0.15 becomes 150.
	/// </summary>
	public int iCriticalRate
	{
		get 
		{ 
			if(Res_Creature.CharType == ResCreature.eCharacterType.Boss || Res_Creature.CharType == ResCreature.eCharacterType.TDBoss || TeamIndex == 0)
				return (int)encryptedCriticalRateString.value;
			return (int)encryptedCriticalRate.value;
		}
		set 
		{ 
			if(Res_Creature.CharType == ResCreature.eCharacterType.Boss || Res_Creature.CharType == ResCreature.eCharacterType.TDBoss || TeamIndex == 0)
				encryptedCriticalRateString.value = (float)value; 
			else
				encryptedCriticalRate.value = value;
		}
	}
	
	//치명타 세기.
	CryptoFloatWithString encryptedCriticalDamageRateString = new CryptoFloatWithString("Unit_DamageRate");
	CryptoFloat encryptedCriticalDamageRate = new CryptoFloat("Unit_DamageRate");
	/// <summary>
	/// Crit damage multiplier. For team 0, CheckMH throws when this exceeds 7.
	/// </summary>
	public float fCriticalDamageRate
	{
		get 
		{ 
			if(Res_Creature.CharType == ResCreature.eCharacterType.Boss || Res_Creature.CharType == ResCreature.eCharacterType.TDBoss || TeamIndex == 0)
				return encryptedCriticalDamageRateString.value;
			return encryptedCriticalDamageRate.value;
		}
		set 
		{ 
			if(Res_Creature.CharType == ResCreature.eCharacterType.Boss || Res_Creature.CharType == ResCreature.eCharacterType.TDBoss || TeamIndex == 0)
				encryptedCriticalDamageRateString.value = value;
			else 
				encryptedCriticalDamageRate.value = value;
		}
	}
	
	
	//회피 확률
	CryptoFloatWithString encryptedDodgeRateString = new CryptoFloatWithString("Unit_DodgeRate");
	CryptoFloat encryptedDodgeRate = new CryptoFloat("Unit_DodgeRate");
	/// <summary>
	/// Integer dodge points, stored as a float and truncated on read. For team 0, CheckMH throws
	/// above 1000.
	/// </summary>
	public int iDodgeRate
	{
		get 
		{ 
			if(Res_Creature.CharType == ResCreature.eCharacterType.Boss || Res_Creature.CharType == ResCreature.eCharacterType.TDBoss || TeamIndex == 0)
				return (int)encryptedDodgeRateString.value;
			return (int)encryptedDodgeRate.value;
		}
		set 
		{ 
			if(Res_Creature.CharType == ResCreature.eCharacterType.Boss || Res_Creature.CharType == ResCreature.eCharacterType.TDBoss || TeamIndex == 0)
				encryptedDodgeRateString.value = (float)value; 
			else
				encryptedDodgeRate.value = value;
		}
	}
	
	
	//공격 속성.
	public ResCreature.eAttackType AttackType;
	
	//방어타입
	public ResCreature.eArmorType ArmorType;
	
	//클래스 타입.
	public ResCreature.eClassType ClassType;
	
	//이동시 사용자 속도
	public float MoveSpeed;
	
	//넓게 이동시 속도
	public float AreaMoveSpeed;

	//버프
	public BufferStats BuffStatRate = new BufferStats();
	/// <summary>
	/// Filled once in Init from the account's first global buff slot. Only UpdateBuffer's Reset of
	/// BuffStatRate runs on ticks, so this value survives them.
	/// </summary>
	private BufferStats GuildBuffRate = new BufferStats();

	/// <summary>
	/// Additive fractions applied on top of base stats; every field except move speed lives in a
	/// CryptoFloat.
	/// </summary>
	public class BufferStats
	{
		public float fAdd_MoveSpeed = 0f;
        CryptoFloat encryptedfAdd_MaxHP = new CryptoFloat("Buffer_AddMaxHP");
        public float fAdd_MaxHP 
        {
            get { return encryptedfAdd_MaxHP.value; }
            set { encryptedfAdd_MaxHP.value = value; }
        }

        CryptoFloat encryptedfAdd_AttackSpeed = new CryptoFloat("Buffer_AttackSpeed");
		public float fAdd_AttackSpeed 
        {
            get { return encryptedfAdd_AttackSpeed.value; }
            set { encryptedfAdd_AttackSpeed.value = value; }
        }
		
        CryptoFloat encryptedfAdd_CriticalRate = new CryptoFloat("Buffer_CriticalRate");
		public float fAdd_CriticalRate 
        {
            get { return encryptedfAdd_CriticalRate.value; }
            set { encryptedfAdd_CriticalRate.value = value; }
        }

        CryptoFloat encryptedfAdd_AtkLevel = new CryptoFloat("Buffer_AtkLevel");
		public float fAdd_AtkLevel 
        {
            get { return encryptedfAdd_AtkLevel.value; }
            set { encryptedfAdd_AtkLevel.value = value; }
        }

        CryptoFloat encryptedfAdd_DefLevel = new CryptoFloat("Buffer_DefLevel");
		public float fAdd_DefLevel 
        {
            get { return encryptedfAdd_DefLevel.value; }
            set { encryptedfAdd_DefLevel.value = value; }
        }

        CryptoFloat encryptedfAdd_CriticalDamageRate = new CryptoFloat("Buffer_DamageRate");
		public float fAdd_CriticalDamageRate 
        {
            get { return encryptedfAdd_CriticalDamageRate.value; }
            set { encryptedfAdd_CriticalDamageRate.value = value; }
        }
		
        CryptoFloat encryptediAdd_DodgeRate = new CryptoFloat("Buffer_DodgeRate");
		/// <summary>
		/// Flat dodge points rather than a fraction; GetDodgeRate adds it straight to iDodgeRate.
		/// </summary>
		public int iAdd_DodgeRate 
        {
            get { return (int)encryptediAdd_DodgeRate.value; }
            set { encryptediAdd_DodgeRate.value = value; }
        }

        CryptoFloat encryptedfAdd_ResistDistempRate = new CryptoFloat("Buffer_ResistRate");
		public float fAdd_ResistDistempRate 
        {
            get { return encryptedfAdd_ResistDistempRate.value; }
            set { encryptedfAdd_ResistDistempRate.value = value; }
        }
		
		/// <summary>
		/// Zeroes every field. UpdateBuffer calls it before re-summing, so buff values never pile
		/// up across ticks.
		/// </summary>
		public void Reset()
		{
			fAdd_MaxHP = 0f;
			fAdd_AttackSpeed = 0f;
			fAdd_CriticalRate = 0f;
			fAdd_AtkLevel = 0f;
			fAdd_DefLevel = 0f;
			fAdd_CriticalDamageRate = 0f;
			fAdd_MoveSpeed = 0f;
			iAdd_DodgeRate = 0;
			fAdd_ResistDistempRate = 0;
		}
	}
	
	//장착장비
	protected Equipments equipments = null;
	
	/// <summary>
	/// Seconds a friend unit lives after Spawn; UpdateFriend skips all friend handling when this is
	/// zero or less.
	/// </summary>
	private float FriendDurationTime = 30f;
	
	//사망?
	public bool bIsDied = false;
	
	//근접 타입인가.
	public bool bIsMeleeType = true;
	
	//부활
	public bool bCanRebirth = false;
	
	//무적 여부
	public bool bIsInvincible = false;
	//무적 종료 시간
	public float EndTime_Invincible = 0.0f;
	//무적 이펙트
	Effect InvincibleEffect = null;
	
	//은신 여부
	public bool bIsHidden = false;
	//은신을 간파했는가?
	public bool bIsDetected = false;
	
	//스킬을 쓰고있는 도중인가?
	public bool bIsUsingSkill = false;
	//스킬을 쓰는 시간.
	public float EndTime_UsingSkill = 0f;
	
	//캐릭터 컨트롤러
	public CharacterController CharacterCtrl;
	public Rigidbody RigidBody;
	
	//AI 컨트롤러
	public AIController AICtrl = null;
	
	//GameController
	public GameController GC = null;
	public PlayerController PC = null;
	
	//적 유닛만 사용.
	public int Index = 0;
	/// <summary>
	/// Init fills these from its arguments. AreaIndex filters target searches, and SpawnPointIndex
	/// picks the facing used by UpdateMove.
	/// </summary>
	public int ResIndex = 0;
	public int TeamIndex = 0;
	public int AreaIndex = 0;
	public int SpawnPointIndex = 0;
	public int Wave = 0;
	public float ShouldSpawnTime = 0f;
	public int PlayerStartSlot = 0;	
	
	//스폰 했는가??
	public bool bIsSpawned = false;
	//스폰한 시간
	private float SpawnedTime = 0f;
	
	//공격 대상
	public bool bIsLockTarget = false;	
	public GameObject Target = null;
	public Unit TargetUnit = null;
	
	//AI의 목적지
	public Vector3 Destination;

	/// <summary>
	/// The clip last started through PlayAnimation, BlenAnimation or Revive. Once it is "Die",
	/// PlayAnimation and ForcePlayAnimation refuse every other clip.
	/// </summary>
	public AnimationState CurrentAnimState = null;
	/// <summary>
	/// While true, FixedUpdate skips movement, Update skips animation, and PlayAnimation only
	/// accepts "Die".
	/// </summary>
	public bool bIsFreeze = false;
	public bool bBinding = false;
	
	//공격 시간
	public float fAttackTime = 0;
	public bool bIsAttacking = false;
	
	//목표물 쫒는 중.
	public bool bIsTargetReached = false;
	
	/// <summary>
	/// Absolute Time.time deadlines. UpdateMove reads the binding deadline; SetDistemperature
	/// writes all four; ClearUnitValue resets them to now.
	/// </summary>
	float fEndTime_Sleep = 0.0f;
	float fEndTime_Binding = 0.0f;
	float fEndTime_Frozen = 0.0f;
	float fEndTime_Freezing = 0.0f;	

	public float EndTime_Sleep
	{
		get { return fEndTime_Sleep; }
		set { fEndTime_Sleep = value; }
	}

	public float EndTime_Binding
	{
		get { return fEndTime_Binding; }
		set { fEndTime_Binding = value; }
	}

	public float EndTime_Frozen
	{
		get { return fEndTime_Frozen; }
		set { fEndTime_Frozen = value; }
	}

	public float EndTime_Freezing
	{
		get { return fEndTime_Freezing; }
		set { fEndTime_Freezing = value; }
	}
	
	//걸음속도
	public float sleepVelocity = 0.4f;
	
	//최대 스피드 미리 저장. 상황에 따라 바뀔 수 있음
	public float MaxSpeed = 0.0f;
	
	//자동 액팅 스킬
	public List<Skill> AutoSkills = new List<Skill>();
	//수동 액팅 스킬
	public static int ActiveSkillCount = 0;
	public List<Skill> ActiveSkills = new List<Skill>();
	public Skill CurrentSkill = null;
	public float UnitCoolDownEndTime = 0f;
	
	//공통 스킬 버퍼
	public List<Skill> Buffer = new List<Skill>();
    /// <summary>
    /// Units this one recently failed to reach; target searches skip them until UpdateFailedTarget
    /// drops them after 1 second.
    /// </summary>
    public List<FailedTarget> ListFailedTargets = new List<FailedTarget>();

    public struct FailedTarget { public Unit Target; public float Time; }
	
	//수호자 사망 시간.
	public float fServantDiedTime = 0f;
	//사망한 소환수.
	public Unit DiedServant = null;
	//소환을해준 스킬.
	public Skill CalledSkill = null;
	
	//사망 시간.
	public float DiedTime = 0f;
	/// <summary>
	/// Set when damage lands; UpdateUnitColor tints the skin for DamageColorDuration seconds after
	/// it.
	/// </summary>
	public float TakeDamageTime = 0f;
    /// <summary>
    /// Update deactivates the GameObject this many seconds after DiedTime.
    /// </summary>
    public float DisableSecond = 3f;
    float DamageColorDuration = 0.1f;
    float CurrentColorScale = 1f;
	public float WantedColorScale = 1f;
	
	//에리어 표시.
	public GameObject AllyCircleEffect = null;
	
	//사망 구현을 위해.
	public Vector3 VictimPos = new Vector3();

	public float animationSpeed = 1.0f;
	
	/// <summary>
	/// Fallback clip lengths. Init replaces each with the real clip length plus 0.2 s when the
	/// model has that clip.
	/// </summary>
	float fAttackAnimTimeLength = 1.2f;
	float fHealAnimTimeLength = 1.2f;


    #region Effect
    EffectUnit EffUnitTrail = null;
	/// <summary>
	/// Hits delivered by the current attack animation. AttackAction resets it, and Attack stops
	/// once it reaches AtkFrequency.
	/// </summary>
	int AttackTrailCnt = 0;
	
	/// <summary>
	/// Two entries: melee units get 1 and 3, and ranged units keep the array's default zeros.
	/// </summary>
	public int[] HitEffectID = null;

	public float HealEffTime;
	public float HitEffTime;
	#endregion
	
	/// <summary>
	/// Becomes true only at the end of Init. Revive, FindTargetSmallestHP and Tick treat units
	/// without it as not yet set up.
	/// </summary>
	public bool bCreature = false;

	
	/// <summary>
	/// Order matters. The resource row must load before the model and stats, the model before the
	/// mesh and controller copy, and InitStats before InitEffects (which reads bIsMeleeType) and
	/// InitSkills. The guild buff comes last because it reads the finished fMaxHP.
	/// </summary>
	public virtual void Init(int idx, int iResIndex, float InLevel, float InGrade, float InEnchant, int iTeamIndex, int iAreaIndex, int iSpawnPointIndex, Vector3 vPos, Quaternion qRot, GameController InGC, int iWave = 0, float fSpawnTime = 0f)
	{
		{
            // -1 keeps the CheckDamagePoint minimum check off, since that check needs a value
            // above MinDamage.
            MinDmgPoint.value = float.Parse("-1");
		}
		
		Index = idx;
		ResIndex = iResIndex;
		Level = InLevel;
		Grade = InGrade;
		Enchant = InEnchant;
		TeamIndex = iTeamIndex;
		AreaIndex = iAreaIndex;
		SpawnPointIndex = iSpawnPointIndex;
		Wave = iWave;
		ShouldSpawnTime = fSpawnTime;
		
		Res_Creature = ResouceManager.instance.GetRes(ResIndex);
		ResouceManager.instance.Create3DModel(ResIndex, out Model, out Skin, 0, this);
		// Parenting makes the model follow the unit's transform, scale and rotation.
		Model.transform.parent = transform;
		
		mesh = GetMesh();
	
		
		
		
		
		InitAIController();
		AICtrl.SetOwner(this);
		AICtrl.SetEnable(true);
		
		Target = null;


		CharacterCtrl = GetComponent<CharacterController>();
		// The model's own CharacterController is switched off and only its size is copied, so the
		// unit collides through a single controller.
		CharacterController cm = Model.GetComponent<CharacterController>();
		cm.enabled = false;
		CharacterCtrl.center = cm.center;
		CharacterCtrl.height = cm.height;
		// The radius is widened by half and capped at 5: a model radius of 2 gives 3, while 4
		// would give 6 and is clamped to 5.
		CharacterCtrl.radius = cm.radius * 1.5f;
		if(CharacterCtrl.radius > 5)
			CharacterCtrl.radius = 5f;
		
		transform.position	= vPos;
		transform.rotation	= qRot;
		transform.localScale = new Vector3(Res_Creature.Scale, Res_Creature.Scale, Res_Creature.Scale);
		// Inverse of the table scale, so a unit at scale 2 runs its clips at 0.5 speed;
		// UpdateAnimation multiplies run speed by it.
		animationSpeed = 1f / Res_Creature.Scale;
		
		GC = InGC;
		
		AnimationNotify notify = Model.GetComponent<AnimationNotify>();
		notify.ut = this;
		
		PC = InGC.GetComponent<PlayerController>();
		
		FirstSpawnYPos = vPos.y;
		
		InitPriority();
		InitStats();
		InitEffects();
		InitSkills();

		// Starting far in the past means no unit-wide cooldown is pending when the battle begins.
		UnitCoolDownEndTime = -10f;
		
		if(Model.animation["Attack"] != null)
			fAttackAnimTimeLength = Model.animation["Attack"].length + 0.2f;

		if(Model.animation["Heal"] != null)
			fHealAnimTimeLength = Model.animation["Heal"].length + 0.2f;

		// Cleared so a reused Unit does not keep a guild bonus from an earlier Init.
		GuildBuffRate.Reset();
		
		// The global buff applies only to team 0 in these four modes, and only when the account's
		// cooldown check for slot 0 passes. Value1 is a percent, so 20 becomes a 0.2 (+20%)
		// fraction.
		if(SceneController.Mode == SceneController.EBattleMode.TowerDefence
           || SceneController.Mode == SceneController.EBattleMode.InfiniteTower
		   || SceneController.Mode == SceneController.EBattleMode.Antique
		   || SceneController.Mode == SceneController.EBattleMode.WeeklyDungeon)
		{
			if(TeamIndex == 0)
			{
				ResGlobalBuff resGlobal = ResouceManager.instance.GetResGlobalBuff(int.Parse(Singleton<AccountInfo>.instance.gBuffArray[0].BuffIndex));
				if(Singleton<AccountInfo>.instance.CheckGlobalBuffCool(0))
				{
					if(resGlobal != null)
					{
						switch(resGlobal.BuffType)
						{
						case ResGlobalBuff.EBuffType.AtkUp: GuildBuffRate.fAdd_AtkLevel = resGlobal.Value1 / 100f; break;
						case ResGlobalBuff.EBuffType.AtkSpeedUp: GuildBuffRate.fAdd_AttackSpeed = resGlobal.Value1 / 100f; break;
						case ResGlobalBuff.EBuffType.ArmorUp: GuildBuffRate.fAdd_DefLevel = resGlobal.Value1 / 100f; break;
						case ResGlobalBuff.EBuffType.HpUp: GuildBuffRate.fAdd_MaxHP = resGlobal.Value1 / 100f; break;
						case ResGlobalBuff.EBuffType.CriticalUp: GuildBuffRate.fAdd_CriticalDamageRate = resGlobal.Value1 / 100f;break;
						case ResGlobalBuff.EBuffType.CrirateUp: GuildBuffRate.fAdd_CriticalRate = resGlobal.Value1 / 100f; break;
						}
					}
				}

				#region 길드버프 체력
				// Example: fMaxHP 1000 with a 0.2 HP buff sets fHP to 1200. fMaxHP stays 1000, and
				// GetMaxHP adds the guild share on read.
				if(GuildBuffRate.fAdd_MaxHP > 0f)
					this.fHP = this.fMaxHP + (this.fMaxHP * GuildBuffRate.fAdd_MaxHP);
				#endregion
			}
		}

	
		bCreature = true;
	}

	/// <summary>
	/// Overridable hook. Init calls SetOwner and SetEnable on the result right away, so an override
	/// must leave AICtrl non-null.
	/// </summary>
	protected virtual void InitAIController()
	{
		AICtrl = gameObject.AddComponent(typeof(AIController)) as AIController;
	}
	
	
	/// <summary>
	/// Maps the class to this unit's own category, then ORs in the category it prefers to attack.
	/// AIType values outside 0–4 add nothing, leaving the search mask at PFT_Normal.
	/// </summary>
	protected virtual void InitPriority()
	{
		switch(Res_Creature.Class)
		{
		case ResCreature.eClassType.Melee_Raid:
		case ResCreature.eClassType.Melee_Deal:
        case ResCreature.eClassType.Defense :
			PriorityType = PriorityTarget.PFT_Melee;
			break;
		case ResCreature.eClassType.Ranged_Magic:
		case ResCreature.eClassType.Ranged_Piercing:
			PriorityType = PriorityTarget.PFT_Ranged;
			break;
		case ResCreature.eClassType.Support_Mix:
		case ResCreature.eClassType.Support_Heal:
			PriorityType = PriorityTarget.PFT_Support;
			break;
		default:
			PriorityType = PriorityTarget.PFT_Normal;
		    break;
		}

		switch(Res_Creature.AIType)
		{
		case 0: Priority_Search |= PriorityTarget.PFT_Normal; break;
		case 1: Priority_Search |= PriorityTarget.PFT_Melee; break;
		case 2: Priority_Search |= PriorityTarget.PFT_Ranged; break;
		case 3: Priority_Search |= PriorityTarget.PFT_Support; break;
		case 4: Priority_Search |= PriorityTarget.PFT_Summon; break;
		}
	}


	/// <summary>
	/// Runs from Start, so it adds equipment to stats that InitStats has already scaled by level.
	/// Only hero units (heroInfo set) get equipment, and fMaxHP is reset to the HP including the
	/// equipment bonus.
	/// </summary>
	protected virtual void InitEquipments()
	{
		if(heroInfo == null)
			return;
		
		equipments = new Equipments(this);
		
		fAtkLevel       += equipments.AtkLevel;
		fAttackSpeed    += equipments.AtkSpeed;
		fHP				+= equipments.HP;
		fMaxHP			= fHP;
		fDefLevel       += equipments.DefLevel;
		iCriticalRate   += equipments.CriticalRate;
		fCriticalDamageRate += equipments.Critical;
		iDodgeRate      += equipments.DodgeRate;
	}
	
	public virtual bool Is2ndTranscend()
	{
		if(heroInfo != null)
			return heroInfo.Is2ndTranscend;
		return false;
	}
	
	/// <summary>
	/// Reloads every base stat from the resource row and discards anything added before, such as
	/// equipment; LevelUP depends on this. Atk, Def and HP then go through GetCalcStat with level,
	/// enchant and transcend state. Crit rate, crit damage and dodge are not rescaled, and dodge is
	/// not reset here.
	/// </summary>
	protected virtual void InitStats()
	{
		fAttackSpeed           = Res_Creature.AtkSpd;
		fHP                    = Res_Creature.HP;
		fAtkLevel              = Res_Creature.Atk;
		fDefLevel              = Res_Creature.Def;
		iCriticalRate		   = Mathf.RoundToInt(Res_Creature.CriticalRate * 1000f);
		fCriticalDamageRate    = Res_Creature.CritcalMultiple;
		AttackType             = Res_Creature.AtkType;
		ArmorType              = Res_Creature.ArmorType;
		ClassType              = Res_Creature.Class;
		
		if(Res_Creature.ProjectileID > 0)
		{
			// A projectile id above zero marks a ranged unit; one projectile is cached ahead so
			// the first shot does not wait on loading.
			Singleton<ProjectilePool>.instance.ForcePrecacheProj(Res_Creature.ProjectileID, 1);
			bIsMeleeType = false;
		}
		else
		{
			bIsMeleeType = true;
		}
		
		MoveSpeed = Res_Creature.BattleMoveSpd;
		AreaMoveSpeed = Res_Creature.MoveSpd;
		
		MaxSpeed = MoveSpeed;
		// speed is the AIPath field that drives path following; UpdateMove overwrites it each
		// physics step with GetMoveSpeed.
		speed = MoveSpeed;
		
		
		//2차 전사 효과.
		bool bIs2ndTranscend = Is2ndTranscend();
		fAtkLevel = Utility.Math.GetCalcStat((float)fAtkLevel, Level, Enchant, bIs2ndTranscend);
		fDefLevel = Utility.Math.GetCalcStat((float)fDefLevel, Level, Enchant, bIs2ndTranscend);
		fHP = Utility.Math.GetCalcStat((float)fHP, Level, Enchant, bIs2ndTranscend);
		fMaxHP = fHP;
	}
	
	/// <summary>
	/// Needs bIsMeleeType and TeamIndex from earlier steps. Team 0 units (TeamIndex below 1) also
	/// get the area circle; every unit gets the second effect as a child at its origin.
	/// </summary>
	protected void InitEffects()
	{
		HitEffectID = new int[2];
		if(bIsMeleeType == true)
		{
			HitEffectID[0] = 1;
			HitEffectID[1] = 3;
		}
		
		//Area 표시.
		if(TeamIndex < 1)
		{
			AllyCircleEffect = Instantiate(Resources.Load(ResouceManager.instance.GetResEffect(7001).ResEffectPath), Vector3.zero, Quaternion.identity) as GameObject;
			AllyCircleEffect.transform.parent = transform;
			AllyCircleEffect.transform.localPosition = Vector3.zero;
			AllyCircleEffect.transform.localScale = Vector3.one;
			AllyCircleEffect.SetActive(true);
		}
		
		GameObject effOwner = Instantiate(Resources.Load(ResouceManager.instance.GetResEffect(5).ResEffectPath), Vector3.zero, Quaternion.identity) as GameObject;
		effOwner.transform.parent = transform;
		effOwner.transform.localPosition = Vector3.zero;
		effOwner.transform.localScale = Vector3.one;
		effOwner.SetActive(true);

		// Trail effects are optional; Attack and SkillAction check for null before using them.
		EffUnitTrail = Model.GetComponent<EffectUnit>();
		if(EffUnitTrail != null)
		{
			EffUnitTrail.InitUnitEffect(this);
		}
	}
	
	/// <summary>
	/// Activates the skill objects that InitSkills created inactive; Start calls it once Init has
	/// finished.
	/// </summary>
	protected virtual void StartSkills()
	{
		for(int i=0; i<AutoSkills.Count; i++)
		{
			AutoSkills[i].gameObject.SetActive(true);
		}
		for(int i=0; i<ActiveSkills.Count; i++)
		{
			ActiveSkills[i].gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Walks the resource skill slots, skipping empty ones (index ≤ 0) and slots at or beyond
	/// ActiveSkillCount + 2. Slots 0 and 1 become auto skills and later slots become active skills.
	/// Each skill component is added by the class name stored in its ResSkill. Team 1 units and
	/// summoned units (Owner set) run their skills on AI.
	/// </summary>
	protected virtual void InitSkills()
	{
		for(int i=0; i<Res_Creature.encryptedSkills.Length; i++)
		{
			int iSkillIndex = Res_Creature.GetSkill(i);
			if(iSkillIndex <= 0) continue;
			//같은 방식의 스킬이 다수가 있을 수도 있어서.
			if(i >= ActiveSkillCount + 2) continue;

			ResSkill resTest = ResouceManager.instance.GetResSkill( iSkillIndex );
			GameObject go = new GameObject( "Skill -" + resTest.Index.ToString() );
			
			Skill skillScript = go.AddComponent(resTest.ClassName) as Skill;
			skillScript.Init(resTest, Res_Creature.SkillAnims[i], this, GC);
			
			if(TeamIndex == 1)
				skillScript.SetAutoAI(true);
			else if(Owner != null) 
				skillScript.SetAutoAI(true);

			if(i < 2) 
				AutoSkills.Add(skillScript);
			else 
				ActiveSkills.Add(skillScript);
			
			// Kept inactive until StartSkills, so no skill runs before Start.
			skillScript.gameObject.SetActive(false);
		}
	}

	public void SetFriendInfo(FriendBattleInfo fi)
	{
		friendInfo = fi;
	}
		
	/// <summary>
	/// Recomputes HP, Atk and Def from the table now that heroInfo can change the transcend flag.
	/// Equipment, speed and crit values are left alone.
	/// </summary>
	public void PostInitStat()
	{
		fHP					 = Res_Creature.HP;
		fAtkLevel				= Res_Creature.Atk;
		fDefLevel				= Res_Creature.Def;
		
		bool bIs2ndTranscend = Is2ndTranscend();
		fAtkLevel = Utility.Math.GetCalcStat((float)fAtkLevel, Level, Enchant, bIs2ndTranscend);
		fDefLevel = Utility.Math.GetCalcStat((float)fDefLevel, Level, Enchant, bIs2ndTranscend);
		fHP = Utility.Math.GetCalcStat((float)fHP, Level, Enchant, bIs2ndTranscend);
		fMaxHP = fHP;
	}

	/// <summary>
	/// Must follow Init because it uses Res_Creature, Model and GC. The tree skill joins AutoSkills
	/// already active, unlike skills from InitSkills.
	/// </summary>
	public void SetHeroInfo(HeroInfo hi)
	{
		heroInfo = hi;
		PostInitStat();

		//트리 스킬.
		ResSkill resTest = ResouceManager.instance.GetResSkill( (int)heroInfo.TreeSkillIndex );
		if(resTest != null)
		{
			GameObject go = new GameObject( "Tree Skill -" + resTest.Index.ToString() );
			Skill skillScript = go.AddComponent(resTest.ClassName) as Skill;
			skillScript.Init(resTest, Res_Creature.SkillAnims[0], this, GC);
			AutoSkills.Add(skillScript);
		}
		
		if(Model != null && heroInfo != null && heroInfo.Is2ndTranscend == true)
		{
			ResouceManager.instance.Set2ndTranscendShader(Model, GetSkin(), this);
		}

		if(Model != null && heroInfo != null && heroInfo.Is2ndTranscend == true)
        {
            // Effect attaches to this bone path of the model's skeleton; models without it get no
            // effect.
            Transform chest = Model.transform.FindChild("Bip001/Bip001 Pelvis/Bip001 Spine");
            if (chest != null)
            {
                GameObject goEff = Instantiate(Resources.Load(ResouceManager.instance.GetResEffect(7031).ResEffectPath), Vector3.zero, Quaternion.identity) as GameObject;
                if (goEff != null)
                {
                    goEff.transform.parent = chest;
                    goEff.transform.localPosition = chest.localPosition;
                    goEff.transform.localRotation = chest.localRotation;
                }
            }
        }
		

	}

	/// <summary>
	/// Levels up without healing. The current HP is saved, InitStats rebuilds base stats, and the
	/// equipment bonuses are added again because InitStats dropped them. Example: at 500/1000 HP, a
	/// level giving 1100 base HP and 100 equipment HP leaves 500/1200. Dodge is not re-added
	/// because InitStats never resets it.
	/// </summary>
	public void LevelUP(int IncreaseLevel)
	{
		if(bIsDied)	return;

		Effect eff = Singleton<EffectPool>.instance.GetEffect(17, gameObject, true);
		eff.PlayEffect(this.transform.position);

		double fPrevHP = fHP;
		Level += IncreaseLevel;
		InitStats();
		if(equipments != null)
		{
			fAtkLevel       += equipments.AtkLevel;
			fAttackSpeed    += equipments.AtkSpeed;
			fMaxHP			= fHP + equipments.HP;
			fDefLevel       += equipments.DefLevel;
			iCriticalRate   += equipments.CriticalRate;
			fCriticalDamageRate += equipments.Critical;
		}
		fHP = fPrevHP;

		Singleton<UnitInfoHUDManager>.instance.Active(this);
	}

	/// <summary>
	/// Affects active skills only; auto skills keep their AI setting.
	/// </summary>
	public void SetAutoPlay(bool b)
	{
		for(int i=0; i<ActiveSkills.Count; i++)
		{
			ActiveSkills[i].SetAutoAI(b);
		}
	}

	public void SetHide(bool b)
	{
		if(b)
			bIsHidden = true;
		else
			bIsHidden = false;
	}

	
    public float friendDurationTime { set { FriendDurationTime = value; } }
	
	//보통은 
	public float GetMoveSpeed()
	{
		if(AICtrl.state == AIController.State.MoveNextArea)
			return AreaMoveSpeed;
		
		return Mathf.Max(0, MoveSpeed + (MoveSpeed * BuffStatRate.fAdd_MoveSpeed));
	}

	/// <summary>
	/// Sets AIPath speed and turn rate directly. UpdateMove replaces speed on the next physics step
	/// unless the unit is dead or bound.
	/// </summary>
	public void ChangeMoveSpeed(bool bIsBattle)
	{
		if(bIsBattle)
		{
			speed = MoveSpeed;
			turningSpeed = 10f;
		}
		else
		{
			speed = AreaMoveSpeed;
			turningSpeed = 5f;
		}
	}

	/// <summary>
	/// Prefers a skinned mesh over a static one; returns null when the model has neither, and
	/// SetSkin then does nothing.
	/// </summary>
	protected Renderer GetMesh()
	{
		if(Model == null)
			return null;

		SkinnedMeshRenderer skin = Model.GetComponentInChildren<SkinnedMeshRenderer>();
		if(skin != null)
			return skin;
		
		MeshRenderer mesh = Model.GetComponentInChildren<MeshRenderer>();
		if(mesh != null)
			return mesh;
		
		return null;
	}

	public void SetSkin(Material mtrl)
	{
		if(Model == null || mesh == null)
			return;

		mesh.material = mtrl;
		Skin = mtrl;
	}

	public Material GetSkin()
	{
		return Skin;
	}

	//스폰기능
	public virtual void Spawn(bool b = true)
	{
		bIsSpawned = b;
		
		if(bIsSpawned)
		{
			SpawnedTime = Time.time;

			if(IsFriend == 0)
			{
				if(Res_Creature.CharType == ResCreature.eCharacterType.StageBoss || 
				   Res_Creature.CharType == ResCreature.eCharacterType.Boss || 
				   Res_Creature.CharType == ResCreature.eCharacterType.TDBoss)
				{
					PC.AddBoss(this);
				}
			}
		}
		
		if(gameObject.activeSelf != bIsSpawned)
			gameObject.SetActive(bIsSpawned);
	}
	
	public bool IsSpawned { get { return bIsSpawned; } }
	
	//소환수는 소환자 지정 필요.
	public void SetOwner(Unit InOwner)
	{
		Owner = InOwner;
	}
	
	public Unit GetOwner()
	{
		return Owner;
	}
	
	public int GetTeamIndex()
	{
		return TeamIndex;		
	}
	
	//설정 함수들.
	public void SetPosition(Vector3 v)
	{
		transform.position = v;
	}
	
	public void SetRotation(Quaternion q)
	{
		transform.rotation = q;
	}

	public void SetLocalEulerRotation(Vector3 r)
	{
		transform.localEulerAngles = r;
	}
	
	public Vector3 GetPosition()
	{
		return transform.position;
	}

	public Quaternion GetRotation()
	{
		return transform.rotation;
	}

	public Vector3 GetEulerRotation()
	{
		return transform.localEulerAngles;
	}
	
	public void SetDestination(Vector3 v)
	{
		Destination = v;
	}
	
	public Vector3 GetDestination()
	{
		return Destination;
	}
	
	public bool IsLockTarget()
	{
		return bIsLockTarget;
	}

	/// <summary>
	/// go must not be null. While locked, SetTarget refuses changes until UnLockTarget runs.
	/// </summary>
	public void LockTarget(GameObject go)
	{
		bIsLockTarget = true;
		Target = go;
		TargetUnit = go.GetComponent<Unit>();
	}

	public void UnLockTarget()
	{
		bIsLockTarget = false;
	}

	/// <summary>
	/// Returns false while locked. Died calls it with null, so a locked unit keeps its Target
	/// reference after death.
	/// </summary>
	public bool SetTarget(GameObject go)
	{
		if(bIsLockTarget)
			return false;

		Target = go;
		TargetUnit = GetTargetToUnit();
		return true;
	}

	/// <summary>
	/// Pins Destination to the current position so IsTargetReached reports arrival.
	/// </summary>
	public void MoveStop()
	{
		canMove = false;
		bIsTargetReached = true;
		Destination = GetFeetPosition();
		PlayIdle();
	}

	/// <summary>
	/// Controller radius multiplied by the table scale; range checks add two of these plus a range
	/// value.
	/// </summary>
	public virtual float GetRadius()
	{
		return CharacterCtrl.radius * Res_Creature.Scale;
	}

	public float GetHeight()
	{
		return CharacterCtrl.height * Res_Creature.Scale;
	}

	/// <summary>
	/// A node is blocked when it lies on the XZ plane within both radii plus 1 of any other living
	/// unit with an enabled controller. Example: radii 3 and 4 block nodes closer than 8.
	/// </summary>
	public bool IsMovableNode(Node node)
	{
		Vector3 vNodePos = (Vector3)node.position;
		vNodePos.y = 0f;

		for(int i=0; i<GC.GetUnitNum(); i++)
		{
			Unit ut = GC.GetUnit(i);

			if(ut == this || ut.bIsDied || ut.CharacterCtrl.enabled == false)
				continue;

			Vector3 vUnitPos = ut.GetPosition();
			vUnitPos.y = 0f;

			float fDist = Vector3.Distance(vUnitPos, vNodePos);
			if(fDist < GetRadius() + ut.GetRadius() + 1f)
				return false;
		}

		return true;
	}

	/// <summary>
	/// Flood search outward from node, keeping the free node closest to this unit's feet in
	/// BestNode and fMinDist. A blocked neighbour is searched through recursively. Neighbours
	/// already in the static NodeCollector.checks list are never visited again, which bounds the
	/// recursion. Callers must clear that list first.
	/// </summary>
	public void FindBestMovableNode(Node node, ref Node BestNode, ref float fMinDist, float fCheckRadius, Vector3 vTarget)
	{
		// Pooled collector, returned before exit; each recursion level pops its own.
		NodeCollector collector = Utility.ObjectPool<NodeCollector>.Pop();
		collector.CollectNodes(node, false);

		Vector3 vFeetPos = GetFeetPosition();
		vFeetPos.y = 0f;
		vTarget.y = 0f;

		for(int i=0; i<collector.nodes.Count; i++)
		{
			Node checkNode = collector.nodes[i];
			Vector3 vNodePos = (Vector3)checkNode.position;
			vNodePos.y = 0f;

			float fDist = Vector3.Distance(vTarget, vNodePos);
			// Skips nodes farther than fCheckRadius from the target. Once a candidate exists, it
			// also skips nodes whose distance to the target exceeds the best feet distance by more
			// than 10.
			if(fCheckRadius < fDist || fMinDist + 10f < fDist)
				continue;

			if(IsMovableNode(checkNode) == false)
			{
				FindBestMovableNode(checkNode, ref BestNode, ref fMinDist, fCheckRadius, vTarget);
			}
			else
			{
				fDist = Vector3.Distance(vNodePos, vFeetPos);
				if(fMinDist > fDist)
				{
					BestNode = checkNode;
					fMinDist = fDist;
				}
			}
		}

		Utility.ObjectPool<NodeCollector>.Push(collector);
	}

	/// <summary>
	/// Seeker callback. It is ignored when the unit is dead, has arrived or is casting. On a path
	/// error it idles, then retries toward Destination when locked or in MoveTo, or otherwise sends
	/// the AI back to FindTarget. On success it starts moving with the run loop.
	/// </summary>
	public void OnPathState(Pathfinding.Path p)
	{
		if(bIsDied || bIsTargetReached || AICtrl.state == AIController.State.UsingSkill)
			return;

		if(p.CompleteState == PathCompleteState.Error)
		{
			PlayIdle();

			if(bIsLockTarget || AICtrl.state == AIController.State.MoveTo)
				MoveTo(Destination);
			else if(Target != null)
				AICtrl.ChangeState(AIController.State.FindTarget, false);
		}
		else
		{
			canMove = true;
			PlayAnimation("Run", 1f, 0.2f, true);
		}
	}

	public float GetAttackRange()
	{
		return Res_Creature.AtkRange;
	}

	/// <summary>
	/// Clears the shared visit list before searching, so each call starts fresh. Returns true with
	/// a free node's position, or false with vDest set to the target itself.
	/// </summary>
	public bool GetNearestPositionTarget(Vector3 TargetPosition, ref Vector3 vDest, float fCheckRadius)
	{
		NodeCollector.Clear();
		var ni = AstarPath.active.GetNearest(TargetPosition);
		float fMinDist = 99999f;
		Pathfinding.Node BestNode = null;

		FindBestMovableNode(ni.node, ref BestNode, ref fMinDist, fCheckRadius, TargetPosition);

		if(BestNode != null)
		{
			vDest = (Vector3)BestNode.position;
			return true;
		}

		vDest = TargetPosition;
		return false;
	}

	/// <summary>
	/// Ends the path within reach of the target: both radii plus attack range, minus 2. Example:
	/// radii 3 and 3 with range 10 allow a free node up to 14 units from the target's feet.
	/// </summary>
	public void MoveToTarget()
	{
		if(bIsDied)
			return;

		if(TargetUnit == null)
			return;

		Vector3 vDest = new Vector3();
		float fRange = TargetUnit.GetRadius() + GetRadius() + GetAttackRange() - 2f;
		GetNearestPositionTarget(TargetUnit.GetFeetPosition(), ref vDest, fRange);

		Pathfinding.Path p = Pathfinding.NewABPath.Construct(GetFeetPosition(), vDest, this, GetTargetToUnit(), GC, null);
		seeker.StartPath(p, new OnPathDelegate(OnPathState), -1);
		Destination = vDest;
		// Clearing this lets OnPathState act on the result instead of discarding it.
		bIsTargetReached = false;
	}

	/// <summary>
	/// A blocked destination is first moved to the nearest free node before the path request.
	/// </summary>
	public void MoveTo(Vector3 vDest)
	{
		if(bIsDied)
			return;

		vDest = GetMovablePosition(vDest);

		Pathfinding.Path p = Pathfinding.NewABPath.Construct(GetFeetPosition(), vDest, this, GetTargetToUnit(), GC, null);
		seeker.StartPath(p, new OnPathDelegate(OnPathState), -1);
		Destination = vDest;
		bIsTargetReached = false;
	}

	public void Repath()
	{
	}

	/// <summary>
	/// Unity Start runs after Init. It hands the controller and rigidbody to AIPath, then applies
	/// equipment and activates skills. UpdateBuffer must run before fHP = GetMaxHP so buff and
	/// guild HP count. Only team 0 units without an owner start CheckDamagePoint, and TDBoss units
	/// keep the HP they already have.
	/// </summary>
	public void Start()
	{
		controller = CharacterCtrl;
		SetSkin(Skin);
		rigid = RigidBody;

		InitEquipments();
		StartSkills();
		PlayIdle();

		if(bIsSpawned && Singleton<UnitInfoHUDManager>.instance.bIsAlwaysShowHPBar)
			Singleton<UnitInfoHUDManager>.instance.Active(this);

		if(TeamIndex == 0 && Owner == null)
			StartCoroutine(CheckDamagePoint());

		UpdateBuffer();

		if(Res_Creature.CharType != ResCreature.eCharacterType.TDBoss)
			fHP = GetMaxHP();
	}

	//해킹 방지용.
	protected virtual IEnumerator CheckDamagePoint()
	{
		yield return new WaitForSeconds(10f);

		while(true)
		{
			float fDamageTemp = 0f;
			float fDefTemp = 1f;

			if(MinDmgPoint.value > float.Parse(Unit.MinDamage))
			{
				fDamageTemp = GetAttackLevel();
				// The 1 is subtracted only when attack exceeds 1.
				if(fDamageTemp > fDefTemp)
					fDamageTemp = fDamageTemp - fDefTemp + fDefTemp / 19f;

				fDamageTemp *= GetCriticalDamageRate();
				fDamageTemp *= checkMinMulti.value;

				if(MinDmgPoint.value > fDamageTemp)
				{
					fffff.value = float.Parse("10");
					expect.value = fDamageTemp;
					realdmg.value = MinDmgPoint.value;
					heroIndex.value = (float)heroInfo.ResID;
				}
			}

			// Level brackets: up to 10, up to 20, and everything higher.
			if(Level <= 10f)
				fDamageTemp = checkMaxLevel10.value;
			else if(Level <= 20f)
				fDamageTemp = checkMaxLevel20.value;
			else
				fDamageTemp = checkMaxLevel33.value;

			fDamageTemp = fDamageTemp - fDefTemp + fDefTemp / 19f;
			fDamageTemp *= checkCriticalMulti.value;

			if(MaxDmgPoint.value > fDamageTemp)
			{
				fffff.value = float.Parse("10");
				expectMax.value = fDamageTemp;
				realdmgMax.value = MaxDmgPoint.value;
				heroIndexMax.value = (float)heroInfo.ResID;
			}

			yield return new WaitForSeconds((float)Random.Range(1, 4));
		}
	}

	/// <summary>
	/// Called by AIPath at the end of a path.
	/// </summary>
	public override void OnTargetReached()
	{
		bIsTargetReached = true;
		canMove = false;
		PlayIdle();
	}

	/// <summary>
	/// Replaces AIPath's OnEnable. Unity stops coroutines when the object is deactivated, so each
	/// Spawn or Revive starts exactly one new Tick.
	/// </summary>
	protected override void OnEnable()
	{
		StartCoroutine("Tick");
	}

	public override Vector3 GetFeetPosition()
	{
		return tr.position;
	}

	/// <summary>
	/// Arrival also requires being within 10 units of Destination, so a stale flag far from the
	/// goal reads as not reached.
	/// </summary>
	public bool IsTargetReached()
	{
		return bIsTargetReached && Vector3.Distance(GetFeetPosition(), Destination) < 10f;
	}

	/// <summary>
	/// Binding freezes all movement and turning until its deadline. While pathing, the unit follows
	/// AIPath's velocity, preferring navController over the CharacterController. When stopped it
	/// faces its target; an idle team-0 unit with a spawn point faces that point's forward
	/// direction.
	/// </summary>
	public virtual void UpdateMove()
	{
		if(bIsDied)
			return;

		if(Time.time < fEndTime_Binding)
			return;

		speed = GetMoveSpeed();

		if(canMove)
		{
			Vector3 vVelocity = CalculateVelocity(GetFeetPosition());
			if(vVelocity.sqrMagnitude <= sleepVelocity * sleepVelocity)
				vVelocity = Vector3.zero;

			if(targetDirection != Vector3.zero)
				RotateTowards(targetDirection);

			if(navController != null)
				navController.SimpleMove(GetFeetPosition(), vVelocity);
			else if(controller != null)
				controller.SimpleMove(vVelocity);
		}
		else if(Target != null)
		{
			Vector3 vDir = Target.transform.position - GetFeetPosition();
			vDir.y = 0f;
			if(vDir != Vector3.zero)
				RotateTowards(vDir);
		}
		else if(TeamIndex == 0 && SpawnPointIndex > 0)
		{
			if(AICtrl.state == AIController.State.Wait || (AICtrl.state == AIController.State.MoveNextArea && bIsTargetReached))
			{
				SpawnPoint sp = GC.FindSpawnPoint(SpawnPointIndex);
				RotateTowards(sp.transform.forward);
			}
		}
	}
	
	public GameObject GetTarget()
	{
		return Target;
	}
	
	public Unit GetTargetUnit()
	{
		return TargetUnit;
	}
	
	Unit GetTargetToUnit()
	{
		if(Target == null)
			return null;
		return Target.GetComponent<Unit>();
	}

	//공격중
	public bool IsAttacking()
	{
		return fAttackTime + GetAttackSpeed() < Time.time;
	}

	//사정거리 안에
	public bool IsInSiteRange(Unit ct)
	{
		float fDefaultZone = this.GetRadius() + ct.GetRadius() + Res_Creature.SightRange;

		if(fDefaultZone >= Vector3.Distance(GetPosition(), ct.GetPosition()))
			return true;
		
		return false;
	}
	
	public float GetAttackRange(Unit ct)
	{
		return GetRadius() + ct.GetRadius() + Res_Creature.AtkRange;
	}
	
	//공격범위 안에
	public bool IsInAttackRange(Unit ct)
	{
		float fDefaultZone = this.GetRadius() + ct.GetRadius() + Res_Creature.AtkRange;
		Vector3 vSelf, vTarget;
		vSelf = GetPosition();
		vTarget = ct.GetPosition();
		vSelf.y = vTarget.y;
		
		if(fDefaultZone >= Vector3.Distance(vSelf, vTarget))
		{
			return true;
		}

		return false;
	}
	
	//공격각도 안에
	public bool IsInAttackAngle(Unit ut)
	{
		float fAngle = 0f;
		Vector3 vDir = ut.GetPosition() - GetPosition();
		vDir.y = 0f;
		
		fAngle = Vector3.Angle(tr.forward, vDir.normalized);
		
		if(fAngle <= Res_Creature.AtkAngle * 0.5f)
		{
			return true;
		}
		
		return false;
	}
	
	//실제로 공격이 가능하느냐
	public virtual bool IsCanAttack()
	{
		if(IsAttacking())
		{
			if(Target != null)
			{
				return (IsInAttackRange(TargetUnit) && IsInAttackAngle(TargetUnit));
			}
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// The current clip's length, but never below 1 second.
	/// </summary>
	public float GetUnitCoolTime()
	{
		float cool = 1.0f;
		if(CurrentAnimState != null)
			cool = Mathf.Max(CurrentAnimState.length, cool);
		return cool;
	}

	public float GetUnitCoolDownEndTime()
	{
		return UnitCoolDownEndTime;
	}
	
	/// <summary>
	/// The animation starts before CurrentSkill is set, because PlayAnimation refuses while a skill
	/// is pending. Looping skills get -1 as their end time; others end after the clip's length, or
	/// 1.5 s with no clip. The unit-wide cooldown then starts, and the AI enters the moving or
	/// fixed skill state.
	/// </summary>
	public void SkillAction(string anim, Skill skill, bool bCanMove = false, bool bIsLoopAnim = false)
	{
		PlayAnimation(anim, 1f, 0.2f, bIsLoopAnim);

		if(EffUnitTrail != null)
			if(EffUnitTrail.EffSkillTrail.Length > skill.AnimIndex)
				if(EffUnitTrail.EffSkillTrail[skill.AnimIndex] != null)
					EffUnitTrail.EffSkillTrail[skill.AnimIndex].SetActive(true);
		
		CurrentSkill = skill;
		canMove = bCanMove;
		bIsUsingSkill = true;
		
		if(bIsLoopAnim)
		{
			EndTime_UsingSkill = -1f;
		}
		else
		{
			float time = 1.5f;
			if(CurrentAnimState != null)
				time = CurrentAnimState.length;
			
			EndTime_UsingSkill = Time.time + time;
		}
		
		UnitCoolDownEndTime = Time.time + GetUnitCoolTime();
		
		if(bCanMove)			AICtrl.ChangeState(AIController.State.UsingMoveSkill);
		else					AICtrl.ChangeState(AIController.State.UsingSkill);
	}
	
	/// <summary>
	/// Fires the pending skill once and clears it, which lets PlayAnimation accept new clips again.
	/// </summary>
	public void ResponseSkill()
	{
		if(CurrentSkill != null)
		{
			CurrentSkill.Active();
			CurrentSkill = null;
		}
	}
	
	/// <summary>
	/// Starts an attack swing: stamps the interval clock, halts pathing and resets the hit counter
	/// that Attack counts against.
	/// </summary>
	public virtual void AttackAction(string anim="Attack")
	{
		PlayAnimation(anim, 1f, 0.2f, false);
		
		fAttackTime	= Time.time;
		canMove	= false;
		bIsTargetReached = true;
		Destination = GetFeetPosition();
		AttackTrailCnt = 0;
	}
	
	//실제 공격.
	public virtual void Attack()
	{
		if(TargetUnit == null)
			return;
		
		if(IsInAttackRange(TargetUnit) == false)
			return;

		if(Res_Creature.AtkFrequency <= AttackTrailCnt)
			return;


		
		if(Res_Creature.Sound_Attack != string.Empty)
			Singleton<SoundManager>.instance.Active(this.gameObject, Res_Creature.Sound_Attack);

		if(GetTeamIndex() == 0)
			GameController.TotAttackCount += 1;


		
		if(bIsMeleeType)
		{
			GC.Attack(this, TargetUnit, null, Res_Creature.AtkFrequency);
		}
		else
		{
			Vector3 vFirePos = tr.position;
			vFirePos.y += GetHeight() * 0.5f;
			if(Res_Creature.ProjectileID > 0)
			{
				Projectile proj =  Singleton<ProjectilePool>.instance.GetProjectile(Res_Creature.ProjectileID);
				proj.SetTargetAndPlay(TargetUnit, this, vFirePos, GC, null, 0, false, Res_Creature.AtkFrequency);
			}
		}
		
		if(EffUnitTrail != null)
		{
			if(EffUnitTrail.EffAttackTrail[AttackTrailCnt] != null)
				EffUnitTrail.EffAttackTrail[AttackTrailCnt].SetActive(true);
		}
		
		AttackTrailCnt++;
	}
	
	public void PlayIdle()
	{
		PlayAnimation("Idle", 1f, 0.2f, true);
	}
	
	/// <summary>
	/// Blends instead of replacing. Unlike PlayAnimation, it does not check Die, pending skills or
	/// freeze.
	/// </summary>
	public void BlenAnimation(string szAnim, float fTargetWeight, float fFadeLength, bool bIsLoop)
	{
		if(Model == null)
			return;
		
		if(Model.animation.wrapMode == WrapMode.Loop && bIsLoop == true && CurrentAnimState != null && CurrentAnimState.name == szAnim)
			return;
		
		if(bIsLoop)
			Model.animation.wrapMode = WrapMode.Loop;
		else
			Model.animation.wrapMode = WrapMode.Once;
		
		Model.animation.Blend(szAnim, fTargetWeight, fFadeLength);
		CurrentAnimState = Model.animation[szAnim];
	}
	
	/// <summary>
	/// Ignores freeze and wrap checks but not Die, clears any pending skill, and does not update
	/// CurrentAnimState.
	/// </summary>
	public void ForcePlayAnimation(string szAnim)
	{
		if(Model == null)
			return;
		
		if(CurrentAnimState != null && CurrentAnimState.name == "Die")
			return;
		
		CurrentSkill = null;
		if(szAnim == "Attack" || szAnim == "Heal")
			Model.animation.Play(szAnim);
		else
			Model.animation.CrossFade(szAnim);
	}
	
	/// <summary>
	/// Idle and run loops always animate; other clips stop updating when the renderer is off
	/// screen.
	/// </summary>
	protected void SetAnimationCullType(string szAnim)
	{
		if(Model == null)
			return;
		
		if(Model.animation == null)
			return;
		
		if(szAnim == "Idle" || szAnim == "Run" || szAnim == "LobbyIdle")
			Model.animation.cullingType = AnimationCullingType.AlwaysAnimate;
		else
			Model.animation.cullingType = AnimationCullingType.BasedOnRenderers;
	}

	/// <summary>
	/// Gatekeeper for clips. Nothing but "Die" plays while a skill is pending or the unit is
	/// frozen, and nothing replaces "Die". A loop already playing is not restarted. Attack and Heal
	/// restart hard with Play; other clips cross-fade.
	/// </summary>
	public virtual void PlayAnimation(string szAnim, float fTargetWeight, float fFadeLength, bool bIsLoop)
	{
		if(Model == null)
			return;
		
		if(szAnim != "Die")
		{
			if(CurrentSkill != null )
				return;
			if(bIsFreeze == true)
				return;
		}
		

		if(CurrentAnimState != null && CurrentAnimState.name == "Die")
			return;
		
		if(Model.animation.wrapMode == WrapMode.Loop && bIsLoop == true && CurrentAnimState != null && CurrentAnimState.name == szAnim)
			return;
		
		SetAnimationCullType(szAnim);
		
		if(bIsLoop)
			Model.animation.wrapMode = WrapMode.Loop;
		else
			Model.animation.wrapMode = WrapMode.Once;
		
		if(szAnim == "Attack" || szAnim == "Heal")
			Model.animation.Play(szAnim);
		else
			Model.animation.CrossFade(szAnim);
		
		CurrentAnimState = Model.animation[szAnim];
	}
	
	/// <summary>
	/// Runs when a one-shot clip finishes; dead units stay on their last frame.
	/// </summary>
	public void AnimEnd()
	{
		if(bIsDied == false)
			PlayIdle();
		bIsUsingSkill = false;
	}

	/// <summary>
	/// Pausing is refused on the death clip so it always completes.
	/// </summary>
	public virtual void PauseAnimation(bool bPause)
	{
		if(CurrentAnimState == null)
			return;
		
		if(bPause == true && CurrentAnimState.name != "Die")
		{
			CurrentAnimState.speed = 0f;
		}
		else
		{
			CurrentAnimState.speed = 1f;
		}
	}
	
	/// <summary>
	/// The run clip speed follows forward velocity: max(0.3, local z ÷ MaxSpeed) × animationSpeed,
	/// so 5 of 10 at scale 2 gives 0.25. A finished one-shot clip calls AnimEnd. Attack and heal
	/// clips speed up when the attack interval is shorter than the clip: length 1.2 with interval
	/// 0.6 plays at 2×.
	/// </summary>
	public virtual void UpdateAnimation()
	{
		if(CurrentAnimState == null)
			return;
		
		Vector3 vVelocity;
		
		if(canMove)
		{
			vVelocity = controller.velocity;
			Vector3 localVel = tr.InverseTransformDirection( vVelocity );
			
			if(CurrentAnimState.name == "Run")
			{
				AnimationState asRun = Model.animation["Run"];
				float fSpeedRatio = Mathf.Max(0.3f, localVel.z / MaxSpeed);
				asRun.speed = fSpeedRatio * animationSpeed;
			}
		}
		else
		{
			vVelocity = Vector3.zero;
		}
		
		
		if(Model.animation.wrapMode == WrapMode.Loop)
			return;
		else if(Model.animation.wrapMode == WrapMode.Once)
		{
			if(Model.animation.isPlaying == false)
			{
				AnimEnd();
			}
		}
		
		if(CurrentAnimState.name == "Attack")
		{
			AnimationState asAttack = Model.animation["Attack"];
			float fSpeedRatio = GetAttackSpeed();
			
			if(asAttack != null)
			{
				if(fSpeedRatio < fAttackAnimTimeLength)
				{
					fSpeedRatio = fAttackAnimTimeLength / fSpeedRatio;
				}
				else
				{
					fSpeedRatio = 1f;
				}
				
				CurrentAnimState.speed = fSpeedRatio;
			}
		}
		else if(CurrentAnimState.name == "Heal")
		{
			AnimationState asAttack = Model.animation["Heal"];
			float fSpeedRatio = GetAttackSpeed();
			
			if(asAttack != null)
			{
				if(fSpeedRatio < fHealAnimTimeLength)
				{
					fSpeedRatio = fHealAnimTimeLength / fSpeedRatio;
				}
				else
				{
					fSpeedRatio = 1f;
				}
				
				CurrentAnimState.speed = fSpeedRatio;
			}
		}
		
		
	}
	
	/// <summary>
	/// Marks death, zeroes HP, disables the controller so pathing ignores the body, drops the
	/// target and plays the death clip. The AI enters Died, and DiedTime starts the countdown to
	/// deactivation in Update. Only the Boss type is removed from the player controller here.
	/// </summary>
	public virtual void Died()
	{
		if(Res_Creature.Sound_Die != string.Empty)
			Singleton<SoundManager>.instance.Active(this.gameObject, Res_Creature.Sound_Die);

		if(GC.EffInterface != null)
			GC.EffInterface.StopEnemySelect();
		
		bIsDied = true;
		fHP = 0;
		canMove = false;
		CharacterCtrl.enabled = false;
		SetTarget(null);
		PlayAnimation("Die",0f,0f,false);
		AICtrl.ChangeState(AIController.State.Died);
		DiedTime = Time.time;

		if(Res_Creature.CharType == ResCreature.eCharacterType.Boss)
		{
			PC.RemoveBoss();
		}
	}

    /// <summary>
    /// Returns the feet position when no graph node is near, the destination itself when its node
    /// is free, or otherwise the nearest free node within twice the radius.
    /// </summary>
    public Vector3 GetMovablePosition(Vector3 vDest) 
    {
        NodeCollector.Clear();
        var ni = AstarPath.active.GetNearest(vDest);
        var node = ni.node;
        if (node == null) return GetFeetPosition();

        if (IsMovableNode(node)) return vDest;
        float fMinDist = 99999f;
        Pathfinding.Node CheckNode = null;
        float fCheckRadius = GetRadius() * 2f;

        FindBestMovableNode(node, ref CheckNode, ref fMinDist, fCheckRadius, vDest);

        if (CheckNode != null)
        {
            return (Vector3)CheckNode.position;
        }
        return vDest;
    }

	/// <summary>
	/// Works only during BattleBegin with bCanRebirth false. Without force, it needs at least one
	/// living, initialised teammate and refuses when the whole team is down. Zero InHp means full
	/// HP. The body is placed near NearTarget (within 50 and raised 5, else within 100) or near its
	/// own feet, raised 3.
	/// </summary>
	virtual public bool Revive(double InHp = 0f, Unit NearTarget = null, bool bForceRevive = false)
	{
		if(GC.battleState != GameController.BattleState.BattleBegin || bCanRebirth == true)
			return false;
		
		if(bForceRevive == false)
		{
			bool bRevive = true;
			
			for(int i=0 ; i<GC.GetUnitNum() ; i++)
			{
				Unit ut = GC.GetUnit(i);
				
				if(GetTeamIndex() == ut.GetTeamIndex() && ut.bIsDied == false && ut.bCreature == true)
				{
					bRevive = false;
					break;
				}
			}
			
			if(bRevive == true)
				return false;
		}
		
		if(bIsDied == false)
			return false;
		
		bIsSpawned = true;
		gameObject.SetActive(true);
		bIsDied = false;
		ClearUnitValue();
		
		if(InHp == 0)
		{
			fHP					= GetMaxHP();
		}
		else
		{
			fHP = InHp;
		}

		CharacterCtrl.enabled = true;
		
		Vector3 vNearestPos = Vector3.zero;
		
		if(NearTarget != null)
		{
			Vector3 vTargetPos = NearTarget.GetFeetPosition();
			
			if(GetNearestPositionTarget(vTargetPos, ref vNearestPos, 50f))
			{
				vNearestPos.y += 5.0f;
				SetPosition(vNearestPos);
			}
			else if(GetNearestPositionTarget(vTargetPos, ref vNearestPos, 100f))
			{
				SetPosition(vNearestPos);
			}
		}
		else
		{
			GetNearestPositionTarget(GetFeetPosition(), ref vNearestPos, 100f);
			vNearestPos.y += 3.0f;
			SetPosition(vNearestPos);
		}
		
		DiedTime = 0f;
		CurrentSkill = null;
		
		// Set directly because PlayAnimation would refuse any clip while "Die" is current.
		Model.animation.CrossFade("Idle");
		CurrentAnimState = Model.animation["Idle"];
		
		MoveStop();
		
		AICtrl.ChangeState(AIController.State.FindTarget, false);
		
		Singleton<UnitInfoHUDManager>.instance.Active(this);
		
		for(int i=0 ;i<ActiveSkills.Count ;i++)
		{
			if(ActiveSkills[i].gameObject.activeSelf == false)
				ActiveSkills[i].gameObject.SetActive(true);
		}
		
		for(int i=0 ;i<AutoSkills.Count ;i++)
		{
			if(AutoSkills[i].gameObject.activeSelf == false)
				AutoSkills[i].gameObject.SetActive(true);
		}
		
		for(int i=0; i<Buffer.Count; i++)
		{
			Buffer[i].Revive(this);
		}
		
		//영혼 이펙트 & 구름 이펙트
	    Effect eff = Singleton<EffectPool>.instance.GetEffect(1075, gameObject, true);
	    eff.PlayEffect(this.transform.localPosition);
		
	    Effect eff2 = Singleton<EffectPool>.instance.GetEffect(1076, gameObject, true);
	    eff2.PlayEffect(this.transform.localPosition);
		
		return true;
	}
	
	
	#region 전투 관련 - Heal
	/// <summary>
	/// The index advances only when the list did not shrink. Example: for [A, B, C], if A removes
	/// itself, i stays 0 and B runs next instead of being skipped.
	/// </summary>
	public void PreHealOwner(Unit Target, ref double fAmount, bool bIsCritical, Skill sk)
	{
		for(int i=0; i<Buffer.Count; )
		{
			int iBufferCount = Buffer.Count;
			Buffer[i].PreHeal(Target, this, ref fAmount, bIsCritical, sk);
			if(iBufferCount > Buffer.Count) //버퍼 스킬이 추가나 제거가 발생함 인덱스를 넘어간다.
			{
				
			}
			else
			{
				i++;
			}
		}
	}
	
	/// <summary>
	/// Same shrink-safe walk as PreHealOwner, with this unit as the one being healed.
	/// </summary>
	public void PreHeal(Unit Helper, ref double fAmount, bool bIsCritical, Skill sk)
	{
		for(int i=0; i<Buffer.Count; )
		{
			int iBufferCount = Buffer.Count;
			Buffer[i].PreHeal(Helper, this, ref fAmount, bIsCritical, sk);
			if(iBufferCount > Buffer.Count) //버퍼 스킬이 추가나 제거가 발생한 상황이므로, 인덱스 증가를 시키지 않는다.
			{
				
			}
			else
			{
				i++;
			}
		}
	}
	
	public void PostHeal(Unit Helper, ref double fAmount, bool bIsCritical, Skill sk)
	{
		for(int i=0; i<Buffer.Count; )
		{
			int iBufferCount = Buffer.Count;
			Buffer[i].PostHeal(Helper, this, ref fAmount, bIsCritical, sk);
			if(iBufferCount > Buffer.Count) //버퍼 스킬이 추가나 제거가 발생한 상황이므로, 인덱스 증가를 시키지 않는다.
			{
				
			}
			else
			{
				i++;
			}
		}
	}
	
	/// <summary>
	/// Delegates the whole heal to Utility.Game.HHH with the game controller and both units.
	/// </summary>
	public virtual void HealHP(Unit Helper, double fAmount, bool bIsCritical, Skill sk = null)
	{
		Utility.Game.HHH(GC, this, Helper, fAmount, bIsCritical, sk);
	}

	#endregion
	
	#region 전투 관련 - Attacked

	/// <summary>
	/// Each buffer may change the damage and crit flag in turn, in the order AddBuffer sorted them.
	/// </summary>
	public void TakeDamage_Buffer(Unit Attacker, ref float fDamage, ref bool bIsCritical, Skill sk)
	{
		for(int i=0; i<Buffer.Count; )
		{
			int iBufferCount = Buffer.Count;
			Buffer[i].TakeDamage(Attacker, this, ref fDamage, ref bIsCritical, sk);
			if(iBufferCount > Buffer.Count) //버퍼 스킬이 추가나 제거가 발생한 상황이므로, 인덱스 증가를 시키지 않는다.
			{
				
			}
			else
			{
				i++;
			}
		}
	}
	
	/// <summary>
	/// Outgoing side of the same hook chain; this unit is the attacker.
	/// </summary>
	public void PreAttack(Unit Victim, ref float fDamage, ref bool bIsCritical, Skill sk)
	{
		for(int i=0; i<Buffer.Count; )
		{
			int iBufferCount = Buffer.Count;
			Buffer[i].PreAttack(this, Victim, ref fDamage, ref bIsCritical, sk);
			if(iBufferCount > Buffer.Count) //버퍼 스킬이 추가나 제거가 발생한 상황이므로, 인덱스 증가를 시키지 않는다.
			{
				
			}
			else
			{
				i++;
			}
		}
	}

	//해킹 방지용.
	virtual protected void CheckMH()
	{
		if(TeamIndex > 0)
			return;

		if(fAtkLevel > 5000)
		{
			string s = "Unit_CheckMH - Atk : " + fAtkLevel;
			throw new Utility.MHException(s);
		}

		if(fDefLevel > 3000)
		{
			string s = "Unit_CheckMH - Def : " + fDefLevel;
			throw new Utility.MHException(s);
		}

		if(fHP > 30000)
		{
			string s = "Unit_CheckMH - HP : " + fHP;
			throw new Utility.MHException(s);
		}

		if(fMaxHP > 30000)
		{
			string s = "Unit_CheckMH - MaxHP : " + fMaxHP;
			throw new Utility.MHException(s);
		}
		
		if(fAttackSpeed > 80)
		{
			string s = "Unit_CheckMH - AtkSpd : " + fAttackSpeed;
			throw new Utility.MHException(s);
		}
		
		if(fCriticalDamageRate > 7)
		{
			string s = "Unit_CheckMH - CriticalDamageRate : " + fCriticalDamageRate;
			throw new Utility.MHException(s);
		}
		
		if(iCriticalRate > 1000)
		{
			string s = "Unit_CheckMH - CriticalRate : " + iCriticalRate;
			throw new Utility.MHException(s);
		}
		
		if(iDodgeRate > 1000)
		{
			string s = "Unit_CheckMH - Dodge : " + iDodgeRate;
			throw new Utility.MHException(s);
		}

		if(Level > 40)
		{
			string s = "Unit_CheckMH - Level : " + Level;
			throw new Utility.MHException(s);
		}

		if(Enchant > 15)
		{
			string s = "Unit_CheckMH - Enchant : " + Enchant;
			throw new Utility.MHException(s);
		}
	}

	/// <summary>
	/// A longer existing window wins. Example: invincible until 12, at time 10 with fTime 1 the new
	/// end 11 is shorter, so nothing changes. The effect starts only if none is showing.
	/// </summary>
	public void SetInvincible(float fTime)
	{
		//현재 무적시간이 더 크다면 처리하지 않음.
		if(bIsInvincible == true && EndTime_Invincible > Time.time + fTime)
			return;
		
		bIsInvincible = true;
		EndTime_Invincible = Time.time + fTime;
		
		if(InvincibleEffect == null)
		{
			InvincibleEffect = Singleton<EffectPool>.instance.GetEffect(1023, gameObject, true);
		    InvincibleEffect.PlayEffect(this.transform.localPosition);
		}
	}
	
	//무적시간 체크.
	private IEnumerator Tick() 
	{
		while(true)
		{
			yield return new WaitForSeconds(0.2f);
			
			UpdateBuffer();		//엄청 자주 할 필요는 없으니..
			if(equipments != null)
				equipments.Update();
			
			CheckMH();

			CheckInvincible();
			
			if(bIsDied == false && bCreature)
			{
				if(AICtrl.state == AIController.State.Died && AICtrl.nextState == AIController.State.None)
				{
					AICtrl.ChangeState(AIController.State.FindTarget, false);
				}
			}
		}
	}

	/// <summary>
	/// Once the deadline passes, the effect is turned off and released so SetInvincible can start a
	/// new one.
	/// </summary>
	void CheckInvincible()
	{
		if(EndTime_Invincible < Time.time)
		{
			if(InvincibleEffect != null)
			{
				InvincibleEffect.TurnOffEffect();
				InvincibleEffect = null;
			}
			
			bIsInvincible = false;
		}
	}

	/// <summary>
	/// Buffers run first, then equipment sees the damage they produced.
	/// </summary>
	public void PostAttack(Unit Victim, ref float fDamage, ref bool bIsCritical, Skill sk)
	{
		for(int i=0; i<Buffer.Count; )
		{
			int iBufferCount = Buffer.Count;
			Buffer[i].PostAttack(this, Victim, ref fDamage, ref bIsCritical, sk);
			if(iBufferCount > Buffer.Count) //버퍼 스킬이 추가나 제거가 발생한 상황이므로, 인덱스 증가를 시키지 않는다.
			{
				
			} 
			else
			{
				i++;
			}
		}
		
		if(equipments != null)
			equipments.PostAttack(Victim, ref fDamage, ref bIsCritical, sk);
	}
	
	/// <summary>
	/// Same order as PostAttack, for damage received.
	/// </summary>
	public void PostTakeDamage(Unit Attacker, ref float fDamage, ref bool bIsCritical, Skill sk)
	{
		for(int i=0; i<Buffer.Count; )
		{
			int iBufferCount = Buffer.Count;
			Buffer[i].PostTakeDamage(Attacker, this, ref fDamage, ref bIsCritical, sk);
			if(iBufferCount > Buffer.Count) //버퍼 스킬이 추가나 제거가 발생한 상황이므로, 인덱스 증가를 시키지 않는다.
			{
				
			}
			else
			{
				i++;
			}
		}
		
		if(equipments != null)
			equipments.PostTakeDamage(Attacker, ref fDamage, ref bIsCritical, sk);
	}
	
	/// <summary>
	/// Delegates damage resolution to Utility.Game.TTT; bFightBack is passed through unchanged.
	/// </summary>
	public void TakeDamage(Unit Attacker, ref float fDamage, ref bool bIsCritical, Skill sk, bool bFightBack)
	{
        Utility.Game.TTT(GC, this, Attacker, ref fDamage, ref bIsCritical, sk, bFightBack);
	}
	
	#endregion
	
	/// <summary>
	/// Plain forward loop: the index always advances, even if a buffer changes the list.
	/// </summary>
	public void PostChangeAIState(AIController.State InState)
	{
		for(int i=0; i<Buffer.Count; ++i)
		{
			Buffer[i].PostChangeAIState(this, InState);
		}
	}
	
	/// <summary>
	/// The list is re-sorted on every add, which fixes the order of all hook chains. Every buffer,
	/// including the new one, is then told about the addition.
	/// </summary>
	public void AddBuffer(Skill sk)
	{
        Buffer.Add(sk);
        Buffer.Sort(Skill.CompareFunc);

		if(sk.IsShowBuffIcon(this))
		{
			if(Singleton<UnitInfoHUDManager>.instance.bIsShowBuffIcon == true)
				Singleton<UnitInfoHUDManager>.instance.Active(this);
		}
		
		for(int i=0; i<Buffer.Count; ++i)
		{
			Buffer[i].PostAddBuffer(this, sk);
		}
	}
	
	/// <summary>
	/// Removes the first matching entry; the remaining buffers are notified.
	/// </summary>
	public void RemoveBuffer(Skill sk)
	{
		Buffer.Remove(sk);
		
		for(int i=0; i<Buffer.Count; i++)
		{
			Buffer[i].PostRemoveBuffer(this, sk);
		}
	}
	
	/// <summary>
	/// Pooled neighbour collector. nodes belongs to one instance, but checks is static and shared
	/// by every search, so anything visited stays excluded until Clear.
	/// </summary>
	class NodeCollector : Utility.PoolElement
	{
		public List<Node> nodes = new List<Node>();
		static public List<Node> checks = new List<Node>();
		
		static public void Clear()
		{
			checks.Clear();
		}
		
		/// <summary>
		/// Linear scan, so the cost grows with the number of nodes already visited in the search.
		/// </summary>
		public bool AddChecks(Node node)
		{
			for(int i = 0; i < checks.Count; ++i)
			{
				if(checks[i] == node)
					return false;
			}
			
			checks.Add(node);
			return true;
		}
		
		public override void Reset()
		{
			nodes.Clear();
		}
		
		public override void OnEnterPool()
		{
			
		}
		
		/// <summary>
		/// GetConnections calls NodeDele once for each neighbour, which adds only unseen nodes.
		/// </summary>
		public void CollectNodes(Node node, bool bIncSelf = true)
		{
			if(bIncSelf)
				nodes.Add(node);
			
			node.GetConnections(NodeDele);
		}
		
		public void NodeDele(Node node)
		{
			if(AddChecks(node))
				nodes.Add(node);
		}
	}
	
	
	/// <summary>
	/// One entry per unit; a repeat failure does not refresh its timestamp.
	/// </summary>
	public void AddFaildTarget(Unit ut)
	{
		for(int i=0; i<ListFailedTargets.Count; i++)
		{
			if(ListFailedTargets[i].Target == ut)
				return;
		}
		
		FailedTarget ft = new FailedTarget();
		ft.Target = ut;
		ft.Time = Time.time;
		
		ListFailedTargets.Add(ft);
	}
	
	public bool IsExistFailedTarget(Unit ut)
	{
		for(int i=0; i<ListFailedTargets.Count; i++)
		{
			if(ListFailedTargets[i].Target == ut)
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// Drops entries older than 1 second; after RemoveAt the index stays put because the next entry
	/// slides into it.
	/// </summary>
	public void UpdateFailedTarget()
	{
		for(int i=0; i<ListFailedTargets.Count; )
		{
			if(ListFailedTargets[i].Time + 1f < Time.time)
			{
				ListFailedTargets.RemoveAt(i);
			}
			else
			{
				i++;
			}
		}
	}
	
	public void ClearFailedTargets()
	{
		ListFailedTargets.Clear();
	}
	
	/// <summary>
	/// Considers only living, initialised, visible enemies in the same area that are not on the
	/// failed list. Returns the one with the lowest raw fHP; on a tie, the first found wins.
	/// </summary>
	public Unit FindTargetSmallestHP()
	{
		Unit ut = null;
		double fMini = float.MaxValue;
		for(int i=0; i<GC.GetUnitNum(); i++)
		{
			Unit ct = GC.GetUnit(i);
			
			if(ct.AreaIndex != AreaIndex || ct.GetTeamIndex() == GetTeamIndex() || ct.bIsDied || ct.bCreature == false)
				continue;
			
			if(ct.bIsHidden == true && ct.bIsDetected == false)
				continue;
			
			if(IsExistFailedTarget(ct) == true)
				continue;
			
			double fHP = ct.fHP;
			
			if(fHP < fMini)
			{
				fMini = fHP;
				ut = ct;
			}
		}
		
		return ut;
	}
	
	//타케팅이 더 중요시 되는 캐릭터..
	public Unit FindPriorityTarget()
	{
		if(Priority_Search == PriorityTarget.PFT_Normal)
			return null;
		
		Unit	retUnit = null;
		float	MinDist = 10000f;
		
		for(int i=0; i<GC.GetUnitNum(); i++)
		{
			Unit ct = GC.GetUnit(i);
			
			if(ct.AreaIndex != AreaIndex || ct.GetTeamIndex() == GetTeamIndex() || ct.bIsDied
			   || (ct.bIsHidden == true && ct.bIsDetected == false))
				continue;
			
			if((ct.PriorityType & Priority_Search) == 0)
				continue;
			
			if(IsInSiteRange(ct) == false)
				continue;
			
			float ctDist = Vector3.Distance(ct.GetPosition(), GetPosition());
			
			if(ctDist < MinDist)
			{
				MinDist = ctDist;
				retUnit = ct;
			}
		}
		
		return retUnit;
	}
	
	/// <summary>
	/// Base units pick no heal target; healer subclasses override this.
	/// </summary>
	public virtual Unit FindHealTarget(float LowerHP)
	{
		return null;
	}
	
	//버프 포함.
	
	public double GetMaxHP()
	{
		double dBase = fMaxHP;
		double value = fMaxHP + (dBase * BuffStatRate.fAdd_MaxHP) + (dBase * GuildBuffRate.fAdd_MaxHP);
		
		if(value < 0f)
			value = 0f;
		
		return value;
	}
	
	/// <summary>
	/// Seconds between attacks: 60 divided by the buffed speed. Example: 40 with +50% gives 60/60 =
	/// 1 s. A buffed speed of 0 yields infinity.
	/// </summary>
	public float GetAttackSpeed()
	{
		float fBase = fAttackSpeed;
		return Mathf.Max(0, 60f / (fBase + (fBase * BuffStatRate.fAdd_AttackSpeed) + (fBase * GuildBuffRate.fAdd_AttackSpeed)));
	}
	
	public float GetAttackLevel()
	{
		float fBase = fAtkLevel;
		return Mathf.Max(0, fBase + (fBase * BuffStatRate.fAdd_AtkLevel) + (fBase * GuildBuffRate.fAdd_AtkLevel));
	}
	
	/// <summary>
	/// Sum of all buffers' contributions, clamped to the 0–1 range.
	/// </summary>
	public float GetTargetDefLevelRate()
	{
		float fValue = 0f;
		for(int i=0; i<Buffer.Count; ++i)
		{
			fValue += Buffer[i].GetTargetDefLevelRate(this);
		}
		fValue = Mathf.Clamp(fValue, 0f, 1f);
		return fValue;
	}
	
	public float GetDefLevel()
	{
		float fBase = fDefLevel;
		return Mathf.Max(0, fBase + (fBase * BuffStatRate.fAdd_DefLevel) + (fBase * GuildBuffRate.fAdd_DefLevel));
	}
	
	public float GetCriticalDamageRate()
	{
		float fBase = fCriticalDamageRate;
		return Mathf.Max(0, fBase + (fBase * BuffStatRate.fAdd_CriticalDamageRate) + (fBase * GuildBuffRate.fAdd_CriticalDamageRate));
	}
	
	/// <summary>
	/// Each bonus is truncated separately: 150 with a 0.1 buff adds 15, giving 165.
	/// </summary>
	public int GetCriticalRate()
	{
		float fBase = (float)iCriticalRate;
		int fValue = iCriticalRate + (int)(fBase * BuffStatRate.fAdd_CriticalRate) + (int)(fBase * GuildBuffRate.fAdd_CriticalRate);
		return Mathf.Max(0, fValue);
	}
	
	/// <summary>
	/// Flat points from both buff sets, floored at 0.
	/// </summary>
	public int GetDodgeRate()
	{
		return Mathf.Max(0, iDodgeRate + BuffStatRate.iAdd_DodgeRate + GuildBuffRate.iAdd_DodgeRate);
	}
	
	//이속감소 저항율..
	public float GetResistDistemperatureRate()
	{
		return Mathf.Max(0,BuffStatRate.fAdd_ResistDistempRate);
	}


	/// <summary>
	/// Rebuilds BuffStatRate from scratch so expired buffers stop counting. HP is then clamped to
	/// the new maximum, since losing an HP buff lowers it.
	/// </summary>
	public void UpdateBuffer()
	{
		BuffStatRate.Reset();
		
		for(int i=0; i<Buffer.Count; ++i)
		{
			BuffStatRate.fAdd_AtkLevel				+= Buffer[i].GetAttackLevel(this);
			BuffStatRate.fAdd_AttackSpeed			+= Buffer[i].GetAttackSpeed(this);
			BuffStatRate.fAdd_CriticalDamageRate	+= Buffer[i].GetCriticalDamageRate(this);
			BuffStatRate.fAdd_CriticalRate			+= Buffer[i].GetCriticalRate(this);
			BuffStatRate.fAdd_DefLevel				+= Buffer[i].GetDefLevel(this);
			BuffStatRate.fAdd_MaxHP					+= Buffer[i].GetHP(this);
			BuffStatRate.fAdd_MoveSpeed				+= Buffer[i].GetMoveSpeed(this);
			BuffStatRate.iAdd_DodgeRate				+= Buffer[i].GetDodgeRate(this);
			BuffStatRate.fAdd_ResistDistempRate		+= Buffer[i].GetResistDistemperatureRate(this);
		}

		if(fHP > GetMaxHP())
		{
			fHP = GetMaxHP();
		}
	}
	
	
	virtual public void NotifyCalledServant(Unit ut, Skill InCalledSkill)
	{
		
	}
	
	/// <summary>
	/// Records the loss so owner logic can read when and which servant died and which skill
	/// summoned it.
	/// </summary>
	virtual public void NotifyDiedServant(Unit ut, Skill InCalledSkill)
	{
		fServantDiedTime = Time.time;
		DiedServant = ut;
		CalledSkill = InCalledSkill;
	}


	/// <summary>
	/// Same as the other overload with bFightBack false.
	/// </summary>
	public void TakeDamage(Unit Attacker, ref float fDamage, ref bool bIsCritical, Skill sk)
	{
		Utility.Game.TTT(GC, this, Attacker, ref fDamage, ref bIsCritical, sk, false);
	}

	
	/// <summary>
	/// Out-of-range indices report zero for both values. Example: cool time 10 with a start 4 s ago
	/// leaves 6.
	/// </summary>
	public void GetActiveSkill_CoolTime(int iIndex, ref float fRemainTime, ref float fCoolTime)
	{
		if(iIndex < 0 || iIndex >= ActiveSkills.Count)
		{
			fRemainTime = 0f;
			fCoolTime = 0f;
			return;
		}
		
		fCoolTime = ActiveSkills[iIndex].Res_Skill.CoolTime;
		float fTime = (Time.time - ActiveSkills[iIndex].StartTime);
		
		if(fTime > fCoolTime)
		{
			fRemainTime = 0f;
		}
		else
		{
			fRemainTime = fCoolTime - fTime;
		}
	}
	
	//수동 스킬 발동.
	public bool UseActiveSkill(int iIndex, out Skill.Reason reason)
	{
		reason = Skill.Reason.Normal;
		
		if(ActiveSkills.Count <= iIndex)
		{
			return false;
		}
		
		if(AICtrl.IsCanControl() == false)
		{
			return false;
		}
		
		if(ActiveSkills[iIndex].IsUsable() == true)
		{
			ActiveSkills[iIndex].Action();
			return true;
		}
		else
		{
			reason = ActiveSkills[iIndex].Reason_CannotUse;
			return false;
		}
	}
	
	/// <summary>
	/// For 0.1 s after a hit the tint is 3; afterwards it is set back to WantedColorScale once and
	/// left alone. Skin must be non-null.
	/// </summary>
	protected virtual void UpdateUnitColor()
	{
		// 데미지를 받았을 때 
		if(TakeDamageTime + DamageColorDuration > Time.time)
		{
			float v = 3f;
			CurrentColorScale = v;
			Skin.SetFloat("_TintScale", CurrentColorScale);
			return;
		}
		
		//회복 여부에 따른 리턴값에 따라
		if(CurrentColorScale != WantedColorScale)
		{
			float v = WantedColorScale;
			CurrentColorScale = v;
			Skin.SetFloat("_TintScale", CurrentColorScale);
		}
	}

    /// <summary>
    /// A friend whose owner is gone adopts the first living unit in GC.MyUnits. It dies when none
    /// is left or once its lifetime passes: spawned at 100 with 30 s, it dies after 130.
    /// </summary>
    protected virtual void UpdateFriend()
    {
		if(IsFriend==0 || bIsDied || FriendDurationTime <= 0f)
			return;

		if(Owner==null || Owner.bIsDied)
		{
			Owner = null;
			for(int i=0; i<GC.MyUnits.Count; i++)
			{
				if(!GC.MyUnits[i].bIsDied)
				{
					Owner = GC.MyUnits[i];
					break;
				}
			}
		}

		if(Owner == null)
			Died();
		else if(SpawnedTime+FriendDurationTime < Time.time)
			Died();
		else if(IsFriend==1)
			Singleton<FriendInfoHUDManager>.instance.Active(this);
    }

	/// <summary>
	/// Does nothing until Init has created the AI controller.
	/// </summary>
	protected virtual void FixedUpdate()
	{
		if(AICtrl == null)
			return;

		if(bIsFreeze == false)
			UpdateMove();
	}
	
	/// <summary>
	/// UpdateFriend and CheckFalling run every frame, even while frozen.
	/// </summary>
	protected virtual void Update()
	{
		if(bIsFreeze == false)
			UpdateAnimation();
		UpdateUnitColor();

		if(DiedTime != 0 && Time.time - DiedTime > DisableSecond)
		{
			gameObject.SetActive(false);
		}

		UpdateFriend();
		CheckFalling();
	}

	/// <summary>
	/// Fires when the unit drops more than 60 below its baseline, so a spawn at y 10 triggers below
	/// -50. It moves near the first living unit of its team in GC's list (within 50 and raised 5,
	/// else within 100), takes the new height as baseline and copies that unit's AI state.
	/// </summary>
	protected void CheckFalling()
	{
		if(bIsSpawned == false || bIsDied == true || FirstSpawnYPos - 60f < transform.position.y)
			return;
		
		Vector3 v;
		v = new Vector3();
		Unit aliveUnit = null;
		
		for(int i=0; i<GC.GetUnitNum(); i++)
		{
			Unit ut = GC.GetUnit(i);
			
			if(ut.GetTeamIndex() == GetTeamIndex() && ut.bIsDied == false)
			{
				aliveUnit = ut;
				break;
			}
		}
		
		if(aliveUnit == null)
		{
			return;
		}
		
		Vector3 vTargetPos = aliveUnit.transform.position;
		
		float fSearchRadius = 50f;
		
		if(GetNearestPositionTarget(vTargetPos, ref v, fSearchRadius))
		{
			v.y += 5.0f;
			SetPosition(v);
		}
		else
		{
			fSearchRadius = 100f;
			if(GetNearestPositionTarget(vTargetPos, ref v, fSearchRadius))
			{
				SetPosition(v);
			}
		}
		
		FirstSpawnYPos = v.y;
		
		AICtrl.ChangeState(aliveUnit.AICtrl.state);
	}

	/// <summary>
	/// Setting every deadline to now makes all timed states expire at once; the effect reference is
	/// dropped without being turned off.
	/// </summary>
	protected void ClearUnitValue()
	{
		bIsFreeze = false;
		bBinding = false;
		bIsDetected = false;
		bIsHidden = false;
		bIsInvincible = false;
		
		EndTime_Invincible = Time.time;
		EndTime_Sleep = Time.time;
		EndTime_Binding = Time.time;
		EndTime_Frozen = Time.time;
		EndTime_Freezing = Time.time;
		
		InvincibleEffect = null;
	}

	/// <summary>
	/// Resist rate × 1000 is a per-thousand chance to ignore the effect: 0.25 gives 250 in 1000,
	/// and a resisted effect returns false with zero time. Freezing, Frozen and Sleeping switch the
	/// AI state and set their deadline; None only sets the binding deadline. Any other state is
	/// rejected unchanged.
	/// </summary>
	public virtual bool SetDistemperature(AIController.State InState, float InStartTime, float InForSec, out float InTotalTime)
	{
		//저항율 만큼
		float fResistRate = Mathf.Max(0,GetResistDistemperatureRate());
		int iRate = (int)(fResistRate * 1000f);

		if(iRate > 0 && Utility.Math.IsInRandom(iRate, 1000))
		{
			InTotalTime = 0f;
			Effect eff = Singleton<EffectPool>.instance.GetEffect(1170, gameObject, true);
			eff.PlayEffect(this.transform.position, 0.5f);
			return false;
		}
		
		InTotalTime = InForSec;
		
		switch(InState)
		{
		case AIController.State.Freezing:
			AICtrl.ChangeState(InState);
			EndTime_Freezing = InStartTime + InTotalTime;
			break;
		case AIController.State.Frozen:
			AICtrl.ChangeState(InState);
			EndTime_Frozen = InStartTime + InTotalTime;
			break;
		case AIController.State.Sleeping:
			AICtrl.ChangeState(InState);
			EndTime_Sleep = InStartTime + InTotalTime;
			break;
		case AIController.State.None:
			EndTime_Binding = InStartTime + InTotalTime;
			break;
		default:
			return false;
		}
		return true;

	}
	
	/// <summary>
	/// Divides by the buffed maximum; a maximum of 0 makes the double division yield infinity or
	/// NaN.
	/// </summary>
	public float GetHPRate()
	{
		return (float)(fHP / GetMaxHP());
	}
}
