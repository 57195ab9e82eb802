// Stand-in for the game's chat server: a ProudNet NetServer speaking the game's own mivovex RMIs (Proxy and Stub), on 127.0.0.1.
using System;
using System.Collections.Generic;
using Nettention.Proud;

namespace GameServer
{
	// Acks logins and channel moves; relays chat to the sender's channel, guild chat to the guild,
	// megaphones and system notices to everyone, and whispers to the sender and the named player.
	// NetServer calls the handlers one at a time on its own thread, so the user table needs no lock.
	public sealed class ChatServer : IDisposable
	{
		public const string PortSetting = "GAMESERVER_CHAT_PORT";

		public const int ChannelCount = 20;
		public const int ChannelCapacity = 100;

		// The results the game's screens read (UITextListChat.FailedMoveChannel).
		public const int ResultOk = 0;
		public const int ResultChannelFull = 3;
		public const int ResultInvalidChannel = 4;

		sealed class User
		{
			public HostID host;
			public string userSeq;
			public string nickName;
			public string guildName;
			public int rank;
			public int channel;
		}

		readonly NetServer server = new NetServer();
		readonly mivovex.Proxy proxy = new mivovex.Proxy();
		readonly mivovex.Stub stub = new mivovex.Stub();
		readonly Dictionary<HostID, User> users = new Dictionary<HostID, User>();
		int port;

		public int Port { get { return server.Port; } }
		public string Address { get { return "127.0.0.1:" + Port; } }

		// port 0: the GAMESERVER_CHAT_PORT setting, else a free port.
		public ChatServer(int port = 0)
		{
			if (port == 0)
				int.TryParse(Environment.GetEnvironmentVariable(PortSetting), out port);
			this.port = port;

			server.AttachProxy(proxy);
			server.AttachStub(stub);
			server.ClientLeaveHandler = (host, info) => users.Remove(host);
			stub.ReqLogin = ReqLogin;
			stub.ReqChannelMove = ReqChannelMove;
			stub.ReqChat = ReqChat;
			stub.ReqGuildChat = ReqGuildChat;
			stub.ReqMegaPhone = ReqMegaPhone;
			stub.ReqSystemNotify = ReqSystemNotify;
			stub.ReqWhisperChat = ReqWhisperChat;
		}

		public void Start()
		{
			server.Start(port);
		}

		public void Dispose()
		{
			server.Stop();
		}

		bool ReqLogin(HostID remote, RmiContext rmiContext, string UserSeq, string NickName, string guildname, int rank)
		{
			int channel = 1;
			while (channel < ChannelCount && CountIn(channel) >= ChannelCapacity)
				++channel;
			users[remote] = new User
			{
				host = remote,
				userSeq = UserSeq,
				nickName = NickName,
				guildName = guildname,
				rank = rank,
				channel = channel,
			};
			return proxy.AckLogin(remote, RmiContext.ReliableSend, ResultOk, channel, string.Empty);
		}

		bool ReqChannelMove(HostID remote, RmiContext rmiContext, int nChannel)
		{
			User user;
			if (!users.TryGetValue(remote, out user))
				return true;
			if (nChannel < 1 || nChannel > ChannelCount)
				return proxy.AckChannelMove(remote, RmiContext.ReliableSend, ResultInvalidChannel, user.channel);
			if (nChannel != user.channel && CountIn(nChannel) >= ChannelCapacity)
				return proxy.AckChannelMove(remote, RmiContext.ReliableSend, ResultChannelFull, user.channel);
			user.channel = nChannel;
			return proxy.AckChannelMove(remote, RmiContext.ReliableSend, ResultOk, nChannel);
		}

		bool ReqChat(HostID remote, RmiContext rmiContext, string chat, int rank, int chatType)
		{
			User user;
			if (users.TryGetValue(remote, out user))
				proxy.AckChat(Hosts(u => u.channel == user.channel), RmiContext.ReliableSend, user.nickName, chat, rank, chatType);
			return true;
		}

		bool ReqGuildChat(HostID remote, RmiContext rmiContext, string chat, int chatType)
		{
			User user;
			if (users.TryGetValue(remote, out user) && !string.IsNullOrEmpty(user.guildName))
				proxy.AckGuildChat(Hosts(u => u.guildName == user.guildName), RmiContext.ReliableSend, user.nickName, chat, user.rank, chatType);
			return true;
		}

		bool ReqMegaPhone(HostID remote, RmiContext rmiContext, string Chat, int chatType)
		{
			User user;
			if (users.TryGetValue(remote, out user))
				proxy.AckMegaPhone(Hosts(u => true), RmiContext.ReliableSend, user.nickName, Chat, user.rank, chatType);
			return true;
		}

		bool ReqSystemNotify(HostID remote, RmiContext rmiContext, string UserSeq, string NickName, string ItemResID, int EventLoc)
		{
			if (users.ContainsKey(remote))
				proxy.AckSystemNotify(Hosts(u => true), RmiContext.ReliableSend, UserSeq, NickName, ItemResID, EventLoc);
			return true;
		}

		// To the sender and the target; a target nobody is logged in as: back to the sender with no sender name.
		bool ReqWhisperChat(HostID remote, RmiContext rmiContext, string TargetNick, string Chat, int chatType)
		{
			User user;
			if (!users.TryGetValue(remote, out user))
				return true;
			User target = null;
			foreach (User u in users.Values)
				if (u.nickName == TargetNick)
					target = u;
			if (target == null)
				return proxy.AckWhisperChat(remote, RmiContext.ReliableSend, string.Empty, TargetNick, Chat, 0, 0, chatType);
			HostID[] both = target.host == remote ? new HostID[] { remote } : new HostID[] { remote, target.host };
			return proxy.AckWhisperChat(both, RmiContext.ReliableSend, user.nickName, target.nickName, Chat, user.rank, target.rank, chatType);
		}

		int CountIn(int channel)
		{
			int count = 0;
			foreach (User u in users.Values)
				if (u.channel == channel)
					++count;
			return count;
		}

		HostID[] Hosts(Func<User, bool> to)
		{
			List<HostID> hosts = new List<HostID>();
			foreach (User u in users.Values)
				if (to(u))
					hosts.Add(u.host);
			return hosts.ToArray();
		}
	}
}
