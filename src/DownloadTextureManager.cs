using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// 주소(url)로 그림을 내려받아 UIDownloadTexture 에 넣는다. 한 번에 하나씩 내려받고, 받은 그림은 주소별로 기억해 다시 쓴다.
/// bCacheSave 인 그림은 기기(persistentDataPath/DownloadTexture)에도 저장해 다음에는 내려받지 않는다.
/// </summary>
public class DownloadTextureManager : Singleton<DownloadTextureManager>
{
	public const string CacheFolder = "DownloadTexture";

	private Dictionary<string, Texture> Textures = new Dictionary<string, Texture>();
	private List<UIDownloadTexture> WaitList = new List<UIDownloadTexture>();
	private bool bDownloading = false;

	public override void Init()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void AddDownloadTexture(UIDownloadTexture texture)
	{
		if (texture == null || string.IsNullOrEmpty(texture.url))
			return;

		Texture cached;
		if (Textures.TryGetValue(texture.url, out cached) && cached != null)
		{
			texture.mainTexture = cached;
			return;
		}

		if (WaitList.Contains(texture) == false)
			WaitList.Add(texture);

		if (bDownloading == false)
			StartCoroutine(DownloadAll());
	}

	public void RemoveDownloadTexture(UIDownloadTexture texture)
	{
		WaitList.Remove(texture);
	}

	private IEnumerator DownloadAll()
	{
		bDownloading = true;

		while (WaitList.Count > 0)
		{
			UIDownloadTexture first = WaitList[0];
			if (first == null)
			{
				WaitList.RemoveAt(0);
				continue;
			}

			string url = first.url;
			bool bCacheSave = first.bCacheSave;
			string cachePath = CachePath(url);

			byte[] bytes = null;
			if (File.Exists(cachePath))
			{
				bytes = File.ReadAllBytes(cachePath);
			}
			else
			{
				WWW www = new WWW(url);
				yield return www;

				if (string.IsNullOrEmpty(www.error))
				{
					bytes = www.bytes;
					if (bCacheSave)
					{
						Directory.CreateDirectory(Path.GetDirectoryName(cachePath));
						File.WriteAllBytes(cachePath, bytes);
					}
				}
				else
				{
					Debug.LogWarning("DownloadTexture failed: " + url + " (" + www.error + ")");
				}
			}

			Texture texture = null;
			if (bytes != null)
			{
				Texture2D tex2d = new Texture2D(2, 2);
				tex2d.LoadImage(bytes);
				texture = tex2d;
				texture.name = url;
				Textures[url] = texture;
			}

			// 같은 주소를 기다리던 것 모두에 넣는다 (실패하면 기본 그림 그대로).
			for (int i = WaitList.Count - 1; i >= 0; i--)
			{
				UIDownloadTexture waiting = WaitList[i];
				if (waiting == null || waiting.url != url)
					continue;

				WaitList.RemoveAt(i);
				if (texture != null)
					waiting.mainTexture = texture;
			}
		}

		bDownloading = false;
	}

	private static string CachePath(string url)
	{
		StringBuilder sb = new StringBuilder();
		using (MD5 md5 = MD5.Create())
		{
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(url));
			for (int i = 0; i < hash.Length; i++)
				sb.Append(hash[i].ToString("x2"));
		}
		return Path.Combine(Path.Combine(Application.persistentDataPath, CacheFolder), sb.ToString());
	}
}
