/*
 * Shows one guild's header (name, icon, trophy counts, weekly rank, notice, heart total) and its
 * member list, and lets the viewer ask to join, leave, donate hearts, befriend or visit a member
 * and, as an officer, change grades or ban. OpenWindow stores the guild and fills the header
 * through SetGuildData; SetGuildUserData, which returns early until then, copies and sorts the
 * members, recomputes the weekly point, fills the first rows through Reset and starts Tick, which
 * adds rows in chunks as the scroll nears the end. Server actions go through WebProtocol request
 * objects whose Ack callbacks patch the row components, the sorted list and the labels. The shared
 * builder sb is emptied after each use, and CloseWindow calls InitGrid so the next opening starts
 * from a trimmed, hidden grid and an empty member list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class PopupUI_GuildInfo : Singleton_PrefabUI<PopupUI_GuildInfo>
{
    /// <summary>
    /// Number of rows GenerateChunk adds at once when the scroll gets near the last built row.
    /// </summary>
    private const int GenerateChunkCount = 5;
    /// <summary>
    /// Used three ways: the row count a fresh grid starts with, the number of rows InitGrid keeps
    /// for reuse, and the threshold of unseen rows below which GenerateChunk adds more.
    /// </summary>
    private const int GenerateWhenRemainNum = 10;

    /// <summary>
    /// Found under the UI camera in Init; it stays null when no camera was found, which
    /// OnClickVisitUser checks.
    /// </summary>
    private FriendVisitUI VisitUI;

    /// <summary>
    /// Told to run InitGuildDisplay after a successful leave, so the screen behind can redraw
    /// without a guild.
    /// </summary>
    private GameObject ParentUI;

    /// <summary>
    /// Guild being shown, set by SetGuildData; this class also writes into it, recomputing gtdPoint
    /// and removing kicked members from userList.
    /// </summary>
    private GuildInfo MyGuildInfo;
    /// <summary>
    /// Members sorted by SortMemberDelegate; grid row i shows entry i, and MaxCount is its size. It
    /// must be empty before SetGuildUserData fills it, which InitGrid on close ensures.
    /// </summary>
    private List<GuildUserInfo> SortMemberList = new List<GuildUserInfo>();
    /// <summary>
    /// Row components that already have data, in the same order as the start of SortMemberList, so
    /// index i in both refers to the same member.
    /// </summary>
    private List<UIGuildUserInfo> GuildUserList = new List<UIGuildUserInfo>();

    /// <summary>
    /// MaxCount is the total member count; GeneratedCount is how many rows are built, and always
    /// stays at or below MaxCount once Reset has run.
    /// </summary>
    private int MaxCount;
    private int GeneratedCount;

    private Vector3 DefaultPos_DraggablePanel;
    private Vector4 DefaultClipping;
    private UIGrid UserListGrid;
    private UIScrollView PnUserList;
    private Transform TrUserListGrid;
    private Transform TrPnUserList;

    private UILabel LbGuildName;
    private UILabel LbGuildUserCount;
    private UILabel LbGuildWeekRank;
    private UISprite SpGuildIcon;

    private UILabel LbGuildMedalGold;
    private UILabel LbGuildMedalSilver;
    private UILabel LbGuildMedalBronz;
    private UILabel LbGuildMedalCopper;
    private UILabel LbGuildMedalWood;
    private UILabel LbGuildMedalLeather;

    private UILabel LbGuildNotice;

    private UILabel LbGuildHeartCount;
    private GameObject GuildSendHeart;
    private UIButton BtSendHeart2;
    private UIButton BtSendHeart10;
    private UIButton BtSendHeart20;
    private UILabel LbGuildHeartTime;
    private UIButton GuildSendJoin;
    private UIButton BtGuildOut;

    /// <summary>
    /// Scratch builder shared by every label and message below; each use resets Length to 0 right
    /// after reading it, otherwise the next AppendFormat would append to old text.
    /// </summary>
    StringBuilder sb = new StringBuilder();

    /// <summary>
    /// Passed with the join request and to every row's SetData; empty until SetGuildData runs.
    /// </summary>
    string GuildUID;

    /// <summary>
    /// Member chosen in OpenPopupSelectUser and target of the friend, visit, grade and ban actions;
    /// it must stay set until their server replies arrive, and is cleared only after a kick.
    /// </summary>
    UIGuildUserInfo SelectedUserInfo;
    GameObject PopupVisitUser;
    GameObject BaseButtonSet;
    GameObject GuildButtonSet;
    UIButton BtGrade01;
    UIButton BtGrade02;
    UIButton BtGrade03;
    UILabel LbUserLevel;
    UILabel LbUserName;

    /// <summary>
    /// LastGiveTime is when the last donation's cooldown began and MaxCool that cooldown's length;
    /// the time left is MaxCool minus (server time minus LastGiveTime), and a zero MaxCool means no
    /// cooldown is running.
    /// </summary>
    DateTime LastGiveTime;
    TimeSpan MaxCool;

    int CoolHour;
    int CoolMinute;

    /// <summary>
    /// Local y values for the two button groups of the member popup; the group shown alone is moved
    /// to guildPosY.
    /// </summary>
    float basePosY = 3f;
    float guildPosY = -35f;

    /// <summary>
    /// Built once in Init and swapped onto the second grade button in OpenPopupSelectUser,
    /// depending on whether the target should be promoted or demoted.
    /// </summary>
    EventDelegate GradeElderEvent;
    EventDelegate GradeMemberEvent;

    public override void OnEnable()
    {
    }

    public override void OnDisable()
    {
    }

    public override void Init()
    {
        // Every lookup below follows a fixed path in the prefab; if a path no longer matches,
        // FindChild yields null and the GetComponent call on it throws.
        PnUserList = transform.FindChild("Anchor_Center/PN_GuildInfo/PN_GuildUserList").GetComponent<UIScrollView>();
        TrPnUserList = PnUserList.transform;
        DefaultPos_DraggablePanel = PnUserList.transform.localPosition;
        DefaultClipping = PnUserList.panel.clipRange;

        UserListGrid = PnUserList.transform.FindChild("GuildUserListGrid").GetComponent<UIGrid>();
        TrUserListGrid = UserListGrid.transform;

        Transform tInfo = transform.FindChild("Anchor_Center/PN_GuildInfo/GuildInfo");

        SpGuildIcon = tInfo.FindChild("GuildInfoBase/SP_GuildIcon").GetComponent<UISprite>();

        LbGuildName = tInfo.FindChild("GuildInfoBase/LB_GuildName").GetComponent<UILabel>();
        LbGuildUserCount = tInfo.FindChild("GuildInfoBase/LB_GuildUserCount").GetComponent<UILabel>();
        LbGuildWeekRank  = tInfo.FindChild("GuildInfoBase/LB_GuildWeekRank").GetComponent<UILabel>();

        LbGuildMedalGold    = tInfo.FindChild("GuildInfoMedal/LB_GuildMedalGold").GetComponent<UILabel>();
        LbGuildMedalSilver  = tInfo.FindChild("GuildInfoMedal/LB_GuildMedalSilver").GetComponent<UILabel>();
        LbGuildMedalBronz   = tInfo.FindChild("GuildInfoMedal/LB_GuildMedalBronz").GetComponent<UILabel>();
        LbGuildMedalCopper  = tInfo.FindChild("GuildInfoMedal/LB_GuildMedalCopper").GetComponent<UILabel>();
        LbGuildMedalWood    = tInfo.FindChild("GuildInfoMedal/LB_GuildMedalWood").GetComponent<UILabel>();
        LbGuildMedalLeather = tInfo.FindChild("GuildInfoMedal/LB_GuildMedalLeather").GetComponent<UILabel>();

        LbGuildNotice = tInfo.FindChild("GuildNotice/LB_GuildNotice").GetComponent<UILabel>();

        LbGuildHeartCount   = tInfo.FindChild("GuildHeart/LB_GuildHeartCount").GetComponent<UILabel>();

        GuildSendHeart      = tInfo.FindChild("GuildSendHeart").gameObject;
        BtSendHeart2        = GuildSendHeart.transform.FindChild("BT_SendHeart2").GetComponent<UIButton>();
        BtSendHeart10       = GuildSendHeart.transform.FindChild("BT_SendHeart10").GetComponent<UIButton>();
        BtSendHeart20       = GuildSendHeart.transform.FindChild("BT_SendHeart20").GetComponent<UIButton>();
        LbGuildHeartTime    = GuildSendHeart.transform.FindChild("LB_GuildHeartTime").GetComponent<UILabel>();

        GuildSendJoin   = tInfo.FindChild("BT_SendJoinGuild").GetComponent<UIButton>();
        BtGuildOut      = transform.FindChild("Anchor_Center/PN_GuildInfo/BT_GuildOut").GetComponent<UIButton>();

        PopupVisitUser  = transform.FindChild("Anchor_Center/Popup_VisitUser").gameObject;
        LbUserLevel     = PopupVisitUser.transform.FindChild("Foreground/LbLevel").GetComponent<UILabel>();
        LbUserName      = PopupVisitUser.transform.FindChild("Foreground/LbName").GetComponent<UILabel>();
        BaseButtonSet   = PopupVisitUser.transform.FindChild("BaseButtonSet").gameObject;
        GuildButtonSet  = PopupVisitUser.transform.FindChild("GuildButtonSet").gameObject;
        BtGrade01       = GuildButtonSet.transform.FindChild("BtChangeGrade01").GetComponent<UIButton>();
        BtGrade02       = GuildButtonSet.transform.FindChild("BtChangeGrade02").GetComponent<UIButton>();
        BtGrade03       = GuildButtonSet.transform.FindChild("BtChangeGrade03").GetComponent<UIButton>();

        // NGUI resolves these handlers by method name at runtime, so renaming OnChangeGrade_Elder
        // or OnChangeGrade_Member would break the buttons without a compile error.
        GradeElderEvent     = new EventDelegate(this, "OnChangeGrade_Elder");
        GradeMemberEvent    = new EventDelegate(this, "OnChangeGrade_Member");

        // The member popup stays hidden until a row is clicked.
        PopupVisitUser.SetActive(false);

        GuildUID = string.Empty;

        var tUIAnchor = gameObject.GetComponentInChildren<UIAnchor>();
        GameObject tNGUICamera = null;
        // A camera tagged UIMsgCamera is preferred and one tagged UICamera is the fallback; when
        // neither exists the popup stays where it is and VisitUI remains null.
        tNGUICamera = GameObject.FindGameObjectWithTag("UIMsgCamera");

        if (tNGUICamera == null)
        {
            tNGUICamera = GameObject.FindGameObjectWithTag("UICamera");
        }

        if (tNGUICamera != null)
        {
            // Reparenting under the camera with a reset transform and the camera's layer makes
            // that camera draw the popup at its own origin, and the anchor is pointed at it so
            // anchoring uses the same camera.
            gameObject.transform.parent     = tNGUICamera.transform;
            NGUITools.SetLayer(gameObject, tNGUICamera.layer);
            gameObject.transform.localPosition   = Vector3.zero;
            gameObject.transform.localRotation   = Quaternion.identity;
            gameObject.transform.localScale      = Vector3.one;
            tUIAnchor.uiCamera = tNGUICamera.GetComponent<Camera>();

            // The visit screen is looked up as a child of the same camera.
            VisitUI             = tNGUICamera.transform.FindChild("FriendVisitUI").GetComponent<FriendVisitUI>();
        }
    }

    public override void PressBackKey()
    {
    }

    public void OpenWindow(GuildInfo gInfo, GameObject InParetUI = null, ResultDelegate InResultDelegate = null)
    {
        // Only the header is filled here; the member list appears once SetGuildUserData is called
        // afterwards.
        base.OpenWindow(InResultDelegate);
        ParentUI    = InParetUI;

        SetGuildData(gInfo);
    }

    public void OnClickGuildUserInfo(GameObject Selected)
    {
        // A null sender is ignored; the clicked row's UIGuildUserInfo decides which member the
        // popup shows.
        if (Selected == null)
        {
            return;
        }

        UIGuildUserInfo scrInfo = Selected.GetComponent<UIGuildUserInfo>();
        OpenPopupSelectUser(scrInfo);
    }

    public void OnClickSendJoin()
    {
        // Checks run in order and stop at the first failure: account level below 5 (parsed from a
        // string, so non-numeric text throws), already in a guild, then a full guild that joins
        // automatically.
        if (int.Parse(Singleton<AccountInfo>.instance.Account.Level) < 5)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildRequest"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        if (Singleton<AccountInfo>.instance.Account.HasGuild() == true)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildIn"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        // Only auto-join guilds are stopped when full; a guild that approves requests gets the
        // request even at capacity. Example: AutoJoinFlag true, max 30, 30 members shows the full
        // message with 30 filled in.
        if (MyGuildInfo.AutoJoinFlag == true && MyGuildInfo.GuildMaxUserCount <= MyGuildInfo.GuildUserCount)
        {
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("ErrorGuildFullNoJoin"), MyGuildInfo.GuildMaxUserCount);
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Utility.Game.stringBuilder.ToString(), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            Utility.Game.stringBuilder.Length = 0;

            return;
        }

        // The same handler serves success and failure, and AckSendJoinGuild acts only on error
        // code 0.
        WebProtocol_GuildJoinSend protocol = (WebProtocol_GuildJoinSend)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildJoinSend));
        if (protocol != null)
        {
            protocol.guildUID           = GuildUID;
            protocol.GuildMaxCount      = MyGuildInfo.GuildMaxUserCount;
            protocol.GuildAutoJoinFlag  = MyGuildInfo.AutoJoinFlag;
            protocol.Request(AckSendJoinGuild, AckSendJoinGuild);
        }
    }

    private void AckSendJoinGuild(int iErrorCode)
    {
        // Non-zero codes are ignored here. For approval guilds the player is told the request was
        // sent; for auto-join guilds the message's callback closes this popup and opens the
        // player's own guild screen.
        if (iErrorCode == 0)
        {
            if (MyGuildInfo.AutoJoinFlag == false)
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("GuildSnedJoinMsg"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            }
            else
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("GuildJoinCompleteMsg"), MessageBox_GuildJoinComplete, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            }
        }
    }

    private void AckGuildOut(int iErrorCode)
    {
        // On success the popup closes first and then the parent is told to redraw; with the
        // default SendMessage options Unity logs an error if nothing on ParentUI has
        // InitGuildDisplay.
        if (iErrorCode == 0)
        {
            CloseWindow(true);
            if (ParentUI != null)
            {
                ParentUI.SendMessage("InitGuildDisplay");
            }
        }
    }

    public void OnClickGuildOut()
    {
        // A master may leave only when no other member has a row; GuildUserList holds at least
        // min(10, member count) rows, so more than one entry means another member exists.
        if (Singleton<AccountInfo>.instance.Account.Guild_MyGrade == GuildUserInfo.EGrade.Master)
        {
            if (GuildUserList.Count > 1)
            {
                //자신 외에 다른 길드원이 있으면
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildMasterOut"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                return;
            }
        }

        DateTime tCurDate = Singleton<AccountInfo>.instance.serverTime;
        // Leaving is refused on server time from Monday 00:00 through 00:30 and on all of Sunday.
        // Example: Monday 00:30 is refused, Monday 00:31 passes.
        if (tCurDate.DayOfWeek == DayOfWeek.Monday && tCurDate.Hour == 0 && tCurDate.Minute >= 0 && tCurDate.Minute < 31)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorRaidTimeNotOut"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }
        else if (tCurDate.DayOfWeek == DayOfWeek.Sunday)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorRaidTimeNotOut"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        // The request goes out only after the player confirms in the two-button box, through
        // OnConfirmGuildOut.
        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("GuildOutMessage"), OnConfirmGuildOut, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
    }

    private void OnConfirmGuildOut(bool bResult)
    {
        // Cancel does nothing; confirm sends the leave request, and AckGuildOut handles the reply.
        if (bResult == true)
        {
            WebProtocol_GuildOut protocol = (WebProtocol_GuildOut)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildOut));
            if (protocol != null)
            {
                protocol.Request(AckGuildOut, AckGuildOut);
            }
        }
    }

    public void OnClickSendHeart2()
    {
        // This button needs at least 10 hearts and sends the HeartNew10 donation; the amount comes
        // from the heart string parsed on each click.
        if(int.Parse(Singleton<AccountInfo>.instance.Account.Heart) < 10)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorLowHeart"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        WebProtocol_GuildGiveHeart protocol = (WebProtocol_GuildGiveHeart)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildGiveHeart));
        if (protocol != null)
        {
            protocol.giveHeartType = WebProtocol_GuildGiveHeart.EDonationType.HeartNew10;
            protocol.Request(AckSendHeart, AckSendHeart);
        }
    }

    public void OnClickSendHeart10()
    {
        // This button needs at least 50 hearts and sends the HeartNew50 donation.
        if(int.Parse(Singleton<AccountInfo>.instance.Account.Heart) < 50)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorLowHeart"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }
        WebProtocol_GuildGiveHeart protocol = (WebProtocol_GuildGiveHeart)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildGiveHeart));
        if (protocol != null)
        {
            protocol.giveHeartType = WebProtocol_GuildGiveHeart.EDonationType.HeartNew50;
            protocol.Request(AckSendHeart, AckSendHeart);
        }
    }

    public void OnClickSendHeart20()
    {
        // This button needs at least 100 hearts and sends the HeartNew100 donation.
        if(int.Parse(Singleton<AccountInfo>.instance.Account.Heart) < 100)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorLowHeart"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        WebProtocol_GuildGiveHeart protocol = (WebProtocol_GuildGiveHeart)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildGiveHeart));
        if (protocol != null)
        {
            protocol.giveHeartType = WebProtocol_GuildGiveHeart.EDonationType.HeartNew100;
            protocol.Request(AckSendHeart, AckSendHeart);
        }
    }

    public void AckSendHeart(int iErrorCode)
    {
        if(iErrorCode == 0)
        {
            // The cooldown start comes from the account's stored text; if it does not parse, the
            // current server time is used, so the full cooldown is counted from now.
            if (!DateTime.TryParse(Singleton<AccountInfo>.instance.Account.Guild_CoolTimeGiveHeart, out LastGiveTime))
            {
                LastGiveTime    = Singleton<AccountInfo>.instance.serverTime;
            }

            int tPoint  = 0;

            // Points and cooldown follow the donation type stored on the account: HeartNew10 gives
            // 10 points and 1 minute, HeartNew50 gives 50 and 1 hour, HeartNew100 gives 100 and 6
            // hours. Any other value leaves 0 points and MaxCool unchanged.
            switch((WebProtocol_GuildGiveHeart.EDonationType)Singleton<AccountInfo>.instance.Account.Guild_GiveHeartType)
            {
                case WebProtocol_GuildGiveHeart.EDonationType.HeartNew10:
                    tPoint      = 10;
                    MaxCool     = new TimeSpan(0, 1, 0);
                    break;
                case WebProtocol_GuildGiveHeart.EDonationType.HeartNew50:
                    tPoint      = 50;
                    MaxCool     = new TimeSpan(1, 0, 0);
                    break;
                case WebProtocol_GuildGiveHeart.EDonationType.HeartNew100:
                    tPoint      = 100;
                    MaxCool     = new TimeSpan(6, 0, 0);
                    break;
            }
            ActiveHeartButton(false);

            // The player's built row gets the points through AddHeartPoint; if no row exists yet,
            // the matching sorted entry is raised instead, so the row shows the new count once it
            // is built.
            bool tFind  = false;
            for (int i = 0; i < GuildUserList.Count; ++i)
            {
                if(GuildUserList[i].gUserInfo.fInfo.UID == Singleton<AccountInfo>.instance.Account.UID)
                {
                    GuildUserList[i].AddHeartPoint(tPoint);
                    tFind   = true;
                    break;
                }
            }

            if(tFind == false)
            {
                for (int i = 0; i < SortMemberList.Count; ++i)
                {
                    if(SortMemberList[i].fInfo.UID == Singleton<AccountInfo>.instance.Account.UID)
                    {
                        SortMemberList[i].GiveHeartCount    += tPoint;
                        break;
                    }
                }
            }
            // The total is read from the account's own guild data, not from MyGuildInfo.
            LbGuildHeartCount.text  = Singleton<AccountInfo>.instance.Guild.HeartCount.ToString();
            // UpdateHeartCool counts down from LastGiveTime and MaxCool and re-enables the buttons
            // when the time is up.
            StartCoroutine(UpdateHeartCool());
        }
    }

    private void SetGuildData(GuildInfo gInfo)
    {
        // Cleared first so the buttons stay enabled unless a running cooldown is found below.
        MaxCool     = TimeSpan.Zero;

        MyGuildInfo = gInfo;

        // The guild counts as the player's own only if the account has a non-empty guild id equal
        // to this guild's UID; own guild shows donate and leave, any other shows only join.
        bool bMyInfo = (string.IsNullOrEmpty(Singleton<AccountInfo>.instance.Account.Guild_ID) == false && gInfo.UID == Singleton<AccountInfo>.instance.Account.Guild_ID);

        GuildSendJoin.gameObject.SetActive(!bMyInfo);
        GuildSendHeart.SetActive(bMyInfo);

        BtGuildOut.gameObject.SetActive(bMyInfo);

        GuildUID    = gInfo.UID;

        LbGuildName.text    = gInfo.Name;
        SpGuildIcon.spriteName = gInfo.MarkIcon;

        LbGuildHeartCount.text  = gInfo.HeartCount.ToString();
        LbGuildNotice.text      = gInfo.Notice;

        // Each trophy label uses its own localized template with one count, and sb is emptied
        // after every label.
        sb.AppendFormat(Localization.Get("GuildInfoMedalGold"), gInfo.trophy1);
        LbGuildMedalGold.text   = sb.ToString();
        sb.Length = 0;

        sb.AppendFormat(Localization.Get("GuildInfoMedalSilver"), gInfo.trophy2);
        LbGuildMedalSilver.text = sb.ToString();
        sb.Length = 0;

        sb.AppendFormat(Localization.Get("GuildInfoMedalBronz"), gInfo.trophy3);
        LbGuildMedalBronz.text  = sb.ToString();
        sb.Length = 0;

        sb.AppendFormat(Localization.Get("GuildInfoMedalCopper"), gInfo.trophy4);
        LbGuildMedalCopper.text = sb.ToString();
        sb.Length = 0;

        sb.AppendFormat(Localization.Get("GuildInfoMedalWood"), gInfo.trophy5);
        LbGuildMedalWood.text   = sb.ToString();
        sb.Length = 0;

        sb.AppendFormat(Localization.Get("GuildInfoMedalLeather"), gInfo.trophy6);
        LbGuildMedalLeather.text    = sb.ToString();
        sb.Length = 0;

        // The rank line starts with the gtdPoint the guild arrived with; SetGuildUserData
        // recomputes it from the members and writes the line again.
        sb.AppendFormat(Localization.Get("GuildInfoWeekRank"), gInfo.Ranking, gInfo.gtdPoint);
        LbGuildWeekRank.text        = sb.ToString();
        sb.Length = 0;

        // The countdown label stays hidden unless UpdateHeartCool shows it.
        LbGuildHeartTime.gameObject.SetActive(false);
        // The older and newer donation types share the same cooldowns of 1 minute, 1 hour and 6
        // hours, and the timer starts only while the elapsed time is shorter. Example: HeartNew50
        // given 20 minutes ago gives 20 min < 1 h, so MaxCool is 1 h and 40 minutes remain.
        if (DateTime.TryParse(Singleton<AccountInfo>.instance.Account.Guild_CoolTimeGiveHeart, out LastGiveTime))
        {
            TimeSpan tCooltime  = Singleton<AccountInfo>.instance.serverTime.Subtract(LastGiveTime); 
            switch ((WebProtocol_GuildGiveHeart.EDonationType)Singleton<AccountInfo>.instance.Account.Guild_GiveHeartType)
            {
                case WebProtocol_GuildGiveHeart.EDonationType.Heart1:
                case WebProtocol_GuildGiveHeart.EDonationType.HeartNew10:
                    {
                        TimeSpan tcool  = new TimeSpan(0, 1, 0);
                        if (tCooltime < tcool)
                        {
                            MaxCool     = tcool;
                            StartCoroutine(UpdateHeartCool());
                        }
                        break;
                    }
                case WebProtocol_GuildGiveHeart.EDonationType.Heart10:
                case WebProtocol_GuildGiveHeart.EDonationType.HeartNew50:
                    {
                        TimeSpan tcool  = new TimeSpan(1, 0, 0);
                        if (tCooltime < tcool)
                        {
                            MaxCool     = tcool;
                            StartCoroutine(UpdateHeartCool());
                        }
                        break;
                    }
                case WebProtocol_GuildGiveHeart.EDonationType.Heart20:
                case WebProtocol_GuildGiveHeart.EDonationType.HeartNew100:
                    {
                        TimeSpan tcool  = new TimeSpan(6, 0, 0);
                        if (tCooltime < tcool)
                        {
                            MaxCool     = tcool;
                            StartCoroutine(UpdateHeartCool());
                        }
                        break;
                    }
            }
        }

        // The donate buttons are enabled only when no cooldown was found, which includes a
        // cooldown text that failed to parse.
        if(MaxCool <= TimeSpan.Zero)
        {
            ActiveHeartButton(true);
        }
        else
        {
            ActiveHeartButton(false);
        }
    }

    public void SetGuildUserData()
    {
        // Without a guild from OpenWindow there is nothing to list.
        if (MyGuildInfo == null)
        {
            return;
        }

        // Members are appended, not replaced, so this expects SortMemberList to start empty.
        foreach (KeyValuePair<string, GuildUserInfo> tInfo in MyGuildInfo.userList)
        {
            SortMemberList.Add(tInfo.Value);
        }

        SortMemberList.Sort(SortMemberDelegate);

        sb.AppendFormat(Localization.Get("GuildInfoCount"), SortMemberList.Count, MyGuildInfo.GuildMaxUserCount);
        LbGuildUserCount.text = sb.ToString();
        sb.Length = 0;

        // The weekly point is the sum of GtdPoint over the top members, capped at
        // GUILD_RAID_SCORE_CAL_COUNT_MAX, and the sort puts the highest points first. Example:
        // points 50, 40, 30 with a cap of 2 give 90.
        MyGuildInfo.gtdPoint = 0;
        int tCount = Mathf.Min(SortMemberList.Count, Utility.Game.GUILD_RAID_SCORE_CAL_COUNT_MAX);
        Utility.Game.stringBuilder.Length = 0;
        for (int i = 0; i < tCount; ++i)
        {
            MyGuildInfo.gtdPoint += SortMemberList[i].GtdPoint;
        }

        sb.AppendFormat(Localization.Get("GuildInfoWeekRank"), MyGuildInfo.Ranking, MyGuildInfo.gtdPoint);
        LbGuildWeekRank.text = sb.ToString();
        sb.Length = 0;

        // Reset builds and binds the first rows from the sorted list.
        Reset();

        // The object is activated before StartCoroutine because Unity cannot start a coroutine on
        // an inactive object; Tick then runs until the object is disabled.
        gameObject.SetActive(true);
        StartCoroutine(Tick());
    }

    /// <summary>
    /// Ordering: GtdPoint descending, then GiveHeartCount descending, then larger EGrade value
    /// first, then level descending, then nickname ascending by string.Compare. Example: two
    /// members with 100 points and 30 versus 10 hearts put the one with 30 first.
    /// </summary>
    int SortMemberDelegate(GuildUserInfo g1, GuildUserInfo g2)
    {
        if (g1.GtdPoint > g2.GtdPoint)
        {
            return -1;
        }
        else if (g1.GtdPoint < g2.GtdPoint)
        {
            return 1;
        }

        //개인포인트도 같으면 개인 하트수로
        if (g1.GiveHeartCount > g2.GiveHeartCount)
        {
            return -1;
        }
        else if (g1.GiveHeartCount < g2.GiveHeartCount)
        {
            return 1;
        }

        //하트 주기도 같으면 지위순
        if (g1.GuildGrade > g2.GuildGrade)
        {
            return -1;
        }
        else if (g1.GuildGrade < g2.GuildGrade)
        {
            return 1;
        }

        //지위도 같으면 레벨순
        if (g1.fInfo.Level > g2.fInfo.Level)
        {
            return -1;
        }
        else if (g1.fInfo.Level < g2.fInfo.Level)
        {
            return 1;
        }

        //레벨도 같으면 닉네임순(오름차순)
        return string.Compare(g1.fInfo.NickName, g2.fInfo.NickName);
    }

    public void OpenPopupSelectUser(UIGuildUserInfo gUserInfoItem)
    {
        // Clicking the player's own row opens nothing.
        if (gUserInfoItem.gUserInfo.fInfo.UID == Singleton<AccountInfo>.instance.Account.UID)
            return;

        SelectedUserInfo = gUserInfoItem;

        sb.AppendFormat("LV {0}", SelectedUserInfo.gUserInfo.fInfo.Level);
        LbUserLevel.text = sb.ToString();
        sb.Length = 0;

        LbUserName.text = SelectedUserInfo.gUserInfo.fInfo.NickName;

        PopupVisitUser.SetActive(true);

        Vector3 tPosition;
        // Grades below Normal see the appointment buttons. A master sees all three: the first
        // labelled for master, the third for ban, and the second for demoting an Elder or
        // promoting a Normal member. Other officers see only the first.
        if (Singleton<AccountInfo>.instance.Account.Guild_MyGrade < GuildUserInfo.EGrade.Normal)
        {
            //리더, 중재일 경우.. 길드 임명 버튼 보이기
            GuildButtonSet.SetActive(true);

            if(Singleton<AccountInfo>.instance.Account.Guild_MyGrade == GuildUserInfo.EGrade.Master)
            {
                //리더일 경우..
                BtGrade01.GetComponentInChildren<UILabel>().text = Localization.Get("GuildGradeMasterBt");
                BtGrade02.gameObject.SetActive(true);
                BtGrade03.gameObject.SetActive(true);

                switch(gUserInfoItem.gUserInfo.GuildGrade)
                {
                    case GuildUserInfo.EGrade.Elder:        //중재일 경우
                        BtGrade02.GetComponentInChildren<UILabel>().text = Localization.Get("GuildGradeMember");
                        // Clearing before adding leaves the second button with one handler, so it
                        // never runs both the promote and the demote action.
                        BtGrade02.onClick.Clear();
                        BtGrade02.onClick.Add(GradeMemberEvent);
                        BtGrade03.GetComponentInChildren<UILabel>().text = Localization.Get("GuildBanBt");
                        break;
                    case GuildUserInfo.EGrade.Normal:       //일반일 경우
                        BtGrade02.GetComponentInChildren<UILabel>().text = Localization.Get("GuildGradeElderBt");
                        BtGrade02.onClick.Clear();
                        BtGrade02.onClick.Add(GradeElderEvent);
                        BtGrade03.GetComponentInChildren<UILabel>().text = Localization.Get("GuildBanBt");
                        break;
                }
            }
            else
            {
                BtGrade02.gameObject.SetActive(false);
                BtGrade03.gameObject.SetActive(false);
            }

            //위치 재조정
            //이전 주시자와 매니저 상태가 달라 UI가 일정하지 않는 일 발생.
            tPosition = BaseButtonSet.transform.localPosition;
            // The y positions are set again on every opening because the same popup is shown to
            // viewers of different grades. Officers get the base set at basePosY and the grade set
            // at guildPosY, while others get the base set moved down to guildPosY.
            tPosition.y = basePosY;
            BaseButtonSet.transform.localPosition = tPosition;

            tPosition = GuildButtonSet.transform.localPosition;
            tPosition.y = guildPosY;
            GuildButtonSet.transform.localPosition = tPosition;
        }
        else
        {
            //길드 임명 버튼 끄기
            GuildButtonSet.SetActive(false);

            //위치 재조정
            tPosition = BaseButtonSet.transform.localPosition;
            tPosition.y = guildPosY;
            BaseButtonSet.transform.localPosition = tPosition;
        }
    }

    public void OnClickClosePopup()
    {
        // Only the member popup closes; SelectedUserInfo keeps its value.
        PopupVisitUser.SetActive(false);
    }

    public void OnClickSendReqFriend()
    {
        // The request goes out through CallbackReqFriend only after the player confirms the
        // message naming the member.
        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, string.Format(Localization.Get("FriendRecMessage"), SelectedUserInfo.gUserInfo.fInfo.NickName), CallbackReqFriend, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
    }

    private void CallbackReqFriend(bool bResult)
    {
        if(bResult == true)
        {
            // The friend request is sent with no callbacks, so its result is not shown here; the
            // member popup closes once the player confirms.
            WebProtocol_FriendRequest protocol = (WebProtocol_FriendRequest)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_FriendRequest));
            if(protocol != null)
            {
                protocol.FriendUID  = SelectedUserInfo.gUserInfo.fInfo.UID;
                protocol.Request(null, null);
            }

            PopupVisitUser.SetActive(false);
        }
    }

    public void OnClickVisitUser()
    {
        // Nothing happens when Init found no visit screen.
        if(VisitUI != null)
        {
            VisitUI.ActiveFriendVisitUI(SelectedUserInfo.gUserInfo.fInfo.UID, SelectedUserInfo.gUserInfo.fInfo.NickName, null);
        }
    }

    public void OnChangeGrade_Master()
    {
        // Someone who is not master may take the role only if every current master last connected
        // at least 15 days ago. A connect time that does not parse counts as 0 days and blocks.
        // Example: 14 days 23 hours blocks, 15 days passes.
        if(Singleton<AccountInfo>.instance.Account.Guild_MyGrade != GuildUserInfo.EGrade.Master)
        {
            for (int i = 0; i < SortMemberList.Count; ++i)
            {
                var tGuildUserInfo = SortMemberList[i];
                if (tGuildUserInfo.GuildGrade != GuildUserInfo.EGrade.Master)
                    continue;

                DateTime tLastTime;
                TimeSpan tSpan = TimeSpan.Zero;
                if (DateTime.TryParse(tGuildUserInfo.LastConnectTime, out tLastTime))
                {
                    tSpan = Singleton<AccountInfo>.instance.serverTime.Subtract(tLastTime);
                }

                //마스터의 마지막 접속이 15일 미만일 경우
                if (tSpan.Days < 15)
                {
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildMasterLongTime"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                    return;
                }
            }
        }

        // Only an Elder can be made master.
        if (SelectedUserInfo.gUserInfo.GuildGrade != GuildUserInfo.EGrade.Elder)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildNotElder"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        sb.AppendFormat(Localization.Get("GuildSetGradeMessage2"), SelectedUserInfo.gUserInfo.fInfo.NickName, Localization.Get("GuildGradeMasterBt"));
        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, sb.ToString(), OnConfirmChangeMaster, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
        sb.Length = 0;

        // The popup hides but SelectedUserInfo stays set, because OnConfirmChangeMaster and
        // AckChangeMaster still read it.
        PopupVisitUser.SetActive(false);
    }

    void OnConfirmChangeMaster(bool bResult)
    {
        // Cancel does nothing; confirm sends the chosen member's UID, and AckChangeMaster handles
        // the reply.
        if (bResult == true)
        {
            WebProtocol_GuildChangeMaster protocol = (WebProtocol_GuildChangeMaster)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildChangeMaster));
            if (protocol != null)
            {
                protocol.targetUserUID  = SelectedUserInfo.gUserInfo.fInfo.UID;
                protocol.Request(AckChangeMaster, AckChangeMaster);
            }
        }
    }

    private void AckChangeMaster(int iErrorCode)
    {
        if(iErrorCode == 0)
        {
            // The built rows are updated first: each row graded Master becomes Normal, and the
            // player's own grade drops when that row is theirs, then the chosen row becomes
            // Master.
            for (int i = 0; i < GuildUserList.Count; ++i)
            {
                if (GuildUserList[i].gUserInfo.GuildGrade == GuildUserInfo.EGrade.Master)
                {
                    if(GuildUserList[i].gUserInfo.fInfo.UID == Singleton<AccountInfo>.instance.Account.UID)
                    {
                        Singleton<AccountInfo>.instance.Account.Guild_MyGrade   = GuildUserInfo.EGrade.Normal;
                    }
                    GuildUserList[i].ChangeGrade(GuildUserInfo.EGrade.Normal);
                }

                if (GuildUserList[i].gUserInfo.fInfo.UID == SelectedUserInfo.gUserInfo.fInfo.UID)
                {
                    GuildUserList[i].ChangeGrade(GuildUserInfo.EGrade.Master);
                }
            }

            // The sorted list is patched the same way so members without rows are correct when
            // their rows are built; the else branch keeps the new master from being demoted again.
            for (int i = 0; i < SortMemberList.Count; ++i)
            {
                var tMember = SortMemberList[i];
                if (tMember.fInfo.UID == SelectedUserInfo.gUserInfo.fInfo.UID)
                {
                    tMember.GuildGrade = GuildUserInfo.EGrade.Master;
                }
                else if (tMember.GuildGrade == GuildUserInfo.EGrade.Master)
                {
                    if (tMember.fInfo.UID == Singleton<AccountInfo>.instance.Account.UID)
                    {
                        Singleton<AccountInfo>.instance.Account.Guild_MyGrade   = GuildUserInfo.EGrade.Normal;
                    }
                    tMember.GuildGrade = GuildUserInfo.EGrade.Normal;
                }
            }

            sb.AppendFormat(Localization.Get("GuildSetGradeMessage"), SelectedUserInfo.gUserInfo.fInfo.NickName, Localization.Get("GuildGradeMasterBt"));
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, sb.ToString(), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            sb.Length = 0;
        }
    }

    public void OnChangeGrade_Elder()
    {
        // Promoting someone who is already Elder does nothing.
        if (SelectedUserInfo.gUserInfo.GuildGrade == GuildUserInfo.EGrade.Elder)
            return;

        // The elder count comes from the whole sorted list, not just built rows; with 10 or more
        // Elders the promotion is refused.
        int tCount  = 0;
        for (int i = 0; i < SortMemberList.Count; ++i)
        {
            if (SortMemberList[i].GuildGrade == GuildUserInfo.EGrade.Elder)
            {
                tCount++;
            }
        }

        if(tCount >= 10)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGuildElderMax"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        sb.AppendFormat(Localization.Get("GuildSetGradeMessage2"), SelectedUserInfo.gUserInfo.fInfo.NickName, Localization.Get("GuildGradeElderBt"));
        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, sb.ToString(), OnConfirmChangeElder, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
        sb.Length = 0;

        PopupVisitUser.SetActive(false);
    }

    void OnConfirmChangeElder(bool bResult)
    {
        // Cancel does nothing; confirm sends the chosen member's UID, and AckChangeElder handles
        // the reply.
        if (bResult == true)
        {
            WebProtocol_GuildChangeElder protocol = (WebProtocol_GuildChangeElder)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildChangeElder));
            if (protocol != null)
            {
                protocol.targetUserUID = SelectedUserInfo.gUserInfo.fInfo.UID;
                protocol.Request(AckChangeElder, AckChangeElder);
            }
        }
    }

    private void AckChangeElder(int iErrorCode)
    {
        if(iErrorCode == 0)
        {
            // Only the chosen row is updated through ChangeGrade, and the player then sees a
            // result message.
            SelectedUserInfo.ChangeGrade(GuildUserInfo.EGrade.Elder);

            sb.AppendFormat(Localization.Get("GuildSetGradeMessage"), SelectedUserInfo.gUserInfo.fInfo.NickName, Localization.Get("GuildGradeElderBt"));
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, sb.ToString(), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            sb.Length = 0;
        }
    }

    public void OnChangeGrade_Member()
    {
        // Demoting someone who is already Normal does nothing.
        if(SelectedUserInfo.gUserInfo.GuildGrade == GuildUserInfo.EGrade.Normal)
            return;

        sb.AppendFormat(Localization.Get("GuildSetGradeMessage2"), SelectedUserInfo.gUserInfo.fInfo.NickName, Localization.Get("GuildGradeMember"));
        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, sb.ToString(), OnConfirmChangeMember, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
        sb.Length = 0;

        PopupVisitUser.SetActive(false);
    }

    void OnConfirmChangeMember(bool bResult)
    {
        // Cancel does nothing; confirm sends the chosen member's UID, and AckChangeMember handles
        // the reply.
        if(bResult == true)
        {
            WebProtocol_GuildChangeMember protocol = (WebProtocol_GuildChangeMember)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildChangeMember));
            if (protocol != null)
            {
                protocol.targetUserUID = SelectedUserInfo.gUserInfo.fInfo.UID;
                protocol.Request(AckChangeMember, AckChangeMember);
            }
        }
    }

    private void AckChangeMember(int iErrorCode)
    {
        if(iErrorCode == 0)
        {
            // As with promotion, only the chosen row changes through ChangeGrade before the result
            // message.
            SelectedUserInfo.ChangeGrade(GuildUserInfo.EGrade.Normal);

            sb.AppendFormat(Localization.Get("GuildSetGradeMessage"), SelectedUserInfo.gUserInfo.fInfo.NickName, Localization.Get("GuildGradeMember"));
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, sb.ToString(), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            sb.Length = 0;
        }
    }

    public void OnClickBanGuild()
    {
        DateTime tCurDate = Singleton<AccountInfo>.instance.serverTime;

        // Bans follow the same time window as leaving: refused Monday 00:00 through 00:30 server
        // time and all of Sunday.
        if (tCurDate.DayOfWeek == DayOfWeek.Monday && tCurDate.Hour == 0 && tCurDate.Minute >= 0 && tCurDate.Minute < 31)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorRaidTimeNotOut"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }
        else if (tCurDate.DayOfWeek == DayOfWeek.Sunday)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorRaidTimeNotOut"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        sb.AppendFormat(Localization.Get("GuildBanMessage2"), SelectedUserInfo.gUserInfo.fInfo.NickName);
        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, sb.ToString(), OnConfirmBan, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
        sb.Length = 0;

        PopupVisitUser.SetActive(false);
    }

    private void OnConfirmBan(bool bResult)
    {
        // Cancel does nothing; confirm sends the kick for the chosen member, and AckGuildKickUser
        // handles the reply.
        if(bResult == true)
        {
            WebProtocol_GuildKickUser protocol = (WebProtocol_GuildKickUser)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_GuildKickUser));
            if (protocol != null)
            {
                protocol.targetUserUID = SelectedUserInfo.gUserInfo.fInfo.UID;
                protocol.Request(AckGuildKickUser, AckGuildKickUser);
            }
        }
    }

    private void AckGuildKickUser(int iErrorCode)
    {
        if(iErrorCode == 0)
        {
            sb.AppendFormat(Localization.Get("GuildBanMessage"), SelectedUserInfo.gUserInfo.fInfo.NickName);
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, sb.ToString(), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            sb.Length = 0;

            // The loop breaks right after Remove, because moving to the next item of a dictionary
            // changed during foreach throws.
            foreach (KeyValuePair<string, GuildUserInfo> tInfo in MyGuildInfo.userList)
            {
                if (tInfo.Value.fInfo.UID == SelectedUserInfo.gUserInfo.fInfo.UID)
                {
                    MyGuildInfo.userList.Remove(tInfo.Key);
                    break;
                }
            }

            // The member is also removed from the sorted list, so later entries move up one index.
            for (int i = 0; i < SortMemberList.Count; ++i)
            {
                if(SortMemberList[i].fInfo.UID == SelectedUserInfo.gUserInfo.fInfo.UID)
                {
                    SortMemberList.RemoveAt(i);
                    break;
                }
            }

            // RefreshUserList empties GuildUserList and runs Reset, which lowers MaxCount,
            // destroys a row if there are now too many, and binds every remaining row to its
            // shifted entry again.
            RefreshUserList();

            // The grid is repositioned and the scroll clamped so the shorter list leaves no empty
            // gap.
            UserListGrid.Reposition();
            PnUserList.RestrictWithinBounds(false);

            SelectedUserInfo = null;
        }
    }

    IEnumerator UpdateHeartCool()
    {
        // With no cooldown the label stays hidden and the buttons keep their state.
        if (MaxCool == TimeSpan.Zero)
        {
            yield break;
        }

        TimeSpan tCoolTime  = TimeSpan.Zero;
        LbGuildHeartTime.gameObject.SetActive(true);
        while(true)
        {
            // Time left is MaxCool minus the time since LastGiveTime, worked out again every
            // second. Example: MaxCool 6 h and 5 h 59 min 30 s elapsed leave 30 s, shown as 0, 0
            // and 30.
            tCoolTime   = Singleton<AccountInfo>.instance.serverTime.Subtract(LastGiveTime);
            tCoolTime   = MaxCool.Subtract(tCoolTime);

            // Once the time is up, the label hides and the buttons come back before the coroutine
            // ends.
            if(tCoolTime <= TimeSpan.Zero)
            {
                LbGuildHeartTime.gameObject.SetActive(false);
                ActiveHeartButton(true);
                yield break;
            }

            ActiveHeartButton(false);
            sb.AppendFormat(Localization.Get("GuildHeartTime"), tCoolTime.Hours, tCoolTime.Minutes, tCoolTime.Seconds);
            LbGuildHeartTime.text = sb.ToString();
            sb.Length   = 0;
            yield return new WaitForSeconds(1.0f);
        }
    }

    void InitGrid()
    {
        // Called on close; rows are emptied first so a closed popup keeps no stale bindings.
        GuildUserList.Clear();

        // Before Init has run there is no grid to trim.
        if (TrUserListGrid == null || TrPnUserList == null)
        {
            return;
        }

        PnUserList.ResetPosition();

        // Up to GenerateWhenRemainNum rows are kept for reuse, and GeneratedCount keeps that value
        // so Reset can reuse them without rebuilding.
        GeneratedCount = Mathf.Min(GenerateWhenRemainNum, SortMemberList.Count);

        if (TrUserListGrid.childCount != GeneratedCount)
        {
            if (TrUserListGrid.childCount > GeneratedCount)
            {
                while (TrUserListGrid.childCount != GeneratedCount)
                {
                    // DestroyImmediate is needed because Destroy is delayed to the end of the
                    // frame, so childCount would never drop and this loop would not end.
                    DestroyImmediate(TrUserListGrid.GetChild(TrUserListGrid.childCount - 1).gameObject);
                }
            }
            else
            {
                while (TrUserListGrid.childCount != GeneratedCount)
                {
                    // New rows come from the UIGuildUserItem prefab and receive this popup through
                    // an Init message.
                    GameObject origin = Instantiate(Resources.Load("Prefabs/UI/UIGuildUserItem"), Vector3.zero, Quaternion.identity) as GameObject;
                    UnityEngine.Transform t = origin.transform;
                    t.parent = TrUserListGrid;
                    t.localPosition = Vector3.zero;
                    t.localRotation = Quaternion.identity;
                    t.localScale = Vector3.one;

                    origin.SendMessage("Init", gameObject);
                }
            }
        }

        // Kept rows are hidden; Reset shows them again when it binds them.
        for (int i = 0; i < TrUserListGrid.childCount; ++i)
            TrUserListGrid.GetChild(i).gameObject.SetActive(false);

        UserListGrid.repositionNow  = true;

        // The sorted list is cleared only now because its count was needed above; this also meets
        // SetGuildUserData's need for an empty list.
        SortMemberList.Clear();
    }

    private void MatchChildCount(int iNeedCount)
    {
        // The child count before any change marks where new rows begin, and only those rows are
        // bound below.
        int tOriginCount	= UserListGrid.transform.childCount;

        if (UserListGrid.transform.childCount != iNeedCount)
        {
            if (UserListGrid.transform.childCount > iNeedCount)
            {
                while (UserListGrid.transform.childCount != iNeedCount)
                {
                    // DestroyImmediate again, so childCount drops on each pass and the loop can
                    // end.
                    DestroyImmediate(UserListGrid.transform.GetChild(UserListGrid.transform.childCount - 1).gameObject);
                }
            }
            else
            {
                while (UserListGrid.transform.childCount != iNeedCount)
                {
                    GameObject origin = Instantiate(Resources.Load("Prefabs/UI/UIGuildUserItem"), Vector3.zero, Quaternion.identity) as GameObject;
                    UnityEngine.Transform t = origin.transform;
                    t.parent = UserListGrid.transform;
                    t.localPosition = Vector3.zero;
                    t.localRotation = Quaternion.identity;
                    t.localScale = Vector3.one;

                    origin.SendMessage("Init", gameObject);
                }
            }
        }

        // New row i gets SortMemberList[i] and is appended to GuildUserList, keeping both lists
        // aligned; this needs iNeedCount at most the sorted count. Example: 10 rows grown to 15
        // bind entries 10 to 14. Shrinking binds nothing.
        if(tOriginCount < UserListGrid.transform.childCount)
        {
            for (int i = tOriginCount; i < UserListGrid.transform.childCount; ++i)
            {
                UIGuildUserInfo tInfo  = UserListGrid.transform.GetChild(i).gameObject.GetComponent<UIGuildUserInfo>();
                tInfo.SetData(SortMemberList[i], GuildUID, i, MyGuildInfo.GuildRaidMaxJoinCount);
                GuildUserList.Add(tInfo);
            }

            UserListGrid.repositionNow = true;
        }
    }

    void GenerateChunk()
    {
        // A chunk is added only when fewer than GenerateWhenRemainNum built rows lie ahead of the
        // scroll and not every member has a row. Example: 23 members and 20 rows give 25, clamped
        // to 23.
        if (GetRemainObjectCount() < GenerateWhenRemainNum && GeneratedCount < MaxCount)
        {
            GeneratedCount += GenerateChunkCount;
            if (MaxCount < GeneratedCount)
                GeneratedCount = MaxCount;

            MatchChildCount(GeneratedCount);
        }
    }

    IEnumerator Tick()
    {
        while (true)
        {
            // Checked every 0.1 seconds for as long as the popup is active.
            GenerateChunk();
            yield return new WaitForSeconds(0.1f);
        }
    }

    private void Reset()
    {
        // MaxCount follows the current member count, so it drops after a kick.
        MaxCount = SortMemberList.Count;

        // Zero means the grid was never built, so it starts at GenerateWhenRemainNum; the clamp
        // keeps small guilds in range. Example: 4 members give 4 rows.
        if (GeneratedCount == 0)
            GeneratedCount = GenerateWhenRemainNum;

        if (GeneratedCount > MaxCount)
            GeneratedCount = MaxCount;

        MatchChildCount(GeneratedCount);

        // Every existing row is rebound and shown only when MatchChildCount added nothing to
        // GuildUserList, as when reused rows match the needed count or after RefreshUserList.
        if(GuildUserList.Count == 0)
        {
            for (int i = 0; i < UserListGrid.transform.childCount; ++i)
            {
                UIGuildUserInfo tGuildInfo  = UserListGrid.transform.GetChild(i).gameObject.GetComponent<UIGuildUserInfo>();
                if(tGuildInfo.gameObject.activeSelf == false)
                {
                    tGuildInfo.gameObject.SetActive(true);
                }
                tGuildInfo.SetData(SortMemberList[i], GuildUID, i, MyGuildInfo.GuildRaidMaxJoinCount);
                GuildUserList.Add(tGuildInfo);
            }
        }
    }

    void RefreshUserList()
    {
        // With GuildUserList empty, Reset rebinds every row from the sorted list.
        GuildUserList.Clear();

        Reset();
    }

    float CalcScrollPercent()
    {
        // The content bounds are widened by the softness when soft clipping is on, so the faded
        // edge counts as part of the list.
        Bounds b = PnUserList.bounds;
        Vector2 min = b.min;
        Vector2 max = b.max;

        if (PnUserList.panel.clipping == UIDrawCall.Clipping.SoftClip)
        {
            Vector2 clipSoftness = PnUserList.panel.clipSoftness;
            min -= clipSoftness;
            max += clipSoftness;
        }

        Vector4 clip = PnUserList.panel.finalClipRegion;
        float visibleHeight = clip.w * 0.5f;

        // outsideDown is the content below the visible bottom and outsideUp the content above the
        // visible top, each as a fraction of the content height.
        float outsideDown = (clip.y - visibleHeight) - min.y;
        float outsideUp = max.y - visibleHeight - clip.y;
        float outsideDist = max.y - min.y;

        outsideDown = Mathf.Clamp01(outsideDown / outsideDist);
        outsideUp = Mathf.Clamp01(outsideUp / outsideDist);
        float sum = outsideDown + outsideUp;

        // The result is 0 at the top and 1 at the bottom, and 0 when nothing is hidden. Example:
        // 200 above and 600 below in 1000 give 0.2 and 0.6, so 1 − 0.6/0.8 = 0.25.
        float percent = sum > 0.001f ? 1f - outsideDown / sum : 0f;
        return percent;
    }

    int GetRemainObjectCount()
    {
        float percent = CalcScrollPercent();
        // Rows not yet scrolled past. Example: 20 rows at 0.6 give 20 − 12 = 8, which is under the
        // threshold, so a chunk is added.
        int remainCount = GeneratedCount - (Mathf.FloorToInt(GeneratedCount * percent));
        return remainCount;
    }

    public override void CloseWindow(bool bConfirm = true)
    {
        // The grid is trimmed and the member list emptied before the base close, so the next
        // opening starts clean.
        InitGrid();

        base.CloseWindow(bConfirm);
    }

    private void ActiveHeartButton(bool bActive)
    {
        // Each button is written only when its state differs, so the calls UpdateHeartCool makes
        // every second leave unchanged buttons alone.
        if(BtSendHeart2.isEnabled != bActive)
        {
            BtSendHeart2.isEnabled  = bActive;
        }

        if(BtSendHeart10.isEnabled != bActive)
        {
            BtSendHeart10.isEnabled = bActive;
        }

        if(BtSendHeart20.isEnabled != bActive)
        {
            BtSendHeart20.isEnabled = bActive;
        }
    }

    void MessageBox_GuildJoinComplete(bool bResult)
    {
        {
            // The box result is not read: the popup closes and the lobby's own guild screen opens
            // for the guild just joined.
            CloseWindow(true);

            MainLobbyController tLobbyController = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();
            if (tLobbyController != null)
            {
                tLobbyController.guild.OnClickMyGuildInfo();
            }
        }
    }
}
