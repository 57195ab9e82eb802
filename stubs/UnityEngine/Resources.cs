// Stand-in for Unity's engine: Resources (assets by path) and TextAsset. A path reads its shipped data file
// (<root>/<path>.json: a prefab, see PrefabJson; <root>/<path>.txt or .bytes: a TextAsset; <root>/<path>.png:
// an image, a Texture2D that is never drawn); a path that
// ships no data gives a blank object of the asked type (a placeholder GameObject, an empty TextAsset, ...).
// The roots: the UNITY_RESOURCES setting (folders separated by ':'), else src/Assets/Resources found
// by walking up from the current folder and from the program's folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class Resources
	{
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
		static string[] s_Roots;

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		// The asset at the path, loaded once and then handed out again (a prefab asked for as one of its
		// components hands out that component).
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance;
			if ((type == typeof(Object) || typeof(Texture).IsAssignableFrom(type)) && DataFile(path, ".png") != null)
				return Cached("image|" + path, path, p => new Texture2D());
			bool wantsPrefab = type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
			if (wantsPrefab && (type != typeof(Object) || DataFile(path, ".json") != null || TextFile(path, false) == null))
			{
				GameObject prefab = (GameObject)Cached("prefab|" + path, path, ReadPrefab);
				return typeof(Component).IsAssignableFrom(type) ? prefab.GetComponent(type) : prefab;
			}
			if (type == typeof(Object) || type == typeof(TextAsset))
				return Cached("text|" + path, path, ReadText);
			if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type))
				return null;
			return Cached(type.FullName + "|" + path, path, p => (Object)Activator.CreateInstance(type, true));
		}

		static Object Cached(string key, string path, Func<string, Object> read)
		{
			Object asset;
			if (s_Loaded.TryGetValue(key, out asset) && asset != null)
				return asset;
			asset = read(path);
			asset.name = path.Substring(path.LastIndexOf('/') + 1);
			s_Loaded[key] = asset;
			return asset;
		}

		// The data file's prefab, else a placeholder.
		static Object ReadPrefab(string path)
		{
			string file = DataFile(path, ".json");
			return file != null ? PrefabJson.Read(File.ReadAllText(file), null) : new GameObject(null, true, true);
		}

		// The data file's bytes, else an empty text.
		static Object ReadText(string path)
		{
			string file = TextFile(path, true);
			return new TextAsset(file != null ? File.ReadAllBytes(file) : new byte[0]);
		}

		static string TextFile(string path, bool orJson)
		{
			return DataFile(path, ".txt") ?? DataFile(path, ".bytes") ?? (orJson ? DataFile(path, ".json") : null);
		}

		// The loader lets go of what it loaded; the next Load reads the asset again.
		public static void UnloadUnusedAssets()
		{
			s_Loaded.Clear();
		}

		internal static void Reset()
		{
			s_Loaded.Clear();
			s_Roots = null;
		}

		internal static string DataFile(string path, string extension)
		{
			foreach (string root in Roots())
			{
				string file = Path.Combine(root, path + extension);
				if (File.Exists(file))
					return file;
			}
			return null;
		}

		static string[] Roots()
		{
			if (s_Roots != null)
				return s_Roots;
			List<string> roots = new List<string>();
			string setting = Environment.GetEnvironmentVariable("UNITY_RESOURCES");
			if (!string.IsNullOrEmpty(setting))
			{
				foreach (string dir in setting.Split(':'))
					if (dir.Length > 0)
						roots.Add(dir);
			}
			else
			{
				foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
					for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
					{
						string candidate = Path.Combine(dir.FullName, "src", "Assets", "Resources");
						if (Directory.Exists(candidate))
						{
							if (!roots.Contains(candidate))
								roots.Add(candidate);
							break;
						}
					}
			}
			return s_Roots = roots.ToArray();
		}
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		public TextAsset() : this(new byte[0]) { }

		internal TextAsset(byte[] bytes) { m_Bytes = bytes; }

		public byte[] bytes { get { return m_Bytes; } }

		public string text { get { return Utf8Text(m_Bytes); } }

		// The bytes as UTF-8 text (without a byte order mark); WWW.text reads its bytes the same way.
		internal static string Utf8Text(byte[] b)
		{
			int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
			return Encoding.UTF8.GetString(b, skip, b.Length - skip);
		}
	}
}
