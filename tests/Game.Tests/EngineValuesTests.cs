using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// Tests that set process settings (UNITY_PROXY, UNITY_DATA_PATH) run one at a time.
[Collection("Process settings")]
public class EngineValuesTests
{
	// A tiny HTTP server on a free 127.0.0.1 port, standing for the proxy that the fixed hosts reach this machine through:
	// it answers "METHOD host path body" and 404 for /missing.
	sealed class EchoProxy : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		readonly string previous = Environment.GetEnvironmentVariable("UNITY_PROXY");

		public EchoProxy()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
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
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int closedPort = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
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
