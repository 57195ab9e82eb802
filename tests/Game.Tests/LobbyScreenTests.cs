using System;
using System.Collections.Generic;
using System.IO;
using GameServer;
using UnityEngine;
using Xunit;

// The lobby's screens run from the lobby as a user would (PlayerTests.RunBehindTheAppCheck): the shop and the gacha, the
// month event with its grow and cash plans, quests, messages, the daily check, the notices and the event code. Each sends
// its request with the user's choice (what the web server stand-in received) and shows what the game made of the answer.
public class LobbyScreenTests : PlayerFixture
{
	const string Shop = "MainLobbyController/UICamera/ShopUI/ShopAnchor_Center/";
	const string Gacha = "MainLobbyController/UICamera/GachaUI/GachaAnchor_Center/";
	const string Plan = "PopupUI_MonthEvent/Anchor_Center/PnGrowPlan/";
	const string Message = "PopupUI_MessageBox/Anchor_Center/PnRoot/PN_DragMessage/MessageGrid/MessageItem(Clone)";

	// The scripts' "#until" conditions: an object shown and the buttons answering (not during a screen's change), the
	// message box's text.
	static LobbyScreenTests()
	{
		foreach (string path in new[] { Shop + "PN_ShopList/ShopGrid/ShopItem(Clone)", Gacha + "PN_GachaList/GachaGrid/GachaItem(Clone)",
			"PopupMessageBox_Take", "PopupUI_InputBox", "PopupUI_Achieve/Anchor_Center/PnRoot/PN_AchieveList/AchieveGrid/AchieveItem_0",
			"PopupMessageBox_QuestComplete", Plan + "PnCenter/Top/Items/UIGrowPlanItem00/SpComplete", Message, "PopupUI_MonthEvent",
			"PopupUI_Daily", "PopupUI_Notice" })
			PlayerTests.Until[path] = () => Hierarchy.Find(path) != null && !UIButton.DisableAll;
		PlayerTests.Until["BuyJewel"] = () => MessageBoxSays(string.Format(Localization.Get("BuyJewel"), 10));
		PlayerTests.Until["Complete"] = () => MessageBoxSays(Localization.Get("Complete"));
		PlayerTests.Until["HeartsTaken"] = () => Hierarchy.Find("PopupUI_MessageBox/Anchor_Center/PnRoot/ButtonTab02/SpNew") == null;
	}

	public LobbyScreenTests() : base("lobby-screen-tests")
	{
	}

	static string Product(Dictionary<string, string> form)
	{
		return form["product_index"];
	}

	// A product bought on the shop's key tab and one in the gacha: ShopBuy (77) with each product, the take box with the
	// answer's hero; the magic powder (1000 crystals) and the item gacha (200000 gold) are more than the account has.
	[Fact]
	public void ShopAndGacha_BuyTheChosenProducts_AndRefuseWhatTheAccountCannotAfford()
	{
		using (GameServers servers = GameServers.Start())
		{
			string output = PlayerTests.RunBehindTheAppCheck(servers,
				"send MainLobbyController OnClickShopUI\n" +
				"#until " + Shop + "PN_ShopList/ShopGrid/ShopItem(Clone)\n" +
				"send " + Shop + "PN_ShopList/ShopGrid/ShopItem(Clone)/BtBuy OnClick\n" +
				"send PopupMessageBox_WithImage OnClick_Confirm\n" +
				"#until PopupMessageBox_Take\n" +
				"show PopupMessageBox_Take\n" +
				"send PopupMessageBox_QuestComplete OnClose\n" +
				"send PopupMessageBox_Take OnClose\n" +
				"send " + Shop + "PN_ShopListBG/ButtonTabShop/TabJewel OnClick\n" +
				"send " + Shop + "PN_ShopList/ShopGrid/ShopItem(Clone)/BtBuy OnClick\n" +
				"show PopupMessageBox\n" +
				"send PopupMessageBox OnClick_Cancel\n" +
				"send MainLobbyController ReturnLobby\n" +
				"wait 1\n" +
				"send MainLobbyController OnClickGachaUI\n" +
				"#until " + Gacha + "PN_GachaList/GachaGrid/GachaItem(Clone)\n" +
				"send " + Gacha + "PN_GachaList/GachaGrid/GachaItem(Clone)/BtOpen OnClick\n" +
				"send PopupMessageBox_WithImage OnClick_Confirm\n" +
				"#until PopupMessageBox_Take\n" +
				"send PopupMessageBox_QuestComplete OnClose\n" +
				"send PopupMessageBox_Take OnClose\n" +
				"send " + Gacha + "PN_GachaListBG/ButtonTabShop/TabItem OnClick\n" +
				"send " + Gacha + "PN_GachaList/GachaGrid/GachaItem(Clone)/BtOpen OnClick\n" +
				"show PopupMessageBox\n");

			List<Dictionary<string, string>> buys = Sent(servers.Web.Received, "77");
			Assert.Equal(new[] { "2", "7" }, buys.ConvertAll(Product));
			Assert.Contains("LB_HeroName  label \"" + ResouceManager.instance.GetRes(6).Name + "\"", output);
			Assert.Contains("Label_Desc  label \"" + Localization.Get("ErrorLowJewel") + "\"", output);
			Assert.Contains("Label_Desc  label \"" + Localization.Get("ErrorLowGold") + "\"", output);
		}
	}

	// The nickname change asks for the new name: an empty one is refused by the game's check, a typed one goes with ShopBuy.
	[Fact]
	public void ShopNicknameChange_RefusesAnEmptyName_AndSendsTheTypedOne()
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
				"type PopupUI_InputBox/Anchor_Center/PN_InputBox/InputBox \"NewHero\"\n" +
				"send PopupUI_InputBox OnClickConfirm\n" +
				"#until PopupMessageBox_Take\n");

			Assert.Contains("Label_Desc  label \"" + Localization.Get("ExistNickName") + "\"", output);
			Dictionary<string, string> sent = Assert.Single(Sent(servers.Web.Received, "77"));
			Assert.Equal("5", sent["product_index"]);
			Assert.Equal("NewHero", sent["nickname"]);
		}
	}

	// The month event opens at the lobby's start on this month's days; its cash plan tab takes the first reward (165),
	// its grow plan the level 5 and level 10 rewards (162, each level sent); its deny-today, checked, is saved by its confirm.
	[Fact]
	public void MonthEvent_ShowsTheMonth_AndItsCashAndGrowPlansTakeTheChosenRewards()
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
			Assert.Equal(new[] { "5", "10" }, Sent(servers.Web.Received, "162").ConvertAll(f => f["recv"]));
			Assert.Contains("Lb02  label \"LV10\"", output);
		}
	}

	// The quest list has a quest on each tab; a message taken completes the event quest, whose box gives its reward.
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
				"show PopupMessageBox_QuestComplete\n");

			Assert.Contains("LB_AchieveDesc  label \"友達にハートを3回送る\"", output);
			Assert.Contains("LB_AchieveDesc  label \"ショップで5回購入する\"", output);
			Assert.Contains("LB_AchieveDesc  label \"メッセージを1回受け取る\"", output);
			Assert.Contains("LbGiftCount  label \"" + Localization.Get("Gold") + "\\n500\"", output);
		}
	}

	// The heart tab lists the heart message; its take-all sends the hearts' request (76, type 1) and empties the list.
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
	// promotion (its image asked for); the new guest's auth id is remembered.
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
				Assert.Contains("/event.png", log.ToString());
				Assert.Equal("200001", EncryptedPlayerPrefs.GetString("LocalGuestUserKey"));
			}
		}
		finally
		{
			Console.SetError(error);
		}
	}

	// The options' game info (the account's level, nickname and ID), then the event code: an empty one sends nothing; a
	// typed one, submitted into the box (OnSubmitInput), is registered (129).
	[Fact]
	public void EventCode_EmptySendsNothing_AndATypedOneIsRegistered()
	{
		using (GameServers servers = GameServers.Start())
		{
			string box = "PopupMessageBox_EventInput/Anchor_Center/Panel/Foreground/InputBox";
			string output = PlayerTests.RunBehindTheAppCheck(servers,
				"send MainLobbyController OnClickConfiguration\n" +
				"send PopupUI_Configuration OnClick_Tab3\n" +
				"show PopupUI_Configuration/Anchor_Center/Panel_Root/Center/GameInfo\n" +
				"send PopupUI_Configuration OnClick_Event\n" +
				"send PopupMessageBox_EventInput OnConfirm\n" +
				"type " + box + " \"EVENTNICK1\"\n" +
				"send PopupMessageBox_EventInput OnConfirm\n" +
				"#until Complete\n" +
				"show PopupMessageBox\n");

			Assert.Matches("Label_AccountLevel  label \"[^\"]*10", output);
			Assert.Matches("Label_NickName  label \"[^\"]*Tester", output);
			Assert.Matches("Line2\n *Label  label \"[^\"]*0200001", output);
			Assert.Equal("EVENTNICK1", Assert.Single(Sent(servers.Web.Received, "129"))["event_id"]);
			Assert.Contains("Label_Desc  label \"" + Localization.Get("Complete") + "\"", output);
		}
	}
}
