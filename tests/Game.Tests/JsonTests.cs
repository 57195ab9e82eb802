using System;
using System.IO;
using AdFresca;
using GameServer;
using SimpleJSON;
using UnityEngine;
using Xunit;
using static Frames;

public class JsonTests
{
	// AdFresca's Purchase writes itself through LitJson's JsonMapper; reading it back through SimpleJSON
	// as the web protocols read the server's answers, an absent key and a null value read as empty.
	[Fact]
	public void PurchaseJson_CarriesTheBuiltValues_AndAbsentKeysReadEmpty()
	{
		Purchase purchase = new PurchaseBuilder(Purchase.Type.HARD_ITEM).WithItemId("crystal_100").WithItemName("Crystal x100").WithPrice(1.99);

		JSONNode node = JSON.Parse(purchase.ToString());

		Assert.Equal("crystal_100", node["ItemId"].Value);
		Assert.Equal("USD", node["CurrencyCode"].Value);
		Assert.Equal(1.99, node["Price"].AsDouble);
		Assert.Equal((int)Purchase.Type.HARD_ITEM, node["PurchaseType"].AsInt);

		Assert.True(node["ReceiptData"] == null);
		Assert.Equal("", node["ReceiptData"].Value);
		Assert.True(node["Quantity"] == null);
		Assert.Equal("", node["Quantity"].Value);
		Assert.Equal(0, node["Quantity"].AsInt);
		Assert.Equal(0, node["Quantity"]["count"].AsInt);
	}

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
