using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GameServer;
using UnityEngine;
using Xunit;
using static Frames;

// GameClient (the game's chat client) against the chat server stand-in, frames driven by PlayerLoop.Step.
// Two players in one process share the Singletons (AccountInfo, the chat screen PopupUI_Chat): the first
// logs in, then the account becomes the second's, whose chat screen is the one here; what the first
// player's client receives is kept in a list of its own.
public class ChatTests : IDisposable
{
	readonly ChatServer chat = new ChatServer();
	readonly WebServer web;
	readonly string dataPath = Path.Combine(Path.GetTempPath(), "chat-tests-" + Guid.NewGuid().ToString("N"));
	readonly string previousDataPath = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
	readonly string previousPatchUrl = VersionChecker.PatchUrl;

	public ChatTests()
	{
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(dataPath, "player"));
		Directory.CreateDirectory(dataPath);
		PlayerLoop.Reset();
		chat.Start();
		GameClient.ServerIP = chat.Address;
		// The web server the players logged in on (the shop's answers are this test's own).
		web = new WebServer(0, dataPath);
		web.Start();
		WebProtocol.url2 = web.WebUrl;
	}

	public void Dispose()
	{
		PlayerLoop.Reset();
		PopupUI_Chat.SavedChats.Clear();
		chat.Dispose();
		web.Dispose();
		GameClient.ServerIP = string.Empty;
		WebProtocol.url2 = string.Empty;
		// What a run to the lobby and the tables leave.
		VersionChecker.PatchUrl = previousPatchUrl;
		Localization.language = null;
		ResouceManager.ForceDelete();
		AssetBundleManager.instance.Clear();
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", previousDataPath);
		Directory.Delete(dataPath, true);
	}

	// A player's game: a GameClient of its own (GameClient is one per game; a second one in this process is
	// a second player's game).
	static GameClient NewGame()
	{
		LobbysGame = null;
		return Singleton<GameClient>.instance;
	}

	// The game's GameClient (null: the next Singleton<GameClient>.instance makes one, as the lobby does).
	static GameClient LobbysGame
	{
		get { return (GameClient)InstanceField.GetValue(null); }
		set { InstanceField.SetValue(null, value); }
	}

	static readonly FieldInfo InstanceField = typeof(Singleton<GameClient>).GetField("s_Instance", BindingFlags.NonPublic | BindingFlags.Static);

	// The first player's game keeps what its client receives in a list, in place of its chat screen (megaphones and
	// system notices too, when given lists for them).
	static GameClient OtherPlayersGame(List<string> chats, List<string> whispers, List<string> megaphones = null, List<string> notices = null)
	{
		GameClient client = NewGame();
		client.AckChatDelegate = (userName, Grade, text, chatType) => chats.Add(userName + "/" + Grade + ":" + text);
		client.AckWhisperChat = (SenderNick, SenderGrade, TargetNick, TargetGrade, Chat, chatType) => whispers.Add(SenderNick + ">" + TargetNick + ":" + Chat);
		client.AckChannelMoveDelegate = null;
		if (megaphones != null)
			client.AckMegaPhoneDelegate = (userName, Grade, text, chatType) => megaphones.Add(userName + ":" + text);
		if (notices != null)
			client.AckSystemNotifyMessageDelegate = (UserName, UserUID, EventLoc, ItemResID) => notices.Add(UserName + "/" + UserUID + ":" + (UITextListChat.EMsgSystem)EventLoc + ":" + ItemResID);
		return client;
	}

	// Alice, logged in on the servers' chat, then a try to the lobby (whose player is Tester, 6.json's nickname) that
	// runs the script there ("#until ChatTests.NAME" lines wait for the test's conditions, PlayerTests.Until).
	static string TryInTheLobby(GameServers servers, GameClient alice, string script)
	{
		GameClient.ServerIP = servers.Chat.Address;
		LogIn(alice, "1001", "Alice", 3);
		LobbysGame = null;
		return PlayerTests.RunBehindTheAppCheck(servers, script);
	}

	// The account as the web login leaves it (WebProtocol_StartLoadInfo: nickname, arena grade), the lobby
	// handing its UID to the chat client (MainLobbyController), then frames until the client is in a channel.
	static void LogIn(GameClient client, string uid, string nickName, byte arenaGrade)
	{
		AccountInfo account = Singleton<AccountInfo>.instance;
		account.ResetAccount();
		account.Account.UID = uid;
		account.Account.NickName = nickName;
		account.Account.ArenaRankGrade = arenaGrade;
		client.m_userseq = account.Account.UID;
		RunUntil(() => client.NowEnterChannel > 0);
	}

	static PopupUI_Chat Screen { get { return Singleton_PrefabUI<PopupUI_Chat>.instance; } }

	static List<PopupUI_Chat.SSavedChat> Saved(PopupUI_Chat.SSavedChat.EChatType type)
	{
		return PopupUI_Chat.SavedChats.FindAll(c => c.type == type);
	}

	// Whether the chat list shows the text last (its label wraps lines at its width, at a space or within a word).
	static bool ShowsLast(string text)
	{
		return Screen.ChatList.textLabel.text.Replace("\n", "").Replace(" ", "").EndsWith(text.Replace(" ", ""));
	}

	// A nickname bought in the shop (WebProtocol_ShopBuy) disconnects the chat; the client logs in again under the new name.
	[Fact]
	public void AfterANicknameBoughtInTheShop_TheClientLogsInAgainUnderTheNewName()
	{
		File.WriteAllText(Path.Combine(dataPath, "77.json"),
			"{\"result\":0,\"gold\":\"1000\",\"heart\":\"5\",\"crystal\":\"400\",\"magic_powder\":\"0\",\"gauge\":\"0\",\"type\":\"7\"," +
			"\"insert_info\":{\"change_user_name\":\"Bobby\"},\"user_quest\":[]}");
		List<string> alicesChats = new List<string>(), alicesWhispers = new List<string>();
		GameClient alice = OtherPlayersGame(alicesChats, alicesWhispers);
		LogIn(alice, "1001", "Alice", 3);
		GameClient bob = NewGame();
		LogIn(bob, "1002", "Bob", 1);

		WebProtocol_ShopBuy buy = Protocol<WebProtocol_ShopBuy>();
		buy.ChangeName = 1;
		buy.StrName = "Bobby";
		Assert.Equal(0, Send(buy));
		Assert.Equal("Bobby", Singleton<AccountInfo>.instance.Account.NickName);
		Assert.Equal(0, bob.NowEnterChannel);

		RunUntil(() => bob.NowEnterChannel > 0);
		bob.SendChat("new name");
		RunUntil(() => alicesChats.Count > 0);

		Assert.Equal(new[] { "Bobby/1:new name" }, alicesChats);
		Assert.Equal("Bobby", bob.m_nickName);
	}

	// The chat screen's inputs, from the lobby: a line typed into the normal input (its tap opens the device keyboard,
	// whose Done submits it through UICustomChatInput) reaches the channel, an empty one is not sent; a line typed
	// into the guild input reaches the guild, one into the whisper input the named user; the screen keeps each. A
	// whisper to a name nobody is on: the screen says so and keeps nothing of it.
	[Fact]
	public void LinesTypedIntoTheChatsInputs_AreSentAndShown_AnEmptyOneIsNot()
	{
		using (GameServers servers = GameServers.Start())
		{
			List<string> alicesChats = new List<string>(), alicesWhispers = new List<string>();
			GameClient alice = OtherPlayersGame(alicesChats, alicesWhispers);
			PlayerTests.Until["ChatTests.Sent"] = () => alicesChats.Count > 0 && alicesWhispers.Count > 0 &&
				Saved(PopupUI_Chat.SSavedChat.EChatType.MyGuildChat).Count > 0 && Saved(PopupUI_Chat.SSavedChat.EChatType.WhisperSender).Count > 0;
			bool toldNobodyOn = false;
			PlayerTests.Until["ChatTests.NobodyOn"] = () => toldNobodyOn = ShowsLast(string.Format(Localization.Get("UIChatWhisperNone"), "Carol"));
			TryInTheLobby(servers, alice,
				"send MainLobbyController OnClickChat\n" +
				"wait 1\n" +
				"send PopupUI_Chat/ChatPanel/NormalInput/Input OnClick\n" +
				"type PopupUI_Chat/ChatPanel/NormalInput/Input \"\"\n" +
				"send PopupUI_Chat/ChatPanel/NormalInput/Input OnClick\n" +
				"type PopupUI_Chat/ChatPanel/NormalInput/Input \"hello channel\"\n" +
				"type PopupUI_Chat/ChatPanel/Input_Guild \"guild hello\"\n" +
				"send PopupUI_Chat OnClickToggleChatButton\n" +
				"type PopupUI_Chat/ChatPanel/WhisperInput/NickInput Alice\n" +
				"type PopupUI_Chat/ChatPanel/WhisperInput/Input psst\n" +
				"#until ChatTests.Sent\n" +
				"type PopupUI_Chat/ChatPanel/WhisperInput/NickInput Carol\n" +
				"type PopupUI_Chat/ChatPanel/WhisperInput/Input \"hello?\"\n" +
				"#until ChatTests.NobodyOn\n");

			Assert.Single(alicesChats);                 // the empty line, typed first, was not sent
			Assert.StartsWith("Tester/", alicesChats[0]);
			Assert.EndsWith(":hello channel", alicesChats[0]);
			Assert.Equal("hello channel", Saved(PopupUI_Chat.SSavedChat.EChatType.MyChat)[0].Text);
			Assert.Equal("guild hello", Saved(PopupUI_Chat.SSavedChat.EChatType.MyGuildChat)[0].Text);
			Assert.Equal(new[] { "Tester>Alice:psst" }, alicesWhispers);
			Assert.Equal("psst", Saved(PopupUI_Chat.SSavedChat.EChatType.WhisperSender)[0].Text);
			Assert.True(toldNobodyOn);
			Assert.Single(Saved(PopupUI_Chat.SSavedChat.EChatType.WhisperSender));   // the unanswered one is not kept
		}
	}

	// The channel button opens the device's number keyboard; a channel typed into it moves the chat there (the button
	// shows it, in the language that the title picks), one the server does not have shows the game's notice and keeps
	// the channel.
	[Fact]
	public void AChannelTypedIntoTheDeviceKeyboard_MovesTheChat_AnInvalidOneShowsTheNotice()
	{
		Localization.language = "Japan";
		GameClient bob = NewGame();
		LogIn(bob, "1002", "Bob", 1);
		Screen.OpenWindow();

		Screen.OnMoveChannel();
		Assert.True(TouchScreenKeyboard.Enter("5"));      // the device's user: the number, then Done
		RunUntil(() => bob.NowEnterChannel == 5);
		Screen.OnMoveChannel();
		Assert.True(TouchScreenKeyboard.Enter((ChatServer.ChannelCount + 1).ToString()));
		RunUntil(() => ShowsLast(Localization.Get("UIChatListNotice") + Localization.Get("UINoticeNotValidChannelMsg")));

		Assert.Equal(5, bob.NowEnterChannel);
		Assert.Contains("5", Screen.transform.FindChild("ChatPanel/BT_MoveChannel/Label").GetComponent<UILabel>().text);
		Assert.Equal(5, Saved(PopupUI_Chat.SSavedChat.EChatType.NoticeChannel)[Saved(PopupUI_Chat.SSavedChat.EChatType.NoticeChannel).Count - 1].EventLoc);
	}

	// The account's megaphone buff (75.json, GlobalBuffData's Megaphone row) under the lobby's buff icons: its click asks
	// for the text (an empty one is refused), UseMegaphone takes one, and the megaphone reaches another chat user and
	// shows at the top of the screen.
	[Fact]
	public void TheMegaphoneBuffsText_ReachesAnotherChatUser()
	{
		using (GameServers servers = GameServers.Start())
		{
			const string Buff = "MainLobbyController/UICamera/LobbyUI/Anchor_Right/PnGlobalBuffIcon/Buff03";
			List<string> alicesChats = new List<string>(), alicesWhispers = new List<string>(), alicesMegaphones = new List<string>();
			GameClient alice = OtherPlayersGame(alicesChats, alicesWhispers, alicesMegaphones);
			PlayerTests.Until["ChatTests.Buff"] = () => Hierarchy.Find(Buff) != null && LobbysGame != null && LobbysGame.NowEnterChannel > 0;
			PlayerTests.Until["ChatTests.Heard"] = () => alicesMegaphones.Count > 0 && Saved(PopupUI_Chat.SSavedChat.EChatType.Megaphone).Count > 0;
			string output = TryInTheLobby(servers, alice,
				"#until ChatTests.Buff\n" +
				"send " + Buff + " OnClick\n" +
				"send PopupUI_InputBox OnClickConfirm\n" +
				"send " + Buff + " OnClick\n" +
				"type PopupUI_InputBox/Anchor_Center/PN_InputBox/InputBox \"hear ye all\"\n" +
				"send PopupUI_InputBox OnClickConfirm\n" +
				"#until ChatTests.Heard\n" +
				"show " + Buff + "\n" +
				"show PopupUI_ChatTopMegaphone\n");

			Assert.Equal(new[] { "Tester:hear ye all" }, alicesMegaphones);
			Assert.Contains("LbCount  label \"2\"", output);
			Assert.EndsWith("hear ye all\"", Array.Find(output.Split('\n'), l => l.Contains("LB_ChatTop  label")));   // as every user's screen shows it
		}
	}

	// A hero gained above grade 5 (46.json: the hero combine's new hero) sends the game's system notice through the chat:
	// the other player gets it, and the gainer's screen shows it.
	[Fact]
	public void AHeroGainedAboveGrade5_SendsTheSystemNotice_ThatTheOtherPlayerGets()
	{
		using (GameServers servers = GameServers.Start())
		{
			GameClient.ServerIP = servers.Chat.Address;
			WebProtocol.url2 = servers.Web.WebUrl;
			UnityEngine.Object.Destroy(LoadTables(servers.Web).gameObject);
			List<string> alicesChats = new List<string>(), alicesWhispers = new List<string>(), alicesNotices = new List<string>();
			GameClient alice = OtherPlayersGame(alicesChats, alicesWhispers, null, alicesNotices);
			LogIn(alice, "1001", "Alice", 3);
			GameClient bob = NewGame();
			LogIn(bob, "1002", "Bob", 1);

			WebProtocol_HeroCombine_Selected combine = Protocol<WebProtocol_HeroCombine_Selected>();
			combine.heroResID = "2";
			Assert.Equal(0, Send(combine));
			RunUntil(() => alicesNotices.Count > 0 && Saved(PopupUI_Chat.SSavedChat.EChatType.System).Count > 0);

			Assert.Equal(new[] { "Bob/1002:PlusItem:2" }, alicesNotices);
			Assert.Equal("2", Saved(PopupUI_Chat.SSavedChat.EChatType.System)[0].ItemResID);
		}
	}
}
