/*
 * Builds and drives the settings popup: Init caches its NGUI widgets once by hierarchy path, and
 * OpenWindow loads the account flags, refreshes every tab from PlayerPrefs and the account
 * singleton, then shows the last selected tab. Each click handler writes one preference or account
 * flag and redraws through UpdateBattleScene or UpdateSound, so those refresh methods are where
 * defaults get written and where sound mute actually takes effect. Account actions (linking,
 * logout, withdrawal, coupons) go through PopupMessageBox confirmations whose callbacks call the
 * social handlers or WebClientController. The withdrawal, login and logout paths end by reloading
 * scene 0.
 */
using System;
using UnityEngine;

public class PopupUI_Configuration : Singleton_PrefabUI<PopupUI_Configuration> {
    private int SelectedLanguage = 0;

    //-----------------------------------------------------
    //Tab
    //-----------------------------------------------------
    private int SelectedTab = 0;
    /// <summary>
    /// Tabs[i] and TabGroups[i] are paired by index; SelectTab walks both arrays together, so the
    /// two must keep the same length and order.
    /// </summary>
    private UISprite[] Tabs = new UISprite[4];
    /// <summary>
    /// Index order is fixed by Init: 0 BattleScene, 1 Sound, 2 GameInfo, 3 Language, matching
    /// OnClick_Tab1 to OnClick_Tab4.
    /// </summary>
    private GameObject[] TabGroups = new GameObject[4];

    //-----------------------------------------------------
    //Panel_Root
    //-----------------------------------------------------
    private GameObject Panel_Root;

    //-----------------------------------------------------
    //BattleScene
    //-----------------------------------------------------
    private UISprite BattleEndAlarm_TurnOn;
    /// <summary>
    /// Each option is a pair of sprites; SetCheckBox marks exactly one of the pair as checked, so
    /// the pair always shows one state.
    /// </summary>
    private UISprite BattleEndAlarm_TurnOff;
    private UISprite AutoAppExit_TurnOn;
    private UISprite AutoAppExit_TurnOff;
    private UISprite GraphicEff_High;
    private UISprite GraphicEff_Low;
    private UISprite BuffIcon_TurnOn;
    private UISprite BuffIcon_TurnOff;
    private UISprite Damage_TurnOn;
    private UISprite Damage_TurnOff;
    private UISprite HPBar_TurnOn;
    private UISprite HPBar_TurnOff;
    private UISprite Key_TurnOn;
    private UISprite Key_TurnOff;

    //-----------------------------------------------------
    //Sound
    //-----------------------------------------------------
    private UISprite BGM_TurnOn;
    /// <summary>
    /// Filled by UpdateSound, which also applies the mute state to the music and sound managers.
    /// </summary>
    private UISprite BGM_TurnOff;
    private UISprite EffectSound_TurnOn;
    private UISprite EffectSound_TurnOff;

    //-----------------------------------------------------
    //GameInfo
    //-----------------------------------------------------
    private UILabel AccountLevel;
    /// <summary>
    /// Both labels are rewritten on every OpenWindow by UpdateGameInfo.
    /// </summary>
    private UILabel NickName;
    private GameObject Coupon;
    private GameObject Logout;
    private UILabel LbLogout;
    private UILabel Label_Coupon;
    /// <summary>
    /// Each link label is looked up only for its own auth type in Init; for other auth types it
    /// stays null.
    /// </summary>
    private UILabel LbFacebookLink;
    private UILabel LbTwitterLink;

    //-----------------------------------------------------
    //Language
    //-----------------------------------------------------
    private UIGrid LanguageGrid;

    //개인정보공개(아이템지급설정, 메시지수신설정)
    private bool bIsAllowProfile = false;
    /// <summary>
    /// Local copies of the two account flags, loaded in OpenWindow; the toggle handlers compare
    /// against them to skip saves that would change nothing.
    /// </summary>
    private bool bIsAllowMsg = false;

    //계정탈퇴
    private GameObject Button_MemberLeave;

    /// <summary>
    /// Resolves every widget by path under the prefab. Transform.FindChild returns null for a
    /// missing path, so renaming a child in the prefab makes the chained .gameObject or
    /// GetComponent access throw here.
    /// </summary>
    public override void Init() {
        Panel_Root = gameObject.transform.FindChild("Anchor_Center/Panel_Root").gameObject;

        for(int i = 0; i < Tabs.Length; ++i) {
            // For i = 0 the path is "Tabs/Button_Tab1/Background"; tab numbering in the prefab
            // starts at 1.
            Tabs[i] = Panel_Root.transform.FindChild("Tabs/Button_Tab" + (i + 1) + "/Background").gameObject.GetComponent<UISprite>();
        }

        TabGroups[0] = Panel_Root.transform.FindChild("Center/BattleScene").gameObject;
        TabGroups[1] = Panel_Root.transform.FindChild("Center/Sound").gameObject;
        TabGroups[2] = Panel_Root.transform.FindChild("Center/GameInfo").gameObject;
        TabGroups[3] = Panel_Root.transform.FindChild("Center/Language").gameObject;

        LanguageGrid = TabGroups[3].transform.FindChild("grid").GetComponent<UIGrid>();
        BattleEndAlarm_TurnOn = Panel_Root.transform.FindChild("Center/BattleScene/BattleEndAlarm/Button_TurnOn/Background").GetComponent<UISprite>();
        BattleEndAlarm_TurnOff = Panel_Root.transform.FindChild("Center/BattleScene/BattleEndAlarm/Button_TurnOff/Background").GetComponent<UISprite>();
        AutoAppExit_TurnOn = Panel_Root.transform.FindChild("Center/BattleScene/AutoAppExit/Button_TurnOn/Background").GetComponent<UISprite>();
        AutoAppExit_TurnOff = Panel_Root.transform.FindChild("Center/BattleScene/AutoAppExit/Button_TurnOff/Background").GetComponent<UISprite>();
        GraphicEff_High = Panel_Root.transform.FindChild("Center/BattleScene/EffectQuality/Button_TurnOn/Background").GetComponent<UISprite>();
        GraphicEff_Low = Panel_Root.transform.FindChild("Center/BattleScene/EffectQuality/Button_TurnOff/Background").GetComponent<UISprite>();
        BuffIcon_TurnOn = Panel_Root.transform.FindChild("Center/BattleScene/ShowBuffIcon/Button_TurnOn/Background").GetComponent<UISprite>();
        BuffIcon_TurnOff = Panel_Root.transform.FindChild("Center/BattleScene/ShowBuffIcon/Button_TurnOff/Background").GetComponent<UISprite>();
        Damage_TurnOn = Panel_Root.transform.FindChild("Center/BattleScene/ShowDamage/Button_TurnOn/Background").GetComponent<UISprite>();
        Damage_TurnOff = Panel_Root.transform.FindChild("Center/BattleScene/ShowDamage/Button_TurnOff/Background").GetComponent<UISprite>();
        HPBar_TurnOn = Panel_Root.transform.FindChild("Center/BattleScene/ShowHPBar/Button_TurnOn/Background").GetComponent<UISprite>();
        HPBar_TurnOff = Panel_Root.transform.FindChild("Center/BattleScene/ShowHPBar/Button_TurnOff/Background").GetComponent<UISprite>();
        // The keyboard row is hidden, so the Key sprite pair has no visible row.
        Panel_Root.transform.FindChild("Center/BattleScene/ShowKeyboard").gameObject.SetActive(false);

        BGM_TurnOn = Panel_Root.transform.FindChild("Center/Sound/BGM/Button_TurnOn/Background").GetComponent<UISprite>();
        BGM_TurnOff = Panel_Root.transform.FindChild("Center/Sound/BGM/Button_TurnOff/Background").GetComponent<UISprite>();
        EffectSound_TurnOn = Panel_Root.transform.FindChild("Center/Sound/EffectSound/Button_TurnOn/Background").GetComponent<UISprite>();
        EffectSound_TurnOff = Panel_Root.transform.FindChild("Center/Sound/EffectSound/Button_TurnOff/Background").GetComponent<UISprite>();

        AccountLevel = Panel_Root.transform.FindChild("Center/GameInfo/Line1/Label_AccountLevel").GetComponent<UILabel>();
        NickName = Panel_Root.transform.FindChild("Center/GameInfo/Line1/Label_NickName").GetComponent<UILabel>();
        // The auth number is written once here, not in UpdateData, so it shows the AccountInfo
        // values as they were when Init ran.
        UILabel AuthNumber = Panel_Root.transform.FindChild("Center/GameInfo/Line2/Label").GetComponent<UILabel>();
        // The StringBuilder is shared through Utility.Game, so it is cleared before use and again
        // afterwards to leave no text behind for other callers.
        Utility.Game.stringBuilder.Length = 0;

        // The argument is the auth type's integer followed directly by the identifier; an AuthType
        // whose int value is 2 with identifier "abc" gives "2abc" for the format's {0}.
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("ConfigAuthNumber"), ((int)AccountInfo.AuthType).ToString() + AccountInfo.UniqueIdentifier);
        AuthNumber.text = Utility.Game.stringBuilder.ToString();
        Utility.Game.stringBuilder.Length = 0;

        Coupon = Panel_Root.transform.FindChild("Center/GameInfo/Button_Coupon").gameObject;

        GameObject uiGameInfo = Panel_Root.transform.FindChild("Center/GameInfo").gameObject;
        // Only one login button shows for a linked account. Its label is chosen once, from the
        // login state at the time Init runs.
        if (AccountInfo.AuthType == AccountInfo.EAuthType.Facebook) {
            uiGameInfo.transform.FindChild("TWLoginButton").gameObject.SetActive(false);
            uiGameInfo.transform.FindChild("FBLoginButton").gameObject.SetActive(true);
            LbFacebookLink = uiGameInfo.transform.FindChild("FBLoginButton/Label").GetComponent<UILabel>();

            if (FB.IsLoggedIn)
                LbFacebookLink.text = Localization.Get("Logout");
            else
                LbFacebookLink.text = Localization.Get("FacebookLink");
        }
        else if (AccountInfo.AuthType == AccountInfo.EAuthType.Twitter) {
            uiGameInfo.transform.FindChild("TWLoginButton").gameObject.SetActive(true);
            uiGameInfo.transform.FindChild("FBLoginButton").gameObject.SetActive(false);
            LbTwitterLink = uiGameInfo.transform.FindChild("TWLoginButton/Label").GetComponent<UILabel>();

            if (Singleton<TwitterHandler>.instance.IsLogined)
                LbTwitterLink.text = Localization.Get("Logout");
            else
                LbTwitterLink.text = Localization.Get("TwitterLink");
        }
        else if (AccountInfo.AuthType == AccountInfo.EAuthType.Guest) {
            // Guests see both link buttons; their labels are never looked up, so LbFacebookLink
            // and LbTwitterLink stay null.
            uiGameInfo.transform.FindChild("TWLoginButton").gameObject.SetActive(true);
            uiGameInfo.transform.FindChild("FBLoginButton").gameObject.SetActive(true);
        }

        // Points every NGUI UIButtonMessage under the popup at this object, so each button's
        // function name (such as OnClick_Tab1) is sent to the handlers below.
        UIButtonMessage[] Buttons = base.gameObject.GetComponentsInChildren<UIButtonMessage>();

        for(int i = 0; i < Buttons.Length; ++i) {
            Buttons[i].target = base.gameObject;
        }

        Button_MemberLeave = Panel_Root.transform.FindChild("Center/GameInfo/Button_MemberLeave").gameObject;
        Button_MemberLeave.SetActive (false);             // hide for now.
        // 언어설정 숨김
        int language = 0;
        if( PlayerPrefs.HasKey( "LanguageValue" ) )
            language = PlayerPrefs.GetInt( "LanguageValue" , 1);

        // Deactivates the last tab's button object, so the Language tab cannot be clicked, though
        // SelectTab still toggles its group.
        Tabs[Tabs.Length - 1].transform.parent.gameObject.SetActive(false);

        Utility.Game.stringBuilder.Length = 0;
    }

    /// <summary>
    /// The back key takes the same path as the close button.
    /// </summary>
    public override void PressBackKey() {
        OnClick_Close();
    }

    /// <summary>
    /// With b true, TurnOn gets "check" and TurnOff gets "checkpanel"; with b false the two names
    /// swap.
    /// </summary>
    private void SetCheckBox(UISprite TurnOn, UISprite TurnOff, bool b) {
        if(b) {
            TurnOn.spriteName = "check";
            TurnOff.spriteName = "checkpanel";
        }
        else {
            TurnOn.spriteName = "checkpanel";
            TurnOff.spriteName = "check";
        }
    }

    private void UpdateGameInfo() {
        AccountLevel.text = string.Format(Localization.Get("Config_AccountLevel"), Singleton<AccountInfo>.instance.Account.Level);
        NickName.text = string.Format(Localization.Get("Config_NickName"), Singleton<AccountInfo>.instance.Account.NickName);
    }

    /// <summary>
    /// Missing keys are written with defaults first, so the GetInt calls below always read a stored
    /// value. Only 1 counts as on: a stored 2 shows the row as off.
    /// </summary>
    private void UpdateBattleScene() {
        if(!PlayerPrefs.HasKey("AlwaysShowHPBar")) {
            PlayerPrefs.SetInt("AlwaysShowHPBar", 1);
        }
        if(!PlayerPrefs.HasKey("ShowBuffIcon")) {
            PlayerPrefs.SetInt("ShowBuffIcon", 1);
        }
        if(!PlayerPrefs.HasKey("ShowDamage")) {
            PlayerPrefs.SetInt("ShowDamage", 1);
        }
        if(!PlayerPrefs.HasKey("GraphicEffectQuality")) {
            PlayerPrefs.SetInt("GraphicEffectQuality", 1);
        }
        if(!PlayerPrefs.HasKey("AutoAppExit")) {
            PlayerPrefs.SetInt("AutoAppExit", 0);
        }
        if(!PlayerPrefs.HasKey("BattleEndAlarm")) {
            PlayerPrefs.SetInt("BattleEndAlarm", 0);
        }
        if(!PlayerPrefs.HasKey("AlwaysShowKey")) {
            PlayerPrefs.SetInt("AlwaysShowKey", 1);
        }

        int v = PlayerPrefs.GetInt("AlwaysShowHPBar");
        SetCheckBox(HPBar_TurnOn, HPBar_TurnOff, v == 1);
        v = PlayerPrefs.GetInt("ShowBuffIcon");
        SetCheckBox(BuffIcon_TurnOn, BuffIcon_TurnOff, v == 1);
        v = PlayerPrefs.GetInt("ShowDamage");
        SetCheckBox(Damage_TurnOn, Damage_TurnOff, v == 1);
        v = PlayerPrefs.GetInt("GraphicEffectQuality");
        SetCheckBox(GraphicEff_High, GraphicEff_Low, v == 1);
        v = PlayerPrefs.GetInt("AutoAppExit");
        SetCheckBox(AutoAppExit_TurnOn, AutoAppExit_TurnOff, v == 1);
        v = PlayerPrefs.GetInt("BattleEndAlarm");
        SetCheckBox(BattleEndAlarm_TurnOn, BattleEndAlarm_TurnOff, v == 1);
        // The keyboard flag is cleared on every refresh whatever AlwaysShowKey holds; KeyManager
        // then redraws the key icons.
        UIKeyboardIcon.bShowKeyboard = false;
        KeyManager.UpdateKeyIcons();
    }

    /// <summary>
    /// Writes defaults of 1 for both keys, then applies them. Mute tests == 0 while the checkbox
    /// tests == 1, so a stored 2 leaves the sound unmuted but shows the checkbox as off.
    /// </summary>
    private void UpdateSound() {
        if(!PlayerPrefs.HasKey("UseBGM")) {
            PlayerPrefs.SetInt("UseBGM", 1);
        }

        if(!PlayerPrefs.HasKey("UseEffectSound")) {
            PlayerPrefs.SetInt("UseEffectSound", 1);
        }

        int v = PlayerPrefs.GetInt("UseBGM");
        Singleton<MusicManager>.instance.SetMute(v == 0);
        SetCheckBox(BGM_TurnOn, BGM_TurnOff, v == 1);
        v = PlayerPrefs.GetInt("UseEffectSound");
        Singleton<SoundManager>.instance.SetMute(v == 0);
        SetCheckBox(EffectSound_TurnOn, EffectSound_TurnOff, v == 1);
    }

    /// <summary>
    /// Runs each tab's refresh in turn; the GameInfo labels and default preference values are ready
    /// before the window shows.
    /// </summary>
    private void UpdateData() {
        UpdateGameInfo();
        UpdateBattleScene();
        UpdateSound();
    }

    /// <summary>
    /// The flags are copied before any toggle can run, so the AllowProfile and AllowMsg handlers
    /// start from the account's current values. SelectedTab survives between openings, so the popup
    /// reopens on the tab last used.
    /// </summary>
    public void OpenWindow(ResultDelegate resultDele = null) {
        base.OpenWindow(resultDele);

        bIsAllowMsg = Singleton<AccountInfo>.instance.Account.AllowRecvMsg;
        bIsAllowProfile = Singleton<AccountInfo>.instance.Account.AllowOpenProfilePhoto;

        UpdateData();
        SelectTab(SelectedTab);
    }

    /// <summary>
    /// SetActive is called only when a group's state differs. An index outside 0 to 3 matches no
    /// tab, which hides every group and turns every tab off, yet it is still stored in SelectedTab.
    /// </summary>
    private void SelectTab(int Index) {
        for(int i = 0; i < Tabs.Length; ++i) {
            bool Selected = (i == Index);

            if(TabGroups[i].activeSelf != Selected) {
                TabGroups[i].SetActive(Selected);
            }

            if(Selected) {
                Tabs[i].spriteName = "HeroTabOn";
            }
            else {
                Tabs[i].spriteName = "HeroTabOff";
            }
        }

        SelectedTab = Index;
    }

    /// <summary>
    /// Called by name through UIButtonMessage; each sets the tab whose index matches its position
    /// in TabGroups.
    /// </summary>
    public void OnClick_Tab1() {
        SelectTab(0);
    }
    public void OnClick_Tab2() {
        SelectTab(1);
    }
    public void OnClick_Tab3() {
        SelectTab(2);
    }
    public void OnClick_Tab4() {
        SelectTab(3);
    }

    /// <summary>
    /// Calls um with true when it is set, then deactivates the popup only if it is still active, so
    /// a second call only repeats the um call.
    /// </summary>
    public void OnClick_Close() {
        if(um != null) {
            um(true);
        }

        if(gameObject.activeSelf) {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Each sound handler stores 1 or 0, then UpdateSound both redraws the pair and applies the new
    /// mute state at once.
    /// </summary>
    public void OnClick_EffectSound_TurnOn() {
        PlayerPrefs.SetInt("UseEffectSound", 1);
        UpdateSound();
    }
    public void OnClick_EffectSound_TurnOff() {
        PlayerPrefs.SetInt("UseEffectSound", 0);
        UpdateSound();
    }

    public void OnClick_BGM_TurnOn() {
        PlayerPrefs.SetInt("UseBGM", 1);
        UpdateSound();
    }
    public void OnClick_BGM_TurnOff() {
        PlayerPrefs.SetInt("UseBGM", 0);
        UpdateSound();
    }

    /// <summary>
    /// The battle handlers only store the value; UpdateBattleScene redraws the checkboxes from
    /// PlayerPrefs.
    /// </summary>
    public void OnClick_BuffIcon_TurnOn() {
        PlayerPrefs.SetInt("ShowBuffIcon", 1);
        UpdateBattleScene();
    }
    public void OnClick_BuffIcon_TurnOff() {
        PlayerPrefs.SetInt("ShowBuffIcon", 0);
        UpdateBattleScene();
    }

    public void OnClick_HPBar_TurnOn() {
        PlayerPrefs.SetInt("AlwaysShowHPBar", 1);
        UpdateBattleScene();
    }
    public void OnClick_HPBar_TurnOff() {
        PlayerPrefs.SetInt("AlwaysShowHPBar", 0);
        UpdateBattleScene();
    }

    /// <summary>
    /// Stores AlwaysShowKey; UpdateBattleScene then refreshes the key icons through KeyManager.
    /// </summary>
    public void OnClick_Key_TurnOn() {
        PlayerPrefs.SetInt("AlwaysShowKey", 1);
        UpdateBattleScene();
    }
    public void OnClick_Key_TurnOff() {
        PlayerPrefs.SetInt("AlwaysShowKey", 0);
        UpdateBattleScene();
    }

    public void OnClick_Damage_TurnOn() {
        PlayerPrefs.SetInt("ShowDamage", 1);
        UpdateBattleScene();
    }
    public void OnClick_Damage_TurnOff() {
        PlayerPrefs.SetInt("ShowDamage", 0);
        UpdateBattleScene();
    }

    /// <summary>
    /// High quality is stored as 1 and low as 0, matching the GraphicEff_High and GraphicEff_Low
    /// pair.
    /// </summary>
    public void OnClick_EffectQuaility_High() {
        PlayerPrefs.SetInt("GraphicEffectQuality", 1);
        UpdateBattleScene();
    }
    public void OnClick_EffectQuaility_Low() {
        PlayerPrefs.SetInt("GraphicEffectQuality", 0);
        UpdateBattleScene();
    }

    /// <summary>
    /// Returns early when nothing changes, so a repeated click sends no request. Otherwise both
    /// flags are written to the account and WebProtocol_SaveOption is sent with null callbacks, so
    /// its result is not seen here.
    /// </summary>
    public void OnClick_AllowProfile_TurnOn() {
        if (bIsAllowProfile == true)
            return;

        bIsAllowProfile = true;
        Singleton<AccountInfo>.instance.Account.AllowRecvMsg = bIsAllowMsg;
        Singleton<AccountInfo>.instance.Account.AllowOpenProfilePhoto = bIsAllowProfile;
        Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_SaveOption), null, null);
        UpdateBattleScene();
    }

    public void OnClick_AllowProfile_TurnOff() {
        if (bIsAllowProfile == false)
            return;

        bIsAllowProfile = false;
        Singleton<AccountInfo>.instance.Account.AllowRecvMsg = bIsAllowMsg;
        Singleton<AccountInfo>.instance.Account.AllowOpenProfilePhoto = bIsAllowProfile;
        Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_SaveOption), null, null);
        UpdateBattleScene();
    }

    /// <summary>
    /// While KakaoLocalUser reports messages blocked, only a notice is shown and the flag stays
    /// unchanged. Otherwise the same no-change check and save sequence as the profile toggle
    /// applies.
    /// </summary>
    public void OnClick_AllowMsg_TurnOn()
	{
		if ( KakaoLocalUser.Instance.messageBlocked )
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
				MessageBoxType.MBT_Confirm,
				Localization.Get( "NeedAllowKakaoMessageRecv" ),
				null, null, null, null, TextAlignment.Center );
			return;
		}
        else
        {
			if ( bIsAllowMsg == true )
				return;
		}

        bIsAllowMsg = true;
        Singleton<AccountInfo>.instance.Account.AllowRecvMsg = bIsAllowMsg;
        Singleton<AccountInfo>.instance.Account.AllowOpenProfilePhoto = bIsAllowProfile;
        Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_SaveOption), null, null);
        UpdateBattleScene();
    }

    /// <summary>
    /// Turning messages off has no Kakao check; it only skips the save when the flag is already
    /// false.
    /// </summary>
    public void OnClick_AllowMsg_TurnOff() {
        if (bIsAllowMsg == false)
            return;

        bIsAllowMsg = false;
        Singleton<AccountInfo>.instance.Account.AllowRecvMsg = bIsAllowMsg;
        Singleton<AccountInfo>.instance.Account.AllowOpenProfilePhoto = bIsAllowProfile;
        Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_SaveOption), null, null);
        UpdateBattleScene();
    }

    public void OnClick_BattleEndAlarm_TurnOn() {
        PlayerPrefs.SetInt("BattleEndAlarm", 1);
        UpdateBattleScene();
    }

    public void OnClick_BattleEndAlarm_TurnOff() {
        PlayerPrefs.SetInt("BattleEndAlarm", 0);
        UpdateBattleScene();
    }

    /// <summary>
    /// After storing the choice, InputTimeChecker is told to update so the new AutoAppExit value is
    /// used.
    /// </summary>
    public void OnClick_AutoAppExit_TurnOn() {
        PlayerPrefs.SetInt("AutoAppExit", 1);
        UpdateBattleScene();
        Singleton<InputTimeChecker>.instance.UpdateCheckInputTime();
    }

    public void OnClick_AutoAppExit_TurnOff() {
        PlayerPrefs.SetInt("AutoAppExit", 0);
        UpdateBattleScene();
        Singleton<InputTimeChecker>.instance.UpdateCheckInputTime();
    }

    /// <summary>
    /// Reloads scene 0 whatever the confirm result is, so closing the notice always restarts from
    /// the first scene.
    /// </summary>
    void MessageBoxCallback_Unregister(bool bResult) {
        Application.LoadLevel(0);
    }

    /// <summary>
    /// Registered as both the success and failure callback. Only error code 0 shows the completion
    /// notice; any other code shows nothing here.
    /// </summary>
    void NetCallback_Unregister(int iErrorCode) {
        if (iErrorCode == 0)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
                MessageBoxType.MBT_Confirm,
                Localization.Get("AccountLeaveCompleted"),
                new ResultDelegate(MessageBoxCallback_Unregister), null, null, null, TextAlignment.Center);
        }
    }

    /// <summary>
    /// Second step of the Kakao withdrawal. True sends WebProtocol_AccountWithdrawal to the server;
    /// false only shows the error notice and makes no server call.
    /// </summary>
    public void KakaoResult_Unregister(bool bResult)
    {
        if(bResult)
        {
            // 회원탈퇴 했음
            Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_AccountWithdrawal), NetCallback_Unregister, NetCallback_Unregister);
        }
        else
        {
            // 탈퇴 실패
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
              MessageBoxType.MBT_Confirm,
              Localization.Get("KakaoErrorUnregister"),
              null, null, null, null, TextAlignment.Center);
        }
    }

    /// <summary>
    /// Acts only on confirmation. When KakaoHandler is usable, the Kakao leave request runs first
    /// with this object as target. Otherwise the server withdrawal request is sent straight away.
    /// </summary>
    void MessageBoxCallback_Leave(bool bResult) {
        if(bResult) {
            if (KakaoHandler.IsUsable)
            {
                // 계정 탈퇴(실제탈퇴는 따로)
                Singleton<KakaoHandler>.instance.target = this.gameObject;
                Singleton<KakaoHandler>.instance.Request_MemberLeave();
            }
            else
            {
                Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_AccountWithdrawal), NetCallback_Unregister, NetCallback_Unregister);
            }
            
        }
    }

    /// <summary>
    /// Starts withdrawal with a two-button confirmation. The button is hidden in Init, so this runs
    /// only if that button is shown again.
    /// </summary>
    public void OnClick_MemberLeave() {
        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
            MessageBoxType.MBT_Both,
            Localization.Get("AccountLeave"),
            new ResultDelegate(MessageBoxCallback_Leave), null, null, null, TextAlignment.Center);
    }

    /// <summary>
    /// The coupon popup opens only while scene index 1 is loaded; the settings popup then closes.
    /// In other scenes only a notice appears.
    /// </summary>
    public void OnClick_Coupon()
    {
        if (Application.loadedLevel == 1)    // 로비에서 쿠폰 표시.
        {
            Singleton_PrefabUI<PopupMessageBox_Coupon>.instance.OpenWindow();
            OnClick_Close();
        }
        else
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
                 MessageBoxType.MBT_Confirm,
                 Localization.Get("CantClickCoupon"),
                 null, null, null, null, TextAlignment.Center);
        }
    }

    public void OnClick_BeginnerGuide() {
    }

    /// <summary>
    /// Same scene check as the coupon button, and it reuses the CantClickCoupon text for its
    /// refusal.
    /// </summary>
    public void OnClick_Event() {
        if (Application.loadedLevel == 1)    // 로비에서 이벤트 코드를 입력할 수 있도록...
        {
            Singleton_PrefabUI<PopupMessageBox_EventInput>.instance.OpenWindow();
            OnClick_Close();
        }
        else
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(
                 MessageBoxType.MBT_Confirm, 
                 Localization.Get("CantClickCoupon"),
                 null, null, null, null, TextAlignment.Center);
        }
    }

    /// <summary>
    /// An empty or null csUrl means no support page, so a notice is shown instead. Otherwise the
    /// URL built by MakeCSURL is opened with Application.OpenURL.
    /// </summary>
    public void OnClick_ServiceCenter() {
        if(string.IsNullOrEmpty(Singleton<VersionChecker>.instance.csUrl)) {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorNoFunctionInCurVersion"), null, null, null, null, TextAlignment.Center);
        }
        else {
            bool bBattleScene = true;

            string TargetURL = Utility.Game.MakeCSURL(bBattleScene);
            Application.OpenURL(TargetURL);
        }
    }

    public void OnClickChangeLanguage() {
    }

    /// <summary>
    /// The prompt depends on TwitterHandler.IsLogined at click time: logged in asks to log out,
    /// otherwise asks to link.
    /// </summary>
    public void OnClick_TwitterLink() {
        if (Singleton<TwitterHandler>.instance.IsLogined == true) {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("NoticeWantLogout"),
                new ResultDelegate(Callback_TwitterLogout), null, null, null, TextAlignment.Center);
        }
        else {
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("AccountLinkPopup"),
				new ResultDelegate(Callback_TwitterLink), null, null, null, TextAlignment.Center);
		}
    }

	/// <summary>
	/// Acts only on confirmation; Target is set to this popup before CallTWLogin is called.
	/// </summary>
	void Callback_TwitterLink(bool bResult)
	{
		if( bResult == true )
		{
			Singleton<TwitterHandler>.instance.Target = base.gameObject;
			Singleton<TwitterHandler>.instance.CallTWLogin(true);
		}
	}
	/// <summary>
	/// A declined prompt returns before Target is touched.
	/// </summary>
	void Callback_TwitterLogout(bool bResult)
    {
        if (bResult == false)
            return;
        Singleton<TwitterHandler>.instance.Target = base.gameObject;
        Singleton<TwitterHandler>.instance.CallTWLogout();
    }

    /// <summary>
    /// Same flow as the Twitter button, using FB.IsLoggedIn and FacebookHandler.
    /// </summary>
    public void OnClick_FacebookLink() {
		if (FB.IsLoggedIn == true) {
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("NoticeWantLogout"),
				new ResultDelegate(Callback_FacebookLogout), null, null, null, TextAlignment.Center);
		}
		else {
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("AccountLinkPopup"),
				new ResultDelegate(Callback_FacebookLink), null, null, null, TextAlignment.Center);
		}
    }

    /// <summary>
    /// Sets FacebookHandler.Target to this popup before CallFBLogin, as the Twitter path does.
    /// </summary>
    void Callback_FacebookLink(bool bResult)
    {
        if( bResult == true )
        {
            Singleton<FacebookHandler>.instance.Target = base.gameObject;
            Singleton<FacebookHandler>.instance.CallFBLogin(true);
        }
    }
    void Callback_FacebookLogout(bool bResult)
    {
        if (bResult == false)
            return;

        Singleton<FacebookHandler>.instance.Target = base.gameObject;
        Singleton<FacebookHandler>.instance.CallFBLogout();
    }

    /// <summary>
    /// On success, closes the window with true, runs GC.Collect, and reloads scene 0; on false
    /// nothing happens.
    /// </summary>
    void LoginCallback(bool bResult) {
        if(bResult) {
            CloseWindow(true);
            GC.Collect();
            Application.LoadLevel(0);
        }
    }
    /// <summary>
    /// On success, removes the stored guest key and resets AuthType to Guest with an empty
    /// identifier before the reload. After this, an auth number built in Init would use the Guest
    /// value with no identifier.
    /// </summary>
    void LogoutCallback(bool bResult) {
        if(bResult) {
            EncryptedPlayerPrefs.DeleteKey("LocalGuestUserKey");
            AccountInfo.AuthType = AccountInfo.EAuthType.Guest;
            AccountInfo.UniqueIdentifier = string.Empty;
            CloseWindow(true);
            GC.Collect();
            Application.LoadLevel(0);
        }
    }
}
