/*
 * Runs the in-game option popup. It offers continue, exit, return to the main page, settings, and
 * an auto-start toggle. Each leaving action first closes the popup and then sends a fixed message
 * name to the receiver given to OpenWindow. The auto-start toggle depends on the shared
 * AutoStartBattleController. Turning it off closes the popup at once. Turning it on goes through a
 * confirmation box whose callback does the enabling. OpenWindow sets the toggle's label from the
 * controller's current state, so the label matches whenever the popup opens.
 */
using UnityEngine;


/// <summary>
/// 인게임 옵션창
/// </summary>
public class PopupUI_InGameOption : Singleton_PrefabUI<PopupUI_InGameOption> {
    UILabel LbAutoStart;

	/////---------------------------------------------------------------------------------------------
	/// 클래스 변수
	GameObject EventReceiver;
	
	//===========================================================================================================
	public override void Init() {
		UIButtonMessage[] buttons = base.gameObject.GetComponentsInChildren<UIButtonMessage>();
		for (int i = 0; i < buttons.Length; i++) {
			buttons[i].target = base.gameObject;
		}

        // The button and its label are found once in Init. A mode that cannot use auto-start greys
        // out the button for the life of this popup.
        UIButton btnAutoStart = transform.FindChild("Anchor_Center/Panel_Root/Buttons/Button_AutoStart").GetComponent<UIButton>();
        LbAutoStart = btnAutoStart.transform.FindChild("Label").GetComponent<UILabel>();

        if(!Singleton<AutoStartBattleController>.instance.CanUseAutoStartInMode())
        {
            btnAutoStart.isEnabled = false;
        }
	}

    public override void PressBackKey()
    {
        OnClick_Continue();
    }

    /// <summary>
    /// 	창 열기
    /// </summary>
    public void OpenWindow(GameObject InEventReceiver, ResultDelegate InResultDelegate = null) {
		// Restarts the input time check, and CloseWindow disables it again.
		base.OpenWindow(InResultDelegate);
		EventReceiver = InEventReceiver;

		// 선택 제한 시간 리셋
		Singleton<InputTimeChecker>.instance.UpdateCheckInputTime();

        // The label names the action a tap would take, so it says deactivate while auto-start is
        // on.
        if(Singleton<AutoStartBattleController>.instance.bUseAutoStartBattle)
        {
            LbAutoStart.text = Localization.Get("DeactiveStartBattle");
        }
        else
        {
            LbAutoStart.text = Localization.Get("ActiveAutoStart");
        }
	}
    
	public override void CloseWindow(bool bConfirm = true) {
		base.CloseWindow(bConfirm);
		Singleton<InputTimeChecker>.instance.DisableCheckInputTime();
	}


	private void OnClose_Configuration(bool bResult) {
	}
	
	/// <summary>
	/// 	On 세팅
	/// </summary>
	public void OnClick_Configuration() {
        // Settings opens on top of this popup, which stays open underneath.
        Singleton_PrefabUI<PopupUI_Configuration>.instance.OpenWindow(OnClose_Configuration);
	}
	
	/// <summary>
	/// 	On 계속
	/// </summary>
	public void OnClick_Continue() {
		// The popup is closed before the receiver is told, so the receiver's handler runs with the
		// popup already shut.
		CloseWindow(true);
		if (EventReceiver != null) {
			EventReceiver.SendMessage("OnClickContinue");
		}
	}

	/// <summary>
	/// 	On 포기하기
	/// </summary>
	public void OnClick_Exit() {
		CloseWindow(true);
		if (EventReceiver != null) {
			EventReceiver.SendMessage("OnClickExit");
		}
	}

	/// <summary>
	/// 	On 성 화면으로
	/// </summary>
	public void OnClick_ToMainPage() {
		CloseWindow(true);
		if (EventReceiver != null) {
			EventReceiver.SendMessage("OnClickToMainPage");
		}
	}

    public void OnClick_AutoStartBattle()
    {
        // This guard also covers the greyed-out button in case the method is called by other
        // means.
        if (!Singleton<AutoStartBattleController>.instance.CanUseAutoStartInMode())
            return;

        if (Singleton<AutoStartBattleController>.instance.bUseAutoStartBattle == true)
        {
            Singleton<AutoStartBattleController>.instance.DeactiveAutoStartBattle();
            CloseWindow(true);
            if (EventReceiver != null)
            {
                EventReceiver.SendMessage("OnClickContinue");
            }
        }
        else
        {
            // When no auto battle is available, two different notices are shown. Below
            // Utility.Game.AutoRestartLevel the player gets the level requirement, and otherwise a
            // general notice. The account level is held as a string and parsed here.
            if (Singleton<AutoStartBattleController>.instance.CheckHasAutoBattle() == false)
            {
                int curPlayerLevel = int.Parse(Singleton<AccountInfo>.instance.Account.Level);
                if(curPlayerLevel < Utility.Game.AutoRestartLevel)
                {
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("AutoBattleLowLevel"), Utility.Game.AutoRestartLevel), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                }
                else
                {
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("HasNotAutoStart"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                }
                
            }
            else
            {
                // The MBT_Both box passes the player's choice to Callback_ActiveAutoStart.
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("AskAutoStart"), Callback_ActiveAutoStart, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            }
        }
    }

    private void Callback_ActiveAutoStart(bool bResult)
    {
        // A no answer leaves auto-start off and the popup open.
        if (bResult == true)
        {
            Singleton<AutoStartBattleController>.instance.ActiveAutoStartBattle();
            CloseWindow(true);
            if (EventReceiver != null)
            {
                EventReceiver.SendMessage("OnClickContinue");
            }
        }
    }
}
