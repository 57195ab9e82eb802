using System.Diagnostics;
using System.Threading;
using Nettention.Proud;
using Xunit;

public class ProudNetTests
{
	// Writes RMIs as the game's mivovex.Proxy does (that file waits for Common's RmiID_* names).
	private class ChatProxy : RmiProxy
	{
		public bool ReqChat(HostID remote, RmiContext rmiContext, string chat, int rank, int chatType)
		{
			Message msg = new Message();
			msg.SimplePacketMode = core.IsSimplePacketMode();
			msg.Write(mivovex.Common.ReqChat);
			Marshaler.Write(msg, chat);
			Marshaler.Write(msg, rank);
			Marshaler.Write(msg, chatType);
			return RmiSend(new HostID[] { remote }, rmiContext, msg, "ReqChat", mivovex.Common.ReqChat);
		}

		public bool AckChat(HostID remote, RmiContext rmiContext, string name, string chat, int rank, int chatType)
		{
			Message msg = new Message();
			msg.SimplePacketMode = core.IsSimplePacketMode();
			msg.Write(mivovex.Common.AckChat);
			Marshaler.Write(msg, name);
			Marshaler.Write(msg, chat);
			Marshaler.Write(msg, rank);
			Marshaler.Write(msg, chatType);
			return RmiSend(new HostID[] { remote }, rmiContext, msg, "AckChat", mivovex.Common.AckChat);
		}

		public override RmiID[] GetRmiIDList()
		{
			return mivovex.Common.RmiIDList;
		}
	}

	[Fact]
	public void GameStub_ReadsTheArgumentsInOrder_AndLeavesOtherRmisAlone()
	{
		var stub = new mivovex.Stub();
		new NetClient().AttachStub(stub);
		string gotName = null, gotChat = null;
		int gotRank = 0, gotType = 0;
		stub.AckChat = (remote, ctx, name, chat, rank, chatType) =>
		{
			gotName = name; gotChat = chat; gotRank = rank; gotType = chatType;
			return true;
		};

		Message msg = new Message();
		msg.Write(mivovex.Common.AckChat);
		Marshaler.Write(msg, "용사");
		Marshaler.Write(msg, "안녕, world");
		Marshaler.Write(msg, 12);
		Marshaler.Write(msg, 3);
		Message received = new Message(msg.Data, msg.Length);
		Assert.True(stub.ProcessReceivedMessage(new ReceivedMessage(HostID.HostID_Server, received), null));
		Assert.Equal(("용사", "안녕, world", 12, 3), (gotName, gotChat, gotRank, gotType));

		Message other = new Message();
		other.Write((RmiID)9999);
		Marshaler.Write(other, 1);
		Assert.False(stub.ProcessReceivedMessage(new ReceivedMessage(HostID.HostID_Server, other), null));
		Assert.Equal(0, other.ReadOffset);

		string cut;
		Message shortMsg = new Message(new byte[] { 10, 0, 0, 0, 65 }, 5);
		Assert.False(Marshaler.Read(shortMsg, out cut));
	}

	[Fact]
	public void ClientAndServer_CarryAChatEachWay()
	{
		var server = new NetServer();
		var serverProxy = new ChatProxy();
		var serverStub = new mivovex.Stub();
		server.AttachProxy(serverProxy);
		server.AttachStub(serverStub);
		HostID joined = HostID.HostID_None;
		server.ClientJoinHandler = (hostID) => { joined = hostID; };
		serverStub.ReqChat = (remote, ctx, chat, rank, chatType) =>
			serverProxy.AckChat(remote, RmiContext.ReliableSend, "player" + (int)remote, chat, rank, chatType);
		server.Start(0);

		var client = new NetClient();
		var clientProxy = new ChatProxy();
		var clientStub = new mivovex.Stub();
		client.AttachProxy(clientProxy);
		client.AttachStub(clientStub);
		ErrorInfo joinResult = null;
		client.JoinServerCompleteHandler = (info) => { joinResult = info; };
		string echoed = null;
		clientStub.AckChat = (remote, ctx, name, chat, rank, chatType) =>
		{
			echoed = name + ":" + chat + ":" + rank + ":" + chatType;
			return true;
		};
		try
		{
			Assert.True(client.Connect("127.0.0.1", server.Port));
			Pump(client, () => joinResult != null);
			Assert.Equal(ErrorType.Ok, joinResult.errorType);
			Assert.Equal((HostID)3, client.GetLocalHostID());

			Assert.True(clientProxy.ReqChat(HostID.HostID_Server, RmiContext.ReliableSend, "hello", 5, 1));
			Pump(client, () => echoed != null);
			Assert.Equal("player3:hello:5:1", echoed);
			Assert.Equal((HostID)3, joined);
		}
		finally
		{
			client.Disconnect();
			server.Stop();
		}
	}

	[Fact]
	public void Client_ToAPortNobodyListensOn_ReportsTheFailure()
	{
		var client = new NetClient();
		ErrorInfo joinResult = null;
		client.JoinServerCompleteHandler = (info) => { joinResult = info; };
		Assert.True(client.Connect("127.0.0.1", Frames.FreePort()));
		Pump(client, () => joinResult != null);
		Assert.Equal(ErrorType.TCPConnectFailure, joinResult.errorType);
		Assert.Equal(HostID.HostID_None, client.GetLocalHostID());
		Assert.False(client.HasServerConnection());
	}

	private static void Pump(NetClient client, System.Func<bool> done)
	{
		var clock = Stopwatch.StartNew();
		while (!done() && clock.ElapsedMilliseconds < 10000)
		{
			client.FrameMove();
			Thread.Sleep(5);
		}
		Assert.True(done(), "timed out");
	}
}
