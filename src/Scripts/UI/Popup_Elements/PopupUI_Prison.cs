/*
 * Shows a countdown until the account's prison time ends, based on the auth protocol's release
 * time minus the account's server time. After opening, a coroutine recomputes the remainder once a
 * second and writes it to the label. When the remainder reaches zero, it shows the restart button,
 * wires it to reload the first scene and stops ticking. If the web client isn't usable, the window
 * closes right after opening.
 */
using UnityEngine;
using System.Collections;
using System;

public class PopupUI_Prison : Singleton_PrefabUI<PopupUI_Prison> {
	MainLobbyController MainCtrl;

	TimeSpan OutRemainTime;

	UILabel LbPrisonTime;
	UIButton PrisonBreak;

	// Use this for initialization
	public override void Init ()
	{
		LbPrisonTime = transform.FindChild("Anchor_Center/PnRoot/LbPrisonTime").GetComponent<UILabel>();
		PrisonBreak = transform.FindChild("Anchor_Center/PnRoot/BtRestart").GetComponent<UIButton>();
		PrisonBreak.gameObject.SetActive(false);
	}

	/// <summary>
	/// Left empty, so the back key does nothing while this popup is up.
	/// </summary>
	public override void PressBackKey()
	{
	}

	WebProtocol_AccountAuth Ptc;

	/// <summary>
	/// The lobby controller is looked up by object name each time the window opens, and its deck is
	/// refreshed before ticking starts.
	/// </summary>
	public void OpenWindow(ResultDelegate resultDele = null)
	{
		base.OpenWindow(resultDele);

		MainCtrl = GameObject.Find ("MainLobbyController").GetComponent<MainLobbyController>();

		if(Singleton<WebClientController>.instance.IsUsable)
		{
			Ptc = (WebProtocol_AccountAuth)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AccountAuth));
			OutRemainTime = Ptc.outPrisonTime.Subtract(Singleton<AccountInfo>.instance.serverTime);
			MainCtrl.UpdateCurrentDeck();
			StartCoroutine(TickTime());
		}
		else
			CloseWindow(true);
	}

	/// <summary>
	/// Runs until the remaining time is zero or less, then exits with yield break. It has no other
	/// exit.
	/// </summary>
	IEnumerator TickTime()
	{
		while(true)
		{
			if(Ptc != null)
				OutRemainTime = Ptc.outPrisonTime.Subtract(Singleton<AccountInfo>.instance.serverTime);

			// The restart button's handlers are cleared before OnClickRestart is added, so it
			// carries exactly one handler.
			if(OutRemainTime <= TimeSpan.Zero)
			{
				PrisonBreak.gameObject.SetActive(true);
				PrisonBreak.onClick.Clear();
				PrisonBreak.onClick.Add(new EventDelegate(this,"OnClickRestart"));
				LbPrisonTime.text = Localization.Get("PrisonBreakDesc");
				yield break;
			}

			// The localized format receives days, hours, minutes and seconds in that order. For
			// example, 1 day 2:03:04 remaining passes 1, 2, 3, 4.
			LbPrisonTime.text = string.Format(Localization.Get("PrisonRemain"), OutRemainTime.Days, OutRemainTime.Hours, OutRemainTime.Minutes, OutRemainTime.Seconds);

			yield return new WaitForSeconds(1f);
		}
	}

	public void OnClickRestart()
	{
		// Reloads build scene index 0.
		Application.LoadLevel(0);
	}

	public void OnClickCallMaster()
	{
		Application.OpenURL(Utility.Game.MakeCSURL(true));
	}
}
