using System;
using System.IO;
using GameServer;
using UnityEngine;
using Xunit;
using static Frames;

public class JsonTests
{
	// The login's server list (WebProtocol_ExistID) read from the answer: numbers sent as a string or as a
	// number, and keys left out: an entry without "chatserver_url" keeps the chat address the version file
	// named, one without "iscreate" is an account not yet created, and no push keys register nothing.
	[Fact]
	public void ServerListAnswer_TakesItsValues_AndAnAbsentChatAddressKeepsTheVersionFilesOne()
	{
		string data = Path.Combine(Path.GetTempPath(), "json-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		File.WriteAllText(Path.Combine(data, "5.json"),
			"{\"result\":0,\"server_list\":[{\"server_index\":\"2\",\"db_index\":3,\"server_name\":\"Second\",\"server_url\":\"{WEB_URL}\"}]}");
		PlayerLoop.Reset();
		WebServer server = new WebServer(0, data);
		try
		{
			server.Start();
			WebProtocol.url2 = server.WebUrl;
			GameClient.ServerIP = "127.0.0.1:" + (server.Port + 1);       // as VersionChecker.CheckVersion sets it

			WebProtocol_ExistID login = Protocol<WebProtocol_ExistID>();
			Assert.Equal(0, Send(login));

			Assert.Equal(WebProtocol_ExistID.EMacCheckState.ExistID, login.MacState);
			Assert.Equal(2, WebProtocol.ServerIndex);
			Assert.Equal(3, WebProtocol.DBIndex);
			Assert.Equal("Second", WebProtocol.ServerName);
			Assert.Equal(server.WebUrl, WebProtocol.url2);
			Assert.Equal("127.0.0.1:" + (server.Port + 1), GameClient.ServerIP);
			Assert.False(login.bIsCreated);
		}
		finally
		{
			server.Dispose();
			PlayerLoop.Reset();
			WebProtocol.url2 = string.Empty;
			WebProtocol.ServerIndex = 0;
			WebProtocol.DBIndex = 0;
			WebProtocol.ServerName = string.Empty;
			GameClient.ServerIP = string.Empty;
			Directory.Delete(data, true);
		}
	}
}
