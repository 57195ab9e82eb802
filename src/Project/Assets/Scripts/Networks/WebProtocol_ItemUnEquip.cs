/*
 * Does the reverse of the equip flow. Request posts the hero, item and slot. Ack_UnEquip copies
 * the weapon, armor and accessory UIDs the server returns onto the hero and clears the item's
 * isEquip flag. Error codes go through the base Ack only, and any non-zero code returns before
 * local data changes.
 */
using System.Collections.Generic;


using UnityEngine;

public class WebProtocol_ItemUnEquip : WebProtocol {
	
	string HeroUID;
	string ItemUID;
	int SlotIndex;
	
	public WebProtocol_ItemUnEquip()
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
		
		parameters.Add(new WebProtocol.Parameter("packet_type", "24"));
		
		// Query
		StartCoroutine(httpPost(parameters, Ack_UnEquip));
		
		return true;
	}

	void Ack_UnEquip(bool bError, string result)
	{
		Ack(bError, result);
		if (ErrorCode != 0)
		{
			return;
		}
		
		string heroUID = JsonData_Ack["hero_seq"].Value;
		string weaponUID = JsonData_Ack["weapon_seq"].Value;
		// "0" from the server means an empty slot and is stored as an empty string.
		if(weaponUID == "0")
			weaponUID = string.Empty;
		
		string armorUID = JsonData_Ack["armor_seq"].Value;
		if(armorUID == "0")
			armorUID = string.Empty;
		
		string accessoryUID = JsonData_Ack["accessory_seq"].Value;
		if(accessoryUID == "0")
			accessoryUID = string.Empty;
		
		// All three slot IDs are overwritten from the reply, not only the slot that was sent.
		HeroInfo heroInfo = Singleton<AccountInfo>.instance.GetHero(heroUID);
		heroInfo.WeaponID = weaponUID;
		heroInfo.ArmorID = armorUID;
		heroInfo.AccessoryID = accessoryUID;
		
		EquipmentInfo item = Singleton<AccountInfo>.instance.GetEquipment(ItemUID);
		if(item != null)
		{
			// An isEquip of 0 marks the item as not worn; an item not found locally is skipped.
			item.isEquip = 0;
		}

		Succeed(result);
	}
}
