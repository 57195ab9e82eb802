/*
 * Event registration popup for entering a name. The name is sent only if it was first submitted
 * from the input field, which stores it in InputString. OnConfirm checks that stored value, sends
 * it with the event-register protocol and clears both the value and the field. Only a successful
 * reply shows a message and closes the window.
 */
using UnityEngine;

public class PopupMessageBox_EventInput : Singleton_PrefabUI<PopupMessageBox_EventInput>
{
    private UIInput iBox;
    private UILabel LB_Input;

    private string InputString;

    public override void Init()
    {
        iBox = this.transform.FindChild("Anchor_Center/Panel/Foreground/InputBox").GetComponent<UIInput>();
        LB_Input = iBox.transform.FindChild("LB_Input").GetComponent<UILabel>();
    }

    public override void PressBackKey()
    {
        OnCancel();
    }

    public void OpenWindow(ResultDelegate InResultDelegate = null)
    {
        base.OpenWindow(InResultDelegate);
    }

    public void OnSubmitInput()
    {
        // Confirm uses this stored copy, not the field's current text, so text typed but not
        // submitted is not sent.
        InputString = iBox.value;
    }

    public void OnCancel()
    {
        CloseWindow(false);
        iBox.value = string.Empty;
        LB_Input.text = string.Empty;
    }

    public void OnConfirm()
    {
        WebProtocol_EventRegister protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_EventRegister)) as WebProtocol_EventRegister;
        // Empty or unsubmitted input, or a name over 50 characters, is ignored without any
        // message.
        if (protocol == null || string.IsNullOrEmpty(InputString))
            return;

        if (InputString.Length > 50)
            return;
        
        protocol.EventNick = InputString;
        protocol.Request( AckEventRegister, AckEventRegister);

        InputString = string.Empty;
        iBox.value = string.Empty;
        LB_Input.text = string.Empty;
    }

    private void AckEventRegister(int iErrorCode)
    {
        // Failure codes are ignored, so the window stays open with its input already cleared.
        if (iErrorCode == 0)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("Complete"), null);

            // 우편 갱신요청
            Singleton<AccountInfo>.instance.RefreshMessageTime = System.DateTime.MinValue;

            CloseWindow(true);
        }
    }
}
