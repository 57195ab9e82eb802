/*
 * Shows one hero with its equipped weapon, armor and accessory, in a popup with up to two buttons
 * whose labels the caller sets. OpenWindow hides both buttons. SetButton01 or SetButton02 must be
 * called after it to show a button, set its label and store the callback that OnButton01 or
 * OnButton02 fires.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupUI_HeroViewWithItem : Singleton_PrefabUI<PopupUI_HeroViewWithItem>
{
	private ResultDelegate ButtonResult01;
	private ResultDelegate ButtonResult02;

	private HeroViewWithItem bWindow;
	private GameObject Button01;
	private GameObject Button02;
	
	public override void Init()
	{
		bWindow		= transform.FindChild("Anchor_Center/Pn_Root/HeroWindow").GetComponent<HeroViewWithItem>();
		Button01	= transform.FindChild("Anchor_Center/Pn_Root/Button01").gameObject;
		Button02	= transform.FindChild("Anchor_Center/Pn_Root/Button02").gameObject;

		bWindow.InitUI();
	}

	public override void PressBackKey()
	{
		OnCloseButton();
	}

	public void OpenWindow(HeroInfo hInfo, ResultDelegate InCloseResult=null)
	{
		base.OpenWindow(InCloseResult);

		Button01.SetActive(false);
		Button02.SetActive(false);

		// Equipment found for each of the three slot IDs is keyed by its UID; a slot with no
		// equipment found is left out.
		Dictionary<string, EquipmentInfo> equipList = new Dictionary<string, EquipmentInfo>();

		EquipmentInfo equipInfo = Singleton<AccountInfo>.instance.GetEquipment(hInfo.WeaponID);
		if(equipInfo != null)
		{
			equipList.Add(equipInfo.UID, equipInfo);
		}

		equipInfo = Singleton<AccountInfo>.instance.GetEquipment(hInfo.ArmorID);
		if (equipInfo != null)
		{
			equipList.Add(equipInfo.UID, equipInfo);
		}

		equipInfo = Singleton<AccountInfo>.instance.GetEquipment(hInfo.AccessoryID);
		if (equipInfo != null)
		{
			equipList.Add(equipInfo.UID, equipInfo);
		}

		bWindow.SetHeroInfo(hInfo, equipList);
	}

	public void SetButton01(string name, ResultDelegate InButton01)
	{
		Button01.SetActive(true);
		Button01.transform.FindChild("Label").GetComponent<UILabel>().text = name;
		ButtonResult01 = InButton01;
	}

	public void SetButton02(string name,ResultDelegate InButton02)
	{
		Button02.SetActive(true);
		Button02.transform.FindChild("Label").GetComponent<UILabel>().text = name;
		ButtonResult02 = InButton02;
	}

	public void OnButton01()
	{
		// The callback always gets true. The popup is then hidden directly rather than through
		// CloseWindow.
		if (null != ButtonResult01)
			ButtonResult01(true);
		gameObject.SetActive(false);
	}

	public void OnButton02()
	{
		if (null != ButtonResult02)
			ButtonResult02(true);
		gameObject.SetActive(false);
	}

	public void OnCloseButton()
	{
		CloseWindow();
	}
}
