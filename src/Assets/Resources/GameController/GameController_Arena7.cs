/*
 * Runs a timed five-versus-five hero battle between the player's deck and an enemy party from the
 * arena start protocol, with reserve heroes brought in as units die. Init builds both teams with
 * formation positions and records each one in an SUnitInfo list. The inherited state machine then
 * runs BattleWaiting, BattleReady (intro, then a five-minute timer) and BattleBegin, which polls
 * for a winner. While it runs, two coroutines retarget units. DiedCallback counts kills, works out
 * kill gold and spawns the next reserve. The kill totals set the result value that
 * RequestStoryModeEnd sends to the server.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class GameController_Arena7 : GameController
{
	/// <summary>
	/// Per-hero battle record kept alongside each Unit: its retargeting role, kills scored, whether
	/// its own death was already counted, and the deck value used as the base for kill gold.
	/// </summary>
	public class SUnitInfo
	{
		/// <summary>
		/// Kills credited to this hero. KilledMessage reads it before incrementing, so it also
		/// picks the ConsKill multiplier for the next kill.
		/// </summary>
		public int KillCount;
		public enum EType : int
		{
			None		= 0,
			Attacker	= 1,
			Ranger		= 2,

		}
		public EType	type;
		/// <summary>
		/// Time.time after which SetMyUnitsTarget or SetEnemyUnitsTarget may roll a retarget again;
		/// it starts at 0, so the first pass always rolls.
		/// </summary>
		public float	fChangeSec;
		public Unit		ut;
		/// <summary>
		/// Set the first time this hero's death is counted, so a second DiedCallback for the same
		/// unit adds no kill or gold.
		/// </summary>
		public bool		bKilled;
		public float DeckPoint;
		public SUnitInfo(Unit InUt, float t, EType InType, float InDeckPoint)
		{
			ut = InUt;
			fChangeSec = t;
			type = InType;
			DeckPoint = InDeckPoint;
		}

	}

	/// <summary>
	/// Entries are in deck-slot order with empty slots skipped. SpawnNextUnit brings in reserves
	/// from index StartPartyNum onward, and BattleBegin sets each unit's SpawnPointIndex to its
	/// position here, which KilledMessage uses to find the entry.
	/// </summary>
	public List<SUnitInfo> MyUnitsInfo = new List<SUnitInfo>();
	public List<SUnitInfo> EnemysInfo = new List<SUnitInfo>();

	/// <summary>
	/// Formation grid origins for both sides. A grid cell (x, y) is placed at base + (XPer*x,
	/// ZPer*y), and the opposite signs mirror the two formations toward each other.
	/// </summary>
	Vector3 AllyBase = new Vector3(-7f, 3.5f, 22f);
	Vector3 EnemyBase = new Vector3(-128f, 3.5f, 78f);
	float AllyXPer = -14;
	float AllyZPer = 14;
	float EnemyXPer = 14;
	float EnemyZPer = -14;

	const int StartPartyNum = 5;

	/// <summary>
	/// A target at or below 10% HP keeps attackers on it and pulls rangers onto it.
	/// </summary>
	const float LowHealthRate = 0.1f;
	/// <summary>
	/// These defaults are replaced in Init by the server-tuned values, or by Init's own fallbacks
	/// when those are not positive.
	/// </summary>
	int MeleeChangeRate = 330;
	int RangeChangeRate = 160;
	float MeleeChangedSeconds = 7f;
	float RangeChangedSeconds = 5f;

	const int TotalMinutes = 5;
	/// <summary>
	/// True from the timer start until a side is wiped out. UpdateTime uses it to refuse a second
	/// start and to stop, and UpdateAilveUnits reads it to decide whether a timeout counts.
	/// </summary>
	bool bStartCount = false;
	System.TimeSpan RemainTime;
	UILabel LbTimer;

	bool bIsFriendBattle = false;

	//킬 수당은 적 전투력 limit / 보상 골드
	float[] ConsKill = new float[] {1, 1.2f, 1.4f, 1.7f, 2f, 2.5f, 3f};
	/// <summary>
	/// Multiplier indexed by the attacker's kill count before the kill, rising from 1 for a first
	/// kill to 3 for a seventh.
	/// </summary>
	PlayerController_Arena7 ArenaPC;

	WebProtocol_ArenaEnd ArenaEndPtc;
	WebProtocol_ArenaStart ArenaStartPtc;
	UIBattleArenaStartInfo UIArenaStart;
	/// <summary>
	/// Index into EnemysInfo or MyUnitsInfo of the next reserve to bring in. Both are set to
	/// StartPartyNum once the starting parties are built.
	/// </summary>
	int EnemySpawnedCount = 0;
	int AllySpawnedCount = 0;

	/// <summary>
	/// Shared by KilledMessage and ArenaSpawn to build colored names. Each user sets Length to 0
	/// after reading so the next one starts empty.
	/// </summary>
	StringBuilder sb = new StringBuilder();
	/// <summary>
	/// Kill totals per side, which ClientClearMap and ClientFailedArea turn into the result value.
	/// </summary>
	CryptoFloat encAllyKillCount = new CryptoFloat("ArenaAllyKillCount");
	CryptoFloat encEnemyKillCount = new CryptoFloat("ArenaEnemyKillCount");

	void Awake()
	{
		Init();
	}

	protected override void Init()
	{
		// Each tuning value falls back to a local default when the server value is zero or
		// negative. These fallbacks differ from the field initializers, which are always
		// overwritten here.
		MeleeChangeRate = Utility.Game.ArenaHeroMeleeRate > 0 ? Utility.Game.ArenaHeroMeleeRate : 500;
		RangeChangeRate = Utility.Game.ArenaHeroRangeRate > 0 ? Utility.Game.ArenaHeroRangeRate : 330;
		MeleeChangedSeconds = Utility.Game.ArenaHeroMeleeSeconds > 0 ? Utility.Game.ArenaHeroMeleeSeconds : 5f;
		RangeChangedSeconds = Utility.Game.ArenaHeroRangeSeconds > 0 ? Utility.Game.ArenaHeroRangeSeconds : 3f;

		MaxDmgPoint 	= 0;
		MaxHealPoint 	= 0;
		TotAttackCount	= 0;

		ArenaEndPtc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaEnd)) as WebProtocol_ArenaEnd;
		ArenaStartPtc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaStart)) as WebProtocol_ArenaStart;
		// The start protocol must be fetched before InitEnemies and CalcDeckPointEnemy, which read
		// its enemy heroes and items.
		bIsFriendBattle = ArenaStartPtc.bIsFriendBattle;

		Unit.ActiveSkillCount = 2;

		// Keeps the device screen awake for the whole battle.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		Singleton<UnitInfoHUDManager>.instance.Dummy();
		Singleton<UnitDamageHUDManager>.instance.Dummy();
		InitEffect();

		// Two cooldown slots, both ready at once and with zero cool time.
		GlobalCoolDownEndTime = new float[2];
		GlobalCoolDownEndTime[0] = Time.time;
		GlobalCoolDownEndTime[1] = Time.time;

		GlobalCoolTime = new float[2];
		GlobalCoolTime[0] = 0;
		GlobalCoolTime[1] = 0;

		InitSpawnPoints(); 

		// Allies are built before enemies. The order also matters for InitBattleMessage below,
		// which empties the enemy hero arrays that InitEnemies reads.
		InitUnits();
		CurrentArea = 1;
		UnitIndex = 0;

		// Loads spawn data set 0 only when none has been selected yet.
		if(Singleton<SpawnManager>.instance.iCurrentIndex < 0)
		{
			Singleton<SpawnManager>.instance.SetSpawnData(0);
		}

		InitEnemies();

		cameraMover = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraMover>();
		
		triggers = GameObject.FindGameObjectsWithTag("AreaTrigger");

		GameObject obj = GameObject.Instantiate(Resources.Load("Prefabs/UI/Anchor_ChangeScreen"), Vector3.zero, Quaternion.identity) as GameObject;
		GameObject uiCamera = GameObject.Find("UICamera");
		obj.transform.parent = uiCamera.transform;
		obj.transform.localScale = Vector3.one;
		UIAnchor Anchor = obj.GetComponent<UIAnchor>();
		Anchor.uiCamera = uiCamera.GetComponent<Camera>();
		screenChanger = obj.GetComponentInChildren<ScreenChanger>();

		// init battle message
		InitBattleMessage();

		// Precaches the two effects that ArenaSpawn plays on every reserve hero.
		Singleton<EffectPool>.instance.ForcePrecache(1075, 2);
		Singleton<EffectPool>.instance.ForcePrecache(1076, 2);

		ArenaPC = gameObject.GetComponent<PlayerController_Arena7>();
		GameObject uiPlayer = GameObject.FindGameObjectWithTag("UICamera").gameObject;
		// Timer label that UpdateTime writes each second.
		LbTimer = uiPlayer.transform.FindChild("Anchor_Top/Panel/LbDesc").GetComponent<UILabel>();
	}

	protected override void InitBattleMessage()
	{
		Transform msgCamera = GameObject.FindGameObjectWithTag("UIMsgCamera").transform;

		// 일반
		Transform Anchor_NBM = msgCamera.transform.FindChild("BattleMsgNormalAnchor");
		UIBattleMessage = Anchor_NBM.FindChild("PN_BattleMsg").GetComponent<UIBattleMsg_Base>();
		UIBattleMessage.InitUI();

		// Switches the shared battle message UI to arena mode and keeps the result panel it
		// returns for the end-of-battle kill counts and points.
		UIBattleResult = UIBattleMessage.InitArenaBattleMode();

		GameObject obj2 = Instantiate(Resources.Load("Prefabs/UI/PnBattleArenaStart"), Vector3.zero, Quaternion.identity) as GameObject;
		obj2.transform.parent = Anchor_NBM;
		obj2.transform.localPosition = new Vector3(800f, 20f, 0f);
		obj2.transform.localScale = Vector3.one;

		// Scales the start panel for screens wider than 800:450 (16:9). At 1920x1080 the ratio is
		// 2.4 and widthAdjust is 1920/1920 = 1; at 2400x1080 it becomes 2400/1920 = 1.25.
		float screenRatioInv = (float)Screen.height / 450f;
		float widthAdjust = (float)Screen.width / (800f*screenRatioInv);
		Vector3 adjustVector = obj2.transform.localScale;
		adjustVector *= widthAdjust;
		obj2.transform.localScale = adjustVector;

		UIArenaStart = obj2.GetComponent<UIBattleArenaStartInfo>();
		UIArenaStart.InitUI(this, UIBattleMessage);

		// Clears the enemy hero data after InitEnemies has already used it, so it does not carry
		// over to a later battle.
		for(int iIndex = 0; iIndex < ArenaStartPtc.EnemyHerosInfo.Length; ++iIndex)
		{
			ArenaStartPtc.bExistHeros[iIndex] = false;
			ArenaStartPtc.EnemyHerosInfo[iIndex] = null;
		}
	}

	/// <summary>
	/// Counts down from five minutes, showing mm:ss before each one-second wait, so the label reads
	/// 05:00 first. It stops early once bStartCount is cleared. On reaching zero it shows 00:00 and
	/// leaves bStartCount true, so UpdateAilveUnits ends the battle as a failure.
	/// </summary>
	IEnumerator UpdateTime()
	{
		if(bStartCount == true)
			yield break;

		RemainTime = new System.TimeSpan(0, TotalMinutes, 0 );
		bStartCount = true;
		while(true)
		{
			if(!bStartCount)
				yield break;

			if(RemainTime <= System.TimeSpan.Zero)
			{
				LbTimer.text = "00:00";
				yield break;
			}

			LbTimer.text = string.Format("{0:D2}:{1:D2}", RemainTime.Minutes, RemainTime.Seconds);
			RemainTime = RemainTime.Subtract( new System.TimeSpan(0, 0, 1) );
			yield return new WaitForSeconds(1f);
		}
	}
	


	protected override void InitUnits()
	{
		InitUnitsByDeck();
	}

	/// <summary>
	/// Builds enemy units from the start protocol, skipping slots marked absent. The first five
	/// slots are placed by the enemy formation and spawned visibly. Later slots are created at the
	/// origin with spawn index -1 and left unspawned as reserves.
	/// </summary>
	protected override void InitEnemies()
	{
		if(ArenaStartPtc != null)
		{
			HeroInfo statInfo;

			// The loop runs over as many slots as deck 4 has, and these index the enemy arrays.
			for(int iIndex = 0; iIndex < Singleton<AccountInfo>.instance.GetDeckInfo(4).Length; ++iIndex)
			{
				if(ArenaStartPtc.bExistHeros[iIndex] == false)
					continue;

				statInfo = ArenaStartPtc.EnemyHerosInfo[iIndex];

				GameObject	obj = Instantiate(UnitPrefab) as GameObject;
				obj.name = "Enemy" + iIndex;
				// res creature load
				ResCreature resCreature = ResouceManager.instance.GetRes(statInfo.ResID);
				Unit unit;
				// Healer, summoner and mixed support classes get the Unit_Healer component; every
				// other class gets a plain Unit.
				if(resCreature.Class == ResCreature.eClassType.Support_Heal
				   || resCreature.Class == ResCreature.eClassType.Summon
				   || resCreature.Class == ResCreature.eClassType.Support_Mix)
				{
					unit = obj.AddComponent<Unit_Healer>();
				}
				else
				{
					unit = obj.AddComponent<Unit>();
				}
				if(iIndex >= 5)
				{
					unit.Init(UnitIndex++, statInfo.ResID, statInfo.Level, statInfo.Grade, statInfo.Enchant, 1, 1, -1, Vector3.zero, Quaternion.identity, this, 0, 0);
				}
				else
				{
					SpawnPoint sp = FindPlayerStartPoint(iIndex, 1);
					Vector2 vVaild = Singleton<ArenaFormationTable>.instance.GetFormationMatrixIndex(iIndex, ArenaStartPtc.EnemyFormation);
	
					// Moves the spawn point object itself onto the formation cell. With EnemyXPer
					// 14 and EnemyZPer -14, cell (1, 2) lands at x = -128 + 14 = -114 and z = 78 -
					// 28 = 50.
					sp.transform.position = new Vector3(EnemyBase.x + EnemyXPer * vVaild.x, sp.transform.position.y,  EnemyBase.z + EnemyZPer * vVaild.y);
					unit.Init(UnitIndex++, statInfo.ResID, statInfo.Level, statInfo.Grade, statInfo.Enchant, 1, 1, sp.Index, sp.transform.position, sp.gameObject.transform.rotation, this, 0, 0);
				}
				
				ListUnits.Add(unit);
				Enemies.Add(unit);

				SUnitInfo.EType eType;
				
				// Melee or unclassed heroes retarget as attackers, and the three ranged classes as
				// rangers. Any other class is None, which both targeting passes skip.
				if(unit.ClassType == ResCreature.eClassType.Melee_Deal  || unit.ClassType == ResCreature.eClassType.None)	// testCode
				{
					eType = SUnitInfo.EType.Attacker;
				}
				else if(unit.ClassType == ResCreature.eClassType.Ranged_Explosion  
				        || unit.ClassType == ResCreature.eClassType.Ranged_Magic  
				        || unit.ClassType == ResCreature.eClassType.Ranged_Piercing)
				{
					eType = SUnitInfo.EType.Ranger;
				}
				else
				{
					eType = SUnitInfo.EType.None;
				}
				// battle type
				ResSkill resSkill = ResouceManager.instance.GetResSkill(50007);
				// Each unit gets its own active copy of skill 50007 as an auto skill.
				if (resSkill != null) 
				{
					
					GameObject battleObj = new GameObject("Skill_Herobattle_all_Enemy");
					Skill skill = battleObj.AddComponent(resSkill.ClassName) as Skill;
					skill.Init(resSkill, string.Empty, unit, this);
					unit.AutoSkills.Add(skill);
					skill.gameObject.SetActive(true);
				}

				// temp formation skill
				resSkill = ResouceManager.instance.GetResSkill(Singleton<ArenaFormationTable>.instance.GetFormationSkillIndex(ArenaStartPtc.EnemyFormation));
				// The formation skill is added to the unit's auto skills but left inactive.
				if(resSkill != null)
				{
					GameObject skillsObj = new GameObject("Skill_Formation_Enemy");
					Skill skill = skillsObj.AddComponent(resSkill.ClassName) as Skill;
					skill.Init(resSkill, string.Empty, unit, this);
					unit.AutoSkills.Add(skill);
					skill.gameObject.SetActive(false);
				}
				
				if(iIndex >= 5)
				{
					unit.Spawn(false);
				}
				else
				{
					unit.Spawn(true);
				}
				unit.SetHeroInfo(statInfo);
				// The enemy's deck point is priced from the enemy item list in the protocol, not
				// from the player's inventory.
				EnemysInfo.Add(new SUnitInfo(unit, 0, eType, CalcDeckPointEnemy(statInfo)));
			}

			// Set to five without regard to how many enemies exist. SpawnNextUnit compares it with
			// EnemysInfo.Count before use.
			EnemySpawnedCount = StartPartyNum;
		}
	}
	
	// 덱정보 기반으로 사이드에 만들어 놓음
	protected override void InitUnitsByDeck()
	{
		{
			ResCreature res;
			Unit unitSpawnable;
			GameObject obj;
			// Same build as InitEnemies but for the player's deck 4 on team 0. It uses the
			// account's saved arena formation, and empty slots are skipped rather than marked.
			for(int iIndex = 0; iIndex < Singleton<AccountInfo>.instance.GetDeckInfo(4).Length; ++iIndex)
			{
				HeroInfo statInfo = Singleton<AccountInfo>.instance.GetHero(4, iIndex);

				if(statInfo == null)
					continue;

				obj = Instantiate(UnitPrefab) as GameObject;
				obj.name = "MyUnit_" + iIndex;

				res = ResouceManager.instance.GetRes(statInfo.ResID);
				
				if(res.Class == ResCreature.eClassType.Support_Heal
				   || res.Class == ResCreature.eClassType.Summon
				   || res.Class == ResCreature.eClassType.Support_Mix)
				{
					unitSpawnable = obj.AddComponent<Unit_Healer>();
				}
				else
				{
					unitSpawnable = obj.AddComponent<Unit>();
				}

				if(iIndex >= StartPartyNum)
				{
					unitSpawnable.Init(UnitIndex++, statInfo.ResID, statInfo.Level, statInfo.Grade, statInfo.Enchant, 0, 0, -1, Vector3.zero, Quaternion.identity, this, 0, 0);
				}
				else
				{
					SpawnPoint sp = FindPlayerStartPoint(iIndex, 0);
					Vector2 vVaild = Singleton<ArenaFormationTable>.instance.GetFormationMatrixIndex(iIndex, (ArenaFormationTable.EFormationType)Singleton<AccountInfo>.instance.Account.ArenaPartyFormation );

					// With AllyXPer -14 and AllyZPer 14, cell (1, 2) lands at x = -7 - 14 = -21
					// and z = 22 + 28 = 50, mirroring the enemy placement.
					sp.transform.position = new Vector3(AllyBase.x + AllyXPer * vVaild.x, sp.transform.position.y,  AllyBase.z + AllyZPer * vVaild.y);

					// Only starting heroes get a player start slot; reserves are created at the
					// origin.
					unitSpawnable.PlayerStartSlot = iIndex;
					unitSpawnable.Init(UnitIndex++, statInfo.ResID, statInfo.Level, statInfo.Grade, statInfo.Enchant, 0, sp.AreaIndex, sp.Index, sp.gameObject.transform.position, sp.gameObject.transform.rotation, this, 0, 0);
				}

				ListUnits.Add(unitSpawnable);
				MyUnits.Add(unitSpawnable);

				SUnitInfo.EType eType;
				
				if(unitSpawnable.ClassType == ResCreature.eClassType.Melee_Deal  || unitSpawnable.ClassType == ResCreature.eClassType.None)	// testCode
				{
					eType = SUnitInfo.EType.Attacker;
				}
				else if(unitSpawnable.ClassType == ResCreature.eClassType.Ranged_Explosion  
				        || unitSpawnable.ClassType == ResCreature.eClassType.Ranged_Magic  
				        || unitSpawnable.ClassType == ResCreature.eClassType.Ranged_Piercing)
				{
					eType = SUnitInfo.EType.Ranger;
				}
				else
				{
					eType = SUnitInfo.EType.None;
				}
				// battle type
				ResSkill resSkill = ResouceManager.instance.GetResSkill(50007);
				if (resSkill != null) 
				{
					
					GameObject battleObj = new GameObject("Skill_Herobattle_all");
					Skill skill = battleObj.AddComponent(resSkill.ClassName) as Skill;
					skill.Init(resSkill, string.Empty, unitSpawnable, this);
					unitSpawnable.AutoSkills.Add(skill);
					skill.gameObject.SetActive(true);
				}

				// temp formation skill
				resSkill = ResouceManager.instance.GetResSkill(Singleton<ArenaFormationTable>.instance.GetFormationSkillIndex((ArenaFormationTable.EFormationType)Singleton<AccountInfo>.instance.Account.ArenaPartyFormation ));
				if(resSkill != null)
				{
					GameObject skillsObj = new GameObject("Skill_Formation");
					Skill skill = skillsObj.AddComponent(resSkill.ClassName) as Skill;
					skill.Init(resSkill, string.Empty, unitSpawnable, this);
					unitSpawnable.AutoSkills.Add(skill);
					skill.gameObject.SetActive(false);
				}
				
				if(iIndex >= StartPartyNum)
				{
					unitSpawnable.Spawn(false);
				}
				else
				{
					unitSpawnable.Spawn(true);
				}
				unitSpawnable.SetHeroInfo(statInfo);
				MyUnitsInfo.Add(new SUnitInfo(unitSpawnable, 0, eType, CalcDeckPoint(statInfo)));


			}

			AllySpawnedCount = StartPartyNum;
		}

	}

	public float CalcDeckPoint(HeroInfo hInfo)
	{
		// The base value grows 30% per grade, 3% per level and 5% per enchant. A grade 1, level 1,
		// unenchanted hero gives 100. With three grade 1, unenchanted items (21 each), the total
		// is 163, and the method returns 163 * 0.25 = 40.75.
		float DeckPower = 100 * Mathf.Pow(1.3f, (float)hInfo.Grade - 1) * Mathf.Pow(1.03f, (float)hInfo.Level - 1) * Mathf.Pow(1.05f, (float)hInfo.Enchant);

		// A piece of equipment the account cannot resolve reaches CalcDeckPointItem as null and
		// adds nothing.
		EquipmentInfo eInfo = Singleton<AccountInfo>.instance.GetEquipment(hInfo.WeaponID);
		DeckPower += CalcDeckPointItem(eInfo);

		eInfo = Singleton<AccountInfo>.instance.GetEquipment(hInfo.ArmorID);
		DeckPower += CalcDeckPointItem(eInfo);

		eInfo = Singleton<AccountInfo>.instance.GetEquipment(hInfo.AccessoryID);
		DeckPower += CalcDeckPointItem(eInfo);

		return DeckPower * 0.25f;
	}

	/// <summary>
	/// Same formula as CalcDeckPoint, but items are looked up in the protocol's enemy item map.
	/// Missing IDs add 0, and without a start protocol only the hero base counts.
	/// </summary>
	public float CalcDeckPointEnemy(HeroInfo hInfo)
	{
		float DeckPower = 100 * Mathf.Pow(1.3f, (float)hInfo.Grade - 1) * Mathf.Pow(1.03f, (float)hInfo.Level - 1) * Mathf.Pow(1.05f, (float)hInfo.Enchant);

		if(ArenaStartPtc != null)
		{
			EquipmentInfo eInfo = null;
			
			if(ArenaStartPtc.enemyItems.ContainsKey(hInfo.WeaponID))
			{
				eInfo = ArenaStartPtc.enemyItems[hInfo.WeaponID];
			}
			
			DeckPower += CalcDeckPointItem(eInfo);
			
			eInfo = null;
			
			if(ArenaStartPtc.enemyItems.ContainsKey(hInfo.ArmorID))
			{
				eInfo = ArenaStartPtc.enemyItems[hInfo.ArmorID];
			}
			
			DeckPower += CalcDeckPointItem(eInfo);
			
			eInfo = null;
			
			if(ArenaStartPtc.enemyItems.ContainsKey(hInfo.AccessoryID))
			{
				eInfo = ArenaStartPtc.enemyItems[hInfo.AccessoryID];
			}
			
			DeckPower += CalcDeckPointItem(eInfo);
		}
		
		return DeckPower * 0.25f;
	}
	
	/// <summary>
	/// Null counts as 0. Otherwise the value is 21, grown 30% per grade above 1 and 5% per enchant.
	/// </summary>
	public float CalcDeckPointItem(EquipmentInfo eInfo)
	{
		if(eInfo == null)
			return 0;
		
		float DeckPower = 21 * Mathf.Pow(1.3f, (float)eInfo.Grade - 1) * Mathf.Pow(1.05f, (float)eInfo.Enchant);
		return DeckPower;
	}
	
	protected override IEnumerator BattleBegin()
	{
			CurrentAreaBattleStartTime = Time.time;
			CurrentWaveStartTime = Time.time;

			for(int iIndex = 0; iIndex < CurrentAreaUnits.Count; ++iIndex)
			{
				// Restores each unit's collider radius from the value its AI controller kept.
				CurrentAreaUnits[iIndex].CharacterCtrl.radius = CurrentAreaUnits[iIndex].AICtrl.fOldRadius;
			}
			
			// Ties every unit to its slot in the info lists. KilledMessage and its bounds checks
			// rely on this, so no kill is attributed correctly before it runs.
			for(int iIndex = 0; iIndex < MyUnitsInfo.Count; ++iIndex)
			{
				MyUnitsInfo[iIndex].ut.SpawnPointIndex = iIndex;
			}

			for(int iIndex = 0; iIndex < EnemysInfo.Count; ++iIndex)
			{
				EnemysInfo[iIndex].ut.SpawnPointIndex = iIndex;
			}

			for(int iCurrentAreaUnitIndex = 0; iCurrentAreaUnitIndex < CurrentAreaUnits.Count; ++iCurrentAreaUnitIndex)
			{
				for(int iUnitBufferIndex = 0; iUnitBufferIndex < CurrentAreaUnits[iCurrentAreaUnitIndex].Buffer.Count; ++iUnitBufferIndex)
				{
					CurrentAreaUnits[iCurrentAreaUnitIndex].Buffer[iUnitBufferIndex].StartBattleState(GameController.BattleState.BattleBegin);
				}
			}
			
			// Targeting passes start only when the fight begins and stop on BattleExit.
			StartCoroutine(UpdateUnitTarget());
			StartCoroutine(UpdateRangerUnitTarget());
			
			// Polls every 0.3 s until UpdateAilveUnits reports a result, waking current area units
			// each pass.
			while(true)
			{
				if(UpdateAilveUnits() == true)
				{
					break;
				}
				
				WakeUpCurrentAreaUnits();
				yield return new WaitForSeconds(0.3f);
			}
			
			yield return new WaitForSeconds(1.0f);
			// Waits until the player controller has shown all queued kill messages before the
			// result message appears.
			while(true)
			{
				if(ArenaPC != null && ArenaPC.EmptyMessageQueue() )
				{
					break;
				}
				
				yield return new WaitForSeconds(0.3f);
			}
			
			battleState = BattleEndMsg();
	}
	
	protected override IEnumerator BattleWaiting()
	{
		// Rebuilds the current area from living, spawned units. The triggers are then hidden, and
		// the last trigger's position is kept.
		ChangeArea(CurrentArea);

		yield return new WaitForSeconds(1.0f);
		
		for(int iTriggerIndex = 0; iTriggerIndex < triggers.Length; ++iTriggerIndex)
		{
			vCurretnAreaTriggerPos = triggers[iTriggerIndex].transform.position;
			triggers[iTriggerIndex].gameObject.SetActive(false);
		}
		
		// Waits for every AI controller to reach Wait, then confirms the state again after 0.1 s
		// before moving to BattleReady.
		while(CheckStateAIContollers(AIController.State.Wait) == false)
		{
			yield return new WaitForSeconds(0.5f);
		}
		
		yield return new WaitForSeconds(0.1f);
		
		while(true)
		{
			if(CheckStateAIContollers(AIController.State.Wait) == true)
			{
				battleState = BattleState.BattleReady;
				break;
			}
			
			yield return new WaitForSeconds(0.1f);
		}
		
		CompletedMoveArea();
		
		yield return null;
	}
	
	protected override IEnumerator BattleReady()
	{
		// The timer starts only after the intro wait, so the five minutes do not include the start
		// animation.
		float fStartMsgTimer = StartBattleMessage();
		yield return new WaitForSeconds(fStartMsgTimer);
		StartCoroutine(UpdateTime());
		battleState = BattleState.BattleBegin;
	}
	
	protected override void ChangeArea(int iAreaIndex)
	{
		CurrentArea = iAreaIndex;
		CurrentWave = 0;
		MaxWave = 0;
		CurrentAreaUnits.Clear();
		
		for(int iIndex = 0; iIndex < ListUnits.Count; ++iIndex)
		{
			if(!ListUnits[iIndex].bIsDied && ListUnits[iIndex].IsSpawned)
			{
				CurrentAreaUnits.Add(ListUnits[iIndex]);
			}
		}
	}
	
	protected override void RequestStoryModeEnd()
	{
		// The enemy item map is cleared here, and CalcDeckPointEnemy adds no item value once it is
		// empty.
		ArenaStartPtc.enemyItems.Clear();

		if(bIsFriendBattle == false)
		{
			if(ArenaEndPtc != null)
			{
				// Reports the opponent's user ID. If the end protocol is missing, the local end
				// flow runs as if the server answered with 0.
				ArenaEndPtc.MatchUserSeq = ArenaStartPtc.enemyUserUID;
				ArenaEndPtc.Request(NetworkCallback_EndStoryMode, NetworkCallback_EndStoryMode);
			}
			else
			{
				NetworkCallback_EndStoryMode(0);
			}
		}
		else
		{
			WebProtocol_FriendBattleEnd langBattleEnd = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_FriendBattleEnd)) as WebProtocol_FriendBattleEnd;
			if(langBattleEnd != null && ArenaStartPtc.fInfo != null)
			{
				langBattleEnd.type = ArenaStartPtc.fInfo.Type;
				langBattleEnd.friendUID= ArenaStartPtc.fInfo.UID;
				// A result of 10 or more means a win, because ClientClearMap always sets wn above
				// 10 and ClientFailedArea sets it no higher than 7.
				langBattleEnd.battleResult = ArenaEndPtc.wn >= 10 ? "1" : "0";
				langBattleEnd.Request(NetworkCallback_EndFriendMode, NetworkCallback_EndFriendMode);
				// Cleared after sending so this friend result is not sent twice. Without friend
				// info or the protocol, the normal end callback runs with 0.
				ArenaStartPtc.fInfo = null;
			}
			else
			{
				NetworkCallback_EndStoryMode(0);
			}
		}
	}
	
	protected override void NetworkCallback_EndStoryMode(int iErrorCode)
	{
		// Error 763 shows a confirm box whose callback unloads to scene 0. Errors 1128 and 1087
		// show a box that returns to the lobby. Any other nonzero code does nothing here.
		if(iErrorCode == 763)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorHackNormal"),
				new ResultDelegate(MessageBoxCallback_Logout), null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			
			return ;
		}else if(iErrorCode == 1128 || iErrorCode == 1087)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotTimeArenaMode"),
				new ResultDelegate(MessageBoxCallback_ReturnLobby), null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			
			return ;
		}
		
		if(iErrorCode == 0)
		{
			if(ArenaEndPtc != null && !ArenaStartPtc.bIsFriendBattle)
				UIBattleResult.SetTakeBattlePoint(ArenaStartPtc.StartPoint + 7, ArenaEndPtc.NewPoint);
			
			// Kill counts go to the result panel in MyUnitsInfo order.
			for(int iUnitIndex = 0; iUnitIndex < MyUnitsInfo.Count; ++iUnitIndex)
			{
				UIBattleResult.SetArenaKillCount(iUnitIndex, MyUnitsInfo[iUnitIndex].KillCount);
			}	
			
			UIBattleMessage.SetGoldGain(ArenaPC.encryptedGoldBonus.value);
			UIBattleMessage.EndGame();
		}
	}

	/// <summary>
	/// Friend result: shows kill counts and ends the game, with no points or gold.
	/// </summary>
	private void NetworkCallback_EndFriendMode(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			
			for(int iUnitIndex = 0; iUnitIndex < MyUnitsInfo.Count; ++iUnitIndex)
			{
				UIBattleResult.SetArenaKillCount(iUnitIndex, MyUnitsInfo[iUnitIndex].KillCount);
			}	
			
			UIBattleMessage.EndGame();
		}
	}

	private void MessageBoxCallback_Logout(bool bResult)
	{
		// Stops the map music with a one-second fade when the map names a track, restores normal
		// time scale and clears pools before loading scene 0. The box result is ignored.
		ResMap mapInfo = SceneController.GetMapInfo();
		
		if(mapInfo != null && mapInfo.MusicName != string.Empty)
		{
			Singleton<MusicManager>.instance.StopMusic(SceneController.GetMapInfo().MusicName, 1.0f);
		}
		
		Time.timeScale = 1.0f;
		Utility.Game.PoolClear();
		
		Application.LoadLevel(0);
	}

	private void MessageBoxCallback_ReturnLobby(bool bResult)
	{
		ReturnLobby();
	}
	
	/// <summary>
	/// The arena intro plays only in area 1, which Init sets. The 6 s delay is returned in every
	/// case.
	/// </summary>
	protected override float StartBattleMessage()
	{
		{
			if(CurrentArea < 2)
			{
				UIArenaStart.PlayArenaBattleInfo(3.0f, bIsFriendBattle);
			}

			// wait for START fx
			return 6f;
		}
	}
	
	protected override GameController.BattleState BattleEndMsg()
	{
		GameController.BattleState nextState = GameController.BattleState.BattleEnd;
		GameController.EBattleMsgState battleStateMsg = BattleMsg;
		
		// Win or area clear records the win result and shows the win text, then goes to BattleEnd.
		// Failure records the loss result and goes to BattleExit. Any other message keeps
		// BattleEnd. BattleMsg is reset in all cases.
		if(battleStateMsg == GameController.EBattleMsgState.AreaClear
		   || battleStateMsg == GameController.EBattleMsgState.WinMap)
		{
			ClientClearArea();
			ClientClearMap();
			
			if(bIsFriendBattle)
				UIBattleMessage.LastWinMesssage(Localization.Get("FriendMode7Win"));
			else
				UIBattleMessage.LastWinMesssage(Localization.Get("ArenaModeWin"));
			
			nextState = GameController.BattleState.BattleEnd;
		}
		else if(battleStateMsg == GameController.EBattleMsgState.Failed)
		{
			ClientFailedArea();
			if(bIsFriendBattle)
				UIBattleMessage.FailMesssage(Localization.Get("FriendMode7Failed"));
			else
				UIBattleMessage.FailMesssage(Localization.Get("ArenaModeFail"));
			
			nextState = GameController.BattleState.BattleExit;
		}
		
		BattleMsg = GameController.EBattleMsgState.None;
		
		return nextState;
	}

	protected override void ClientClearMap()
	{
		if(ArenaEndPtc != null)
		{
			// Win value is 10 plus the allowed enemy kills, floored at 1. Two enemy kills give 10
			// + 5 = 15, and seven or more give 11.
			ArenaEndPtc.wn = 10 + Mathf.Max(1, 7 - encEnemyKillCount.value);
			ArenaEndPtc.encryptedGd = ArenaPC.encryptedGoldBonus;
		}
		
	}
	
	/// <summary>
	/// Arena has one area, so clearing it needs no extra step; ClientClearMap records the win.
	/// </summary>
	protected override void ClientClearArea()
	{
	}


	
	protected override void ClientFailedArea()
	{
		if(ArenaEndPtc != null)
		{
			// Loss value is 7 minus the player's kills, floored at 1. Three kills give 4.
			ArenaEndPtc.wn = Mathf.Max(1, 7 - encAllyKillCount.value);
			ArenaEndPtc.encryptedGd = ArenaPC.encryptedGoldBonus;
		}
	}
	
	/// <summary>
	/// Checks run in order: timeout, enemy team wiped out, own team wiped out. If both teams reach
	/// zero on the same check, the enemy check comes first and the result is a win. A timeout is
	/// always a failure, and it also jumps CurrentArea to MaxArea and empties ListUnits.
	/// </summary>
	protected override bool UpdateAilveUnits()
	{
		if(bStartCount == true && RemainTime <= System.TimeSpan.Zero )
		{
			BattleMsg = EBattleMsgState.Failed;
			CurrentArea = MaxArea;
			ClearArea = CurrentArea;
			ClearWave = CurrentWave;
			
			ListUnits.Clear();
			return true;
		}

		if(GetAliveUnitNum(1) == 0)
		{
			// ChangeArea resets CurrentWave and MaxWave to 0, so in the arena this normally ends
			// as WinMap and also stops the timer.
			if(CurrentArea == (int)MaxArea && CurrentWave == MaxWave )
			{
				bStartCount = false;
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
		if( GetAliveUnitNum(0) == 0)
		{
			bStartCount = false;
			BattleMsg = EBattleMsgState.Failed;

			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Adds a colored chat line for every kill. It counts the kill, and for allied kills also
	/// queues a kill message with gold, only the first time the victim dies. A victim already
	/// marked bKilled gets the chat line but no count. Units whose SpawnPointIndex falls outside
	/// the info lists are ignored.
	/// </summary>
	void KilledMessage(Unit AttackUnit, Unit DiedUnit)
	{
		
		float AttackUnitTranscend = (AttackUnit.heroInfo != null) ? AttackUnit.heroInfo.Transcend : 0f;
		float DiedUnitTranscend = (DiedUnit.heroInfo != null) ? DiedUnit.heroInfo.Transcend : 0f;
		if(AttackUnit.GetTeamIndex() == 0)
		{
			if(MyUnitsInfo.Count <= AttackUnit.SpawnPointIndex || EnemysInfo.Count <= DiedUnit.SpawnPointIndex )
				return;

			// NGUI color tag; allied names get this one and enemy names the other.
			sb.Append("[0096FF]");
			sb.Append( AttackUnit.Res_Creature.GetHeroName( AttackUnitTranscend ) );
			string attackerStr = sb.ToString();
			sb.Length = 0;

			sb.Append("[FF0000]");
			sb.Append( DiedUnit.Res_Creature.GetHeroName( DiedUnitTranscend ) );
			string dierStr = sb.ToString();
			sb.Length = 0;

			ArenaPC.AddChatKill(attackerStr, dierStr);

			if(EnemysInfo[DiedUnit.SpawnPointIndex].bKilled)
				return;

			// Gold comes from the kill count before this kill. For example, a victim with
			// DeckPoint 40.75 and an attacker on their third kill (count 2, multiplier 1.4) give
			// (int)57.05 = 57.
			ArenaPC.PushKillMessage(MyUnitsInfo[AttackUnit.SpawnPointIndex].KillCount, AttackUnit.Res_Creature.IconName, DiedUnit.Res_Creature.IconName, GetBonusGold(MyUnitsInfo[AttackUnit.SpawnPointIndex].KillCount, EnemysInfo[DiedUnit.SpawnPointIndex].DeckPoint));
			MyUnitsInfo[AttackUnit.SpawnPointIndex].KillCount++;

			encAllyKillCount.value += 1;
			ArenaPC.SetKillCountAlly((int)encAllyKillCount.value);
			EnemysInfo[DiedUnit.SpawnPointIndex].bKilled = true;

		}
		else
		{
			if(EnemysInfo.Count <= AttackUnit.SpawnPointIndex || MyUnitsInfo.Count <= DiedUnit.SpawnPointIndex )
				return;

			sb.Append("[FF0000]");
			sb.Append( AttackUnit.Res_Creature.GetHeroName( AttackUnitTranscend ) );
			string attackerStr = sb.ToString();
			sb.Length = 0;
			
			sb.Append("[0096FF]");
			sb.Append( DiedUnit.Res_Creature.GetHeroName( DiedUnitTranscend ) );
			string dierStr = sb.ToString();
			sb.Length = 0;
			
			ArenaPC.AddChatKill(attackerStr, dierStr);

			if(MyUnitsInfo[DiedUnit.SpawnPointIndex].bKilled)
				return;

			// Enemy kills are only counted; no kill message or gold is queued for them.
			EnemysInfo[AttackUnit.SpawnPointIndex].KillCount++;

			encEnemyKillCount.value += 1;
			ArenaPC.SetKillCountEnemy((int)encEnemyKillCount.value);
			MyUnitsInfo[DiedUnit.SpawnPointIndex].bKilled = true;
		}
	}

	/// <summary>
	/// Friend battles pay no gold. Otherwise the result is the victim's deck point times the
	/// ConsKill multiplier, truncated to an int.
	/// </summary>
	public int GetBonusGold(int AttackerKilLCount, float TargetDeckPoint)
	{
		if(bIsFriendBattle)
			return 0;

		return (int)(TargetDeckPoint * ConsKill[AttackerKilLCount]);
	}

	/// <summary>
	/// Brings in the dying side's next reserve at the place of death, and does nothing once that
	/// side's reserves are used up. The wait icon index is offset by StartPartyNum, so the first
	/// reserve hides icon 0.
	/// </summary>
	void SpawnNextUnit(Unit DiedUnit)
	{
		if(DiedUnit.GetTeamIndex() > 0)
		{
			if(EnemySpawnedCount >= EnemysInfo.Count)
				return;

			ArenaPC.EnemyWaitPartyIcon[EnemySpawnedCount-StartPartyNum].gameObject.SetActive(false);
			StartCoroutine(ArenaSpawn(EnemysInfo[EnemySpawnedCount].ut, DiedUnit.GetFeetPosition()));
			++EnemySpawnedCount;

		}
		else
		{
			if(AllySpawnedCount >= MyUnitsInfo.Count)
				return;

			ArenaPC.AllyWaitPartyIcon[AllySpawnedCount-StartPartyNum].gameObject.SetActive(false);
			StartCoroutine(ArenaSpawn(MyUnitsInfo[AllySpawnedCount].ut, DiedUnit.GetFeetPosition()));
			++AllySpawnedCount;
		}
	}

	/// <summary>
	/// The reserve is queued before the kill is counted. Kills by an owned unit, such as a summon,
	/// are credited to its owner.
	/// </summary>
	public override void DiedCallback(Unit Attacker, Unit Victim)
	{
		SpawnNextUnit((Unit)Victim);

		if(Attacker.Owner == null)
		{
			KilledMessage((Unit)Attacker, (Unit)Victim);
		}
		else
		{
			KilledMessage((Unit)Attacker.Owner, (Unit)Victim);
		}
	}

	/// <summary>
	/// After a one-second delay, the reserve is placed at the dead unit's feet. It then tries
	/// GetNearestPositionTarget with 20 and, if that finds nothing, with 50. It keeps the original
	/// spot if both fail, and lifts the point by 5 only when the first search succeeds.
	/// </summary>
	IEnumerator ArenaSpawn(Unit SpawnTarget, Vector3 vPos)
	{
		yield return new WaitForSeconds(1.0f);

		// 죽은 위치에 스폰(1오버랩 안되는 위치 찾아서 제일가까운곳, 주변에 없으면 한번 더 확인해서)	
		Vector3 vDest = new Vector3();
		Vector3 vPosition = vPos;

		SpawnTarget.SetPosition(vPosition);
		bool meleeRet = SpawnTarget.GetNearestPositionTarget(vPosition, ref vDest, 20f);
		
		if(meleeRet)
		{
			vDest.y += 5f;
			SpawnTarget.SetPosition(vDest);
		}
		else
		{
			bool rangeRet = SpawnTarget.GetNearestPositionTarget(vPosition, ref vDest, 50f);							
			if(rangeRet)
			{
				SpawnTarget.SetPosition(vDest);
			}
		}
		
		// add current area
		AddUnitCurrentArea(SpawnTarget);
		// The unit is added to the current area before it spawns, so the alive checks and the AI
		// include it.
		SpawnTarget.Spawn(true);
		
		SpawnTarget.SetAutoPlay(true);
		
		Effect MarkEff = Singleton<EffectPool>.instance.GetEffect(1075, SpawnTarget.gameObject, true, 0, false, true);
		MarkEff.PlayEffect(SpawnTarget.transform.localPosition);
		Effect BuffEff = Singleton<EffectPool>.instance.GetEffect(1076, SpawnTarget.gameObject, true, 0, false, true);
		BuffEff.PlayEffect(SpawnTarget.transform.localPosition);

		if(SpawnTarget.GetTeamIndex() == 0)
		{
			sb.Append("[0096FF]");
		}
		else
		{
			sb.Append("[FF0000]");
		}
		float SpawnTargetTranscend = (SpawnTarget.heroInfo != null) ? SpawnTarget.heroInfo.Transcend : 0f;
		sb.Append( SpawnTarget.Res_Creature.GetHeroName(SpawnTargetTranscend) );
		ArenaPC.AddChatSpawn(sb.ToString());
		sb.Length = 0;

		// The new arrival is invincible for one second.
		SpawnTarget.SetInvincible(1.0f);
	}
	
	/// <summary>
	/// Returns the spawned, living enemy with the lowest GetDefLevel, or null if none is left. Ties
	/// keep the earlier entry because the comparison is strict.
	/// </summary>
	Unit FindLowDefEnemies()
	{
		Unit retUnit = null;
		for(int i = 0; i < EnemysInfo.Count; i++)
		{
			if(EnemysInfo[i].ut.bIsSpawned && !EnemysInfo[i].ut.bIsDied)
			{
				if(retUnit == null)
				{
					retUnit = EnemysInfo[i].ut;
				}
				else if(retUnit.GetDefLevel() > EnemysInfo[i].ut.GetDefLevel() )
				{
					retUnit = EnemysInfo[i].ut;
				}
			}
		}
		
		return retUnit;
	}
	
	Unit FindLowDefMyUnits()
	{
		Unit retUnit = null;
		for(int i = 0; i < MyUnitsInfo.Count; i++)
		{
			if(MyUnitsInfo[i].ut.bIsSpawned && !MyUnitsInfo[i].ut.bIsDied)
			{
				if(retUnit == null)
				{
					retUnit = MyUnitsInfo[i].ut;
				}
				else if(retUnit.GetDefLevel() > MyUnitsInfo[i].ut.GetDefLevel() )
				{
					retUnit = MyUnitsInfo[i].ut;
				}
			}
		}
		
		return retUnit;
	}
	
	/// <summary>
	/// Returns the first unit in the current area on the given team at or below the HP rate, not
	/// the lowest one. A unit at 80 of 1000 HP (0.08) qualifies at 0.1. Non-creatures and dead
	/// units are skipped.
	/// </summary>
	Unit FindLowHealth(int iTeamindex, float fRate)
	{
		for(int i = 0; i < CurrentAreaUnits.Count; i++)
		{
			if(!CurrentAreaUnits[i].bIsDied && CurrentAreaUnits[i].bCreature && CurrentAreaUnits[i].GetTeamIndex() == iTeamindex)
			{
				if(CurrentAreaUnits[i].fHP/CurrentAreaUnits[i].GetMaxHP() <= fRate)
				{
					return CurrentAreaUnits[i];
				}
				
			}
		}
		
		return null;
	}
	/// <summary>
	/// Runs the enemy pass and then the allied pass every 0.3 s. It exits only when the state
	/// becomes BattleExit.
	/// </summary>
	IEnumerator UpdateUnitTarget()
	{
		while(true)
		{
			if(battleState == BattleState.BattleExit)
				yield break;
			
			SetEnemyUnitsTarget();
			SetMyUnitsTarget();
			
			yield return new WaitForSeconds(0.3f);	//부하줄여서 줄임
		}
	}
	
	/// <summary>
	/// Units busy readying, casting, freezing, frozen or asleep are not interrupted by retargeting.
	/// </summary>
	bool IsCanChangeState(AIController.State state)
	{
		if(state == AIController.State.Ready
		   || state == AIController.State.UsingSkill
		   || state == AIController.State.Freezing
		   || state == AIController.State.Frozen
		   || state == AIController.State.Sleeping)
		{
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// For each allied attacker or ranger that is free to act, once its timer expires it schedules
	/// the next check at the interval plus or minus one second, then rolls once. With a 5 s
	/// interval the next check comes 4 to 6 s later, and a failed roll still waits that long. On
	/// success the unit switches to the weakest-defense enemy.
	/// </summary>
	void SetMyUnitsTarget()
	{
		for(int i = 0; i < MyUnitsInfo.Count; i++)
		{
			if(MyUnitsInfo[i].type == SUnitInfo.EType.None)
				continue;
			if(!MyUnitsInfo[i].ut.bIsSpawned || MyUnitsInfo[i].ut.bIsDied || IsCanChangeState(MyUnitsInfo[i].ut.AICtrl.state) == false)
				continue;
			
			if(Time.time > MyUnitsInfo[i].fChangeSec)
			{
				bool bChange = false;
				if(MyUnitsInfo[i].type == SUnitInfo.EType.Attacker)
				{
					MyUnitsInfo[i].fChangeSec = Time.time + Random.Range(MeleeChangedSeconds-1f, MeleeChangedSeconds+1f);
					bChange = Utility.Math.IsInRandom(MeleeChangeRate, 1000);
				}
				else if(MyUnitsInfo[i].type == SUnitInfo.EType.Ranger)
				{
					MyUnitsInfo[i].fChangeSec = Time.time + Random.Range(RangeChangedSeconds-1f, RangeChangedSeconds+1f);
					bChange = Utility.Math.IsInRandom(RangeChangeRate, 1000);	
				}
				
				if(bChange)
				{				
					Unit TargetUnit = MyUnitsInfo[i].ut.GetTargetUnit();
					// A unit already attacking a target at or below 10% HP stays on it.
					if(TargetUnit != null && TargetUnit.fHP/TargetUnit.GetMaxHP() <= GameController_Arena7.LowHealthRate)
						continue;
					Unit def = FindLowDefEnemies();
					if(def != null)
					{
						MyUnitsInfo[i].ut.SetTarget(def.gameObject);
						MyUnitsInfo[i].ut.AICtrl.ChangeState(AIController.State.ChaseAndAttackTarget);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Mirror of SetMyUnitsTarget for enemy units, retargeting them onto the weakest-defense allied
	/// unit.
	/// </summary>
	void SetEnemyUnitsTarget()
	{
		for(int i = 0; i < EnemysInfo.Count; i++)
		{

			
			if(EnemysInfo[i].type == SUnitInfo.EType.None)
				continue;
			if(!EnemysInfo[i].ut.bIsSpawned || EnemysInfo[i].ut.bIsDied || IsCanChangeState(EnemysInfo[i].ut.AICtrl.state) == false)
				continue;
			
			if(Time.time > EnemysInfo[i].fChangeSec)
			{
				bool bChange = false;
				if(EnemysInfo[i].type == SUnitInfo.EType.Attacker)
				{
					EnemysInfo[i].fChangeSec = Time.time + Random.Range(MeleeChangedSeconds-1f, MeleeChangedSeconds+1f);
					bChange = Utility.Math.IsInRandom(MeleeChangeRate, 1000);
				}
				else if(EnemysInfo[i].type == SUnitInfo.EType.Ranger)
				{
					EnemysInfo[i].fChangeSec = Time.time + Random.Range(RangeChangedSeconds-1f, RangeChangedSeconds+1f);
					bChange = Utility.Math.IsInRandom(RangeChangeRate, 1000);	
				}
				
				if(bChange)
				{

					Unit TargetUnit = EnemysInfo[i].ut.GetTargetUnit();
					if(TargetUnit != null && TargetUnit.fHP/TargetUnit.GetMaxHP() <= GameController_Arena7.LowHealthRate)
						continue;
					Unit def = FindLowDefMyUnits();
					if(def != null)
					{
						EnemysInfo[i].ut.SetTarget(def.gameObject);
						EnemysInfo[i].ut.AICtrl.ChangeState(AIController.State.ChaseAndAttackTarget);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Every pass, each ranger on a side switches to the first nearly dead unit of the other side,
	/// if one exists. The per-unit change timer and roll are skipped. Rangers already on that
	/// target are left alone, which avoids restarting their chase state.
	/// </summary>
	IEnumerator UpdateRangerUnitTarget()
	{
		while(true)
		{
			
			if(battleState == BattleState.BattleExit)
				yield break;
			
			Unit LowHealthUnit = FindLowHealth(1, GameController_Arena7.LowHealthRate);
			if(LowHealthUnit != null)
			{
				for(int i = 0; i < MyUnitsInfo.Count; i++)
				{
					if(MyUnitsInfo[i].type != SUnitInfo.EType.Ranger)
						continue;
					if(!MyUnitsInfo[i].ut.bIsSpawned || MyUnitsInfo[i].ut.bIsDied || IsCanChangeState(MyUnitsInfo[i].ut.AICtrl.state) == false)
						continue;
					
					if(MyUnitsInfo[i].ut.GetTarget() != LowHealthUnit.gameObject )
					{
						MyUnitsInfo[i].ut.SetTarget(LowHealthUnit.gameObject);
						MyUnitsInfo[i].ut.AICtrl.ChangeState(AIController.State.ChaseAndAttackTarget);
					}
				}
			}

			LowHealthUnit = FindLowHealth(0, GameController_Arena7.LowHealthRate);
			if(LowHealthUnit != null)
			{
				for(int i = 0; i < EnemysInfo.Count; i++)
				{
					if(EnemysInfo[i].type != SUnitInfo.EType.Ranger)
						continue;
					if(!EnemysInfo[i].ut.bIsSpawned || EnemysInfo[i].ut.bIsDied || IsCanChangeState(EnemysInfo[i].ut.AICtrl.state) == false)
						continue;
					
					if(EnemysInfo[i].ut.GetTarget() != LowHealthUnit.gameObject )
					{
						EnemysInfo[i].ut.SetTarget(LowHealthUnit.gameObject);
						EnemysInfo[i].ut.AICtrl.ChangeState(AIController.State.ChaseAndAttackTarget);
					}
				}
			}

			// The loop waits LowHealthRate seconds, which is 0.1 s.
			yield return new WaitForSeconds(GameController_Arena7.LowHealthRate);	//부하줄여서 줄임
		}
	}
}
