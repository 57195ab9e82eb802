/*
 * Runs a party battle for a chosen hero plus up to two friend heroes against enemies that are
 * grouped into numbered areas. Init builds the camera, spawn points, the party and every enemy,
 * and spawns only areas 1 and 2 at first. The battle coroutines then advance in order:
 * BattleWaiting moves the party in, BattleReady shows the start message, and BattleBegin loops
 * until UpdateAilveUnits reports a win or a loss. Clearing an area through ChangeArea spawns the
 * area two steps ahead and moves the two watched areas forward. The revive popup state, the follow
 * targets in AntiqueFriend and NearTargetUnit are shared by the battle loop and two helper
 * coroutines that stop once battleState becomes BattleExit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 유물을 장착한 경우 관리자
/// </summary>
public class GameController_Antiq : GameController
{
	/// <summary>
	/// Per-area bookkeeping keyed by area index in DicAreaInfo. bAllDied is set once, when the
	/// area's units are first all found dead. CheckIndex is the area that must also be cleared
	/// before this one is processed, and SpawnLinkIndex is the area spawned after it. InitEnemies
	/// sets these to area-1 and area+2, so area 3 waits on area 2 and then spawns area 5.
	/// </summary>
	private class AntiqueAreaInfo
	{
		public bool bAllDied;
		public int CheckIndex;
		public int SpawnLinkIndex;
		public List<Unit> AreaUnits = new List<Unit>();

		public AntiqueAreaInfo(int InCheckIndex, int InSpawnLinkIndex)
		{
			this.CheckIndex = InCheckIndex;
			this.SpawnLinkIndex = InSpawnLinkIndex;
		}
	}

	/// <summary>
	/// Party member entry: the leader comes first, then each friend. Priority decides who follows
	/// whom in BattleBegin. FriendDist is an offset in the follow target's local space, resolved
	/// with TransformPoint when moving.
	/// </summary>
	private class SAntiqFriendInfo
	{
		public int Priority;
		public Unit ut;
		public Vector3 FriendDist;
		public Unit FollowTarget;
	}

	/// <summary>
	/// Revive price in gems. The gem check in UpdateAilveUnits and the popup set-up in
	/// InitBattleMessage use the same number 7 as a literal.
	/// </summary>
	private const int ReviveCost = 7;
	/// <summary>
	/// Nearest living enemy to the leader, as found by FindNearByTarget. Idle party members are
	/// sent to chase it. It is refreshed when an area changes or when it is found dead.
	/// </summary>
	private Unit NearTargetUnit;

	private Dictionary<int, AntiqueAreaInfo> DicAreaInfo = new Dictionary<int, AntiqueAreaInfo>();
	private GameController_Antiq.AntiqueAreaInfo CurrentAreaInfo;
	private GameController_Antiq.AntiqueAreaInfo NextAreaInfo;

	/// <summary>
	/// The two area indices whose enemies are watched for clearance. They start as {1, 2}, and
	/// every completed ChangeArea adds one to each. Once both exceed MaxArea, the map is won.
	/// </summary>
	private int[] CheckAreas = new int[2];
	/// <summary>
	/// Area that was cleared while its CheckIndex area still had living units. 0 means no area is
	/// waiting.
	/// </summary>
	private int WaitAreaIndex;
	private bool bIsAutoBattle;

	private WebProtocol_AntiqueEnd EndPTC;
	private UIBattleReviveInAntique RevivePopup;
	private Skill ReviveBuff;

	private PlayerController_Antique PC_Antique;
	private List<SAntiqFriendInfo> AntiqueFriend = new List<SAntiqFriendInfo>();



	/// <summary>
	/// Order matters here. The camera must exist before InitUnits targets it. Spawn points must be
	/// collected before the party looks up start points. Spawn data must be selected before
	/// InitEnemies reads area data.
	/// </summary>
	protected override void Init()
	{
		EndPTC = (WebProtocol_AntiqueEnd)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AntiqueEnd));
		MaxDmgPoint = 0f;
		MaxHealPoint = 0.0;
		TotAttackCount = 0;
		// A static value, so it applies to every Unit, not only this battle's units.
		Unit.ActiveSkillCount = 4;
		// -1 is Unity's SleepTimeout.NeverSleep, which keeps the screen on for the whole battle.
		Screen.sleepTimeout = -1;
		Singleton<UnitInfoHUDManager>.instance.Dummy();
		Singleton<UnitDamageHUDManager>.instance.Dummy();
		InitEffect();
		// Two cooldown slots, both treated as already expired at start.
		GlobalCoolDownEndTime = new float[2];
		GlobalCoolDownEndTime[0] = Time.time;
		GlobalCoolDownEndTime[1] = Time.time;
		GlobalCoolTime = new float[2];
		GlobalCoolTime[0] = 0f;
		GlobalCoolTime[1] = 0f;
		cameraMover = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraMover>();
		cameraMover.InitCamera();
		triggers = GameObject.FindGameObjectsWithTag("AreaTrigger");
		InitSpawnPoints();
		InitUnits();
		CurrentArea = 1;
		UnitIndex = 0;
		// A negative index means no spawn set was chosen yet, so set 0 is used.
		if (Singleton<SpawnManager>.instance.iCurrentIndex < 0)
		{
			Singleton<SpawnManager>.instance.SetSpawnData(0);
		}
		InitEnemies();
		GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/Anchor_ChangeScreen"), Vector3.zero, Quaternion.identity);
		GameObject gameObject2 = GameObject.Find("UICamera");
		gameObject.transform.parent = gameObject2.transform;
		gameObject.transform.localScale = Vector3.one;
		UIAnchor component = gameObject.GetComponent<UIAnchor>();
		component.uiCamera = gameObject2.GetComponent<Camera>();
		screenChanger = gameObject.GetComponentInChildren<ScreenChanger>();
		InitBattleMessage();
		// Auto battle is on only when the saved preference exists and is positive. A missing key
		// means manual control.
		if (PlayerPrefs.HasKey("AutoBattle") && PlayerPrefs.GetInt("AutoBattle") > 0)
		{
			bIsAutoBattle = true;
		}
		else
		{
			bIsAutoBattle = false;
		}
		// Looked up from this same GameObject. It is used later to kill and restore the friends
		// when the party wipes.
		PC_Antique = base.gameObject.GetComponent<PlayerController_Antique>();
	}

	/// <summary>
	/// Builds the party and registers the leader as the first AntiqueFriend entry. Ranged and
	/// support classes get priority 1, Defense gets 3 and the rest get 2. The camera is aimed from
	/// the leader toward the next move point of the leader's spawn point. With no valid deck or no
	/// units, the player is sent back to the lobby.
	/// </summary>
	protected override void InitUnits()
	{
		if (Singleton<AccountInfo>.instance.IsExistValidDeck())
		{
			this.InitAntiqueParty();
		}
		if (this.MyUnits.Count == 0)
		{
			this.ReturnLobby();
			return;
		}
		GameController_Antiq.SAntiqFriendInfo item = new GameController_Antiq.SAntiqFriendInfo();
		switch (this.MyUnits[0].ClassType)
		{
		case ResCreature.eClassType.Ranged_Magic:
		case ResCreature.eClassType.Ranged_Piercing:
		case ResCreature.eClassType.Ranged_Explosion:
		case ResCreature.eClassType.Support_Mix:
		case ResCreature.eClassType.Support_Heal:
			item.Priority = 1;
			break;
		case ResCreature.eClassType.Defense:
			item.Priority = 3;
			break;
		default:
			item.Priority = 2;
			break;
		}
		item.ut = this.MyUnits[0];
		item.FriendDist = Vector3.zero;
		this.AntiqueFriend.Add(item);
		SpawnPoint spawnPoint = FindSpawnPoint(this.MyUnits[0].SpawnPointIndex);
		SpawnPoint spawnPoint2 = FindSpawnPoint(spawnPoint.NextMoveIndex);
		this.cameraMover.SetCameraTarget(this.MyUnits[0].transform, spawnPoint2.transform.position);
	}


	/// <summary>
	/// Creates the leader from the selected hero, then one unit per battle friend, in three slots.
	/// Slot 0 is the leader and slots 1 and 2 hold friends, whose follow offsets come from the two
	/// vectors below. At the end, the unit with the highest fDefLevel takes player start point 0,
	/// and the others take start points 1, 2 and so on in slot order.
	/// </summary>
	private void InitAntiqueParty()
	{
		// Follow offsets for friend 0 (left-behind) and friend 1 (right-behind) relative to their
		// follow target. Only two exist, which matches the two friend slots in array2.
		Vector3[] array = new Vector3[]
		{
			new Vector3(-15f, 0f, -15f),
			new Vector3(15f, 0f, -15f)
		};
		GameObject gameObject;
		Unit[] array2 = new Unit[3];
		HeroInfo hero = Singleton<AccountInfo>.instance.GetHero(Singleton<AccountInfo>.instance.antiqueSelHeroUID);
		if (hero == null)
		{
			this.ReturnLobby();
			return;
		}
		gameObject = (GameObject)UnityEngine.Object.Instantiate(this.UnitPrefab);
		ResCreature res = ResouceManager.instance.GetRes(hero.ResID);
		// Healer, Summon and Support_Mix classes get the Unit_Healer component; every other class
		// uses the plain Unit.
		if (res.Class == ResCreature.eClassType.Support_Heal || res.Class == ResCreature.eClassType.Summon || res.Class == ResCreature.eClassType.Support_Mix)
		{
			array2[0] = gameObject.AddComponent<Unit_Healer>();
		}
		else
		{
			array2[0] = gameObject.AddComponent<Unit>();
		}
		array2[0].PlayerStartSlot = 0;
		array2[0].Init(this.UnitIndex++, hero.ResID, hero.Level, hero.Grade, hero.Enchant, 0, 0, 0, Vector3.zero, Quaternion.identity, this, 0, 0f);
		// Adds each selected skill from the party popup as an inactive child skill of the leader.
		// Entries whose decrypted index has no skill resource are skipped.
		for (int i = 0; i < PopupUI_AntiqueSelectParty.SelectedSkillIndex.Length; i++)
		{
			ResSkill resSkill = ResouceManager.instance.GetResSkill(int.Parse(Utility.AES.AESDecrypt128(PopupUI_AntiqueSelectParty.SelectedSkillIndex[i])));
			if (resSkill != null)
			{
				GameObject gameObject2 = new GameObject("Skill_Antique -" + resSkill.Index.ToString());
				Skill skill = gameObject2.AddComponent(resSkill.ClassName) as Skill;
				skill.Init(resSkill, array2[0].Res_Creature.SkillAnims[0], array2[0], this);
				array2[0].ActiveSkills.Add(skill);
				skill.gameObject.SetActive(false);
			}
		}
		this.MyUnits.Add(array2[0]);
		array2[0].Spawn(true);
		array2[0].SetHeroInfo(hero);
		// Party units move 30% faster than their base speed. AlwaysAnimate keeps them animating
		// even when off screen.
		array2[0].MoveSpeed *= 1.3f;
		array2[0].Model.animation.cullingType = AnimationCullingType.AlwaysAnimate;
		// Creates the revive buff from a fixed skill resource. It stays null if that resource is
		// missing, and ReviveUnit checks for that.
		ResSkill resSkill2 = ResouceManager.instance.GetResSkill(30579);
		if (resSkill2 != null)
		{
			GameObject gameObject3 = new GameObject("Skill_BattleRevive");
			this.ReviveBuff = gameObject3.AddComponent<Skill_BattleRevive>();
			this.ReviveBuff.Init(resSkill2, string.Empty, array2[0], this);
		}
		for (int j = 0; j < Singleton<AccountInfo>.instance.battleFriends.Count; j++)
		{
			FriendBattleInfo friendBattleInfo = Singleton<AccountInfo>.instance.battleFriends[j];
			HeroInfo heroInfo = friendBattleInfo.heroInfo;
			// Friend entries without hero data are skipped, which leaves their slot null. The
			// placement loops below skip null slots.
			if (heroInfo != null)
			{
				gameObject = (GameObject)UnityEngine.Object.Instantiate(this.UnitPrefab);
				gameObject.name = "MyFriend_" + j;
				ResCreature res2 = ResouceManager.instance.GetRes(heroInfo.ResID);
				if (res2.Class == ResCreature.eClassType.Support_Heal || res2.Class == ResCreature.eClassType.Summon || res2.Class == ResCreature.eClassType.Support_Mix)
				{
					array2[j + 1] = gameObject.AddComponent<Unit_Healer>();
				}
				else
				{
					array2[j + 1] = gameObject.AddComponent<Unit>();
				}
				array2[j + 1].Init(this.UnitIndex++, heroInfo.ResID, heroInfo.Level, heroInfo.Grade, heroInfo.Enchant, 0, 0, 0, Vector3.zero, Quaternion.identity, this, 0, 0f);
				// Friends go into ListUnits rather than MyUnits. This means GetAliveMyUnit only
				// checks the leader.
				array2[j + 1].friendDurationTime = 0f;
				this.ListUnits.Add(array2[j + 1]);
				GameController_Antiq.SAntiqFriendInfo sAntiqFriendInfo = new GameController_Antiq.SAntiqFriendInfo();
				sAntiqFriendInfo.ut = array2[j + 1];
				// Friends use priority 0 for ranged and support classes, lower than the leader's
				// 1, so a ranged friend tends to follow the leader rather than lead.
				switch (sAntiqFriendInfo.ut.ClassType)
				{
				case ResCreature.eClassType.Ranged_Magic:
				case ResCreature.eClassType.Ranged_Piercing:
				case ResCreature.eClassType.Ranged_Explosion:
				case ResCreature.eClassType.Support_Mix:
				case ResCreature.eClassType.Support_Heal:
					sAntiqFriendInfo.Priority = 0;
					break;
				case ResCreature.eClassType.Defense:
					sAntiqFriendInfo.Priority = 3;
					break;
				default:
					sAntiqFriendInfo.Priority = 2;
					break;
				}
				sAntiqFriendInfo.FriendDist = array[j];
				this.AntiqueFriend.Add(sAntiqFriendInfo);
				array2[j + 1].SetFriendInfo(friendBattleInfo);
				array2[j + 1].SetHeroInfo(heroInfo);
				// IsFriend = 0 and auto play make each friend fight on its own with AI-driven
				// skills.
				array2[j + 1].IsFriend = 0;
				array2[j + 1].Spawn(true);
				array2[j + 1].SetAutoPlay(true);
				for (int k = 0; k < array2[j + 1].AutoSkills.Count; k++)
				{
					array2[j + 1].AutoSkills[k].SetAutoAI(true);
				}
				array2[j + 1].MoveSpeed *= 1.3f;
				array2[j + 1].Model.animation.cullingType = AnimationCullingType.AlwaysAnimate;
			}
		}
		// Picks the tankiest unit by fDefLevel, using a strict > so earlier slots win ties. For
		// example, leader 10, friend 25, friend 25 gives slot 1. If no value is above 0, slot 0
		// keeps the front spot.
		int num = 0;
		float num2 = 0f;
		for (int l = 0; l < array2.Length; l++)
		{
			if (array2[l] != null && array2[l].fDefLevel > num2)
			{
				num2 = array2[l].fDefLevel;
				num = l;
			}
		}
		if (array2[num] != null)
		{
			SpawnPoint spawnPoint = base.FindPlayerStartPoint(0, 0);
			array2[num].PlayerStartSlot = 0;
			array2[num].AreaIndex = spawnPoint.AreaIndex;
			array2[num].SpawnPointIndex = spawnPoint.Index;
			array2[num].transform.position = spawnPoint.transform.position;
			array2[num].transform.rotation = spawnPoint.transform.rotation;
		}
		// Start slots after the front one are handed out in array order. With front slot 1, the
		// leader gets start point 1 and the last friend gets start point 2.
		int startIndex = 1;
		for (int m = 0; m < array2.Length; m++)
		{
			if (!(array2[m] == null) && num != m)
			{
				SpawnPoint spawnPoint2 = base.FindPlayerStartPoint(startIndex, 0);
				array2[m].PlayerStartSlot = startIndex;
				array2[m].AreaIndex = spawnPoint2.AreaIndex;
				array2[m].SpawnPointIndex = spawnPoint2.Index;
				array2[m].transform.position = spawnPoint2.transform.position;
				array2[m].transform.rotation = spawnPoint2.transform.rotation;
				startIndex++;
			}
		}
	}

	/// <summary>
	/// Sets up the battle message and result panels, and sizes the map-name background to its
	/// label. The background width works out to ceil(label width × scale + 47): a 200-wide label at
	/// scale 1 gives 212, then -18, then 230 - 18 + 35 = 247. Finally it creates the revive popup
	/// under the result anchor.
	/// </summary>
	protected virtual void InitBattleMessage()
	{
		Transform msgCamera = GameObject.FindGameObjectWithTag("UIMsgCamera").transform;
		this.UIBattleMessage = msgCamera.transform.FindChild("BattleMsgNormalAnchor/PN_BattleMsg").GetComponent<UIBattleMsg_Base>();
		this.UIBattleMessage.InitUI();
		this.UIBattleResult = this.UIBattleMessage.InitAntiqueMode();
		UISprite component = GameObject.Find("SP_BattleMapNameBG").GetComponent<UISprite>();
		UILabel component2 = component.transform.FindChild("LB_BattleMapName").GetComponent<UILabel>();
		ResMap mapInfo = SceneController.GetMapInfo();
		component2.text = mapInfo.MapName;
		float num = (float)component2.width * component2.gameObject.transform.localScale.x + 12f;
		float num2 = num - 230f;
		component.width = Mathf.CeilToInt(230f + num2 + 35f);
		UnityEngine.Object gameObject = Resources.Load("Prefabs/UI/PnAntiqueRevive");
		GameObject gameObject2 = (GameObject)UnityEngine.Object.Instantiate(gameObject, Vector3.zero, Quaternion.identity);
		gameObject2.transform.parent = msgCamera.transform.FindChild("BattleMsgNormalAnchor/ResultParent");
		gameObject2.transform.localPosition = Vector3.zero;
		gameObject2.transform.localScale = Vector3.one;
		this.RevivePopup = gameObject2.GetComponent<UIBattleReviveInAntique>();
		this.RevivePopup.InitUI(7);
	}

	/// <summary>
	/// Left empty so the base deck and friend set-up does not run; InitAntiqueParty builds the
	/// party instead.
	/// </summary>
	protected override void InitUnitsByDeck()
	{
	}

	protected override void InitMyFriends()
	{
	}

	/// <summary>
	/// Splits every tagged spawn point by team: team 0 points are friendly and all others are
	/// enemy. Every point object is then deactivated, and only its data is used afterward.
	/// </summary>
	protected override void InitSpawnPoints()
	{
		GameObject[] array = GameObject.FindGameObjectsWithTag("SpawnPoint");
		this.MaxArea = Singleton<SpawnManager>.instance.GetMaxArea();
		for (int i = 0; i < array.Length; i++)
		{
			SpawnPoint component = array[i].GetComponent<SpawnPoint>();
			if (component.TeamIndex == 0)
			{
				this.ListFriendSpawnPoints.Add(component);
			}
			else
			{
				this.ListEnemySpawnPoints.Add(component);
			}
			array[i].SetActive(false);
		}
	}

	/// <summary>
	/// Creates every enemy in every area up front, unspawned, and groups them in DicAreaInfo by the
	/// spawn data's AreaIndex. Areas with no spawn data are skipped. Only areas 1 and 2 are spawned
	/// here; later areas are spawned by ChangeArea.
	/// </summary>
	protected override void InitEnemies()
	{
		for (int i = 0; i <= this.MaxArea; i++)
		{
			List<SpawnData> areaSpawnData = Singleton<SpawnManager>.instance.GetAreaSpawnData(i);
			if (areaSpawnData == null)
			{
				continue;
			}
			for (int j = 0; j < areaSpawnData.Count; j++)
			{
				GameObject gameObject = (GameObject)UnityEngine.Object.Instantiate(this.UnitPrefab);
				gameObject.name = "Enemy" + i + j;
				SpawnPoint spawnPoint = FindSpawnPoint(areaSpawnData[j].SpawnPointIndex);
				ResCreature res = ResouceManager.instance.GetRes(areaSpawnData[j].UnitIndex);
				Unit unit;
				if (res.Class == ResCreature.eClassType.Support_Heal || res.Class == ResCreature.eClassType.Summon || res.Class == ResCreature.eClassType.Support_Mix)
				{
					unit = gameObject.AddComponent<Unit_Healer>();
				}
				else
				{
					unit = gameObject.AddComponent<Unit>();
				}
				unit.Init(this.UnitIndex++, areaSpawnData[j].UnitIndex, areaSpawnData[j].UnitLevel, res.Grade, res.Enchant, 1, areaSpawnData[j].AreaIndex, areaSpawnData[j].SpawnPointIndex, spawnPoint.gameObject.transform.position, spawnPoint.gameObject.transform.rotation, this, areaSpawnData[j].Wave, areaSpawnData[j].SpawnTime);
				unit.Model.animation.cullingType = AnimationCullingType.AlwaysAnimate;
				unit.Spawn(false);
				if (this.DicAreaInfo.ContainsKey(areaSpawnData[j].AreaIndex))
				{
					this.DicAreaInfo[areaSpawnData[j].AreaIndex].AreaUnits.Add(unit);
				}
				else
				{
					GameController_Antiq.AntiqueAreaInfo antiqueAreaInfo = new GameController_Antiq.AntiqueAreaInfo(areaSpawnData[j].AreaIndex - 1, areaSpawnData[j].AreaIndex + 2);
					antiqueAreaInfo.AreaUnits.Add(unit);
					this.DicAreaInfo.Add(areaSpawnData[j].AreaIndex, antiqueAreaInfo);
				}
			}
		}
		this.CheckAreas[0] = 1;
		this.SpawnAreaIndex(1);
		this.CheckAreas[1] = 2;
		this.SpawnAreaIndex(2);
	}

	/// <summary>
	/// Spawns each stored unit of the area and adds it to CurrentAreaUnits. The index must be a key
	/// in DicAreaInfo, and callers keep it within MaxArea.
	/// </summary>
	private void SpawnAreaIndex(int iIndex)
	{
		for (int i = 0; i < DicAreaInfo[iIndex].AreaUnits.Count; i++)
		{
			Unit unit = this.DicAreaInfo[iIndex].AreaUnits[i];
			if (!(unit == null))
			{
				unit.Spawn(true);
				this.CurrentAreaUnits.Add(unit);
			}
		}
	}

	/// <summary>
	/// Moves the party into the first area after a one-second delay. The trigger whose AreaIndex
	/// equals CurrentArea is used, and the last match wins if there are several. The loop polls
	/// every 0.1 s and hands control to BattleReady once every living unit is in Wait state. This
	/// readiness check runs only while CurrentArea is at most 1.
	/// </summary>
	protected override IEnumerator BattleWaiting()
	{
		yield return new WaitForSeconds(1f);
		bool bLoop = true;
		AreaTrigger at2 = null;
		for (int j = 0; j < triggers.Length; j++)
		{
			AreaTrigger at = triggers[j].GetComponent<AreaTrigger>();
			if (at.AreaIndex == CurrentArea)
			{
				at2 = at;
			}
		}
		at2.bCheckStart = true;
		for (int k = 0; k < AntiqueFriend.Count; k++)
		{
			this.AddUnitCurrentArea(this.AntiqueFriend[k].ut);
		}
		for (int l = 0; l < this.GetUnitNum(); l++)
		{
			if (this.GetUnit(l).GetTeamIndex() == 0 && !this.GetUnit(l).bIsDied)
			{
				this.GetUnit(l).AICtrl.ChangeState(AIController.State.MoveNextArea, false);
			}
		}
		this.cameraMover.speed = 0.6f;
		yield return new WaitForSeconds(0.1f);
		// Integer half of MyUnits. With one unit this is 0, so the camera advances to the area at
		// once.
		int iStartCount = this.MyUnits.Count / 2;
		while (bLoop)
		{
			if (at2.UnitCount >= iStartCount && this.cameraMover.NextIndex != this.CurrentArea)
			{
				this.cameraMover.NextIndex = this.CurrentArea;
			}
			bool bCheckState = false;
			if (this.CurrentArea <= 1)
			{
				bCheckState = true;
				for (int i = 0; i < this.GetUnitNum(); i++)
				{
					Unit ut = this.GetUnit(i);
					if (ut.AICtrl.state != AIController.State.Wait && !ut.bIsDied)
					{
						bCheckState = false;
						break;
					}
				}
				if (bCheckState)
				{
					this.battleState = GameController.BattleState.BattleReady;
					break;
				}
			}
			yield return new WaitForSeconds(0.1f);
		}
		// All area triggers are turned off once the party has arrived, so they do not fire during
		// the fight.
		at2.bCheckStart = false;
		for (int j = 0; j < triggers.Length; j++)
		{
			triggers[j].SetActive(false);
		}
		yield return null;
	}

	protected override IEnumerator BattleMoving()
	{
		yield break;
	}

	/// <summary>
	/// Stops every living unit: it clears its target lock and target and puts it in Wait, then goes
	/// straight to BattleExit. BattleExit also ends the WakeUpEnemys and UpdateFollowTarget loops.
	/// </summary>
	protected override IEnumerator BattleEnd()
	{
		while (true)
		{
			for (int i = 0; i < this.GetUnitNum(); i++)
			{
				Unit ut = this.GetUnit(i);
				if (!ut.bIsDied)
				{
					ut.UnLockTarget();
					ut.SetTarget(null);
					ut.AICtrl.ChangeState(AIController.State.Wait, false);
				}
			}
			this.battleState = GameController.BattleState.BattleExit;
			yield break;
		}
	}

	protected override IEnumerator BattleReady()
	{
		float t = this.StartBattleMessage();
		yield return new WaitForSeconds(t);
		this.battleState = GameController.BattleState.BattleBegin;
		yield break;
	}

	/// <summary>
	/// The start message is shown only for the first area, but the 2.5-second wait is returned
	/// every time.
	/// </summary>
	protected virtual float StartBattleMessage()
	{
		if (this.CurrentArea < 2)
		{
			this.UIBattleMessage.WinMesssage(Localization.Get("StartBattleAntique"));
		}
		return 2.5f;
	}

	/// <summary>
	/// Main battle loop. It restores each party unit's collision radius, sets area 1 enemies
	/// hunting and starts the wake-up and follow coroutines. It then checks the end state every 0.3
	/// s. Between checks, each party unit with no enemy target from FindBestTarget picks a teammate
	/// of higher priority to follow.
	/// </summary>
	protected override IEnumerator BattleBegin()
	{
		for (int i = 0; i < AntiqueFriend.Count; i++)
		{
			this.AntiqueFriend[i].ut.CharacterCtrl.radius = this.AntiqueFriend[i].ut.AICtrl.fOldRadius;
			this.AntiqueFriend[i].ut.AICtrl.ChangeState(AIController.State.FindTarget, true);
		}
		for (int j = 0; j < DicAreaInfo[1].AreaUnits.Count; j++)
		{
			this.DicAreaInfo[1].AreaUnits[j].AICtrl.ChangeState(AIController.State.FindTarget, true);
		}
		this.cameraMover.bAttachTargetCamera = true;
		this.CurrentAreaBattleStartTime = Time.time;
		this.CurrentWaveStartTime = Time.time;
		this.NearTargetUnit = this.FindNearByTarget(0);
		base.StartCoroutine(this.WakeUpEnemys());
		base.StartCoroutine(this.UpdateFollowTarget());
		while (true)
		{
			if (this.UpdateAilveUnits())
			{
				break;
			}
			for (int i = 0; i < this.AntiqueFriend.Count; i++)
			{
				Unit tmpTarget = null;
				if (!this.AntiqueFriend[i].ut.bIsDied)
				{
					if (this.FindBestTarget(this.AntiqueFriend[i].ut) == null)
					{
						// Scans the other living teammates. A teammate is taken only when its
						// priority beats the best priority seen so far and it is farther than the
						// last pick. For example, with leader 1, Defense friend 3 and melee friend
						// 2, both the leader and the melee friend follow the Defense friend, and
						// the Defense friend follows no one.
						int Priority = this.AntiqueFriend[i].Priority;
						float Dist = -1f;
						for (int j = 0; j < this.AntiqueFriend.Count; j++)
						{
							if (j != i)
							{
								if (!this.AntiqueFriend[j].ut.bIsDied)
								{
									if (Priority < this.AntiqueFriend[j].Priority)
									{
										Priority = this.AntiqueFriend[j].Priority;
										float MyTeamDist = Vector3.Distance(this.AntiqueFriend[i].ut.transform.position, this.AntiqueFriend[j].ut.transform.position);
										if (Dist < MyTeamDist)
										{
											tmpTarget = this.AntiqueFriend[j].ut;
											Dist = MyTeamDist;
										}
									}
								}
							}
						}
					}
				}
				// Written for every unit, so a unit that found an enemy, or has no higher-priority
				// teammate, is cleared to null. The per-unit yield spreads the scan over several
				// frames.
				this.AntiqueFriend[i].FollowTarget = tmpTarget;
				yield return null;
			}
			yield return new WaitForSeconds(0.3f);
		}
		yield return new WaitForSeconds(1f);
		// BattleEndMsg writes BattleExit through ClientClearMap or ClientFailedArea, but the
		// BattleEnd it returns is assigned afterward, so the state ends up as BattleEnd.
		this.battleState = this.BattleEndMsg();
		yield break;
	}

	/// <summary>
	/// Before resolving damage, alerts the teammates of the non-player side of the fight. Its units
	/// within 50 that are idle (Wait or FindTarget) are set to chase the other unit. When both
	/// units are on team 0, no one is alerted. The leader is left alone unless auto battle is on.
	/// </summary>
	public override void Attack(Unit Attacker, Unit Victim, Skill sk, float fFrequency = 1f)
	{
		Unit unit = null;
		Unit unit2 = null;
		if (Victim.GetTeamIndex() != 0)
		{
			unit = Victim;
			unit2 = Attacker;
		}
		else
		{
			if (Attacker.GetTeamIndex() != 0)
			{
				unit = Attacker;
				unit2 = Victim;
			}
		}
		if (unit != null)
		{
			for (int i = 0; i < this.CurrentAreaUnits.Count; i++)
			{
				if (bIsAutoBattle || this.CurrentAreaUnits[i] != this.MyUnits[0])
				{
					if (unit.GetTeamIndex() == this.CurrentAreaUnits[i].GetTeamIndex())
					{
						if (Vector3.Distance(unit.transform.position, this.CurrentAreaUnits[i].transform.position) < 50f)
						{
							if (this.CurrentAreaUnits[i].AICtrl.state == AIController.State.Wait || this.CurrentAreaUnits[i].AICtrl.state == AIController.State.FindTarget)
							{
								this.CurrentAreaUnits[i].SetTarget(unit2.gameObject);
								this.CurrentAreaUnits[i].AICtrl.ChangeState(AIController.State.ChaseAndAttackTarget, true);
							}
						}
					}
				}
			}
		}
		Utility.Game.AAA(this, Attacker, Victim, sk, fFrequency);
	}

	/// <summary>
	/// Removes the given area's enemy units from CurrentAreaUnits, calling Died on any still alive.
	/// Dead units that are not bCreature are dropped as well. Removals are collected first because
	/// removing from a List while enumerating it with foreach throws.
	/// </summary>
	private void ClearUnitArea(int iIndex)
	{
		List<Unit> list = new List<Unit>();
		foreach (Unit current in this.CurrentAreaUnits)
		{
			if (current.GetTeamIndex() != 0 && current.AreaIndex == iIndex)
			{
				if (!current.bIsDied)
				{
					current.Died();
				}
				list.Add(current);
			}
			else
			{
				if (current.bIsDied && !current.bCreature)
				{
					list.Add(current);
				}
			}
		}
		foreach (Unit current2 in list)
		{
			this.CurrentAreaUnits.Remove(current2);
		}
	}

	/// <summary>
	/// Returns true when the battle should end. It first checks each watched area; the first newly
	/// cleared one is marked and passed to ChangeArea, and the check returns false that frame. Both
	/// watched indices beyond MaxArea means a win. A party wipe then runs through the revive popup
	/// state: None opens the question if there are at least 7 gems and otherwise fails; WaitPopup
	/// and Revive keep waiting; Giveup fails.
	/// </summary>
	protected override bool UpdateAilveUnits()
	{
		bool bResult = true;
		for (int i = 0; i < this.CheckAreas.Length; i++)
		{
			if (this.CheckAreas[i] <= this.MaxArea)
			{
				bResult = false;
				if (!this.DicAreaInfo[this.CheckAreas[i]].bAllDied)
				{
					if (this.GetAliveUnitNum(this.CheckAreas[i]) == 0)
					{
						this.DicAreaInfo[this.CheckAreas[i]].bAllDied = true;
						this.ChangeArea(this.CheckAreas[i]);
						return false;
					}
				}
			}
		}
		if (bResult)
		{
			this.BattleMsg = GameController.EBattleMsgState.WinMap;
			return true;
		}
		// GetAliveMyUnit is true only when every MyUnits entry is dead.
		if (this.GetAliveMyUnit())
		{
			this.PC_Antique.KillFriends();
			if (this.RevivePopup.state == UIBattleReviveInAntique.EReviveState.None)
			{
				// Gem is stored as a string and is parsed on each check. A value that is not
				// numeric would throw here.
				if (int.Parse(Singleton<AccountInfo>.instance.Account.Gem) >= 7)
				{
					this.RevivePopup.state = UIBattleReviveInAntique.EReviveState.WaitPopup;
					base.StartCoroutine(this.WaitQuestion());
					return false;
				}
				this.RevivePopup.state = UIBattleReviveInAntique.EReviveState.Giveup;

				this.BattleMsg = GameController.EBattleMsgState.Failed;
				return true;
			}
			else
			{
				if (this.RevivePopup.state == UIBattleReviveInAntique.EReviveState.Revive || this.RevivePopup.state == UIBattleReviveInAntique.EReviveState.WaitPopup)
				{
					return false;
				}
				if (this.RevivePopup.state == UIBattleReviveInAntique.EReviveState.Giveup)
				{
					this.BattleMsg = GameController.EBattleMsgState.Failed;
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Delays the revive question by 1.5 s after the wipe, then opens the popup with
	/// ReviveCallback.
	/// </summary>
	private IEnumerator WaitQuestion()
	{
		yield return new WaitForSeconds(1.5f);
		RevivePopup.OpenUI(new ResultDelegate(ReviveCallback));
	}

	/// <summary>
	/// Only an accepted revive is handled here. Each MyUnits unit is revived by its own coroutine.
	/// </summary>
	private void ReviveCallback(bool bResult)
	{
		if (bResult)
		{
			for (int i = 0; i < this.MyUnits.Count; i++)
			{
				base.StartCoroutine(ReviveUnit(MyUnits[i]));
			}
		}
	}

	/// <summary>
	/// After one second, revives the unit and makes it the owner of the player controller. It then
	/// revives every party entry next to it, resets the friends' lives and returns the popup state
	/// to None so a later wipe can ask again. The revive buff is then activated if it was created.
	/// </summary>
	private IEnumerator ReviveUnit(Unit ReviveTarget)
	{
		yield return new WaitForSeconds(1.0f);

		ReviveTarget.Revive(0.0, null, true);
		PC_Antique.SetOwner(ReviveTarget);

		for (int i = 0; i < this.AntiqueFriend.Count; i++)
		{
			this.AntiqueFriend[i].ut.Revive(0.0, ReviveTarget, true);
		}

		this.PC_Antique.ClearFriendLife();
		this.RevivePopup.state = UIBattleReviveInAntique.EReviveState.None;
		if (this.ReviveBuff != null)
		{
			this.ReviveBuff.Active();
		}
	}

	/// <summary>
	/// The argument is used as an area key into DicAreaInfo. It counts that area's units not marked
	/// dead, and throws if the key is absent.
	/// </summary>
	protected override int GetAliveUnitNum(int iTeamIndex)
	{
		int num = 0;
		for (int i = 0; i < this.DicAreaInfo[iTeamIndex].AreaUnits.Count; i++)
		{
			if (!this.DicAreaInfo[iTeamIndex].AreaUnits[i].bIsDied)
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// Returns false as soon as one unit is alive. It also returns true for an empty list.
	/// </summary>
	private bool GetAliveMyUnit()
	{
		for (int i = 0; i < this.MyUnits.Count; i++)
		{
			if (!this.MyUnits[i].bIsDied)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Handles a cleared area. If its CheckIndex area is absent, already cleared or has no living
	/// units, it clears the area, spawns its SpawnLinkIndex area if that is within MaxArea, runs
	/// any waiting area and adds one to both watched areas. Otherwise the area is parked in
	/// WaitAreaIndex.
	/// </summary>
	protected override void ChangeArea(int iAreaIndex)
	{
		if (!this.DicAreaInfo.ContainsKey(this.DicAreaInfo[iAreaIndex].CheckIndex) || this.DicAreaInfo[this.DicAreaInfo[iAreaIndex].CheckIndex].bAllDied || this.GetAliveUnitNum(this.DicAreaInfo[iAreaIndex].CheckIndex) == 0)
		{
			this.ClearUnitArea(iAreaIndex);
			if (this.DicAreaInfo[iAreaIndex].SpawnLinkIndex <= this.MaxArea)
			{
				this.SpawnAreaIndex(this.DicAreaInfo[iAreaIndex].SpawnLinkIndex);
			}
			// Example: area 2 falls first and waits on area 1. When area 1 falls, area 3 spawns
			// and this recursive call clears area 2 and spawns area 4. Both calls add one to
			// CheckAreas, taking it from {1, 2} to {3, 4}.
			if (this.WaitAreaIndex > 0)
			{
				int waitAreaIndex = this.WaitAreaIndex;
				this.WaitAreaIndex = 0;
				this.ChangeArea(waitAreaIndex);
			}
			else
			{
				this.NearTargetUnit = this.FindNearByTarget(0);
			}
			for (int i = 0; i < this.CheckAreas.Length; i++)
			{
				this.CheckAreas[i]++;
			}
		}
		else
		{
			this.WaitAreaIndex = iAreaIndex;
			this.NearTargetUnit = this.FindNearByTarget(0);
		}
	}

	/// <summary>
	/// Nearest living unit in the current area whose team differs from the given one, measured from
	/// the leader. It returns null when there is none, or when all are 100000 or more away.
	/// </summary>
	private Unit FindNearByTarget(int iTeamIndex)
	{
		Unit result = null;
		float num = 100000f;
		for (int i = 0; i < this.CurrentAreaUnits.Count; i++)
		{
			if (!this.CurrentAreaUnits[i].bIsDied)
			{
				if (this.CurrentAreaUnits[i].GetTeamIndex() != iTeamIndex)
				{
					float num2 = Vector3.Distance(this.CurrentAreaUnits[i].transform.position, this.MyUnits[0].transform.position);
					if (num > num2)
					{
						result = this.CurrentAreaUnits[i];
						num = num2;
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// The same callback handles both the success and the failure reply; it acts only when the
	/// error code is 0.
	/// </summary>
	protected override void RequestStoryModeEnd()
	{
		this.EndPTC = (WebProtocol_AntiqueEnd)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AntiqueEnd));
		if (this.EndPTC != null)
		{
			this.EndPTC.Request(new OnAckDelegate(this.NetworkCallback_EndStoryMode), new OnAckDelegate(this.NetworkCallback_EndStoryMode));
		}
	}

	/// <summary>
	/// Shows only one reward: a gained hero, otherwise a gained equipment item, otherwise a named
	/// miscellaneous item with its icon and amount. The magic powder amount is then shown through
	/// SetGoldGain, and the result screen is closed out.
	/// </summary>
	protected override void NetworkCallback_EndStoryMode(int iErrorCode)
	{
		if (iErrorCode == 0 && this.EndPTC != null)
		{
			if (!string.IsNullOrEmpty(this.EndPTC.gainedHeroes))
			{
				HeroInfo hero = Singleton<AccountInfo>.instance.GetHero(this.EndPTC.gainedHeroes);
				this.UIBattleResult.SetTakeHero(hero);
			}
			else
			{
				if (!string.IsNullOrEmpty(this.EndPTC.gainedEquipments))
				{
					EquipmentInfo equipment = Singleton<AccountInfo>.instance.GetEquipment(this.EndPTC.gainedEquipments);
					this.UIBattleResult.SetTakeItem(equipment);
				}
				else
				{
					if (!string.IsNullOrEmpty(this.EndPTC.ItemName))
					{
						this.UIBattleResult.SetTakeETC(this.EndPTC.IconName, this.EndPTC.Amount);
						Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.AddETC(this.EndPTC.ItemName, this.EndPTC.Amount.ToString(), this.EndPTC.IconName);
					}
				}
			}
			this.UIBattleMessage.SetGoldGain(this.EndPTC.IncMagicPowder);
			this.UIBattleMessage.EndGame();
		}
	}

	/// <summary>
	/// Maps the end message to client actions and the result text. Area clear and map win are
	/// treated alike. BattleMsg is reset to None so the result is processed only once.
	/// </summary>
	protected override GameController.BattleState BattleEndMsg()
	{
		GameController.BattleState result = GameController.BattleState.BattleEnd;
		switch (this.BattleMsg)
		{
		case GameController.EBattleMsgState.AreaClear:
		case GameController.EBattleMsgState.WinMap:
			this.ClientClearArea();
			this.ClientClearMap();
			result = GameController.BattleState.BattleEnd;
			this.UIBattleMessage.LastWinMesssage(Localization.Get("SuccessBattleAntique"));
			break;
		case GameController.EBattleMsgState.Failed:
			this.ClientFailedArea();
			result = GameController.BattleState.BattleEnd;
			this.UIBattleMessage.FailMesssage(Localization.Get("FailBattleAntique"));
			break;
		}
		this.BattleMsg = GameController.EBattleMsgState.None;
		return result;
	}

	/// <summary>
	/// The clear grade sent to the server depends on party size: 3 with two or more friends, 2 with
	/// one and 1 with none. ClientFailedArea sends 0.
	/// </summary>
	protected override void ClientClearMap()
	{
		this.battleState = GameController.BattleState.BattleExit;
		if (this.EndPTC != null)
		{
			if (Singleton<AccountInfo>.instance.battleFriends.Count > 1)
			{
				this.EndPTC.fClear = 3f;
				return;
			}
			if (Singleton<AccountInfo>.instance.battleFriends.Count > 0)
			{
				this.EndPTC.fClear = 2f;
				return;
			}
			this.EndPTC.fClear = 1f;
		}
	}

	protected override void ClientClearArea()
	{
	}

	protected override void ClientFailedArea()
	{
		this.battleState = GameController.BattleState.BattleExit;
		if (this.EndPTC != null)
		{
			this.EndPTC.fClear = 0f;
		}
	}

	public override void SetAutoBattle(bool b)
	{
		this.bIsAutoBattle = b;
	}

	/// <summary>
	/// True if any living enemy of the owner is visible or detected. It must also be in the owner's
	/// sight range, unless the owner has an Owner of its own, in which case range is ignored.
	/// </summary>
	public override bool IsExistEnemy(Unit Owner)
	{
		for (int i = 0; i < this.GetUnitNum(); i++)
		{
			Unit unit = this.GetUnit(i);
			if (unit.GetTeamIndex() != Owner.GetTeamIndex())
			{
				if (!unit.bIsDied)
				{
					if (!unit.bIsHidden || unit.bIsDetected)
					{
						if (!(Owner.Owner == null) || Owner.IsInSiteRange(unit))
						{
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Reports a pending enemy for every team 0 unit and never for other teams.
	/// </summary>
	public override bool IsExistLatencyEnemy(Unit ut)
	{
		return ut.GetTeamIndex() == 0;
	}

	/// <summary>
	/// The owner's priority target wins when it has one. Otherwise this returns the nearest enemy
	/// that passes the same checks as IsExistEnemy and is not in the owner's failed-target list,
	/// within 10000. It returns null when nothing qualifies.
	/// </summary>
	public override Unit FindBestTarget(Unit Owner)
	{
		Unit result = null;
		float num = 10000f;
		result = Owner.FindPriorityTarget();
		if (result != null)
		{
			return result;
		}
		for (int i = 0; i < this.GetUnitNum(); i++)
		{
			Unit unit = this.GetUnit(i);
			if (unit.GetTeamIndex() != Owner.GetTeamIndex())
			{
				if (!unit.bIsDied)
				{
					if (!unit.bIsHidden || unit.bIsDetected)
					{
						if (!Owner.IsExistFailedTarget(unit))
						{
							if (!(Owner.Owner == null) || Owner.IsInSiteRange(unit))
							{
								float num2 = Vector3.Distance(unit.GetPosition(), Owner.GetPosition());
								if (num2 < num)
								{
									num = num2;
									result = unit;
								}
							}
						}
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Every 0.5 s, switches waiting current-area units to FindTarget when any living party member
	/// is within their sight range. It keeps running until BattleExit.
	/// </summary>
	private IEnumerator WakeUpEnemys()
	{
		while (true)
		{
			if (this.battleState == GameController.BattleState.BattleExit)
			{
				break;
			}
			for (int i = 0; i < this.CurrentAreaUnits.Count; i++)
			{
				if (this.CurrentAreaUnits[i].AICtrl.state == AIController.State.Wait)
				{
					for (int j = 0; j < this.AntiqueFriend.Count; j++)
					{
						if (!this.AntiqueFriend[j].ut.bIsDied)
						{
							if (this.CurrentAreaUnits[i].IsInSiteRange(this.AntiqueFriend[j].ut))
							{
								this.CurrentAreaUnits[i].AICtrl.ChangeState(AIController.State.FindTarget, false);
							}
						}
					}
				}
			}
			yield return new WaitForSeconds(0.5f);
		}
		yield break;
	}

	/// <summary>
	/// Moves party units toward their follow targets. Each unit first repaths after a random 0.5–2
	/// s, and later every 1.5–2.5 s, so the units do not all repath in the same frame. The array is
	/// sized when the coroutine starts, so it assumes AntiqueFriend does not grow afterward.
	/// </summary>
	private IEnumerator UpdateFollowTarget()
	{
		float[] fRepathTimes = new float[this.AntiqueFriend.Count];
		for (int j = 0; j < fRepathTimes.Length; j++)
		{
			fRepathTimes[j] = Time.time + UnityEngine.Random.Range(0.5f, 2f);
		}
		while (true)
		{
			if (this.battleState == GameController.BattleState.BattleExit)
			{
				break;
			}
			for (int i = 0; i < this.AntiqueFriend.Count; i++)
			{
				if (!this.AntiqueFriend[i].ut.bIsDied)
				{
					if (this.AntiqueFriend[i].FollowTarget != null && !this.AntiqueFriend[i].FollowTarget.bIsDied)
					{
						if (fRepathTimes[i] < Time.time)
						{
							// The leader follows only in auto battle, and is re-sent only when it
							// is not already moving or has reached its point. Friends are re-sent
							// only when more than 50 from their target.
							if (this.AntiqueFriend[i].ut == this.MyUnits[0])
							{
								if (this.bIsAutoBattle)
								{
									if (this.AntiqueFriend[i].ut.AICtrl.state != AIController.State.MoveTo || this.AntiqueFriend[i].ut.IsTargetReached())
									{
										this.AntiqueFriend[i].ut.SetDestination(this.AntiqueFriend[i].FollowTarget.transform.TransformPoint(this.AntiqueFriend[i].FriendDist));
										this.AntiqueFriend[i].ut.AICtrl.ChangeState(AIController.State.MoveTo, true);
									}
								}
							}
							else
							{
								if (Vector3.Distance(this.AntiqueFriend[i].FollowTarget.transform.position, this.AntiqueFriend[i].ut.transform.position) > 50f)
								{
									this.AntiqueFriend[i].ut.SetDestination(this.AntiqueFriend[i].FollowTarget.transform.TransformPoint(this.AntiqueFriend[i].FriendDist));
									this.AntiqueFriend[i].ut.AICtrl.ChangeState(AIController.State.MoveTo, true);
								}
							}
							fRepathTimes[i] = Time.time + UnityEngine.Random.Range(1.5f, 2.5f);
						}
					}
					else
					{
						// Without a living follow target, an idle unit with no enemy in sight and
						// at its destination is sent after NearTargetUnit. NearTargetUnit is
						// refreshed first if it has died. The leader is included only in auto
						// battle.
						if (bIsAutoBattle || this.AntiqueFriend[i].ut != this.MyUnits[0])
						{
							bool bWait = false;
							for (int k = 0; k < this.CurrentAreaUnits.Count; k++)
							{
								if (!this.CurrentAreaUnits[k].bIsDied)
								{
									if (this.AntiqueFriend[i].ut.GetTeamIndex() != this.CurrentAreaUnits[k].GetTeamIndex() && this.AntiqueFriend[i].ut.IsInSiteRange(this.CurrentAreaUnits[k]))
									{
										bWait = true;
										break;
									}
								}
							}
							if (!bWait)
							{
								if (this.AntiqueFriend[i].ut.AICtrl.state == AIController.State.FindTarget)
								{
									if (this.AntiqueFriend[i].ut.IsTargetReached())
									{
										if (this.NearTargetUnit != null && this.NearTargetUnit.bIsDied)
										{
											this.NearTargetUnit = this.FindNearByTarget(0);
										}
										if (this.NearTargetUnit != null)
										{
											this.AntiqueFriend[i].ut.SetTarget(this.NearTargetUnit.gameObject);
											this.AntiqueFriend[i].ut.AICtrl.ChangeState(AIController.State.ChaseAndAttackTarget, false);
										}
									}
								}
							}
							yield return null;
						}
					}
				}
			}
			yield return new WaitForSeconds(0.2f);
		}
		yield break;
	}

	public override UIBattleReviveInAntique GetRevivePopup()
	{
		return this.RevivePopup;
	}
}
