/*
 * Shows the pre-battle popup where the player picks one of up to four hero decks, optionally picks
 * a helper from friends and guild members, and sees the key cost of the chosen map. Init wires the
 * widgets once and hides the popup, and OpenPopupWindow shows it. Confirm checks keys and deck
 * validity, then calls the result delegate with true; cancel calls it with false. Friends is a
 * scratch merge buffer that UpdateFriendList fills and empties in one call. ViewFriends backs the
 * draggable list by row index, and SelectedFriendUID carries the chosen helper across list
 * rebuilds.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PopupUI_SelectPartyAndFriend : Singleton_PrefabUI<PopupUI_SelectPartyAndFriend>
{
    /// <summary>
    /// Reads -1 until OpenPopupWindow runs without the auto-open flag.
    /// </summary>
    public int currentMapIndex { get { return CurrentMapIndex; } }

    /// <summary>
    /// Set by OnClickChangeItem and OnClickChangeHero. The next OpenPopupWindow consumes it: it
    /// keeps the previous map index, delegate and key label and only rebuilds the friend list.
    /// </summary>
    public bool bAutoOpen = false;
    MainLobbyController MainCtrl;

    GameObject Panel_Left;
    GameObject Panel_Right;
    UILabel LbKey;

    /// <summary>
    /// Keyed by UID, so a user who is both a friend and a guild member appears once, and the first
    /// entry added wins.
    /// </summary>
    Dictionary<string, FriendInfo> Friends = new Dictionary<string, FriendInfo>();
    /// <summary>
    /// Row i of Panel_FriendList shows ViewFriends[i], so this list must be rebuilt before the
    /// panel is re-initialised with its count.
    /// </summary>
    List<FriendInfo> ViewFriends = new List<FriendInfo>();
    /// <summary>
    /// Empty means no helper chosen. Open and cancel clear it, but confirm leaves it set.
    /// </summary>
    public string SelectedFriendUID = string.Empty;
    UIDraggablePanelEx Panel_FriendList;
    UIGrid FriendsGrid;

    /// <summary>
    /// PartyTabs, Formations and HeroDeckEffect are all indexed 0..3, and the same index serves as
    /// deck index and hero slot.
    /// </summary>
    UIButton[] PartyTabs = new UIButton[4];
    FormationButton[] Formations = new FormationButton[4];
    GameObject[] HeroDeckEffect = new GameObject[4];

    const int MaxHeroDeckCount = 4;

    int CurrentMapIndex = -1;
    /// <summary>
    /// Stays at its last value when WebClientController is not usable, because UpdateNeedKey only
    /// recomputes it in that case.
    /// </summary>
    int NeedKey = 0;

    //	stage result info.
    ResultDelegate resultDelegate;

    UILabel LbMapName;

    /// <summary>
    /// Must run before any OpenPopupWindow, since every widget reference used later is looked up
    /// here by fixed child paths.
    /// </summary>
    public override void Init()
    {
        GameObject UICamera = GameObject.FindGameObjectWithTag("UICamera");
        gameObject.transform.parent = UICamera.transform;
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localScale = Vector3.one;

        MainCtrl = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();
        GameObject Root = gameObject.transform.FindChild("Anchor_Center/Panel_Root").gameObject;
        Panel_Left = Root.transform.FindChild("Panel_Left").gameObject;
        Panel_Right = Root.transform.FindChild("Panel_Right").gameObject;
        LbKey = Panel_Right.transform.FindChild("LbKey").GetComponent<UILabel>();

        Panel_FriendList = Panel_Right.transform.FindChild("Panel_FriendList").GetComponent<UIDraggablePanelEx>();
        FriendsGrid = Panel_Right.transform.FindChild("Panel_FriendList/Grid").GetComponent<UIGrid>();

        for (int i = 0; i < Formations.Length; ++i)
        {
            Formations[i] = Panel_Left.transform.FindChild("Formation/Panel/Formation_" + (i + 1)).gameObject.GetComponent<FormationButton>();
            HeroDeckEffect[i] = Formations[i].transform.FindChild("Background/Background/HeroDeckMoveObj").gameObject;
        }
        for (int i = 0; i < PartyTabs.Length; ++i)
        {
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat("PartyTabs/Button_Party{0}", i + 1);
            PartyTabs[i] = Panel_Left.transform.FindChild(Utility.Game.stringBuilder.ToString()).gameObject.GetComponent<UIButton>();
        }

        Utility.Game.stringBuilder.Length = 0;
        // Tabs unlock by account level: below 20 only tabs 1-2 show, 20-39 adds tab 3, and 40 or
        // more shows all four. A level of 25 therefore hides only the fourth tab. int.Parse throws
        // if Level is not numeric.
        int AccountLevel = int.Parse(Singleton<AccountInfo>.instance.Account.Level);
        if (AccountLevel < 20)
        {
            PartyTabs[2].gameObject.SetActive(false);
            PartyTabs[3].gameObject.SetActive(false);
        }
        else if (AccountLevel < 40)
        {
            PartyTabs[3].gameObject.SetActive(false);
        }

        LbMapName = Root.transform.FindChild("LbMapName").GetComponent<UILabel>();

        // Points every button message at this popup so the OnClick_* handlers here receive the
        // clicks.
        UIButtonMessage[] uibtnMsg = gameObject.GetComponentsInChildren<UIButtonMessage>();
        for(int i=0; i<uibtnMsg.Length; ++i)
        {
            uibtnMsg[i].target = gameObject;
        }

        // Starts hidden; OpenPopupWindow activates it.
        gameObject.SetActive(false);
    }

    public override void PressBackKey()
    {
        OnClick_Cancel();
    }

    /// <summary>
    /// Writes the shared current deck index on AccountInfo, so the choice persists beyond this
    /// popup. It then redraws the formation and swaps tab sprites so only the chosen tab shows
    /// "HeroTabOn".
    /// </summary>
    void SelectedPartyTab(int Index)
    {
        Singleton<AccountInfo>.instance.currentDeckIndex = Index;
        UpdateFormation();

        for (int i = 0; i < PartyTabs.Length; ++i)
        {
            if (i == Index)
            {
                PartyTabs[i].normalSprite = "HeroTabOn";
            }
            else
            {
                PartyTabs[i].normalSprite = "HeroTabOff";
            }
        }
    }

    public void OnClick_Party1()
    {
        SelectedPartyTab(0);
    }

    public void OnClick_Party2()
    {
        SelectedPartyTab(1);
    }

    public void OnClick_Party3()
    {
        SelectedPartyTab(2);
    }

    public void OnClick_Party4()
    {
        SelectedPartyTab(3);
    }

    void UpdateNeedKey()
    {
        // The base cost is the map's KeyDecline, lowered by the Value1 of each key-decrease global
        // buff that passes its cool check, plus the event buff when one is in use. The result is
        // clamped at zero: KeyDecline 6 with buffs worth 2 and 3 gives 1, and a buff worth 10
        // gives 0. An unknown map returns before the label is touched.
        ResMap res = ResouceManager.instance.GetResMap(currentMapIndex);
        if (res == null)
            return;
        int fKey = (int)res.KeyDecline;
        if (Singleton<WebClientController>.instance.IsUsable)
        {
            int iBuffCount = 0;
            for (int i = 0; i < Singleton<AccountInfo>.instance.gBuffArray.Length; ++i)
            {
                // Buff entries whose consumeType is 0 are not counted.
                if (Singleton<AccountInfo>.instance.gBuffArray[i].consumeType == 0)
                    continue;

                ResGlobalBuff rs = ResouceManager.instance.GetResGlobalBuff(int.Parse(Singleton<AccountInfo>.instance.gBuffArray[i].BuffIndex));
                if (rs.BuffType == ResGlobalBuff.EBuffType.KeyDescrease)
                {
                    if (Singleton<AccountInfo>.instance.CheckGlobalBuffCool(i))
                    {
                        iBuffCount += (int)rs.Value1;
                    }
                }
            }
            if (Singleton<AccountInfo>.instance.CheckUseEventBuff())
            {
                ResGlobalBuff rs = ResouceManager.instance.GetResGlobalBuff(Singleton<AccountInfo>.instance.eventBuff.BuffIndex);
                if (rs != null && rs.BuffType == ResGlobalBuff.EBuffType.KeyDescrease)
                {
                    iBuffCount += (int)rs.Value1;
                }
            }

            NeedKey = Mathf.Max(0, fKey - iBuffCount);
        }
        LbKey.text = string.Format("-{0}", NeedKey);
    }

    /// <summary>
    /// Key and deck checks come first, so a failed check leaves the popup open with its state
    /// intact. The delegate receives true while the popup is still active, and hiding happens last.
    /// </summary>
    public void OnClick_Confirm()
    {
        // check key
        if(Singleton<WebClientController>.instance.IsUsable && int.Parse(Singleton<AccountInfo>.instance.Account.Key) < NeedKey)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("CantBattleNeedKey"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        DeckInfo deck = Singleton<AccountInfo>.instance.GetDeckInfo(Singleton<AccountInfo>.instance.currentDeckIndex);
        if (!deck.IsValid())
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NeedParty1"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        // Account.Key is parsed as an int; the key check only applies while WebClientController is
        // usable.
        Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_combat_entrance");

        if (resultDelegate != null)
        {
            resultDelegate(true);
        }

        ViewFriends.Clear();
        Friends.Clear();

        if(PopupUI_Tutorial.IsTutorial())
        {
            Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
        }
        if (gameObject.activeSelf)
            gameObject.SetActive(false);
    }

    /// <summary>
    /// Unlike confirm, the popup is hidden before the delegate receives false.
    /// </summary>
    public void OnClick_Cancel()
    {
        SelectedFriendUID = string.Empty;
        ViewFriends.Clear();
        Friends.Clear();

        if (gameObject.activeSelf)
            gameObject.SetActive(false);
        if (resultDelegate != null)
            resultDelegate(false);
    }

    /// <summary>
    /// Merges guild members into Friends, skipping the player's own UID. Because UpdateFriendList
    /// calls this after adding friends, a friend entry takes precedence over the guild entry for
    /// the same UID.
    /// </summary>
    void GetGuildFriend()
    {
        var enumer = Singleton<AccountInfo>.instance.Guild.userList.GetEnumerator();
        while (enumer.MoveNext())
        {
            FriendInfo fInfo = enumer.Current.Value.fInfo;
            if (fInfo.UID == Singleton<AccountInfo>.instance.Account.UID)
                continue;
            if (!Friends.ContainsKey(fInfo.UID))
                Friends.Add(fInfo.UID, fInfo);
        }
    }

    /// <summary>
    /// The map index, label, delegate and key cost are only refreshed on the normal path; the
    /// auto-open path returns before them and also skips the first-row preselection.
    /// </summary>
    public void OpenPopupWindow(int iMapIndex, ResultDelegate rd)
    {
        SelectedFriendUID = string.Empty;

        SelectedPartyTab(Singleton<AccountInfo>.instance.currentDeckIndex);
        UpdateFormation();

        if (bAutoOpen)
        {
            gameObject.SetActive(true);
            bAutoOpen = false;
            UpdateFriendList();
            return;
        }
        CurrentMapIndex = iMapIndex;
        ResMap res = ResouceManager.instance.GetResMap(CurrentMapIndex);
        LbMapName.text = (res != null) ? res.MapName : string.Empty;
        resultDelegate = rd;
        UpdateNeedKey();
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);
        UpdateFriendList();

        // Outside the tutorial the first visible row is selected automatically. SelectedFriendUID
        // was just cleared, so OnClick_Friend selects it rather than toggling it off.
        if(!PopupUI_Tutorial.IsTutorial())
        {
            if (Panel_FriendList.ActiveItemList.Count > 0 && ViewFriends.Count > 0)
            {
                UIListItem item = Panel_FriendList.FindListItem(0);
                if (item != null)
                    OnClick_Friend(item.Target);
            }
        }
    }

    void UpdateRewardInfo()
    {
    }

    /// <summary>
    /// Recomputes synergy for the current deck before reading it, then fills all four slots. The
    /// glow object of a slot is shown only while that hero has party synergy.
    /// </summary>
    void UpdateFormation()
    {
        Singleton<AccountInfo>.instance.UpdatePartySynergy(Singleton<AccountInfo>.instance.currentDeckIndex);
        for (int i = 0; i < MaxHeroDeckCount; ++i )
        {
            HeroInfo HInfo = Singleton<AccountInfo>.instance.GetHero(Singleton<AccountInfo>.instance.currentDeckIndex, i);
            Formations[i].SetHeroInfo(HInfo);
            if (Singleton<AccountInfo>.instance.GetHeroPartySynergy(Singleton<AccountInfo>.instance.currentDeckIndex, i))
            {
                HeroDeckEffect[i].SetActive(true);
            }
            else if (HeroDeckEffect[i].activeSelf)
            {
                HeroDeckEffect[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Friends are merged first, then guild members. The selected helper is always kept even if the
    /// view filter would hide it; any other entry is kept only when FilterFriend returns false.
    /// Friends is emptied again before the panel is re-initialised.
    /// </summary>
    void UpdateFriendList()
    {
        var enumer = Singleton<AccountInfo>.instance.friends.GetEnumerator();
        while(enumer.MoveNext())
        {
            if(!Friends.ContainsKey(enumer.Current.Value.UID))
                Friends.Add(enumer.Current.Value.UID, enumer.Current.Value);
        }
        GetGuildFriend();

        ViewFriends.Clear();
        var enumerFriends = Friends.GetEnumerator();
        while (enumerFriends.MoveNext())
        {
            if (SelectedFriendUID == enumerFriends.Current.Value.UID || !Singleton_PrefabUI<PopupUI_PartyViewOption>.instance.FilterFriend(enumerFriends.Current.Value))
            {
                ViewFriends.Add(enumerFriends.Current.Value);
            }
        }
        Friends.Clear();
        ViewFriends.Sort(FriendSortDelegate);

        Panel_FriendList.Init(ViewFriends.Count, NotifyUpdateFriend, NotifyCreateFriend, null);
    }

    /// <summary>
    /// Remaining cooldown is LastStoryTakeTime + 12h minus server time. An unparsable time counts
    /// as a full 12h, so it sorts like a fresh cooldown. Entries still on cooldown go after ready
    /// ones, ascending by remaining time: 3h remaining sorts after -1h. Among ready entries the
    /// selected helper comes first, then higher grade, transcend, level and enchant.
    /// </summary>
    int FriendSortDelegate(FriendInfo h1, FriendInfo h2)
    {
        if (h1.UID == h2.UID)
        {
            return 0;
        }

	    //1.스토리 일일 방문 클릇
	    //2.등급
	    //3.레벨
	    //4.제련
        TimeSpan h1RestSTime = TimeSpan.Zero;
        TimeSpan h2RestSTime = TimeSpan.Zero;
        DateTime LastStoryTakeTime;
        if (DateTime.TryParse(h1.LastStoryTakeTime, out LastStoryTakeTime))
        {
            h1RestSTime = LastStoryTakeTime.AddHours(12) - Singleton<AccountInfo>.instance.serverTime;
        }
        else
        {
            h1RestSTime = new TimeSpan(12, 0, 0);
        }
        if (DateTime.TryParse(h2.LastStoryTakeTime, out LastStoryTakeTime))
        {
            h2RestSTime = LastStoryTakeTime.AddHours(12) - Singleton<AccountInfo>.instance.serverTime;
        }
        else
        {
            h2RestSTime = new TimeSpan(12, 0, 0);
        }

        if (h1RestSTime.TotalHours > 0 && h2RestSTime.TotalHours > 0)
        {
            if (h1RestSTime.TotalHours > h2RestSTime.TotalHours)
                return 1;
            else if (h1RestSTime.TotalHours < h2RestSTime.TotalHours)
                return -1;
            else
                return 0;
        }
        else if (h1RestSTime.TotalHours > 0)
        {
            return 1;
        }
        else if(h2RestSTime.TotalHours > 0)
        {
            return -1;
        }
        else
        {
            if (SelectedFriendUID == h1.UID)
                return -1;

            if (SelectedFriendUID == h2.UID)
                return 1;

            if (h1.HeroGrade > h2.HeroGrade)
                return -1;
            else if (h1.HeroGrade < h2.HeroGrade)
                return 1;

            if (h1.HeroTranscend > h2.HeroTranscend)
                return -1;
            else if (h1.HeroTranscend < h2.HeroTranscend)
                return 1;

            if (h1.HeroLevel > h2.HeroLevel)
                return -1;
            else if (h1.HeroLevel < h2.HeroLevel)
                return 1;

            if (h1.HeroEnchant > h2.HeroEnchant)
                return -1;
            else if (h1.HeroEnchant < h2.HeroEnchant)
                return 1;

            return 0;
        }
    }

    /// <summary>
    /// Walks every grid child and skips hidden rows or rows with disabled buttons. The clicked row
    /// toggles: clicking the already-selected helper clears SelectedFriendUID. Every other row is
    /// unselected, so at most one stays highlighted.
    /// </summary>
    public void OnClick_Friend(GameObject Selected)
    {
        if (Selected == null)
            return;
        FriendInfo fInfo = Selected.GetComponent<FriendElement_SelectPartyAndFriend>().friendInfo;

        for (int i = 0; i < FriendsGrid.transform.childCount; ++i)
        {
            FriendElement_SelectPartyAndFriend ele = FriendsGrid.transform.GetChild(i).GetComponent<FriendElement_SelectPartyAndFriend>();
            if (!ele.gameObject.activeSelf || !ele.Button.enabled)
                continue;

            if (Selected == ele.gameObject)
            {
                if (SelectedFriendUID == fInfo.UID)
                {
                    ele.SelectFriend(false);
                    SelectedFriendUID = string.Empty;
                }
                else
                {
                    ele.SelectFriend(true);
                    SelectedFriendUID = fInfo.UID;
                }
            }
            else
            {
                ele.SelectFriend(false);
            }
        }
    }

    /// <summary>
    /// Opens the view-filter popup only if it is not already showing; a true result rebuilds the
    /// list with the new filter.
    /// </summary>
    public void OnClick_ViewOption()
    {
        if (!Singleton_PrefabUI<PopupUI_PartyViewOption>.instance.gameObject.activeSelf)
        {
            Singleton_PrefabUI<PopupUI_PartyViewOption>.instance.OpenPopupWindow(ResultViewOption);
        }
    }

    void ResultViewOption(bool bResult)
    {
        if (bResult)
        {
            UpdateFriendList();
        }
    }

    /// <summary>
    /// Opens item management, then cancels this popup with the auto-open flag set, so the caller
    /// gets false and the next open restores the popup without new map data.
    /// </summary>
    public void OnClickChangeItem()
    {
        if (MainCtrl != null)
        {
            MainCtrl.OnClickItemMng();
            bAutoOpen = true;
            OnClick_Cancel();
        }
    }

    /// <summary>
    /// Same flow as OnClickChangeItem but opens the hero screen.
    /// </summary>
    public void OnClickChangeHero()
    {
        if (MainCtrl != null)
        {
            MainCtrl.ButtonClick_Hero();
            bAutoOpen = true;
            OnClick_Cancel();
        }
    }

    /// <summary>
    /// Called by the draggable panel for each visible row index. The remaining-time display is only
    /// set when LastStoryTakeTime parses, and the difference can be negative once the 12h cooldown
    /// has passed. The selection highlight is re-applied from SelectedFriendUID because rows are
    /// reused.
    /// </summary>
    void NotifyUpdateFriend(UIListItem item, int index)
    {
        FriendElement_SelectPartyAndFriend frientItem = item.Target.GetComponent<FriendElement_SelectPartyAndFriend>();
        if (frientItem != null && index < ViewFriends.Count)
        {
            frientItem.SetFriendInfo(ViewFriends[index]);
            DateTime LastStoryTakeTime;
            if (DateTime.TryParse(ViewFriends[index].LastStoryTakeTime, out LastStoryTakeTime))
            {
                LastStoryTakeTime = LastStoryTakeTime.AddHours(12);

                TimeSpan RemainTS = LastStoryTakeTime.Subtract(Singleton<AccountInfo>.instance.serverTime);
                frientItem.SetRemainTime(RemainTS);
            }
            if (SelectedFriendUID == ViewFriends[index].UID)
                frientItem.SelectFriend(true);
            else
                frientItem.SelectFriend(false);
        }
    }

    void NotifyCreateFriend(UIListItem item)
    {

    }
}
