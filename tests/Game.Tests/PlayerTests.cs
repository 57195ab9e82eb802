using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

// The Player's command loop in this process, on a scripted input, with the frames in real time.
public class PlayerTests : PlayerFixture
{
	public PlayerTests() : base("player-tests")
	{
	}

	// Runs the script through the player. A line "#until NAME" (a comment to the player) holds the lines after it back
	// until what Until[NAME] checks holds in a frame (for up to 30 seconds): the game's servers answer in real time,
	// which a loaded machine stretches past the script's waits.
	internal static string Run(string script)
	{
		StringWriter output = new StringWriter();
		Player player = new Player(output);
		player.Echo = true;
		player.Run(new HeldScript(script));
		return output.ToString();
	}

	internal static readonly Dictionary<string, Func<bool>> Until = new Dictionary<string, Func<bool>>
	{
		{ "NeedUpdateApp", () => MessageBoxSays(Localization.Get("NeedUpdateApp")) },     // the app check's decision
		{ "Terms", () => Hierarchy.Find("PopupUI_Provision") != null },
		{ "SystemError", () => MessageBoxSays(string.Format(Localization.Get("SystemError"), WebServer.UnknownPacketCode)) },
		{ "AskVideo", () => MessageBoxSays(Localization.Get("AskVideo")) },
		{ "Lobby", () => Application.loadedLevel == SceneTable.Lobby },
	};

	sealed class HeldScript : TextReader
	{
		readonly StringReader lines;
		readonly Watcher watcher;

		public HeldScript(string script)
		{
			lines = new StringReader(script);
			foreach (string line in script.Split('\n'))
				if (line.StartsWith("#until ") && !Until.ContainsKey(line.Substring(7)))
					throw new ArgumentException("no condition named " + line.Substring(7));
			if (script.Contains("#until "))
			{
				GameObject go = new GameObject("Watcher");
				UnityEngine.Object.DontDestroyOnLoad(go);
				watcher = go.AddComponent<Watcher>();
			}
		}

		public override string ReadLine()
		{
			string line = lines.ReadLine();
			if (line != null && line.StartsWith("#until "))
				watcher.WaitFor(Until[line.Substring(7)]);
			return line;
		}
	}

	// Checks the held line's condition each frame, on the game's thread.
	sealed class Watcher : MonoBehaviour
	{
		Func<bool> until;
		readonly ManualResetEventSlim met = new ManualResetEventSlim();

		public void WaitFor(Func<bool> condition)
		{
			met.Reset();
			Volatile.Write(ref until, condition);
			met.Wait(TimeSpan.FromSeconds(30));
			Volatile.Write(ref until, null);
		}

		void Update()
		{
			Func<bool> condition = Volatile.Read(ref until);
			if (condition != null && condition())
				met.Set();
		}
	}

	// The Player's start against the game's servers, the app running in its install folder (beside the player's
	// blank native libraries, which the app check hashes), as Program.Main sets them up. The game's statics start as a
	// new process has them: an earlier test's screen stack (which the lobby reopens) and its buttons held by a fade
	// left behind.
	internal static string RunFromTheTitle(GameServers servers, string script)
	{
		ScreenChanger.StackFunc.Clear();
		UIButton.DisableAll = false;
		string proxy = Environment.GetEnvironmentVariable("UNITY_PROXY");
		string directory = Environment.CurrentDirectory;
		Environment.SetEnvironmentVariable("UNITY_PROXY", servers.Web.BaseUrl);
		Directory.SetCurrentDirectory(AppContext.BaseDirectory);
		try
		{
			SceneTable.Register();
			PlayerLoop.LoadFirstScene();
			return Run(script).Replace("\r", "");
		}
		finally
		{
			Directory.SetCurrentDirectory(directory);
			Environment.SetEnvironmentVariable("UNITY_PROXY", proxy);
		}
	}

	// The README's try, begun behind the app check: what a passed check hands on (CheckVersion: the version
	// file's web server, and its patch and chat servers, which GetData and CheckVersion read) and the method it
	// calls, then the patch, the terms, the guest login and the user's info; behind the server's version check
	// (refused: the stand-in holds no key for the app's hashes) its answer's method; then the script in the lobby.
	internal static string RunBehindTheAppCheck(GameServers servers, string inTheLobby)
	{
		WebProtocol.url2 = servers.Web.WebUrl;
		VersionChecker.PatchUrl = servers.Web.PatchUrl;
		GameClient.ServerIP = servers.Chat.Address;
		return RunFromTheTitle(servers,
			"wait 1\n" +
			"#until NeedUpdateApp\n" +
			"send Title CompletedCheckVersion\n" +
			"wait 2\n" +
			"#until Terms\n" +
			"show PopupUI_Provision\n" +
			"send PopupUI_Provision/Anchor_Center/Panel/Toggle1 OnClick\n" +
			"send PopupUI_Provision/Anchor_Center/Panel/Toggle2 OnClick\n" +
			"send PopupUI_Provision OnClick_Confirm\n" +
			"send Title OnClick_GuestLogin\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"wait 2\n" +
			"#until SystemError\n" +
			"show PopupMessageBox\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"send Title OnSucceedLogin 0\n" +
			"wait 1\n" +
			"#until AskVideo\n" +
			"send PopupMessageBox OnClick_Cancel\n" +
			"send PopupUI_Promotion OnClickConfirm\n" +
			"#until Lobby\n" +
			"wait 3\n" +
			inTheLobby);
	}

	// Level 0 of the scene table: the title's widgets on the screen; the app check runs to its decision: the
	// version file names no key for the app's hashes, so the game asks for an update, offers no sign-in, and
	// its confirm opens the app's page and quits.
	[Fact]
	public void Start_ShowsTheTitle_AndTheAppCheckAsksForAnUpdate()
	{
		using (GameServers servers = GameServers.Start())
		{
			string output = RunFromTheTitle(servers, "wait 1\n#until NeedUpdateApp\nshow\nsend PopupMessageBox OnClick_Confirm\n");

			Assert.Contains("Title\n  UICamera\n", output);
			Assert.Contains("  Label_Version  label \"v1.0.0\"\n", output);
			Assert.Contains("Label_Desc  label \"" + Localization.Get("NeedUpdateApp") + "\"", output);
			Assert.DoesNotContain("LoginButton", output);
			Assert.True(PlayerLoop.HasQuit);
		}
	}

	// The try behind the app check reaches the lobby: the terms with their three texts, the server's version check
	// refused, then the lobby, its chat button and typing into the chat's input.
	[Fact]
	public void TryBehindTheAppCheck_ReachesTheLobby()
	{
		using (GameServers servers = GameServers.Start())
		{
			string output = RunBehindTheAppCheck(servers,
				"show MainLobbyController\n" +
				"send MainLobbyController OnClickChat\n" +
				"type PopupUI_Chat/ChatPanel/NormalInput/Input \"hello there\"\n" +
				"show PopupUI_Chat/ChatPanel/NormalInput\n");

			Assert.Contains("PnLabel01\n            Label  label \"Terms and Conditions of Use\\n", output);
			Assert.Contains("PnLabel02\n            Label  label \"We may change", output);
			Assert.Contains("Panel2\n        Label  label \"Privacy Policy\\n", output);
			Assert.Contains("Label_Desc  label \"" + string.Format(Localization.Get("SystemError"), WebServer.UnknownPacketCode) + "\"", output);
			Assert.Equal(SceneTable.Lobby, Application.loadedLevel);
			Assert.Contains("MainLobbyController\n  UICamera\n", output);
			Assert.Contains("Input  label \"hello there\"  input \"hello there\"", output);
		}
	}

	// The lobby's level, built from its view: the top bar's script shows the account's gold, crystals and keys, and the
	// hero screen, whose Start ran at the level's load, lists the account's sixteen heroes beside its shop button on its
	// first opening.
	[Fact]
	public void LobbyView_TopBarShowsTheAccount_AndTheHeroListItsHeroesOnFirstOpening()
	{
		using (GameServers servers = GameServers.Start())
		{
			string output = RunBehindTheAppCheck(servers,
				"send MainLobbyController ButtonClick_Hero\n" +
				"wait 2\n" +
				"show MainLobbyController/UICamera/TopUserInfoUI\n" +
				"show MainLobbyController/UICamera/DeckMgrUI/Anchor_Center/Panel_DeckMgrUI/Panel_HeroList\n");

			Assert.Contains("  Bt_Gold\n    Label_Count  label \"100,000\"\n", output);
			Assert.Contains("  Bt_Gem\n    Label_Count  label \"1,000\"\n", output);
			Assert.Contains("Label_HeroCount  label \"16/50\"", output);
			Assert.Contains("    HeroTable\n      HeroMngDirectShop\n      HeroItemButton(Clone)\n", output);
		}
	}

	// The try to the lobby, then the lobby's daily check, VIP and reward buttons, logs no exception of the game's own.
	[Fact]
	public void TryToTheLobby_AndItsDailyVipAndRewardButtons_LogNoException()
	{
		StringWriter log = new StringWriter();
		TextWriter error = Console.Error;
		string output;
		Console.SetError(TextWriter.Synchronized(log));
		try
		{
			using (GameServers servers = GameServers.Start())
			{
				output = RunBehindTheAppCheck(servers,
					"send MainLobbyController OnClickDailycheck\n" +
					"wait 0.5\n" +
					"send MainLobbyController OnClickVIP\n" +
					"wait 0.5\n" +
					"show PopupUI_Recharge\n" +
					"send MainLobbyController OnClickRewardInfo\n" +
					"wait 0.5\n");
			}
		}
		finally
		{
			Console.SetError(error);
		}

		List<string> exceptions = new List<string>();
		string[] lines = log.ToString().Replace("\r", "").Split('\n');
		for (int i = 0; i < lines.Length; i++)
			if (lines[i].StartsWith("[Exception]"))
				exceptions.Add(lines[i] + (i + 1 < lines.Length ? "\n" + lines[i + 1] : ""));
		Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
		Assert.Equal(SceneTable.Lobby, Application.loadedLevel);
		// The VIP popup shows the first VIP level's benefit (the shop bundle's VIP rows).
		Assert.Contains("LbVipText  label \"毎日鍵を1個追加で購入できる\\n\"", output);
	}
}
