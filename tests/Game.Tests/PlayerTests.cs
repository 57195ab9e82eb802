using System;
using System.IO;
using UnityEngine;
using Xunit;

// The Player's command loop in this process, on a scripted input, with the frames in real time.
public class PlayerTests : IDisposable
{
	public PlayerTests()
	{
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(Path.GetTempPath(), "player-tests-" + Guid.NewGuid().ToString("N")));
		PlayerLoop.Reset();
	}

	public void Dispose()
	{
		PlayerLoop.Reset();
	}

	static string Run(string script)
	{
		StringWriter output = new StringWriter();
		Player player = new Player(output);
		player.Echo = true;
		player.Run(new StringReader(script));
		return output.ToString();
	}

	// The title's terms popup (what TitleController.LoginCallback opens for a new user): shown with its labels;
	// its exit asks through PopupMessageBox, whose confirm quits the game (Application.Quit) and so ends the loop.
	[Fact]
	public void Commands_ShowTheTermsPopup_AndItsExitConfirmedThroughTheMessageBoxQuits()
	{
		PlayerLoop.RegisterScene(0, "Title", null);
		PlayerLoop.LoadFirstScene();
		Singleton_PrefabUI<PopupUI_Provision>.instance.OpenWindow(null);

		string output = Run(
			"show PopupUI_Provision\n" +
			"send PopupUI_Provision OnClickExit\n" +
			"wait 0.1\n" +
			"show PopupMessageBox\n" +
			"send PopupMessageBox OnClick_Confirm\n" +
			"show\n");

		Assert.Contains("PopupUI_Provision\n  Anchor_Center\n    Panel\n", output.Replace("\r", ""));
		Assert.Contains("Label_Desc  label \"" + Localization.Get("NoticeWantExitGame") + "\"", output);
		Assert.Contains("Button_Cancel", output);
		Assert.True(PlayerLoop.HasQuit);
		Assert.DoesNotContain("> show\n", output.Replace("\r", ""));
	}
}
