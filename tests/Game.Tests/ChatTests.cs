using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

// GameClient (the game's chat client) against the chat server stand-in, frames driven by PlayerLoop.Step.
// Until PopupUI_Chat builds, each player's chat screen is stood in for by the client's Ack...Delegate.
public class ChatTests : IDisposable
{
	readonly ChatServer server = new ChatServer();

	public ChatTests()
	{
		PlayerLoop.Reset();
		server.Start();
		GameClient.ServerIP = server.Address;
	}

	public void Dispose()
	{
		PlayerLoop.Reset();
		server.Dispose();
		GameClient.ServerIP = string.Empty;
	}

	// GameClient is one per game (a Singleton); a second one in this process is a second player's game.
	static GameClient Player(string userSeq, string nickName)
	{
		typeof(Singleton<GameClient>).GetField("s_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		GameClient client = Singleton<GameClient>.instance;
		client.m_userseq = userSeq;
		client.m_nickName = nickName;
		return client;
	}

	static void RunUntil(Func<bool> done)
	{
		Stopwatch clock = Stopwatch.StartNew();
		while (!done() && clock.ElapsedMilliseconds < 5000)
		{
			PlayerLoop.Step(0.016f);
			Thread.Sleep(2);
		}
		Assert.True(done(), "timed out");
	}

	[Fact]
	public void AChatFromOnePlayer_ReachesTheOtherPlayersChatList()
	{
		GameClient alice = Player("1001", "Alice");
		alice.m_rank = 3;
		GameClient bob = Player("1002", "Bob");
		List<string> bobsChat = new List<string>();
		bob.AckChatDelegate = (userName, Grade, text, chatType) => bobsChat.Add(userName + "/" + Grade + "/" + text + "/" + chatType);
		RunUntil(() => alice.NowEnterChannel > 0 && bob.NowEnterChannel > 0);

		alice.SendChat("안녕하세요");
		RunUntil(() => bobsChat.Count > 0);

		Assert.Equal(new[] { "Alice/3/안녕하세요/0" }, bobsChat);
	}

	[Fact]
	public void AWhisper_ReachesTheNamedPlayer_AndToANameNobodyIsOnAs_ComesBackWithNoSender()
	{
		GameClient alice = Player("1001", "Alice");
		List<string> alicesWhispers = new List<string>();
		alice.AckWhisperChat = (SenderNick, SenderGrade, TargetNick, TargetGrade, Chat, chatType) => alicesWhispers.Add(SenderNick + ">" + TargetNick + ":" + Chat);
		GameClient bob = Player("1002", "Bob");
		List<string> bobsWhispers = new List<string>();
		bob.AckWhisperChat = (SenderNick, SenderGrade, TargetNick, TargetGrade, Chat, chatType) => bobsWhispers.Add(SenderNick + ">" + TargetNick + ":" + Chat);
		RunUntil(() => alice.NowEnterChannel > 0 && bob.NowEnterChannel > 0);

		alice.SendWhisperChat("Bob", "psst");
		alice.SendWhisperChat("Carol", "hello?");
		RunUntil(() => alicesWhispers.Count == 2 && bobsWhispers.Count == 1);

		Assert.Equal(new[] { "Alice>Bob:psst" }, bobsWhispers);
		// PopupUI_Chat.AckWhisperChat shows an empty sender as "UIChatWhisperNone" for the target.
		Assert.Equal(new[] { "Alice>Bob:psst", ">Carol:hello?" }, alicesWhispers);
	}

	// A nickname change disconnects (WebProtocol_ShopBuy); the client logs in again under the new name.
	[Fact]
	public void AfterDisconnect_TheClientLogsInAgain_UnderTheNameItHasNow()
	{
		GameClient alice = Player("1001", "Alice");
		GameClient bob = Player("1002", "Bob");
		List<string> bobsChat = new List<string>();
		bob.AckChatDelegate = (userName, Grade, text, chatType) => bobsChat.Add(userName + ":" + text);
		RunUntil(() => alice.NowEnterChannel > 0 && bob.NowEnterChannel > 0);

		alice.m_nickName = "Alicia";
		alice.Disconnect();
		Assert.False(alice.IsConnect());
		Assert.Equal(0, alice.NowEnterChannel);
		RunUntil(() => alice.NowEnterChannel > 0);
		alice.SendChat("new name");
		RunUntil(() => bobsChat.Count > 0);

		Assert.Equal(new[] { "Alicia:new name" }, bobsChat);
	}

	[Fact]
	public void ChannelMove_ToAChannelThatDoesNotExist_KeepsTheChannel_AndChatStaysInsideItsChannel()
	{
		GameClient alice = Player("1001", "Alice");
		List<string> alicesMoves = new List<string>();
		alice.AckChannelMoveDelegate = (result, EnterChannel) => alicesMoves.Add(result + "@" + EnterChannel);
		GameClient bob = Player("1002", "Bob");
		List<string> bobsChat = new List<string>();
		bob.AckChatDelegate = (userName, Grade, text, chatType) => bobsChat.Add(userName + ":" + text);
		RunUntil(() => alice.NowEnterChannel > 0 && bob.NowEnterChannel > 0);
		Assert.Equal(new[] { "0@1" }, alicesMoves);

		alice.SendChannelMove(ChatServer.ChannelCount + 1);
		RunUntil(() => alicesMoves.Count == 2);
		Assert.Equal(ChatServer.ResultInvalidChannel + "@1", alicesMoves[1]);
		Assert.Equal(1, alice.NowEnterChannel);

		alice.SendChannelMove(2);
		RunUntil(() => alicesMoves.Count == 3);
		Assert.Equal(2, alice.NowEnterChannel);
		alice.SendChat("anyone?");
		bob.SendChat("here");
		RunUntil(() => bobsChat.Count > 0);

		Assert.Equal(new[] { "Bob:here" }, bobsChat);
	}
}
