/*
 * Shows a simpler message box with an icon sprite, a title, a description and Cancel and Confirm
 * buttons. Init caches the widgets and the buttons' starting positions. MessageBox sets the texts
 * and the icon, then FitWindow shows and places the buttons according to the stored Type. Confirm
 * plays a sound and closes with true, while Cancel and the back key close with false.
 */
using UnityEngine;

public class PopupMessageBox_WithImage : Singleton_PrefabUI<PopupMessageBox_WithImage>
{
    private string ConfirmSound;
    // normal objects
    private UISprite SpIcon;

    private UILabel Label_Title;

    private UILabel Desc;
    private GameObject Button_Cancel;
    private GameObject Button_Confirm;
    /// <summary>
    /// Keeping the starting positions lets FitWindow begin from them on each call, so centering one
    /// button never carries over into the next box.
    /// </summary>
    private Vector3 ButtonCancelOriginPos;
    private Vector3 ButtonConfirmOriginPos;

    // Type에 따라 버튼을 재조정.
    MessageBoxType Type;

    /// <summary>
    /// Must run before MessageBox, since it fills every widget field.
    /// </summary>
    public override void Init()
    {
        Desc = transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>();
        Label_Title = transform.FindChild("Anchor_Center/Panel/Label_Title").GetComponent<UILabel>();
        SpIcon = transform.FindChild("Anchor_Center/Panel/Foreground/SpIcon").GetComponent<UISprite>();

        Button_Cancel = transform.FindChild("Anchor_Center/Panel/Button_Cancel").gameObject;
        Button_Confirm = transform.FindChild("Anchor_Center/Panel/Button_Confirm").gameObject;
        ButtonCancelOriginPos = Button_Cancel.transform.localPosition;
        ButtonConfirmOriginPos = Button_Confirm.transform.localPosition;
    }

    /// <summary>
    /// Unlike the hero box, the back key always cancels, even when an MBT_Confirm box hides the
    /// Cancel button.
    /// </summary>
    public override void PressBackKey()
    {
        OnClick_Cancel();
    }

    /// <summary>
    /// _생성시_ 메세지박스의 형태를 정한다. (Type)
    /// 단순 확인, 단순확인, 양자택일 형태가 지원된다.
    /// </summary>
    public void MessageBox(MessageBoxType InType, string strDesc, string IconName, string strTitle = null, ResultDelegate result = null, string InConfirmSound = "Sound_Ui_lobby_button_click")
    {
        // The result delegate goes to OpenWindow, and the Confirm or Cancel click later decides
        // whether it receives true or false.
        OpenWindow(result);
        ConfirmSound = InConfirmSound;

        Type = InType;

        // 내용 갱신.
        Desc.text = strDesc;
        // The icon is chosen by sprite name, so IconName must match a sprite in the atlas the
        // widget uses.
        SpIcon.spriteName = IconName;

        // Only a null title falls back to the localized default.
        if (strTitle != null)
            Label_Title.text = strTitle;
        else
            Label_Title.text =  Localization.Get("NoticeWinTitle");

        FitWindow();
    }

    // 메세지 박스.
    // ingame_back참照
    void FitWindow()
    {
        // Unlike the hero box, the window is never resized; only the buttons are arranged.
        Vector3 ButtonCanelPos = ButtonCancelOriginPos;
        Vector3 ButtonConfirmPos = ButtonConfirmOriginPos;

        // One-button types center that button at x 0, and other Type values keep the previous
        // visibility.
        switch (Type)
        {
            case MessageBoxType.MBT_Both:
                ActiveButton(true, true);

                break;
            case MessageBoxType.MBT_Cancel:
                ButtonCanelPos.x = 0f;

                ActiveButton(true, false);
                break;
            case MessageBoxType.MBT_Confirm:
                ButtonConfirmPos.x = 0f;

                ActiveButton(false, true);
                break;
        }

        Button_Cancel.transform.localPosition = ButtonCanelPos;
        Button_Confirm.transform.localPosition = ButtonConfirmPos;
    }

    private void ActiveButton(bool bCancel, bool bConfirm)
    {
        if (Button_Cancel.activeSelf != bCancel)
            Button_Cancel.SetActive(bCancel);
        if (Button_Confirm.activeSelf != bConfirm)
            Button_Confirm.SetActive(bConfirm);
    }

    // Confirm버튼 프로세스
    public void OnClick_Confirm()
    {
        // The sound plays before the window closes with a true result.
        Singleton<SoundManager>.instance.Active(null, ConfirmSound);

        CloseWindow(true);
    }

    // 닫기.
    public void OnClick_Cancel()
    {
        CloseWindow(false);
    }
}
