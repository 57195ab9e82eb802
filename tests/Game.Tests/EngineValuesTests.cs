using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// Tests that set process settings (UNITY_PROXY, UNITY_DATA_PATH) run one at a time.
[Collection("Process settings")]
public class EngineValuesTests : IDisposable
{
	public EngineValuesTests() { PlayerLoop.Reset(); }

	public void Dispose() { PlayerLoop.Reset(); }

	[Fact]
	public void SetRenderQueue_PutsItsQueueOnTheMaterialsOfItsChildRenderers()
	{
		GameObject effect = new GameObject("Effect");
		GameObject mesh = new GameObject("Mesh");
		mesh.transform.parent = effect.transform;
		MeshRenderer meshRenderer = mesh.AddComponent<MeshRenderer>();
		meshRenderer.material = new Material(Shader.Find("Particles/Additive"));
		effect.AddComponent<SetRenderQueue>().renderQueue = 3100;

		PlayerLoop.Step(0.016f);

		Assert.Equal(3100, meshRenderer.material.renderQueue);
	}

	[Fact]
	public void PlayerPrefs_AreReadBackFromTheFileUnderTheDataPath()
	{
		string previous = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
		string first = Path.Combine(Path.GetTempPath(), "eh-prefs-" + Guid.NewGuid().ToString("N"));
		string second = first + "-other";
		try
		{
			Environment.SetEnvironmentVariable("UNITY_DATA_PATH", first);
			PlayerPrefs.SetInt("AppReview", 32);
			PlayerPrefs.SetString("LocalGuestUserKey", "guest-1");
			PlayerPrefs.DeleteKey("LocalGuestUserKey");

			Environment.SetEnvironmentVariable("UNITY_DATA_PATH", second);
			Assert.False(PlayerPrefs.HasKey("AppReview"));

			Environment.SetEnvironmentVariable("UNITY_DATA_PATH", first);
			Assert.Equal(32, PlayerPrefs.GetInt("AppReview"));
			Assert.False(PlayerPrefs.HasKey("LocalGuestUserKey"));
			Assert.Equal("none", PlayerPrefs.GetString("AppReview", "none"));
		}
		finally
		{
			Environment.SetEnvironmentVariable("UNITY_DATA_PATH", previous);
			Directory.Delete(first, true);
			Directory.Delete(second, true);
		}
	}

	// A tiny HTTP server on a free 127.0.0.1 port, standing for the proxy that the fixed hosts reach this machine through:
	// it answers "METHOD host path body" and 404 for /missing.
	sealed class EchoProxy : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		readonly string previous = Environment.GetEnvironmentVariable("UNITY_PROXY");

		public EchoProxy()
		{
			int port = Frames.FreePort();
			listener.Prefixes.Add("http://*:" + port + "/");
			listener.Start();
			Task.Run(Serve);
			Environment.SetEnvironmentVariable("UNITY_PROXY", "http://127.0.0.1:" + port);
		}

		void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext c;
				try { c = listener.GetContext(); }
				catch (HttpListenerException) { return; }
				catch (ObjectDisposedException) { return; }
				string body = new StreamReader(c.Request.InputStream).ReadToEnd();
				byte[] answer = Encoding.UTF8.GetBytes(c.Request.HttpMethod + " " + c.Request.Url.Host + " " + c.Request.Url.AbsolutePath + " " + body);
				if (c.Request.Url.AbsolutePath == "/missing") c.Response.StatusCode = 404;
				c.Response.OutputStream.Write(answer, 0, answer.Length);
				c.Response.Close();
			}
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("UNITY_PROXY", previous);
			listener.Close();
		}
	}

	static WWW Wait(WWW www)
	{
		// As a coroutine does: go on while MoveNext says the request still runs.
		DateTime end = DateTime.UtcNow.AddSeconds(20);
		while (www.MoveNext() && DateTime.UtcNow < end)
			Thread.Sleep(10);
		Assert.True(www.isDone);
		return www;
	}

	[Fact]
	public void WWW_Get_ReachesAFixedHostThroughTheProxySetting()
	{
		using (new EchoProxy())
		{
			WWW www = Wait(new WWW("http://patch.eternalhero.example/Version.txt?t=1"));
			Assert.Null(www.error);
			Assert.Equal("GET patch.eternalhero.example /Version.txt ", www.text);
		}
	}

	[Fact]
	public void WWW_PostsAFormUrlEncoded()
	{
		using (new EchoProxy())
		{
			WWWForm form = new WWWForm();
			form.AddField("packet_type", 12);
			form.AddField("name", "a b&c");
			WWW www = Wait(new WWW("http://web.eternalhero.example/api", form));
			Assert.Null(www.error);
			Assert.Equal("POST web.eternalhero.example /api packet_type=12&name=a+b%26c", www.text);
		}
	}

	[Fact]
	public void WWW_HttpErrorStatus_SetsErrorAndNoText()
	{
		using (new EchoProxy())
		{
			WWW www = Wait(new WWW("http://web.eternalhero.example/missing"));
			Assert.Equal("404 Not Found", www.error);
			Assert.Equal("", www.text);
		}
	}

	[Fact]
	public void WWW_UnreachableHost_SetsError()
	{
		int closedPort = Frames.FreePort();
		string previous = Environment.GetEnvironmentVariable("UNITY_PROXY");
		Environment.SetEnvironmentVariable("UNITY_PROXY", "http://127.0.0.1:" + closedPort);
		try
		{
			WWW www = Wait(new WWW("http://patch.eternalhero.example/Version.txt"));
			Assert.False(string.IsNullOrEmpty(www.error));
			Assert.Equal("", www.text);
		}
		finally
		{
			Environment.SetEnvironmentVariable("UNITY_PROXY", previous);
		}
	}
}
