using System;
using System.Collections.Generic;
using System.IO;
using GameServer;
using UnityEngine;
using Xunit;

// The lobby's screens run from the lobby as a user would (PlayerTests.RunBehindTheAppCheck): the shop and the gacha, the
// parties, the month event with its grow and cash plans, quests, messages, the daily check, the notices and the event
// code. Each sends its request with the user's choice (what the web server stand-in received) and shows what the game
// made of the answer.
public class LobbyScreenTests : PlayerFixture
{
	const string Shop = "MainLobbyController/UICamera/ShopUI/ShopAnchor_Center/";
	const string Gacha = "MainLobbyController/UICamera/GachaUI/GachaAnchor_Center/";
	const string Plan = "PopupUI_MonthEvent/Anchor_Center/PnGrowPlan/";
	const string Message = "PopupUI_MessageBox/Anchor_Center/PnRoot/PN_DragMessage/MessageGrid/MessageItem(Clone)";
	const string Formation = "MainLobbyController/UICamera/DeckMgrUI/Anchor_Center/Panel_DeckMgrUI/Panel_PartyFormation/Formation/Panel/";

	// The scripts' "#until" conditions: an object shown and the buttons answering (not during a screen's change), the
	// message box's text.
	static LobbyScreenTests()
	{
		foreach (string path in new[] { Shop + "PN_ShopList/ShopGrid/ShopItem(Clone)", Gacha + "PN_GachaList/GachaGrid/GachaItem(Clone)",
			"PopupMessageBox_TakeShop", "PopupUI_InputBox", "PopupUI_Achieve/Anchor_Center/PnRoot/PN_AchieveList/AchieveGrid/AchieveItem_0",
			"PopupMessageBox_QuestComplete", Plan + "PnCenter/Top/Items/UIGrowPlanItem00/SpComplete", Message, "PopupUI_MonthEvent",
			"PopupUI_Daily", "PopupUI_Notice", Formation + "Formation_3/HeroInfo" })
			PlayerTests.Until[path] = () => Hierarchy.Find(path) != null && !UIButton.DisableAll;
		PlayerTests.Until["BuyJewel"] = () => MessageBoxSays(string.Format(Localization.Get("BuyJewel"), 10));
		PlayerTests.Until["BuyKey"] = () => MessageBoxSays(string.Format(Localization.Get("BuyKey"), 5));
		PlayerTests.Until["SuccessNickName"] = () => MessageBoxSays(Localization.Get("SuccessNickName"));
		PlayerTests.Until["GrowPlanBought"] = () => MessageBoxSays(Localization.Get("GrowPlan") + Localization.Get("BuyItemSuccess"));
		PlayerTests.Until["TakeShopHero"] = () => Says("PopupMessageBox_TakeShop/Anchor_Center/ResultGet/PN_Hero3DView/HeroInfo/LB_HeroName", ResouceManager.instance.GetRes(9).Name);
		PlayerTests.Until["TakeItem"] = () => Says("PopupMessageBox_TakeItem/Anchor_Center/ResultGet/EqItem/LB_EqItemName", ResouceManager.instance.GetResItem(4).ItemName);
		PlayerTests.Until["Joined"] = () => Says(Formation + "Formation_1/HeroInfo/LB_HeroName", ResouceManager.instance.GetRes(3).Name);
		PlayerTests.Until["TakeHero"] = () => Says("PopupMessageBox_Take/Anchor_Center/ResultGet/PN_Hero3DView/LB_HeroName", ResouceManager.instance.GetRes(6).Name);
		PlayerTests.Until["Complete"] = () => MessageBoxSays(Localization.Get("Complete"));
		PlayerTests.Until["CouponComplete"] = () => MessageBoxSays(Localization.Get("CouponComplete"));
		PlayerTests.Until["HeartsTaken"] = () => Hierarchy.Find("PopupUI_MessageBox/Anchor_Center/PnRoot/ButtonTab02/SpNew") == null;
	}

	public LobbyScreenTests() : base("lobby-screen-tests")
	{
	}

	static string Product(Dictionary<string, string> form)
	{
		return form["product_index"];
	}

	// Each product shows its own result: the keys' count (the shop's key tab); in the gacha, the hero paid with gold in the
	// plain take box (Take) with the shop quest's reward, the item gacha's item, then (the account lacking the gold for a
	// second item) the hero paid with crystals in the summon room's take box (TakeShop; the hero tab's list made again from
	// its pool shows it first), after which the account lacks the crystals for the magic powder.
	[Fact]
	public void ShopAndGacha_EachProductShowsItsOwnResult_AndWhatTheAccountNoLongerAffordsIsRefused()
	{
		using (GameServers servers = GameServers.Start())
		{
			string output = PlayerTests.RunBehindTheAppCheck(servers,
				"send MainLobbyController OnClickShopUI\n" +
				"#until " + Shop + "PN_ShopList/ShopGrid/ShopItem(Clone)\n" +
				"send " + Shop + "PN_ShopList/ShopGrid/ShopItem(Clone)/BtBuy OnClick\n" +
				"send PopupMessageBox_WithImage OnClick_Confirm\n" +
				"#until BuyKey\n" +
				"send PopupMessageBox OnClick_Confirm\n" +
				"send MainLobbyController ReturnLobby\n" +
				"wait 1\n" +
				"send MainLobbyController OnClickGachaUI\n" +
				"#until " + Gacha + "PN_GachaList/GachaGrid/GachaItem(Clone)\n" +
				"send " + Gacha + "PN_GachaList/GachaGrid/GachaItem(Clone)/BtOpen OnClick\n" +
				"send PopupMessageBox_WithImage OnClick_Confirm\n" +
				"#until TakeHero\n" +
				"show PopupMessageBox_QuestComplete\n" +
				"send PopupMessageBox_QuestComplete OnClose\n" +
				"send PopupMessageBox_Take OnClose\n" +
				"send " + Gacha + "PN_GachaListBG/ButtonTabShop/TabItem OnClick\n" +
				"send " + Gacha + "PN_GachaList/GachaGrid/GachaItem(Clone)/BtOpen OnClick\n" +
				"send PopupMessageBox_WithImage OnClick_Confirm\n" +
				"#until TakeItem\n" +
				"send PopupMessageBox_TakeItem OnClose\n" +
				"send " + Gacha + "PN_GachaList/GachaGrid/GachaItem(Clone)/BtOpen OnClick\n" +
				"show PopupMessageBox\n" +
				"send PopupMessageBox OnClick_Cancel\n" +
				"send " + Gacha + "PN_GachaListBG/ButtonTabShop/TabHero OnClick\n" +
				"send " + Gacha + "PN_GachaList/GachaGrid/GachaItem(Clone)/BtOpen OnClick\n" +
				"send PopupMessageBox_WithImage OnClick_Confirm\n" +
				"#until PopupMessageBox_TakeShop\n" +
				"send PopupMessageBox_TakeShop OnClose\n" +
				"#until TakeShopHero\n" +
				"send PopupMessageBox_TakeShop OnClose\n" +
				"send MainLobbyController ReturnLobby\n" +
				"wait 1\n" +
				"send MainLobbyController OnClickShopUI\n" +
				"#until " + Shop + "PN_ShopList/ShopGrid/ShopItem(Clone)\n" +
				"send " + Shop + "PN_ShopListBG/ButtonTabShop/TabJewel OnClick\n" +
				"send " + Shop + "PN_ShopList/ShopGrid/ShopItem(Clone)/BtBuy OnClick\n" +
				"show PopupMessageBox\n" +
				"show MainLobbyController/UICamera/TopUserInfoUI/Bt_Key\n");

			Assert.Equal(new[] { "2", "7", "8", "4" }, Sent(servers.Web.Received, "77").ConvertAll(Product));
			Assert.Contains("Bt_Key\n  Label_Count  label \"25/30\"", output);
			Assert.Contains("LbGiftCount  label \"" + Localization.Get("Gold") + "\\n1000\"", output);
			Assert.Contains("Label_Desc  label \"" + Localization.Get("ErrorLowGold") + "\"", output);
			Assert.Contains("Label_Desc  label \"" + Localization.Get("ErrorLowJewel") + "\"", output);
		}
	}

	// The nickname change asks for the new name: an empty one is refused by the game's check, a typed one goes with ShopBuy,
	// whose answer (type 7) renames the account: the options' game info shows the new name beside the account's level and ID.
	[Fact]
	public void ShopNicknameChange_RefusesAnEmptyName_AndRenamesTheAccountToTheTypedOne()
	{
		using (GameServers servers = GameServers.Start())
		{
			string buy = "send " + Shop + "PN_ShopList/ShopGrid/ShopItem(Clone)/BtBuy OnClick\nsend PopupMessageBox_WithImage OnClick_Confirm\n";
			string output = PlayerTests.RunBehindTheAppCheck(servers,
				"send MainLobbyController OnClickShopUI\n" +
				"#until " + Shop + "PN_ShopList/ShopGrid/ShopItem(Clone)\n" +
				"send " + Shop + "PN_ShopListBG/ButtonTabShop/TabItem OnClick\n" +
				buy +
				"send PopupUI_InputBox OnClickConfirm\n" +
				"show PopupMessageBox\n" +
				"send PopupMessageBox OnClick_Confirm\n" +
				buy +
				"type PopupUI_InputBox/Anchor_Center/PN_InputBox/InputBox \"Knight77\"\n" +
				"send PopupUI_InputBox OnClickConfirm\n" +
				"#until SuccessNickName\n" +
				"send PopupMessageBox OnClick_Confirm\n" +
				"send MainLobbyController OnClickConfiguration\n" +
				"send PopupUI_Configuration OnClick_Tab3\n" +
				"show PopupUI_Configuration/Anchor_Center/Panel_Root/Center/GameInfo\n");

			Assert.Contains("Label_Desc  label \"" + Localization.Get("ExistNickName") + "\"", output);
			Dictionary<string, string> sent = Assert.Single(Sent(servers.Web.Received, "77"));
			Assert.Equal("5", sent["product_index"]);
			Assert.Equal("Knight77", sent["nickname"]);
			Assert.Contains("Label_NickName  label \"" + string.Format(Localization.Get("Config_NickName"), "Knight77") + "\"", output);
			Assert.Matches("Label_AccountLevel  label \"[^\"]*10", output);
			Assert.Matches("Line2\n *Label  label \"[^\"]*0200001", output);
		}
	}

	// A hero of the first party joined to the second one (25, party 1) shows in the second party's formation.
	[Fact]
	public void Parties_AHeroJoinedToTheSecondPartyShowsInItsFormation()
	{
		using (GameServers servers = GameServers.Start())
		{
			string deck = "MainLobbyController/UICamera/DeckMgrUI";
			string output = PlayerTests.RunBehindTheAppCheck(servers,
				"send MainLobbyController ButtonClick_Hero\n" +
				"#until " + Formation + "Formation_3/HeroInfo\n" +
				"send " + deck + " OnClick_Formation3\n" +
				"send HeroWindow OnClick_ChangeFormation\n" +
				"send " + deck + " OnClick_Party2\n" +
				"send " + deck + " OnClick_Formation1\n" +
				"#until Joined\n" +
				"show " + Formation + "Formation_1\n");

			Dictionary<string, string> sent = Assert.Single(Sent(servers.Web.Received, "25"));
			Assert.Equal("1003", sent["hero_seq"]);
			Assert.Equal("1", sent["party"]);
			Assert.Contains("LB_HeroName  label \"" + ResouceManager.instance.GetRes(3).Name + "\"", output);
		}
	}

	// The month event opens at the lobby's start on this month's days; its cash plan tab takes the first reward (165);
	// the grow plan is bought (162, recv 0: VIP 1 and 1000 crystals), then takes the level 5 and level 10 rewards; its
	// deny-today, checked, is saved by its confirm.
	[Fact]
	public void MonthEvent_ShowsTheMonth_AndItsCashPlanAndTheBoughtGrowPlanTakeTheChosenRewards()
	{
		using (GameServers servers = GameServers.Start())
		{
			string output = PlayerTests.RunBehindTheAppCheck(servers,
				"#until PopupUI_MonthEvent\n" +
				"show PopupUI_MonthEvent/Anchor_Center/PnMonthEventBox/LeftParent/PnMonth/GridsParent\n" +
				"send PopupUI_MonthEvent/Anchor_Center/PnMain/LeftButtons/BtDenyToday OnClick\n" +
				"show PopupUI_MonthEvent/Anchor_Center/PnMain/LeftButtons\n" +
				"send PopupUI_MonthEvent/Anchor_Center/PnMain/Tabs/Bt02 OnClick\n" +
				"send " + Plan + "PnCenter/Top/Items/UIGrowPlanItem00/Button OnClick\n" +
				"send PopupMessageBox OnClick_Confirm\n" +
				"#until " + Plan + "PnCenter/Top/Items/UIGrowPlanItem00/SpComplete\n" +
				"show " + Plan + "PnCenter/Top/Progress\n" +
				"send " + Plan + "BtGrowPlan OnClick\n" +
				"send " + Plan + "GrowInfos/BtBuy OnClick\n" +
				"send PopupMessageBox OnClick_Confirm\n" +
				"#until GrowPlanBought\n" +
				"send PopupMessageBox OnClick_Confirm\n" +
				"send " + Plan + "PnCenter/Top/Items/UIGrowPlanItem00/Button OnClick\n" +
				"#until BuyJewel\n" +
				"send PopupMessageBox OnClick_Confirm\n" +
				"send " + Plan + "PnCenter/Top/Items/UIGrowPlanItem01/Button OnClick\n" +
				"#until BuyJewel\n" +
				"show " + Plan + "PnCenter/Top/Progress\n" +
				"send PopupUI_MonthEvent OnClickConfirm\n");

			Assert.Contains("BtDenyToday  sprite check\n", output);
			Assert.Equal(9999, PlayerPrefs.GetInt("Notice11"));
			DateTime month = Singleton<AccountInfo>.instance.serverTime;
			Assert.Contains("Label  label \"" + DateTime.DaysInMonth(month.Year, month.Month) + "\"", output);
			Assert.Contains("Lb04  label \"1,000\"", output);
			Assert.Single(Sent(servers.Web.Received, "165"));
			Assert.Equal(new[] { "0", "5", "10" }, Sent(servers.Web.Received, "162").ConvertAll(f => f["recv"]));
			Assert.Contains("Lb02  label \"LV10\"", output);
		}
	}

	// The quest list has a quest on each tab; a message taken (the first of two) leaves the list and completes the event
	// quest, whose box gives its reward.
	[Fact]
	public void Quests_ListEachTab_AndAMessageTakenGivesTheEventQuestsReward()
	{
		using (GameServers servers = GameServers.Start())
		{
			string item = "PopupUI_Achieve/Anchor_Center/PnRoot/PN_AchieveList/AchieveGrid/AchieveItem_0";
			string output = PlayerTests.RunBehindTheAppCheck(servers,
				"send MainLobbyController OnClickAchieveBox\n" +
				"#until " + item + "\n" +
				"send PopupUI_Achieve/Anchor_Center/PnRoot/AchieveTabs/TabDay OnClick\n" +
				"show " + item + "/LB_AchieveDesc\n" +
				"send PopupUI_Achieve/Anchor_Center/PnRoot/AchieveTabs/TabWeek OnClick\n" +
				"show " + item + "/LB_AchieveDesc\n" +
				"send PopupUI_Achieve/Anchor_Center/PnRoot/AchieveTabs/TabEvent OnClick\n" +
				"show " + item + "/LB_AchieveDesc\n" +
				"send PopupUI_Achieve OnCloseAchieve\n" +
				"send MainLobbyController OnClickMessageBox\n" +
				"#until " + Message + "\n" +
				"send \"" + Message + "/BtTake\" OnClick\n" +
				"#until PopupMessageBox_QuestComplete\n" +
				"show PopupMessageBox_QuestComplete\n" +
				"show PopupUI_MessageBox/Anchor_Center/PnRoot/PN_DragMessage/MessageGrid\n");

			Assert.Contains("LB_AchieveDesc  label \"友達にハートを3回送る\"", output);
			Assert.Contains("LB_AchieveDesc  label \"ショップで5回購入する\"", output);
			Assert.Contains("LB_AchieveDesc  label \"メッセージを1回受け取る\"", output);
			Assert.Contains("LbGiftCount  label \"" + Localization.Get("Gold") + "\\n500\"", output);
			Assert.Single(Sent(servers.Web.Received, "71"));
			Assert.Equal(2, output.Substring(output.LastIndexOf("> show ")).Split("MessageItem(Clone)").Length);
		}
	}

	// The heart tab lists the two heart messages with the time left to take them (the answer's receive time, ahead of the
	// server's); its take-all sends the hearts' request (76, type 1) and empties the list.
	[Fact]
	public void Messages_HeartTabsTakeAll_EmptiesTheHeartList()
	{
		using (GameServers servers = GameServers.Start())
		{
			string grid = "PopupUI_MessageBox/Anchor_Center/PnRoot/PN_DragMessage/MessageGrid";
			string output = PlayerTests.RunBehindTheAppCheck(servers,
				"send MainLobbyController OnClickMessageBox\n" +
				"#until " + Message + "\n" +
				"send PopupUI_MessageBox OnClickHeartBox\n" +
				"show " + grid + "\n" +
				"send PopupUI_MessageBox OnClickTakeAll\n" +
				"#until HeartsTaken\n" +
				"show " + grid + "\n");

			Assert.Contains("LB_Message  label \"Friend1さんからハートが届きました。\"", output);
			Assert.Contains("LB_Message  label \"Friend2さんからハートが届きました。\"", output);
			Assert.Contains("LB_MessageTime  label \"", output);
			Assert.DoesNotContain("LB_MessageTime  label \"-", output);
			Assert.Equal("1", Assert.Single(Sent(servers.Web.Received, "76"))["all_type"]);
			Assert.DoesNotContain("MessageItem", output.Substring(output.LastIndexOf("> show ")));
		}
	}

	// The daily check opened at the lobby's start ticks only the days taken (the answer's day count).
	[Fact]
	public void DailyCheck_TicksOnlyTheDaysTaken()
	{
		using (GameServers servers = GameServers.Start())
		{
			string output = PlayerTests.RunBehindTheAppCheck(servers, "#until PopupUI_Daily\nshow PopupUI_Daily\n");

			Assert.Contains("DailyItem24", output);
			Assert.Equal(2, output.Split("SP_DailyCheck").Length);
			Assert.Contains("DailyItem01\n              SP_DailyCheck\n", output);
		}
	}

	// The sign-in answer's notices open at the lobby's start, one after the other; its event url made the title show the
	// promotion, whose picture came and is kept on the device; the new guest's auth id is remembered.
	[Fact]
	public void NoticesAndPromotion_ShowTheSignInAnswers_AndTheGuestIsRemembered()
	{
		StringWriter log = new StringWriter();
		TextWriter error = Console.Error;
		Console.SetError(TextWriter.Synchronized(log));
		try
		{
			using (GameServers servers = GameServers.Start())
			{
				string output = PlayerTests.RunBehindTheAppCheck(servers,
					"#until PopupUI_Notice\n" +
					"show PopupUI_Notice\n" +
					"send PopupUI_Notice OnClickConfirm\n" +
					"show PopupUI_Notice\n");

				Assert.Contains("Lb_NoticeBody  label \"新しい英雄ガチャが始まりました。\"", output);
				Assert.Contains("Lb_NoticeBody  label \"メンテナンスのお知らせ: 12月15日 4:00～6:00\"", output);
				Assert.DoesNotContain("DownloadTexture failed", log.ToString());
				Assert.Single(Directory.GetFiles(Path.Combine(Application.persistentDataPath, DownloadTextureManager.CacheFolder)));
				Assert.Equal("200001", EncryptedPlayerPrefs.GetString("LocalGuestUserKey"));
			}
		}
		finally
		{
			Console.SetError(error);
		}
	}

	// The event code in the options: an empty one sends nothing; a typed one, submitted into the box (OnSubmitInput), is
	// registered (129).
	[Fact]
	public void EventCode_EmptySendsNothing_AndATypedOneIsRegistered()
	{
		using (GameServers servers = GameServers.Start())
		{
			string box = "PopupMessageBox_EventInput/Anchor_Center/Panel/Foreground/InputBox";
			string output = PlayerTests.RunBehindTheAppCheck(servers,
				"send MainLobbyController OnClickConfiguration\n" +
				"send PopupUI_Configuration OnClick_Tab3\n" +
				"send PopupUI_Configuration OnClick_Event\n" +
				"send PopupMessageBox_EventInput OnConfirm\n" +
				"type " + box + " \"EVENTNICK1\"\n" +
				"send PopupMessageBox_EventInput OnConfirm\n" +
				"#until Complete\n" +
				"show PopupMessageBox\n");

			Assert.Equal("EVENTNICK1", Assert.Single(Sent(servers.Web.Received, "129"))["event_id"]);
			Assert.Contains("Label_Desc  label \"" + Localization.Get("Complete") + "\"", output);
		}
	}

	// The coupon in the options: a typed 12-character one goes (109) in three dashed groups of four, without a dash after
	// the last.
	[Fact]
	public void Coupon_ATypedOneGoesInDashedGroupsOfFour()
	{
		using (GameServers servers = GameServers.Start())
		{
			PlayerTests.RunBehindTheAppCheck(servers,
				"send MainLobbyController OnClickConfiguration\n" +
				"send PopupUI_Configuration OnClick_Tab3\n" +
				"send PopupUI_Configuration OnClick_Coupon\n" +
				"type PopupMessageBox_Coupon/Anchor_Center/Panel/Foreground/InputBox \"ABCDEFGHIJKL\"\n" +
				"send PopupMessageBox_Coupon OnConfirm\n" +
				"#until CouponComplete\n");

			Assert.Equal("ABCD-EFGH-IJKL", Assert.Single(Sent(servers.Web.Received, "109"))["coupon_seq"]);
		}
	}
}
