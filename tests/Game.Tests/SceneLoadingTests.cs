using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

// The "Loading" scene between the lobby and a battle, with a scene table as the Player's: the title 0, the lobby 1,
// Loading 2, a battle map's scene after them.
public class SceneLoadingTests : IDisposable
{
	// Roots of the scenes this test loads, in place of the lobby's and the battle's controllers.
	class LobbyRoot : MonoBehaviour { }
	class BattleRoot : MonoBehaviour { }

	public SceneLoadingTests()
	{
		PlayerLoop.Reset();
		PlayerLoop.RegisterScene(0, "Title", null);
		PlayerLoop.RegisterScene(1, "MainLobbyController", typeof(LobbyRoot));
		PlayerLoop.RegisterScene(2, "Loading", typeof(LoadingController));
		PlayerLoop.RegisterScene(3, "Map_Forest", typeof(BattleRoot));
	}

	public void Dispose()
	{
		LoadingController.SetLoadSceneInfo(null);
		SceneController.SetMapInfo(null, SceneController.EBattleMode.Normal);
		PlayerLoop.Reset();
	}

	static void Frames(float seconds)
	{
		for (float t = 0f; t < seconds; t += 0.1f)
			PlayerLoop.Step(0.1f);
	}

	[Fact]
	public void LoadingCarriesTheChosenMapToItsBattleSceneAndAnEndedBattleBackToTheLobby()
	{
		// As the lobby starts a story battle: the map, its mode, the loading info, then "Loading".
		ResMap map = new ResMap();
		map.sindex = "1";
		map.encryptedSceneName = Utility.AES.AESEncrypt128("Map_Forest");
		SceneController.SetMapInfo(map, SceneController.EBattleMode.Normal);
		LoadingController.SetLoadSceneInfo(map);
		Application.LoadLevel("Loading");

		PlayerLoop.Step(0.1f);
		Assert.Equal("Loading", Application.loadedLevelName);
		Assert.NotNull(Object.FindObjectOfType(typeof(LoadingController)));
		Frames(1f);
		Assert.Equal(3, Application.loadedLevel);
		Assert.Equal("Map_Forest", Application.loadedLevelName);
		Assert.NotNull(Object.FindObjectOfType(typeof(BattleRoot)));

		// As GameController.CompletedFadeOut ends the battle: no map, back to the lobby by its level number.
		LoadingController.SetLoadSceneInfo(null);
		Application.LoadLevel("Loading");
		Frames(1f);
		Assert.Equal((int)SceneManagerInGame.eLevel.Lobby, Application.loadedLevel);
		Assert.NotNull(Object.FindObjectOfType(typeof(LobbyRoot)));
		Assert.Null(Object.FindObjectOfType(typeof(BattleRoot)));
	}
}
