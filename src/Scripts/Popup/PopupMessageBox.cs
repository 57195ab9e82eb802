/*
 * Shared modal message box with confirm and/or cancel buttons. Init caches widgets and records
 * their default sizes and positions, then hides the window. MessageBox opens it with a result
 * delegate, fills in the texts and calls FitWindow. FitWindow rebuilds the layout from those saved
 * defaults, so repeated calls do not accumulate. The buttons reach OnClick_Confirm or
 * OnClick_Cancel, which close the window with true or false.
 */
using UnityEngine;

public class PopupMessageBox : Singleton_PrefabUI<PopupMessageBox>
{
    private string ConfirmSound;

    private UISprite Background;
    private UISprite BackgroundFrame;
    private UISprite Foreground;
    private UISprite BG_Title;

    private UILabel Label_Title;
    private UILabel Desc;

    private GameObject Button_Cancel;
    private GameObject Button_Confirm;

    private UILabel LbButtonCancel;
    private UILabel LbButtonConfirm;

    private Vector3 Default_TitleLabelPos;
    private Vector3 Default_TitleBGPos;

    /// <summary>
    /// The three saved sizes keep only x = width and y = height. FitWindow adds the extra height to
    /// y, and Init must fill them before any MessageBox call.
    /// </summary>
    private Vector3 Default_BackgroundSize = new Vector3();
    private Vector3 Default_BackgroundFrameSize = new Vector3();
    private Vector3 Default_ForegroundSize = new Vector3();

    private Vector3 Default_ButtonCanelPos;
    private Vector3 Default_ButtonConfirmPos;

    private MessageBoxType Type;

	public override void Init () 
    {
        Background = this.transform.FindChild("Anchor_Center/Panel/Background").GetComponent<UISprite>();
        BackgroundFrame = this.transform.FindChild("Anchor_Center/Panel/Background_Frame").GetComponent<UISprite>();
        Foreground = this.transform.FindChild("Anchor_Center/Panel/Foreground").GetComponent<UISprite>();
        Desc = this.transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>();

        BG_Title = this.transform.FindChild("Anchor_Center/Panel/Background_Title").GetComponent<UISprite>();
        Label_Title = this.transform.FindChild("Anchor_Center/Panel/Label_Title").GetComponent<UILabel>();

        Button_Cancel = this.transform.FindChild("Anchor_Center/Panel/Button_Cancel").gameObject;
        LbButtonCancel = Button_Cancel.transform.FindChild("LbCancel").GetComponent<UILabel>();
        Button_Confirm = this.transform.FindChild("Anchor_Center/Panel/Button_Confirm").gameObject;
        LbButtonConfirm = Button_Confirm.transform.FindChild("LbConfirm").GetComponent<UILabel>();

        Default_TitleBGPos = BG_Title.gameObject.transform.localPosition;
        Default_TitleLabelPos = Label_Title.gameObject.transform.localPosition;

        Default_ButtonCanelPos = Button_Cancel.transform.localPosition;
        Default_ButtonConfirmPos = Button_Confirm.transform.localPosition;

        Default_BackgroundSize.x = Background.width;
        Default_BackgroundSize.y = Background.height;

        Default_BackgroundFrameSize.x = BackgroundFrame.width;
        Default_BackgroundFrameSize.y = BackgroundFrame.height;
        Default_ForegroundSize.x = Foreground.width;
        Default_ForegroundSize.y = Foreground.height;

        // Clears the inherited um delegate so no callback is left over from before Init.
        um = null;


        // Retargets every UIButtonMessage under this popup to this object, so button clicks reach
        // the OnClick_ methods defined here.
        UIButtonMessage[] uibmg = base.gameObject.GetComponentsInChildren<UIButtonMessage>();
        for (int i = 0; i < uibmg.Length; i++)
        {
            uibmg[i].target = base.gameObject;
        }

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Back acts as Cancel when the cancel button is shown, otherwise as Confirm. With neither
    /// visible it does nothing.
    /// </summary>
    public override void PressBackKey()
    {
        if (Button_Cancel.activeSelf)
        {
            OnClick_Cancel();
        }
        else if (Button_Confirm.activeSelf)
        {
            OnClick_Confirm();
        }
    }

    /// <summary>
    /// Null title, confirm or cancel strings fall back to localized defaults. Any alignment other
    /// than Left or Center gets a Right pivot.
    /// </summary>
    public void MessageBox(MessageBoxType InType, string strDesc, ResultDelegate result = null, string strTitle = null, string strConfirm = null, string strCancel = null, TextAlignment ta = TextAlignment.Center, string InConfirmSound = "Sound_Ui_lobby_button_click")
    {
        OpenWindow(result);

        ConfirmSound = InConfirmSound;

        Type = InType;
        Desc.text = strDesc;

		if(ta == TextAlignment.Left)
		{
			Desc.pivot = UIWidget.Pivot.Left;
		}
		else if(ta == TextAlignment.Center)
		{
			Desc.pivot = UIWidget.Pivot.Center;
		}
		else
		{
			Desc.pivot = UIWidget.Pivot.Right;
		}

        if (strTitle != null)
            Label_Title.text = strTitle;
        else
            Label_Title.text = Localization.Get("NoticeWinTitle");

        if (strConfirm != null)
        {
            LbButtonConfirm.text = strConfirm;		
        }
        else
        {
            LbButtonConfirm.text = Localization.Get("Confirm");		
        }

        if (strCancel != null)
        {
            LbButtonCancel.text = strCancel;		
        }
        else
        {
            LbButtonCancel.text = Localization.Get("Cancel");		
        }

        // Layout runs after the description text is set, because FitWindow measures Desc.height.
        FitWindow();
    }

    private void FitWindow()
    {
        // fGap is the scaled text height plus a 12-unit margin. The window only grows when fGap
        // exceeds the default foreground height. Example: text 100 high at scale 1 gives fGap 112.
        // With a default foreground of 80, fBGGap is 112 - 80 + 12 = 44, so all three panels grow
        // by 44.
        float fGap = Desc.height * Desc.gameObject.transform.localScale.y + 12f;
        float fBGGap = 0f;
        if(fGap > Default_ForegroundSize.y)
        {
            fBGGap = fGap - Default_ForegroundSize.y  + 12f;
        }
        Foreground.height = Mathf.CeilToInt(Default_ForegroundSize.y + fBGGap);
        Background.height = Mathf.CeilToInt(Default_BackgroundSize.y + fBGGap);
        BackgroundFrame.height = Mathf.CeilToInt(Default_BackgroundFrameSize.y + fBGGap);

        Vector3 vButPos_C = Default_ButtonCanelPos;
        Vector3 vButPos_F = Default_ButtonConfirmPos;

        // Single-button types centre the remaining button at x = 0. A type not listed here leaves
        // button visibility as it was.
        switch (Type)
        {
            case MessageBoxType.MBT_Both:
                ActiveButton(true, true);
                break;
            case MessageBoxType.MBT_Cancel:
                vButPos_C.x = 0f;
                ActiveButton(true, false);
                break;
            case MessageBoxType.MBT_Confirm:
                vButPos_F.x = 0f;
                ActiveButton(false, true);
                break;
        }

        // Buttons move down and the title moves up by half the growth. Example: 44 extra height
        // shifts each by 22, keeping them at the enlarged panel's edges.
        vButPos_C.y -= fBGGap * 0.5f;
        vButPos_F.y -= fBGGap * 0.5f;

        Button_Cancel.transform.localPosition = vButPos_C;
        Button_Confirm.transform.localPosition = vButPos_F;

        Vector3 vTitlePos_BG = Default_TitleBGPos;
        Vector3 vTitlePos_Label = Default_TitleLabelPos;
        vTitlePos_BG.y += fBGGap * 0.5f;
        vTitlePos_Label.y += fBGGap * 0.5f;

        BG_Title.gameObject.transform.localPosition = vTitlePos_BG;
        Label_Title.gameObject.transform.localPosition = vTitlePos_Label;
    }

    /// <summary>
    /// Calls SetActive only on a button whose state differs from the requested one.
    /// </summary>
    private void ActiveButton(bool bCancel, bool bConfirm)
    {
        if (Button_Cancel.activeSelf != bCancel)
            Button_Cancel.SetActive(bCancel);
        if (Button_Confirm.activeSelf != bConfirm)
            Button_Confirm.SetActive(bConfirm);
    }

    public void OnClick_Confirm()
    {
        // Plays the sound chosen in MessageBox before closing. Cancel plays none.
        Singleton<SoundManager>.instance.Active(null, ConfirmSound);

        CloseWindow(true);
    }

    public void OnClick_Cancel()
    {
        CloseWindow(false);
    }

    /// <summary>
    /// These setters change the text after MessageBox without re-running FitWindow.
    /// </summary>
    public void SetConfirmName(string Confirm)
    {
        LbButtonConfirm.text = Confirm;
    }

    public void SetCancelName(string Cancel)
    {
        LbButtonCancel.text = Cancel;
    }

    public void SetTitleName(string Title)
    {
        Label_Title.text = Title;
    }
}
