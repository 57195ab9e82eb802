// Stand-in for Unity's engine: WWW, an HTTP GET/POST (through the UNITY_PROXY setting, when set) or a file:/jar:file: read, run in the background; a coroutine waits on it. assetBundle reads the bytes as an AssetBundle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : IEnumerator, IDisposable
	{
		static readonly object clientGate = new object();
		static readonly Dictionary<string, HttpClient> clients = new Dictionary<string, HttpClient>();

		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		byte[] m_Bytes = new byte[0];
		string m_Error;
		volatile bool m_IsDone;
		AssetBundle m_AssetBundle;

		public WWW(string url)
		{
			Start(url, null);
		}

		public WWW(string url, WWWForm form)
		{
			Start(url, form.data);
		}

		public bool isDone { get { return m_IsDone; } }
		public float progress { get { return m_IsDone ? 1f : 0f; } }
		// Null when the request succeeded.
		public string error { get { return m_IsDone ? m_Error : null; } }
		public byte[] bytes { get { return m_IsDone ? m_Bytes : new byte[0]; } }

		// The downloaded bundle (read once), or null when the download failed or is no bundle.
		public AssetBundle assetBundle
		{
			get
			{
				if (m_AssetBundle == null && m_IsDone && m_Error == null)
					m_AssetBundle = AssetBundle.Read(m_Bytes);
				return m_AssetBundle;
			}
		}

		public string text { get { return TextAsset.Utf8Text(bytes); } }

		// A coroutine that yields this WWW goes on while the request runs.
		public object Current { get { return null; } }
		public bool MoveNext() { return !m_IsDone; }
		public void Reset() { }

		public void Dispose()
		{
			if (!m_IsDone) cancel.Cancel();
		}

		void Start(string url, byte[] postData)
		{
			Task.Run(async () =>
			{
				try
				{
					if (url.StartsWith("jar:", StringComparison.OrdinalIgnoreCase))
						m_Bytes = ReadJar(url.Substring(4));
					else if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
						m_Bytes = File.ReadAllBytes(FilePath(url));
					else
						await Send(url, postData);
				}
				catch (Exception e)
				{
					Fail(e is OperationCanceledException ? "Aborted" : e.Message);
				}
				finally
				{
					m_IsDone = true;
				}
			});
		}

		async Task Send(string url, byte[] postData)
		{
			Uri uri = new Uri(url);
			HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
			if (postData != null)
			{
				request.Content = new ByteArrayContent(postData);
				request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
			}

			using (request)
			using (HttpResponseMessage response = await Client(uri).SendAsync(request, cancel.Token))
			{
				byte[] body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
				if ((int)response.StatusCode >= 400)
					Fail(string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase));
				else
					m_Bytes = body;
			}
		}

		void Fail(string message)
		{
			m_Bytes = new byte[0];
			m_Error = string.IsNullOrEmpty(message) ? "Unknown error" : message;
		}

		// http:// goes through the proxy named by UNITY_PROXY when it is set; anything else goes direct.
		static HttpClient Client(Uri uri)
		{
			string proxy = Environment.GetEnvironmentVariable("UNITY_PROXY");
			if (string.IsNullOrEmpty(proxy) || uri.Scheme != Uri.UriSchemeHttp) proxy = "";
			lock (clientGate)
			{
				HttpClient client;
				if (!clients.TryGetValue(proxy, out client))
				{
					HttpClientHandler handler = new HttpClientHandler();
					if (proxy.Length > 0)
					{
						handler.Proxy = new WebProxy(proxy);
						handler.UseProxy = true;
					}
					else
						handler.UseProxy = false;
					client = new HttpClient(handler);
					client.Timeout = Timeout.InfiniteTimeSpan;
					clients[proxy] = client;
				}
				return client;
			}
		}

		static string FilePath(string url)
		{
			Uri uri;
			if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile) return uri.LocalPath;
			return Uri.UnescapeDataString(url.Substring(url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? 7 : 5));
		}

		// jar:file://ARCHIVE!/ENTRY: the entry of a zip archive (an apk), or the file under an unpacked one.
		static byte[] ReadJar(string url)
		{
			int bang = url.IndexOf("!/", StringComparison.Ordinal);
			if (bang < 0) return File.ReadAllBytes(FilePath(url));
			string archive = FilePath(url.Substring(0, bang));
			string entry = url.Substring(bang + 2);
			if (Directory.Exists(archive)) return File.ReadAllBytes(Path.Combine(archive, entry));
			using (ZipArchive zip = ZipFile.OpenRead(archive))
			{
				ZipArchiveEntry found = zip.GetEntry(entry);
				if (found == null) throw new FileNotFoundException("Entry not found in " + archive, entry);
				using (Stream s = found.Open())
				using (MemoryStream m = new MemoryStream())
				{
					s.CopyTo(m);
					return m.ToArray();
				}
			}
		}
	}
}
