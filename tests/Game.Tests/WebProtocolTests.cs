using System;
using System.IO;
using GameServer;
using UnityEngine;
using Xunit;
using static Frames;

// The web layer: first-commit protocols sent through WebProtocol.httpPost to the GameServer stand-in.
public class WebProtocolTests : IDisposable
{
	WebServer server;
	string dataPath;
	readonly string playerPath = Path.Combine(Path.GetTempPath(), "webprotocol-player-" + Guid.NewGuid().ToString("N"));
	readonly string previousPlayerPath = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
	readonly string previousPatchUrl = VersionChecker.PatchUrl;

	public WebProtocolTests()
	{
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", playerPath);
		PlayerLoop.Reset();
		StartServer(null);
	}

	public void Dispose()
	{
		server.Dispose();
		WebProtocol.url2 = string.Empty;
		VersionChecker.PatchUrl = previousPatchUrl;
		PlayerLoop.Reset();
		ResouceManager.ForceDelete();
		AssetBundleManager.instance.Clear();
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", previousPlayerPath);
		if (dataPath != null)
			Directory.Delete(dataPath, true);
		if (Directory.Exists(playerPath))
			Directory.Delete(playerPath, true);
	}

	void StartServer(string data)
	{
		server = new WebServer(FreePort(), data);
		server.Start();
		WebProtocol.url2 = server.WebUrl;
	}

	[Fact]
	public void GuildFindAnswerListsTheGuildsByRank()
	{
		WebProtocol_GuildFind find = Protocol<WebProtocol_GuildFind>();
		find.guildName = "Guild";
		int? succeeded = null;
		Assert.True(find.Request(c => succeeded = c, c => succeeded = -1));
		Assert.False(find.Request(null, null));              // one request at a time

		RunUntil(() => succeeded != null);
		Assert.Equal(0, succeeded);
		Assert.False(find.bIsRequesting);
		Assert.Equal(2, find.findGuilds.Count);
		Assert.Equal("TestGuild", find.findGuilds[0].Name);   // the answer lists rank 2 first
		Assert.Equal(1, find.findGuilds[0].Rank);
		Assert.Equal(2, find.findGuilds[0].UserCount);
		Assert.Equal("OtherGuild", find.findGuilds[1].Name);
	}

	// The title's login fills the account (WebProtocol_StartLoadInfo), its heroes (WebProtocol_LoadHeroInventory) and items;
	// enchanting hero 1001 (grade 3) with hero 1005 takes the price of grade 3's first enchant (1500 in PriceData)
	// from the gold, deletes the material and raises the hero's enchant, as the answer says.
	[Fact]
	public void HeroEnchantAnswerChangesTheLoadedAccount()
	{
		LoadTables(server);
		Assert.Equal(0, Send(Protocol<WebProtocol_StartLoadInfo>()));
		Assert.Equal(0, Send(Protocol<WebProtocol_LoadHeroInventory>()));
		Assert.Equal(0, Send(Protocol<WebProtocol_LoadItemInventory>()));
		AccountInfo account = Singleton<AccountInfo>.instance;
		Assert.Equal("100000", account.Account.Gold);
		Assert.Equal(16, account.HeroCount);

		WebProtocol_HeroEnchant enchant = Protocol<WebProtocol_HeroEnchant>();
		enchant.heroUID = "1001";
		enchant.materialUID = "1005";
		Assert.Equal(0, Send(enchant));

		Assert.True(enchant.IsSuccess);
		Assert.Equal("98500", account.Account.Gold);
		Assert.Equal(15, account.HeroCount);
		Assert.Null(account.GetHero("1005"));
		HeroInfo hero = account.GetHero("1001");
		Assert.Equal(0f, hero.PrevEnchant);
		Assert.Equal(1f, hero.Enchant);
		Assert.Equal(1, hero.EnchantScore);
		Assert.Equal("2001", hero.WeaponID);                 // the answer deletes no equipment
		Assert.NotNull(account.GetEquipment("2001"));
	}

	[Fact]
	public void ErrorCodeFromTheServerFailsTheRequestWithThatCode()
	{
		server.Dispose();
		dataPath = Path.Combine(Path.GetTempPath(), "webprotocol-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		File.WriteAllText(Path.Combine(dataPath, "160.json"), "{\"result\":1205}");
		StartServer(dataPath);

		WebProtocol_NicknameAuto nickname = Protocol<WebProtocol_NicknameAuto>();
		int? succeeded = null, failed = null;
		nickname.Request(c => succeeded = c, c => failed = c);

		RunUntil(() => failed != null);
		Assert.Equal(1205, failed);
		Assert.Null(succeeded);                              // the protocol's Succeed after the failure is not heard
		Assert.Equal(string.Empty, nickname.Nickname);
		Assert.True(MessageBox.gameObject.activeSelf);
		Assert.Equal(string.Format(Localization.Get("SystemError"), 1205), MessageText);
	}

	[Fact]
	public void UnreachableServerAsksToRetryAndFailsWhenDeclined()
	{
		server.Dispose();
		WebProtocol.url2 = "http://127.0.0.1:" + FreePort() + "/web";

		WebProtocol_NicknameAuto nickname = Protocol<WebProtocol_NicknameAuto>();
		int? succeeded = null, failed = null;
		nickname.Request(c => succeeded = c, c => failed = c);

		RunUntil(() => MessageBox.gameObject.activeSelf);
		Assert.Equal(Localization.Get("Patch_CantConnectServer"), MessageText);
		Assert.True(nickname.bIsRequesting);                 // the question holds the request
		// Send it again: the second try fails as well and asks again (a refused connection can fail
		// within the confirm itself, so the box is watched for its text being set again).
		MessageText = string.Empty;
		MessageBox.OnClick_Confirm();

		RunUntil(() => MessageBox.gameObject.activeSelf && MessageText == Localization.Get("Patch_CantConnectServer"));
		Assert.Null(failed);
		MessageBox.OnClick_Cancel();

		Assert.Equal(WebProtocol.ErrorCode_CannotConnect, failed);
		Assert.Null(succeeded);
		Assert.False(nickname.bIsRequesting);
	}
}
