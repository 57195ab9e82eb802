// Stand-in for Unity's engine: Application, the player's settings, scene loading, quitting and the log callback.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public sealed class Application
	{
		// The player's writable folder: the UNITY_DATA_PATH setting, else a folder of this user's.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EternalHero");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		// The player's own data folder: where the program runs from.
		public static string dataPath
		{
			get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
		}

		public static RuntimePlatform platform
		{
			get
			{
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
					return RuntimePlatform.WindowsPlayer;
				if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
					return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}

		public static bool isPlaying { get { return true; } }

		public static int targetFrameRate { get; set; } = -1;

		public static int loadedLevel { get; internal set; }

		public static string loadedLevelName { get; internal set; } = "";

		// True from LoadLevel until the level is built at the end of the frame.
		public static bool isLoadingLevel { get; internal set; }

		// Loads the level of the Player's scene table at the end of this frame (see PlayerLoop).
		public static void LoadLevel(int index)
		{
			PlayerLoop.RequestLevel(index);
		}

		public static void LoadLevel(string name)
		{
			int index = PlayerLoop.LevelIndex(name);
			if (index < 0)
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			PlayerLoop.RequestLevel(index);
		}

		// Quits at the end of the frame: OnApplicationQuit, then the scene is torn down (PlayerLoop.HasQuit).
		public static void Quit()
		{
			Console.WriteLine("[Application] Quit");
			PlayerLoop.RequestQuit();
		}

		// No browser here: the URL is logged.
		public static void OpenURL(string url)
		{
			Console.WriteLine("[Application] OpenURL " + url);
		}

		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		internal static LogCallback s_LogCallback;

		// The handler that receives every log message (Debug.Log*, and exceptions thrown by scripts).
		public static void RegisterLogCallback(LogCallback handler)
		{
			s_LogCallback = handler;
		}

		internal static void Reset()
		{
			loadedLevel = 0;
			loadedLevelName = "";
			isLoadingLevel = false;
			targetFrameRate = -1;
			s_LogCallback = null;
		}
	}

	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}
}
