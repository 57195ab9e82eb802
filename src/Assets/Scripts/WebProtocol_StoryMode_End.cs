/*
 * Sends the story-mode end report to the server and applies the reply to the shared `AccountInfo`
 * singleton. `Request` gathers battle totals from `GameController`, the scene's map, the current
 * deck and the auto-battle flag, then posts them. The reply arrives in `Ack_ReqStoryModeEnd`,
 * which first runs `Ack` to classify the result code. On success it snapshots the previous account
 * values and overwrites them, adds newly gained heroes and equipment, refreshes existing heroes,
 * and queues master-level, quest and map-rank notices before calling `Succeed`. A hack result code
 * is kept in `Reason`, and `Completed` turns it into a message whose confirm reloads scene 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class WebProtocol_StoryMode_End : WebProtocol {
	private enum FailedReason {
		None,
		HackUser,
	}

	/// <summary>
	/// Written by `Ack` from the result code and read by `Completed` once the base class has
	/// finished the request.
	/// </summary>
	private FailedReason	Reason = FailedReason.None;
	private string 			ClearArea;
	/// <summary>
	/// Taken only on the first send, so on a retry the speed check still compares the server end
	/// time against the original attempt.
	/// </summary>
	private DateTime		EndLocalTime;
	private string			EndTime;
	public int 				CurrentMap;
	/// <summary>
	/// Filled in step by `Ack_ReqStoryModeEnd`, with the newest entry inserted at index 0; each
	/// `PreCrystalCount` entry is the gem count before that hero's master reward was added.
	/// </summary>
	public List<int>		MasterHeros = new List<int>();
	public List<int>		PreCrystalCount = new List<int>();

	/// <summary>
	/// UIDs of the heroes and equipment created by this result, so the result screen can mark them;
	/// `Reset` empties both lists.
	/// </summary>
	private List<string>	GainedHeroes = new List<string>();
	private List<string>	GainedEquipments = new List<string>();

	public string clearArea {
		get { return ClearArea; }
		set { ClearArea = value; }
	}

	public List<string> gainedHeroes {
		get { return GainedHeroes; }
	}

	public List<string> gainedEquipments {
		get { return GainedEquipments; }
	}

	public string endTime {
		get { return EndTime; }
	}

    protected override void Reset()
	{
		base.Reset();
		GainedEquipments.Clear();
		GainedHeroes.Clear();
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (base.Request(InOnSucceed, InOnFailed) == false)
			return false;

		List<WebProtocol.Parameter> parameters = new List<WebProtocol.Parameter>();

        parameters.Add(new WebProtocol.Parameter("enter_type", "0"));

        ResMap map = SceneController.GetMapInfo();
		// The map index is taken from the running scene and stored in `NormalModeUI` before it is
		// sent, so the UI selection matches the reported map.
		NormalModeUI.CurrentSelectedMap = map.Index;
        parameters.Add(new WebProtocol.Parameter("map_index", NormalModeUI.CurrentSelectedMap.ToString()));

		int deck = Singleton<AccountInfo>.instance.currentDeckIndex;
		parameters.Add(new WebProtocol.Parameter("party_index", deck.ToString()));

		// The caller must set `clearArea` before calling `Request`; it is sent unchanged as
		// `end_type`.
		parameters.Add(new WebProtocol.Parameter("end_type", ClearArea));
		// The float maxima are truncated by the int cast, so 123.9 is sent as "123".
		parameters.Add(new WebProtocol.Parameter("max_our_damaged", ((int)GameController.MaxDmgPoint).ToString()));
		parameters.Add(new WebProtocol.Parameter("action_count", GameController.TotAttackCount.ToString()));
		parameters.Add(new WebProtocol.Parameter("heal_count", GameController.TotHealCount.ToString()));
		parameters.Add(new WebProtocol.Parameter("max_our_healed", ((int)GameController.MaxHealPoint).ToString()));
		parameters.Add(new WebProtocol.Parameter("is_auto", Singleton<AutoStartBattleController>.instance.bUseAutoStartBattle ? "1" : "0"));
		parameters.Add(new WebProtocol.Parameter("packet_type", "3"));

		if (false == bIsRetry)
			EndLocalTime = DateTime.Now;
			
		StartCoroutine(httpPost(parameters, Ack_ReqStoryModeEnd));
		return true;
	}

	private void Ack_ReqStoryModeEnd(bool bError, string result)
	{
		// `Ack` sets `ErrorCode`; any value other than OK, including the handled hack code, ends
		// here without touching account state.
		Ack(bError, result);

		if (ErrorCode != ERROR_OK)
		{
			Succeed(result);
			return;
		}
		
		// The Prev* values must be copied before the overwrites below, so result screens can
		// compare the values from before and after the battle.
		Singleton<AccountInfo>.instance.Account.PrevLevel = Singleton<AccountInfo>.instance.Account.Level;
		Singleton<AccountInfo>.instance.Account.PrevExp = Singleton<AccountInfo>.instance.Account.Exp;
		Singleton<AccountInfo>.instance.Account.PrevKey_Max = Singleton<AccountInfo>.instance.Account.Key_Max;
		Singleton<AccountInfo>.instance.Account.PrevHeart_Max = Singleton<AccountInfo>.instance.Account.Heart_Max;
		Singleton<AccountInfo>.instance.ClearTakeFriend();
		EndTime = JsonData_Ack["time"].Value;
		// The speed check receives the raw server time string together with the local end time
		// before `SetServerTime` applies it.
		HackChecker.HackChecker_End_Speed(EndTime, EndLocalTime);
		Singleton<AccountInfo>.instance.SetServerTime(EndTime);
		Singleton<AccountInfo>.instance.Account.Exp = JsonData_Ack["user_exp"].Value;
		Singleton<AccountInfo>.instance.Account.Gold = JsonData_Ack["user_gold"].Value;
		Singleton<AccountInfo>.instance.Account.Level = JsonData_Ack["user_level"].Value;
		Singleton<AccountInfo>.instance.Account.Key_Max = JsonData_Ack["user_key_max"].Value;
		Singleton<AccountInfo>.instance.Account.Heart_Max = JsonData_Ack["user_heart_max"].Value; // 2013.8.6 하트 최대 추가

		// MapTable
		int prevStoryMode = Singleton<AccountInfo>.instance.Account.StoryModeCurrentMap;
		Singleton<AccountInfo>.instance.Account.StoryModeCurrentMap = JsonData_Ack["user_last_stage"].AsInt;
		int curStoryMode = Singleton<AccountInfo>.instance.Account.StoryModeCurrentMap;

		// This runs only when the server's last stage grows. For example, going from 12 to 13
		// selects map 13, and the chapter popup opens only if stage 13 lies in a later chapter
		// than stage 12.
		if (prevStoryMode < curStoryMode)
		{
			NormalModeUI.CurrentSelectedMap = curStoryMode;

			Singleton<AdFrescaHandler>.instance.SetCustomParameter(2, curStoryMode);

			int chapterIndex = Utility.Game.GetChapterIndex(curStoryMode);
            if (Utility.Game.GetChapterIndex(prevStoryMode) < chapterIndex)
			{
				Singleton_PrefabUI<PopupMessageBox_FBRequest>.instance.OpenWindow(PopupMessageBox_FBRequest.EFBRequestType.StoryMode, new int[]{chapterIndex});
			}
		}

		// When the level rose and the key count is not above the new maximum, keys are refilled to
		// that maximum and the refill timer restarts. For example, PrevLevel "9", Level "10", Key
		// "3" and Key_Max "25" give Key "25". The fields are strings, so a non-numeric value
		// throws a `FormatException`.
		if (int.Parse(Singleton<AccountInfo>.instance.Account.PrevLevel) < int.Parse(Singleton<AccountInfo>.instance.Account.Level) && int.Parse(Singleton<AccountInfo>.instance.Account.Key) <= int.Parse(Singleton<AccountInfo>.instance.Account.Key_Max))
		{
			Singleton<AccountInfo>.instance.Account.Key = Singleton<AccountInfo>.instance.Account.Key_Max;
			Singleton<AccountInfo>.instance.Account.Key_PassedTimeAfterUpdated = 0.0f;
		}

		// Entries whose `item_index` has no resource are skipped; item types other than hero,
		// weapon, armor and accessory are ignored.
		JSONNode itemsInserted = JsonData_Ack["insert_items"];
		for (int i = 0; i < itemsInserted.Count; ++i)
		{
			JSONNode		itemSlot = itemsInserted[i];

			string uid = itemSlot["item_seq"].Value;
			string rid = itemSlot["item_index"].Value;
			string grade = itemSlot["grade"].Value;

			ItemRes	itemRes = ResouceManager.instance.GetResItem(int.Parse(rid));

			if (itemRes == null)
				continue;

			if (itemRes.ItemType == ItemRes.EItemType.Hero)
			{
				HeroInfo hero = new HeroInfo();
				hero.UID = uid;
				hero.ResID = itemRes.RefID;
				hero.Level = 1f;
				hero.Grade = float.Parse(grade);
				hero.WeaponID = string.Empty;
				hero.ArmorID = string.Empty;
				hero.AccessoryID = string.Empty;
				hero.MakeTime = string.Empty;

				ResCreature		resCreature = ResouceManager.instance.GetRes(hero.ResID);
				// Maps the creature type to the string code stored on the hero: material "1",
				// event character "2", event material "3", anything else "0".
				switch (resCreature.CharType)
				{
					case ResCreature.eCharacterType.Material:
						hero.Type = "1";
						break;
					case ResCreature.eCharacterType.EventCharacter:
						hero.Type = "2";
						break;
					case ResCreature.eCharacterType.EventMaterial:
						hero.Type = "3";
						break;
					default:
						hero.Type = "0";
						break;
				}

				hero.Transcend = 0f;
				hero.bIsNew = true;
				Singleton<AccountInfo>.instance.AddHero(hero);
				Singleton<AccountInfo>.instance.AddHeroBookItem(hero.ResID);
				GainedHeroes.Add(hero.UID);
			}
			else if (itemRes.ItemType == ItemRes.EItemType.Weapon || itemRes.ItemType == ItemRes.EItemType.Armor || itemRes.ItemType == ItemRes.EItemType.Acces)
			{
				EquipmentInfo equip = new EquipmentInfo();
				equip.UID = uid;
				equip.ResID = itemRes.RefID;

				// The slot code is "0" for a weapon, "1" for armor and "2" for an accessory.
				switch (itemRes.ItemType)
				{
					case ItemRes.EItemType.Weapon:
						equip.EquipSlot = (0).ToString();
						break;
					case ItemRes.EItemType.Armor:
						equip.EquipSlot = (1).ToString();
						break;
					case ItemRes.EItemType.Acces:
						equip.EquipSlot = (2).ToString();
						break;
				}

				equip.Grade = float.Parse(grade);
				equip.Stat1_Type	= itemSlot["stat1_type"].Value;
				equip.Stat1_Value	= itemSlot["stat1_value"].AsFloat;
				equip.Stat2_Type	= itemSlot["stat2_type"].Value;
				equip.Stat2_Value	= itemSlot["stat2_value"].AsFloat;

				equip.Enchant = 0f;
				equip.Enchant_Point = 0f;
				equip.bIsNew = true;
				Singleton<AccountInfo>.instance.AddEquipment(equip);
				GainedEquipments.Add(equip.UID);
			}
		}

		JSONNode hero_updated = JsonData_Ack["user_update_heros"];
		for (int i = 0; i < hero_updated.Count; ++i)
		{
			JSONNode hero_slot = hero_updated[i];

			// Each `hero_seq` is expected to exist locally. The level and experience snapshots are
			// taken before the new values replace them.
			HeroInfo hero = Singleton<AccountInfo>.instance.GetHero(hero_slot["hero_seq"].Value);

			hero.ResID = int.Parse(hero_slot["hero_index"].Value);
			hero.Type = hero_slot["type"].Value;

			hero.PrevLevel = hero.Level;
			hero.PrevExp = hero.Exp;
			
			hero.Level = hero_slot["level"].AsFloat;
			hero.Grade = hero_slot["grade"].AsFloat;
			hero.Enchant = hero_slot["enchant"].AsFloat;
			hero.EnchantPoint = hero_slot["enchant_point"].AsFloat;
			hero.Exp = hero_slot["exp"].AsFloat;
			hero.Transcend = hero_slot["transcend"].AsFloat;

			hero.WeaponID = hero_slot["weapon_seq"].Value;
			hero.ArmorID = hero_slot["armor_seq"].Value;
			hero.AccessoryID = hero_slot["accessory_seq"].Value;
			hero.MakeTime = hero_slot["make_time"].Value;
		}

		// Walks forward from the gem count held before the reply. If the reward were 50 and two
		// heroes A then B qualified from 100 gems, `PreCrystalCount` would become [150, 100] and
		// `MasterHeros` [B, A]. Only heroes that are in the hero book with a false entry count.
		int gem= int.Parse(Singleton<AccountInfo>.instance.Account.Gem);
		JSONNode max_hero_id = JsonData_Ack["hero_max_level_up"];
		for (int i = 0; i < max_hero_id.Count; ++i)
		{
			int hero_id = max_hero_id[i].AsInt;
			if(Singleton<AccountInfo>.instance.heroBooks.ContainsKey(hero_id) == true && 
				Singleton<AccountInfo>.instance.heroBooks[hero_id] == false)
			{

				PreCrystalCount.Insert(0, gem);
				gem += PopupUI_MaxLevel.MasterCrystalCount;
				MasterHeros.Insert(0, max_hero_id[i].AsInt);
			}
		}	
		
		// The server's crystal total replaces the gem count only after the loop above, so those
		// snapshots are based on the earlier count.
		Singleton<AccountInfo>.instance.Account.Gem = JsonData_Ack["user_crystal"].Value;

		JSONNode user_quest = JsonData_Ack["user_quest"];

		for (int i = 0; i < user_quest.Count; i++)
		{
			JSONNode slot = user_quest[i];
			PopupMessageBox_QuestComplete.QuestInfo info;
			info = new PopupMessageBox_QuestComplete.QuestInfo();

			info.QuestIdx = slot["quest_index"].AsInt;
			info.Qualification = slot["qualification"].AsInt;

			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(info);
		}
		
		if(JsonData_Ack["map_exp"] != null)
		{
			ResMap mapInfo = SceneController.GetMapInfo();
			
			if(mapInfo != null)
			{
				// The rank is computed from the old `MapEXP` before it is overwritten, and the
				// popup shows the new rank only when the rank rose.
				int prevMapRank = ResouceManager.instance.GetMapRank(mapInfo.MapEXP);
				
				mapInfo.MapEXP = JsonData_Ack["map_exp"].AsInt;
				int curMapRank = ResouceManager.instance.GetMapRank(mapInfo.MapEXP);
				
				if(prevMapRank < curMapRank)
				{		
					
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,  
																			string.Format(Localization.Get("StoryGradeReward"), curMapRank), 
																			null, 
																			null, 
																			null, 
																			null, 
																			TextAlignment.Center, 
																			"Sound_Ui_lobby_button_click");

				}
			} 
		}		
		
		Succeed(result);
	}

	/// <summary>
	/// A network error becomes `ErrorCode_CannotConnect` and is failed. OK clears `Reason`, the two
	/// hack codes set `HackUser` and are turned into `ErrorCode_HandledException`, and any other
	/// code is failed with its number as text and returned unchanged.
	/// </summary>
	protected override int Ack(bool bError, string result)
	{
		if (bError)
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode;
		}

		ErrorCode = WebProtocol.GetResultToJsonData(result, out JsonData_Ack);

		switch (ErrorCode)
		{
			case ERROR_OK:
				Reason = FailedReason.None;
				break;
			case ErrorCode_hack_user: // 762 : 프리콜 후 hp값이 이상할때 리턴
			case 767: // 시뮬레이트 중 hp값이 이상할때 리턴.
				Reason = FailedReason.HackUser;
				break;
			default:
				Failed(ErrorCode.ToString());
				return ErrorCode;
		}

		if (ErrorCode != ERROR_OK)
			ErrorCode = ErrorCode_HandledException;

		return ErrorCode;
	}

	protected override void Completed(bool bError, string result)
	{
		// The base completion runs first, then the hack message is shown if `Reason` asks for it.
		base.Completed(bError, result);

		switch (Reason)
		{
			case FailedReason.HackUser:
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorHackNormal"), HackCallback, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				break;
		}		
	}

	/// <summary>
	/// Ignores `bResult`, so confirming the message always loads scene index 0.
	/// </summary>
	private void HackCallback(bool bResult)
	{
		Application.LoadLevel(0);
	}
}
