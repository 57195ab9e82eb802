// The Unity player's part: the build settings' scene list, each scene with the component on its root object.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class SceneTable
{
	// The levels the game loads by index or by name (SceneManagerInGame.eLevel, PACKAGE, AutoStartBattle's
	// 0, 1, 2 outside battle; Application.LoadLevel("Loading")).
	public const int Title = 0;
	public const int Lobby = 1;
	public const int Loading = 2;

	// Root components that are not in the game's build yet are found by name when the table is made.
	const string TitleType = "TitleController, Assembly-CSharp";
	const string LobbyType = "MainLobbyController, Assembly-CSharp";
	const string LoadingType = "LoadingController, Assembly-CSharp";
	const string BattleType = "SceneController, Assembly-CSharp";

	static readonly Dictionary<string, int> s_Names = new Dictionary<string, int>();
	static Type s_Battle;
	static MethodInfo s_GetMapInfo;
	static ResMap s_LastMap;
	static string s_LastEncryptedName;

	// The title scene (TitleController), the lobby (MainLobbyController: the code finds its root object as
	// "MainLobbyController", and the lobby is loaded only by index, so the level bears that name), the loading
	// scene (LoadingController). Battle maps are added as the game picks them (AddChosenBattleScene).
	// Writes to the output which root component is not in the game's build yet.
	public static void Register(System.IO.TextWriter output)
	{
		s_Names.Clear();
		s_LastMap = null;
		s_LastEncryptedName = null;
		Add(Title, "Title", Resolve(TitleType, output));
		Add(Lobby, "MainLobbyController", Resolve(LobbyType, output));
		Add(Loading, "Loading", Resolve(LoadingType, output));
		s_Battle = Resolve(BattleType, output);
		s_GetMapInfo = s_Battle == null ? null : s_Battle.GetMethod("GetMapInfo", BindingFlags.Public | BindingFlags.Static);
	}

	static void Add(int index, string name, Type root)
	{
		s_Names[name] = index;
		PlayerLoop.RegisterScene(index, name, root);
	}

	static Type Resolve(string typeName, System.IO.TextWriter output)
	{
		Type type = Type.GetType(typeName);
		if (type == null)
			output.WriteLine("[Player] " + typeName.Split(',')[0] + " is not in the game's build yet: its scene's root holds nothing");
		return type;
	}

	// Every battle map's scene (ResMap.SceneName, loaded by LoadingController) has SceneController on its root,
	// which makes the battle of SceneController.Mode. The map table names the scenes, so a map's scene joins the
	// list when the game picks the map (SceneController.SetMapInfo, before it loads "Loading").
	public static void AddChosenBattleScene(System.IO.TextWriter output)
	{
		if (s_GetMapInfo == null)
			return;
		ResMap map = s_GetMapInfo.Invoke(null, null) as ResMap;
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
		Add(s_Names.Count, name, s_Battle);    // levels 3, 4, ... after Loading
	}
}
