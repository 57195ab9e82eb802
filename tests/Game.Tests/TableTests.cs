using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GameServer;
using UnityEngine;
using Xunit;

// The game's tables: the Gd_A bundle, its data files shipped in src/Assets/Bundles/Gd_A, downloaded by
// LoadBundlesScene from the GameServer stand-in.
[Collection("Process settings")]
public class TableTests : IDisposable
{
	WebServer server;
	string emptyBundles;

	public TableTests()
	{
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(Path.GetTempPath(), "table-tests-" + Guid.NewGuid().ToString("N")));
		PlayerLoop.Reset();
		AssetBundleManager.instance.Clear();
	}

	public void Dispose()
	{
		if (server != null)
			server.Dispose();
		AssetBundleManager.instance.Clear();
		PlayerLoop.Reset();
		Environment.SetEnvironmentVariable(WebServer.BundlesSetting, null);
		if (emptyBundles != null)
			Directory.Delete(emptyBundles, true);
	}

	// What the title does on the patch step: TitleController.ProcessPatch adds LoadBundlesScene and
	// waits for CompletedPatch.
	sealed class Title : MonoBehaviour
	{
		public bool Completed;

		void CompletedPatch()
		{
			Completed = true;
		}
	}

	Title StartPatch()
	{
		server = new WebServer(FreePort());
		server.Start();
		VersionChecker.PatchUrl = server.PatchUrl;

		Title title = new GameObject("Title").AddComponent<Title>();
		title.gameObject.AddComponent<LoadBundlesScene>();
		return title;
	}

	static int FreePort()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	// Runs frames until the condition holds (or ten seconds pass).
	static void RunUntil(Func<bool> done)
	{
		DateTime end = DateTime.Now.AddSeconds(10);
		while (!done() && DateTime.Now < end)
		{
			PlayerLoop.Step(0.02f);
			Thread.Sleep(2);
		}
	}

	[Fact]
	public void LoadBundlesScene_DownloadsGdAFromThePatchServer_ThenTellsTheTitleAndLeaves()
	{
		Title title = StartPatch();
		Assert.Null(AssetBundleManager.instance.GetAssetBundle("Gd_A"));

		RunUntil(() => title.Completed);

		Assert.True(title.Completed);
		Assert.Null(title.GetComponent<LoadBundlesScene>());
		AssetBundleContainer gdA = AssetBundleManager.instance.GetAssetBundle("Gd_A");
		Assert.NotNull(gdA);
		Assert.NotNull(((GameObject)gdA.GetAssetObject("ItemData")).GetComponent<ItemDataStorage>());
	}

	[Fact]
	public void LoadBundlesScene_WithoutTheBundleOnTheServer_SaysSoAndDoesNotCarryTheTitleOn()
	{
		emptyBundles = Path.Combine(Path.GetTempPath(), "table-tests-bundles-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(emptyBundles);
		Environment.SetEnvironmentVariable(WebServer.BundlesSetting, emptyBundles);
		Title title = StartPatch();

		RunUntil(() => Singleton_PrefabUI<PopupMessageBox>.instance.gameObject.activeSelf);

		Assert.False(title.Completed);
		Assert.Null(AssetBundleManager.instance.GetAssetBundle("Gd_A"));
		Assert.Equal(Localization.Get("Patch_CantConnectServer"), Singleton_PrefabUI<PopupMessageBox>.instance.transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>().text);
	}
}
