using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;
using static Frames;

// What the battle tests share: the account and the lobby as the title loads them, with the tables and character models
// downloaded from the GameServer stand-in (LoadBundlesScene); the Player's frame (the chosen map's scene joins the scene
// table, then PlayerLoop.Step); and the map's scene content, which no map ships: its level's root, given by the test,
// builds it first, as the Unity scene holds it and as Unity makes a scene's objects before their scripts wake (spawn
// points, area triggers, the main camera with its CameraMover and AudioListener), then adds the scene's SceneController.
public abstract class BattleFixture : IDisposable
{
	protected WebServer server;
	readonly string dataPath = Path.Combine(Path.GetTempPath(), "battle-tests-" + Guid.NewGuid().ToString("N"));
	readonly string previousPatchUrl = VersionChecker.PatchUrl;

	protected BattleFixture()
	{
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataPath);
		PlayerLoop.Reset();
		ResouceManager.ForceDelete();
		AssetBundleManager.instance.Clear();
	}

	public virtual void Dispose()
	{
		if (server != null)
			server.Dispose();
		Environment.SetEnvironmentVariable(WebServer.AccountSetting, null);
		WebProtocol.url2 = string.Empty;
		VersionChecker.PatchUrl = previousPatchUrl;
		LoadingController.SetLoadSceneInfo(null);
		SceneController.SetMapInfo(null, SceneController.EBattleMode.Normal);
		ScreenChanger.StackFunc.Clear();
		MainLobbyController.iRetryMapIndex = 0;
		PopupUI_Tutorial.bStartTutorial = false;
		Localization.language = null;
		PlayerLoop.Reset();
		ResouceManager.ForceDelete();
		AssetBundleManager.instance.Clear();
		Time.timeScale = 1f;
		if (Directory.Exists(dataPath))
			Directory.Delete(dataPath, true);
	}

	// The title's part: its language, the patch (LoadBundlesScene downloads the bundles from the patch server), then the
	// account the web server holds (its user, heroes, items, guild members and friends) as the title loads it.
	protected void LoadAccount()
	{
		Localization.language = "Japan";
		SceneTable.Register();
		server = new WebServer(FreePort());
		server.Start();
		WebProtocol.url2 = server.WebUrl;
		UnityEngine.Object.Destroy(LoadTables(server).gameObject);

		Assert.Equal(0, Send(Protocol<WebProtocol_AccountAuth>()));
		Assert.Equal(0, Send(Protocol<WebProtocol_StartLoadInfo>()));
		Assert.Equal(0, Send(Protocol<WebProtocol_LoadHeroInventory>()));
		Assert.Equal(0, Send(Protocol<WebProtocol_LoadItemInventory>()));
		WebProtocol_GuildMemberInfo members = Protocol<WebProtocol_GuildMemberInfo>();
		members.RefGInfo = Singleton<AccountInfo>.instance.Guild;
		members.MemberSeqs = Protocol<WebProtocol_StartLoadInfo>().GuildMembers;
		Assert.Equal(0, Send(members));
		Assert.Equal(0, Send(Protocol<WebProtocol_FriendGetInfo>()));
	}

	// Map 1's scene (the story's first map, the infinite tower's first floor) as its Unity scene holds it (the spawn table puts two monsters on points 101-102, 201-202 and
	// 301-302 of areas 1 to 3): the party's start points (area 0) lead through a point of each area to the next;
	// each area has its trigger; the camera has a place for the start and for each area. Then the root's own script.
	protected sealed class Map1Scene : MonoBehaviour
	{
		void Awake()
		{
			for (int area = 0; area <= 3; area++)
			{
				float x = area * 60f - 60f;
				for (int slot = 0; slot < 4; slot++)
					Spawn(10 * (area + 1) + slot, area, 0, new Vector3(x - 6f, 0f, -6f + slot * 4f), area == 0 ? slot : -1, area < 3 ? 10 * (area + 2) + slot : 0);
				if (area == 0)
					continue;
				Spawn(100 * area + 1, area, 1, new Vector3(x + 4f, 0f, 2f));
				Spawn(100 * area + 2, area, 1, new Vector3(x + 4f, 0f, -2f));
				Trigger(area, new Vector3(x, 0f, 0f));
			}
			Camera();
			gameObject.AddComponent<SceneController>();
		}
	}

	// The last form that the game posted to the web server with this packet type.
	protected Dictionary<string, string> Sent(string packetType)
	{
		return PlayerFixture.Sent(server.Received, packetType).LastOrDefault();
	}

	// The result screen of the battle (its script, under the battle message UI) and a label of it.
	protected static T Result<T>() where T : Component
	{
		return GameObject.FindGameObjectWithTag("UIMsgCamera").GetComponentsInChildren<T>(true)[0];
	}

	protected static string ResultLabel<T>(string path) where T : Component
	{
		return Result<T>().transform.FindChild(path).GetComponent<UILabel>().text;
	}

	// The lobby's level, as the title loads it, once it has started and faded in.
	protected static MainLobbyController EnterLobby()
	{
		Application.LoadLevel(SceneTable.Lobby);
		Run(0.1f, () => false);
		Assert.Equal(SceneTable.Lobby, Application.loadedLevel);
		MainLobbyController lobby = (MainLobbyController)UnityEngine.Object.FindObjectOfType(typeof(MainLobbyController));
		RunUntilAnswered(() => !lobby.screenChanger.gameObject.activeSelf);
		return lobby;
	}

	// A click on the button at the path (its onClick runs, UIButton.current the button), as NGUI delivers it, once the
	// button is on the screen and the screen's fade (ScreenChanger, in real time) lets buttons answer.
	protected static void Click(string path)
	{
		RunUntilAnswered(() => Hierarchy.Find(path) != null && !UIButton.DisableAll);
		Hierarchy.Find(path).SendMessage("OnClick");
	}

	// The chosen map's level (the mode's start picks the map once answered and loads "Loading"): the test's root gives it
	// its scene's content; the Player's frames run until the level is loaded; its game controller.
	protected static T EnterMap<T>(Type sceneRoot) where T : GameController
	{
		RunUntilAnswered(() => SceneController.GetMapInfo() != null);
		ResMap map = SceneController.GetMapInfo();
		Assert.NotNull(map);
		SceneTable.AddChosenBattleScene(Console.Out);
		PlayerLoop.RegisterScene(SceneTable.Loading + 1, map.SceneName, sceneRoot);
		RunUntilAnswered(() => Application.loadedLevelName == map.SceneName);
		Assert.Equal(SceneTable.Loading + 1, Application.loadedLevel);
		return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
	}

	// Runs the Player's frames, of a twentieth of a second (letting the stand-in servers answer), until the condition holds.
	protected static void Run(float seconds, Func<bool> until)
	{
		for (int frame = 0; frame * 0.05f < seconds && !until(); frame++)
		{
			SceneTable.AddChosenBattleScene(Console.Out);
			PlayerLoop.Step(0.05f);
			if (frame % 20 == 0)
				Thread.Sleep(1);
		}
	}

	// Runs the Player's frames, of a twentieth of a second, until the condition holds, for up to ten seconds of real
	// time: what waits on the web server stand-in, whose answer comes in real time however fast the frames run.
	protected static void RunUntilAnswered(Func<bool> until)
	{
		DateTime end = DateTime.Now.AddSeconds(10);
		while (!until() && DateTime.Now < end)
		{
			SceneTable.AddChosenBattleScene(Console.Out);
			PlayerLoop.Step(0.05f);
			Thread.Sleep(1);
		}
	}

	// A map scene's objects, as the scene holds them.
	protected static GameObject Tagged(string name, string tag, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.tag = tag;
		go.transform.position = position;
		return go;
	}

	protected static SpawnPoint Spawn(int index, int area, int team, Vector3 position, int slot = -1, int next = 0)
	{
		SpawnPoint sp = Tagged("SpawnPoint" + index, "SpawnPoint", position).AddComponent<SpawnPoint>();
		sp.Index = index;
		sp.AreaIndex = area;
		sp.TeamIndex = team;
		sp.bIsPlayerStart = slot >= 0;
		sp.SlotInex = slot;
		sp.NextMoveIndex = next;
		if (team == 1)
			sp.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		return sp;
	}

	protected static void Trigger(int area, Vector3 position)
	{
		GameObject trigger = Tagged("AreaTrigger" + area, "AreaTrigger", position);
		trigger.AddComponent<AreaTrigger>().AreaIndex = area;
		BoxCollider box = trigger.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(40f, 10f, 30f);
	}

	// The main camera, with a place for the start and for each next area, 60 apart along x.
	protected static void Camera()
	{
		GameObject camera = Tagged("Main Camera", "MainCamera", new Vector3(-60f, 30f, -60f));
		camera.AddComponent<UnityEngine.Camera>();
		camera.AddComponent<AudioListener>();
		CameraMover mover = camera.AddComponent<CameraMover>();
		for (int i = 0; i < mover.cameraTransforms.Length; i++)
			mover.cameraTransforms[i] = new CameraMover.CameraTransform { vPos = new Vector3(-60f + i * 60f, 30f, -60f), qRot = Quaternion.Euler(25f, 0f, 0f) };
	}
}

// Battles: the story battle of map 1, started as a user starts it in the lobby (the lobby's battle button, map 1's button
// on the story screen, the party popup's confirm: MainLobbyController.RequestStoryModeStart with the popup's friend, then
// "Loading" once the server has answered); its map's level gets map 1's scene content from the fixture (Map1Scene).
[Collection("Process settings")]
public class BattleTests : BattleFixture
{
	// The story battle of map 1 with the account the web server holds (its party: a knight, a guardian, a berserker and
	// a mage), another of its heroes in the party's last place if given: the lobby's battle button opens the story screen;
	// map 1's button there opens the party popup, whose first friend is picked; its confirm starts the story
	// (WebProtocol_StoryMode_Start), whose answer loads "Loading".
	GameController StartStoryBattle(string lastInParty = null)
	{
		LoadAccount();
		AccountInfo account = Singleton<AccountInfo>.instance;
		if (lastInParty != null)
			account.SetDeckInfo(account.currentDeckIndex, 3, lastInParty);

		MainLobbyController lobby = EnterLobby();
		lobby.OnClickStartBattle();
		Click("MainLobbyController/UICamera/NormalModeUI/Anchor_Center/PnActList/UINormalMapInfo01/Map00/BtMap00");
		PopupUI_SelectPartyAndFriend popup = Singleton_PrefabUI<PopupUI_SelectPartyAndFriend>.instance;
		Assert.Equal(1, popup.currentMapIndex);
		Assert.Equal(new List<string>(account.friends.Keys)[0], popup.SelectedFriendUID);
		popup.OnClick_Confirm();
		Assert.Equal(popup.SelectedFriendUID, Protocol<WebProtocol_StoryMode_Start>().friendUID);
		return EnterMap<GameController>(typeof(Map1Scene));
	}

	// The whole map: the party walks from its start points into each area (its trigger counts the party in, the
	// camera follows), fights its monsters and moves on; the last area cleared, the game's code ends the battle,
	// sends the story's end and shows the result it answered; the result's OK goes back to the lobby through Loading.
	[Fact]
	public void StoryBattle_RunsEveryAreaToItsEnd_AsWon_ThenBackToTheLobby()
	{
		GameController gc = StartStoryBattle();
		Assert.Equal(4, gc.MyUnits.Count);
		Assert.Equal(6, gc.Enemies.Count);

		Run(300f, () => gc.battleState == GameController.BattleState.BattleExit);
		Assert.Equal(GameController.BattleState.BattleExit, gc.battleState);
		Assert.Equal(3, gc.CurrentArea);
		Assert.True(gc.Enemies.TrueForAll(e => e.bIsDied));
		Assert.True(gc.MyUnits.TrueForAll(u => !u.bIsDied));

		// After the server has taken the end of the story (every area cleared), the result: won, on to the next mission.
		RunUntilAnswered(() => !string.IsNullOrEmpty(ResultLabel<UIBattleMsg_Normal>("RightWindow/BT_NextMission/Label")));
		Assert.True(gc.MyUnits.TrueForAll(u => !u.AICtrl.IsSelectUnit()));     // the heroes have left the battle: none to select
		Assert.Equal("3", Protocol<WebProtocol_StoryMode_End>().clearArea);
		Assert.Equal(85, Singleton<AccountInfo>.instance.Account.StoryModeCurrentMap);     // the answer's last stage: the account's, far past map 1
		Assert.Equal(Localization.Get("MissionNext"), ResultLabel<UIBattleMsg_Normal>("RightWindow/BT_NextMission/Label"));
		Assert.Equal("19 / 30", ResultLabel<UIBattleMsg_Normal>("LbRemainedKey"));     // the key the start took, of the maximum the end answered

		Result<UIBattleMsg_Normal>().SendMessage("OnClickOK");
		Run(5f, () => Application.loadedLevel == SceneTable.Lobby);
		Assert.Equal(SceneTable.Lobby, Application.loadedLevel);
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(MainLobbyController)));
	}

	[Fact]
	public void StoryBattle_PartyWithNoHeroLeft_EndsTheBattleAsFailed()
	{
		GameController gc = StartStoryBattle();
		Run(60f, () => gc.battleState == GameController.BattleState.BattleBegin);
		// A worn-out party against monsters it cannot hurt (invincible, as Skill_Invincible makes a unit).
		foreach (Unit hero in gc.MyUnits)
			hero.fHP = 1;
		foreach (Unit monster in gc.Enemies)
			monster.SetInvincible(900f);

		Run(900f, () => gc.battleState == GameController.BattleState.BattleExit);
		Assert.Equal(GameController.BattleState.BattleExit, gc.battleState);
		Assert.True(gc.MyUnits.TrueForAll(u => u.bIsDied));
		Assert.True(gc.Enemies.Exists(e => !e.bIsDied));

		RunUntilAnswered(() => !string.IsNullOrEmpty(ResultLabel<UIBattleMsg_Normal>("RightWindow/BT_NextMission/Label")));
		Assert.Equal(Localization.Get("MissionPrev"), ResultLabel<UIBattleMsg_Normal>("RightWindow/BT_NextMission/Label"));
	}

	// The result's retry that the server refuses (its start answered 1034, no key: the stand-in's no-key answers) shows
	// why and stays on the result, its buttons unlocked, rather than loading the battle again.
	[Fact]
	public void StoryResult_RetryThatTheServerRefuses_StaysOnTheResult()
	{
		GameController gc = StartStoryBattle();
		Run(300f, () => gc.battleState == GameController.BattleState.BattleExit);
		RunUntilAnswered(() => !string.IsNullOrEmpty(ResultLabel<UIBattleMsg_Normal>("RightWindow/BT_NextMission/Label")));
		server.Dispose();
		Environment.SetEnvironmentVariable(WebServer.AccountSetting, "no-key");
		server = new WebServer(FreePort());
		server.Start();
		WebProtocol.url2 = server.WebUrl;

		Result<UIBattleMsg_Normal>().SendMessage("OnClickForceRetry");
		RunUntilAnswered(() => MessageBox.gameObject.activeSelf);
		Run(1f, () => false);
		Assert.Same(gc, UnityEngine.Object.FindObjectOfType(typeof(GameController)));
		Assert.Equal(Localization.Get("ErrorKeyFailed"), MessageText);
		Assert.False(Singleton<AutoStartBattleController>.instance.bLock);
	}

	[Fact]
	public void ActiveSkill_Armorup_RaisesItsUsersDefenceForItsDuration_ThenLetsGo()
	{
		GameController gc = StartStoryBattle();
		Run(60f, () => gc.battleState == GameController.BattleState.BattleBegin);
		Unit knight = gc.MyUnits[0];
		Run(5f, () => knight.AICtrl.IsCanControl());
		Skill armorup = knight.ActiveSkills[0];
		Assert.Equal("Skill_Armorup", armorup.Res_Skill.ClassName);
		float defence = knight.GetDefLevel();

		// The skill button: the knight plays the skill's animation, whose event puts the buff on it.
		gc.SendMessage("OnClick_ActiveSkill1");
		Assert.Equal(AIController.State.UsingSkill, knight.AICtrl.nextState);
		Run(1.5f, () => false);
		Assert.Contains(armorup, knight.Buffer);
		Assert.Equal(defence * 1.3f, knight.GetDefLevel(), 3);

		// Param_1: ten seconds.
		Run(10f, () => !knight.Buffer.Contains(armorup));
		Assert.DoesNotContain(armorup, knight.Buffer);
		Run(0.5f, () => false);
		Assert.Equal(defence, knight.GetDefLevel(), 3);
	}

	// A level-up in battle (as between areas) keeps the stats of the items the knight wears (the account's) and its wounds.
	[Fact]
	public void LevelUp_KeepsTheEquipmentsStats_AndTheHeroesHP()
	{
		GameController gc = StartStoryBattle();
		Run(60f, () => gc.battleState == GameController.BattleState.BattleBegin);
		Unit knight = gc.MyUnits[0];
		float attack = knight.GetAttackLevel();
		double maxHP = knight.GetMaxHP();
		knight.fHP = maxHP * 0.5;

		knight.LevelUP(1);
		Assert.True(knight.GetAttackLevel() >= attack);
		Assert.True(knight.GetMaxHP() >= maxHP);
		Assert.Equal(maxHP * 0.5, knight.fHP);
	}

	[Fact]
	public void Healer_HealsTheWoundedAlly_WithItsHealAttack()
	{
		GameController gc = StartStoryBattle("1014");     // the account's priest
		Run(60f, () => gc.battleState == GameController.BattleState.BattleBegin);
		Unit knight = gc.MyUnits[0];
		Unit priest = gc.MyUnits[3];
		Assert.IsType<Unit_Healer>(priest);

		knight.fHP = knight.GetMaxHP() * 0.5;
		double wounded = knight.fHP;
		Run(120f, () => knight.fHP > wounded);

		Assert.True(knight.fHP > wounded);
		Assert.Equal(knight, priest.GetTargetUnit());
	}
}
