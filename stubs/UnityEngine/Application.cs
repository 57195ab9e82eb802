// Stand-in for Unity's engine: Application, the player's settings and scene loading.
using System;
using System.IO;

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
	}
}
