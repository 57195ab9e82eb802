using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

// The web layer: first-commit protocols sent through WebProtocol.httpPost to the GameServer stand-in.
public class WebProtocolTests : IDisposable
{
	WebServer server;
	string dataPath;

	public WebProtocolTests()
	{
		PlayerLoop.Reset();
		StartServer(null);
	}

	public void Dispose()
	{
		server.Dispose();
		WebProtocol.url2 = string.Empty;
		PlayerLoop.Reset();
		if (dataPath != null)
			Directory.Delete(dataPath, true);
	}

	void StartServer(string data)
	{
		server = new WebServer(FreePort(), data);
		server.Start();
		WebProtocol.url2 = server.WebUrl;
	}

	static int FreePort()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	// Runs frames until the condition holds (or ten seconds pass).
	static void RunUntil(Func<bool> done)
	{
		DateTime end = DateTime.Now.AddSeconds(10);
		while (!done() && DateTime.Now < end)
		{
			PlayerLoop.Step(0.02f);
			Thread.Sleep(2);
		}
		Assert.True(done());
	}

	static T Protocol<T>() where T : WebProtocol
	{
		return (T)Singleton<WebClientController>.instance.GetProtocol(typeof(T));
	}

	static PopupMessageBox MessageBox { get { return Singleton_PrefabUI<PopupMessageBox>.instance; } }

	static string MessageText
	{
		get { return MessageBox.transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>().text; }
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
		MessageBox.OnClick_Confirm();                        // send it again
		Assert.False(MessageBox.gameObject.activeSelf);

		RunUntil(() => MessageBox.gameObject.activeSelf);
		Assert.Null(failed);
		MessageBox.OnClick_Cancel();

		Assert.Equal(WebProtocol.ErrorCode_CannotConnect, failed);
		Assert.Null(succeeded);
		Assert.False(nickname.bIsRequesting);
	}
}
