/*
 * Sends the story-mode start request and stores the server's reward preview and friend helper
 * data. `Request` posts the map, the deck and the chosen friend; `Ack` sorts friend and key errors
 * into `Reason`, which `Completed` shows as a message after the base completion. On success
 * `Ack_ReqStoryModeStart` applies server time and keys, snapshots account values, and records gold
 * and experience for three areas. It then rebuilds `battleFriends`, stamps the friend's last use
 * time and runs `SimulateLevelUP`. That simulation predicts, area by area, which current-deck
 * heroes level up and by how many levels, and `GetLevelUPHeroes` reads the result.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

/// <summary>
/// Pairs a hero UID with the number of levels that hero gains within one area.
/// </summary>
public struct LevelUPElement
{
	public string UID;
	public int LevelUP;
	public LevelUPElement(string uID, int levelUP) { UID = uID; LevelUP = levelUP; }
}

public class WebProtocol_StoryMode_Start : WebProtocol {

	private enum FailedReason {
		None,
		HaveNotFriend,
		KeyFailed,
		FriendCool,
	}

	private FailedReason		Reason = FailedReason.None;

	private string				StartedTime;
	private string				GainedItem;
	private string 				FriendUID;
	
	/// <summary>
	/// Keys are area numbers 1 to 3; an area has an entry only if at least one hero reaches a new
	/// level there.
	/// </summary>
	Dictionary<int, List<LevelUPElement>> DicLevelUP = new Dictionary<int, List<LevelUPElement>>();
	/// <summary>
	/// Running simulated experience and level per hero UID, carried from area to area so that area
	/// 2 builds on area 1. `SetHeroesExpAndLevel` uses `Add`, which throws on a UID already
	/// present, so `Reset` must empty these before each simulation.
	/// </summary>
	Dictionary<string, int> HeroesExp = new Dictionary<string, int>();
	Dictionary<string, int> HeroesLevel = new Dictionary<string, int>();
	
	/// <summary>
	/// Index 0 to 2 corresponds to areas 1 to 3 in all of the per-area arrays.
	/// </summary>
	public int[]				OriginalGold = new int[3];
	public int[]				GaiedBuffGold = new int[3];
	public int[]				GaiedCharBuffGold = new int[3];
	private string[]			GainedGold = new string[3];
	private string[]			GainedExp = new string[3];

	public string startedTime {
		get { return StartedTime; }
	}

	public string[] gainedGold {
		get { return GainedGold; }
	}

	/// <summary>
	/// Set before `Request`. It selects the friend whose data is sent, names the helper entry, and
	/// is removed locally when the server reports that the friend is missing.
	/// </summary>
	public string friendUID {
		get { return FriendUID; }
		set { FriendUID = value; }
	}

	protected override void Reset()
	{
		base.Reset();
		
		Reason = FailedReason.None;
		
		DicLevelUP.Clear();
		HeroesExp.Clear();
		HeroesLevel.Clear();
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);

		switch (Reason)
		{
			case FailedReason.HaveNotFriend:
				Singleton<AccountInfo>.instance.RemoveFriend(FriendUID);
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorFriendCall"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				break;
			case FailedReason.KeyFailed:
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorKeyFailed"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				break;
			case FailedReason.FriendCool:
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorFriendCool"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				break;
		}
	}

	protected override int Ack(bool bError, string result)
	{
		if (bError)
		{
			// An `ErrorCode_InvalidException` already set is kept; any other transport error is
			// reported as `ErrorCode_CannotConnect`.
			if (ErrorCode != ErrorCode_InvalidException)
				ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode;
		}

		ErrorCode = WebProtocol.GetResultToJsonData(result, out JsonData_Ack);

		switch (ErrorCode)
		{
			case ERROR_OK:
				break;
			case ErrorCode_NotFriend: //869,
			case ErrorCode_NotSupport:// 877,
			case ErrorCode_No_Friend:// 1033,
				Reason = FailedReason.HaveNotFriend;
				break;
			case ErrorCode_No_Stamina:// 871,
			case ErrorCode_FriendBusy:// 875,
			case ErrorCode_NoFriendInfo:// 876,
				Reason = FailedReason.FriendCool;
				break;
			case ErrorCode_Key_Is_Empty:// 1034,
				Reason = FailedReason.KeyFailed;
				break;
			default:
				Failed(ErrorCode.ToString());
				return ErrorCode;
		}

		// Codes that were given a `Reason` are reported as `ErrorCode_HandledException`, so the
		// caller sees a non-OK result while `Completed` shows the specific message.
		if (ErrorCode != ERROR_OK)
			ErrorCode = ErrorCode_HandledException;

		return ErrorCode;
	}

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (base.Request(InOnSucceed, InOnFailed) == false)
            return false;

        List<WebProtocol.Parameter> parameters = new List<WebProtocol.Parameter>();

        parameters.Add(new WebProtocol.Parameter("enter_type", "0"));

        ResMap map = SceneController.GetMapInfo();
        parameters.Add(new WebProtocol.Parameter("map_index", map.Index.ToString()));

        int deck = Singleton<AccountInfo>.instance.currentDeckIndex;
        parameters.Add(new WebProtocol.Parameter("party_index", deck.ToString()));

        // For an unknown friend only an empty nickname is sent, and the type and auth fields are
        // omitted.
        FriendInfo	friend = Singleton<AccountInfo>.instance.FindFriend(FriendUID);
		if (friend == null)
		{
			parameters.Add(new WebProtocol.Parameter("friend_nickname", string.Empty));
		}
		else
		{
			parameters.Add(new WebProtocol.Parameter("friend_nickname", friend.NickName));

			int frind_type = (int)friend.Type;
			parameters.Add(new WebProtocol.Parameter("friend_type", frind_type.ToString()));

			parameters.Add(new WebProtocol.Parameter("friend_auth_seq", friend.TypeUserID));
		}

        parameters.Add(new WebProtocol.Parameter("packet_type", "2"));

        StartCoroutine(httpPost(parameters, Ack_ReqStoryModeStart));

        return true;
    }

	private void Ack_ReqStoryModeStart(bool bError, string result)
	{
		Ack(bError, result);

		if (ErrorCode != ERROR_OK)
		{
			Succeed(result);
			return;
		}
		
		// The local start time is recorded together with the server time so elapsed play time can
		// later be checked against the server.
		Singleton<AccountInfo>.instance.startedLocalTime = DateTime.Now;

		StartedTime = JsonData_Ack["time"].Value;
		Singleton<AccountInfo>.instance.SetServerTime(StartedTime);

		HackChecker.HackChecker_Start_Speed(StartedTime);
		
		Singleton<AccountInfo>.instance.Account.Key = JsonData_Ack["game_key"].Value;
		Singleton<AccountInfo>.instance.Account.Key_PassedTimeAfterUpdated = JsonData_Ack["key_time"].AsFloat;

		Singleton<AccountInfo>.instance.Account.PrevLevel = Singleton<AccountInfo>.instance.Account.Level;
		Singleton<AccountInfo>.instance.Account.PrevExp = Singleton<AccountInfo>.instance.Account.Exp;
		Singleton<AccountInfo>.instance.Account.PrevKey_Max = Singleton<AccountInfo>.instance.Account.Key_Max;
		Singleton<AccountInfo>.instance.Account.PrevHeart_Max = Singleton<AccountInfo>.instance.Account.Heart_Max;

		GainedGold[0] = JsonData_Ack["area1_gold"].Value;
		GainedGold[1] = JsonData_Ack["area2_gold"].Value;
		GainedGold[2] = JsonData_Ack["area3_gold"].Value;
		
		GaiedBuffGold[0] = JsonData_Ack["buff_area1_gold"].AsInt;
		GaiedBuffGold[1] = JsonData_Ack["buff_area2_gold"].AsInt;
		GaiedBuffGold[2] = JsonData_Ack["buff_area3_gold"].AsInt;
		
		GaiedCharBuffGold[0] = JsonData_Ack["limited_area1_gold"].AsInt;
		GaiedCharBuffGold[1] = JsonData_Ack["limited_area2_gold"].AsInt;
		GaiedCharBuffGold[2] = JsonData_Ack["limited_area3_gold"].AsInt;
		
		OriginalGold[0] = JsonData_Ack["original_area1_gold"].AsInt;
		OriginalGold[1] = JsonData_Ack["original_area2_gold"].AsInt;
		OriginalGold[2] = JsonData_Ack["original_area3_gold"].AsInt;
		
		GainedExp[0] = JsonData_Ack["area1_exp"].Value;
		GainedExp[1] = JsonData_Ack["area2_exp"].Value;
		GainedExp[2] = JsonData_Ack["area3_exp"].Value;
		
		// Cleared on every successful start, so this reply adds at most one helper entry.
		Singleton<AccountInfo>.instance.battleFriends.Clear();
		
		JSONNode hero_obj;
		hero_obj = JsonData_Ack["friend_hero_info"];
		if (hero_obj != null)
		{
			// If `friend_hero_info` is not a JSON object, no helper is added.
			if (hero_obj.AsObject != null)
			{
				FriendBattleInfo FriendBattle = new FriendBattleInfo(FriendUID);
				
				if (FriendBattle.heroInfo == null) {
					FriendBattle.heroInfo = new HeroInfo();
				}
				FriendBattle.heroInfo.Grade = hero_obj["grade"].AsFloat;
				FriendBattle.heroInfo.UID = hero_obj["hero_seq"].Value;
				// `int.Parse` and `float.Parse` throw if these fields are missing or not numeric.
				FriendBattle.heroInfo.ResID = int.Parse(hero_obj["hero_index"].Value);
				FriendBattle.heroInfo.Type = hero_obj["type"].Value;
				FriendBattle.heroInfo.Level = float.Parse(hero_obj["level"].Value);
				FriendBattle.heroInfo.Enchant = float.Parse(hero_obj["enchant"].Value);
				FriendBattle.heroInfo.Transcend = float.Parse(hero_obj["transcend"].Value);
				FriendBattle.heroInfo.WeaponID = hero_obj["weapon_seq"].Value;
				FriendBattle.heroInfo.ArmorID = hero_obj["armor_seq"].Value;
				FriendBattle.heroInfo.AccessoryID = hero_obj["accessory_seq"].Value;
				FriendBattle.heroInfo.MakeTime = hero_obj["make_time"].Value;
				FriendBattle.heroInfo.TreeSkillIndex = hero_obj["skill_index"].AsFloat;
				
				JSONNode item_obj = JsonData_Ack["friend_item_info"];
				
				for (int i = 0; i < item_obj.Count; ++i)
				{
					JSONNode	item_slot = item_obj[i];
					
					string uid = item_slot["item_seq"].Value;
					
					EquipmentInfo equip = new EquipmentInfo();
					equip.UID		= uid;
					equip.ResID		= item_slot["item_index"].AsInt; ;
					equip.Grade		= item_slot["grade"].AsFloat;
					equip.Enchant	= item_slot["enchant"].AsFloat;
						
					equip.Stat1_Type	= item_slot["stat1_type"].Value;
					equip.Stat1_Value	= item_slot["stat1_value"].AsFloat;
					equip.Stat2_Type	= item_slot["stat2_type"].Value;
					equip.Stat2_Value	= item_slot["stat2_value"].AsFloat;

					// Each item is matched by UID against the helper's three equipment slots; an
					// item matching none of them is dropped.
					if (FriendBattle.heroInfo.WeaponID == uid)
					{
						FriendBattle.WeaponInfo = equip;
					}
					else if (FriendBattle.heroInfo.ArmorID == uid)
					{
						FriendBattle.ArmorInfo = equip;
					}
					else if (FriendBattle.heroInfo.AccessoryID == uid)
					{
						FriendBattle.AccessoryInfo = equip;
					}
				}
				
				Singleton<AccountInfo>.instance.battleFriends.Add(FriendBattle);
			}
		}
		
		FriendInfo	friend = Singleton<AccountInfo>.instance.FindFriend(FriendUID);
		if (friend != null) {
			friend.LastStoryTakeTime = Singleton<AccountInfo>.instance.serverTime.ToString("yyyy-MM-dd HH:mm:ss");
		}

		// Runs before `Succeed`, so the success callback can already read the level-up
		// predictions.
		SimulateLevelUP();
		Succeed(result);
	}
	
	/// <summary>
	/// Returns null for an area in which no hero levels up.
	/// </summary>
	public List<LevelUPElement>  GetLevelUPHeroes(int area)
	{
		if (DicLevelUP.ContainsKey(area) == false)
			return null;
		
		return DicLevelUP[area];
	}
	
	void SimulateLevelUP()
	{
		SetHeroesExpAndLevel();
	
		// Areas are simulated in order 1, 2, 3, each adding its own experience on top of the
		// previous one.
		int ExpUP = int.Parse(GainedExp[0]);
		AddHeroPossibleLevelUP(1, ExpUP);

		ExpUP = int.Parse(GainedExp[1]);
		AddHeroPossibleLevelUP(2, ExpUP);

		ExpUP = int.Parse(GainedExp[2]);
		AddHeroPossibleLevelUP(3, ExpUP);
	}
	
	void SetHeroesExpAndLevel()
	{
		// Covers the four current-deck slots and skips empty ones, snapshotting the real
		// experience and level as the simulation start.
		for (int i=0; i<4; ++i)
		{
			HeroInfo info = Singleton<AccountInfo>.instance.GetHeroInfoFromCurrentDeckSlot(i);

			if (info == null)
				continue;
			
			info.PrevExp = info.Exp;
			info.PrevLevel = info.Level;
				
			HeroesExp.Add(info.UID, (int)info.Exp);
			HeroesLevel.Add(info.UID, (int)info.Level);
		}
	}
	
	/// <summary>
	/// Example: Level 5, Exp 90, ExpUP 70, with GetExp(6)=100, GetExp(7)=150 and GetExp(8)=220. Exp
	/// becomes 160, the loop raises Level to 7 and stops at 220, so (uid, 2) is recorded.
	/// </summary>
	void AddHeroPossibleLevelUP(int AreaIndex, int ExpUP)
	{
		for (int i=0; i<4; ++i)
		{
			HeroInfo info = Singleton<AccountInfo>.instance.GetHeroInfoFromCurrentDeckSlot(i);
			
			if (info == null)
				continue;
			
			// The cap is checked against the hero's stored level rather than the simulated one.
			if (info.Level >= 30f)
				continue;
			
			int Exp = HeroesExp[info.UID];
			int Level = HeroesLevel[info.UID];
			
			int NeccessaryExp = ResouceManager.instance.GetExp(Level+1);
			
			// A negative threshold means no further level exists, both here and inside the loop.
			if (NeccessaryExp < 0)
				continue;
			
			Exp += ExpUP;
			
			// The entry is created when the first threshold is reached. Since the loop only raises
			// the level when the same threshold is met, the `Add` below always finds the key.
			if (Exp >= NeccessaryExp && DicLevelUP.ContainsKey(AreaIndex) == false)
				DicLevelUP.Add(AreaIndex, new List<LevelUPElement>());
			
			while (true)
			{
				NeccessaryExp = ResouceManager.instance.GetExp(Level+1);
				
				if (NeccessaryExp < 0)
					break;
				
				if (Exp < NeccessaryExp)
					break;
					
				++Level;
			}
			
			if (Level > HeroesLevel[info.UID])
				DicLevelUP[AreaIndex].Add(new LevelUPElement(info.UID, Level - HeroesLevel[info.UID]));
				
			// The simulated state is saved so the next area continues from it.
			HeroesExp[info.UID] = Exp;
			HeroesLevel[info.UID] = Level;
		}
	}
}
