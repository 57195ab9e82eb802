/*
 * Runs the arena screen of the main lobby. It shows the player's arena stats, a gift table, paged
 * ranking lists and the seven-slot arena party. Start caches child references, builds the 15 gift
 * rows and pools 20 rank rows; OpenUI must run after Start, since it is ignored until bInitUI is
 * set. Each opening clears bReqEnterData, so Update fetches the arena entry data once, and its
 * acknowledgement fills the labels, forces the Gift tab and starts the refill countdown. Rank tabs
 * request pages of SearchRange entries and Update pages further as the list is dragged past either
 * end. Party edits go through join, swap or leave requests whose shared acknowledgement redraws
 * the slots. The single StringBuilder sb is reused by every method and always reset to length 0
 * after use.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// OnCloseUI overrides the base close hook; it resets both scroll views and the rank rows before
/// the object is deactivated.
/// </summary>
public class ModeArenaUI : MainUIParent
{
    /// <summary>
    /// The numeric values 0 to 3 are the tab indices that CurrentTabIndex holds and that ClickTab*
    /// and RequestRankList compare against directly.
    /// </summary>
    public enum EModeHeroInfoTab
    {
        Gift,
        TotalRank,
        FriendRank,
        LastRankInfo,
    }

    /// <summary>
    /// Page size for ranking requests and the initial rank row pool. A page spans RankRange to
    /// RankRange + 19, e.g. 1–20, then 21–40. It also sets the gift band texts "2 - 20" and "21 -
    /// 100".
    /// </summary>
    const int SearchRange = 20;
    /// <summary>
    /// Set only at the end of Start; OpenUI and OnClickModeInfoTab return early while it is false.
    /// </summary>
    bool bInitUI = false;
    
    // for visit friend.
    FriendVisitUI VisitUI;
    
    // For ModeInfo Value
    UILabel LbRank;
    UILabel LbBattlePoint;
    UILabel LbCountTime;
    UILabel LbBattleCount;
    UILabel LbWinCount;
    [HideInInspector]
    public bool bClickEnter = false;
    
    /// <summary>
    /// Cleared by OpenUI and set by Update once lobby data is ready, so the arena entry request is
    /// made once per opening.
    /// </summary>
    [HideInInspector]
    public bool bReqEnterData = false;
    
    // For ModeInfoTab
    int CurrentTabIndex = 0;
    UIButton_Tab HeroModeInfoTabs;
    UIScrollView PnDragGiftList;
    UIGrid GridGiftList;
    GameObject RootHeroModeList;    
    UIScrollView PnDragRankList;
    UIGrid GridRankList;
    Vector3 RankDefaultPos;
    GameObject PnRankListBG;
    GameObject PnGiftListBG;
    StringBuilder sb = new StringBuilder();
    /// <summary>
    /// Pool of rank rows. Only the first ActiveItemCount entries are shown, and the pool only
    /// grows.
    /// </summary>
    List<HeroModeRankItem> RankItemList = new List<HeroModeRankItem>();
    int ActiveItemCount = 0;    
    /// <summary>
    /// 1-based first rank of the page currently shown; it moves by SearchRange per page.
    /// </summary>
    int RankRange = 1;
    
    // For Check Next RequestRankList
    float LastDragPos = 0;
    /// <summary>
    /// True while a ranking request is in flight; Update does no paging while it is set, and both
    /// acks clear it, even on error.
    /// </summary>
    bool bGetList = false;
    /// <summary>
    /// Direction of the last page request. It decides whether a newly loaded page is scrolled to
    /// its top or its bottom, and OnCloseUI resets it to true.
    /// </summary>
    bool bNext = true;
    
    // For ChangeToModeGetHeroUI
    ArenaDeckMng RootDeckMng;
    UIButtonMessage BtViewHero;
    UILabel LbViewHero;
    
    // For HeroPartyFormat
    UIArenaPartyButton[] ArenaParty = new UIArenaPartyButton[7];
    /// <summary>
    /// Hero picked for placement; cleared after every party acknowledgement and when the hero
    /// window closes.
    /// </summary>
    HeroInfo SelectedHeroInfo;
    ArenaPartyFormation PartyFormation;
    
    // For Protocol
    WebProtocol_ArenaEnter ModeInfoPtc;
    WebProtocol_RankingSearch RankSearchPtc;
    DateTime RealTime_Updated;
    
    // Use this for initialization
    void Start()
    {
        // Process common.
        Transform tSharedUI = GameObject.Find("UICamera").transform;
        // The visit popup lives under the shared UICamera object, not under this screen's
        // hierarchy, so it is looked up by name.
        VisitUI = tSharedUI.FindChild("FriendVisitUI").GetComponent<FriendVisitUI>();
        
        // Set All Child Reference.
        RootHeroModeList = transform.FindChild("ModeHero_Anchor_Center/ModeHeroRootPanel/RootHeroModeList").gameObject;
        
        HeroModeInfoTabs = RootHeroModeList.transform.FindChild("HeroModeInfoTabs").GetComponent<UIButton_Tab>();
        HeroModeInfoTabs.Init(0, false);
        
        PnDragRankList = RootHeroModeList.transform.FindChild("PN_DragRankList").GetComponent<UIScrollView>();
        GridRankList = PnDragRankList.transform.FindChild("GridRankList").GetComponent<UIGrid>();
        
        PnDragGiftList = RootHeroModeList.transform.FindChild("PN_DragGiftList").GetComponent<UIScrollView>();
        GridGiftList = PnDragGiftList.transform.FindChild("GridGiftList").GetComponent<UIGrid>();
        PnRankListBG = RootHeroModeList.transform.FindChild("PN_RankListBG").gameObject;
        PnGiftListBG = RootHeroModeList.transform.FindChild("PN_GiftListBG").gameObject;
                
        // For ModeInfo Value
        Transform tModeInfo = transform.FindChild("ModeHero_Anchor_Center/ModeHeroRootPanel/PN_ModeHeroPartyFormation/SharedHero_Desc/LBHeroModeInfoSet");
        LbRank = tModeInfo.FindChild("LbRank").GetComponent<UILabel>();
        LbBattlePoint = tModeInfo.FindChild("LbBattleScore").GetComponent<UILabel>();
        LbCountTime = tModeInfo.FindChild("LbCountTime").GetComponent<UILabel>();
        LbBattleCount = tModeInfo.FindChild("LbCount").GetComponent<UILabel>();
        LbWinCount = tModeInfo.FindChild("LbWinCount").GetComponent<UILabel>();
        
        // For ModeGetHero
        RootDeckMng = transform.FindChild("ModeHero_Anchor_Center/ModeHeroRootPanel/RootDeckMng").GetComponent<ArenaDeckMng>();
        RootDeckMng.InitUI(this.gameObject);

        // For Formation Deck
        Transform tFormation = transform.FindChild("ModeHero_Anchor_Center/ModeHeroRootPanel/PN_ModeHeroPartyFormation/Formation/Panel");
        
        // Builds the slot names ArenaParty00 to ArenaParty06 with the D2 format; sb is reset each
        // pass so the names do not accumulate.
        for (int i = 0; i < 7; i++) 
        {
            sb.AppendFormat("ArenaParty{0:D2}", i);
            ArenaParty[i] = tFormation.FindChild(sb.ToString()).GetComponent<UIArenaPartyButton>();
            sb.Length = 0;
            ArenaParty[i].InitUI(this.gameObject, i);
        }
        
        LbViewHero = transform.FindChild("ModeHero_Anchor_Center/ModeHeroRootPanel/PN_ModeHeroPartyFormation/Formation/BtViewHero/Label").GetComponent<UILabel>();
        
        PartyFormation = transform.FindChild("ModeHero_Anchor_Center/PnFormation").GetComponent<ArenaPartyFormation>();
        PartyFormation.InitUI(this.gameObject);
        
        // Both lists are built before bInitUI is set, so no tab or OpenUI call can reach an empty
        // grid.
        InitArenaGiftTable();
        
        PrecacheItemRankList(SearchRange);
        
        bInitUI = true;
    }
    
    public void PressBackKey()
    {
        // While the formation panel is open, back closes only that panel; otherwise it asks
        // MainLobbyController to return to the lobby.
        if (PartyFormation.gameObject.activeSelf == true) PartyFormation.OnClose();
        else GameObject.Find("MainLobbyController").SendMessage("ReturnLobby");
    }
    
    void InitArenaGiftTable()
    {        
        // Creates exactly 15 hidden rows. The fill loop below walks the grid's children and
        // indexes the 15-entry arrays with the same index, so it relies on the grid holding just
        // these rows.
        for (int i = 0; i < 15; i++)
        {
            GameObject item = Instantiate(Resources.Load("Prefabs/UI/ArenaModeInfoGift"), Vector3.zero, Quaternion.identity) as GameObject; 
            Transform itemTransform = item.transform;
            itemTransform.parent = GridGiftList.transform;
            itemTransform.localPosition = Vector3.zero;
            itemTransform.localRotation = Quaternion.identity;
            itemTransform.localScale = Vector3.one;
            item.SendMessage("InitUI", true);
            item.SetActive(false);
        }
        
        string[] RangeMeassages = new string[15];
        // The localized "Rank" format takes the rank number, so rows 0 to 2 read as rank 1, ranks
        // 2 - 20 and ranks 21 - 100.
        sb.AppendFormat(Localization.Get("Rank"), 1);
        RangeMeassages[0] = sb.ToString();
        sb.Length = 0;
        
        sb.AppendFormat(Localization.Get("Rank"), 2);
        sb.Append(" - ");
        sb.AppendFormat(Localization.Get("Rank"), SearchRange);
        RangeMeassages[1] = sb.ToString();
        sb.Length = 0;
        
        sb.AppendFormat(Localization.Get("Rank"), SearchRange + 1);
        sb.Append(" - ");
        sb.AppendFormat(Localization.Get("Rank"), 100);
        RangeMeassages[2] = sb.ToString();
        sb.Length = 0;
        // Arranged Top 1% ~
        RangeMeassages[3] = "0~1%";
        RangeMeassages[4] = "2~5%";
        RangeMeassages[5] = "6~10%";
        // Rows 6 to 14 get ten-point bands starting at 11: i = 6 gives "11~20%", i = 7 gives
        // "21~30%", through i = 14 giving "91~100%".
        int LastOffset = 11;
        for (int i = 6; i < 15; i++)
        {
            RangeMeassages[i] = string.Format("{0}~{1}%", LastOffset, LastOffset + 9);
            LastOffset +=10;
        }
                
        // One reward per gift row. The text is "x" plus the number, then ArenaGiftText filled with
        // a quarter of it, e.g. 300 gives "x300" and 75, and 4 gives "x4" and 1. Every entry
        // divides evenly by 4.
        int[] HeartNumbers = new int[15] { 300, 200, 160, 120, 100, 80, 64, 52, 40, 32, 24, 16, 12, 8, 4 };
        for (int i = 0; i < GridGiftList.transform.childCount; i++)
        {
            GameObject item = GridGiftList.transform.GetChild(i).gameObject;
            item.SetActive(true);
            
            sb.AppendFormat("x{0}\n", HeartNumbers[i]);
            sb.AppendFormat(Localization.Get("ArenaGiftText"), (HeartNumbers[i] / 4));
            
            // Rows are numbered from 1 for display.
            item.GetComponent<UIModeGiftItem>().SetArenaData(i + 1, sb.ToString(), RangeMeassages[i]);
            sb.Length = 0;
        }
        // Makes the grid lay out the rows that were just activated.
        GridGiftList.repositionNow = true;
    }
    
    public void OpenUI()
    {
        if (bInitUI == false) return;
        
        // While the tutorial runs, reports sub-step 1; AckTutorial advances the tutorial only on
        // success.
        if (PopupUI_Tutorial2.bStartingNow == true)
        {
            WebProtocol_TutorialUpdate ProtocolPtc = (WebProtocol_TutorialUpdate)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TutorialUpdate));
            ProtocolPtc.SubStep = 1;
            ProtocolPtc.Request(AckTutorial, AckTutorial);
        }        
        
        // Coming back from the deck manager state reopens the hero deck panel; any other previous
        // state shows the rank panel.
        if (ScreenChanger.OldUIState != ScreenChanger.ECurrentUIState.DeckMgr) OpenRankPanel();
        else OpenHeroDeckPanel();
        
        UpdatePartyDeck();
        
        Singleton<AdFrescaHandler>.instance.ShowMarketingMoment();

        // Cleared last so the next Update requests fresh arena entry data for this opening.
        bReqEnterData = false;
    }
    
    void AckTutorial(int iErrorCode)
    {
        if (iErrorCode == (int)Protocol_Error.No_Error)
            Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
    }
    
    void AckEnterArenaMode(int iErrorCode)
    {
        // Clearing the flag makes the next opening send a new request rather than reuse this
        // response.
        ModeInfoPtc.bGetData = false;
        
        // During the tutorial the labels are filled even after an error or while hidden; otherwise
        // either case leaves them untouched.
        if (PopupUI_Tutorial2.bStartingNow == false)
        {
            if (iErrorCode != (int)Protocol_Error.No_Error || gameObject.activeSelf == false) return;
        }
        
        sb.AppendFormat(Localization.Get("HeroModeRankPointAndPer"), ModeInfoPtc.Rank, ModeInfoPtc.RankPer);
        LbRank.text = sb.ToString();
        sb.Length = 0;
        
        sb.AppendFormat(Localization.Get("HeroModeItemPoint"), ModeInfoPtc.Point);
        LbBattlePoint.text = sb.ToString();
        sb.Length = 0;
        
        sb.AppendFormat(Localization.Get("HeroModeCount"), ModeInfoPtc.WinCount);
        LbWinCount.text = sb.ToString();
        sb.Length = 0;
        
        // Each data arrival returns the info area to the Gift tab.
        HeroModeInfoTabs.ForceClickTab((int)EModeHeroInfoTab.Gift);
        
        // Two-digit current/max count, e.g. 3 of 5 shows "03/05".
        sb.AppendFormat("{0:D2}/{1:D2}", Singleton<AccountInfo>.instance.Account.ArenaCount, Singleton<AccountInfo>.instance.Account.ArenaMax);
        LbBattleCount.text = sb.ToString();
        sb.Length = 0;
        
        // At or above the maximum no countdown is needed; otherwise TickUpdate refills one count
        // per hour.
        if (Singleton<AccountInfo>.instance.Account.ArenaCount >= Singleton<AccountInfo>.instance.Account.ArenaMax) LbCountTime.text = "MAX";
        else StartCoroutine(TickUpdate());
        
        // Points won by AI battles trigger a confirm popup and a WebProtocol_ArenaGetPoint request
        // sent with no callbacks.
        if (ModeInfoPtc.AIWinPoint > 0)
        {
            sb.AppendFormat(Localization.Get("HeroAIPoint"), Localization.Get("UITopInfoHeroArena"), ModeInfoPtc.AIWinCount, ModeInfoPtc.AIWinPoint);
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, sb.ToString(), ArenaWinPointConfirm,
                                                                    null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            sb.Length = 0;
            
            Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_ArenaGetPoint), null, null);
        }
    }
    
    void ArenaWinPointConfirm(bool bResult)
    {
        // On confirm, only the label shows Point + AIWinPoint; the Point field on the protocol is
        // not changed here.
        if (bResult == true)
        {
            sb.AppendFormat(Localization.Get("HeroModeItemPoint"), (ModeInfoPtc.Point + ModeInfoPtc.AIWinPoint));
            LbBattlePoint.text = sb.ToString();
            sb.Length = 0;    
        }
    }
    
    void OnEnable()
    {        
    }
    
    public override void OnCloseUI()
    {
        // Zeroed on the shared protocol so a later AckEnterArenaMode on the same object shows no
        // second point popup.
        ModeInfoPtc.AIWinPoint = 0;
        PnDragGiftList.ResetPosition();
        PnDragRankList.ResetPosition();
        ClearRankItemInfo();
        RootDeckMng.OnCloseUI();
        bNext = true;
        gameObject.SetActive(false);
    }
    
    public void OnClickModeInfoTab(int TabIdx, int OldTabIdx)
    {
        if (bInitUI == false) return;
        
        // The Gift case shows only the gift panels. The three rank tabs show the rank panels and
        // call their loader, which still sees the previous CurrentTabIndex because it is updated
        // after the switch.
        switch ((EModeHeroInfoTab)TabIdx)
        {
        case EModeHeroInfoTab.Gift:
            PnGiftListBG.SetActive(true);
            PnDragGiftList.gameObject.SetActive(true);
            
            PnRankListBG.SetActive(false);
            PnDragRankList.gameObject.SetActive(false);
            break;
        case EModeHeroInfoTab.TotalRank:
            PnGiftListBG.SetActive(false);
            PnDragGiftList.gameObject.SetActive(false);
            
            PnRankListBG.SetActive(true);
            PnDragRankList.gameObject.SetActive(true);
            
            ClickTabTotalRank();
            break;
        case EModeHeroInfoTab.FriendRank:
            PnGiftListBG.SetActive(false);
            PnDragGiftList.gameObject.SetActive(false);
            
            PnRankListBG.SetActive(true);
            PnDragRankList.gameObject.SetActive(true);
            
            ClickTabFriendRank();
            break;
        case EModeHeroInfoTab.LastRankInfo:
            PnGiftListBG.SetActive(false);
            PnDragGiftList.gameObject.SetActive(false);
            
            PnRankListBG.SetActive(true);
            PnDragRankList.gameObject.SetActive(true);
            
            ClickTabLastRank();
            break;
        }
        CurrentTabIndex = TabIdx;
    }
    
    /// <summary>
    /// Each row is parented to the rank grid at a unit local transform, told which object to report
    /// to, pooled and left hidden.
    /// </summary>
    void PrecacheItemRankList(int Count)
    {
        for (int i = 0; i < Count; i++)
        {
            GameObject item = Instantiate(Resources.Load("Prefabs/UI/UIArenaModeRank"), Vector3.zero, Quaternion.identity) as GameObject; 
            Transform itemTransform = item.transform;
            itemTransform.parent = GridRankList.transform;
            itemTransform.localPosition = Vector3.zero;
            itemTransform.localRotation = Quaternion.identity;
            itemTransform.localScale = Vector3.one;
            HeroModeRankItem ModeRank = item.GetComponent<HeroModeRankItem>();
            ModeRank.InitUI(this.gameObject);
            RankItemList.Add(ModeRank);
            item.SetActive(false);
        }
    }
    
    void SetRankItemInfo(UserRankInfo rInfo, int Rank, bool bMyInfo = false)
    {
        // The pool grows by 5 when it runs out, e.g. the 21st row on a 20-row pool makes it 25.
        if (ActiveItemCount > (RankItemList.Count - 1)) PrecacheItemRankList(5);
        RankItemList[ActiveItemCount].gameObject.SetActive(true);
        RankItemList[ActiveItemCount].SetData(rInfo, Rank, bMyInfo);
        
        ActiveItemCount++;
    }
    
    void ClearRankItemInfo()
    {
        // Hides only the shown rows and keeps them pooled for reuse.
        for (int i = 0; i < ActiveItemCount; i++)
        {
            RankItemList[i].gameObject.SetActive(false);
        }
        
        ActiveItemCount = 0;
    }
    
    void ClickTabTotalRank()
    {
        if (CurrentTabIndex == 1) return;
        ClearRankItemInfo();
        
        // If no protocol is returned nothing is sent and bGetList stays false.
        RankSearchPtc = (WebProtocol_RankingSearch)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_RankingSearch));
        if (RankSearchPtc != null)
        {
            bGetList = true;
            RankRange = 1;
            RankSearchPtc.rankType = WebProtocol_RankingSearch.ERankSearchType.ArenaRank;
            RankSearchPtc.rangeMin = RankRange;
            RankSearchPtc.rangeMax = RankRange + (SearchRange - 1);
            RankSearchPtc.searchScope = WebProtocol_RankingSearch.ESearchScope.AllUser;
            RankSearchPtc.Request(AckTotalSearchRank, AckTotalSearchRank);
        }
    }
    
    void AckTotalSearchRank(int iErrorCode)
    {
        if (iErrorCode == (int)Protocol_Error.No_Error)
        {
            if (RankSearchPtc != null)
            {
                for (int i = 0; i < RankSearchPtc.RankList.Count; i++)
                {
                    // Total ranking uses the rank sent by the server for each entry.
                    SetRankItemInfo(RankSearchPtc.RankList[i], RankSearchPtc.RankList[i].Rank, false);
                }                    
                GridRankList.repositionNow = true;
                PnDragRankList.ResetPosition();
                PnDragRankList.DisableSpring();
                // The protocol object is shared, so its list is emptied once copied into the rows.
                RankSearchPtc.RankList.Clear();
                
                // After a forward page the view starts at the top and after a backward page at the
                // bottom, so the user continues from the edge they crossed.
                if (bNext == true) PnDragRankList.SetDragAmount(0, 0, false);
                else PnDragRankList.SetDragAmount(0, 1, false);
                
                // The threshold is the content height, one cell more than the rows, minus the clip
                // height (w), negated. E.g. 20 rows of 52 with a 400 clip gives -(1092 - 400) =
                // -692.
                LastDragPos = GridRankList.cellHeight * (ActiveItemCount + 1) - PnDragRankList.panel.finalClipRegion.w;
                LastDragPos *= -1;
            }            
        }
        
        bGetList = false;
    }
    
    void ClickTabFriendRank()
    {
        if (CurrentTabIndex == 2) return;
        ClearRankItemInfo();
        
        RankSearchPtc = (WebProtocol_RankingSearch)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_RankingSearch));
        if (RankSearchPtc != null)
        {
            bGetList = true;            
            RankRange = 1;
            RankSearchPtc.rangeMin = RankRange;
            RankSearchPtc.rangeMax = RankRange + (SearchRange - 1);
            RankSearchPtc.rankType = WebProtocol_RankingSearch.ERankSearchType.ArenaRank;
            RankSearchPtc.searchScope = WebProtocol_RankingSearch.ESearchScope.OnlyFriendUser;
            RankSearchPtc.Request(AckSearchFriendRank, AckSearchFriendRank);
        }
    }
    
    void AckSearchFriendRank(int iErrorCode)
    {
        if (iErrorCode == (int)Protocol_Error.No_Error)
        {
            if (RankSearchPtc != null)
            {
                // Friend rows are numbered by position starting at RankRange, not by the rank the
                // server sends.
                int SearchRank = RankRange;
                for (int i = 0; i < RankSearchPtc.RankList.Count; i++)
                {
                    SetRankItemInfo(RankSearchPtc.RankList[i], SearchRank++, false);
                }                    
                GridRankList.repositionNow = true;
                PnDragRankList.ResetPosition();
                PnDragRankList.DisableSpring();
                RankSearchPtc.RankList.Clear();
                
                if (bNext == true) PnDragRankList.SetDragAmount(0, 0, false);
                else PnDragRankList.SetDragAmount(0, 1, false);
                
                LastDragPos = GridRankList.cellHeight * (ActiveItemCount + 1) - PnDragRankList.panel.finalClipRegion.w;
                LastDragPos *= -1;
            }            
        }
        
        bGetList = false;
    }
           
    void ClickTabLastRank()
    {
        if (CurrentTabIndex == 3) return;
        ClearRankItemInfo();
                
        if (ModeInfoPtc != null)
        {
            // Sets the row spacing to 52, and it stays so for later rank tabs and LastDragPos.
            GridRankList.cellHeight = 52;
            
            // Builds one row for the player from the account and the last-season fields of the
            // entry data; Level is stored as a string and parsed.
            UserRankInfo rInfo = new UserRankInfo();
            rInfo.Level = int.Parse(Singleton<AccountInfo>.instance.Account.Level);
            rInfo.NickName = Singleton<AccountInfo>.instance.Account.NickName;
            rInfo.Point = ModeInfoPtc.LastPoint;
            rInfo.Rank = ModeInfoPtc.LastRank;
            rInfo.RankPer = ModeInfoPtc.LastRankPer;
            rInfo.ArenaGrade = ModeInfoPtc.GetLastGrade(rInfo.Rank, rInfo.RankPer);
            
            SetRankItemInfo(rInfo, rInfo.Rank, true);
        }
        
        // No request is made here, so bGetList is not set for this tab.
        PnDragRankList.ResetPosition();
        PnDragRankList.DisableSpring();
    }
    
    void RequestRankList(bool bInNext)
    {
        // The Gift tab has no paged list.
        if (CurrentTabIndex == 0) return;
        ClearRankItemInfo();
        
        // Next or Prev
        bNext = bInNext;
        // E.g. RankRange moves 1 → 21 → 41 going forward and 41 → 21 going back.
        if (bNext == true) RankRange += SearchRange;
        else RankRange -= SearchRange;
        
        OnAckDelegate AckDelegate = new OnAckDelegate(AckTotalSearchRank);        
        WebProtocol_RankingSearch.ESearchScope CurrentSearchType = WebProtocol_RankingSearch.ESearchScope.AllUser;
               
        // The friends tab pages with the friend scope and ack; any other tab uses the all-user
        // scope and AckTotalSearchRank.
        if (CurrentTabIndex == 2)
        {
            CurrentSearchType = WebProtocol_RankingSearch.ESearchScope.OnlyFriendUser;
            AckDelegate = new OnAckDelegate(AckSearchFriendRank);            
        }
        
        RankSearchPtc = (WebProtocol_RankingSearch)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_RankingSearch));
        if (RankSearchPtc != null)
        {
            bGetList = true;
            RankSearchPtc.rangeMin = RankRange;
            RankSearchPtc.rangeMax = RankRange + (SearchRange - 1);
            RankSearchPtc.rankType = WebProtocol_RankingSearch.ERankSearchType.ArenaRank;
            RankSearchPtc.searchScope = CurrentSearchType;
            RankSearchPtc.Request(AckDelegate, AckDelegate);
        }
    }
    
    public void OnClickVisitFriend(string UID, string NickName)
    {
        VisitUI.ActiveFriendVisitUI(UID, NickName, null);
    }
    
    public void OnClickModeArenaStart()
    {
		// Starting needs at least one arena count and a hero in each of the seven arena slots;
		// otherwise a message box explains why and nothing opens.
		if (Singleton<AccountInfo>.instance.Account.ArenaCount <= 0)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ArenaLowCount"),  null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}

		for(int i =0; i < 7; ++i)
		{
			HeroInfo HeroInfo = Singleton<AccountInfo>.instance.GetHero( (int)AccountInfo.EPartyIndex.Arena, i);
			if (HeroInfo == null)
			{
				 Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorArenaHeroNum"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                return;
			}			
		}
		
		PartyFormation.gameObject.SetActive(true);
	}
    
    public void SetSelectHeroInfo(HeroInfo hInfo)
    {
        SelectedHeroInfo = hInfo;
    }
    
    public void ActiveArrow()
    {
        // Looks for the first slot holding a different hero of the same group as the selected one.
        int CompareSlot = -1;
        DeckInfo dInfo = Singleton<AccountInfo>.instance.GetDeckInfo((int)AccountInfo.EPartyIndex.Arena);
        for (int i = 0; i < dInfo.Length; i++)
        {
            HeroInfo hInfo = Singleton<AccountInfo>.instance.GetHero((int)AccountInfo.EPartyIndex.Arena, i);
            if (hInfo == null) continue;
            
            ResCreature resMyDeckHero = ResouceManager.instance.GetRes(hInfo.ResID);
            ResCreature resSelectHero =  ResouceManager.instance.GetRes(SelectedHeroInfo.ResID);
            
            if (resMyDeckHero == null || resSelectHero == null) continue;
            
            if (resMyDeckHero.GroudID == resSelectHero.GroudID && hInfo.UID != SelectedHeroInfo.UID)
            {
                CompareSlot = i;
                break;
            }
        }
        
        // Slot already holding the selected hero; SelectArenaParty treats values of 0 or more as
        // in the deck.
        int ExsitSlotNum = Singleton<AccountInfo>.instance.IsExistHeroInDeck((int)AccountInfo.EPartyIndex.Arena, SelectedHeroInfo.UID);
        // The selected hero's own slot is never offered. If a same-group hero was found, only that
        // slot is offered; otherwise every other slot is. E.g. selected in slot 2 with a match in
        // slot 5 leaves only slot 5 active.
        for (int i = 0; i < ArenaParty.Length; i++)
        {
            if (i == ExsitSlotNum)
            {
                ArenaParty[i].ActiveButton(false);
                continue;
            }
            
            if (CompareSlot >= 0 && CompareSlot != i)
            {
                ArenaParty[i].ActiveButton(false);
                continue;
            }
            
            ArenaParty[i].ActiveButton(true);
        }
    }
        
    public void DeActiveArrow()
    {
        SetSelectHeroInfo(null);
        
        for (int i = 0; i < ArenaParty.Length; i++)
            ArenaParty[i].ActiveButton(false);
    }
    
    public void SelectArenaParty(int SlotNum)
    {
        if (SelectedHeroInfo == null) return;
        
        // A hero already in the deck is swapped from its current slot to SlotNum; a new hero joins
        // that slot with its resource id.
        if (Singleton<AccountInfo>.instance.IsExistHeroInDeck((int)AccountInfo.EPartyIndex.Arena, SelectedHeroInfo.UID) >= 0)
        {
            WebProtocol_PartySwap protocol = (WebProtocol_PartySwap)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_PartySwap));
            // The implicit bool test shows the protocol is a Unity object; it checks that the
            // object exists.
            if (protocol)
            {
                protocol.partyIndex = (int)AccountInfo.EPartyIndex.Arena;
                protocol.fromSlotIndex = Singleton<AccountInfo>.instance.GetSlotInDeck((int)AccountInfo.EPartyIndex.Arena, SelectedHeroInfo.UID);
                protocol.toSlotIndex = SlotNum;
                protocol.heroUID = SelectedHeroInfo.UID;
                protocol.Request(Ack_UpdateParty, Ack_UpdateParty);
            }
        }
        else
        {
            WebProtocol_PartyJoin protocol = (WebProtocol_PartyJoin)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_PartyJoin));
            if (protocol)
            {
                protocol.partyIndex = (int)AccountInfo.EPartyIndex.Arena;
                protocol.slotIndex = SlotNum;
                protocol.heroUID = SelectedHeroInfo.UID;
                protocol.heroResIndex = SelectedHeroInfo.ResID;
                protocol.Request(Ack_UpdateParty, Ack_UpdateParty);
            }
        }
    }
    
    void Ack_UpdateParty(int iErrorCode)
    {        
        // Runs on success and on error alike, redrawing the slots from AccountInfo and sorting the
        // hero list.
        UpdatePartyDeck();
        RootDeckMng.SortHeroes();        
        SelectedHeroInfo = null;
    }
    
    public void SelectArenaPartySlot(HeroInfo hInfo)
    {
        DeActiveArrow();
        SetSelectHeroInfo(hInfo);
        
        // The first button leads to ActiveArrow for choosing a slot and the second sends a leave
        // request; closing the window clears the selection.
        Singleton_PrefabUI<PopupUI_HeroViewWithItem>.instance.OpenWindow(SelectedHeroInfo, HeroWindowClose);
        Singleton_PrefabUI<PopupUI_HeroViewWithItem>.instance.SetButton01(Localization.Get("PartyJoin"), HeroWindowPartySwap);
        Singleton_PrefabUI<PopupUI_HeroViewWithItem>.instance.SetButton02(Localization.Get("PartyLeft"), HeroWindowPartyJoinLeft);
    }
    
    void HeroWindowClose(bool bResult)
    {
        SetSelectHeroInfo(null);
    }
    
    void HeroWindowPartySwap(bool bResult)
    {
        ActiveArrow();
    }
    
    void HeroWindowPartyJoinLeft(bool bResult)
    {
        WebProtocol_PartyLeft protocol = (WebProtocol_PartyLeft)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_PartyLeft));
        if (protocol)
        {
            // Uses SelectedHeroInfo, which is still set because only HeroWindowClose or the ack
            // clears it.
            protocol.heroUID = SelectedHeroInfo.UID;
            protocol.partyIndex = (int)AccountInfo.EPartyIndex.Arena;
            protocol.Request(Ack_UpdateParty, Ack_UpdateParty);
        }
    }
        
    void UpdatePartyDeck()
    {
        // Synergy is recalculated before the slots are redrawn; empty slots receive null.
        Singleton<AccountInfo>.instance.UpdatePartySynergy((int)AccountInfo.EPartyIndex.Arena);
            
        // Update Party Deck.        
        for (int i = 0; i < ArenaParty.Length; i++)
        {
            HeroInfo hInfo = Singleton<AccountInfo>.instance.GetHero((int)AccountInfo.EPartyIndex.Arena, i);
            ArenaParty[i].SetHeroData(hInfo);
        }
    }
    
    public void OpenHeroDeckPanel()
    {
        RootHeroModeList.SetActive(false);
        RootDeckMng.gameObject.SetActive(true);
        // The button label names the other panel, the one the next OnClickHeroView will open.
        LbViewHero.text = Localization.Get("ArenaGiftMng");
    }
    
    public void OpenRankPanel()
    {
        RootHeroModeList.SetActive(true);
        RootDeckMng.OnCloseUI();
        LbViewHero.text = Localization.Get("ArenaHeroMng");
    }
    
    public void OnClickHeroView()
    {
        if (RootHeroModeList.activeSelf == true) OpenHeroDeckPanel();
        else OpenRankPanel();
    }
    
    public void OnClickMoveDeckMng()
    {
    }
    
    void Update()
    {
        if (bGetList == false)
        {            
			// Pages forward only when the content is taller than the view, the view has scrolled
			// below the threshold and a full page of at least 20 rows is shown.
			if (LastDragPos < 0 && PnDragRankList.panel.finalClipRegion.y < LastDragPos && ActiveItemCount > (SearchRange - 1))
			{
	            RequestRankList(true);
			}            
            else if (RankRange > SearchRange)
            {
                // Pages back when not on the first page and the list has been dragged down by more
                // than one cell.
                if (PnDragRankList.panel.finalClipRegion.y > GridRankList.cellHeight)
                    RequestRankList(false);
            }
        }
        
        if (bReqEnterData == false)
		{
	        if (MainLobbyController.GetDataState == MainLobbyController.EGetDataState.SuccessGetData ||
	            MainLobbyController.GetDataState == MainLobbyController.EGetDataState.Complete)
	        {
	            bReqEnterData = true;	            
	            ModeInfoPtc = (WebProtocol_ArenaEnter)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ArenaEnter));
	            // Reuses data already loaded on the shared protocol by calling the ack directly;
	            // otherwise it sends the request.
	            if (ModeInfoPtc.bGetData == false)
					ModeInfoPtc.Request(AckEnterArenaMode, AckEnterArenaMode);
				else AckEnterArenaMode((int)Protocol_Error.No_Error);
	        }
		}
    }
    
    IEnumerator TickUpdate()
    {
        StringBuilder TimerSb = new StringBuilder();
        // One count refills per 3600 seconds. The first target subtracts the time already passed,
        // e.g. 600 s passed shows 50:00.
        float fFillTimeSeconds = 3600;
        DateTime NextCountingTime = Singleton<AccountInfo>.instance.serverTime.AddSeconds(fFillTimeSeconds - Singleton<AccountInfo>.instance.Account.Arena_PassedTimeAfterUpdated);
        
        while(true)
        {
            // Stops when the account is gone or the screen is hidden.
            if (Singleton<AccountInfo>.instance.Account == null || gameObject.activeSelf == false) yield break;
            
            TimeSpan ts = NextCountingTime.Subtract(Singleton<AccountInfo>.instance.serverTime);
            if (ts <= TimeSpan.Zero)
            {
                // Adds the count locally, updates the label and stops at MAX; otherwise the next
                // target is an hour after the current server time.
                Singleton<AccountInfo>.instance.Account.ArenaCount++;
                
                TimerSb.AppendFormat("{0:D2}/{1:D2}", Singleton<AccountInfo>.instance.Account.ArenaCount, Singleton<AccountInfo>.instance.Account.ArenaMax);
	            LbBattleCount.text = TimerSb.ToString();
	            TimerSb.Length = 0;
                                
                if (Singleton<AccountInfo>.instance.Account.ArenaCount >= Singleton<AccountInfo>.instance.Account.ArenaMax)
                {
                    LbCountTime.text = "MAX";
                    yield break;
                }                
                
                NextCountingTime = Singleton<AccountInfo>.instance.serverTime.AddSeconds(fFillTimeSeconds);
            }
            
            // Only minutes and seconds are shown, which covers any wait up to 59:59.
            TimerSb.AppendFormat("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
            LbCountTime.text = TimerSb.ToString();
            TimerSb.Length = 0;
            
            // The label refreshes every 0.2 seconds.
            yield return new WaitForSeconds(0.2f);
        }
    }
    
    void AckHeroArenaStart(int iErrorCode)
    {        
        if (iErrorCode == (int)Protocol_Error.No_Error)
        {
            // Loads map resource 1002 in Arena7 mode through the Loading scene; a missing map does
            // nothing.
            ResMap resMap = ResouceManager.instance.GetResMap(1002);
            if (resMap == null)
                return;
            SceneController.SetMapInfo(resMap, SceneController.EBattleMode.Arena7);
            LoadingController.SetLoadSceneInfo(resMap);
            Application.LoadLevel("Loading");
        }
    }
}
