/*
 * Sends a request to equip one item into one slot of a hero and, on success, copies the server's
 * answer into the local account. Request posts the hero, item and slot. The overridden Ack sorts
 * the result code into Reason. Ack_Equip then copies the three equipment slots the server returns
 * onto the hero and marks the item as equipped. Completed shows a localized popup when Reason is
 * SameItemEquip.
 */
using System.Collections.Generic;


using UnityEngine;

public class WebProtocol_ItemEquip : WebProtocol {

	enum FailedReason { None, SameItemEquip }

	string HeroUID;
	string ItemUID;
	int SlotIndex;
	/// <summary>
	/// Written by Ack and read later by Completed; it starts as None.
	/// </summary>
	FailedReason Reason = FailedReason.None;

	public WebProtocol_ItemEquip()
	{		
	}

	public string
		heroUID
	{
		set { HeroUID = value; }
	}

	public string
		itemUID
	{
		set { ItemUID = value; }
	}

	public int
		slotIndex
	{
		set { SlotIndex = value; }
	}

	protected override void Reset()
	{
		base.Reset();
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
		
		// Only SameItemEquip produces a popup; None shows nothing.
		switch(Reason)
		{
		case FailedReason.SameItemEquip:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorItemSameEquip"), null, null, null, null);
			break;
		}
	}

	protected override int Ack(bool bError, string result)
	{
		if(bError)
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed(result); // Unfortunately, no error code.
			return ErrorCode_CannotConnect;
		}
		
		// Only codes 0 and 826 are handled here. 826 maps to SameItemEquip and is then turned into
		// ErrorCode_HandledException below, so the caller sees a non-zero code. Any other code
		// goes straight to Failed with the raw number.
		ErrorCode = GetResultToJsonData(result, out JsonData_Ack);
		switch(ErrorCode)
		{
		case 0:
			Reason = FailedReason.None;
			break;
		case 826:
			Reason = FailedReason.SameItemEquip;
			break;
		default:
			Failed(ErrorCode.ToString());
			return ErrorCode;
		}
		
		if(ErrorCode != 0)
		{
			ErrorCode = ErrorCode_HandledException;
		}
		
		return ErrorCode;
	}

	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if (!base.Request(InOnSucceed, InOnFailed))
		{
			return false;
		}

		List<WebProtocol.Parameter> parameters = new List<WebProtocol.Parameter>();

		// Set parameters
		parameters.Add(new WebProtocol.Parameter("hero_seq", HeroUID));
		parameters.Add(new WebProtocol.Parameter("item_seq", ItemUID));
		parameters.Add(new WebProtocol.Parameter("slot", SlotIndex.ToString()));
		
		parameters.Add(new WebProtocol.Parameter("packet_type", "23"));
		
		// Query
		StartCoroutine(httpPost(parameters, Ack_Equip));
		
		return true;
	}

	void Ack_Equip(bool bError, string result)
	{
		// Any non-zero code stops here before the hero is touched, including the handled 826 case.
		Ack(bError, result);
		if (ErrorCode != 0)
		{
			return;
		}

		string heroUID = JsonData_Ack["hero_seq"].Value;
		string weaponUID = JsonData_Ack["weapon_seq"].Value;
		// A slot value of "0" from the server is stored as an empty string, marking the slot as
		// holding nothing.
		if(weaponUID == "0")
			weaponUID = string.Empty;
		
		string armorUID = JsonData_Ack["armor_seq"].Value;
		if(armorUID == "0")
			armorUID = string.Empty;
		
		string accessoryUID = JsonData_Ack["accessory_seq"].Value;
		if(accessoryUID == "0")
			accessoryUID = string.Empty;
		
		// The hero is looked up by the UID in the reply, not the one that was sent, and all three
		// slot IDs are overwritten.
		HeroInfo heroInfo = Singleton<AccountInfo>.instance.GetHero(heroUID);
		heroInfo.WeaponID = weaponUID;
		heroInfo.ArmorID = armorUID;
		heroInfo.AccessoryID = accessoryUID;
		
		EquipmentInfo item = Singleton<AccountInfo>.instance.GetEquipment(ItemUID);
		if(item != null)
		{
			item.isEquip = 1;
		}
		
		Succeed(result);
	}
}
