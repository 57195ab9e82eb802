using UnityEngine;

public class PopupUI_InputBox : Singleton_PrefabUI<PopupUI_InputBox>
{
    public enum EInputType
    {
        None = 0,
        NickName,
        GuildName,
        ChatChannel
    }

    private EInputType inputType = EInputType.None;
    public string InputString;

    UIInput iBox;
    UILabel LbTitle;
    UILabel LbDesc;
    UILabel LB_Input;
    
    public override void Init()
    {
        LbTitle = transform.FindChild("Anchor_Center/PN_InputBox/Label_Title").GetComponent<UILabel>();
        LbDesc = transform.FindChild("Anchor_Center/PN_InputBox/LbDesc").GetComponent<UILabel>();
        iBox = transform.FindChild("Anchor_Center/PN_InputBox/InputBox").GetComponent<UIInput>();
        LB_Input = iBox.transform.FindChild("LB_Input").GetComponent<UILabel>();
    }

    public override void PressBackKey()
    {
        OnCancel();
    }

    public void OpenWindow(ResultDelegate InResultDelegate = null, int charLimit = 50, EInputType InInputType = EInputType.None, string title = "", string Desc = "")
    {
        base.OpenWindow(InResultDelegate);
        InputString = string.Empty;
        inputType = InInputType;
            
        if (string.IsNullOrEmpty(title) == true)
        {
            LbTitle.text = Localization.Get("NoticeWinTitle");
        }
        else
        {
            LbTitle.text = title;
        }

        LbDesc.text = Desc;
        iBox.characterLimit = charLimit;
    }

	public void OnCancel()
	{
		CloseWindow(false);

        iBox.value = string.Empty;
        LB_Input.text = string.Empty;
        InputString = string.Empty;
	}

    bool CheckNickName()
    {
        // 변경할 닉네임이랑 원래 닉네임이랑 같을 때
        if (string.Compare(LB_Input.text, Singleton<AccountInfo>.instance.Account.NickName) == 0)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorShopNickName"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return false;
        }
        else if (LB_Input.text.Length < 2)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ExistNickName"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return false;
        }
        else if (!Utility.Game.FilterCharacter_EnKrNumber(LB_Input.text))
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("InvaildNickName"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return false;
        }
#if UNITY_EDITOR
#else
        else if (!Utility.Game.CheckFilterNickWord(LB_Input.text))
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("FilterString"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return false;
        }
#endif
        return true;
    }

    bool CheckGuildName()
    {
        if (LB_Input.text.Length < 4)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildName"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return false;
        }
        else if (!Utility.Game.FilterCharacter_EnKrNumber(LB_Input.text))
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("InvaildString"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return false;
        }
#if UNITY_EDITOR
#else
        else if (!Utility.Game.CheckFilterNickWord(LB_Input.text))
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("FilterString"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return false;
        }
#endif
        return true;
    }

	public void OnClickConfirm()
	{
        InputString = LB_Input.text;

        InputString = InputString.Replace("\r", " ");
        InputString = InputString.Replace("\n", " ");
        InputString = InputString.Replace('\r', ' ');

        bool bConfirm = false;
        switch (inputType)
        {
            case EInputType.NickName:
                bConfirm = CheckNickName();
                break;
            case EInputType.GuildName:
                bConfirm = CheckGuildName();
                break;
            default:
                bConfirm = true;
                break;
        }

        // 마지막 체크
        if (string.IsNullOrEmpty(InputString))
            bConfirm = false;

        CloseWindow(bConfirm);

        iBox.value = string.Empty;
        LB_Input.text = string.Empty;
	}
}
