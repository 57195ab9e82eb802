using System;
using System.Collections.Generic;
using System.IO;
using GameServer;
using UnityEngine;
using Xunit;
using static Frames;

// Platform services behind the game's handlers: a purchase through the shop's recharge row (ShopItemRecharge: the
// billing state, then InAppBillingHandler_IAB against the store stand-in and WebProtocol_PurchaseCrystal_IAB to the
// GameServer stand-in), and the Facebook and Twitter logins through FacebookHandler and TwitterHandler.
public class PlatformTests : IDisposable
{
	WebServer server;
	string dataPath;
	readonly string previousPatchUrl = VersionChecker.PatchUrl;

	public PlatformTests()
	{
		PlayerLoop.Reset();
		StartServer(null);
		AccountInfo.UniqueIdentifier = "1000";
		AccountInfo.AuthType = AccountInfo.EAuthType.Guest;
	}

	public void Dispose()
	{
		GoogleIAB.AnswerPaidForTest(false);
		ResouceManager.ForceDelete();
		AssetBundleManager.instance.Clear();
		server.Dispose();
		WebProtocol.url2 = string.Empty;
		VersionChecker.PatchUrl = previousPatchUrl;
		AccountInfo.UniqueIdentifier = string.Empty;
		PlayerLoop.Reset();
		if (dataPath != null)
			Directory.Delete(dataPath, true);
	}

	void StartServer(string data)
	{
		server = new WebServer(FreePort(), data);
		server.Start();
		WebProtocol.url2 = server.WebUrl;
	}

	// The purchase protocol (packet 95) answered with the given result code.
	void StartServerAnsweringPurchase(int resultCode)
	{
		server.Dispose();
		dataPath = Path.Combine(Path.GetTempPath(), "platform-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		foreach (string file in Directory.GetFiles(server.DataPath))
			File.Copy(file, Path.Combine(dataPath, Path.GetFileName(file)));
		File.WriteAllText(Path.Combine(dataPath, "95.json"), "{\"result\":" + resultCode + "}");
		StartServer(dataPath);
	}

	static string Gem { get { return Singleton<AccountInfo>.instance.Account.Gem; } }

	static int StoreInventoryCount()
	{
		int count = -1;
		GoogleIAB.QueryInventory(list => count = list.Count);
		return count;
	}

	// A recharge row of the shop, made as PopupUI_Recharge makes it, showing a package sold for cash; the player
	// presses its buy button and confirms the box that asks.
	ResShop BuyInTheShop()
	{
		LoadTables(server);                                  // the tables: the shop looks its item up

		ResShop package = new ResShop();
		package.Index = 1601;
		package.Name = "Package";
		package.CashType = ResShop.ECashType.Cash;
		package.BuyType = ResShop.EBuyType.Package;
		package.Price = 1000;
		package.bIsSell = true;
		package.bCanBuy = true;

		GameObject row = UnityEngine.Object.Instantiate(Resources.Load("Prefabs/UI/ShopItemRecharge"), Vector3.zero, Quaternion.identity) as GameObject;
		ShopItemRecharge recharge = row.GetComponent<ShopItemRecharge>();
		recharge.Init();
		recharge.SetShopItemInfo(package);

		recharge.OnClickBuy();
		Singleton_PrefabUI<PopupMessageBox_WithImage>.instance.OnClick_Confirm();
		return package;
	}

	[Fact]
	public void PurchaseTheStoreLeavesUnpaidEndsUnpaidWithTheBillingMessage()
	{
		Singleton<AccountInfo>.instance.Account.Gem = "100";
		ResShop package = BuyInTheShop();

		RunUntil(() => MessageBox.gameObject.activeSelf);
		Assert.Equal(Localization.Get("CantUseBillingServer"), MessageText);
		Assert.True(package.bCanBuy);                        // a bought package is sold once
		Assert.Equal("100", Gem);
		Assert.False(Singleton_PrefabUI<WaitingIndicator>.instance.gameObject.activeSelf);
		Assert.Equal(0, StoreInventoryCount());
	}

	[Fact]
	public void PurchasePaidInTheStoreTakesTheServersCrystalsAndIsConsumed()
	{
		GoogleIAB.AnswerPaidForTest(true);
		Singleton<AccountInfo>.instance.Account.Gem = "100";
		ResShop package = BuyInTheShop();

		RunUntil(() => !package.bCanBuy);
		Assert.Equal("600", Gem);                            // 95.json's crystal
		Assert.False(MessageBox.gameObject.activeSelf);
		Assert.Equal(0, StoreInventoryCount());
	}

	[Fact]
	public void PaidPurchaseTheServerRefusesStaysInTheStoreAndIsSentAgainAfterLogin()
	{
		GoogleIAB.AnswerPaidForTest(true);
		StartServerAnsweringPurchase(1205);
		Singleton<AccountInfo>.instance.Account.Gem = "100";
		ResShop package = BuyInTheShop();

		RunUntil(() => MessageBox.gameObject.activeSelf);
		Assert.Equal(string.Format(Localization.Get("SystemError"), 1205), MessageText);
		Assert.True(package.bCanBuy);
		Assert.Equal("100", Gem);
		Assert.Equal(1, StoreInventoryCount());              // not consumed

		MessageBox.OnClick_Confirm();
		server.Dispose();
		StartServer(null);
		bool? sent = null;
		Singleton<InAppBillingHandler_IAB>.instance.TryCheckPurchases(r => sent = r);   // as TitleController after login

		RunUntil(() => sent != null);
		Assert.True(sent.Value);
		Assert.Equal("600", Gem);
		Assert.Equal(0, StoreInventoryCount());
	}

	[Fact]
	public void FacebookLoginEndsNotLoggedInWithNoFriends()
	{
		GameObject title = new GameObject("TitleController");
		FacebookTarget target = title.AddComponent<FacebookTarget>();
		Singleton<FacebookHandler>.instance.Target = title;

		Singleton<FacebookHandler>.instance.InitSDK();       // TitleController's login with the SDK not started yet
		Assert.True(FB.IsInitialized);
		Singleton<FacebookHandler>.instance.CallFBLogin(false);   // and once it is

		Assert.Equal(new List<bool> { false, false }, target.Logins);
		Assert.False(FB.IsLoggedIn);
		Assert.Equal(AccountInfo.EAuthType.Guest, AccountInfo.AuthType);
		Assert.Equal("1000", AccountInfo.UniqueIdentifier);
		Assert.False(Singleton_PrefabUI<WaitingIndicator>.instance.gameObject.activeSelf);

		Singleton<FacebookHandler>.instance.GetAppFriendList();
		Assert.Equal(1, target.FriendLoads);
		Assert.Empty(Singleton<FacebookHandler>.instance.FBAppFriends);
		Assert.Empty(Singleton<FacebookHandler>.instance.FBInvitableFriends);
	}

	// The title's Twitter button (TwitterHandler.Login) and the options' link (CallTWLogin): the activity signs nobody
	// in and answers with its failed login, which the handler hands on to its Target as LoginCallback(false).
	[Fact]
	public void TwitterLoginEndsOnTheFailedLoginPath()
	{
		GameObject title = new GameObject("TitleController");
		FacebookTarget target = title.AddComponent<FacebookTarget>();
		Singleton<TwitterHandler>.instance.Target = title;

		Singleton<TwitterHandler>.instance.Login();
		Singleton<TwitterHandler>.instance.CallTWLogin(true);

		Assert.Equal(new List<bool> { false, false }, target.Logins);
		Assert.False(Singleton<TwitterHandler>.instance.IsLogined);
		Assert.Equal(AccountInfo.EAuthType.Guest, AccountInfo.AuthType);
		Assert.False(Singleton_PrefabUI<WaitingIndicator>.instance.gameObject.activeSelf);
	}
}

// What FacebookHandler and TwitterHandler tell their Target, as TitleController hears it.
public class FacebookTarget : MonoBehaviour
{
	public List<bool> Logins = new List<bool>();
	public int FriendLoads;

	void LoginCallback(bool bResult) { Logins.Add(bResult); }
	void SuccessLoadFacebookFriend() { FriendLoads++; }
}
