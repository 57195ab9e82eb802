/*
 * Holds the signed-in player's account state as plain public fields, many of them strings:
 * currencies, level and experience, guild data, ranking and event-mode counters, relic and
 * tutorial progress, and invited friends. The two inventory caps sit behind CryptoFloat wrappers
 * rather than plain fields. SharedHeroResIndex and HasGuild reach back into Singleton<AccountInfo>
 * instead of relying only on this instance. GlobalBuff keeps its index and expiry only as strings
 * passed through the Utility.AES helpers, while EventBuff is an unencrypted record of a buff index
 * and its time window.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Many counters here, such as Level, Gem and Gold, are strings, so any arithmetic on them needs
/// parsing first.
/// </summary>
[System.Serializable]
public class Account
{
	#region property
	public string UID;
	public string MemberID;
	public string NickName;
	public string Level;
	public string Exp;
	public string Gem;
    public string Key;
    public string Key_Max;
	public string Heart;
    public string Heart_Max;
    public int HeroBattleCount;
    public int ArenaCount;
	public string Gold;
	public string Hammer;
	public string defStone;
	public string meleeStone;
	public string rangeStone;
	public string healStone;

	public string PrevLevel;
	public string PrevExp;
	public string PrevKey_Max;
	public string PrevHeart_Max;

	public int VIPLevel;
	public int VIPExp;

	public string Guild_ID;

	public GuildUserInfo.EGrade Guild_MyGrade;
	public int Guild_GiveHeartType;
	public string Guild_GiveHeartCount;
	public string Guild_CoolTimeGiveHeart;

	/// <summary>
	/// The property only forwards to the CryptoFloat's value, so every read and write goes through
	/// that wrapper rather than a stored float.
	/// </summary>
	public float MaxItemInvenCount
	{
		set { encMaxItemInvenCount.value = value; }
		get { return encMaxItemInvenCount.value; }
	}
	private CryptoFloat encMaxItemInvenCount = new CryptoFloat("ItemInvenCount");
	public float MaxHeroInvenCount
	{
		set { encMaxHeroInvenCount.value = value; }
		get { return encMaxHeroInvenCount.value; }
	}
	private CryptoFloat encMaxHeroInvenCount = new CryptoFloat("HeroInvenCount");

	/// <summary>
	/// Any VIP level above zero counts as VIP; zero or a negative level does not.
	/// </summary>
	public bool IsVIP
	{
		get
		{
			return (VIPLevel > 0) ? true : false;
		}
	}

	//길드 선물
	public int GuildPresentGrade;
	public DateTime GuildPresentValidTime;
	public string Guild_TowerDefenseScore;
	public string Guild_TowerDefensePlayNum;

	//캐시 샵 상품 구입 포인트
	#region CashShopPackageItem
	public string RemainedSpeedUP;
	public string RemainedExpUP;
	public string RemainedMegaphone;
	public string PurchasePointMonth;
	public string PurchasePointAllTime;
	#endregion

	//영웅전 영웅대전 포인트
	#region AllocHeroMatch
	public string HeroMatchPoint;
	public string HeroMatchNum;
	public string HeroMatchWinNum;
	public string HeroMatchRanking;
	public string HeroMatchRankingRate;
	public string HeroMatchLastRanking;
	public string HeroMatchLastRankingRate;
	#endregion

	//스토리 현재 스테이지
	public int StoryModeCurrentMap;
	//무한대전 현재 층수
	public int InfinityTowerCurrentFloor;

	//친구추천 참여 여부
	public string Friend_InviteNum;
	public string Friend_CommendedNum;

	//타워디펜스 정보
	public string TowerDefense_Point;
	public string TowerDefense_Ranking;
	public string TowerDefense_RankingRate;
	public string TowerDefense_PlayNum_Day;
	public string TowerDefense_LastPoint;
	public string TowerDefense_LastRanking;
	public string TowerDefense_LastRankingRate;
	public string TowerDefense_PlayNum;

	//유물 정보
	public int Relic_CurrentStep;
	public int Relic_Ancient_Num;
	public int Relic_MagicMeal_Num;
	public int Relic_TicketCount;
	/// <summary>
	/// 갱신 후 현재까지 경과시간(클라 계산)
	/// </summary>
	public float Relic_PassedTimeAfterUpdated;
	/// <summary>
	/// Defaults to 24 tickets unless something overwrites it after construction.
	/// </summary>
	public int Relic_TicketMax = 24;

	public string DeckIndex;
	public string SharedHeroUID;
	/// <summary>
	/// Resolves the hero through the AccountInfo singleton on every read; when SharedHeroUID
	/// matches no hero, the result is 0 rather than an error.
	/// </summary>
	public int SharedHeroResIndex
	{
		get
		{
			HeroInfo _info = Singleton<AccountInfo>.instance.GetHero(SharedHeroUID);
			if (_info != null) return _info.ResID;
			return 0;
		}
	}

	public int TutorialStep2;
	public string TutorialStep;
	/// <summary>
	/// This typed view over the TutorialStep string has a setter that stores the enum's integer as
	/// text, so a step whose value is 3 is stored as "3", and a getter that parses it back. A null
	/// or empty string reads as Completed, while non-numeric text makes int.Parse throw.
	/// </summary>
	public PopupUI_Tutorial.eTutorialStep tutorialStep
	{
		set
		{
			TutorialStep = ((int)value).ToString();
		}
		get
		{
			if (string.IsNullOrEmpty(TutorialStep))
				return PopupUI_Tutorial.eTutorialStep.Completed;
			return (PopupUI_Tutorial.eTutorialStep)(int.Parse(TutorialStep));
		}
	}
	public bool bFristRecharge;
	

	public string AccountSanction;
	/// <summary>
	/// These passed-time floats sit alongside the Max counts; this class only stores them and does
	/// no timing itself.
	/// </summary>
	public float HeroBattle_PassedTimeAfterUpdated;
	public int HeroBattleMax = 10;
	public float Arena_PassedTimeAfterUpdated;
	public int ArenaMax = 10;
	public float Key_PassedTimeAfterUpdated;
	public int FriendDeleteCount;
	public int FriendBattleKey;
	public bool AllowOpenProfilePhoto;
	public bool AllowRecvMsg;

	public int InviteFriendStackCount;
	public int InviteFriendCount;
	/// <summary>
	/// The map is keyed by the invited user's UID, with one entry per key; FindInviteFriend and
	/// SetInviteFriend are its lookup and insert paths.
	/// </summary>
	public Dictionary<string /*User UID*/, InvitedFriendInfo> DidInviteFriends = new Dictionary<string, InvitedFriendInfo>();
	public int ArenaPartyFormation;

	public byte ArenaRankGrade;
	#endregion

	public int NewbieRewardIndex;

	#region utility function

	/// <summary>
	/// Returns null both when the map is empty and when the UID is absent. Because the empty check
	/// comes first, a null UserID on an empty map returns null instead of reaching ContainsKey,
	/// which throws on a null key.
	/// </summary>
	public InvitedFriendInfo FindInviteFriend(string UserID)
	{
		if (DidInviteFriends.Count == 0) return null;

		if (DidInviteFriends.ContainsKey(UserID))
			return DidInviteFriends[UserID];

		return null;
	}

	/// <summary>
	/// Inserts only once: if the UID is already present, the existing entry comes back and
	/// InviteTime is ignored, so a later call never overwrites the first invite time.
	/// </summary>
	public InvitedFriendInfo SetInviteFriend(string UserID, string InviteTime)
	{
		if (DidInviteFriends.ContainsKey(UserID))
			return DidInviteFriends[UserID];

		InvitedFriendInfo _info = new InvitedFriendInfo();
		_info.UserID = UserID;
		_info.InvitedTime = InviteTime;

		DidInviteFriends.Add(UserID, _info);

		return DidInviteFriends[UserID];
	}

	/// <summary>
	/// A null, empty or "0" guild ID all count as having no guild.
	/// </summary>
	public bool HasGuild()
	{
		return !string.IsNullOrEmpty(Singleton<AccountInfo>.instance.Account.Guild_ID) && Singleton<AccountInfo>.instance.Account.Guild_ID != "0";
	}
	#endregion
}

/// <summary>
/// Each set encrypts into EncBuffIndex or EncExpire and each get decrypts again, so every read
/// costs a decryption. The constructor assigns through the setters so that both backing fields
/// start out filled.
/// </summary>
[Serializable]
public class GlobalBuff
{
	public GlobalBuff()
	{
		BuffIndex = "0";
		expire = "0001-01-01 12:00:00";
	}

	public string BuffIndex
	{
		set
		{
			EncBuffIndex = Utility.AES.AESEncrypt128(value);
		}
		get
		{
			return Utility.AES.AESDecrypt128(EncBuffIndex);
		}
	}
	public string EncBuffIndex;
	public int slot;
	public int consumeType;
	public string expire
	{
		set
		{
			EncExpire = Utility.AES.AESEncrypt128(value);
		}
		get
		{
			return Utility.AES.AESDecrypt128(EncExpire);
		}
	}
	string EncExpire;
	public int count;
}

/// <summary>
/// Unlike GlobalBuff, nothing here is encrypted; both times default to DateTime.MinValue and
/// BuffIndex defaults to 0.
/// </summary>
[Serializable]
public class EventBuff
{
	public EventBuff()
	{
		BuffIndex = 0;
		StartTime = System.DateTime.MinValue;
		EndTime = System.DateTime.MinValue;
	}

	public int BuffIndex;
	public System.DateTime StartTime;
	public System.DateTime EndTime;
} //eventbuff
