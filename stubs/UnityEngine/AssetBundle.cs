// Stand-in for Unity's engine: AssetBundle, a downloaded bundle of assets (WWW.assetBundle). The bundle is a zip archive of data files, read as Resources reads them: <name>.json a prefab (PrefabJson), <name>.mat a Material (the file holds its shader's name), <name>.txt or .bytes a TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		readonly Dictionary<string, KeyValuePair<string, byte[]>> m_Files = new Dictionary<string, KeyValuePair<string, byte[]>>();
		readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>();

		AssetBundle() { }

		// The bundle in the bytes, or null (with Unity's error) when they are not a bundle.
		internal static AssetBundle Read(byte[] bytes)
		{
			AssetBundle bundle = new AssetBundle();
			try
			{
				using (ZipArchive zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read))
				{
					foreach (ZipArchiveEntry entry in zip.Entries)
					{
						if (entry.FullName.EndsWith("/"))
							continue;
						using (Stream s = entry.Open())
						using (MemoryStream m = new MemoryStream())
						{
							s.CopyTo(m);
							string file = entry.FullName.Substring(entry.FullName.LastIndexOf('/') + 1);
							int dot = file.LastIndexOf('.');
							string name = dot > 0 ? file.Substring(0, dot) : file;
							bundle.m_Files[name] = new KeyValuePair<string, byte[]>(dot > 0 ? file.Substring(dot).ToLowerInvariant() : "", m.ToArray());
						}
					}
				}
			}
			catch (InvalidDataException)
			{
				Debug.LogError("The AssetBundle can't be loaded because it is not a valid AssetBundle.");
				return null;
			}
			return bundle;
		}

		public bool Contains(string name)
		{
			return name != null && m_Files.ContainsKey(name);
		}

		public Object LoadAsset(string name)
		{
			return LoadAsset(name, typeof(Object));
		}

		// The asset of that name, loaded once and handed out again; null when the bundle holds none of
		// that name or type (a prefab asked for as one of its components hands out that component).
		public Object LoadAsset(string name, Type type)
		{
			Object asset;
			if (name == null || !m_Loaded.TryGetValue(name, out asset) || asset == null)
			{
				KeyValuePair<string, byte[]> file;
				if (name == null || !m_Files.TryGetValue(name, out file))
					return null;
				if (file.Key == ".json")
					asset = PrefabJson.Read(Encoding.UTF8.GetString(file.Value), name);
				else if (file.Key == ".mat")
					asset = new Material(Shader.Find(Encoding.UTF8.GetString(file.Value).Trim()));
				else
					asset = new TextAsset(file.Value);
				asset.name = name;
				m_Loaded[name] = asset;
			}
			if (typeof(Component).IsAssignableFrom(type) && asset is GameObject)
				return ((GameObject)asset).GetComponent(type);
			return type.IsInstanceOfType(asset) ? asset : null;
		}

		// Lets go of the bundle's files; with true, the assets loaded from it are destroyed too.
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects)
				foreach (Object asset in m_Loaded.Values)
					if (asset != null)
						PlayerLoop.DestroyNow(asset);
			m_Loaded.Clear();
			m_Files.Clear();
		}
	}
}
