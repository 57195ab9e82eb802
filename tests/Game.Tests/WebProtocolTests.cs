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
		PlayerLoop.Reset();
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
