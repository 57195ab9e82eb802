/*
 * Holds the signed-in player's client-side state in one persistent singleton: the account record,
 * heroes and equipment keyed by UID, five decks, friends, guild members, mentees, applicants,
 * buffs and refresh timestamps. Deck methods store only hero UIDs and resolve them through the
 * hero dictionary, so a slot whose UID is not in Heroes reads as no hero. Start launches a
 * coroutine that, every 0.2 s, moves ServerTime forward by real elapsed time and regenerates the
 * account's keys. The buff and cooldown checks compare against that moving ServerTime, while the
 * refresh-interval checks use the local clock. Clear resets the account, heroes, equipment, decks,
 * friends and guild users together; mentees, buffs and hero books survive it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Callback shape used by GetHeroDele, which calls it once per owned hero with the dictionary key
/// and the hero.
/// </summary>
public delegate void GetHeroDelegate(string HeroUID, HeroInfo hInfo);

public class AccountInfo : Singleton<AccountInfo>
{

	public enum EAuthType
	{
		Guest				= 0,
		Facebook			= 1,
		GooglePlay			= 2,
		Twitter				= 3,
		EMail				= 4
	}

	// ArrayDeckInfo 의 칸: 0 ~ 3 은 일반 부대, 4 는 아레나(영웅전) 부대
	public enum EPartyIndex
	{
		Arena				= 4
	}

	Account								account							= new Account();
	GuildInfo							guild						    = new GuildInfo();
	/// <summary>
	/// Static, so it survives ForceDelete and any replacement instance; starts as Guest.
	/// </summary>
	public static EAuthType				AuthType						= EAuthType.Guest;

    public DateTime RefreshGuildInfoTime;
    public DateTime RefreshRecGuildListTime;
    /// <summary>
    /// Minimum seconds between recommended-guild list refreshes; read by IsRefreshTimeRecGuildList
    /// and exposed through MaxRecGuildListSec.
    /// </summary>
    int RecGuildListSeconds = 5;
    Dictionary<Int32, bool>				HeroBooks						= new Dictionary<Int32, bool>();
	/// <summary>
	/// Five buff slots. Init fills every slot with a fresh GlobalBuff, and the buff checks return
	/// false for a slot index of 5 or more instead of indexing past the end.
	/// </summary>
	public GlobalBuff[]					gBuffArray						= new GlobalBuff[5];
	public EventBuff					eventBuff						= new EventBuff();

	/// <summary>
	/// Maps a shop entry index to a date-time string read by CheckCanUseFreeShop; an absent or
	/// unparseable entry counts as usable.
	/// </summary>
	public Dictionary<int, string>		FreeShopCool					= new Dictionary<int, string>();

	public static bool					bRequestNewbieReward			= false;
	/// <summary>
	/// Left at DateTime.MinValue, this means no cooldown; see CheckNewbieRewardCool.
	/// </summary>
	public DateTime						NewbieRewardNextTime;

	
#region In-Game Data
	int									CurrentDeckIndex				= 0;
	/// <summary>
	/// Indices 0 to 3 hold DeckInfo and index 4 holds a HeroBattleDeckInfo; each slot holds a hero
	/// UID string. The elements stay null until ResetDeckInfo runs, so deck lookups before Init or
	/// Clear have nothing to read.
	/// </summary>
	DeckInfo[]							ArrayDeckInfo					= new DeckInfo[5];
	string								AntiqueSelHeroUID				= string.Empty;
	Dictionary<string, HeroInfo>		Heroes							= new Dictionary<string, HeroInfo>();
	Dictionary<string, FriendInfo>		Friends							= new Dictionary<string, FriendInfo>();
	List<FriendBattleInfo>				BattleFriends					= new List<FriendBattleInfo>();
	Dictionary<string, MenteeInfo>		Mentees							= new Dictionary<string, MenteeInfo>();
	Dictionary<string, MenteeInfo>		Applicantes						= new Dictionary<string, MenteeInfo>();
	Dictionary<string, EquipmentInfo>	Equipments						= new Dictionary<string, EquipmentInfo>();
	#endregion

	/// <summary>
	/// Local wall-clock time of the last tick; the gap from it to now is what advances ServerTime
	/// and the key timer.
	/// </summary>
	DateTime							RealTime_Updated;
	DateTime							StartedLocalTime;
	/// <summary>
	/// Set from a server string by SetServerTime, then moved forward by Tick; the buff and cooldown
	/// checks compare against it.
	/// </summary>
	DateTime							ServerTime;
	/// <summary>
	/// Local-clock times of the last fetch of each list. With the default DateTime value, each
	/// matching IsRefreshTime check returns true.
	/// </summary>
	public DateTime						RefreshGameFriendTime;
	public DateTime						RefreshMessageTime;
	public DateTime						RefreshWeeklyDungeonTime;
	public DateTime						RefreshApplicantTime;
	public DateTime						RefreshMenteeTime;

	GameObject TestHeroData = null; 

	public static string				UniqueIdentifier				= string.Empty;
	public static string				PushToken						= string.Empty;

	/// <summary>
	/// Destroys the whole host GameObject at once, not just this component, and nulls the static
	/// reference so it no longer points at the destroyed object.
	/// </summary>
	public static void ForceDelete()
	{
		if( s_Instance != null )
			DestroyImmediate(s_Instance.gameObject);

		s_Instance = null;
	}

	public Account Account			{ get { return account; } }
	public GuildInfo Guild			{ get { return guild; } }
	public int MaxRecGuildListSec	{ get { return RecGuildListSeconds; } }
	public Dictionary<int, bool> heroBooks		{ get { return HeroBooks; } }
	public int currentDeckIndex					{ get { return CurrentDeckIndex; }			set { CurrentDeckIndex = value; } }

	public DateTime startedLocalTime			{ get { return StartedLocalTime; }			set { StartedLocalTime = value; } }

	public string antiqueSelHeroUID				{ get { return AntiqueSelHeroUID; }			set { AntiqueSelHeroUID = value; } }

	public DateTime serverTime					{ get { return ServerTime; }				set { ServerTime = value; } }
	public Dictionary<string, HeroInfo> heroes	{ get { return Heroes; } }
	public int HeroCount						{ get { return Heroes.Count; } }
	public Dictionary<string, FriendInfo> friends	{ get { return Friends; } }
	public List<FriendBattleInfo> battleFriends		{ get { return BattleFriends; } }
	public Dictionary<string, MenteeInfo> mentees	{ get { return Mentees; } }
	public Dictionary<string, MenteeInfo> applicantes	{ get { return Applicantes; } }

	public Dictionary<string, EquipmentInfo> equipments	{ get { return Equipments; } }


	/// <summary>
	/// The first instance claims the singleton and survives scene loads. A later duplicate destroys
	/// only its AccountInfo component, which leaves its GameObject in place.
	/// </summary>
	protected override void Awake()
	{
		if( s_Instance == null ) 
		{
			s_Instance = gameObject.GetComponent<AccountInfo>() ;
			DontDestroyOnLoad(gameObject);
		}
		else if( s_Instance != this )
		{
			Destroy(this);
		}
	}

	/// <summary>
	/// Clear already resets the decks, so the decks are initialized on both paths even when the
	/// early return below is taken.
	/// </summary>
	public override void Init()
	{
		Clear ();

		// Buff objects are created here, not in Clear, so CheckUseGlobalBuff and ClearGlobalBuff
		// rely on Init having run.
		for(int i=0;i<gBuffArray.Length;i++)
			gBuffArray[i] = new GlobalBuff();

		if( WebClientController.instance.IsUsable == true )
			return;

		ResetDeckInfo();

		AssetBundleContainer container = AssetBundleManager.instance.GetAssetBundle("Gd_A");

		UnityEngine.Object Obj = null;
		Obj = container.GetAssetObject("TestHeroData");
	}

	public void Clear()
	{
		account = new Account();
		DeleteAllHero();

		DeleteAllEquipment();

		ResetDeckInfo();

		Friends.Clear();
		BattleFriends.Clear();

		Guild.userList.Clear ();
	}

	/// <summary>
	/// Replaces only the account record, unlike Clear, which also empties heroes, equipment, decks
	/// and the social lists.
	/// </summary>
	public void ResetAccount()
	{
		account = new Account();
	}

	#region DeckInfo Functions

	/// <summary>
	/// Builds new deck objects, with slot 4 matching EPartyIndex.Arena. A DeckInfo obtained earlier
	/// through GetDeckInfo is no longer the one stored here afterwards.
	/// </summary>
	public void ResetDeckInfo()
	{
		for(int i=0;i<4;i++)
		{
			ArrayDeckInfo[i] = new DeckInfo();
		}

		ArrayDeckInfo[4] = new HeroBattleDeckInfo();
	}

	/// <summary>
	/// Empties the existing deck objects in place instead of replacing them, so references handed
	/// out by GetDeckInfo stay current.
	/// </summary>
	public void ClearAllDeck()
	{
		for(int i=0;i<4;i++)
		{
			ArrayDeckInfo[i].Clear();
		}
		
		ArrayDeckInfo[4].Clear();
	}

	/// <summary>
	/// Returns the slot index inside one deck, or -1, which is the same result as GetSlotInDeck.
	/// </summary>
	public int IsExistHeroInDeck(int DeckIndex, string HeroUID)
	{
		for(int i=0;i<ArrayDeckInfo[DeckIndex].Length;i++)
		{
			if(HeroUID == ArrayDeckInfo[DeckIndex].GetSlot(i))
				return i;
		}
		
		return -1;
	}
	
	/// <summary>
	/// Returns a deck index, not a slot. Decks are scanned from 4 down to 0, so a hero placed in
	/// both the arena deck and a normal deck reports 4; a hero in no deck gives -1.
	/// </summary>
	public int IsExistHeroInDeck(string HeroUID)
	{
		for(int d=ArrayDeckInfo.Length-1;d>=0;d--)
		{
			for(int i=0;i<ArrayDeckInfo[d].Length;i++)
			{
				if(HeroUID == ArrayDeckInfo[d].GetSlot(i))
					return d;
			}
		}
		
		return -1;
	}

	/// <summary>
	/// Clears every occurrence of the UID in all five decks and resets the synergy flag of each
	/// freed slot, so no flag outlives its hero.
	/// </summary>
	public void RemoveHeroInDeck(string HeroUID)
	{
		for(int d=0;d<ArrayDeckInfo.Length;d++)
		{
			for(int i=0;i<ArrayDeckInfo[d].Length;i++)
			{
				if(HeroUID == ArrayDeckInfo[d].GetSlot(i))
				{
					ArrayDeckInfo[d].SetSlot(i, string.Empty);
					ArrayDeckInfo[d].PartySynergy[i] = false;
				}
			}
		}
	}

	public void RemoveHeroInDeck(int DeckIndex, string HeroUID)
	{
		for(int i=0;i<ArrayDeckInfo[DeckIndex].Length;i++)
		{
			if(HeroUID == ArrayDeckInfo[DeckIndex].GetSlot(i))
			{
				ArrayDeckInfo[DeckIndex].SetSlot(i, string.Empty);
				ArrayDeckInfo[DeckIndex].PartySynergy[i] = false;
			}
		}
	}

	public int GetSlotInDeck(int DeckIndex, string HeroUID)
	{
		for(int i=0;i<ArrayDeckInfo[DeckIndex].Length;i++)
		{
			if(HeroUID == ArrayDeckInfo[DeckIndex].GetSlot(i))
				return i;
		}

		return -1;
	}

	/// <summary>
	/// Swaps heroes: the hero at SlotIndex moves to the slot HeroUID held before, then HeroUID
	/// takes SlotIndex. Example: deck 0 holds A in slot 1 and B in slot 3; ReplaceDeckInfo(0, 1, B)
	/// reads OldSlot 3, puts A in slot 3, then B in slot 1. OldSlot must be read before the first
	/// SetDeckInfo moves anything.
	/// </summary>
	public void ReplaceDeckInfo(int DeckIndex, int SlotIndex, string HeroUID)
	{
		int OldSlot = GetSlotInDeck(DeckIndex, HeroUID);
		HeroInfo hInfo = GetHero(DeckIndex, SlotIndex);

		if(hInfo != null)
		{
			SetDeckInfo(DeckIndex, OldSlot, hInfo.UID);
		}

		SetDeckInfo(DeckIndex, SlotIndex, HeroUID);
	}

	/// <summary>
	/// Removing the UID first leaves the hero in at most one slot of this deck, and whatever UID
	/// was in SlotIndex is overwritten. Synergy flags are left unchanged; UpdatePartySynergy
	/// recomputes them.
	/// </summary>
	public void SetDeckInfo(int DeckIndex, int SlotIndex, string HeroUID)
	{
		RemoveHeroInDeck(DeckIndex, HeroUID);
		ArrayDeckInfo[DeckIndex].SetSlot(SlotIndex, HeroUID);
	}

	/// <summary>
	/// A slot's flag turns on when its hero's tree skill has class Skill_unionpower2 and another
	/// slot in the same deck holds a hero whose ResID equals either skill parameter. Example: slot
	/// 0's skill has Param_1 = 12 and slot 2 holds a hero with ResID 12, so flag 0 becomes true;
	/// slot 2's flag depends only on its own skill.
	/// </summary>
	public void UpdatePartySynergy(int DeckIndex)
	{
		for(int i=0;i<ArrayDeckInfo[DeckIndex].Length;i++)
		{
			// Reset first, so a slot whose hero left or changed skill loses its old flag.
			ArrayDeckInfo[DeckIndex].PartySynergy[i] = false;

			HeroInfo hInfo = GetHero(ArrayDeckInfo[DeckIndex].GetSlot(i));
			if(hInfo != null)
			{
				ResSkill resSkill = ResouceManager.instance.GetResSkill((int)hInfo.TreeSkillIndex);
				if(resSkill != null && string.Compare(resSkill.ClassName, "Skill_unionpower2") == 0)
				{
					for(int k=0;k<ArrayDeckInfo[DeckIndex].Length;k++)
					{
						if(i == k)
							continue;

						HeroInfo hInfo2 = GetHero(ArrayDeckInfo[DeckIndex].GetSlot(k));
						if(hInfo2 == null)
							continue;

						if(resSkill.Param_1 == hInfo2.ResID || resSkill.Param_2 == hInfo2.ResID)
						{
							ArrayDeckInfo[DeckIndex].PartySynergy[i] = true;
							break;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// An invalid deck reports no synergy without reading its flag array.
	/// </summary>
	public bool GetHeroPartySynergy(int Deck, int Slot)
	{
		if(ArrayDeckInfo[Deck].IsValid() == false)
			return false;

		return ArrayDeckInfo[Deck].PartySynergy[Slot];
	}
	
	public DeckInfo GetCurrentDeckInfo()
	{
		return ArrayDeckInfo[CurrentDeckIndex];
	}

	public DeckInfo GetDeckInfo(int iIndex)
	{
		return ArrayDeckInfo[iIndex];
	}


	/// <summary>
	/// Returns null for an invalid deck, or for a slot whose UID is no longer a key in Heroes, for
	/// example after DeleteHero, which leaves deck slots untouched.
	/// </summary>
	public HeroInfo GetHero(int Deck, int Slot)
	{
		if(ArrayDeckInfo[Deck].IsValid() == false)
			return null;

		DeckInfo deckInfo = ArrayDeckInfo[Deck];

		string HeroUID = deckInfo.GetSlot(Slot);
		if(Heroes.ContainsKey(HeroUID) == false)
			return null;
		
		return Heroes[HeroUID];
	}

	public HeroInfo GetHeroInfoFromCurrentDeckSlot(int CurrentDeckSlot)
	{
		return GetHero(CurrentDeckIndex, CurrentDeckSlot);
	}

	/// <summary>
	/// Returns true as soon as any one of the decks passes IsValid.
	/// </summary>
	public bool IsExistValidDeck()
	{
		if(ArrayDeckInfo.Length <= 0)
			return false;

		for(int i = 0 ; i < ArrayDeckInfo.Length ; ++i)
		{
			if(ArrayDeckInfo[i].IsValid())
				return true;
		}

		return false;
	}
	#endregion

	#region Hero Functions

	/// <summary>
	/// A duplicate UID leaves the stored hero unchanged and returns null; otherwise the added
	/// object is returned.
	/// </summary>
	public HeroInfo AddHero(HeroInfo hInfo)
	{
		if(this.Heroes.ContainsKey(hInfo.UID) == true)
			return null;
		
		Heroes.Add(hInfo.UID, hInfo);
		
		return Heroes[hInfo.UID];
	}

	/// <summary>
	/// Removes the hero from the dictionary only; deck slots and equipment references that carry
	/// its UID are not changed.
	/// </summary>
	public bool DeleteHero(string UID)
	{
		if(Heroes.ContainsKey(UID) == false)
			return false;
		
		return Heroes.Remove(UID);
	}

	public void DeleteAllHero()
	{
		Heroes.Clear();
	}

	public HeroInfo GetHero(string HeroUID)
	{
		if(Heroes.ContainsKey(HeroUID) == false)
			return null;
		
		return Heroes[HeroUID];
	}

	/// <summary>
	/// The delegate must not add or remove heroes, because changing the dictionary during
	/// enumeration throws.
	/// </summary>
	public void GetHeroDele(GetHeroDelegate dele)
	{
		foreach(KeyValuePair<string, HeroInfo> hInfoPair in Heroes)
		{
			dele(hInfoPair.Key, hInfoPair.Value);
		}
	}

	public int GetHeroNum()
	{
		return Heroes.Count;
	}
	#endregion

	#region FriendInfo Functions

	/// <summary>
	/// Inserts a new entry or replaces the existing entry for this UID.
	/// </summary>
	public void AddFriend(string FriendUID, FriendInfo fInfo)
	{
		if (Friends.ContainsKey (FriendUID) == true)
			Friends.Remove (FriendUID);
		Friends[FriendUID] = fInfo;
	}

	/// <summary>
	/// Looks in the friend list first and then in the guild members. A guild hit has its FriendInfo
	/// type set to Guild before it is returned, so this lookup changes stored state.
	/// </summary>
	public FriendInfo FindFriend(string FriendUID)
	{
		if ( string.IsNullOrEmpty(FriendUID) == true)
			return null;

		if (Friends.Count > 0) 
		{
			if (Friends.ContainsKey (FriendUID) == true)
				return Friends [FriendUID];
		}

		// 길드원 체크
		if(Guild.userList.Count > 0)
		{
			if(Guild.userList.ContainsKey(FriendUID) == true)
			{
				Guild.userList[FriendUID].fInfo.Type = FriendInfo.FriendType.Guild;
				return Guild.userList[FriendUID].fInfo;
			}
		}

		return null;
	}

    /// <summary>
    /// Removes the UID from the friend list if it is there, otherwise from the guild member list,
    /// never from both.
    /// </summary>
    public void RemoveFriend(string FriendUID)
    {
        if (AccountInfo.instance.friends.ContainsKey(FriendUID) == true)
        {
            AccountInfo.instance.friends.Remove(FriendUID);
        }
        else if(Guild.userList.ContainsKey(FriendUID) == true)
        {
            Guild.userList.Remove(FriendUID);
        }
    }

	/// <summary>
	/// With bClearAll the type is ignored. Otherwise the keys of the matching type are collected
	/// first and removed afterwards, because removing entries while enumerating the dictionary
	/// throws.
	/// </summary>
	public void ClearFriends(FriendInfo.FriendType type, bool bClearAll = false)
	{
		if (Friends.Count == 0)
			return;

		if (bClearAll == true) 
		{
			Friends.Clear ();
			return;
		}

		List<string> delFriends = new List<string> ();
		foreach (KeyValuePair<string, FriendInfo> fInfo in friends) 
		{
			if (fInfo.Value.Type != type)
				continue;

			delFriends.Add (fInfo.Key);
		}
		for (int i=0; i<delFriends.Count; i++) 
		{
			Friends.Remove (delFriends[i]);
		}
	}

	#endregion

	#region Battle Friends

	public void ClearTakeFriend()
	{
		battleFriends.Clear();
	}

	/// <summary>
	/// Returns null when iIndex is at or past the end of the list.
	/// </summary>
	public FriendBattleInfo GetTakeFriend(int iIndex)
	{
		if(battleFriends.Count <= iIndex)
			return null;

		return battleFriends[iIndex];
	}

	#endregion

	#region Mentee

	/// <summary>
	/// A null info or an empty UID is ignored. Type Mentee goes to Mentees and every other type
	/// goes to Applicantes, replacing any entry with the same UID.
	/// </summary>
	public void AddMentee(MenteeInfo InInfo)
	{
		if ( (null == InInfo) || (true == string.IsNullOrEmpty(InInfo.UID)) )
		{
			return;
		}

		if (InInfo.Type == MenteeInfo.MenteeType.Mentee)
		{
			if (Mentees.ContainsKey(InInfo.UID) == true)
				Mentees.Remove(InInfo.UID);
			Mentees[InInfo.UID] = InInfo;
		}
		else 
		{
			if (Applicantes.ContainsKey(InInfo.UID) == true)
				Applicantes.Remove(InInfo.UID);
			Applicantes[InInfo.UID] = InInfo;
		}
	}

	/// <summary>
	/// As in AddMentee, any type other than Mentee addresses the applicant list; this also holds
	/// for FindMentee and ClearMentees.
	/// </summary>
	public void RemoveMentee(MenteeInfo.MenteeType InType, string UserUID)
	{
		if ( true == string.IsNullOrEmpty(UserUID) )
			return;

		if (InType == MenteeInfo.MenteeType.Mentee)
		{
			if (Mentees.ContainsKey(UserUID) == true)
				Mentees.Remove(UserUID);
		}
		else
		{
			if (Applicantes.ContainsKey(UserUID) == true)
				Applicantes.Remove(UserUID);
		} 	
	}

	public MenteeInfo FindMentee(MenteeInfo.MenteeType InType, string UserUID)
	{
		if ( true == (string.IsNullOrEmpty(UserUID)) )
			return null;

		if (InType == MenteeInfo.MenteeType.Mentee)
		{
			if (Mentees.ContainsKey(UserUID) == true)
				return Mentees [UserUID];
		}
		else
		{
			if (Applicantes.ContainsKey(UserUID) == true)
				return Applicantes [UserUID];
		}

		return null;
	}

	public void ClearMentees(MenteeInfo.MenteeType InType)
	{
		if (InType == MenteeInfo.MenteeType.Mentee)
		{
			Mentees.Clear ();
		}
		else
		{
			Applicantes.Clear ();
		}
	}

	#endregion
	
	#region Equipment Functions

	public EquipmentInfo AddEquipment(EquipmentInfo iInfo)
	{
		if(this.Equipments.ContainsKey(iInfo.UID) == true)
			return null;
		
		Equipments.Add(iInfo.UID, iInfo);

		return Equipments[iInfo.UID];
	}

	public EquipmentInfo GetEquipment(string UID)
	{
		if(this.Equipments.ContainsKey(UID) == false)
			return null;

		return Equipments[UID];
	}

	/// <summary>
	/// Searches only for equipment that exists in Equipments, and returns the first hero, in
	/// dictionary order, whose weapon, armor or accessory field holds the UID.
	/// </summary>
	public HeroInfo GetHeroInfoByEquipment(string EquipmentUID)
	{
		EquipmentInfo iInfo = GetEquipment(EquipmentUID);
		if(iInfo == null)
			return null;

		// EquipmentUID 사용하고 있는 히로 검색
		foreach(KeyValuePair<string, HeroInfo> heroPair in Heroes)
		{
			if(heroPair.Value.WeaponID == EquipmentUID)
				return heroPair.Value;
			else if(heroPair.Value.ArmorID == EquipmentUID)
				return heroPair.Value;
			else if(heroPair.Value.AccessoryID == EquipmentUID)
				return heroPair.Value;
		}

		return null;
	}

	/// <summary>
	/// Unequips the item from every hero that holds it in any of the three fields before removing
	/// it, so no hero keeps a UID that no longer resolves.
	/// </summary>
	public bool DeleteEquipment(string UID)
	{
		if(this.Equipments.ContainsKey(UID) == false)
			return false;
		
		foreach(KeyValuePair<string, HeroInfo> heroPair in Heroes)
		{
			if(heroPair.Value.WeaponID == UID)
				heroPair.Value.WeaponID = string.Empty;
			if(heroPair.Value.ArmorID == UID)
				heroPair.Value.ArmorID = string.Empty;
			if(heroPair.Value.AccessoryID == UID)
				heroPair.Value.AccessoryID = string.Empty;
		}

		return Equipments.Remove(UID);
	}

	public void DeleteAllEquipment()
	{
		this.Equipments.Clear();
	}

	/// <summary>
	/// Counts equipment that no hero's weapon, armor or accessory field references, by checking
	/// every hero for each item. Example: 10 items of which 3 are worn gives 7.
	/// </summary>
	public int EquipmentCount_InInventory
	{
		get
		{
			int Count = 0;

			List<HeroInfo> hList = new List<HeroInfo>(Heroes.Values);

			foreach(KeyValuePair<string, EquipmentInfo> iPair in this.Equipments)
			{
				bool bEquip = false;
				for(int i = 0 ; i < hList.Count ; ++i)
				{
					if( hList[i].WeaponID == iPair.Key || hList[i].ArmorID == iPair.Key || hList[i].AccessoryID == iPair.Key)
					{
						bEquip = true;
						break;
					}
				}

				bool bLocked = iPair.Value.isEquip > 0 ? true : false;
				if(bEquip == bLocked)
				{
				}

				if(bEquip == false)
					++Count;
			}

			return Count;
		}
	}

	#endregion

	// Time Update
	void Start()
	{
		// Seeds the reference time, so the first tick measures from here.
		this.RealTime_Updated = System.DateTime.Now;
		
		StartCoroutine(Tick());
	}
	
	/// <summary>
	/// Each pass feeds the real local time elapsed since the last pass into key regeneration and
	/// ServerTime, so a long stall is caught up in one step rather than lost.
	/// </summary>
	IEnumerator Tick()
	{
		while(true)
		{
			TimeSpan ts = System.DateTime.Now.Subtract(RealTime_Updated);
			float fRealTime_Delta = (float)(ts.TotalSeconds);
			
			UpdateKey(fRealTime_Delta);
			ServerTime += ts;
			
			RealTime_Updated = System.DateTime.Now;

			yield return new WaitForSeconds(0.2f);
		}
	}
	
	/// <summary>
	/// Key and Key_Max must be decimal integer strings, or Int32.Parse throws. One key is added per
	/// full 300 s and the remainder is carried over. Example: passed time 250 and delta 120 exceed
	/// 300, so delta becomes 70, Key rises by 1 and the timer resets; then 0 + 70 stays under 300,
	/// so the timer ends at 70.
	/// </summary>
	void UpdateKey(float fDelta)
	{
		if(this.Account == null || this.Account.Key == null)
			return;

		int Key = System.Int32.Parse(this.Account.Key);
		int Key_Max = System.Int32.Parse(this.Account.Key_Max);
		
		// At the cap the timer is held at zero, so regeneration starts a full 300 s interval once
		// a key is spent.
		if(Key >= Key_Max)
		{
			this.Account.Key_PassedTimeAfterUpdated = 0f;
			return;
		}
		
		float fKeyTime = 300f; // second
		while(true)
		{
			if(this.Account.Key_PassedTimeAfterUpdated + fDelta > fKeyTime)
			{
				fDelta -= (fKeyTime - this.Account.Key_PassedTimeAfterUpdated);
				
				++Key;
				// Further full intervals in the same delta keep Key at Key_Max while the loop uses
				// up the remaining time.
				if(Key >= Key_Max)
				{
					Key = Key_Max;
				}
				
				this.Account.Key = Key.ToString();
				this.Account.Key_PassedTimeAfterUpdated = 0f;
			}
			else
			{
				this.Account.Key_PassedTimeAfterUpdated += fDelta;
				break;
			}
		}


	}

	/// <summary>
	/// An unparseable string falls back to the local clock, so ServerTime always ends up with a
	/// value.
	/// </summary>
	public void SetServerTime(string t)
	{
		if(DateTime.TryParse(t, out ServerTime) == false)
		{
			ServerTime = DateTime.Now;
		}

	}

	#region Heroes Book
	/// <summary>
	/// Adds an index only once. A repeated index keeps its existing master flag even if bMaster
	/// differs, and only ChangeBookMasterHero can later raise that flag.
	/// </summary>
	public void AddHeroBookItem(int Index, bool bMaster = false)
	{
		if(HeroBooks.ContainsKey(Index) == false)
		{
			HeroBooks.Add(Index, bMaster);
		}
	}

	public void ChangeBookMasterHero(int Index)
	{
		if( HeroBooks.ContainsKey(Index) == true )
		{
			HeroBooks[Index] = true;
		}
	}
	#endregion

	#region GlobalBuff

	/// <summary>
	/// Returns true only for consume type 1 with a positive remaining count.
	/// </summary>
	public bool CheckUseGlobalBuff(int slot)
	{
		if( gBuffArray.Length <= slot )
			return false;

		if( gBuffArray[slot].consumeType == 1 && gBuffArray[slot].count > 0 )
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Applies only to consume type 2: returns true while the parsed expire time is later than
	/// ServerTime. Other types or an unparseable expire string give false.
	/// </summary>
	public bool CheckGlobalBuffCool(int slot)
	{
		if( gBuffArray.Length <= slot )
			return false;

		if( gBuffArray[slot].consumeType == 2)
		{
			DateTime endTime = DateTime.MinValue;
			if( DateTime.TryParse(gBuffArray[slot].expire, out endTime) == true )
			{
				TimeSpan ts = endTime.Subtract(AccountInfo.instance.serverTime);

				if( ts > TimeSpan.Zero )
				{
					return true;
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// An unset time (MinValue) means no cooldown; otherwise returns true while the next reward
	/// time is still after ServerTime.
	/// </summary>
	public bool CheckNewbieRewardCool()
	{
		if( NewbieRewardNextTime <= DateTime.MinValue )
			return false;

		TimeSpan ts = NewbieRewardNextTime.Subtract(AccountInfo.instance.serverTime);
		if( ts > TimeSpan.Zero )
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Type 0 passes neither buff check, and the expire time lies far in the past; count is left
	/// unchanged.
	/// </summary>
	public void ClearGlobalBuff()
	{
		for(int i = 0; i<gBuffArray.Length;i++)
		{
			gBuffArray[i].consumeType = 0;
			gBuffArray[i].BuffIndex = "0";
			gBuffArray[i].expire = "0001-01-01 12:00:00";
		}
	}

	/// <summary>
	/// Active while ServerTime is in the window from StartTime, inclusive, to EndTime, exclusive.
	/// </summary>
	public bool CheckUseEventBuff()
	{
		if( eventBuff.StartTime <= AccountInfo.instance.serverTime )
		{
			TimeSpan ts = eventBuff.EndTime.Subtract(AccountInfo.instance.serverTime);

			if( ts > TimeSpan.Zero )
			{
				return true;
			}
		}
		return false;
	}
		
	#endregion

	#region RefreshTime
	/// <summary>
	/// Returns true once more than 59 minutes of local time have passed since the last game-friend
	/// fetch; the guild and message checks below use 600 s and 60 s.
	/// </summary>
	public bool IsRefreshTimeGameFriends()
	{
		TimeSpan ts = DateTime.Now.Subtract(RefreshGameFriendTime);
		
		if(ts.TotalMinutes > 59d)
			return true;

		return false;
	}

	public bool IsRefreshTimeGuildFriends()
	{
		TimeSpan ts = DateTime.Now.Subtract(RefreshGuildInfoTime);
		
		if(ts.TotalSeconds > 600d)
			return true;
		
		return false;
	}

	public bool IsRefreshTimeMessageBox()
	{
		TimeSpan ts = DateTime.Now.Subtract(RefreshMessageTime);
		
		if(ts.TotalSeconds > 60d)
			return true;
		
		return false;
	}

	/// <summary>
	/// Returns true whenever the local date differs from the date of the last refresh, so it turns
	/// true at local midnight, and also if the stored date is a future day.
	/// </summary>
	public bool IsRefreshTimeWeekyDungeon()
	{
		// 매일 아침
		if(RefreshWeeklyDungeonTime.Date != DateTime.Now.Date)
		{
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Each list type keeps its own timestamp, and both use the same 59-minute threshold.
	/// </summary>
	public bool IsRefreshTimeMenteeFriends(MenteeInfo.MenteeType InType)
	{
		if (InType == MenteeInfo.MenteeType.Mentee)
		{
			TimeSpan ts = DateTime.Now.Subtract(RefreshMenteeTime);
			if(ts.TotalMinutes > 59d)
				return true;
		}
		else
		{
			TimeSpan ts = DateTime.Now.Subtract(RefreshApplicantTime);	
			if(ts.TotalMinutes > 59d)
				return true;
		}

		return false;
	}
    #endregion

    /// <summary>
    /// Sums the four stone counts, which are stored as strings; any non-numeric value makes
    /// int.Parse throw.
    /// </summary>
    public int GetOwnSummonStoneCnt()
    {
        return (int.Parse(AccountInfo.instance.Account.defStone) + int.Parse(AccountInfo.instance.Account.meleeStone) + int.Parse(AccountInfo.instance.Account.rangeStone) + int.Parse(AccountInfo.instance.Account.healStone));
    }

    /// <summary>
    /// Compares against the 5 s RecGuildListSeconds threshold using the local clock.
    /// </summary>
    public bool IsRefreshTimeRecGuildList()
    {
        TimeSpan ts = DateTime.Now.Subtract(RefreshRecGuildListTime);

        if (ts.TotalSeconds > RecGuildListSeconds)
            return true;

        return false;
    }

	/// <summary>
	/// res.Price serves here as a cooldown in minutes measured from the stored time. With Price 30
	/// and a stored time 20 minutes before ServerTime, the result is false; it turns true once more
	/// than 30 minutes have passed.
	/// </summary>
	public bool CheckCanUseFreeShop(ResShop res)
    {
        DateTime endTime = DateTime.MinValue;

        if( AccountInfo.instance.FreeShopCool.ContainsKey(res.Index) && DateTime.TryParse(FreeShopCool[res.Index], out endTime) == true)
        {
            if( serverTime.Subtract(endTime).TotalMinutes > res.Price )
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        return true;
    }
}
