/*
 * Reports the end of an infinite tower run and applies the server's rewards to the account.
 * Request sends the stage, end type, battle statistics from GameController and the current deck
 * index with packet type 81, and stamps the local time. The overridden Ack maps reply codes to a
 * FailedReason, which Completed later turns into a message box. AckInfiniteTowerEnter stops early
 * on any non-zero code. Otherwise it runs the speed check, stores server time, computes gold and
 * crystal gains and updates the tower floor. It then adds the rewarded heroes or equipment,
 * updates account level and exp, and refills keys on a level-up.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

public class WebProtocol_InfiniteTowerEnd : WebProtocol
{
	/// <summary>
	/// Both gains are the server total minus the locally held total before the update.
	/// </summary>
	public int IncGold;
	public int IncCrystal;
	
	/// <summary>
	/// Written by Ack and read by Completed to decide which message box, if any, to show.
	/// </summary>
	private WebProtocol_InfiniteTowerEnd.FailedReason 	Reason;
	
	/// <summary>
	/// Taken just before the POST so that HackChecker_End_Speed can compare it with the server's
	/// reply time.
	/// </summary>
	private DateTime EndLocalTime;
	
	private string CurrentStage;
	private string ClearArea;
	
	/// <summary>
	/// Each of these two fields holds only the uid of the last matching item in insert_items, not a
	/// list.
	/// </summary>
	private string GainedHeroes;
	private string GainedEquipments;
	
	public WebProtocol_InfiniteTowerEnd()
	{
	}

	public string currentStage
	{
		get
		{
			return CurrentStage;
		}
		set
		{
			CurrentStage = value;
		}
	}
	
	public string clearArea
	{
		get
		{
			return ClearArea;
		}
		set
		{
			ClearArea = value;
		}
	}

	public string gainedHeroes
	{
		get
		{
			return GainedHeroes;
		}
	}

	public string gainedEquipments
	{
		get
		{
			return GainedEquipments;
		}
	}
	
	/// <summary>
	/// The gained uids are cleared so a reused instance does not report items from an earlier run.
	/// </summary>
	protected override void Reset()
	{
		base.Reset();
		
		GainedEquipments = string.Empty;
		GainedHeroes = string.Empty;
	}
	
	public override bool Request( OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null  )
	{
		if( !base.Request( InOnSucceed, InOnFailed  ) ) 
			return false;
		
		List< Parameter > parameters = new List< Parameter >();
		parameters.Add(new Parameter("map_index", CurrentStage));
		parameters.Add(new Parameter("end_type", ClearArea));
		parameters.Add(new Parameter("packet_type", "81"));

		// Damage and heal maxima are cast to int, so any fractional part is dropped before
		// sending.
		parameters.Add(new Parameter("max_our_damaged", ((int)GameController.MaxDmgPoint).ToString()));
		parameters.Add(new Parameter("action_count", GameController.TotAttackCount.ToString()));
		parameters.Add(new Parameter("heal_count", 		GameController.TotHealCount.ToString()));
		parameters.Add(new Parameter("max_our_healed", ((int)GameController.MaxHealPoint).ToString()));
		
		int deckIndex = Singleton<AccountInfo>.instance.currentDeckIndex;
		
		parameters.Add(new Parameter("party_index", deckIndex.ToString()));
		
		EndLocalTime = DateTime.Now;
		
		StartCoroutine(httpPost(parameters, new OnResultDelegate(AckInfiniteTowerEnter)));
		
		return true;
	}
	
	/// <summary>
	/// Ack is the override below, so handled server codes 766 and 901 arrive here as
	/// ErrorCode_HandledException.
	/// </summary>
	private void AckInfiniteTowerEnter(bool bError, string result)
	{
		Ack(bError, result);
		
		// Any non-zero code skips all account updates but still calls Succeed with the raw reply.
		if( ErrorCode != 0 ) 
		{
			Succeed(result);
			return; 
		}
		
		// The same time string feeds the speed check and SetServerTime; the second SetServerTime
		// call passes the JSON node itself.
		string serverTimeString = JsonData_Ack["time"].Value;		
		//HackChecker (server speed time Check)
		HackChecker.HackChecker_End_Speed(serverTimeString, EndLocalTime);		
		Singleton<AccountInfo>.instance.SetServerTime(serverTimeString);

		Singleton<AccountInfo>.instance.SetServerTime(JsonData_Ack["time"]);

		// Example: the server reports 1500 gold and the account held "1200", so IncGold is 300 and
		// the account then stores 1500.
		IncGold = JsonData_Ack["gold"].AsInt - int.Parse(Singleton<AccountInfo>.instance.Account.Gold);
		Singleton<AccountInfo>.instance.Account.Gold = JsonData_Ack["gold"];

		IncCrystal = JsonData_Ack["crystal"].AsInt - int.Parse(Singleton<AccountInfo>.instance.Account.Gem);
		Singleton<AccountInfo>.instance.Account.Gem = JsonData_Ack["crystal"];

		int nSavedCurrentFloor = Singleton<AccountInfo>.instance.Account.InfinityTowerCurrentFloor;
		Singleton<AccountInfo>.instance.Account.InfinityTowerCurrentFloor = JsonData_Ack["infinite_tower_stage"].AsInt;
		// The ad parameter and the share prompt use the floor held before this update, and the
		// prompt opens only when that floor is a multiple of 10, including 0. For example, 20 to
		// 21 prompts with 20, but 21 to 22 does not.
		if( nSavedCurrentFloor < Singleton<AccountInfo>.instance.Account.InfinityTowerCurrentFloor )
		{
			Singleton<AdFrescaHandler>.instance.SetCustomParameter( 3 , nSavedCurrentFloor );

			// 10층 단위.
			if( 0 == (nSavedCurrentFloor%10 ) )
				Singleton_PrefabUI<PopupMessageBox_FBRequest>.instance.OpenWindow( PopupMessageBox_FBRequest.EFBRequestType.InfiniteTower , new int[]{ nSavedCurrentFloor } );
		}

		// Each inserted item is resolved through its item_index; an unknown index is skipped
		// without error.
		JSONNode itemsInfo = JsonData_Ack["insert_items"];
		for (int i = 0; i < itemsInfo.Count; ++i)
		{
			JSONNode subItemNode = itemsInfo[i];
			
			string itemSeq = subItemNode["item_seq"].Value;
			string itemIndex = subItemNode["item_index"].Value;
			string itemGrade = subItemNode["grade"].Value;

			ItemRes itemRes = ResouceManager.instance.GetResItem(int.Parse(itemIndex));
			if (itemRes == null) {
				continue;
			}
			
			// 캐릭터.
			if( ItemRes.EItemType.Hero == itemRes.ItemType ) 
			{
				// Create and set UID
				HeroInfo heroInfo = new HeroInfo();
				heroInfo.UID = itemSeq;
				heroInfo.ResID = itemRes.RefID;
				heroInfo.Level = 1;
				// Grade arrives as text and is parsed with the current culture.
				heroInfo.Grade = float.Parse(itemGrade);
				heroInfo.WeaponID = string.Empty;
				heroInfo.ArmorID = string.Empty;
				heroInfo.AccessoryID = string.Empty;
				heroInfo.MakeTime = string.Empty;
				heroInfo.bIsNew = true;
				ResCreature resChar = ResouceManager.instance.GetRes(heroInfo.ResID);
				switch (resChar.CharType) {
					case ResCreature.eCharacterType.Material:			heroInfo.Type = "1";	break;
					case ResCreature.eCharacterType.EventCharacter:		heroInfo.Type = "2";	break;
					case ResCreature.eCharacterType.EventMaterial:		heroInfo.Type = "3";	break;
				default:								heroInfo.Type = "0";	break;
				}
				if (string.Compare(heroInfo.Type, "2") == 0)
					heroInfo.Transcend = 1;
				else
					heroInfo.Transcend = 0;
				
				Singleton<AccountInfo>.instance.AddHero(heroInfo);
				Singleton<AccountInfo>.instance.AddHeroBookItem(heroInfo.ResID, false);
			
				// This is overwritten on each hero, so only the last hero's uid remains.
				GainedHeroes = heroInfo.UID;
			}
			// 장비.
			else if( ItemRes.EItemType.Weapon == itemRes.ItemType ||
					 ItemRes.EItemType.Armor  == itemRes.ItemType ||
					 ItemRes.EItemType.Acces  == itemRes.ItemType )
			{
				// Create UID
				EquipmentInfo equipmentInfo = new EquipmentInfo();
				equipmentInfo.UID = itemSeq;
				equipmentInfo.ResID = itemRes.RefID;
				// Slot codes are the string "0" for a weapon, "1" for armor and "2" for an
				// accessory.
				switch (itemRes.ItemType) {
					case ItemRes.EItemType.Weapon:		equipmentInfo.EquipSlot = ((int)0).ToString();		break;
					case ItemRes.EItemType.Armor:		equipmentInfo.EquipSlot = ((int)1).ToString();		break;
					case ItemRes.EItemType.Acces:		equipmentInfo.EquipSlot = ((int)2).ToString();		break;
				}
				equipmentInfo.Grade = float.Parse(itemGrade);
				equipmentInfo.Stat1_Type	= subItemNode["stat1_type"].Value;
				equipmentInfo.Stat1_Value	= subItemNode["stat1_value"].AsFloat;
				equipmentInfo.Stat2_Type	= subItemNode["stat2_type"].Value;
				equipmentInfo.Stat2_Value	= subItemNode["stat2_value"].AsFloat;
				equipmentInfo.Enchant = 0;
				equipmentInfo.Enchant_Point = 0;
				equipmentInfo.bIsNew = true;
				
				Singleton<AccountInfo>.instance.AddEquipment(equipmentInfo);
			
				GainedEquipments = equipmentInfo.UID;
			}
		}
		
		// The previous level and exp are saved before the reply overwrites them, and the level
		// test below compares the two values.
		Singleton<AccountInfo>.instance.Account.PrevLevel = Singleton<AccountInfo>.instance.Account.Level;
		Singleton<AccountInfo>.instance.Account.PrevExp = Singleton<AccountInfo>.instance.Account.Exp;
		Singleton<AccountInfo>.instance.Account.Exp = JsonData_Ack["accountexp"].Value;
		Singleton<AccountInfo>.instance.Account.Level = JsonData_Ack["accountlevel"].Value;
		// On a level-up with keys at or below the maximum, keys become Key_Max and the refill
		// timer restarts. For example, with 3 of 10 keys and level 5 rising to 6, keys become 10.
		if (int.Parse(Singleton<AccountInfo>.instance.Account.PrevLevel) < int.Parse(Singleton<AccountInfo>.instance.Account.Level))
		{
			//레벨업 할 경우 키를 풀로, 시간 초기화
			if (int.Parse(Singleton<AccountInfo>.instance.Account.Key) <= int.Parse(Singleton<AccountInfo>.instance.Account.Key_Max))
			{
				Singleton<AccountInfo>.instance.Account.Key = Singleton<AccountInfo>.instance.Account.Key_Max;
				Singleton<AccountInfo>.instance.Account.Key_PassedTimeAfterUpdated = 0;
			}
		}
		
		Succeed(result);
	}

	// 순차적으로 진행 (android error)
	protected override int Ack(bool bError, string result)
	{
		if (bError) {
			ErrorCode = ErrorCode_CannotConnect;
			
			
			Failed(result);
			return ErrorCode_CannotConnect;
		}			
		
		ErrorCode = GetResultToJsonData(result, out JsonData_Ack);
		// Code 0 clears the reason and codes 766 and 901 set one; any other code calls Failed and
		// returns the raw code unchanged.
		switch (ErrorCode)
		{
		case 0:
			Reason = WebProtocol_InfiniteTowerEnd.FailedReason.None;
			break;
			
			// Hack
		case 766:
			Reason = WebProtocol_InfiniteTowerEnd.FailedReason.HackUser;
			break;
			
			// Has Reward
		case 901:
			Reason = WebProtocol_InfiniteTowerEnd.FailedReason.HasReward;
			break;
			
		default:
			Failed(ErrorCode.ToString());
			return ErrorCode;
		}
		
		// A handled non-zero code is replaced by ErrorCode_HandledException, so callers see one
		// value for both handled cases.
		if( ErrorCode != 0 )
			ErrorCode = ErrorCode_HandledException;
		
		return ErrorCode;
	}

	/// <summary>
	/// After base completion, a hack or already-rewarded reason shows a confirm box whose callback
	/// reloads the scene.
	/// </summary>
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
		
		switch (Reason)
		{
		case WebProtocol_InfiniteTowerEnd.FailedReason.HackUser:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorHackNormal"), HackCallback);
			break;
			
		case WebProtocol_InfiniteTowerEnd.FailedReason.HasReward:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorHasGetReward"), HackCallback);
			break;
		}
	}
	
	/// <summary>
	/// Both handled reasons end here, loading scene index 0 whatever the confirm result.
	/// </summary>
	private void HackCallback(bool bResult)
	{
		Application.LoadLevel( 0 );
	}
	
	private enum FailedReason
	{
		None = 0,
		
		HackUser,
		
		HasReward,
	}
};
