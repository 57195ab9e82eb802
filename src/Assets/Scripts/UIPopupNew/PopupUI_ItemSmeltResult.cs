/*
 * Shows the result of smelting an item, with the item's two stat lines and their option gauges.
 * OpenWindow stores the smelting screen that opened it. All three result buttons, retry, confirm
 * and revert, only forward a message of the same name to that screen. This popup never closes
 * itself, so the smelting screen decides what happens next. The back key acts as confirm.
 */
using UnityEngine;

/// <summary>
/// 아이템 제련 결과창
/// </summary>
public class PopupUI_ItemSmeltResult : Singleton_PrefabUI<PopupUI_ItemSmeltResult>
{
	/////---------------------------------------------------------------------------------------------
	/// 클래스 변수
	GameObject			PnSmeltResult;
	UIItemData			SmeltResultItemInfo;
	UIStatusLabel		LbSmeltResultItemStatus;

	GameObject			GmItemMngUI_Smelt;	/// 제련 대상에 ItemUI(제련전 UI)

	//===========================================================================================================
	public override void Init()
	{
		PnSmeltResult = transform.FindChild("Anchor_Center/PN_SmeltResult").gameObject;
		
		SmeltResultItemInfo = PnSmeltResult.transform.FindChild("EqItem").GetComponent<UIItemData>();
		// The item display is bound to this popup with no second argument.
		SmeltResultItemInfo.init(gameObject, null);
		LbSmeltResultItemStatus = PnSmeltResult.transform.FindChild("ItemPopupStatus").GetComponent<UIStatusLabel>();
		//===========================================================================================================

		gameObject.SetActive(false);
	}
	
	public override void PressBackKey()
	{
        OnClickResultSmeltConfirm();
	}

	/// <summary>
	/// 	오픈 - 아이템 제련결과,
	/// </summary>
	public void OpenWindow(GameObject InItemMngUI_Smelt, EquipmentInfo InItemData, ResultDelegate InResultDelegate = null)
	{
		base.OpenWindow(InResultDelegate);
		Singleton<UIEffectManager>.instance.PlayLight();

		GmItemMngUI_Smelt	= InItemMngUI_Smelt;
		UpdateData(InItemData);
	}
	
	/// <summary>
	/// 	아이템 제련 결과창 정보 갱신
	/// </summary>
	void UpdateData(EquipmentInfo InItemData)
	{
		/// 갱신
		SmeltResultItemInfo.SetData(InItemData);
		// The stat type fields are numeric strings parsed to look up display names. Position 0 and
		// position 1 line up across the key, value and gauge arrays.
		string[] InputKey = { Utility.Game.GetStatusName(int.Parse(InItemData.Stat1_TypeForDisplay)), Utility.Game.GetStatusName(int.Parse(InItemData.Stat2_TypeForDisplay)) };
		string[] InputVal = { InItemData.GetValueText(0), InItemData.GetValueText(1) };
		float[] Guage = { InItemData.GetOptionGauage(0), InItemData.GetOptionGauage(1) };

		LbSmeltResultItemStatus.ChangeKey(InputKey);		
		LbSmeltResultItemStatus.SetValue(InputVal);
		LbSmeltResultItemStatus.SetOptionGauage(Guage);
	}
	
	/// <summary>
	/// 	OnClick - 제련 재시도
	/// </summary>
	public void OnClickResultSmeltRetry()
	{
		// The smelting screen stored at open time handles the retry. This method calls nothing
		// else.
		GmItemMngUI_Smelt.SendMessage("OnClickResultSmeltRetry");
	}
	
	/// <summary>
	/// 	OnClick - 제련 확정
	/// </summary>
	public void OnClickResultSmeltConfirm()
	{
		GmItemMngUI_Smelt.SendMessage("OnClickResultSmeltConfirm");
	}

	/// <summary>
	/// 	OnClick - 제련 되돌리기
	/// </summary>
	public void OnClickResultSmeltRevert()
	{
		GmItemMngUI_Smelt.SendMessage("OnClickResultSmeltRevert");
	}
}
