/*
 * Shows the result of breaking down an item. OpenWindow plays a light effect and writes the
 * acquired material count into both a description and a "+N" counter. The confirm button and the
 * back key both close with true.
 */
using UnityEngine;


/// <summary>
/// 아이템 분해 결과창
/// </summary>
public class PopupUI_ItemDivideResult : Singleton_PrefabUI<PopupUI_ItemDivideResult>
{
	/////---------------------------------------------------------------------------------------------
	/// 클래스 변수
	GameObject	PnDivideResult;
	UILabel		LbDivideResultDesc;
	UILabel		LbDivideResultCount;
	
	//===========================================================================================================
	public override void Init()
	{
		PnDivideResult			= transform.FindChild("Anchor_Center/PN_DivideResult").gameObject;
		LbDivideResultDesc		= PnDivideResult.transform.FindChild("LB_Description").GetComponent<UILabel>();
		// Init hides the popup, so it stays invisible until OpenWindow is called.
		LbDivideResultCount		= PnDivideResult.transform.FindChild("LB_ResultHammerCount").GetComponent<UILabel>();
		//===========================================================================================================		
		gameObject.SetActive(false);
	}
	
	public override void PressBackKey()
	{
        OnCofirm();
	}

	/// <summary>
	/// 	오픈 - 아이템 분해 결과
	/// </summary>
	public void OpenWindow(int nAcquireCount, ResultDelegate InResultDelegate = null)
	{
		base.OpenWindow(InResultDelegate);
		Singleton<UIEffectManager>.instance.PlayLight();

		SetAcquireCount(nAcquireCount);
	}

	/// <summary>
	/// 	OnClick - 확인
	/// </summary>
	public void OnCofirm()
	{		
		CloseWindow(true);
	}
	
	

	/// <summary>
	/// 	아이템 분해 획득 재료 수
	/// </summary>
	void SetAcquireCount(int nCount)
	{
		LbDivideResultDesc.text		= string.Format(Localization.Get("ItemDivideResult"), nCount);
		// A count of 7, for example, shows as "+7", and the same number fills the localized
		// description.
		LbDivideResultCount.text	= string.Format("+{0}", nCount);
	}
}
