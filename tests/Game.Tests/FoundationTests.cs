using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading;
using GameServer;
using UnityEngine;
using Utility;
using Xunit;
using static Frames;

public class FoundationTests : IDisposable
{
	readonly string dataPath = Path.Combine(Path.GetTempPath(), "found-tests-" + Guid.NewGuid().ToString("N"));
	readonly string previousPatchUrl = VersionChecker.PatchUrl;

	public FoundationTests()
	{
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataPath);
		PlayerLoop.Reset();
	}

	public void Dispose()
	{
		WebProtocol.url2 = string.Empty;
		VersionChecker.PatchUrl = previousPatchUrl;
		SceneController.SetMapInfo(null, SceneController.EBattleMode.Normal);
		HackException.bAlready = false;
		PlayerLoop.Reset();
		ResouceManager.ForceDelete();
		AssetBundleManager.instance.Clear();
		if (Directory.Exists(dataPath))
			Directory.Delete(dataPath, true);
	}

	static WebServer StartServer()
	{
		WebServer server = new WebServer(FreePort());
		server.Start();
		return server;
	}

	// A story battle timed by the server (the "time" of the start and end answers) against this device's clock:
	// a battle as long on both is fine; a server clock that stood still while the device ran two seconds is
	// a speed hack, which the end protocol reports to the server (CHECK_HACKING with both times) and throws, and
	// the title's log callback shows and sends as a dump.
	[Fact]
	public void StoryBattle_LongerOnTheDeviceThanOnTheServer_IsASpeedHack()
	{
		HackException.bAlready = false;
		HackChecker.strExtraMulti = "1.5";
		Application.RegisterLogCallback(Game.LogCallback_Exception);
		ResMap map = new ResMap();
		map.sindex = "1";
		SceneController.SetMapInfo(map, SceneController.EBattleMode.Normal);
		WebProtocol_StoryMode_Start start = Protocol<WebProtocol_StoryMode_Start>();
		WebProtocol_StoryMode_End end = Protocol<WebProtocol_StoryMode_End>();
		end.clearArea = "3";

		using (WebServer server = StartServer())
		{
			WebProtocol.url2 = server.WebUrl;
			LoadTables(server);                                  // the title's patch step: the game's tables
			Account account = Singleton<AccountInfo>.instance.Account;   // as the lobby's account loading leaves it
			account.Level = "10";
			account.Exp = "700";
			account.Gold = "100000";
			account.Gem = "500";
			account.Key = "20";
			account.Key_Max = "30";
			account.Heart_Max = "100";
			HeroInfo hero = new HeroInfo();
			hero.UID = "1001";
			hero.ResID = 1;
			Singleton<AccountInfo>.instance.AddHero(hero);
			Assert.Equal(0, Send(start));
			Send(end);
			Assert.False(HackException.bAlready);
		}

		string data = Path.Combine(Path.GetTempPath(), "found-hack-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		string now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
		foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "GameServerData")))
			File.WriteAllText(Path.Combine(data, Path.GetFileName(file)), File.ReadAllText(file).Replace("{NOW}", now));
		using (WebServer server = new WebServer(0, data))
		{
			server.Start();
			WebProtocol.url2 = server.WebUrl;
			Assert.Equal(0, Send(start));
			Thread.Sleep(2000);
			end.Request(null, null);

			RunUntil(() => HackException.bAlready);
			PopupMessageBox_LogException popup = Singleton_PrefabUI<PopupMessageBox_LogException>.instance;
			Assert.True(popup.gameObject.activeSelf);
			Assert.Contains("SpeedHack", popup.transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>().text);

			Dictionary<string, string> hack = null, dump = null;
			RunUntil(() =>
			{
				foreach (Dictionary<string, string> form in server.Received)
				{
					if (form.ContainsKey("packet_type") && form["packet_type"] == "82")
						hack = form;
					if (form.ContainsKey("dump"))
						dump = form;
				}
				return hack != null && dump != null;
			});
			Assert.Equal("1", hack["hack_type"]);
			Assert.True(float.Parse(hack["client_elapsed_time"]) >= 2f);
			Assert.Equal("0", hack["server_elapsed_time"]);
			Assert.StartsWith("HackException: SpeedHack\n", dump["dump"]);
		}
		Directory.Delete(data, true);
	}

	// WebProtocol_AddBlockUser resets the speed-hack counters through EncryptedPlayerPrefs: PlayerPrefs hold
	// neither the key nor the value in the clear, and a value moved under another key does not read.
	[Fact]
	public void EncryptedPlayerPrefs_KeepWhatTheBlockProtocolSaves_EncryptedPerKey()
	{
		using (WebServer server = StartServer())
		{
			WebProtocol.url2 = server.WebUrl;
			WebProtocol_AddBlockUser block = Protocol<WebProtocol_AddBlockUser>();
			block.blockTime = WebProtocol_AddBlockUser.EBlockTime.Days;
			Assert.Equal(0, Send(block));
		}

		Assert.Equal("0", EncryptedPlayerPrefs.GetString("HTime"));
		Assert.Equal("0", EncryptedPlayerPrefs.GetString("SHCount"));

		string file = File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"));
		Assert.DoesNotContain("HTime", file);
		Dictionary<string, string> saved = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(file)["strings"].Deserialize<Dictionary<string, string>>();
		Assert.Equal(2, saved.Count);
		Assert.DoesNotContain("0", saved.Values);

		List<string> keys = new List<string>(saved.Keys);
		PlayerPrefs.SetString(keys[0], saved[keys[1]]);
		PlayerPrefs.SetString(keys[1], saved[keys[0]]);
		Assert.Equal("none", EncryptedPlayerPrefs.GetString("HTime", "none"));
		Assert.Equal(-1, EncryptedPlayerPrefs.GetInt("SHCount", -1));
	}

	// A unit as the battle sets it up, on an object that is not running (no Awake, Start or AI).
	static Unit MakeUnit(int team, float atk, float def, double hp)
	{
		GameObject go = new GameObject("Unit" + team);
		go.SetActive(false);
		Unit ut = go.AddComponent<Unit>();
		ut.Res_Creature = new ResCreature();
		ut.TeamIndex = team;
		ut.fAtkLevel = atk;
		ut.fDefLevel = def;
		ut.iCriticalRate = 0;
		ut.fCriticalDamageRate = 1.5f;
		ut.iDodgeRate = 0;
		ut.fMaxHP = hp;
		ut.fHP = hp;
		return ut;
	}

	const float HpStep = 1f / 1024f;

	static GameController IdleGameController()
	{
		GameObject go = new GameObject("GameController");
		go.SetActive(false);
		return go.AddComponent<GameController>();
	}

	// GameController.Attack: the attacker's highest and lowest hits for its hack check and our team's highest for the
	// battle result; an invincible unit loses nothing.
	// The hits are read off the victim's HP, a float near 10000 for an enemy (its CryptoFloat): within 1/1024 of the damage.
	[Fact]
	public void Attack_RecordsTheHitsForTheHackCheck()
	{
		GameController gc = IdleGameController();
		GameController.MaxDmgPoint = 0f;
		Unit attacker = MakeUnit(0, 200f, 10f, 1000);
		attacker.MinDmgPoint.value = -1f;
		Unit victim = MakeUnit(1, 10f, 95f, 10000);

		gc.Attack(attacker, victim, null, 1f);
		float hit = (float)(10000 - victim.fHP);
		Assert.Equal(hit, attacker.MaxDmgPoint.value, HpStep);
		Assert.Equal(hit, attacker.MinDmgPoint.value, HpStep);
		Assert.Equal(hit, GameController.MaxDmgPoint, HpStep);

		attacker.fAtkLevel = 50f;
		double before = victim.fHP;
		gc.Attack(attacker, victim, null, 1f);
		float weak = (float)(before - victim.fHP);
		Assert.Equal(weak, attacker.MinDmgPoint.value, HpStep);
		Assert.Equal(hit, attacker.MaxDmgPoint.value, HpStep);

		victim.bIsInvincible = true;
		before = victim.fHP;
		gc.Attack(attacker, victim, null, 1f);
		Assert.Equal(before, victim.fHP);
	}

	// Unit.TakeDamage: a unit that always dodges dodges plain hits but not a skill's or a fight-back's.
	[Fact]
	public void TakeDamage_DodgesOnlyPlainHits()
	{
		Unit attacker = MakeUnit(1, 100f, 10f, 1000);
		Unit victim = MakeUnit(0, 10f, 10f, 1000);
		victim.iDodgeRate = 1000;
		bool critical = false;

		float damage = 50f;
		victim.TakeDamage(attacker, ref damage, ref critical, null);
		Assert.Equal(0f, damage);
		Assert.Equal(1000.0, victim.fHP);

		damage = 50f;
		victim.TakeDamage(attacker, ref damage, ref critical, null, true);
		Assert.Equal(950.0, victim.fHP);
	}

	// Unit.HealHP: healing stops at the unit's maximum; our team's heals count for the battle result.
	[Fact]
	public void HealHP_StopsAtMaxHP_AndCountsOurTeamsHeals()
	{
		GameController.TotHealCount = 0;
		GameController.MaxHealPoint = 0;
		Unit healer = MakeUnit(0, 10f, 10f, 500);
		Unit wounded = MakeUnit(0, 10f, 10f, 500);
		wounded.fHP = 300;

		wounded.HealHP(healer, 120, false, null);
		Assert.Equal(420.0, wounded.fHP);
		wounded.HealHP(healer, 200, false, null);
		Assert.Equal(500.0, wounded.fHP);
		Assert.Equal(2, GameController.TotHealCount);
		Assert.Equal(200.0, GameController.MaxHealPoint);

		Unit enemyHealer = MakeUnit(1, 10f, 10f, 500);
		wounded.fHP = 100;
		wounded.HealHP(enemyHealer, 300, false, null);
		Assert.Equal(400.0, wounded.fHP);
		Assert.Equal(2, GameController.TotHealCount);
	}

	// Popups from their prefabs: one window per class; the back key goes to the last opened popup on the list,
	// the chat ticker (which overrides OnEnable/OnDisable) stays off the list.
	[Fact]
	public void PrefabPopup_IsOneWindow_AndTheBackKeyClosesTheLastOpenedWithFalse()
	{
		bool? languageResult = null;
		PopupUI_LanguageSet language = Singleton_PrefabUI<PopupUI_LanguageSet>.instance;
		language.OpenWindow(delegate(bool bResult) { languageResult = bResult; });

		PopupMessageBox_MonthlyCard card = Singleton_PrefabUI<PopupMessageBox_MonthlyCard>.instance;
		card.OpenMessageBox(new DateTime(2015, 7, 31));
		Assert.Same(card, Singleton_PrefabUI<PopupMessageBox_MonthlyCard>.instance);
		Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(PopupMessageBox_MonthlyCard)));

		Singleton_PrefabUI<PopupUI_ChatTop>.instance.InMessage("hello");

		Singleton_PrefabUI_Count.PressBackKeyLastPrefabUI();
		Assert.False(card.gameObject.activeSelf);
		Assert.True(language.gameObject.activeSelf);
		Assert.Null(languageResult);

		Singleton_PrefabUI_Count.PressBackKeyLastPrefabUI();
		Assert.False(language.gameObject.activeSelf);
		Assert.False(languageResult.Value);
		Assert.False(Singleton_PrefabUI_Count.IsExistPopupObject);
		Assert.True(Singleton_PrefabUI<PopupUI_ChatTop>.instance.gameObject.activeSelf);
	}

	// The title registers Game.LogCallback_Exception: a detected hack shows PopupMessageBox_LogException once,
	// stops the game, and its confirm quits; an ordinary exception shows nothing.
	[Fact]
	public void LogCallback_ShowsTheHackPopupOnce_AndItsConfirmQuits()
	{
		HackException.bAlready = false;
		Application.RegisterLogCallback(Game.LogCallback_Exception);

		Debug.LogException(new InvalidOperationException("not a hack"));
		Assert.False(Singleton_PrefabUI_Count.IsExistPopupObject);

		Debug.LogException(new HackException("SpeedHack"));
		PopupMessageBox_LogException popup = Singleton_PrefabUI<PopupMessageBox_LogException>.instance;
		Assert.True(popup.gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		UILabel desc = popup.transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>();
		Assert.Contains("SpeedHack", desc.text);

		Debug.LogException(new MHException("Unit_AtkLevel"));
		Assert.DoesNotContain("Unit_AtkLevel", desc.text);

		popup.OnClick_Confirm();
		PlayerLoop.Step(0.016f);
		Assert.True(PlayerLoop.HasQuit);
	}
}
