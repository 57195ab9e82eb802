/*
 * Drives the weekly dungeon over HTTP. One object sends any of seven request kinds under packet
 * type 152, chosen by reqType before Request is called, and routes the reply to the matching Ack
 * handler. Each handler first runs the overridden Ack, which turns known server error codes into a
 * FailedReason and marks them as handled. It then updates the shared AccountInfo singleton from
 * the JSON and calls Succeed. Handled errors also end in Succeed, and Completed shows the message
 * that matches the reason. Dungeon and reward values are kept only as AES-encrypted strings behind
 * int, byte and string properties.
 */
using UnityEngine;
using System;
using SimpleJSON;
using System.Collections.Generic;

public class WebProtocol_WeeklyDungeon : WebProtocol
{
	//요청 타입.
	public enum ReqType
	{
		LobbyInfo,			//로비정보.
		DungeonStart,		//던전시작.
		DungeonEnd,			//던전종료.
		Revival,			//부활.
		Summon,				//소환.
		ReSummon,			//재소환.
		SummoComplete,		//소환완료.
	}
	/// <summary>
	/// Must be set before Request. Its ordinal is sent as the type parameter, e.g. DungeonEnd sends
	/// "2".
	/// </summary>
	public ReqType reqType = ReqType.LobbyInfo;

	public enum ESendBossType
	{
		Defence		= 0,
		Melee		= 5,
		Ranged		= 10,
		Heal		= 15,
	}

	//실패 사유.
	public enum FailedReason{
		None,
		HackCheck,
		InvalidDiffculity,
		InvalidBoss,
		AlreadyGameClear,
		InvalidDungeonInfo,
		FullHeroInventory,
		NoEnoughSummonStone,
		FailedSummon,
		NoExistSummonHero,
		NoReSummon,
	}

	/// <summary>
	/// Backing stores for the properties below. Each holds the AES-encrypted text form of its
	/// value, never the plain value.
	/// </summary>
	private string encrypted_LastClearTime;
	private string encrypted_DayOfWeek;
	private string encrypted_Difficulty;
	private string encrypted_BossType;
	private string encrypted_MapIndex;
	private string encrypted_HeroResId;
	private string encrypted_HeroGrade;
	private string encrypted_GainGold;
	private string encrypted_GainDefence;
	private string encrypted_GainMelee;
	private string encrypted_GainRange;
	private string encrypted_GainHeal;

	public string lastClearTime
	{
		set { encrypted_LastClearTime = Utility.AES.AESEncrypt128(value.ToString()); }
		get { return Utility.AES.AESDecrypt128(encrypted_LastClearTime); }
	}

	/// <summary>
	/// Setters encrypt the value's ToString text, and getters decrypt and parse it on every read,
	/// so 3 is stored as the encrypted form of "3". int.Parse throws if the decrypted text is not a
	/// number.
	/// </summary>
	public int iDayOfWeek
	{
		set { encrypted_DayOfWeek = Utility.AES.AESEncrypt128(value.ToString()); }
		get { return int.Parse(Utility.AES.AESDecrypt128(encrypted_DayOfWeek)); }
	}

	public int iDifficulty
	{
		set { encrypted_Difficulty = Utility.AES.AESEncrypt128(value.ToString()); }
		get { return int.Parse(Utility.AES.AESDecrypt128(encrypted_Difficulty)); }
	}

	public int iBossType
	{
		set { encrypted_BossType = Utility.AES.AESEncrypt128(value.ToString()); }
		get { return int.Parse(Utility.AES.AESDecrypt128(encrypted_BossType)); }
	}

	public int iMapIndex
	{
		set { encrypted_MapIndex = Utility.AES.AESEncrypt128(value.ToString()); }
		get { return int.Parse(Utility.AES.AESDecrypt128(encrypted_MapIndex)); }
	}

	public int iHeroResId
	{
		set { encrypted_HeroResId = Utility.AES.AESEncrypt128(value.ToString()); }
		get { return int.Parse(Utility.AES.AESDecrypt128(encrypted_HeroResId)); }
	}

	/// <summary>
	/// Stored as the grade's decimal text and read back with byte.Parse, so only 0 to 255
	/// round-trips.
	/// </summary>
	public byte byHeroGrade
	{
		set { encrypted_HeroGrade = Utility.AES.AESEncrypt128(value.ToString()); }
		get { return byte.Parse(Utility.AES.AESDecrypt128(encrypted_HeroGrade)); }
	}

	public int iGainGold
	{
		set { encrypted_GainGold = Utility.AES.AESEncrypt128(value.ToString()); }
		get { return int.Parse(Utility.AES.AESDecrypt128(encrypted_GainGold)); }
	}

	public int iGainDefenceStone
	{
		set { encrypted_GainDefence = Utility.AES.AESEncrypt128(value.ToString()); }
		get { return int.Parse(Utility.AES.AESDecrypt128(encrypted_GainDefence)); }
	}

	public int iGainMeleeStone
	{
		set { encrypted_GainMelee = Utility.AES.AESEncrypt128(value.ToString()); }
		get { return int.Parse(Utility.AES.AESDecrypt128(encrypted_GainMelee)); }
	}


	public int iGainRangedStone
	{
		set { encrypted_GainRange = Utility.AES.AESEncrypt128(value.ToString()); }
		get { return int.Parse(Utility.AES.AESDecrypt128(encrypted_GainRange)); }
	}


	public int iGainHealStone
	{
		set { encrypted_GainHeal = Utility.AES.AESEncrypt128(value.ToString()); }
		get { return int.Parse(Utility.AES.AESDecrypt128(encrypted_GainHeal)); }
	}

	/// <summary>
	/// EndLocalTime is the local clock when DungeonEnd was first sent, and EndTime is the server
	/// time from its reply. The two are passed together to the speed check.
	/// </summary>
	DateTime EndLocalTime;
	string EndTime;

	/// <summary>
	/// Set by Ack from the server's error code and read by Completed to pick a message. It is None
	/// after a successful reply.
	/// </summary>
	FailedReason Reason = FailedReason.None;
	public FailedReason reason
	{
		get { return this.Reason; }
	}

	/// <summary>
	/// Seeds gold, boss type, difficulty and the four stone counts with zero, so reading them
	/// before a reply or caller sets them yields 0. The other encrypted properties get no starting
	/// value here.
	/// </summary>
	public WebProtocol_WeeklyDungeon()
	{
		this.iGainGold = 0;
		this.iBossType = 0;
		this.iDifficulty = 0;
		this.iGainDefenceStone = 0;
		this.iGainMeleeStone = 0;
		this.iGainRangedStone = 0;
		this.iGainHealStone = 0;
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if(!base.Request(InOnSucceed, InOnFailed))
			return false;

		List<Parameter> postData = new List<Parameter>();
		postData.Add(new Parameter("packet_type", "152"));
		postData.Add(new Parameter("type", ((int)this.reqType).ToString()));

		switch(this.reqType)
		{
		// Lobby info, revival, resummon and summon complete send only packet_type and type.
		case ReqType.LobbyInfo:
			StartCoroutine(httpPost(postData, new OnResultDelegate(AckLobbyInfo)));
			break;
		case ReqType.DungeonStart:
			{
				// Sends the current deck index as the party, along with the decrypted difficulty
				// and boss type that the caller set beforehand.
				postData.Add(new Parameter("party", AccountInfo.instance.currentDeckIndex.ToString()));
				postData.Add(new Parameter("difficulty", this.iDifficulty.ToString()));
				postData.Add(new Parameter("boss_type", this.iBossType.ToString()));
				StartCoroutine(httpPost(postData, new OnResultDelegate(AckDungeonStart)));
			}
			break;
		case ReqType.DungeonEnd:
			postData.Add(new Parameter("party", AccountInfo.instance.currentDeckIndex.ToString()));
			// Battle totals come from static GameController fields. The max damage and heal points
			// are cast to int, which drops any fraction, e.g. 1520.8 is sent as 1520.
			postData.Add(new Parameter("max_our_damaged", ((int)GameController.MaxDmgPoint).ToString()));
			postData.Add(new Parameter("action_count", GameController.TotAttackCount.ToString()));

			postData.Add(new Parameter("heal_count", GameController.TotHealCount.ToString()));
			postData.Add(new Parameter("max_our_healed", ((int)GameController.MaxHealPoint).ToString()));

			StartCoroutine(httpPost(postData, new OnResultDelegate(AckDungeonEnd)));

			// A retry keeps the time of the first send, so the speed check measures from the
			// original end request.
			if(!this.bIsRetry)
				EndLocalTime = DateTime.Now;
			break;
		case ReqType.Revival:
			StartCoroutine(httpPost(postData, new OnResultDelegate(AckRevival)));
			break;
		case ReqType.Summon:
			{
				// Sends the chosen grade and the four stone counts. Unless the caller overwrote
				// them, these are the gain values filled by the last DungeonEnd reply.
				postData.Add(new Parameter("recallgrade", this.byHeroGrade.ToString()));
				postData.Add(new Parameter("defence_count", this.iGainDefenceStone.ToString()));
				postData.Add(new Parameter("melee_count", this.iGainMeleeStone.ToString()));
				postData.Add(new Parameter("ranged_count", this.iGainRangedStone.ToString()));
				postData.Add(new Parameter("heal_count", this.iGainHealStone.ToString()));

				StartCoroutine(httpPost(postData, new OnResultDelegate(AckSummon)));
			}
			break;
		case ReqType.ReSummon:
			StartCoroutine(httpPost(postData, new OnResultDelegate(AckReSummon)));
			break;
		case ReqType.SummoComplete:
			StartCoroutine(httpPost(postData, new OnResultDelegate(AckSummonComplete)));
			break;
		}
		return true;
	}
	
	/// <summary>
	/// Replaces the base Ack for this protocol. A connection error sets ErrorCode_CannotConnect and
	/// calls Failed, and an unlisted server code also calls Failed and is returned unchanged.
	/// </summary>
	protected override int Ack(bool bError, string result)
	{
		if(bError)
		{
			this.ErrorCode = ErrorCode_CannotConnect;
			Failed(result);
			return ErrorCode_CannotConnect;
		}

		this.ErrorCode = GetResultToJsonData(result, out this.JsonData_Ack);

		switch(this.ErrorCode)
		{
		case ERROR_OK:
			this.Reason = FailedReason.None;
			break;
		// Each listed code maps to one FailedReason, e.g. 1132 becomes NoEnoughSummonStone.
		case 1132:
			this.Reason = FailedReason.NoEnoughSummonStone;
			break;
		case 1133:
			this.Reason = FailedReason.FailedSummon;
			break;
		case 1136:
			this.Reason = FailedReason.FullHeroInventory;
			break;
		case 1134:
			this.Reason = FailedReason.NoExistSummonHero;
			break;
		case 1143:
			this.Reason = FailedReason.NoReSummon;
			break;
		default:
			Failed(this.ErrorCode.ToString());
			return this.ErrorCode;
		}

		// Known non-OK codes are rewritten to ErrorCode_HandledException. Handlers therefore see a
		// non-OK code, skip their updates and call Succeed instead of Failed, and the reason's
		// message is shown by Completed.
		if(this.ErrorCode != ERROR_OK)
			ErrorCode = WebProtocol.ErrorCode_HandledException;

		return this.ErrorCode;
	}

	/// <summary>
	/// Runs the base Completed first, then shows a confirm box for the current Reason. FailedSummon
	/// and NoExistSummonHero share one message, and None shows nothing.
	/// </summary>
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);

		switch(this.Reason)
		{
		case FailedReason.AlreadyGameClear:
			PopupMessageBox.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorWeeklyDungeonAlreadyGameClear"));
			break;
		case FailedReason.NoEnoughSummonStone:
			PopupMessageBox.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorWeeklyDungeonNoEnoughsummonStone"));
			break;
		case FailedReason.FailedSummon:
		case FailedReason.NoExistSummonHero:
			PopupMessageBox.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorWeeklyDungeonFailedSummon"));
			break;
		case FailedReason.FullHeroInventory:
			PopupMessageBox.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorWeeklyDungeonFullHeroInventory"));
			break;
		case FailedReason.NoReSummon:
			PopupMessageBox.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorWeeklyDungeonNoResumon"));
			break;
		}
	}

	private void AckLobbyInfo(bool bError, string result)
	{
		Ack(bError, result);
		// A handled error still calls Succeed, so the caller's success callback runs and can tell
		// the cases apart by ErrorCode or reason.
		if(ErrorCode != ERROR_OK)
		{
			Succeed(result);
			return;
		}

		// Stone counts are copied as strings straight from user_info into the account.
		JSONNode userInfo = JsonData_Ack["user_info"];

		//재화 갱신.
		AccountInfo.instance.Account.defStone = (string)userInfo["defence_stone"];
		AccountInfo.instance.Account.rangeStone = (string)userInfo["ranged_stone"];
		AccountInfo.instance.Account.meleeStone = (string)userInfo["melee_stone"];
		AccountInfo.instance.Account.healStone = (string)userInfo["heal_stone"];

		AccountInfo.instance.RefreshWeeklyDungeonTime = DateTime.Now;
		string serverTime = JsonData_Ack["time"].Value;
		AccountInfo.instance.SetServerTime(serverTime);
		this.lastClearTime = (string)userInfo["last_time"];
		// Read after SetServerTime has received this reply's time. The cast gives .NET's
		// numbering, Sunday 0 through Saturday 6.
		this.iDayOfWeek = (int)AccountInfo.instance.serverTime.DayOfWeek;

		Succeed(result);
	}

	private void AckDungeonStart(bool bError, string result)
	{
		Ack(bError, result);
		// The battle friend list is cleared before the error check, so it is emptied even when the
		// start fails with a handled error.
		AccountInfo.instance.battleFriends.Clear();
		if(ErrorCode != ERROR_OK)
		{
			Succeed(result);
			return;
		}
		// The local start time and the server time mark the run's start for the speed check begun
		// just below.
		AccountInfo.instance.startedLocalTime = DateTime.Now;

		string serverTime = JsonData_Ack["time"].Value;
		AccountInfo.instance.SetServerTime(serverTime);
		HackChecker.HackChecker_Start_Speed(serverTime);
		
		// int.Parse throws if map_index is not numeric.
		this.iMapIndex = int.Parse(JsonData_Ack["map_index"].Value);
		AccountInfo.instance.SetServerTime(JsonData_Ack["time"].Value);

		Succeed(result);
	}

	private void AckDungeonEnd(bool bError, string result)
	{
		Ack(bError, result);
		if(ErrorCode != ERROR_OK)
		{
			Succeed(result);
			return;
		}

		// 보상 정보 갱신.
		this.iGainGold = int.Parse(JsonData_Ack["gold"].Value);
		// Each reward amount is stored in its encrypted property, where a later Summon request
		// reads the four stone counts back.
		this.iGainDefenceStone = int.Parse(JsonData_Ack["adddefence"].Value);
		this.iGainMeleeStone = int.Parse(JsonData_Ack["addmelee"].Value);
		this.iGainRangedStone = int.Parse(JsonData_Ack["addranged"].Value);
		this.iGainHealStone = int.Parse(JsonData_Ack["addheal"].Value);

		// account_info 갱신
		AccountInfo.instance.Account.Gold = (int.Parse(AccountInfo.instance.Account.Gold) + this.iGainGold).ToString();
		// Stones take the server's totals instead of adding the gains. Gold, by contrast, was
		// summed locally above as text, e.g. "1200" plus 300 gave "1500".
		AccountInfo.instance.Account.defStone = JsonData_Ack["nowdefence"].Value;
		AccountInfo.instance.Account.rangeStone = JsonData_Ack["nowranged"].Value;
		AccountInfo.instance.Account.meleeStone = JsonData_Ack["nowmelee"].Value;
		AccountInfo.instance.Account.healStone = JsonData_Ack["nowheal"].Value;

		EndTime = JsonData_Ack["time"].Value;
		// The reply's time becomes the new last clear time.
		this.lastClearTime = JsonData_Ack["time"].Value;

		// Compares the server end time with the local time captured when the end request was first
		// sent.
		HackChecker.HackChecker_End_Speed(EndTime, EndLocalTime);
		AccountInfo.instance.SetServerTime(EndTime);

		AccountInfo.instance.RefreshWeeklyDungeonTime = DateTime.Now;

		//퀘스트 완료
		JSONNode quests = JsonData_Ack["user_quest"];
		// Each completed quest in user_quest is queued in the quest-complete popup with its index
		// and qualification.
		if ( quests != null )
		{
			for(int i = 0;  i < quests.Count ; ++i)
			{
				JSONNode quest = quests[i];
				PopupMessageBox_QuestComplete.QuestInfo questInfo = new PopupMessageBox_QuestComplete.QuestInfo ();
				questInfo.QuestIdx = quest["quest_index"].AsInt;
				questInfo.Qualification = quest["qualification"].AsInt;
               
				PopupMessageBox_QuestComplete.instance.AddQuest(questInfo);
			}
		}

		Succeed(result);
	}

	private void AckRevival(bool bError, string result)
	{
		Ack(bError, result);
		if(ErrorCode != ERROR_OK)
		{
			Succeed(result);
			return;
		}

		// The gem count is replaced by the server's crystal value after revival.
		AccountInfo.instance.Account.Gem = JsonData_Ack["crystal"].Value;

		Succeed(result);
	}

	private void AckSummon(bool bError, string result)
	{
		Ack(bError, result);
		if(ErrorCode != ERROR_OK)
		{
			Succeed(result);
			return;
		}

		// The summoned hero's index and grade are kept for the caller. The cast to byte keeps only
		// the low 8 bits of the grade.
		this.iHeroResId = JsonData_Ack["hero_index"].AsInt;
		this.byHeroGrade = (byte)JsonData_Ack["hero_grade"].AsInt;

		Succeed(result);
	}

	private void AckReSummon(bool bError, string result)
	{
		Ack(bError, result);
		if(ErrorCode != ERROR_OK)
		{
			Succeed(result);
			return;
		}

		// Resummoning replaces the gem count from crystal, then overwrites the stored hero index
		// and grade.
		AccountInfo.instance.Account.Gem = JsonData_Ack["crystal"].Value;
		this.iHeroResId = JsonData_Ack["hero_index"].AsInt;
		this.byHeroGrade = (byte)JsonData_Ack["hero_grade"].AsInt;

		Succeed(result);
	}

	private void AckSummonComplete(bool bError, string result)
	{
		Ack(bError, result);
		if(ErrorCode != ERROR_OK)
		{
			Succeed(result);
			return;
		}

		// Stone totals are refreshed first, then hero_info becomes a new HeroInfo owned by the
		// local account.
		AccountInfo.instance.Account.defStone = JsonData_Ack["defence_stone"].Value;
		AccountInfo.instance.Account.meleeStone = JsonData_Ack["melee_stone"].Value;
		AccountInfo.instance.Account.rangeStone = JsonData_Ack["ranged_stone"].Value;
		AccountInfo.instance.Account.healStone = JsonData_Ack["heal_stone"].Value;

		JSONNode heroJson = JsonData_Ack["hero_info"];
		HeroInfo heroInfo = new HeroInfo();
		if( heroInfo != null)
		{
			heroInfo.UID = (string)heroJson["hero_seq"];
			heroInfo.ResID = heroJson["hero_index"].AsInt;
			heroInfo.Type = heroJson["type"].Value;
			heroInfo.OwnerAccountID = AccountInfo.instance.Account.UID;
			heroInfo.Level = heroJson["level"].AsFloat;
			heroInfo.Grade = heroJson["grade"].AsFloat;
			heroInfo.Enchant = heroJson["enchant"].AsFloat;
			heroInfo.EnchantPoint = heroJson["enchant_point"].AsFloat;
			heroInfo.Exp = heroJson["exp"].AsFloat;
			heroInfo.Transcend = heroJson["transcend"].AsFloat;
			heroInfo.WeaponID = heroJson["weapon_seq"].Value;
			heroInfo.ArmorID = heroJson["armor_seq"].Value;
			heroInfo.AccessoryID = heroJson["accessory_seq"].Value;
			heroInfo.MakeTime = heroJson["make_time"].Value;
			heroInfo.TreeSkillIndex = heroJson["skill_index"].AsFloat;
			heroInfo.TreeSkillPoint = heroJson["skill_point"].AsInt;
			heroInfo.RebirthCount = heroJson["rebirth_count"].AsInt;
			// Marks the hero as newly obtained before it goes into the inventory and the hero
			// book.
			heroInfo.bIsNew = true;

			//Inventory, Bookcase에 해당 영웅 데이터 추가
			AccountInfo.instance.AddHero(heroInfo);
			AccountInfo.instance.AddHeroBookItem(heroInfo.ResID);

			// A grade above 4 opens the share request popup, and above 5 also posts a system chat
			// message, so grade 5 gets only the popup and grade 6 gets both.
			if(4f < heroInfo.Grade)
			{
				PopupMessageBox_FBRequest.instance.OpenWindow(PopupMessageBox_FBRequest.EFBRequestType.HeroSummon, new int[]{heroInfo.ResID});

				if(heroInfo.Grade > 5f)
				{
					PopupUI_Chat.instance.SendSystemMsg(UITextListChat.EMsgSystem.Summon, heroInfo.ResID.ToString());
				}
			}
		}

		Succeed(result);
	}

	void HackCallback (bool bResult)
	{
		// Reloads the scene at build index 0.
		UnityEngine.Application.LoadLevel(0);
	}
}
