/*
 * Shows a revive prompt that pauses the game, then reports revive (true) or give-up (false)
 * through the stored callback. InitUI must run first: it caches the gem label and hides the panel.
 * OpenUI stores the callback, freezes time and shows the panel. The revive button sends a server
 * request, and its reply, success or error, lands in AckRevive. In antique mode with auto battle
 * on, Update gives up by itself about one second after opening.
 */
using UnityEngine;

public class UIBattleReviveInAntique : MonoBehaviour {
	private UILabel LbGemCount;
	public enum EReviveState {
		None,
		WaitPopup,
		Revive,
		Giveup,
	}
	public EReviveState state = EReviveState.None;

	private float OldTimeScale;


	private ResultDelegate Callback;

	private float AutoClickTime;
	public void InitUI( int ReviveCost ) {
		LbGemCount = transform.FindChild( "TopDesc/LbGemCount" ).GetComponent<UILabel>();
		transform.FindChild( "BtRevive/LbCost" ).GetComponent<UILabel>().text = ReviveCost.ToString();
		transform.FindChild( "BottomDesc/Label_Desc" ).GetComponent<UILabel>().text = string.Format( Localization.Get( "ReviveAntiqueDesc" ), ReviveCost );
		state = EReviveState.None;
		gameObject.SetActive( false );
	}
	public void OpenUI( ResultDelegate InResult ) {
		AutoClickTime = 0.0f;

		Callback = InResult;

		LbGemCount.text = string.Format( Localization.Get( "GemCount" ), Singleton<AccountInfo>.instance.Account.Gem );

		// The previous time scale is kept so that revive and give-up both restore it rather than
		// forcing 1.
		OldTimeScale = Time.timeScale;
		Time.timeScale = 0;

		gameObject.SetActive( true );

		int iBattleEndAlarm = PlayerPrefs.GetInt("BattleEndAlarm");
		if (iBattleEndAlarm == 1) {
			Handheld.Vibrate();
		}

		Singleton<InputTimeChecker>.instance.UpdateCheckInputTime();

		if (SceneController.Mode == SceneController.EBattleMode.Antique) {
			if (Singleton<AutoStartBattleController>.instance.CheckHasAutoBattle() && Singleton<AutoStartBattleController>.instance.bUseAutoStartBattle) {
				// Real time is used because Time.timeScale is 0 here, so scaled time would not
				// advance. Zero means no auto give-up.
				AutoClickTime = Time.realtimeSinceStartup + 1;
			}
		}
	}

	public void OnClickRevive() {
		Singleton<InputTimeChecker>.instance.DisableCheckInputTime();

		if (SceneController.Mode == SceneController.EBattleMode.WeeklyDungeon) {
			WebProtocol_WeeklyDungeon protocol_revive = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_WeeklyDungeon)) as WebProtocol_WeeklyDungeon;
			if (protocol_revive != null) {
				protocol_revive.reqType = WebProtocol_WeeklyDungeon.ReqType.Revival;
				// The same handler is passed for both reply paths, and its error code decides
				// between revive and give-up.
				protocol_revive.Request(AckRevive, AckRevive);
			}
		} else {
			Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_AntiqueRevive), AckRevive, AckRevive);
		}
	}
	private void AckRevive( int iErrorCode ) {
		if ( iErrorCode == 0 ) {
			state = EReviveState.Revive;
			Time.timeScale = OldTimeScale;
			gameObject.SetActive( false );

			Callback( true );
		}
		else {
			OnClickGiveup();
		}
	}
	public void OnClickGiveup() {
		Singleton<InputTimeChecker>.instance.UpdateCheckInputTime();
		state = EReviveState.Giveup;
		Time.timeScale = OldTimeScale;
		gameObject.SetActive( false );
		Callback( false );
	}

	// Update is called once per frame
	void Update () {
		if (AutoClickTime > 0.0f)
		{
			if (AutoClickTime < Time.realtimeSinceStartup)
			{
				OnClickGiveup();
				AutoClickTime = 0.0f;
			}
		}
	}
}
