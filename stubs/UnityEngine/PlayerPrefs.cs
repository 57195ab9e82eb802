// Stand-in for Unity's engine: PlayerPrefs, the player's saved settings, kept in PlayerPrefs.json under persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		sealed class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static readonly object gate = new object();
		static Store store;
		static string storePath;

		// The file under the current persistentDataPath, read on first use (again when that path changes).
		static Store Load()
		{
			string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
			if (store == null || path != storePath)
			{
				storePath = path;
				store = null;
				if (File.Exists(path))
				{
					try { store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path)); }
					catch (JsonException) { store = null; }
				}
				if (store == null) store = new Store();
			}
			return store;
		}

		static void Write()
		{
			string tmp = storePath + ".tmp";
			File.WriteAllText(tmp, JsonSerializer.Serialize(store));
			File.Move(tmp, storePath, true);
		}

		static void Remove(Store s, string key)
		{
			s.ints.Remove(key);
			s.strings.Remove(key);
		}

		public static void SetInt(string key, int value)
		{
			lock (gate)
			{
				Store s = Load();
				Remove(s, key);
				s.ints[key] = value;
				Write();
			}
		}

		public static void SetString(string key, string value)
		{
			lock (gate)
			{
				Store s = Load();
				Remove(s, key);
				s.strings[key] = value ?? "";
				Write();
			}
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			lock (gate)
			{
				int value;
				return Load().ints.TryGetValue(key, out value) ? value : defaultValue;
			}
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			lock (gate)
			{
				string value;
				return Load().strings.TryGetValue(key, out value) ? value : defaultValue;
			}
		}

		public static bool HasKey(string key)
		{
			lock (gate)
			{
				Store s = Load();
				return s.ints.ContainsKey(key) || s.strings.ContainsKey(key);
			}
		}

		public static void DeleteKey(string key)
		{
			lock (gate)
			{
				Remove(Load(), key);
				Write();
			}
		}
	}
}
