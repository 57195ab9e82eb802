// Stand-in for the game's servers: starts the chat server and the patch/web server together, the version file naming the chat server.
using System;

namespace GameServer
{
	public sealed class GameServers : IDisposable
	{
		public ChatServer Chat { get; private set; }
		public WebServer Web { get; private set; }

		// Ports from the settings (GAMESERVER_CHAT_PORT, GAMESERVER_PORT), else free ones.
		public static GameServers Start()
		{
			GameServers servers = new GameServers();
			servers.Chat = new ChatServer();
			servers.Chat.Start();
			servers.Web = new WebServer(0, null, servers.Chat.Address);
			servers.Web.Start();
			return servers;
		}

		public void Dispose()
		{
			Web.Dispose();
			Chat.Dispose();
		}
	}
}
