using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene for the whole process: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// What the tests that wait on the stand-in servers share: a free port, the Player's frames run until a condition holds,
// a web protocol sent and waited for, the message box that tells its failure, and the title's patch step.
static class Frames
{
	public static int FreePort()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	// Runs frames until the condition holds; fails the test when ten seconds pass first.
	public static void RunUntil(Func<bool> done)
	{
		DateTime end = DateTime.Now.AddSeconds(10);
		while (!done() && DateTime.Now < end)
		{
			PlayerLoop.Step(0.02f);
			Thread.Sleep(2);
		}
		Assert.True(done(), "timed out");
	}

	public static T Protocol<T>() where T : WebProtocol
	{
		return (T)Singleton<WebClientController>.instance.GetProtocol(typeof(T));
	}

	// Sends the protocol and runs frames until it answers; returns the code its callback was given.
	public static int Send(WebProtocol protocol)
	{
		int? code = null;
		Assert.True(protocol.Request(c => code = c, c => code = c));
		RunUntil(() => code != null);
		return code.Value;
	}

	public static PopupMessageBox MessageBox { get { return Singleton_PrefabUI<PopupMessageBox>.instance; } }

	public static string MessageText
	{
		get { return MessageBox.transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>().text; }
		set { MessageBox.transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>().text = value; }
	}

	// The title's patch step (TitleController.ProcessPatch): LoadBundlesScene on the title downloads the bundles (the
	// tables' Gd_A) from the server's patch address, then tells the title.
	public static PatchedTitle StartPatch(WebServer server)
	{
		VersionChecker.PatchUrl = server.PatchUrl;
		PatchedTitle title = new GameObject("Title").AddComponent<PatchedTitle>();
		title.gameObject.AddComponent<LoadBundlesScene>();
		return title;
	}

	// The patch step run until the title is told: the tables are loaded.
	public static PatchedTitle LoadTables(WebServer server)
	{
		PatchedTitle title = StartPatch(server);
		RunUntil(() => title.Completed);
		return title;
	}
}

// The tests that run the Player to the lobby: each test with a data folder of its own (UNITY_DATA_PATH) and a fresh engine,
// and after it what the try behind the app check leaves put back: the servers' addresses, the tables, the lobby's chat,
// the buttons that a screen's fade held and the language that the title picked.
public abstract class PlayerFixture : IDisposable
{
	protected readonly string dataPath;
	readonly string previousDataPath = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
	readonly string previousPatchUrl = VersionChecker.PatchUrl;

	protected PlayerFixture(string name)
	{
		dataPath = Path.Combine(Path.GetTempPath(), name + "-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dataPath);
		PlayerLoop.Reset();
	}

	public virtual void Dispose()
	{
		PlayerLoop.Reset();
		UIButton.DisableAll = false;
		WebProtocol.url2 = string.Empty;
		VersionChecker.PatchUrl = previousPatchUrl;
		GameClient.ServerIP = string.Empty;
		ResouceManager.ForceDelete();
		AssetBundleManager.instance.Clear();
		PopupUI_Chat.SavedChats.Clear();
		Localization.language = null;
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", previousDataPath);
		if (Directory.Exists(dataPath))
			Directory.Delete(dataPath, true);
	}

	// Whether the label at the path shows the text.
	internal static bool Says(string path, string text)
	{
		GameObject label = Hierarchy.Find(path);
		return label != null && label.GetComponent<UILabel>().text == text;
	}

	// Whether the message box is open with the text.
	internal static bool MessageBoxSays(string text)
	{
		const string path = "PopupMessageBox/Anchor_Center/Panel/Foreground/Label_Desc";
		return Says(path, text) && Hierarchy.Find(path).activeInHierarchy;
	}

	// The forms of the packet type that the web server received, in order.
	internal static List<Dictionary<string, string>> Sent(IEnumerable<Dictionary<string, string>> received, string packetType)
	{
		return received.Where(f => f.TryGetValue("packet_type", out string type) && type == packetType).ToList();
	}
}

// The title waiting for its patch step.
public class PatchedTitle : MonoBehaviour
{
	public bool Completed;

	void CompletedPatch() { Completed = true; }
}
