using System;
using System.Collections.Generic;
using System.IO;
using GameServer;
using UnityEngine;
using Xunit;
using static Frames;

// Battles of the other modes, each started from the lobby as a user starts it (its screen in the VS menu, its start
// button, its party popup where it has one), through the mode's start request, SceneController.SetMapInfo and "Loading",
// to the map's level, whose scene content the test's fixture gives (as BattleTests does for map 1); then run by the
// game's own battle of that mode to its end: the end request and the result screen from the server's answer.
[Collection("Process settings")]
public class BattleModeTests : BattleFixture
{
	// A versus map's scene (hero battle, arena): the party's start points (area 0), leading to the area's points, and the
	// other side's start points in area 1, whose trigger counts the party in; the camera's places. The party's points are
	// numbered by their slot, as the arena numbers its heroes once the battle begins (a hero that waits turns to its
	// point's facing); the arena moves the first five of each side to its formation's places.
	sealed class VersusScene : MonoBehaviour
	{
		void Awake()
		{
			for (int slot = 0; slot < 7; slot++)
			{
				Spawn(slot, 0, 0, new Vector3(-66f, 0f, -12f + slot * 4f), slot, 20 + slot);
				Spawn(20 + slot, 1, 0, new Vector3(-6f, 0f, -12f + slot * 4f));
				Spawn(30 + slot, 1, 1, new Vector3(6f, 0f, -12f + slot * 4f), slot);
			}
			Trigger(1, Vector3.zero);
			Camera();
			gameObject.AddComponent<SceneController>();
		}
	}

	// The first antique map's scene: the party's three start points (area 0), leading into area 1, whose trigger counts
	// them in; the monsters' points of areas 1 and 2 (the spawn table: 101-102, 201-202); the camera.
	sealed class AntiqueScene : MonoBehaviour
	{
		void Awake()
		{
			for (int slot = 0; slot < 3; slot++)
			{
				Spawn(10 + slot, 0, 0, new Vector3(-66f, 0f, -6f + slot * 6f), slot, 20 + slot);
				Spawn(20 + slot, 1, 0, new Vector3(-10f, 0f, -6f + slot * 6f));
			}
			for (int area = 1; area <= 2; area++)
			{
				Spawn(100 * area + 1, area, 1, new Vector3(area * 20f - 20f, 0f, 3f));
				Spawn(100 * area + 2, area, 1, new Vector3(area * 20f - 20f, 0f, -3f));
			}
			Trigger(1, Vector3.zero);
			Camera();
			gameObject.AddComponent<SceneController>();
		}
	}

	// A tower defence map's scene (the guild tower's map 1): the two towers' points (5, 6) before the party's places in
	// area 1, where the party's start points (area 0) lead and whose trigger the monsters of each wave walk to from their
	// points (the spawn table's 101-102, 201-202, 301-302); the camera.
	sealed class TowerScene : MonoBehaviour
	{
		void Awake()
		{
			Spawn(5, 1, 0, new Vector3(-8f, 0f, 6f));
			Spawn(6, 1, 0, new Vector3(-8f, 0f, -6f));
			for (int slot = 0; slot < 4; slot++)
			{
				Spawn(10 + slot, 0, 0, new Vector3(-66f, 0f, -6f + slot * 4f), slot, 20 + slot);
				Spawn(20 + slot, 1, 0, new Vector3(-4f, 0f, -6f + slot * 4f));
			}
			for (int area = 1; area <= 3; area++)
			{
				Spawn(100 * area + 1, area, 1, new Vector3(6f, 0f, 3f));
				Spawn(100 * area + 2, area, 1, new Vector3(6f, 0f, -3f));
			}
			Trigger(1, Vector3.zero);
			Camera();
			gameObject.AddComponent<SceneController>();
		}
	}

	// The tutorial map's scene (map 10; the spawn table: a goblin on 101, a goblin and the orc king on 201-202): the
	// party's two start points (area 0) leading through area 1 into area 2, each area with its trigger; the camera.
	sealed class TutorialScene : MonoBehaviour
	{
		void Awake()
		{
			for (int area = 0; area <= 2; area++)
			{
				float x = area * 60f - 60f;
				for (int slot = 0; slot < 2; slot++)
					Spawn(10 * (area + 1) + slot, area, 0, new Vector3(x - 6f, 0f, -2f + slot * 4f), area == 0 ? slot : -1, area < 2 ? 10 * (area + 2) + slot : 0);
				if (area == 0)
					continue;
				Spawn(100 * area + 1, area, 1, new Vector3(x + 4f, 0f, 2f));
				Spawn(100 * area + 2, area, 1, new Vector3(x + 4f, 0f, -2f));
				Trigger(area, new Vector3(x, 0f, 0f));
			}
			Camera();
			gameObject.AddComponent<SceneController>();
		}
	}

	// A weekly map's boss list (UIMonsterListView) for melee, easy: the orc king, marked the boss, then the goblin.
	static void AssertBossList(string path)
	{
		Assert.Equal("Icon_OrcKing", Hierarchy.Find(path + "/MonsterElement1/SP_Face").GetComponent<UISprite>().spriteName);
		Assert.NotNull(Hierarchy.Find(path + "/MonsterElement1/LB_Boss"));
		Assert.Equal("Icon_Goblin", Hierarchy.Find(path + "/MonsterElement2/SP_Face").GetComponent<UISprite>().spriteName);
		Assert.Null(Hierarchy.Find(path + "/MonsterElement3/SP_Face"));
	}

	// The lobby's VS menu and the mode's button there, once the mode's screen is open.
	static MainLobbyController OpenMode(string button, string screen)
	{
		MainLobbyController lobby = EnterLobby();
		lobby.OnClickStartVS();
		RunUntilAnswered(() => Hierarchy.Find("MainLobbyController/UICamera/ModeUI") != null && !UIButton.DisableAll);
		lobby.SendMessage(button);
		RunUntilAnswered(() => Hierarchy.Find("MainLobbyController/UICamera/" + screen) != null && !UIButton.DisableAll);
		return lobby;
	}

	// The hero battle: the hero battle screen's start button sends the start (WebProtocol_HeroBattleStart, map 1001) with
	// the account's party; on map 1001 the party meets the rival the answer names; the battle runs to its end, whose
	// request (WebProtocol_HeroBattleEnd) answers the new point that the result screen shows.
	[Fact]
	public void HeroBattle_FromItsScreen_RunsToItsEnd_AndItsResult()
	{
		LoadAccount();
		OpenMode("OnClickModeHeroUI", "ModeHeroUI");
		Click("MainLobbyController/UICamera/ModeHeroUI/ModeHero_Anchor_Center/ModeHeroRootPanel/PN_ModeHeroPartyFormation/SharedHero_Desc/BT_ModeStartButton");
		GameController_BattleHero gc = EnterMap<GameController_BattleHero>(typeof(VersusScene));
		Assert.Equal(SceneController.EBattleMode.HeroVS, SceneController.Mode);
		Assert.Equal("1001", SceneController.GetMapInfo().sindex);
		Assert.Equal("1001", Sent("50")["map_index"]);
		Assert.Equal(new[] { "1001", "1002", "1003", "1013" }, gc.MyUnits.ConvertAll(u => u.heroInfo.UID).ToArray());
		Assert.Equal(2, gc.Enemies.Count);                      // the rival's two heroes

		Run(600f, () => gc.battleState == GameController.BattleState.BattleExit);
		Assert.Equal(GameController.BattleState.BattleExit, gc.battleState);
		Assert.True(gc.Enemies.TrueForAll(e => e.bIsDied));
		// The end's banner (LastWinMesssage) shows the win's text as it is: a text with no point to fill.
		string banner = ResultLabel<UIBattleMsg_Base>("SP_BattleStart/LB_BattleStart");
		Assert.Equal(Localization.Get("HeroModeWin"), banner);
		Assert.DoesNotContain("{0}", banner);
		RunUntilAnswered(() => Sent("48") != null && ResultLabel<UIBattleMsg_BattleHero>("HeroBattleResultInfo/LB_ResultMsg") != "");
		Assert.Equal("1", Sent("48")["b_is_win"]);
		Assert.Equal("201", Sent("48")["match_user_seq"]);
		// The start's point and the win's 3 against the point that the end answered.
		Assert.Equal("[FFFF00]" + Localization.Get("HeroModeWin") + "!!!", ResultLabel<UIBattleMsg_BattleHero>("HeroBattleResultInfo/LB_ResultMsg"));
	}

	// The arena: the arena screen's start button checks the arena party of seven and opens the party formation, which
	// shows the formations and the party's first five; a formation picked there (its item: Charge) and its enter button
	// send the start (WebProtocol_ArenaStart, map 1002) with the formation; on map 1002 the party's first five stand in
	// that formation and meet the rival's heroes, who all fall; the end request (WebProtocol_ArenaEnd) carries the win,
	// and the result screen shows the new point that the end answered.
	[Fact]
	public void Arena_FromItsScreen_RunsToItsEnd_AndItsResult()
	{
		LoadAccount();
		OpenMode("OnClickArenaUI", "ModeArenaUI");
		const string screen = "MainLobbyController/UICamera/ModeArenaUI/ModeHero_Anchor_Center/";
		Click(screen + "ModeHeroRootPanel/PN_ModeHeroPartyFormation/SharedHero_Desc/BT_ModeStartButton");
		Click(screen + "PnFormation/PnList/Table/ArenaPartyForm02");
		Assert.NotNull(Hierarchy.Find(screen + "PnFormation/PnList/Table/ArenaPartyForm02/SpSelect"));
		// The item shows its formation skill's (Charge's 50003) attack, defence and HP rates, as the language file fills them.
		string item = screen + "PnFormation/PnList/Table/ArenaPartyForm02/";
		Assert.Equal(string.Format(Localization.Get("ArenaAtkValue"), 15), Hierarchy.Find(item + "LbValue01").GetComponent<UILabel>().text);
		Assert.Equal(string.Format(Localization.Get("ArenaDefValue"), 5), Hierarchy.Find(item + "LbValue02").GetComponent<UILabel>().text);
		Assert.Equal(string.Format(Localization.Get("ArenaHPValue"), 10), Hierarchy.Find(item + "LbValue03").GetComponent<UILabel>().text);
		Click(screen + "PnFormation/BtEnter");
		GameController_Arena7 gc = EnterMap<GameController_Arena7>(typeof(VersusScene));
		Assert.Equal(SceneController.EBattleMode.Arena7, SceneController.Mode);
		Assert.Equal("1002", Sent("133")["map_index"]);
		Assert.Equal("2", Sent("133")["formation"]);
		Assert.Equal(new[] { "1001", "1002", "1003", "1013", "1014", "1015", "1016" }, gc.MyUnits.ConvertAll(u => u.heroInfo.UID).ToArray());
		// Charge's back corners (its places (0,0) and (0,4)) for the fourth and the fifth.
		Assert.Equal(new Vector3(-7f, 0f, 22f), gc.MyUnits[3].transform.position);
		Assert.Equal(new Vector3(-7f, 0f, 78f), gc.MyUnits[4].transform.position);
		Assert.Equal(2, gc.Enemies.Count);
		// Each side's heroes hold their formation's skill: the party Charge's, the rival the one its start answer names (Normal).
		Assert.True(gc.MyUnits.TrueForAll(u => u.AutoSkills.Exists(s => s.Res_Skill.Index == 50003)));
		Assert.Equal(ArenaFormationTable.EFormationType.Normal, Protocol<WebProtocol_ArenaStart>().EnemyFormation);
		Assert.True(gc.Enemies.TrueForAll(e => e.AutoSkills.Exists(s => s.Res_Skill.Index == 50001)));

		Run(600f, () => gc.battleState == GameController.BattleState.BattleExit);
		Assert.Equal(GameController.BattleState.BattleExit, gc.battleState);
		Assert.True(gc.Enemies.TrueForAll(e => e.bIsDied));
		RunUntilAnswered(() => Sent("134") != null && ResultLabel<UIBattleMsg_Arena>("ArenaResultInfo/LB_ResultMsg") != "");
		Assert.Equal("201", Sent("134")["match_user_seq"]);
		Assert.InRange(int.Parse(Sent("134")["get_point"]), 11, 17);      // a win: 10 and 7 less the party's heroes fallen (1 at least)
		// The start's point and a win's 7 against the point that the end answered.
		Assert.Equal("[FFFF00]" + Localization.Get("ArenaModeWin") + "!!!", ResultLabel<UIBattleMsg_Arena>("ArenaResultInfo/LB_ResultMsg"));
	}

	// The antique: the antique screen's first map button (its UIButtonMessage to UIAntiqueMapInfo.OnClickMap) opens the
	// party popup on map 5001 with the account's first antique hero picked (of level 30 and above grade 3, the highest
	// grade first: 1010, of grade 6); its friend tab lists the friends whose shared hero passes the same check (Friend3's,
	// of level 30 and grade 4; not Friend1's and Friend2's, of level 12 and grade 3), one of which is picked; its party
	// view asks for the picked friend's hero (WebProtocol_AntiqueFriendInfo) and its enter sends the start
	// (WebProtocol_AntiqueStart) with the friend; on map 5001 the hero and the friend's hero clear both areas; the end
	// (WebProtocol_AntiqueEnd) answers the result.
	[Fact]
	public void Antique_FromItsMapButton_RunsToItsEnd_AndItsResult()
	{
		LoadAccount();
		OpenMode("OnClickAntiqueUI", "AntiqueUI");
		RunUntilAnswered(() => Singleton<AccountInfo>.instance.Account.Relic_TicketCount > 0);
		Click("MainLobbyController/UICamera/AntiqueUI/Anchor_Center/PnMapList/UIAntiqueMapInfo01/BtMap01");
		PopupUI_AntiqueSelectParty popup = Singleton_PrefabUI<PopupUI_AntiqueSelectParty>.instance;
		Assert.Equal(5001, popup.SelectedMapIndex);
		Assert.Equal("1010", popup.SelectedHeroUID);
		Click("PopupUI_AntiqueSelectParty/Anchor_Center/PnRoot/Panel_Right/ButtonTabs/BtFriend");
		string friends = "PopupUI_AntiqueSelectParty/Anchor_Center/PnRoot/Panel_Right/Panel_FriendList/Grid/FriendElement_SelectPartyAndFriend(Clone)";
		Assert.Null(Hierarchy.Find(friends + "[2]"));
		Hierarchy.Find(friends).SendMessage("OnClick_Friend");
		Assert.Equal("103", popup.SelectedFriend[0]);
		popup.OnClickViewParty();
		RunUntilAnswered(() => Singleton<AccountInfo>.instance.battleFriends.Count > 0);
		Assert.Equal("103", Sent("122")["friend_seq1"]);
		popup.OnClickEnter();
		GameController_Antiq gc = EnterMap<GameController_Antiq>(typeof(AntiqueScene));
		Assert.Equal(SceneController.EBattleMode.Antique, SceneController.Mode);
		Assert.Equal("103", Sent("123")["friend_seq1"]);
		Assert.Equal("1010", gc.MyUnits[0].heroInfo.UID);
		Assert.Contains(gc.ListUnits, u => u.heroInfo != null && u.heroInfo.UID == "1103");     // the friend's hero

		Run(600f, () => gc.battleState == GameController.BattleState.BattleExit);
		Assert.Equal(GameController.BattleState.BattleExit, gc.battleState);
		Assert.True(gc.Enemies.TrueForAll(e => e.bIsDied));
		RunUntilAnswered(() => Sent("124") != null && ResultLabel<UIBattleMsg_Antique>("HeroGetInfo/LB_HeroName") != "");
		Assert.Equal("1010", Sent("124")["hero_seq"]);
		Assert.Equal("2", Sent("124")["is_clear"]);                 // cleared with one friend
		Assert.Equal("103", Sent("124")["friend_seq1"]);
		Assert.Equal(1, Singleton<AccountInfo>.instance.Account.Relic_CurrentStep);     // the next map opens
		Assert.Equal("+1000", ResultLabel<UIBattleMsg_Antique>("HeroGetInfo/LB_HeroName"));     // the answer's gold
	}

	// The infinite tower: the tower screen's floor list (its item template) shows the floors, numbered, from the top one (4),
	// the account's floor; its click (the floor's UIButtonMessage to UITowerLayerItem.OnClickLayer) opens the tower's start
	// popup, whose confirm sends the enter (WebProtocol_InfiniteTowerEnter) and the floor's map (InfiniteData: map 1)
	// loads; the party clears its areas and the end (WebProtocol_InfiniteTowerEnd) answers the next floor and the gold
	// that the result shows.
	[Fact]
	public void InfiniteTower_FromItsFloor_RunsToItsEnd_AndItsResult()
	{
		LoadAccount();
		OpenMode("OnClickInfiniteTowerUI", "ModeInfiniteTower");
		Assert.Contains("4", Hierarchy.Find("MainLobbyController/UICamera/ModeInfiniteTower/Anchor/TowerPanel/DragTower/TowerGrid/UITowerLayerItem(Clone)/LbLayer").GetComponent<UILabel>().text);
		Click("MainLobbyController/UICamera/ModeInfiniteTower/Anchor/TowerPanel/DragTower/TowerGrid/UITowerLayerItem(Clone)");
		Singleton_PrefabUI<PopupUI_InfiniteTowerStart>.instance.OnClick_Confirm();
		GameController_InfiniteTower gc = EnterMap<GameController_InfiniteTower>(typeof(Map1Scene));
		Assert.Equal(SceneController.EBattleMode.InfiniteTower, SceneController.Mode);
		Assert.Equal("4", Sent("80")["map_index"]);
		Assert.Equal(4, gc.MyUnits.Count);

		Run(600f, () => gc.battleState == GameController.BattleState.BattleExit);
		Assert.Equal(GameController.BattleState.BattleExit, gc.battleState);
		Assert.True(gc.Enemies.TrueForAll(e => e.bIsDied));
		RunUntilAnswered(() => Sent("81") != null && ResultLabel<UIBattleMsg_InfiniteTower>("HeroGetInfo/LB_HeroName") != "");
		Assert.Equal("3", Sent("81")["end_type"]);                  // every area cleared
		Assert.Equal(5, Singleton<AccountInfo>.instance.Account.InfinityTowerCurrentFloor);
		Assert.Equal("+100", ResultLabel<UIBattleMsg_InfiniteTower>("HeroGetInfo/LB_HeroName"));     // the gold the end answered
	}

	// The weekly dungeon: on its screen a boss type and a difficulty (what their buttons send) pick the weekly map (3100 +
	// boss type x 5 + difficulty: melee, easy, 3109), whose monsters the screen's boss list shows, its boss first (the orc
	// king, then the melee type's goblin); its enter opens the party popup with the same list, whose enter asks and,
	// confirmed, sends the dungeon's start (WebProtocol_WeeklyDungeon, DungeonStart) with the party and the pick; the
	// answer names the picked map, whose areas the party clears (map 1's scene: a goblin on 101 and 201, the orc king on
	// 301); the end (DungeonEnd) answers the stones and gold that the weekly dungeon's result shows.
	[Fact]
	public void WeeklyDungeon_FromItsScreen_RunsToItsEnd_AndItsResult()
	{
		LoadAccount();
		OpenMode("OnClickModeWeekyDungeonUI", "ModeWeeklyDungeonUI");
		GameObject screen = Hierarchy.Find("MainLobbyController/UICamera/ModeWeeklyDungeonUI");
		screen.SendMessage("OnClick_MeleeBoss");
		screen.SendMessage("OnClick_Easy");
		AssertBossList("MainLobbyController/UICamera/ModeWeeklyDungeonUI/PnDungeonMain/WeeklyMonsterList/MonsterViewGroup");
		screen.SendMessage("OnClick_Enter");
		AssertBossList("PopupUI_SelectPartyAndBoss/Anchor_Center/Panel_Root/Panel_Right/MonsterViewGroup");
		Singleton_PrefabUI<PopupUI_SelectPartyAndBoss>.instance.OnClick_Enter();
		MessageBox.OnClick_Confirm();
		GameController_WeeklyDungeon gc = EnterMap<GameController_WeeklyDungeon>(typeof(Map1Scene));
		Assert.Equal(SceneController.EBattleMode.WeeklyDungeon, SceneController.Mode);
		Dictionary<string, string> start = Sent("152");
		Assert.Equal("1", start["type"]);                                   // DungeonStart
		Assert.Equal("0", start["party"]);
		Assert.Equal("5", start["boss_type"]);                              // melee
		Assert.Equal("4", start["difficulty"]);                             // easy
		Assert.Equal("3109", SceneController.GetMapInfo().sindex);
		Assert.Equal(4, gc.MyUnits.Count);
		Assert.Equal(new[] { 101, 101, 201 }, gc.Enemies.ConvertAll(e => e.Res_Creature.Index).ToArray());
		Assert.True(gc.Enemies.TrueForAll(e => e.Level == 3));

		Run(600f, () => gc.battleState == GameController.BattleState.BattleExit);
		Assert.Equal(GameController.BattleState.BattleExit, gc.battleState);
		Assert.True(gc.Enemies.TrueForAll(e => e.bIsDied));
		RunUntilAnswered(() => Sent("152")["type"] == "2" && ResultLabel<UIBattleMsg_WeeklyDungeon>("HeroGetInfo/LB_HeroName") != "");
		Assert.Equal("+1", ResultLabel<UIBattleMsg_WeeklyDungeon>("HeroGetInfo/LB_HeroName"));       // the melee stones the end answered
		Assert.Equal("100", ResultLabel<UIBattleMsg_WeeklyDungeon>("GoldSumInfo/LB_GoldSum"));
	}

	// The guild tower: the guild tower screen's start button opens the guild party popup (its guild members' list), where
	// the two members are picked (20 guild hearts each, of the guild's 40), whose confirm sends the start
	// (WebProtocol_TowerGuildStart) with the party and the members; the answer names the map (1), where the towers (the
	// tower creature 11913) stand, and the members' heroes; the party and the towers fight its waves to the end, whose
	// result shows the guild boss's fate and whose OK sends the end (WebProtocol_TowerDefenceEnd) and goes back to the
	// lobby.
	[Fact]
	public void GuildTower_FromItsScreen_RunsToItsEnd_AndItsResult()
	{
		LoadAccount();
		OpenMode("OnClickModeGuildTowerUI", "ModeHeroUI");
		RunUntilAnswered(() => Singleton<AccountInfo>.instance.Account.Guild_TowerDefensePlayNum != null);      // the screen's guild tower info
		Click("MainLobbyController/UICamera/ModeHeroUI/ModeHero_Anchor_Center/ModeHeroRootPanel/PN_ModeHeroPartyFormation/SharedHero_Desc/BT_ModeStartButton");
		PopupUI_GuildTowerSelectParty popup = Singleton_PrefabUI<PopupUI_GuildTowerSelectParty>.instance;
		string members = "PopupUI_GuildTowerSelectParty/Anchor_Center/Panel_Root/Panel_Right/Panel_FriendList/Grid/FriendElement_SelectPartyAndFriend(Clone)";
		RunUntilAnswered(() => Hierarchy.Find(members + "[2]") != null);
		Hierarchy.Find(members + "[1]").SendMessage("OnClick_Friend");
		Hierarchy.Find(members + "[2]").SendMessage("OnClick_Friend");
		string[] picked = { popup.SelectedFriend[0].UID, popup.SelectedFriend[1].UID };
		popup.OnClick_Confirm();
		GameController_TowerDefence gc = EnterMap<GameController_TowerDefence>(typeof(TowerScene));
		Assert.Equal(SceneController.EBattleMode.GuildTowerDefence, SceneController.Mode);
		Assert.True(gc.bIsGuildTower);
		Dictionary<string, string> start = Sent("73");
		Assert.Equal(picked, new[] { start["member1"], start["member2"] });
		Assert.Equal("0", start["member3"]);
		Assert.Equal(new[] { "101", "102" }, new SortedSet<string>(picked));
		Assert.Equal(4, gc.MyUnits.Count);
		Assert.Equal(picked, gc.MyFriends.ConvertAll(u => u.friendInfo.FriendUID).ToArray());     // the members' heroes, for the battle's calls

		Run(900f, () => gc.battleState == GameController.BattleState.BattleExit);
		Assert.Equal(GameController.BattleState.BattleExit, gc.battleState);
		Assert.True(gc.Enemies.TrueForAll(e => e.bIsDied));
		RunUntilAnswered(() => Result<UIBattleMsg_TowerDef>().transform.FindChild("Parent").gameObject.activeSelf);
		// Map 1's boss (the orc king) stood for the guild's boss: fallen, the result shows the boss killed.
		Assert.True(Result<UIBattleMsg_TowerDef>().transform.FindChild("Parent/LB_BossKill").gameObject.activeSelf);
		Result<UIBattleMsg_TowerDef>().OnClickOK();
		RunUntilAnswered(() => Application.loadedLevel == SceneTable.Lobby);
		Assert.Equal(SceneTable.Lobby, Application.loadedLevel);
		Dictionary<string, string> end = Sent("74");
		Assert.Equal("50000000", end["damage"]);                     // all the guild boss's hit points the start answered
		Assert.Equal("0", end["is_retry"]);
	}

	// The title for a new player (the stand-in's new-account answers), behind the app check as the Player's try passes it
	// (PlayerTests.RunBehindTheAppCheck), in quick frames: what a passed check hands on, the terms, the guest login, the
	// server's version check refused and its answer's method, the intro video declined; then the title starts the tutorial.
	static void PassTheTitleAsANewPlayer(GameServers servers)
	{
		WebProtocol.url2 = servers.Web.WebUrl;
		VersionChecker.PatchUrl = servers.Web.PatchUrl;
		GameClient.ServerIP = servers.Chat.Address;
		SceneTable.Register();
		PlayerLoop.LoadFirstScene();
		Run(1f, () => false);
		GameObject.Find("Title").SendMessage("CompletedCheckVersion");
		RunUntilAnswered(() => Hierarchy.Find("PopupUI_Provision") != null);
		Hierarchy.Find("PopupUI_Provision/Anchor_Center/Panel/Toggle1").SendMessage("OnClick");
		Hierarchy.Find("PopupUI_Provision/Anchor_Center/Panel/Toggle2").SendMessage("OnClick");
		Singleton_PrefabUI<PopupUI_Provision>.instance.OnClick_Confirm();
		GameObject.Find("Title").SendMessage("OnClick_GuestLogin");
		MessageBox.OnClick_Confirm();
		RunUntilAnswered(() => MessageBox.gameObject.activeSelf && MessageText == string.Format(Localization.Get("SystemError"), WebServer.UnknownPacketCode));
		MessageBox.OnClick_Confirm();
		GameObject.Find("Title").SendMessage("OnSucceedLogin", 0);
		RunUntilAnswered(() => MessageBox.gameObject.activeSelf && MessageText == Localization.Get("AskVideo"));
		MessageBox.OnClick_Cancel();
	}

	// The tutorial's first battle: a new player's title starts it (TitleController.StartGameScene, RequestTutorial:
	// WebProtocol_StoryMode_Start, map 10) with the knight and the priest; the battle's first area opens the tutorial,
	// whose steps act in it: a tap on its first step and TutorialStep_FirstBattle sends the first wave, which the party
	// clears; the guide's messages stop the battle until tapped; then TutorialStep_DragMove waits for the player to drag
	// the knight (a drag on the screen, which the engine stand-in's input and physics do not give), while the battle goes
	// on to its end: the story's end, the tutorial step's update (WebProtocol_TutorialUpdate) and the result.
	[Fact]
	public void Tutorial_FirstBattle_FromTheTitle_RunsToItsEnd_WithItsStepsActing()
	{
		Environment.SetEnvironmentVariable(WebServer.AccountSetting, "new-account");
		string proxy = Environment.GetEnvironmentVariable("UNITY_PROXY");
		string directory = Environment.CurrentDirectory;
		using (GameServers servers = GameServers.Start())
		{
			server = servers.Web;
			Environment.SetEnvironmentVariable("UNITY_PROXY", servers.Web.BaseUrl);
			Directory.SetCurrentDirectory(AppContext.BaseDirectory);
			try
			{
				PassTheTitleAsANewPlayer(servers);
				Assert.Equal(PopupUI_Tutorial.eTutorialStep.Summon, Singleton<AccountInfo>.instance.Account.tutorialStep);
				GameController_Tutorial_BasicBattle gc = EnterMap<GameController_Tutorial_BasicBattle>(typeof(TutorialScene));
				Assert.Equal(SceneController.EBattleMode.Tutorial_BasicBattle, SceneController.Mode);
				Assert.Equal("10", SceneController.GetMapInfo().sindex);
				Assert.Equal(new[] { "1001", "1007" }, gc.MyUnits.ConvertAll(u => u.heroInfo.UID).ToArray());
				PlayerController_Tutorial_BasicBattle pc = (PlayerController_Tutorial_BasicBattle)UnityEngine.Object.FindObjectOfType(typeof(PlayerController_Tutorial_BasicBattle));

				Run(60f, () => Hierarchy.Find("PopupUI_Tutorial") != null);
				PopupUI_Tutorial tutorial = Singleton_PrefabUI<PopupUI_Tutorial>.instance;
				tutorial.OnClick_Confirm();
				Run(60f, () => Time.timeScale == 0f);
				Assert.True(gc.Enemies.FindAll(e => e.AreaIndex == 1).TrueForAll(e => e.IsSpawned && e.bIsDied));
				Assert.Equal(Localization.Get("TutorialMessage1"), Hierarchy.Find("PopupUI_Tutorial/Panel/Guide_Anchor_Bottom/Panel_Guide/Label_GuideText").GetComponent<UILabel>().text);
				while (Time.timeScale == 0f)
				{
					tutorial.OnClick_Confirm();
					Run(0.5f, () => false);
				}
				Assert.Equal(PlayerController_Tutorial_BasicBattle.TutorialState.DragMove, pc.State);

				Run(300f, () => gc.battleState == GameController.BattleState.BattleExit);
				Assert.Equal(GameController.BattleState.BattleExit, gc.battleState);
				RunUntilAnswered(() => Sent("43") != null && ResultLabel<UIBattleMsg_Normal>("RightWindow/BT_NextMission/Label") != "");
				Assert.Equal("2", Sent("3")["end_type"]);                     // both areas cleared
				Assert.Equal("0", Sent("43")["step"]);
				Assert.Equal(PopupUI_Tutorial.eTutorialStep.BasicBattle, Singleton<AccountInfo>.instance.Account.tutorialStep);
				Assert.Equal(Localization.Get("MissionNext"), ResultLabel<UIBattleMsg_Normal>("RightWindow/BT_NextMission/Label"));
			}
			finally
			{
				Directory.SetCurrentDirectory(directory);
				Environment.SetEnvironmentVariable("UNITY_PROXY", proxy);
				GameClient.ServerIP = string.Empty;
			}
		}
	}
}
