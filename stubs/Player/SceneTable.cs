// The Unity player's part: the build settings' scene list, each scene with the component on its root object.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class SceneTable
{
	// The levels the game loads by index or by name (SceneManagerInGame.eLevel, PACKAGE, AutoStartBattle's
	// 0, 1, 2 outside battle; Application.LoadLevel("Loading")).
	public const int Title = 0;
	public const int Lobby = 1;
	public const int Loading = 2;

	static readonly Dictionary<string, int> s_Names = new Dictionary<string, int>();
	static ResMap s_LastMap;
	static string s_LastEncryptedName;

	// The title scene (TitleController), the lobby (MainLobbyController: the code finds its root object as
	// "MainLobbyController", and the lobby is loaded only by index, so the level bears that name; its root is
	// built from the lobby's view, src/Assets/Resources/Prefabs/Main_Lobby/MainLobbyController.json), the loading
	// scene (LoadingController). Battle maps are added as the game picks them (AddChosenBattleScene).
	public static void Register()
	{
		s_Names.Clear();
		s_LastMap = null;
		s_LastEncryptedName = null;
		Add(Title, "Title", typeof(TitleController));
		Add(Lobby, "MainLobbyController", typeof(MainLobbyController), "Prefabs/Main_Lobby/MainLobbyController");
		Add(Loading, "Loading", typeof(LoadingController));
	}

	static void Add(int index, string name, Type root, string view = null)
	{
		s_Names[name] = index;
		PlayerLoop.RegisterScene(index, name, root, view);
	}

	// Every battle map's scene (ResMap.SceneName, loaded by LoadingController) has SceneController on its root,
	// which makes the battle of SceneController.Mode. The map table names the scenes, so a map's scene joins the
	// list when the game picks the map (SceneController.SetMapInfo, before it loads "Loading").
	public static void AddChosenBattleScene(TextWriter output)
	{
		ResMap map = SceneController.GetMapInfo();
		if (map == null || string.IsNullOrEmpty(map.encryptedSceneName))
			return;
		if ((object)map == s_LastMap && map.encryptedSceneName == s_LastEncryptedName)
			return;
		s_LastMap = map;
		s_LastEncryptedName = map.encryptedSceneName;
		string name;
		try
		{
			name = map.SceneName;
		}
		catch (Exception e)
		{
			output.WriteLine("[Player] map " + map.sindex + " names no scene: " + e.Message);
			return;
		}
		if (string.IsNullOrEmpty(name) || s_Names.ContainsKey(name))
			return;
		Add(s_Names.Count, name, typeof(SceneController));    // levels 3, 4, ... after Loading
	}
}
