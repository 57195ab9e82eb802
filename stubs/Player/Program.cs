// The Unity player's part (stand-in): the game's servers, the first scene, then frames and the commands of standard input until the game quits.
using System;
using System.IO;
using GameServer;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		Console.SetOut(new OneLineWriter(Console.Out));
		Console.SetError(new OneLineWriter(Console.Error));

		// The app runs in its install folder (Application.dataPath), beside the player's native libraries
		// (blank), which the app check opens under the device's nativeLibraryDir ("" on the stand-in device).
		Directory.SetCurrentDirectory(AppContext.BaseDirectory);

		// The player's own data folder (PlayerPrefs, downloads), unless a setting names one.
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_DATA_PATH")))
			Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(AppContext.BaseDirectory, "PlayerData"));

		// The game's servers in this process, unless a proxy setting already routes the game's hosts elsewhere.
		// The fixed hosts that the game names reach them through the engine's proxy setting.
		GameServers servers = null;
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_PROXY")))
		{
			servers = GameServers.Start();
			Environment.SetEnvironmentVariable("UNITY_PROXY", servers.Web.BaseUrl);
			Console.WriteLine("[Player] game servers: patch and web " + servers.Web.BaseUrl + ", chat " + servers.Chat.Address);
		}
		else
			Console.WriteLine("[Player] game servers through UNITY_PROXY " + Environment.GetEnvironmentVariable("UNITY_PROXY"));
		Console.WriteLine("[Player] data " + Application.persistentDataPath);

		SceneTable.Register();
		PlayerLoop.LoadFirstScene();

		Player player = new Player(Console.Out);
		player.Echo = Console.IsInputRedirected;
		player.Run(Console.In);

		if (servers != null)
			servers.Dispose();
		return 0;
	}
}
