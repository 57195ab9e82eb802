/*
 * Drives one equipment slot of a hero in the inventory UI. The slot shows the equipped item's
 * icon, grade background and enchant level, plus a highlight when active. init must run first,
 * since it caches the child widgets and resets the slot. SetEquipSlot fills the slot from data,
 * EquipSlot and UnEquipSlot change what is equipped, and a click is passed to the item manager.
 */
using UnityEngine;

using Utility;

public class UIItemEquipSlot : MonoBehaviour
{
	public int						HeroListIndex;
	public int						SlotListIndex;
	public GameObject				ParentHero;
	/// <summary>
	/// Mirrors the SP_ActiveSlot highlight; change it only through ActiveSlot so the two stay in
	/// step.
	/// </summary>
	public bool						bActiveSlot			= false;

	public EquipmentInfo			EquipItem			= null;
	public UISprite					sp					= null;
	public UILabel					lb					= null;
	UISprite						SpBG				= null;

	public bool						FilledSlot			= false;

	public ItemMngUI				ItemMng				= null;

	GameObject						SlotInfo			= null;
	GameObject						SpActiveSlot		= null;

	public string					HeroUID				= null;

	public void init(int Index, int SlotIndex, ItemMngUI InItemMng)
	{
		ItemMng		= InItemMng;

		SlotInfo	= transform.FindChild("SlotInfo").gameObject;
		SpActiveSlot = transform.FindChild("SP_ActiveSlot").gameObject;
		SpActiveSlot.SetActive(false);

		sp			= SlotInfo.transform.FindChild("SP_ItemImage").GetComponent<UISprite>();
		lb			= SlotInfo.transform.FindChild("LB_Grade").GetComponent<UILabel>();
		SpBG		= SlotInfo.transform.FindChild("SP_GradeBG").GetComponent<UISprite>();
		SlotInfo.SetActive(false);

		HeroListIndex			= Index;
		SlotListIndex			= SlotIndex;
		ActiveSlot(false);

		EquipItem = null;
	}

	public void ActiveSlot(bool b)
	{
		bActiveSlot = b;
		// Only toggles the object when its state differs.
		if(SpActiveSlot.activeSelf != b)
			SpActiveSlot.SetActive(b);
	}

	/// <summary>
	/// Fills or clears the slot without touching any item's isEquip flag, unlike EquipSlot.
	/// </summary>
	public void SetEquipSlot(EquipmentInfo item)
	{
		if(item != null)
		{
			SlotInfo.SetActive(true);

			FilledSlot			= true;
			EquipItem			= item;

			UpdateSlot();
		}
		else
		{
			SlotInfo.SetActive(false);
			FilledSlot			= false;
			EquipItem			= null;
		}
	}

	/// <summary>
	/// Replacing an item clears isEquip on the previous one; a null item empties the slot without
	/// clearing any flag. Returns true on every path.
	/// </summary>
	public bool EquipSlot(EquipmentInfo item)
	{
		if(item != null)
		{
			SlotInfo.SetActive(true);
			FilledSlot			= true;
			if(EquipItem != null)
			{
				EquipItem.isEquip = 0;
			}
			EquipItem			= item;

			UpdateSlot();
		}
		else
		{
			SlotInfo.SetActive(false);
			FilledSlot			= false;
			EquipItem			= null;
		}

		return true;
	}

	public void UpdateSlot()
	{
		// Icon and grade background come from the item resource; the label shows the enchant as
		// +N, e.g. enchant 7 shows +7.
		if(EquipItem != null)
		{
			ItemRes C1			= ResouceManager.instance.GetResItem(EquipItem.ResID);
			sp.spriteName		= C1.ItemIconName;
			SpBG.spriteName		= Utility.Game.GetSpNameByItemGradeBG((int)C1.ItemGrade);

			Utility.Game.stringBuilder.Length		= 0;
			Utility.Game.stringBuilder.AppendFormat("+{0}", (int)EquipItem.Enchant);
			lb.text				= Utility.Game.stringBuilder.ToString();
			Utility.Game.stringBuilder.Length		= 0;
		}
	}

	public void UnEquipSlot()
	{
		if(EquipItem != null)
		{
			EquipItem.isEquip	= 0;
		}

		FilledSlot				= false;
		EquipItem				= null;
		SlotInfo.gameObject.SetActive(false);

		ActiveSlot(false);
	}


	/// <summary>
	/// Ignored while UIButton.DisableAll is set; an empty, inactive slot is not reported to the
	/// item manager.
	/// </summary>
	void OnClick()
	{
		if(UIButton.DisableAll)
			return;

		if(EquipItem != null || bActiveSlot == true)
		{
			ItemMng.OnSelectSlotItem(this);
		}
	}

}
