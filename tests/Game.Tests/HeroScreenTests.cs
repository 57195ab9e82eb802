using System;
using System.Collections.Generic;
using GameServer;
using UnityEngine;
using Xunit;

// The hero and item screens, run from the lobby as a user runs them (PlayerTests.RunBehindTheAppCheck): a hero or an item
// picked from the lists, each job's checks, its request with the user's choice (the web server's Received forms) and what
// the game shows from the stand-in's answer.
public class HeroScreenTests : PlayerFixture
{
	const string HeroList = "MainLobbyController/UICamera/DeckMgrUI/Anchor_Center/Panel_DeckMgrUI/Panel_HeroList";
	const string Heroes = HeroList + "/Panel_HeroTable/HeroTable/HeroItemButton(Clone)";
	const string Enchant = "MainLobbyController/UICamera/HeroEnchantMgrUI/Anchor_Center/Panel_EnchantMgrUI";
	const string ChangeExp = "MainLobbyController/UICamera/HeroChangeExpUI/Anchor_Center/PnChangeExpMng";
	const string Transcend = "MainLobbyController/UICamera/HeroTranscendMgrUI/Anchor_Center/Panel_TranscendMgrUI";
	const string Combine = "MainLobbyController/UICamera/HeroCombineMgrUI/Anchor_Center/Panel_CombineMgrUI";
	const string Items = "MainLobbyController/UICamera/ItemMngUI/Item_AnchorCenter";
	const string ItemRow = Items + "/RootItemList/PN_DragItemList/ItemListGrid/ItemSet(Clone)";
	const string HeroRow = Items + "/RootHeroList/PN_HeroList/HeroListGrid/ItemHeroList(Clone)";
	const string ItemEnchant = "MainLobbyController/UICamera/ItemEnchantUI/Item_AnchorCenter";
	const string EnchantRow = ItemEnchant + "/RootItemList/PN_EnchantDragItemList/ItemListGrid/ItemSet(Clone)";

	// What the scripts wait for (PlayerTests' "#until NAME"): each holds only once its step took effect, as the lines after it
	// are read ahead of the frames that run the lines before it: a screen up and its fade done, a box with its text, the
	// answer applied.
	static HeroScreenTests()
	{
		Screen("HeroList", Heroes);
		Screen("EnchantScreen", Enchant + "/Panel_HeroList/Panel_HeroTable/HeroTable");
		Screen("ChangeExpScreen", ChangeExp + "/PnRight/PnHeroList/HeroTable");
		Screen("TranscendScreen", Transcend + "/Panel_Transcend");
		Screen("CombineScreen", Combine + "/Panel_Combine");
		Screen("HeroBook", "MainLobbyController/UICamera/HeroBookUI/Anchor_Center/HeroBookWindow");
		Screen("ItemList", ItemRow + "/EqItem2");
		Screen("ItemEnchantScreen", ItemEnchant + "/RootItemEnchant");
		Screen("ItemDivideScreen", ItemEnchant + "/RootItemDivide");
		Screen("EvolutionScreen", ItemEnchant + "/RootItemEvolution/PN_EvolutionBody");
		Screen("SmeltScreen", "MainLobbyController/UICamera/ItemSmeltUI/Item_AnchorCenter/RootItemSmelt");
		foreach (string key in new[] { "NoSelectedMaterial", "NotifyCantEnchantMaxLevel",
			"NotifyCantTranscendInParty", "NotifyCanTranscendCondition", "NotifyCantCombine6Grade", "NotifyCantDivideInParty", "NotifyCantDivide1Grade",
			"EquipItemNotSell", "MaxEnchant", "NoticeItemDivide", "ItemNotDivide", "ItemNotEvolution2" })
			Box(key);
		Box("NotifyShareHero", 4, "プリースト");
		Box("NotifyEnchantHero", 2000);
		Box("ExpChangePopupDesc", "メイジ", "メイジ");
		Box("NoticeEnchant", 900);
		Box("NoticeSmelt", 6);
		Box("SystemError", 1205);
		PlayerTests.Until["SharedChanged"] = () => Singleton<AccountInfo>.instance.Account.SharedHeroUID == "1002";
		PlayerTests.Until["HeroEnchanted"] = () => Hierarchy.Find("PopupMessageBox_HeroEnchant") != null;
		PlayerTests.Until["ExpChanged"] = () => Hierarchy.Find(ChangeExp + "/PnResult") != null;
		PlayerTests.Until["Transcended"] = () => Hero("1006") != null && Hero("1006").Transcend >= 1f && Hierarchy.Find(Heroes) != null && !UIButton.DisableAll;
		PlayerTests.Until["Transcended2nd"] = () => Hero("1010") != null && Hero("1010").Transcend >= 2f && Hierarchy.Find(Heroes) != null && !UIButton.DisableAll;
		PlayerTests.Until["CombineRewards"] = () => Hierarchy.Find("PopupMessageBox_CombineSelect") != null;
		PlayerTests.Until["CombineChosen"] = () => Hero("1102") != null;
		PlayerTests.Until["Divided"] = () => Says("PopupMessageBox_WithHero/Anchor_Center/Panel/Foreground/Label_Desc", Localization.Get("HeroDivideSuccessTip"));
		PlayerTests.Until["HeroSold"] = () => Hero("1004") == null && !UIButton.DisableAll;
		PlayerTests.Until["ItemSold"] = () => Item("2007") == null;
		PlayerTests.Until["ItemEquipped"] = () => Hero("1002") != null && Hero("1002").WeaponID == "2004";
		PlayerTests.Until["ItemUnequipped"] = () => Hero("1001") != null && Hero("1001").WeaponID == "";
		PlayerTests.Until["ItemEnchanted"] = () => Hierarchy.Find(ItemEnchant + "/PN_EnchantResult") != null && !UIButton.DisableAll;
		PlayerTests.Until["Smelted"] = () => Hierarchy.Find("PopupUI_ItemSmeltResult") != null;
		PlayerTests.Until["BrokenDown"] = () => Hierarchy.Find("PopupUI_ItemDivideResult") != null;
		PlayerTests.Until["Evolved"] = () => Hierarchy.Find(ItemEnchant + "/RootItemEvolution/PN_EvolutionResult") != null;
	}

	// A screen is up once the object shows and the screen changer's fade is done.
	static void Screen(string name, string path)
	{
		PlayerTests.Until[name] = () => Hierarchy.Find(path) != null && !UIButton.DisableAll;
	}

	// The message box with the key's text, filled with the values (the hero's grade and name, the price) as the check
	// fills it, in the language that the title picked.
	static void Box(string key, params object[] values)
	{
		PlayerTests.Until["Box " + key] = () => MessageBoxSays(string.Format(Localization.Get(key), values));
	}

	public HeroScreenTests() : base("hero-screen-tests")
	{
	}

	static HeroInfo Hero(string uid)
	{
		return Singleton<AccountInfo>.instance.GetHero(uid);
	}

	static EquipmentInfo Item(string uid)
	{
		return Singleton<AccountInfo>.instance.GetEquipment(uid);
	}

	// The try to the lobby, then the script there; its output with the lines of the screen.
	static string Run(GameServers servers, string script)
	{
		return PlayerTests.RunBehindTheAppCheck(servers, script + "quit\n").Replace("\r", "");
	}

	// The last form the game posted with the packet type.
	static Dictionary<string, string> Sent(GameServers servers, string packetType)
	{
		List<Dictionary<string, string>> forms = Sent(servers.Web.Received, packetType);
		Assert.True(forms.Count > 0, "no packet " + packetType);
		return forms[forms.Count - 1];
	}

	// The hero list (Prefabs/UI/HeroItemButton): a hero outside the party opens in the hero window with its level, and the
	// shared hero is chosen from the list (HERO_CHANGE_SHARE with the hero picked); the list shows the answer's shared hero
	// first, with its level and enchant.
	[Fact]
	public void HeroList_OpensAHeroOutsideTheParty_AndChoosesTheSharedHero()
	{
		using (GameServers servers = GameServers.Start())
		{
			string output = Run(servers,
				"send MainLobbyController ButtonClick_Hero\n#until HeroList\n" +
				"send \"" + Heroes + "[8]\" OnClick\n" +
				"show HeroWindow/Anchor_Center/Panel/Panel_Center\n" +
				"send HeroWindow OnClick_CloseWindow\n" +
				"send MainLobbyController/UICamera/DeckMgrUI OnClick_SharedHero\n" +
				"send \"" + Heroes + "[9]\" OnClick\n#until Box NotifyShareHero\n" +
				"send PopupMessageBox OnClick_Confirm\n#until SharedChanged\nwait 0.5\n" +
				"show \"" + Heroes + "\"\n");

			Assert.Contains("Label_HeroName  label \"シャーマン\"", output);
			Assert.Matches("Label_Level  label \"[^\"]*30", output);
			Assert.Equal("1008", Sent(servers, "88")["hero_seq"]);
			string list = output.Substring(output.LastIndexOf("> show"));
			Assert.Matches("LB_HeroLevel  label \"[^\"]*10[^\"]*\"\n  LB_HeroEnchant  label \"[^\"]*0[^\"]*\"\n  LB_HeroName  label \"ガーディアン\"", list);
			Assert.Contains("Label  label \"" + Localization.Get("HeroShare") + "\"", list);
		}
	}

	// Hero enchant: hero 1010 at its most (+8 after its transcend) shows its check; hero 1007 with 1005 picked from the
	// enchant list (the panel's sticker pool beside the list, not in it), after nothing chosen: HeroEnchant with both
	// heroes, the effect (EffectData 7014) and the result of the answer.
	[Fact]
	public void HeroEnchant_ChecksThenSendsBothHeroes_AndShowsTheResult()
	{
		using (GameServers servers = GameServers.Start())
		{
			string output = Run(servers,
				"send MainLobbyController ButtonClick_Hero\n#until HeroList\n" +
				"send \"" + Heroes + "[8]\" OnClick\n" +
				"send HeroWindow OnClick_Enchant\n#until Box NotifyCantEnchantMaxLevel\nsend PopupMessageBox OnClick_Confirm\n" +
				"send \"" + Heroes + "[11]\" OnClick\n" +
				"send HeroWindow OnClick_Enchant\n#until EnchantScreen\n" +
				"send MainLobbyController/UICamera/HeroEnchantMgrUI OnClick_Enchant\n#until Box NoSelectedMaterial\n" +
				"send PopupMessageBox OnClick_Confirm\n" +
				"send \"" + Enchant + "/Panel_HeroList/Panel_HeroTable/HeroTable/HeroItemButton(Clone)6\" OnClick\n" +
				"send MainLobbyController/UICamera/HeroEnchantMgrUI OnClick_Enchant\n#until Box NotifyEnchantHero\n" +
				"send PopupMessageBox OnClick_Confirm\n#until HeroEnchanted\n" +
				"show PopupMessageBox_HeroEnchant\n");

			Dictionary<string, string> sent = Sent(servers, "14");
			Assert.Equal("1007", sent["hero_seq"]);
			Assert.Equal("1005", sent["material_seq"]);
			Assert.Contains("Label_HeroName  label \"メイジ\"", output);
			Assert.Contains("Label_Value  label \"+1\\n", output);
		}
	}

	// Change exp: BtChangeExp's onClick (the view) with nothing chosen, then with a hero of another level picked:
	// HeroChangeExp with both heroes, the result panel with the levels before and after the answer.
	[Fact]
	public void ChangeExp_WithAMaterialPicked_SendsBothHeroes_AndShowsTheLevels()
	{
		using (GameServers servers = GameServers.Start())
		{
			string output = Run(servers,
				"send MainLobbyController ButtonClick_Hero\n#until HeroList\n" +
				"send \"" + Heroes + "[11]\" OnClick\n" +
				"send HeroWindow OnClick_ChangeExp\n#until ChangeExpScreen\n" +
				"send " + ChangeExp + "/PnLeft/BtChangeExp OnClick\n#until Box NoSelectedMaterial\n" +
				"send PopupMessageBox OnClick_Confirm\n" +
				"send \"" + ChangeExp + "/PnRight/PnHeroList/HeroTable/HeroItemButton(Clone)[2]\" OnClick\n" +
				"send " + ChangeExp + "/PnLeft/BtChangeExp OnClick\n#until Box ExpChangePopupDesc\n" +
				"send PopupMessageBox OnClick_Confirm\n#until ExpChanged\n" +
				"show " + ChangeExp + "/PnResult/TargetHero\n");

			Dictionary<string, string> sent = Sent(servers, "159");
			Assert.Equal("1007", sent["hero_seq"]);
			Assert.Equal("1006", sent["material_seq"]);
			Assert.Contains("OldState\n    HeroStat_Value\n      Label_Value_0  label \"LV 20\"", output);
			Assert.Contains("NewState\n    HeroStat_Value\n      Label_Value_0  label \"LV 11\"", output);
		}
	}

	// Transcend: a party hero and one under level 30 show the checks' messages; hero 1006 (level 30, +5) with the hero of
	// its kind picked, after nothing chosen, sends HeroTranscend with both, and the list shows it transcended.
	[Fact]
	public void Transcend_ChecksThenSendsBothHeroes_AndTheListShowsItTranscended()
	{
		using (GameServers servers = GameServers.Start())
		{
			string output = Run(servers,
				"send MainLobbyController ButtonClick_Hero\n#until HeroList\n" +
				"send MainLobbyController/UICamera/DeckMgrUI OnClick_Formation1\n" +
				"send HeroWindow OnClick_Transcend\n#until Box NotifyCantTranscendInParty\nsend PopupMessageBox OnClick_Confirm\n" +
				"send \"" + Heroes + "[14]\" OnClick\n" +
				"send HeroWindow OnClick_Transcend\n#until Box NotifyCanTranscendCondition\nsend PopupMessageBox OnClick_Confirm\n" +
				"send \"" + Heroes + "[10]\" OnClick\n" +
				"send HeroWindow OnClick_Transcend\n#until TranscendScreen\n" +
				"send " + Transcend + "/Panel_Transcend/Button_Transcend OnClick\n#until Box NoSelectedMaterial\nsend PopupMessageBox OnClick_Confirm\n" +
				"send \"" + Transcend + "/Panel_HeroList/Panel_HeroTable/HeroTable/HeroItemButton(Clone)0\" OnClick\n" +
				"send " + Transcend + "/Panel_Transcend/Button_Transcend OnClick\n" +
				"send PopupMessageBox_WithHero OnClick_Confirm\n#until Transcended\n" +
				"show \"" + Heroes + "[9]\"\n");

			Dictionary<string, string> sent = Sent(servers, "15");
			Assert.Equal("1006", sent["hero_seq"]);
			Assert.Equal("1007", sent["material_seq"]);
			string hero = output.Substring(output.LastIndexOf("> show"));
			Assert.Contains("LB_HeroName  label \"メイジ\"", hero);
			Assert.Contains("TranscendSticker", hero);
		}
	}

	// The second transcend, which content version 1.3 opens (the account's client_ver; at 1.2 and below the hero window
	// answers HeroTranscendState): hero 1010 (grade 6, +8, transcended once) with the hero of its kind, HeroTranscend2nd
	// from its confirm popup, and the list and the hero window show its second name (the window's model with the
	// transcend's texture, Effect/Textures/Transcend).
	[Fact]
	public void SecondTranscend_AtContentVersion13_SendsBothHeroes_AndShowsTheSecondName()
	{
		using (GameServers servers = GameServers.Start())
		{
			string output = Run(servers,
				"send MainLobbyController ButtonClick_Hero\n#until HeroList\n" +
				"send \"" + Heroes + "[8]\" OnClick\n" +
				"send HeroWindow OnClick_Transcend\n#until TranscendScreen\n" +
				"show " + Transcend + "/Panel_Transcend/Label_TranscendTitle\n" +
				"send \"" + Transcend + "/Panel_HeroList/Panel_HeroTable/HeroTable/HeroItemButton(Clone)0\" OnClick\n" +
				"send " + Transcend + "/Panel_Transcend/Button_Transcend OnClick\n" +
				"send PopupUI_Hero2ndTranscend OnClick_Transcend2ndReq\n#until Transcended2nd\n" +
				"show \"" + Heroes + "[8]\"\n" +
				"send \"" + Heroes + "[8]\" OnClick\n" +
				"show HeroWindow/Anchor_Center/Panel/Panel_Center\n");

			Assert.Contains("Label_TranscendTitle  label \"" + Localization.Get("NormalTranscend2nd") + "\"", output);
			Dictionary<string, string> sent = Sent(servers, "140");
			Assert.Equal("1010", sent["hero_seq"]);
			Assert.Equal("1011", sent["material_seq"]);
			string list = output.Substring(output.LastIndexOf("> show \"" + Heroes));
			Assert.Contains("LB_HeroName  label \"祈祷師シャーマン\"", list);
			Assert.Contains("Label_HeroName  label \"祈祷師シャーマン\"", list.Substring(list.IndexOf("> show HeroWindow")));
			Assert.DoesNotContain(servers.Web.Received, form => form.ContainsKey("dump"));
		}
	}

	// Combine: grade 6 shows its check; hero 1006 with 1008 (the other hero of grade 4 far enough along) sends HeroCombine
	// with both, the answer's two reward heroes to choose from, and the second chosen is sent (its hero index).
	[Fact]
	public void Combine_ChecksThenSendsBothHeroes_AndTheChosenReward()
	{
		using (GameServers servers = GameServers.Start())
		{
			string output = Run(servers,
				"send MainLobbyController ButtonClick_Hero\n#until HeroList\n" +
				"send \"" + Heroes + "[8]\" OnClick\n" +
				"send HeroWindow OnClick_Combine\n#until Box NotifyCantCombine6Grade\nsend PopupMessageBox OnClick_Confirm\n" +
				"send \"" + Heroes + "[10]\" OnClick\n" +
				"send HeroWindow OnClick_Combine\n#until CombineScreen\n" +
				"send \"" + Combine + "/Panel_HeroList/Panel_HeroTable/HeroTable/HeroItemButton(Clone)0\" OnClick\n" +
				"send MainLobbyController/UICamera/HeroCombineMgrUI OnClick_Combine\n" +
				"send PopupMessageBox_WithHero OnClick_Confirm\n#until CombineRewards\n" +
				"show PopupMessageBox_CombineSelect\n" +
				"send PopupMessageBox_CombineSelect/Anchor_Center/Panel/Panel_Center/HeroItemButton2 OnClick\n" +
				"send PopupMessageBox_CombineSelect OnClick_Confirm\n#until CombineChosen\n");

			Dictionary<string, string> sent = Sent(servers, "45");
			Assert.Equal("1006", sent["hero_seq"]);
			Assert.Equal("1008", sent["material_seq"]);
			Assert.Contains("HeroItemButton1\n", output);
			Assert.Contains("LB_HeroName  label \"ガーディアン\"", output);
			Assert.Equal("2", Sent(servers, "46")["hero_index"]);
		}
	}

	// Divide: a party hero and a grade-1 hero show the checks' messages; hero 1005 outside the party sends HeroDivide with
	// it, the effect (EffectData 7016) and the answer's hero in the result box.
	[Fact]
	public void Divide_ChecksThenSendsTheHero_AndShowsTheAnswersHero()
	{
		using (GameServers servers = GameServers.Start())
		{
			string output = Run(servers,
				"send MainLobbyController ButtonClick_Hero\n#until HeroList\n" +
				"send MainLobbyController/UICamera/DeckMgrUI OnClick_Formation1\n" +
				"send HeroWindow OnClick_Divide\n#until Box NotifyCantDivideInParty\nsend PopupMessageBox OnClick_Confirm\n" +
				"send \"" + Heroes + "[16]\" OnClick\n" +
				"send HeroWindow OnClick_Divide\n#until Box NotifyCantDivide1Grade\nsend PopupMessageBox OnClick_Confirm\n" +
				"send \"" + Heroes + "[15]\" OnClick\n" +
				"send HeroWindow OnClick_Divide\n" +
				"send PopupMessageBox_WithHero OnClick_Confirm\n#until Divided\n" +
				"show PopupMessageBox_WithHero\n");

			Assert.Equal("1005", Sent(servers, "16")["hero_seq"]);
			Assert.Contains("Label_Desc  label \"" + Localization.Get("HeroDivideSuccessTip") + "\"", output);
			Assert.Contains("LB_HeroName  label \"ナイト\"", output.Substring(output.LastIndexOf("> show")));
		}
	}

	// Sell: the archer picked (row 14, in no party), its warning box's confirm sends HeroSell with that hero, which leaves the
	// hero list; the gunner beside it stays.
	[Fact]
	public void HeroSell_SendsTheHeroPicked_WhichLeavesTheList()
	{
		using (GameServers servers = GameServers.Start())
		{
			string output = Run(servers,
				"send MainLobbyController ButtonClick_Hero\n#until HeroList\n" +
				"send \"" + Heroes + "[14]\" OnClick\n" +
				"send HeroWindow OnClick_Sell\n" +
				"send PopupMessageBox_WithHero OnClick_Confirm\n#until HeroSold\n" +
				"show " + HeroList + "\n");

			Assert.Equal("1004", Sent(servers, "17")["hero_seq"]);
			string list = output.Substring(output.LastIndexOf("> show"));
			Assert.DoesNotContain("アーチャー", list);
			Assert.Contains("LB_HeroName  label \"ガンナー\"", list);
		}
	}

	// The hero book (HeroBookUI.Start at the lobby's load): opens on the first hero of its grade-1 set with its passive skill's
	// icon (its skill slot 0) and no race skill's (its empty slot 1), and a click on the second hero of the set (HeroBookItem
	// sends OnClick_HeroItem) shows it.
	[Fact]
	public void HeroBook_OpensOnTheGrade1Set_AndShowsTheHeroClicked()
	{
		using (GameServers servers = GameServers.Start())
		{
			string book = "MainLobbyController/UICamera/HeroBookUI/Anchor_Center";
			string output = Run(servers,
				"send MainLobbyController OnClickHeroBookUI\n#until HeroBook\n" +
				"show " + book + "/HeroBookWindow/Panel/Panel_Center\n" +
				"show " + book + "/HeroBookWindow/Panel/Left/Skill\n" +
				"send \"" + book + "/PN_HeroBookList/HeroBookTable/HeroBookMapSet(Clone)/HerosTable/HeroBookItem(Clone)[2]\" OnClick\n" +
				"show " + book + "/HeroBookWindow/Panel/Panel_Center\n");

			Assert.Contains("Label_Level  label \"LV30\"\n  Label_HeroName  label \"見習いナイト\"", output);
			Assert.Contains("Label_HeroName  label \"見習いアーチャー\"", output.Substring(output.LastIndexOf("> show")));
			int skillsShown = output.IndexOf("> show " + book + "/HeroBookWindow/Panel/Left/Skill");
			string skills = output.Substring(skillsShown, output.LastIndexOf("> show") - skillsShown);
			Assert.Contains("PassiveSkill  sprite", skills);
			Assert.DoesNotContain("RaceSkill", skills);
		}
	}

	// The item screen: its item list (the template Prefabs/UI/ItemSet) and hero list (Prefabs/UI/ItemHeroList); an item the
	// first hero wears can't be sold (EquipItemNotSell); the ring sells with ItemSell and leaves the list, the armour stays.
	[Fact]
	public void ItemSell_ChecksAWornItem_ThenSellsTheItemPicked()
	{
		using (GameServers servers = GameServers.Start())
		{
			string output = Run(servers,
				"send MainLobbyController OnClickItemMng\n#until ItemList\n" +
				"show " + Items + "\n" +
				"send \"" + HeroRow + "/SP_Slot02\" OnClick\n" +
				"send MainLobbyController/UICamera/ItemMngUI OnClickItemSell\n#until Box EquipItemNotSell\n" +
				"send PopupMessageBox OnClick_Confirm\nsend MainLobbyController/UICamera/ItemMngUI OnCloseItemPopup\n" +
				"send \"" + ItemRow + "/EqItem2\" OnClick\n" +
				"send MainLobbyController/UICamera/ItemMngUI OnClickItemSell\n" +
				"send MainLobbyController/UICamera/ItemMngUI OnClickItemSellConfirm\n#until ItemSold\n" +
				"show " + Items + "/RootItemList\n");

			Assert.Contains("EqItem2\n            SP_EqItem  sprite Item_Ring02\n            LB_EqItemName  label \"金の指輪\"", output);
			Assert.Contains("LB_HeroName  label \"ナイト\"", output);
			Assert.Equal("2007", Sent(servers, "22")["item_seq"]);
			string list = output.Substring(output.LastIndexOf("> show"));
			Assert.DoesNotContain("金の指輪", list);
			Assert.Contains("LB_EqItemName  label \"鋼の鎧\"", list);
		}
	}

	// Equip: the sword's popup, its Equip lights the slots, the second hero's weapon slot sends ItemEquip with the item, the
	// hero and the slot, the hero's slot shows it; unequip: the first hero's weapon, its UnEquip sends ItemUnEquip.
	[Fact]
	public void ItemEquipAndUnequip_SendTheItemHeroAndSlot_AndTheListsShowIt()
	{
		using (GameServers servers = GameServers.Start())
		{
			string output = Run(servers,
				"send MainLobbyController OnClickItemMng\n#until ItemList\n" +
				"send \"" + ItemRow + "[2]/EqItem1\" OnClick\n" +
				"send " + Items + "/PN_ItemPopup/ItemPopupRoot/BT_ItemEquip OnClick\n" +
				"send \"" + HeroRow + "[2]/SP_Slot01\" OnClick\n#until ItemEquipped\nwait 0.2\n" +
				"show \"" + HeroRow + "[2]\"\n" +
				"send \"" + HeroRow + "/SP_Slot01\" OnClick\n" +
				"show " + Items + "/PN_ItemPopup/ItemPopupRoot/BT_ItemEquip\n" +
				"send " + Items + "/PN_ItemPopup/ItemPopupRoot/BT_ItemEquip OnClick\n#until ItemUnequipped\n");

			Dictionary<string, string> equip = Sent(servers, "23");
			Assert.Equal("2004", equip["item_seq"]);
			Assert.Equal("1002", equip["hero_seq"]);
			Assert.Equal("0", equip["slot"]);
			Assert.Contains("LB_HeroName  label \"ガーディアン\"", output);
			Assert.Contains("SP_Slot01\n    SlotInfo\n      SP_ItemImage  sprite Item_Sword02", output);
			Assert.Contains("LB_ItemEquip  label \"" + Localization.Get("UnEquip") + "\"", output);
			Dictionary<string, string> unequip = Sent(servers, "24");
			Assert.Equal("2001", unequip["item_seq"]);
			Assert.Equal("1001", unequip["hero_seq"]);
		}
	}

	// Item enchant: a +7 item shows MaxEnchant; the iron sword with nothing chosen shows NoSelectedMaterial, then with the
	// steel sword picked sends ItemEnchant with both, the effect (EffectData 7014) and the result panel; the material leaves
	// the list, the armour stays.
	[Fact]
	public void ItemEnchant_ChecksThenSendsBothItems_AndShowsTheResult()
	{
		using (GameServers servers = GameServers.Start())
		{
			string output = Run(servers,
				"send MainLobbyController OnClickItemMng\n#until ItemList\n" +
				"send \"" + ItemRow + "/EqItem2\" OnClick\n" +
				"send MainLobbyController OnClickItemEnchantMng\n#until Box MaxEnchant\nsend PopupMessageBox OnClick_Confirm\n" +
				"send \"" + ItemRow + "/EqItem4\" OnClick\n" +
				"send MainLobbyController OnClickItemEnchantMng\n#until ItemEnchantScreen\n" +
				"send MainLobbyController/UICamera/ItemEnchantUI OnClickNoticEnchant\n#until Box NoSelectedMaterial\n" +
				"send PopupMessageBox OnClick_Confirm\n" +
				"send \"" + EnchantRow + "/EqItem3\" OnClick\n" +
				"send MainLobbyController/UICamera/ItemEnchantUI OnClickNoticEnchant\n#until Box NoticeEnchant\n" +
				"send PopupMessageBox OnClick_Confirm\n#until ItemEnchanted\n" +
				"show " + ItemEnchant + "/PN_EnchantResult\n" +
				"send MainLobbyController/UICamera/ItemEnchantUI OnCloseEnchantResult\n" +
				"show " + ItemEnchant + "/RootItemList\n");

			Dictionary<string, string> sent = Sent(servers, "20");
			Assert.Equal("2009", sent["item_seq"]);
			Assert.Equal("2004", sent["material_seq"]);
			int resultShown = output.IndexOf("> show " + ItemEnchant + "/PN_EnchantResult"), listShown = output.LastIndexOf("> show");
			string result = output.Substring(resultShown, listShown - resultShown);
			Assert.Contains("LB_Title  label \"" + Localization.Get("EnchantSuccess") + "\"", result);
			Assert.Contains("LB_EqItemName  label \"鉄の剣\"", result);
			string list = output.Substring(listShown);
			Assert.DoesNotContain("鋼の剣", list);
			Assert.Contains("LB_EqItemName  label \"鋼の鎧\"", list);
		}
	}

	// Item enchant answered with an error (packet 20's answer in the stand-in's enchant-refused answers): after the error box
	// the armour 2005, the material, stays in the list and the dark overlay (PN_Gradation) is not left on.
	[Fact]
	public void ItemEnchant_AnsweredWithAnError_KeepsTheMaterial()
	{
		Environment.SetEnvironmentVariable(WebServer.AccountSetting, "enchant-refused");
		using (GameServers servers = GameServers.Start())
		{
			Environment.SetEnvironmentVariable(WebServer.AccountSetting, null);
			string output = Run(servers,
				"send MainLobbyController OnClickItemMng\n#until ItemList\n" +
				"send \"" + ItemRow + "/EqItem4\" OnClick\n" +
				"send MainLobbyController OnClickItemEnchantMng\n#until ItemEnchantScreen\n" +
				"send \"" + EnchantRow + "/EqItem4\" OnClick\n" +
				"send MainLobbyController/UICamera/ItemEnchantUI OnClickNoticEnchant\n#until Box NoticeEnchant\n" +
				"send PopupMessageBox OnClick_Confirm\n#until Box SystemError\n" +
				"send PopupMessageBox OnClick_Confirm\n" +
				"show " + ItemEnchant + "\n");

			Assert.Equal("2005", Sent(servers, "20")["material_seq"]);
			string screen = output.Substring(output.LastIndexOf("> show"));
			Assert.Contains("EqItem4\n            SP_EqItem  sprite Item_Armor02\n            LB_EqItemName  label \"鋼の鎧\"", screen);
			Assert.DoesNotContain("PN_Gradation", screen);
		}
	}

	// Smelt: the smith (creature 19100) in the viewer, BT_Smelt's onClick asks, its confirm sends ItemSmelt with the item,
	// the smith's hammer blows (his clip's events) fill the options, and the result shows the answer's values.
	[Fact]
	public void ItemSmelt_SendsTheItem_AndTheSmithsBlowsShowTheResult()
	{
		using (GameServers servers = GameServers.Start())
		{
			string output = Run(servers,
				"send MainLobbyController OnClickItemMng\n#until ItemList\n" +
				"send \"" + ItemRow + "/EqItem3\" OnClick\n" +
				"send MainLobbyController OnClickItemSmeltMng\n#until SmeltScreen\n" +
				"send MainLobbyController/UICamera/ItemSmeltUI/Item_AnchorCenter/RootItemSmelt/PN_SmeltBody/BT_Smelt OnClick\n#until Box NoticeSmelt\n" +
				"send PopupMessageBox OnClick_Confirm\n#until Smelted\n" +
				"show PopupUI_ItemSmeltResult\n");

			Assert.Equal("2008", Sent(servers, "137")["item_seq"]);
			string result = output.Substring(output.LastIndexOf("> show"));
			Assert.Contains("LB_EqItemName  label \"勇者の剣\"", result);
			Assert.Contains("LB_StatusValue  label \"15\"", result);
		}
	}

	// Item divide (the breakdown): an item a hero wears shows ItemNotDivide; the chosen item taken off shows
	// NoSelectedMaterial; two items picked send BreakdownItem with both, and the hammers gained show.
	[Fact]
	public void ItemDivide_ChecksThenBreaksDownTwoItems_AndShowsTheHammers()
	{
		using (GameServers servers = GameServers.Start())
		{
			string output = Run(servers,
				"send MainLobbyController OnClickItemMng\n#until ItemList\n" +
				"send \"" + HeroRow + "/SP_Slot01\" OnClick\n" +
				"send MainLobbyController OnClickItemDivideMng\n#until Box ItemNotDivide\nsend PopupMessageBox OnClick_Confirm\n" +
				"send MainLobbyController/UICamera/ItemMngUI OnCloseItemPopup\n" +
				"send \"" + ItemRow + "/EqItem4\" OnClick\n" +
				"send MainLobbyController OnClickItemDivideMng\n#until ItemDivideScreen\n" +
				"send \"" + EnchantRow + "/EqItem3\" OnClick\n" +
				"send " + ItemEnchant + "/RootItemDivide/PN_DivideBody/BT_Divide OnClick\n#until Box NoSelectedMaterial\n" +
				"send PopupMessageBox OnClick_Confirm\n" +
				"send \"" + EnchantRow + "/EqItem3\" OnClick\n" +
				"send \"" + EnchantRow + "/EqItem1\" OnClick\n" +
				"send " + ItemEnchant + "/RootItemDivide/PN_DivideBody/BT_Divide OnClick\n#until Box NoticeItemDivide\n" +
				"send PopupMessageBox OnClick_Confirm\n#until BrokenDown\n" +
				"show PopupUI_ItemDivideResult\n");

			Dictionary<string, string> sent = Sent(servers, "139");
			Assert.Equal("2009", sent["item_seq1"]);
			Assert.Equal("2005", sent["item_seq2"]);
			Assert.Contains("LB_ResultHammerCount  label \"+1\"", output);
		}
	}

	// Evolution: an item under +7 shows ItemNotEvolution2; the +7 ring's BT_RandEvolution (its onClick in the view) sends
	// ItemEvolution with it, the effect (EffectData 7018) and the answer's new item in the result.
	[Fact]
	public void ItemEvolution_ChecksThenSendsTheItem_AndShowsTheNewItem()
	{
		using (GameServers servers = GameServers.Start())
		{
			string output = Run(servers,
				"send MainLobbyController OnClickItemMng\n#until ItemList\n" +
				"send \"" + ItemRow + "/EqItem4\" OnClick\n" +
				"send MainLobbyController OnClickItemEvolutionMng\n#until Box ItemNotEvolution2\nsend PopupMessageBox OnClick_Confirm\n" +
				"send \"" + ItemRow + "/EqItem2\" OnClick\n" +
				"send MainLobbyController OnClickItemEvolutionMng\n#until EvolutionScreen\n" +
				"send " + ItemEnchant + "/RootItemEvolution/PN_EvolutionBody/BT_RandEvolution OnClick\n#until Evolved\n" +
				"show " + ItemEnchant + "/RootItemEvolution/PN_EvolutionResult\n");

			Assert.Equal("2007", Sent(servers, "21")["item_seq"]);
			Assert.Contains("LB_EqItemName  label \"鋼の剣\"", output.Substring(output.LastIndexOf("> show")));
		}
	}
}
