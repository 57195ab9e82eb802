using System;
using UnityEngine;
using Xunit;

// The account model (AccountInfo and its data classes), called the way the protocols and screens call it.
public class AccountModelTests : IDisposable
{
	AccountInfo account;

	public AccountModelTests()
	{
		AccountInfo.ForceDelete();
		account = new GameObject("AccountInfo").AddComponent<AccountInfo>();
		account.Clear();
		account.ResetDeckInfo();
	}

	public void Dispose()
	{
		AccountInfo.ForceDelete();
	}

	HeroInfo Hero(string uid)
	{
		HeroInfo h = new HeroInfo();
		h.UID = uid;
		h.ResID = 10001;
		return h;
	}

	// Deleting (selling, smelting) an item takes it off the hero who wears it, and only that slot.
	[Fact]
	public void DeletingEquipment_TakesItOffTheHeroWearingIt()
	{
		HeroInfo h = Hero("h1");
		h.WeaponID = "w1";
		h.ArmorID = "a1";
		account.AddHero(h);

		EquipmentInfo weapon = new EquipmentInfo();
		weapon.UID = "w1";
		EquipmentInfo loose = new EquipmentInfo();
		loose.UID = "x1";
		account.AddEquipment(weapon);
		account.AddEquipment(loose);

		Assert.Same(h, account.GetHeroInfoByEquipment("w1"));
		Assert.Null(account.GetHeroInfoByEquipment("x1"));
		Assert.Equal(1, account.EquipmentCount_InInventory);

		Assert.True(account.DeleteEquipment("w1"));
		Assert.Equal(string.Empty, h.WeaponID);
		Assert.Equal("a1", h.ArmorID);
		Assert.Null(account.GetEquipment("w1"));
		Assert.Null(account.GetHeroInfoByEquipment("w1"));
	}

	// DeckManager's swap without a server: the hero dropped on an occupied slot trades places with it.
	[Fact]
	public void ReplaceDeckInfo_SwapsTwoHeroesOfAParty()
	{
		account.AddHero(Hero("a"));
		account.AddHero(Hero("b"));
		account.SetDeckInfo(1, 0, "a");
		account.SetDeckInfo(1, 2, "b");

		account.ReplaceDeckInfo(1, 2, "a");

		Assert.Equal("b", account.GetHero(1, 0).UID);
		Assert.Equal("a", account.GetHero(1, 2).UID);
		Assert.Equal(2, account.GetSlotInDeck(1, "a"));
		Assert.Equal(-1, account.IsExistHeroInDeck(0, "a"));
	}

	// The arena party holds seven heroes; a hero joining a slot leaves the slot it held.
	[Fact]
	public void ArenaParty_HoldsSevenHeroes_AndAHeroMovesRatherThanDoubles()
	{
		int arena = (int)AccountInfo.EPartyIndex.Arena;
		account.AddHero(Hero("c"));
		Assert.False(account.GetDeckInfo(arena).IsValid());

		account.SetDeckInfo(arena, 0, "c");
		account.SetDeckInfo(arena, 6, "c");

		Assert.Equal(7, account.GetDeckInfo(arena).Length);
		Assert.Null(account.GetHero(arena, 0));
		Assert.Equal("c", account.GetHero(arena, 6).UID);
		Assert.Equal(arena, account.IsExistHeroInDeck("c"));

		account.RemoveHeroInDeck("c");
		Assert.Equal(-1, account.IsExistHeroInDeck("c"));
	}

	// A guild member who is not a friend is found as a friend of the guild kind.
	[Fact]
	public void FindFriend_FallsBackToGuildMembers()
	{
		FriendInfo game = new FriendInfo();
		game.UID = "f1";
		account.AddFriend("f1", game);

		GuildUserInfo member = new GuildUserInfo();
		member.fInfo = new FriendInfo();
		member.fInfo.UID = "g1";
		account.Guild.userList.Add("g1", member);

		Assert.Same(game, account.FindFriend("f1"));
		Assert.Same(member.fInfo, account.FindFriend("g1"));
		Assert.Equal(FriendInfo.FriendType.Guild, member.fInfo.Type);
		Assert.Equal(1, account.Guild.GuildUserCount);

		account.ClearFriends(FriendInfo.FriendType.Game);
		Assert.Null(account.FindFriend("f1"));
		Assert.NotNull(account.FindFriend("g1"));
	}

	// A heart goes to a friend once a day, by the server's clock.
	[Fact]
	public void Hearts_GoToAFriendOnceADay()
	{
		account.serverTime = new DateTime(2015, 3, 2, 12, 0, 0);
		FriendInfo f = new FriendInfo();

		Assert.True(f.IsAllowSendHeart);
		f.LastHeartGiveTime = "2015-03-01 13:00:00";
		Assert.False(f.IsAllowSendHeart);
		f.LastHeartGiveTime = "2015-03-01 11:59:00";
		Assert.True(f.IsAllowSendHeart);
	}
}
