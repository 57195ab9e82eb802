using System;
using System.Collections.Generic;
using System.IO;
using GameServer;
using UnityEngine;
using Xunit;
using static Frames;

// The game's tables: the Gd_A bundle downloaded by LoadBundlesScene from the GameServer stand-in,
// read by ResouceManager and SpawnManager from the data files shipped in src/Assets/Bundles/Gd_A.
[Collection("Process settings")]
public class TableTests : IDisposable
{
	WebServer server;
	string emptyBundles;
	readonly string previousPatchUrl = VersionChecker.PatchUrl;

	public TableTests()
	{
		Environment.SetEnvironmentVariable("UNITY_DATA_PATH", Path.Combine(Path.GetTempPath(), "table-tests-" + Guid.NewGuid().ToString("N")));
		PlayerLoop.Reset();
		ResouceManager.ForceDelete();
		SpawnManager.ForceDelete();
		AssetBundleManager.instance.Clear();
	}

	public void Dispose()
	{
		if (server != null)
			server.Dispose();
		VersionChecker.PatchUrl = previousPatchUrl;
		ResouceManager.ForceDelete();
		SpawnManager.ForceDelete();
		AssetBundleManager.instance.Clear();
		PlayerLoop.Reset();
		Environment.SetEnvironmentVariable(WebServer.BundlesSetting, null);
		if (emptyBundles != null)
			Directory.Delete(emptyBundles, true);
	}

	// What the title does on the patch step: TitleController.ProcessPatch adds LoadBundlesScene and
	// waits for CompletedPatch.
	PatchedTitle StartPatch()
	{
		server = new WebServer(FreePort());
		server.Start();
		return Frames.StartPatch(server);
	}

	void LoadTables()
	{
		PatchedTitle title = StartPatch();
		RunUntil(() => title.Completed);
		Assert.True(title.Completed);
	}

	[Fact]
	public void LoadBundlesScene_DownloadsGdAFromThePatchServer_ThenTellsTheTitleAndLeaves()
	{
		PatchedTitle title = StartPatch();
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
		PatchedTitle title = StartPatch();

		RunUntil(() => MessageBox.gameObject.activeSelf);

		Assert.False(title.Completed);
		Assert.Null(AssetBundleManager.instance.GetAssetBundle("Gd_A"));
		Assert.Equal(Localization.Get("Patch_CantConnectServer"), MessageText);
	}

	// Every table read by Init; heroes, their skills, items and maps through ResouceManager's getters.
	[Fact]
	public void ResouceManager_LoadsEveryTable_AndAnswersItsRows()
	{
		LoadTables();

		ResouceManager rm = ResouceManager.instance;
		Assert.True(ResouceManager.IsInit);

		ResCreature knight = rm.GetRes(1);
		Assert.Equal("ナイト", knight.Name);
		Assert.Equal(ResCreature.eClassType.Melee_Raid, knight.Class);
		Assert.Equal(1200f, knight.HP);
		Assert.Equal(3, knight.Grade);
		Assert.Equal("Skill_Armorup", rm.GetResSkill(knight.GetSkill((int)ResSkill.eSlotTypes.Active01)).ClassName);
		Assert.Equal(-1, knight.GetSkill((int)ResSkill.eSlotTypes.Active02));
		Assert.Equal(ResCreature.eCharacterType.StageBoss, rm.GetRes(201).CharType);

		ItemRes sword = rm.GetResItem(1);
		Assert.Equal("鉄の剣", sword.ItemName);
		Assert.Equal(ItemRes.EItemType.Weapon, sword.ItemType);
		Assert.Equal(1, rm.GetResItem(101).RefID);

		ResMap map = rm.GetResMap(1);
		Assert.Equal("はじまりの森", map.MapName);
		Assert.Equal("Map_1", map.SceneName);
		Assert.Equal(1, map.SpawnIndex);
		Assert.Equal("第1章", rm.GetResChapter(0).strTitle);

		Assert.Equal(100f, rm.GetResShop(1).Price);
		Assert.Equal(1.5f, rm.GetResGlobalBuff(1).Value1);
		Assert.Equal(ResProj.eProjType.Missile, rm.GetResProj(rm.GetRes(4).ProjectileID).ProjType);
		Assert.Equal("Effect/Prefabs/Eff_1001", rm.GetResEffect(1001).ResEffectPath);
		Assert.Equal(450, rm.GetAccountExp(10));
		Assert.Equal(400, rm.GetHeroPrice(3, 0, 10));
		Assert.Equal(4, rm.GetInfiniteMaxLayer());
		Assert.Equal("ストーリーを5回クリアする", rm.GetResQuest(1001, 3).Desc);
		Assert.Contains(2, rm.GetLotteryListOfBox(1));
		Assert.Contains("ばか", rm.FilterWordList);
	}

	// The spawn table: a map's monsters with the boss first, its areas in order.
	[Fact]
	public void SpawnManager_ListsAMapsBossFirst_AndSplitsItsSpawnsByArea()
	{
		LoadTables();

		SpawnManager spawns = Singleton<SpawnManager>.instance;
		ResMap map = ResouceManager.instance.GetResMap(1);
		Assert.Equal(201, spawns.GetBossAtStage(1).Index);
		Assert.Equal(new List<int> { 201003, 101001, 102002, 103003 }, spawns.GetSpawnUnitList(map.SpawnIndex));

		spawns.SetSpawnData(map.SpawnIndex);
		Assert.Equal(3, spawns.GetMaxArea());
		Assert.Empty(spawns.GetAreaSpawnData(0));
		Assert.Equal(new[] { 103, 201 }, spawns.GetAreaSpawnData(3).ConvertAll(s => s.UnitIndex).ToArray());
		Assert.Null(spawns.GetAreaSpawnData(4));
	}
}
