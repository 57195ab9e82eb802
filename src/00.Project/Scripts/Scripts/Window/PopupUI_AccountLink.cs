/*
 * Shows the account-link popup, which toggles Facebook login. Opening it sets the button label
 * from the current login state. A click asks for confirmation through PopupMessageBox, and on yes
 * starts login or logout through FacebookHandler with this object as its target. On success,
 * LoginCallback and LogoutCallback close the popup, force a garbage collection and reload scene 0,
 * and the logout path also clears the stored guest key and resets the auth type to Guest.
 */
using UnityEngine;
using System;

public class PopupUI_AccountLink : Singleton_PrefabUI<PopupUI_AccountLink>
{
    private UILabel LbFacebookLink;

    /// <summary>
    /// Only the link button's label is cached; the label is refreshed on each OpenWindow.
    /// </summary>
    public override void Init()
    {
        Transform Root = transform.FindChild("Anchor_Center/Panel_Root/Center");

        LbFacebookLink = Root.FindChild("BtFacebookLink/Label").GetComponent<UILabel>();
        
    }

    public override void PressBackKey()
    {
        ClosePopup();
    }

    public void OpenWindow(ResultDelegate resultDele = null)
    {
        base.OpenWindow(resultDele);

        // The same button reads "FacebookLogout" while logged in and "FacebookLink" otherwise.
        if (FB.IsLoggedIn == true)
            LbFacebookLink.text = Localization.Get("FacebookLogout");
        else
            LbFacebookLink.text = Localization.Get("FacebookLink");
    }

    public void OnClick_FacebookLink()
    {
        // Which confirmation is shown depends on the login state, and its callback does the work.
        if (FB.IsLoggedIn == true)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("NoticeWantLogout"), Callback_FacebookLogout, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
        }
        else
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("AccountLinkPopup"), Callback_FacebookLink, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
        }
    }

    private void Callback_FacebookLink(bool bResult)
    {
        if (bResult == true)
        {
            // If the SDK isn't initialized, scene 0 is reloaded instead of starting a login.
            if (FB.IsInitialized == true)
            {
                Singleton<FacebookHandler>.instance.Target = gameObject;
                Singleton<FacebookHandler>.instance.CallFBLogin(true);
            }
            else
            {
                // Reloading scene 0 restarts from the first scene in the build list.
                Application.LoadLevel(0);
            }
        }
    }

    private void Callback_FacebookLogout(bool bResult)
    {
        if (bResult == false)
            return;

        Singleton<FacebookHandler>.instance.Target = gameObject;
        Singleton<FacebookHandler>.instance.CallFBLogout();
    }

    private void LoginCallback(bool bResult)
    {
        if (bResult == true)
        {
            // The window closes with true before the scene reload.
            CloseWindow(true);

            GC.Collect();

            Application.LoadLevel(0);
        }
    }

    private void LogoutCallback(bool bResult)
    {
        if (bResult == true)
        {
            // The stored guest key is deleted and the auth type and identifier are reset before
            // the reload, so the restart begins as a fresh guest.
            EncryptedPlayerPrefs.DeleteKey("LocalGuestUserKey");
            AccountInfo.AuthType = AccountInfo.EAuthType.Guest;
            AccountInfo.UniqueIdentifier = string.Empty;

            CloseWindow(true);

            GC.Collect();

			Application.LoadLevel( 0 );
        }
    }

    /// <summary>
    /// Shared by the back key and the close button, and always reports false.
    /// </summary>
    public void ClosePopup()
    {
        CloseWindow(false);
    }
}
