/*
 * Shows the terms of use and privacy policy texts, loaded from Resources, behind two agreement
 * toggles. Confirming with both toggles checked stores the "ApplyProvision" flag, and OpenWindow
 * never shows the popup again once that flag exists. The back key and the exit button ask whether
 * to quit the game.
 */
using UnityEngine;

public class PopupUI_Provision : Singleton_PrefabUI<PopupUI_Provision> {
	UIToggle Toggle1;
	UIToggle Toggle2;
	UILabel Text1;
	UILabel Text1_2;
	UILabel Text2;

	public override void Init ()
	{
		Transform Panel = transform.FindChild("Anchor_Center/Panel");
		Toggle1 = Panel.FindChild("Toggle1").gameObject.GetComponent<UIToggle>();
		Toggle2 = Panel.FindChild("Toggle2").gameObject.GetComponent<UIToggle>();
		Text1 = Panel.FindChild("Panel1/Table/PnLabel01/Label").gameObject.GetComponent<UILabel>();
		Text1_2 = Panel.FindChild("Panel1/Table/PnLabel02/Label").gameObject.GetComponent<UILabel>();
		Text2 = Panel.FindChild("Panel2/Label").gameObject.GetComponent<UILabel>();
		Text1.text = Resources.Load<TextAsset>("Text/TermsNconditionsofuse").text;
		Text1_2.text = Resources.Load<TextAsset>("Text/TermsNconditionsofuse2").text;
		Text2.text = Resources.Load<TextAsset>("Text/Privacypolicy").text;
		// Directs every child button message to this popup so its click handlers are called.
		UIButtonMessage[] buttons = this.gameObject.GetComponentsInChildren<UIButtonMessage>();
		for(int i = 0; i < buttons.Length; i++)
			buttons[i].target = this.gameObject;
		this.gameObject.SetActive(false);
	}
	
	public override void PressBackKey()
	{
		OnClickExit();
	}

	/// <summary>
	/// Returns without calling the base OpenWindow once agreement is stored, so the passed result
	/// delegate is not handed on.
	/// </summary>
	public override void OpenWindow(ResultDelegate resultDele = null)
	{
		if (PlayerPrefs.HasKey("ApplyProvision"))
			return;
		base.OpenWindow(resultDele);
	}

	public void OnClick_Confirm()
	{
		// Both toggles must be on. Otherwise a confirm-only message box is shown and the popup
		// stays open.
		if (!Toggle1.value || !Toggle2.value)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,Localization.Get("NeedAgreement"),null,null,null,null,TextAlignment.Center,"Sound_Ui_lobby_button_click");
			return;
		}
		// Any stored value counts as agreed, since OpenWindow tests only whether the key exists.
		PlayerPrefs.SetInt("ApplyProvision", 1);
		CloseWindow(true);
	}

	public void OnClickExit()
	{
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both,Localization.Get("NoticeWantExitGame"),CallbackExit,null,null,null,TextAlignment.Center,"Sound_Ui_lobby_button_click");
	}

	/// <summary>
	/// Quits only when the message box returns true. Otherwise the popup stays as it was.
	/// </summary>
	public void CallbackExit(bool bResult)
	{
		if(bResult)
			Application.Quit();

	}
}
