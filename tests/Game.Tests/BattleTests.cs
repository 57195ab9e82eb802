using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

// Battles: the story battle of a map, set up as the lobby sets it up (SpawnManager.SetSpawnData, SceneController.SetMapInfo,
// WebProtocol_StoryMode_Start with a friend to call) with the tables and character models downloaded from the
// GameServer stand-in (LoadBundlesScene) and the account it holds (heroes, deck, friends) loaded as the title loads it.
// No map scene ships, so its content is built here as the map's scene holds it: spawn points, the area trigger,
// the main camera with its CameraMover, the UI roots, and the GameController object with its unit prefab.
// Frames are driven by PlayerLoop.Step.
[Collection("Process settings")]
public class BattleTests : IDisposable
{
	WebServer server;
	readonly string dataPath = Path.Combine(Path.GetTempPath(), "battle-tests-" + Guid.NewGuid().ToString("N"));
	readonly string previousPatchUrl = VersionChecker.PatchUrl;

	public BattleTests()
	{
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataPath);
		PlayerLoop.Reset();
		ResouceManager.ForceDelete();
		AssetBundleManager.instance.Clear();
	}

	public void Dispose()
	{
		if (server != null)
			server.Dispose();
		WebProtocol.url2 = string.Empty;
		VersionChecker.PatchUrl = previousPatchUrl;
		SceneController.SetMapInfo(null, SceneController.EBattleMode.Normal);
		PlayerLoop.Reset();
		ResouceManager.ForceDelete();
		AssetBundleManager.instance.Clear();
		Time.timeScale = 1f;
		if (Directory.Exists(dataPath))
			Directory.Delete(dataPath, true);
	}

	sealed class Title : MonoBehaviour
	{
		public bool Completed;

		void CompletedPatch()
		{
			Completed = true;
		}
	}

	// The title's patch step: LoadBundlesScene downloads the bundles from the patch server.
	void LoadBundles()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		server = new WebServer(port);
		server.Start();
		VersionChecker.PatchUrl = server.PatchUrl;
		WebProtocol.url2 = server.WebUrl;

		Title title = new GameObject("Title").AddComponent<Title>();
		title.gameObject.AddComponent<LoadBundlesScene>();
		DateTime end = DateTime.Now.AddSeconds(10);
		while (!title.Completed && DateTime.Now < end)
		{
			PlayerLoop.Step(0.02f);
			Thread.Sleep(2);
		}
		Assert.True(title.Completed);
		UnityEngine.Object.Destroy(title.gameObject);
	}

	static GameObject Tagged(string name, string tag, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.tag = tag;
		go.transform.position = position;
		return go;
	}

	// A UI root that the scene does not ship: a blank object whose children and components are made as asked.
	static GameObject BlankUI(string path, string tag)
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(path));
		go.tag = tag;
		return go;
	}

	static SpawnPoint Spawn(int index, int area, int team, Vector3 position, int slot = -1, int next = 0)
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

	// A protocol of the account's loading or the lobby's story start, sent to the web server stand-in.
	static void Request(WebProtocol protocol)
	{
		int? done = null;
		Assert.True(protocol.Request(c => done = c, c => done = -1));
		DateTime until = DateTime.Now.AddSeconds(10);
		while (done == null && DateTime.Now < until)
		{
			PlayerLoop.Step(0.02f);
			Thread.Sleep(2);
		}
		Assert.Equal(0, done);
	}

	static T Protocol<T>() where T : WebProtocol
	{
		return (T)Singleton<WebClientController>.instance.GetProtocol(typeof(T));
	}

	// The story battle of map 1's first area with the account the web server holds (its heroes, deck and
	// friends, as the title and lobby load them), the heroes added in the deck's free slots.
	GameController StartStoryBattle(params HeroInfo[] joining)
	{
		PlayerLoop.RegisterScene(0, "Map_1", null);
		PlayerLoop.LoadFirstScene();
		LoadBundles();

		Request(Protocol<WebProtocol_StartLoadInfo>());
		Request(Protocol<WebProtocol_LoadHeroInventory>());
		Request(Protocol<WebProtocol_LoadItemInventory>());
		Request(Protocol<WebProtocol_FriendGetInfo>());
		AccountInfo account = Singleton<AccountInfo>.instance;
		DeckInfo deck = account.GetCurrentDeckInfo();
		foreach (HeroInfo hero in joining)
		{
			account.AddHero(hero);
			int slot = 0;
			while (!string.IsNullOrEmpty(deck.GetSlot(slot)))
				slot++;
			account.SetDeckInfo(account.currentDeckIndex, slot, hero.UID);
		}

		// The lobby's story start (MainLobbyController.RequestStoryModeStart) with a friend to call.
		ResMap map = ResouceManager.instance.GetResMap(1);
		Singleton<SpawnManager>.instance.SetSpawnData(map.SpawnIndex);
		SceneController.SetMapInfo(map, SceneController.EBattleMode.Normal);
		WebProtocol_StoryMode_Start start = Protocol<WebProtocol_StoryMode_Start>();
		start.friendUID = new List<string>(account.friends.Keys)[0];
		Request(start);

		// The map scene: the party's start points (area 0) lead to area 1, where the monsters of the spawn table wait.
		for (int slot = 0; slot < 4; slot++)
		{
			Spawn(10 + slot, 0, 0, new Vector3(-40f, 0f, -6f + slot * 4f), slot, 20 + slot);
			Spawn(20 + slot, 1, 0, new Vector3(-6f, 0f, -6f + slot * 4f));
		}
		Spawn(101, 1, 1, new Vector3(4f, 0f, 2f));
		Spawn(102, 1, 1, new Vector3(4f, 0f, -2f));

		GameObject trigger = Tagged("AreaTrigger1", "AreaTrigger", new Vector3(0f, 0f, 0f));
		trigger.AddComponent<AreaTrigger>().AreaIndex = 1;
		BoxCollider box = trigger.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(40f, 10f, 30f);

		GameObject camera = Tagged("Main Camera", "MainCamera", new Vector3(-40f, 30f, -60f));
		camera.AddComponent<Camera>();
		CameraMover mover = camera.AddComponent<CameraMover>();
		for (int i = 0; i < mover.cameraTransforms.Length; i++)
			mover.cameraTransforms[i] = new CameraMover.CameraTransform { vPos = new Vector3(-40f + i * 40f, 30f, -60f), qRot = Quaternion.Euler(25f, 0f, 0f) };

		BlankUI("Prefabs/UI/Battle UI Root", "UICamera").AddComponent<Camera>();
		BlankUI("Prefabs/UI/BattleMessage UI Root", "UIMsgCamera");
		BlankUI("Prefabs/UI/UIRoot", "UIRoot");

		GameObject unitPrefab = PrefabJson.Read("{ \"tag\": \"Creatures\", \"components\": [ { \"type\": \"CharacterController\" }, { \"type\": \"SimpleSmoothModifier\" } ] }", "Unit");

		GameObject go = Tagged("GameController", "GameController", Vector3.zero);
		go.SetActive(false);
		GameController gc = go.AddComponent<GameController>();
		gc.UnitPrefab = unitPrefab;
		go.AddComponent<PlayerController>();
		go.SetActive(true);
		return gc;
	}

	// Runs frames of a twentieth of a second (letting the stand-in servers answer) until the condition holds.
	static void Run(float seconds, Func<bool> until)
	{
		for (int frame = 0; frame * 0.05f < seconds && !until(); frame++)
		{
			PlayerLoop.Step(0.05f);
			if (frame % 20 == 0)
				Thread.Sleep(1);
		}
	}

	// Runs frames of a twentieth of a second until the condition holds, for up to ten seconds of real time: what
	// waits on the web server stand-in, whose answer comes in real time however fast the frames run.
	static void RunUntilAnswered(Func<bool> until)
	{
		DateTime end = DateTime.Now.AddSeconds(10);
		while (!until() && DateTime.Now < end)
		{
			PlayerLoop.Step(0.05f);
			Thread.Sleep(1);
		}
	}

	// A label of the story battle's result panel (UIBattleMsg_Normal, under the battle message UI).
	static string ResultLabel(string path)
	{
		UIBattleMsg_Normal result = GameObject.FindGameObjectWithTag("UIMsgCamera").GetComponentsInChildren<UIBattleMsg_Normal>(true)[0];
		return result.transform.FindChild(path).GetComponent<UILabel>().text;
	}

	[Fact]
	public void StoryBattle_AreaWithNoMonsterLeft_EndsTheBattleAsWon_AndShowsTheResult()
	{
		GameController gc = StartStoryBattle();

		// The party walks from its start points into the area, the area trigger counts it in, the camera follows.
		Run(60f, () => gc.battleState == GameController.BattleState.BattleBegin);
		Assert.Equal(GameController.BattleState.BattleBegin, gc.battleState);
		Assert.Equal(3, gc.MyUnits.Count);
		Assert.Equal(2, gc.Enemies.Count);

		Run(900f, () => gc.battleState == GameController.BattleState.BattleExit);
		Assert.Equal(GameController.BattleState.BattleExit, gc.battleState);
		Assert.True(gc.Enemies.TrueForAll(e => e.bIsDied));
		Assert.True(gc.MyUnits.TrueForAll(u => !u.bIsDied));

		// After the server has taken the end of the story, the result: won, on to the next mission.
		RunUntilAnswered(() => !string.IsNullOrEmpty(ResultLabel("RightWindow/BT_NextMission/Label")));
		Assert.Equal(Localization.Get("MissionNext"), ResultLabel("RightWindow/BT_NextMission/Label"));
		Assert.Equal("19 / 30", ResultLabel("LbRemainedKey"));     // the key the start took, of the maximum the end answered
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

		RunUntilAnswered(() => !string.IsNullOrEmpty(ResultLabel("RightWindow/BT_NextMission/Label")));
		Assert.Equal(Localization.Get("MissionPrev"), ResultLabel("RightWindow/BT_NextMission/Label"));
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

	[Fact]
	public void Healer_HealsTheWoundedAlly_WithItsHealAttack()
	{
		GameController gc = StartStoryBattle(new HeroInfo { UID = "2001", ResID = 7, Level = 10, Grade = 3 });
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
