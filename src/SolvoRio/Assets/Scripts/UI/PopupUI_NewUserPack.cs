/*
 * Shows a simple popup whose two buttons both close it with bConfirm true; the second one then
 * asks the scene's MainLobbyController, if found, to open its message box.
 */
using UnityEngine;


public class PopupUI_NewUserPack : Singleton_PrefabUI<PopupUI_NewUserPack> {

	public override void Init() {

	}

	public override void PressBackKey() {
		OnClickConfirm ();
	}

	public void OpenWindow(ResultDelegate InResultDelegate = null) {
		base.OpenWindow (InResultDelegate);
	}

	public void OnClickConfirm() {
		base.CloseWindow (bConfirm : true);
	}

	public void OnClickOpenMessageBox() {
		base.CloseWindow (bConfirm : true);

		GameObject lobbycontroller = GameObject.Find ("MainLobbyController");
		if (lobbycontroller != null) {
			MainLobbyController lbcontrol = lobbycontroller.GetComponent<MainLobbyController>();
			if(lbcontrol != null) {
				lbcontrol.OnClickMessageBox();
			}
		}
	}
}
