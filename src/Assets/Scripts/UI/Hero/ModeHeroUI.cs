/*
 * Drives one lobby panel shared by three battle modes: hero battle, tower defence and guild tower
 * defence. For the chosen mode it sets the labels, the reward table and the start-button handler,
 * asks the server for the player's mode status once lobby data is ready, and shows ranking lists
 * one page at a time. Start caches child widgets and prebuilds pooled list rows. SetModeUI then
 * configures the panel and opens the first info tab, and Update sends the enter request whose
 * reply fills the counters. Ranking replies fill pooled rows, and the UpdateDrag coroutine watches
 * the scroll position to fetch the next or previous page of 20 entries. Starting a battle sends a
 * start request; on success it sets map and spawn data and loads the "Loading" scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;

public class ModeHeroUI : MainUIParent
{
    /// <summary>
    /// The member order matches the info tab indices 0 to 3: OnClickModeInfoTab casts the tab index
    /// to this enum, and CurrentTabIndex is compared with 1, 2 and 3 elsewhere.
    /// </summary>
    public enum EModeHeroInfoTab
    {
        Gift,
        TotalRank,
        FriendRank,
        LastRankInfo,
    }

    private const int TOWER_DEF_MAX = 5;
    /// <summary>
    /// Page size for ranking requests, since each page asks for rangeMin to rangeMin + 19. It is
    /// also the number of rows prebuilt in Start and the upper rank shown in the second hero-battle
    /// reward label.
    /// </summary>
    private const int SearchRange = 20;

    /// <summary>
    /// ClickTabTotalRank and RequestRankList cast this value straight to
    /// WebProtocol_RankingSearch.ERankSearchType for the non-guild modes, so reordering these
    /// members changes which ranking is requested.
    /// </summary>
    public enum EModeUIType
    {
        HeroBattle,
        TowerDefence,
        GuildTowerDefence,
    }

    /// <summary>
    /// Read in AckEnterHeroMode for guild tower defence: when true, the guild raid result box opens
    /// and the flag is cleared, so it is shown once per setting.
    /// </summary>
    public static bool bOpenGuildRaidBossKill;

    FriendVisitUI VisitUI = null;
    public EModeUIType UIType = EModeUIType.HeroBattle;

    //Hero Mode Items    
    UILabel LbRankTitle;
    UILabel LbBattleScoreTitle;
    UILabel LbBattleCount;
    UILabel LbBattlePoint;
    UILabel LbRank;
    UILabel LbWinCount;
    UILabel LbCount;
    UILabel LbCountTime;

	/// <summary>
	/// Set at the end of Start. OnEnable and OnClickModeInfoTab return early until then, because
	/// the widget references they use are not cached before that point.
	/// </summary>
	bool bInitUI = false;

	/// <summary>
	/// Index of the last selected info tab. Each ClickTab method compares it with its own index to
	/// skip a refetch, and RequestRankList and UpdateDrag choose their request and row count by it.
	/// </summary>
	int CurrentTabIndex = 0;
    UIButton_Tab HeroModeInfoTabs = null;
	GameObject RootHeroModeList;
	UIScrollView PnDragGiftList = null; // EModeHeroInfoTab.Gift
	UIGrid GridGiftList = null;
    UIGrid GridTowerGiftList = null;
	GameObject PnGiftListBG = null;
	UIScrollView PnDragRankList = null;
	UIGrid GridRankList = null;
	GameObject PnRankListBG = null;

    UILabel LbPartyFormDesc;
    UIButton BtOnStart;
    /// <summary>
    /// Sorted copy of the guild's members, used by the guild total-rank tab. That tab pages through
    /// this list locally instead of asking the server.
    /// </summary>
    List<GuildUserInfo> GuildMemberList = new List<GuildUserInfo>();
    /// <summary>
    /// Shared builder for most label text. Each use sets Length back to 0 afterwards; any text left
    /// over would be glued to the front of the next string built.
    /// </summary>
    StringBuilder sb = new StringBuilder();
    /// <summary>
    /// One handler per mode, bound in Start. SetModeUI clears the start button's onClick and adds
    /// only the one for the current mode.
    /// </summary>
    EventDelegate HeroBattleEvent = new EventDelegate();
    EventDelegate TowerDefEvent = new EventDelegate();
    EventDelegate GuildTowerDefEvent = new EventDelegate();
	/// <summary>
	/// ActiveItemCount, ActiveGuildMedalItem and ActiveGuildItem each count the leading rows in use
	/// in their pool. New data goes into the row at that index, and the Clear methods hide exactly
	/// that many.
	/// </summary>
	int ActiveItemCount = 0;
	int ActiveGuildMedalItem = 0;
	int ActiveGuildItem = 0;
    
    List<HeroModeRankItem> RankItemList = new List<HeroModeRankItem>();
    List<HeroModeRankItem_GuildMedal> GuildMedalList = new List<HeroModeRankItem_GuildMedal>();
    List<HeroModeRankItem_Guild> GuildList = new List<HeroModeRankItem_Guild>();

	/// <summary>
	/// One range label for each of the 15 gift rows made in InitGiftStrTable. Entries 1 and 2 are
	/// rewritten each time a mode's gift data is set.
	/// </summary>
	string[] GiftRange = new string[15];
    /// <summary>
    /// Four formation slots with a synergy effect object for each, filled in Start from Formation_1
    /// to Formation_4.
    /// </summary>
    FormationButton[] ArenaPartys = new FormationButton[4];
    GameObject[] HeroDeckEffect = new GameObject[4];
    /// <summary>
    /// Reply of the enter request sent from Update. AckEnterHeroMode, HeroBattleWinPointConfirm and
    /// ClickTabLastRank read its battleInfo, WinPoint and last-rank fields.
    /// </summary>
    WebProtocol_HeroBattleEnter ModeInfoPtc = null;
    WebProtocol_RankingSearch RankSearchPtc = null;
    GameObject SpArenaTitleBG;
    UIButton_Tab PartyTabs;
    /// <summary>
    /// First rank, counting from 1, of the ranking page shown. It is reset to 1 when a rank tab
    /// opens and moves by SearchRange per page.
    /// </summary>
    int RankRange = 1;

    /// <summary>
    /// Finds widgets by fixed hierarchy paths, so renaming objects in the prefab breaks these
    /// lookups. The widgets must be found before the gift tables and row pools below are built
    /// inside them.
    /// </summary>
    void Start()
    {
		Transform canvas = GameObject.Find("UICamera").transform;
		VisitUI = canvas.FindChild("FriendVisitUI").GetComponent<FriendVisitUI>();

		RootHeroModeList = transform.FindChild("ModeHero_Anchor_Center/ModeHeroRootPanel/RootHeroModeList").gameObject;
        LbPartyFormDesc = RootHeroModeList.transform.FindChild("Lb_PartyFormDesc").GetComponent<UILabel>();
		HeroModeInfoTabs = RootHeroModeList.transform.FindChild("HeroModeInfoTabs").GetComponent<UIButton_Tab>();
		PnDragGiftList = RootHeroModeList.transform.FindChild("PN_DragGiftList").GetComponent<UIScrollView>();
		GridGiftList = PnDragGiftList.transform.FindChild("GridGiftList").GetComponent<UIGrid>();
        GridTowerGiftList = PnDragGiftList.transform.FindChild("GridTowerGiftList").GetComponent<UIGrid>();
        PnGiftListBG = RootHeroModeList.transform.FindChild("PN_GiftListBG").gameObject;
		PnDragRankList = RootHeroModeList.transform.FindChild("PN_DragRankList").GetComponent<UIScrollView>();
		GridRankList = PnDragRankList.transform.FindChild("GridRankList").GetComponent<UIGrid>();
		PnRankListBG = RootHeroModeList.transform.FindChild("PN_RankListBG").gameObject;

		Transform Info = transform.FindChild("ModeHero_Anchor_Center/ModeHeroRootPanel/PN_ModeHeroPartyFormation");

		LbBattleCount = Info.FindChild("SharedHero_Desc/LBHeroModeInfoSet/LbBattleCount").GetComponent<UILabel>();
        LbBattleScoreTitle = Info.FindChild("SharedHero_Desc/LBHeroModeInfoSet/LbBattleScoreTitle").GetComponent<UILabel>();
		LbBattlePoint = Info.FindChild("SharedHero_Desc/LBHeroModeInfoSet/LbBattleScore").GetComponent<UILabel>();
        LbRankTitle = Info.FindChild("SharedHero_Desc/LBHeroModeInfoSet/LbRankTitle").GetComponent<UILabel>();
		LbRank = Info.FindChild("SharedHero_Desc/LBHeroModeInfoSet/LbRank").GetComponent<UILabel>();
		LbWinCount = Info.FindChild("SharedHero_Desc/LBHeroModeInfoSet/LbWin").GetComponent<UILabel>();
		BtOnStart = Info.FindChild("SharedHero_Desc/BT_ModeStartButton").GetComponent<UIButton>();
		LbCount = Info.FindChild("SharedHero_Desc/LBHeroModeInfoSet/LbCount").GetComponent<UILabel>();
		LbCountTime = Info.FindChild("SharedHero_Desc/LBHeroModeInfoSet/LbCountTime").GetComponent<UILabel>();
        PartyTabs = Info.FindChild("PartyTabs").GetComponent<UIButton_Tab>();
        PartyTabs.Init(0, false);
        // int.Parse throws if Level is not a number. Below level 20 only the first two party tabs
        // stay visible, below 40 three, and from 40 all four; for example, level 25 hides only
        // PartyTab04.
        int playerLevel = int.Parse(Singleton<AccountInfo>.instance.Account.Level);
        if (playerLevel < 20)
        {
            PartyTabs.transform.FindChild("PartyTab03").gameObject.SetActive(false);
            PartyTabs.transform.FindChild("PartyTab04").gameObject.SetActive(false);
        }
        else if (playerLevel < 40)
        {
            PartyTabs.transform.FindChild("PartyTab04").gameObject.SetActive(false);
        }

        SpArenaTitleBG = Info.FindChild("SP_ArenaTitleBG").gameObject;
		// Builds the 15 hero and tower gift rows and the single guild reward table. The gift rows
		// stay inactive until a mode's gift data activates them.
		InitGiftStrTable();
        InitGuildGiftTable();
		
		Transform PartyInfo = Info.FindChild("Formation/Panel");
		// Builds the names Formation_1 to Formation_4 and caches each slot's deck effect object
		// under it.
		for( int idx = 0 ; idx < ArenaPartys.Length; ++idx )
		{
            sb.AppendFormat("Formation_{0}", idx + 1);
            ArenaPartys[idx] = PartyInfo.FindChild(string.Format(sb.ToString())).GetComponent<FormationButton>();
            HeroDeckEffect[idx] = ArenaPartys[idx].transform.FindChild("Background/Background/HeroDeckMoveObj").gameObject;
            sb.Length = 0;
		}

        // EventDelegate.Set binds by method name, so these strings must match the public start
        // handlers below.
        HeroBattleEvent.Set(this, "OnClickModeBattleStart");
        TowerDefEvent.Set(this, "OnClickTowerDefStart");
        GuildTowerDefEvent.Set(this, "OnClickGuildTowerStart");

        InitArenaHeroInfo(0);

        // Prebuilds 20 normal rank rows and 20 guild medal rows. Guild rank rows are created only
        // on first use, and every pool grows by 5 when it runs out.
        PrecacheItemRankList(SearchRange);
        PrecacheGuildMedalRank(SearchRange);
        bInitUI = true;
    }

    /// <summary>
    /// Configures the panel for a mode. It shows deck 0, hides old rank rows, sets the visibility,
    /// texts and start handler for that mode, registers the guild ranking callbacks, and reopens
    /// the gift tab.
    /// </summary>
    public void SetModeUI(EModeUIType type)
    {
        UIType = type;
        // Clearing this makes Update send a new enter request for the new mode once lobby data is
        // ready.
        bReqEnterData = false;
        InitArenaHeroInfo(0);

        ClearRankItemInfo();
        Singleton<AdFrescaHandler>.instance.ShowMarketingMoment();

		if (type == EModeUIType.HeroBattle)
		{
            PartyTabs.gameObject.SetActive(false);
            SpArenaTitleBG.SetActive(true);
            LbWinCount.gameObject.SetActive(true);
            BtOnStart.onClick.Clear();
            BtOnStart.onClick.Add(HeroBattleEvent);
            LbPartyFormDesc.text = Localization.Get("HeroModeDescription");
            LbRankTitle.text = Localization.Get("HeroModeRankTitle");
            LbBattleScoreTitle.text = Localization.Get("HeroModeScoreTitle");
            // The rank label sits further left in hero battle (-106) than in the two tower modes
            // (-65), where the win count label is hidden.
            LbRank.cachedTransform.localPosition = new Vector3(-106f, 17f, 0f);

			// Tab captions come from the keys HeroModeTab1, HeroModeTab2 and so on, one for each
			// button.
			for (int i = 0; i < HeroModeInfoTabs.Buttons.Length; ++i)
			{
				sb.AppendFormat("HeroModeTab{0}", i+1);
				HeroModeInfoTabs.Buttons[i].GetComponentInChildren<UILabel>().text = Localization.Get(sb.ToString());
				sb.Length = 0;
			}
			
			// Fills the gift rows before ResetPosition so the scroll view resets against the
			// filled grid.
			SetHeroModeGiftData();
            PnDragGiftList.ResetPosition();

            
            LbBattleCount.gameObject.SetActive(false);
            LbCount.gameObject.SetActive(true);
            LbCountTime.gameObject.SetActive(true);
        }
        else if (type == EModeUIType.TowerDefence)
        {
            LbBattleCount.gameObject.SetActive(true);
            LbCount.gameObject.SetActive(false);
            LbCountTime.gameObject.SetActive(false);
            PartyTabs.gameObject.SetActive(true);
			// Selects the party tab for the deck index stored in AccountInfo, so the tab shown
			// matches the saved deck.
			PartyTabs.ForceClickTab(Singleton<AccountInfo>.instance.currentDeckIndex);
            SpArenaTitleBG.SetActive(false);
            LbWinCount.gameObject.SetActive(false);            
            BtOnStart.onClick.Clear();
            BtOnStart.onClick.Add(TowerDefEvent);
            LbPartyFormDesc.text = Localization.Get("TowerModeDescription");
            LbRankTitle.text = Localization.Get("HeroModeRankTitle");
            LbBattleScoreTitle.text = Localization.Get("HeroModeScoreTitle");
            SetTowerDefGiftData();

            LbRank.cachedTransform.localPosition = new Vector3(-65f, 17f, 0f);
            for (int i = 0; i < HeroModeInfoTabs.Buttons.Length; ++i)
            {
                sb.AppendFormat("HeroModeTab{0}", i + 1);
                HeroModeInfoTabs.Buttons[i].GetComponentInChildren<UILabel>().text = Localization.Get(sb.ToString());
                sb.Length = 0;
            }
			
			PnDragGiftList.ResetPosition();
		}
		else
		{
			LbBattleCount.gameObject.SetActive(true);
			LbCount.gameObject.SetActive(false);
			LbCountTime.gameObject.SetActive(false);
			PartyTabs.gameObject.SetActive(true);
			PartyTabs.ForceClickTab(Singleton<AccountInfo>.instance.currentDeckIndex);
			SpArenaTitleBG.SetActive(false);
			LbWinCount.gameObject.SetActive(false);            
			BtOnStart.onClick.Clear();
			BtOnStart.onClick.Add(GuildTowerDefEvent);
			LbPartyFormDesc.text = string.Empty;
			LbRankTitle.text = Localization.Get("GuildTowerRankTitle");
			LbBattleScoreTitle.text = Localization.Get("GuildTowerScoreTitle");
			SetGuildTowerGiftData();
			
			// The guild mode uses the GuildTowerModeTab keys for tab captions, in place of the
			// HeroModeTab keys used by the other two modes.
			LbRank.cachedTransform.localPosition = new Vector3(-65f, 17f, 0f);
			for (int i = 0; i < HeroModeInfoTabs.Buttons.Length; ++i)
			{
				sb.AppendFormat("GuildTowerModeTab{0}", i + 1);
				HeroModeInfoTabs.Buttons[i].GetComponentInChildren<UILabel>().text = Localization.Get(sb.ToString());
				sb.Length = 0;
			}
			
			PnDragGiftList.ResetPosition();
			PnDragGiftList.DisableSpring();
		}
        
        // Gives the ranking protocol this panel's row builders, so guild medal and guild rank
        // results can add rows through SetGuildMedalInfo and SetGuildRankInfo.
        RankSearchPtc = (WebProtocol_RankingSearch)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_RankingSearch));
        if (RankSearchPtc != null)
        {
            RankSearchPtc.GuildMedalDele = new WebProtocol_RankingSearch.SetGuildRankMedalDelegate(SetGuildMedalInfo);
            RankSearchPtc.GuildRankDele = new WebProtocol_RankingSearch.SetGuildRankelegate(SetGuildRankInfo);
        }
		// Opens the gift tab each time the mode is set.
		HeroModeInfoTabs.ForceClickTab(0);
    }

    /// <summary>
    /// Skipped before Start has run. Otherwise it resets the paging direction, hides rows from all
    /// three pools, sends a tutorial update if the tutorial is running, and starts the paging
    /// coroutine, which ends once the object is inactive.
    /// </summary>
    void OnEnable()
    {
		if (bInitUI == false)
			return;
        bNext = true;

		ClearRankItemInfo();
        ClearGuildMedalRank();
        ClearGuildRank();

        if (PopupUI_Tutorial2.bStartingNow == true)
        {
            Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_TutorialUpdate),
                                                                    AckTutorial,
                                                                    AckTutorial);
        }
        
		StartCoroutine( UpdateDrag());
    }

    /// <summary>
    /// Used as both the success and failure callback, so it checks the code and only advances the
    /// tutorial on RESULT_OK.
    /// </summary>
    void AckTutorial(int iErrorCode)
    {
        if (iErrorCode == (int)eResultCode.RESULT_OK)
        {
            Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
        }
    }

    /// <summary>
    /// Outside the tutorial, a failed reply or an inactive panel stops here. During the tutorial
    /// the labels are filled even on an error code. The mode-specific labels come first, then the
    /// point and rank labels that all modes share.
    /// </summary>
    void AckEnterHeroMode(int iErrorCode)
    {
        if (PopupUI_Tutorial2.bStartingNow == false && (iErrorCode != (int)eResultCode.RESULT_OK || this.gameObject.activeSelf == false))
        {
            return;
        }

        if (UIType == EModeUIType.HeroBattle)
        {
            // Two-digit counts, for example 3 of 5 shows as "03/05".
            sb.AppendFormat("{0:D2}/{1:D2}", Singleton<AccountInfo>.instance.Account.HeroBattleCount, Singleton<AccountInfo>.instance.Account.HeroBattleMax);
            LbCount.text = sb.ToString();
            sb.Length = 0;

            // At or above the maximum the timer label shows MAX; otherwise TickUpdate counts down
            // to the next refill.
            if (Singleton<AccountInfo>.instance.Account.HeroBattleCount >= Singleton<AccountInfo>.instance.Account.HeroBattleMax)
            {
                LbCountTime.text = "MAX";
            }
            else
            {
                StartCoroutine(TickUpdate());
            }

            sb.AppendFormat(Localization.Get("HeroModeCount"), ModeInfoPtc.battleInfo.WinCount);
            LbWinCount.text = sb.ToString();
            sb.Length = 0;
            
            // Shows pending win points only outside the tutorial. The message gets WinPoint / 3
            // and WinPoint, so 90 gives 30 and 90. The get-point request is sent with no
            // callbacks, and HeroBattleWinPointConfirm updates the score label if the player
            // confirms.
            if (ModeInfoPtc.WinPoint > 0 && (PopupUI_Tutorial2.bStartingNow == false))
            {
                sb.AppendFormat(Localization.Get("HeroAIPoint"), Localization.Get("UITopInfoHeroBattle"),
                                                                    ModeInfoPtc.WinPoint / 3, ModeInfoPtc.WinPoint);
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, sb.ToString(), HeroBattleWinPointConfirm, null, null,
                                                                    null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                sb.Length = 0;
                
                Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_HeroBattleGetPoint),
                                                                        null, null);
            }
        } // Tower
        else if (UIType == EModeUIType.TowerDefence)
        {
            // Tower defence shows its battle count out of a fixed 5.
            sb.AppendFormat(Localization.Get("TowerEnterCount"), ModeInfoPtc.battleInfo.BattleCount, 5);
            LbBattleCount.text = sb.ToString();
            sb.Length = 0;
        }
        else if(UIType == EModeUIType.GuildTowerDefence)
        {
			// Guild tower shows the raid boss view with WinPoint. The count's maximum is the
			// guild's GuildRaidMaxJoinCount, or 5 when the player has no guild.
			Singleton_PrefabUI<PopupUI_GuildRaidBossView>.instance.OpenWindow(ModeInfoPtc.WinPoint, null);
			if( Singleton<AccountInfo>.instance.Guild != null )
			{
                sb.AppendFormat(Localization.Get("TowerEnterCount"), ModeInfoPtc.battleInfo.BattleCount, Singleton<AccountInfo>.instance.Guild.GuildRaidMaxJoinCount);
			}
			else
			{
                sb.AppendFormat(Localization.Get("TowerEnterCount"), ModeInfoPtc.battleInfo.BattleCount, 5);
			}
			LbBattleCount.text = sb.ToString();
			sb.Length = 0;
			
			if(bOpenGuildRaidBossKill)
			{
				Singleton_PrefabUI<PopupMessageBox_GuildRaidResult>.instance.OpenMessageBox(null);
				bOpenGuildRaidBossKill = false;
			}
        }

        sb.AppendFormat(Localization.Get("HeroModeItemPoint"), ModeInfoPtc.battleInfo.Point);
        LbBattlePoint.text = sb.ToString();
        sb.Length = 0;
        // A rank of 0 is shown as "-"; otherwise the rank and its percentage go through the
        // HeroModeRankPointAndPer format.
        if (ModeInfoPtc.battleInfo.Rank == 0)
        {
            sb.AppendFormat("-");
        }
        else
        {
            sb.AppendFormat(Localization.Get("HeroModeRankPointAndPer"), ModeInfoPtc.battleInfo.Rank, ModeInfoPtc.battleInfo.RankPer);
        }
        LbRank.text = sb.ToString();
        sb.Length = 0;
    }

    /// <summary>
    /// Only on confirm, it shows the stored point plus WinPoint, for example 1200 + 90 shows 1290.
    /// Only the label changes; the stored battleInfo.Point is left as it was.
    /// </summary>
    void HeroBattleWinPointConfirm(bool bResult)
    {
        if (bResult == true)
        {
            sb.AppendFormat(Localization.Get("HeroModeItemPoint"), ModeInfoPtc.battleInfo.Point + ModeInfoPtc.WinPoint);
            LbBattlePoint.text = sb.ToString();
            sb.Length = 0;
        }
    }

    /// <summary>
    /// The gift tab shows the gift panels. The three rank tabs show the rank panels and call their
    /// fetch method.
    /// </summary>
    public void OnClickModeInfoTab(int TabIdx, int OldTabIdx)
    {
		if (bInitUI == false)
			return;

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
		// Assigned after the switch on purpose: the ClickTab methods compare the old index with
		// their own, so clicking the tab already open does not refetch.
		CurrentTabIndex = TabIdx;
    }

    /// <summary>
    /// Builds the 15 range labels. Index 0 is rank 1, index 1 ranks 2 to 20, index 2 ranks 21 to
    /// 100, indices 3 to 5 fixed percent bands, and 6 to 14 ten-percent bands. It then creates the
    /// 15 inactive gift rows under GridGiftList.
    /// </summary>
    void InitGiftStrTable()
	{
        GiftRange[0] = string.Format(Localization.Get("Rank"), 1);
        sb.AppendFormat(Localization.Get("Rank"), 2);
        sb.Append("~");
        sb.AppendFormat(Localization.Get("Rank"), SearchRange);
        GiftRange[1] = sb.ToString();
        sb.Length = 0;
        sb.AppendFormat(Localization.Get("Rank"), 21);
        sb.Append("~");
        sb.AppendFormat(Localization.Get("Rank"), 100);
		GiftRange[2] = sb.ToString();
		sb.Length = 0;
        GiftRange[3] = "0~1%";
        GiftRange[4] = "2~5%";
        GiftRange[5] = "6~10%";
        // The ten-percent bands start at 11 and step by 10: i = 6 gives "11~20%", i = 7 gives
        // "21~30%", and so on up to i = 14, which gives "91~100%".
        int range = 11;
        for (int i = 6; i < 15; ++i)
        {
			GiftRange[i] = string.Format("{0}~{1}%", range, range + 9);
            range += 10;
        }

		// Exactly 15 rows are made, matching the 15 entries of GiftRange and of the Gifts arrays
		// that the Set gift methods read by child index.
		for (int i = 0; i < 15; ++i)
        {
            GameObject gift = Instantiate(Resources.Load("Prefabs/UI/HeroModeInfoGift"), Vector3.zero, Quaternion.identity) as GameObject;
			Transform t = gift.transform;
			t.parent = GridGiftList.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			// SendMessage calls InitUI(false) on every component of the new row that has such a
			// method.
			gift.SendMessage("InitUI", false);
            gift.SetActive(false);
		}
	}

    /// <summary>
    /// Builds the guild tower reward table once, in a single prefab with frames Rank01 to Rank11.
    /// For each frame it fills a title with its rank band, a guild medal line and two member ticket
    /// lines.
    /// </summary>
    void InitGuildGiftTable()
    {
        // Each value is split into tens and ones digits below: 46 becomes "4~6★", and 1, whose
        // tens digit is 0, becomes just "1★".
        int[] TowerRewardCount = { 46, 36, 36, 35, 25, 24, 14, 13, 13, 12, 1 };
        

        // This local array hides the int field RankRange inside this method; it holds the 11 band
        // labels used in the frame titles.
        string[] RankRange = new string[11];
        RankRange[0] = string.Format(Localization.Get("Rank"), 1);
        sb.AppendFormat(Localization.Get("Rank"), 2);
        sb.Append("~");
        sb.AppendFormat(Localization.Get("Rank"), 10);
        RankRange[1] = sb.ToString();
        sb.Length = 0;
        // Bands: index 0 is rank 1, index 1 ranks 2 to 10, indices 2 and 3 fixed percent bands,
        // indices 4 to 9 "11~20%" up to "61~70%", and index 10 the localized last range.
        RankRange[2] = "0~3%";
        RankRange[3] = "4~10%";
        int range = 11;
        for (int i = 4; i < 10; ++i)
        {
            RankRange[i] = string.Format("{0}~{1}%", range, range + 9);
            range += 10;
        }
        RankRange[10] = Localization.Get("GuildRaidRangeLast");

        

        // Names for medals 1 to 6 come from the keys GuildMedal01 to GuildMedal06; frames 7 to 11
        // show "-" in their guild medal line.
        string[] MedalRange = new string[6];
        for (int i = 0; i < MedalRange.Length; ++i)
        {
            sb.AppendFormat("GuildMedal0{0}", i + 1);
            MedalRange[i] = Localization.Get(sb.ToString());
            sb.Length = 0;
        }

        // Unlike the gift rows, this table is left active; SetGuildTowerGiftData shows it by
        // turning its grid on.
        GameObject guildTowerReward = Instantiate(Resources.Load("Prefabs/UI/HeroModeInfoGift_GuildTower"), Vector3.zero, Quaternion.identity) as GameObject;
        Transform trans = guildTowerReward.transform;
        trans.parent = GridTowerGiftList.transform;
        trans.localPosition = Vector3.zero;
        trans.localRotation = Quaternion.identity;
        trans.localScale = Vector3.one;

        for (int i = 0; i < 11; ++i)
        {
            // The frame names Rank01 to Rank11 must exist in the prefab, or FindChild returns null
            // and the next line fails.
            sb.AppendFormat("Rank{0:D2}", i + 1);
            Transform rewardFrame = guildTowerReward.transform.FindChild(sb.ToString());
            sb.Length = 0;
            UILabel LbTitle = rewardFrame.FindChild("LbTitle").GetComponent<UILabel>();
            sb.AppendFormat(Localization.Get("GuildGiftItemTitle"), (i + 1), RankRange[i]);
            LbTitle.text = sb.ToString();
            sb.Length = 0;
            UILabel LbGuildReward = rewardFrame.FindChild("LbGuildGift").GetComponent<UILabel>();
            if (i < MedalRange.Length)
            {
                sb.AppendFormat(Localization.Get("GuildTowerGiftMedal"), MedalRange[i]);
            }
            else
            {
                sb.AppendFormat(Localization.Get("GuildTowerGiftMedal"), "-"); 
            }
            LbGuildReward.text = sb.ToString();
            sb.Length = 0;

            UILabel LbMemberReward = rewardFrame.FindChild("LbMemberGift").GetComponent<UILabel>();
            UILabel LbMemberReward2 = rewardFrame.FindChild("LbMemberGift2").GetComponent<UILabel>();
            
                
            if (i < TowerRewardCount.Length)
            {
                if (TowerRewardCount[i] / 10 > 0)
                {
                    sb.Append((TowerRewardCount[i] / 10).ToString());
                    sb.Append("~");
                }
                sb.AppendFormat("{0}★", TowerRewardCount[i] % 10);
                string towerReward = sb.ToString();
                sb.Length = 0;
                sb.AppendFormat(Localization.Get("GuildTowerTicketDesc"), i + 1, towerReward);
                LbMemberReward.text = sb.ToString();
                sb.Length = 0;
            }

            // The second member line takes only the frame's number, counting from 1.
            sb.AppendFormat(Localization.Get("GuildTowerTicketDesc2"), i + 1);
            LbMemberReward2.text = sb.ToString();
            sb.Length = 0;
        }

	}

    /// <summary>
    /// Shows the normal gift grid and rewrites range labels 1 and 2, since tower mode overwrites
    /// them with its own bands. It then fills each of the 15 rows with its position, gift text and
    /// range.
    /// </summary>
    void SetHeroModeGiftData()
    {
        GridGiftList.gameObject.SetActive(true);
        GridTowerGiftList.gameObject.SetActive(false);

        string[] Gifts = { "x2100", "x1400", "x1050", "x700", "x490", "x350", "x210", "x140", "x105", "x70", "x35", "x28", "x21", "x14", "x7" };
        
        sb.AppendFormat(Localization.Get("Rank"), 2);
        sb.Append("~");
        sb.AppendFormat(Localization.Get("Rank"), SearchRange);
        GiftRange[1] = sb.ToString();
        sb.Length = 0;
        sb.AppendFormat(Localization.Get("Rank"), 21);
        sb.Append("~");
        sb.AppendFormat(Localization.Get("Rank"), 100);
        GiftRange[2] = sb.ToString();
        sb.Length = 0;

		GridGiftList.cellHeight = 52f;
        // The loop runs over the grid's children, which are the 15 rows from InitGiftStrTable, and
        // reads Gifts and GiftRange by the same index.
        for (int i = 0; i < GridGiftList.transform.childCount; ++i)
        {
            GameObject gift = GridGiftList.transform.GetChild(i).gameObject;
            gift.SetActive(true);
            gift.GetComponent<UIModeGiftItem>().SetHeroBattleData((i + 1).ToString(), Gifts[i], GiftRange[i]);
        }
        // Tells the grid to lay out its rows again now that all of them are active.
        GridGiftList.repositionNow = true;
    }

    /// <summary>
    /// Sets the tower ranges 2 to 10 and 11 to 50, then fills each row with the TowerTicketDesc
    /// text.
    /// </summary>
    void SetTowerDefGiftData()
    {
		this.GridGiftList.gameObject.SetActive(true);
        this.GridTowerGiftList.gameObject.SetActive(false);

        sb.AppendFormat(Localization.Get("Rank"), 2);
        sb.Append("~");
        sb.AppendFormat(Localization.Get("Rank"), 10);
        GiftRange[1] = sb.ToString();
        sb.Length = 0;
        sb.AppendFormat(Localization.Get("Rank"), 11);
        sb.Append("~");
        sb.AppendFormat(Localization.Get("Rank"), 50);
        GiftRange[2] = sb.ToString();
        sb.Length = 0;

		// Each value is split by / 10 and % 10 into two numbers for the ticket text: 46 gives 4
		// and 6, and 12 gives 1 and 2.
		int[] Gifts = { 46, 46, 46, 35, 35, 35, 25, 25, 25, 25, 14, 14, 13, 13, 12 };

		GridGiftList.cellHeight = 52f;
		for (int i = 0; i < GridGiftList.transform.childCount; ++i)
        {
			GameObject gift = GridGiftList.transform.GetChild(i).gameObject;
			gift.SetActive(true);
            sb.AppendFormat(Localization.Get("TowerTicketDesc"), i + 1, Gifts[i] / 10, Gifts[i] % 10);
            gift.GetComponent<UIModeGiftItem>().SetTowerData((i + 1).ToString(), sb.ToString(), GiftRange[i]);
            sb.Length = 0;
		}
		GridGiftList.repositionNow = true;
	}

    
    /// <summary>
    /// Only swaps which grid is visible; the guild table's content was built once in
    /// InitGuildGiftTable.
    /// </summary>
    void SetGuildTowerGiftData()
    {
        GridGiftList.gameObject.SetActive(false);
        GridTowerGiftList.gameObject.SetActive(true);
    }

    void ClearRankGiftItemInfo()
    {
    }

	// Set Arena Heroes Info
    void InitArenaHeroInfo(int DeckNum)
    {

        // Party synergy is recomputed for the deck before it is read for each slot below.
        Singleton<AccountInfo>.instance.UpdatePartySynergy(DeckNum);
        
        for (int idx = 0; idx < ArenaPartys.Length; ++idx)
		{
            HeroInfo info = Singleton<AccountInfo>.instance.GetHero(DeckNum, idx);
            ArenaPartys[idx].SetHeroInfo(info);    
            // The effect is turned on for slots with synergy and turned off only when it is
            // currently active.
            if(Singleton<AccountInfo>.instance.GetHeroPartySynergy(DeckNum, idx) == true)
            {
                HeroDeckEffect[idx].SetActive(true);
            }
            else if(HeroDeckEffect[idx].activeSelf == true)
            {
                HeroDeckEffect[idx].SetActive(false);
            }
        }
    }

    /// <summary>
    /// Opens the friend visit panel found in Start for the given user id and nickname.
    /// </summary>
    public void OnClickVisitFriend(string UID, string NickName)
    {
        VisitUI.ActiveFriendVisitUI(UID, NickName, null);
    }

	// Set Rank Info
    void PrecacheItemRankList(int Count)
    {
        // Adds Count inactive rows under GridRankList. Each row's InitUI gets this panel's
        // GameObject, and the row is added to the pool in order.
        for (int i = 0; i < Count; ++i)
        {
            GameObject rank = Instantiate(Resources.Load("Prefabs/UI/HeroModeInfoRank"), Vector3.zero, Quaternion.identity) as GameObject;
            Transform t = rank.transform;
            t.parent = GridRankList.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            HeroModeRankItem item = rank.GetComponent<HeroModeRankItem>();
            item.InitUI(this.gameObject);
            RankItemList.Add(item);
            rank.SetActive(false);
        }
    }
	
    // Set Rank Info
    void SetRankItemInfo(UserRankInfo rInfo, int Rank, bool bMyInfo = false)
    {
        // When every pooled row is in use, for example 20 rows with 20 active, 5 more are added
        // before the next free row is used.
        if (ActiveItemCount > (RankItemList.Count - 1))
        {
            PrecacheItemRankList(5);
        }
        RankItemList[ActiveItemCount].gameObject.SetActive(true);
        RankItemList[ActiveItemCount].SetData(rInfo, Rank, bMyInfo);
        ++ActiveItemCount;
    }

    /// <summary>
    /// Fills the next free rank row from a friend entry with a given rank and point. The icon name
    /// comes from the hero's creature resource and stays empty if that resource is not found.
    /// </summary>
    void SetDataValue(FriendInfo fInfo, int Rank, int Point)
    {
        if (ActiveItemCount > (RankItemList.Count - 1))
        {
            PrecacheItemRankList(5);
        }
        RankItemList[ActiveItemCount].gameObject.SetActive(true);
        string name = string.Empty;
        ResCreature res = ResouceManager.instance.GetRes(fInfo.HeroResIdx);
        if (res != null)
        {
            name = res.IconName;
        }
        RankItemList[ActiveItemCount].SetDataValue(fInfo.UID, name, fInfo.NickName, fInfo.Level, 
                                                    Rank, Point);
        ++ActiveItemCount;
    }

    /// <summary>
    /// Hides only the rows counted as active and resets the counter; the rows stay in the pool for
    /// reuse.
    /// </summary>
    void ClearRankItemInfo()
    {
        for (int i = 0; i < ActiveItemCount; ++i)
        {
            RankItemList[i].gameObject.SetActive(false);
        }
        ActiveItemCount = 0;
    }

    /// <summary>
    /// Guild tower start goes through the party selection popup, which reports back to
    /// AckStartGuildTower.
    /// </summary>
    public void OnClickGuildTowerStart()
    {
		Singleton_PrefabUI<PopupUI_GuildTowerSelectParty>.instance.OpenWindow(AckStartGuildTower);
    }

	/// <summary>
	/// On success, reads the map number wd from the start protocol, truncating the float to int, or
	/// uses 0 if the protocol is missing. A missing map stops here without loading. Spawn data and
	/// scene info are set before the Loading scene is loaded.
	/// </summary>
	void AckStartGuildTower(int iErrorCode)
	{
		if (iErrorCode == (int)eResultCode.RESULT_OK)
		{
            Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_combat_entrance");

			WebProtocol_TowerGuildStart ptc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TowerGuildStart)) as WebProtocol_TowerGuildStart;
			
			float wd = 0f;
			if (ptc != null)
			{
				wd = ptc.wd;
			}
			
			ResMap map = ResouceManager.instance.GetResMap((int)wd);
			if (map == null)
				return;
			// Set Spawn
			Singleton<SpawnManager>.instance.SetSpawnData(map.SpawnIndex);
			
			// Set Scene Info
			SceneController.SetMapInfo(map, SceneController.EBattleMode.GuildTowerDefence);
			LoadingController.SetLoadSceneInfo(map);
			
			//Go battle
			Application.LoadLevel("Loading");
		}
	}
	
    /// <summary>
    /// Shows the monster info box first; nothing is sent until CallbackTowerStart gets a confirm.
    /// </summary>
    public void OnClickTowerDefStart()
    {
        Singleton_PrefabUI<PopupMessageBox_MonsterInfo>.instance.OpenMessageBox(Localization.Get("TowerModeStart"),
                                                                PopupMessageBox_MonsterInfo.EMapType.TowerDefence, CallbackTowerStart);
    }

    /// <summary>
    /// Cancel does nothing. A daily play number above 4, so 5 or more, shows an error instead of
    /// sending the start request; int.Parse throws if the stored value is not a number.
    /// </summary>
    void CallbackTowerStart(bool bResult)
    {
        if (bResult == false)
        {
            return;
        }

        if (int.Parse(Singleton<AccountInfo>.instance.Account.TowerDefense_PlayNum_Day) > 4)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("TowerDefenceStartError"));
            return;
        }
        Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_TowerDefenceStart),
                                                                AckTowerDefenceStart, AckTowerDefenceStart);
    }

    /// <summary>
    /// Map index is 3000 plus weekDay, with 0 mapped to 7: weekDay 2 gives 3002 and weekDay 0 gives
    /// 3007. Without the protocol it stays 3000.
    /// </summary>
    void AckTowerDefenceStart(int iErrorCode)
    {
        if (iErrorCode == (int)eResultCode.RESULT_OK)
        {
            Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_combat_entrance");
            int MapIndex = 3000;

            WebProtocol_TowerDefenceStart ptc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TowerDefenceStart)) as WebProtocol_TowerDefenceStart;
            
            if (ptc != null)
            {
                if (ptc.weekDay == 0)
                {
                    MapIndex += 7;
                }
                else
                {
                    MapIndex += ptc.weekDay;
                }
            }
            
            ResMap map = ResouceManager.instance.GetResMap(MapIndex);
            if (map == null)
                return;
            // Set Spawn
            Singleton<SpawnManager>.instance.SetSpawnData(map.SpawnIndex);
            
            // Set Scene Info
            SceneController.SetMapInfo(map, SceneController.EBattleMode.TowerDefence);
            LoadingController.SetLoadSceneInfo(map);
            
            //Go battle
            Application.LoadLevel("Loading");
        }
    }

    // Start HeroBattle
    public void OnClickModeBattleStart()
    {
        // Check Count
        if (Singleton<AccountInfo>.instance.Account.HeroBattleCount <= 0)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ArenaLowCount"));
            return;
        }
        // Check Party.
        for (int i = 0; i < ArenaPartys.Length; ++i)
        {
            // Checks every slot of deck 0, whichever deck tab is selected; any empty slot blocks
            // the start.
            HeroInfo info = Singleton<AccountInfo>.instance.GetHero(0, i);
            if (info == null)
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("HeroModeStartPopupErrorHeroNum"));
                return;
            }
        }

        // Calls the confirm step directly with true, so no confirmation dialog is shown here.
        ModeBattleStartConfirm(true);
    }

    /// <summary>
    /// Sends the start request for map "1001" as a non-friend battle. Both success and failure go
    /// to AckHeroBattleStart.
    /// </summary>
    void ModeBattleStartConfirm(bool bResult)
    {
        if (bResult == true)
        {
            WebProtocol_HeroBattleStart ptc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroBattleStart)) as WebProtocol_HeroBattleStart;
            if (ptc != null)
            {
                ptc.bIsFriendBattle = false;
                ptc.mapIndex = "1001";
                ptc.Request(AckHeroBattleStart, AckHeroBattleStart);
            }
        }
    }

    /// <summary>
    /// On success, loads map 1001 in HeroVS mode. Unlike the tower modes, no spawn data is set
    /// here.
    /// </summary>
    void AckHeroBattleStart(int iErrorCode)
    {
		if (iErrorCode == (int)eResultCode.RESULT_OK)
		{
			ResMap map = ResouceManager.instance.GetResMap(1001);
			if (map == null)
				return;
			
			// Set Scene Info
			SceneController.SetMapInfo(map, SceneController.EBattleMode.HeroVS);
			LoadingController.SetLoadSceneInfo(map);
			
			//Go battle
			Application.LoadLevel("Loading");
		}
    }

    /// <summary>
    /// Stores the chosen deck in AccountInfo and redraws the formation slots from it.
    /// </summary>
    public void OnClickSelectParty(int TabIdx, int OldTabIdx)
    {
		Singleton<AccountInfo>.instance.currentDeckIndex = TabIdx;
        InitArenaHeroInfo(TabIdx);
    }

    /// <summary>
    /// Sorts by GtdPoint from highest, then by level from highest, then by nickname with
    /// String.Compare. For example, two members with 500 points at levels 30 and 25 list the level
    /// 30 member first.
    /// </summary>
    int SortGuildMemberList(GuildUserInfo g1, GuildUserInfo g2)
    {
        if (g1.GtdPoint > g2.GtdPoint)
        {
            return -1;
        }
        if (g1.GtdPoint < g2.GtdPoint)
        {
            return 1;
        }
        if (g1.fInfo.Level > g2.fInfo.Level)
        {
            return -1;
        }
        if (g1.fInfo.Level < g2.fInfo.Level)
        {
            return 1;
        }
        return String.Compare(g1.fInfo.NickName, g2.fInfo.NickName);
    }

    /// <summary>
    /// Skipped if the total-rank tab is already open. Guild tower mode builds its ranking locally
    /// from the sorted guild member list. The other modes request ranks 1 to 20 for all users.
    /// </summary>
    void ClickTabTotalRank() 
    {
        if (CurrentTabIndex == 1)
        {
            return;
        }
        ClearRankItemInfo();
        RankSearchPtc = (WebProtocol_RankingSearch)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_RankingSearch));
        if (RankSearchPtc != null)
        {
			GridRankList.cellHeight = 52f;
			
            bGetList = true;
            RankRange = 1;
            if (UIType == EModeUIType.GuildTowerDefence)
            {
                ClearGuildRank();
                ClearGuildMedalRank();

                GuildMemberList.Clear();
                
                // Copies the guild's members out of its userList dictionary so they can be sorted.
                foreach( System.Collections.Generic.KeyValuePair<string, GuildUserInfo> user in Singleton<AccountInfo>.instance.Guild.userList )
                {
                    GuildMemberList.Add(user.Value);
                }

                GuildMemberList.Sort(SortGuildMemberList);
                SetGuildUserRank();
            }
            else
            {
                // The mode enum is cast straight to the ranking type, so hero battle and tower
                // defence each request their own ranking.
                RankSearchPtc.rankType = (WebProtocol_RankingSearch.ERankSearchType)UIType;
                RankSearchPtc.rangeMin = RankRange;
                RankSearchPtc.rangeMax = RankRange + 19;
                RankSearchPtc.searchScope = WebProtocol_RankingSearch.ESearchScope.AllUser;
                RankSearchPtc.Request(AckTotalSearchRank, AckTotalSearchRank);
            }
        }
    }

    /// <summary>
    /// Shows members at indexes RankRange - 1 to RankRange + 18 of the sorted list, ranked i + 1.
    /// For example, RankRange 21 shows ranks 21 to 40, or only 21 to 25 when there are 25 members.
    /// Indexes outside the list are skipped.
    /// </summary>
    void SetGuildUserRank()
    {
        for (int i = RankRange - 1; i < RankRange + 19; ++i)
        {
            if (i < 0 || i >= GuildMemberList.Count)
            {
                continue;
            }

            SetDataValue(GuildMemberList[i].fInfo, i + 1, GuildMemberList[i].GtdPoint);
        }        
        
        GridRankList.repositionNow = true;
        PnDragRankList.DisableSpring();
        PnDragRankList.ResetPosition();
        GridRankList.Reposition();
        // After a forward page the view goes to the top, after a backward page to the bottom, so
        // the drag that caused the page feels continuous.
        if (bNext == true)
        {
            PnDragRankList.SetDragAmount(0f, 0f, false);
        }
        else
        {
            PnDragRankList.SetDragAmount(0, 1f, false);
        }
        
        // LastDragPos is the negated list height past the view: with cell height 52, 20 rows and a
        // clip height (w) of 500, 52 × 21 − 500 = 592, so the value is −592. UpdateDrag requests
        // the next page when the clip y drops below it.
        LastDragPos = GridRankList.cellHeight * (ActiveItemCount + 1) - PnDragRankList.panel.finalClipRegion.w;
        LastDragPos *= (-1f);
        bGetList = false;
    }

    /// <summary>
    /// Uses the rank sent by the server for each row. RankList is cleared after use so a later
    /// reply does not show these entries again. bGetList is cleared even on failure so paging can
    /// resume.
    /// </summary>
    void AckTotalSearchRank(int iErrorCode)
    {
        if (iErrorCode == (int)eResultCode.RESULT_OK)
        {
            if (RankSearchPtc != null)
            {
                for (int i = 0; i < RankSearchPtc.RankList.Count; ++i)
                {
                    SetRankItemInfo(RankSearchPtc.RankList[i], RankSearchPtc.RankList[i].Rank, false);
                }
                GridRankList.repositionNow = true;
                PnDragRankList.ResetPosition();
                PnDragRankList.DisableSpring();
                RankSearchPtc.RankList.Clear();
                if (bNext == true)
                {
                    PnDragRankList.SetDragAmount(0f, 0f, false);
                }
                else
                {
                    PnDragRankList.SetDragAmount(0, 1f, false);
                }
                LastDragPos = GridRankList.cellHeight * (ActiveItemCount + 1) - PnDragRankList.panel.finalClipRegion.w;
                LastDragPos *= (-1f);
            }
        }
        bGetList = false;
    }

    /// <summary>
    /// Skipped if this tab is already open. Guild tower mode requests the guild ranking and handles
    /// it in AckSearchMedalRank. The other modes request friends-only ranks 1 to 20.
    /// </summary>
    void ClickTabFriendRank() 
    {
        if (CurrentTabIndex == 2)
        {
            return;
        }
        ClearRankItemInfo();
        RankSearchPtc = (WebProtocol_RankingSearch)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_RankingSearch));
        if (RankSearchPtc != null)
        {
			GridRankList.cellHeight = 52f;
			
            bGetList = true;
            RankRange = 1;
            RankSearchPtc.rangeMin = RankRange;
            RankSearchPtc.rangeMax = RankRange + 19;
            if (UIType == EModeUIType.GuildTowerDefence)
            {
                ClearGuildRank();
                ClearGuildMedalRank();
                RankSearchPtc.rankType = WebProtocol_RankingSearch.ERankSearchType.GuildTowerGuildRank;
                RankSearchPtc.searchScope = WebProtocol_RankingSearch.ESearchScope.AllUser;
                RankSearchPtc.Request(AckSearchMedalRank, AckSearchMedalRank);
            }
            else
            {
                RankSearchPtc.rankType = (WebProtocol_RankingSearch.ERankSearchType)UIType;
                RankSearchPtc.searchScope = WebProtocol_RankingSearch.ESearchScope.OnlyFriendUser;
                RankSearchPtc.Request(AckSearchFriendRank, AckSearchFriendRank);
            }
        }
    }

    /// <summary>
    /// Friend rows are numbered in order from RankRange, not by the server's rank: with RankRange
    /// 21 and three entries they show 21, 22 and 23.
    /// </summary>
    void AckSearchFriendRank(int iErrorCode)
    {
        if (iErrorCode == (int)eResultCode.RESULT_OK)
        {
            if (RankSearchPtc != null)
            {
                int rank = RankRange;
                for (int i = 0; i < RankSearchPtc.RankList.Count; ++i)
                {
                    SetRankItemInfo(RankSearchPtc.RankList[i], rank++, false);
                }
                GridRankList.repositionNow = true;
                PnDragRankList.ResetPosition();
                PnDragRankList.DisableSpring();
                RankSearchPtc.RankList.Clear();
                if (bNext == true)
                {
                    PnDragRankList.SetDragAmount(0f, 0f, false);
                }
                else
                {
                    PnDragRankList.SetDragAmount(0, 1f, false);
                }
                LastDragPos = GridRankList.cellHeight * (ActiveItemCount + 1) - PnDragRankList.panel.finalClipRegion.w;
                LastDragPos *= (-1f);
            }
        }
        bGetList = false;
    }

    /// <summary>
    /// Guild tower mode uses taller 101-unit cells and requests the medal ranking. The other modes
    /// make one row, marked as the player's own, from the last-rank fields of the enter reply; no
    /// request is sent, and the list stays empty if that reply is missing.
    /// </summary>
    void ClickTabLastRank() 
    {
        if (CurrentTabIndex == 3)
        {
            return;
        }
        ClearRankItemInfo();
        
        if (UIType == EModeUIType.GuildTowerDefence)
        {
			GridRankList.cellHeight = 101f;
            ClearGuildRank();
            ClearGuildMedalRank();
            RankSearchPtc = (WebProtocol_RankingSearch)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_RankingSearch));
            if (RankSearchPtc != null)
            {
                bGetList = true;
                RankRange = 1;
                RankSearchPtc.rankType = RankSearchPtc.rankType = WebProtocol_RankingSearch.ERankSearchType.GuildTowerMedalRank;
                RankSearchPtc.rangeMin = RankRange;
                RankSearchPtc.rangeMax = RankRange + 19;
                RankSearchPtc.searchScope = WebProtocol_RankingSearch.ESearchScope.OnlyFriendUser;
                RankSearchPtc.Request(AckSearchMedalRank, AckSearchMedalRank);
            }
        }
        else
        {
            if (ModeInfoPtc != null)
            {
                GridRankList.cellHeight = 52f;
                
                UserRankInfo tmpRankInfo = new UserRankInfo();
                tmpRankInfo.Level = int.Parse(Singleton<AccountInfo>.instance.Account.Level);
                tmpRankInfo.NickName = Singleton<AccountInfo>.instance.Account.NickName;
                tmpRankInfo.Point = ModeInfoPtc.battleInfo.LastPoint;
                tmpRankInfo.Rank = ModeInfoPtc.battleInfo.LastRank;
                tmpRankInfo.RankPer = ModeInfoPtc.battleInfo.LastRankPer;
                SetRankItemInfo(tmpRankInfo, tmpRankInfo.Rank, true);
            }
            PnDragRankList.ResetPosition();
            PnDragRankList.DisableSpring();
        }
    }
    
    /// <summary>
    /// Called by UpdateDrag to move a page forward or back. The gift tab is ignored. The guild
    /// total-rank tab pages the local member list. Every other tab shifts RankRange by 20 and
    /// requests ranks RankRange to RankRange + 19 with the search type, scope and handler for the
    /// tab.
    /// </summary>
    void RequestRankList(bool bInNext)
    {       
        if (CurrentTabIndex == 0)
        {
            return;
        }
        
        if (UIType == EModeUIType.GuildTowerDefence && CurrentTabIndex == 1)
        {
            bNext = bInNext;
            int packetRange = 0;
            if (bNext)
            {
                packetRange = SearchRange;       
            }
            else
            {
                packetRange = (-SearchRange);
            }

            // With 30 members and RankRange 1, a forward page checks 1 + 20 − 1 = 20 < 30 and
            // moves to 21. From 21, a forward page checks 40 < 30, which fails, so nothing
            // changes.
            if (RankRange + packetRange - 1 < GuildMemberList.Count)
            {
                RankRange += packetRange;
                ClearRankItemInfo();
                ClearGuildRank();
                SetGuildUserRank();
            }
            return;
        }

        ClearRankItemInfo();
        bNext = bInNext;
        if (bNext == true)
        {
            RankRange += SearchRange;
        }
        else
        {
            RankRange -= SearchRange;
        }
        // The defaults are the all-user total ranking. The switch below changes them for the guild
        // tabs 2 and 3, since guild tab 1 returned above.
        OnAckDelegate ackFunc = AckTotalSearchRank;
        WebProtocol_RankingSearch.ESearchScope searchScope = WebProtocol_RankingSearch.ESearchScope.AllUser;
        
		WebProtocol_RankingSearch.ERankSearchType tmpRankSearchType = WebProtocol_RankingSearch.ERankSearchType.HeroBattle;
        if (UIType == EModeUIType.GuildTowerDefence)
        {
            switch (CurrentTabIndex)
            {
                case 2:
                    ClearGuildRank();
                    ackFunc = AckSearchMedalRank;
                    tmpRankSearchType = WebProtocol_RankingSearch.ERankSearchType.GuildTowerGuildRank;
                    break;
                case 3:
                    ClearGuildMedalRank();
                    ackFunc = AckSearchMedalRank;
                    tmpRankSearchType = WebProtocol_RankingSearch.ERankSearchType.GuildTowerMedalRank;
                    break;
                default :
                    break;
            }
        }
        else
        {
            tmpRankSearchType = (WebProtocol_RankingSearch.ERankSearchType)UIType;
            if (CurrentTabIndex == 2)
            {
                searchScope = WebProtocol_RankingSearch.ESearchScope.OnlyFriendUser;
                ackFunc = AckSearchFriendRank;
            }
        }
        RankSearchPtc = (WebProtocol_RankingSearch)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_RankingSearch));
        if (RankSearchPtc != null)
        {
            bGetList = true;
            RankSearchPtc.rangeMin = RankRange;
            RankSearchPtc.rangeMax = RankRange + 19;
            RankSearchPtc.rankType = tmpRankSearchType;
            RankSearchPtc.searchScope = searchScope;
            RankSearchPtc.Request(ackFunc, ackFunc);
        }
    }

    /// <summary>
    /// Every 0.1 seconds while active and not waiting for a reply, it checks the scroll position.
    /// If the list is scrolled past LastDragPos with a full page of at least 20 rows, it asks for
    /// the next page. If it is beyond page one and scrolled above the top by more than one cell, it
    /// asks for the previous page.
    /// </summary>
    IEnumerator UpdateDrag()
    {
        while (true)
        {
            if (gameObject.activeSelf == false)
            {
                yield break;
            }

			// The row count checked for a full page comes from the pool used by the current tab:
			// guild rows for guild tab 2, medal rows for guild tab 3, and normal rows otherwise.
			int DragActiveCount = ActiveItemCount;
			if (UIType == EModeUIType.GuildTowerDefence)
			{
				if(CurrentTabIndex == 2)
				{
					DragActiveCount = ActiveGuildItem;
				}
				else if(CurrentTabIndex == 3)
				{
					DragActiveCount = ActiveGuildMedalItem;
				}
			}

            if (bGetList == false)
            {
				// A LastDragPos of 0 or more means the rows do not fill the view, so only the
				// backward check applies.
				if(LastDragPos < 0)
				{
					if (PnDragRankList.panel.finalClipRegion.y < LastDragPos &&
                        DragActiveCount > (SearchRange - 1))
					{
						RequestRankList(true);
					}
					else
					{
						if (RankRange > SearchRange)
						{
							if (PnDragRankList.panel.finalClipRegion.y > GridRankList.cellHeight)
							{
								RequestRankList(false);
							}
						}
					}
				}
				else
				{
					if (RankRange > SearchRange)
					{
						if (PnDragRankList.panel.finalClipRegion.y > GridRankList.cellHeight)
						{
							RequestRankList(false);
						}
					}
				}
			}
			
			yield return new WaitForSeconds(0.1f);
        }
    }

    // Guild Medal
    void PrecacheGuildMedalRank(int Count)
    {
        // Adds Count inactive guild medal rows under the same GridRankList as the normal rank
        // rows.
        for (int i = 0; i < Count; ++i)
        {
            GameObject rank = Instantiate(Resources.Load("Prefabs/UI/HeroModeInfoMedalRank"), Vector3.zero, Quaternion.identity) as GameObject;
            Transform t = rank.transform;
            t.parent = GridRankList.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            HeroModeRankItem_GuildMedal item = rank.GetComponent<HeroModeRankItem_GuildMedal>();
            item.InitUI();
            GuildMedalList.Add(item);
            rank.SetActive(false);
        }
    }

    /// <summary>
    /// Called back by the ranking protocol for each guild medal entry. It grows the pool by 5 when
    /// full and fills the next row with rank, icon and six trophy counts.
    /// </summary>
    void SetGuildMedalInfo(string InUID, string InName, string InIconName, int InRank,
                                                    int trophy1, int trophy2, int trophy3, int trophy4, int trophy5, int trophy6)
    {
        if (ActiveGuildMedalItem > (GuildMedalList.Count - 1))
        {
            PrecacheGuildMedalRank(5);
        }
        GuildMedalList[ActiveGuildMedalItem].gameObject.SetActive(true);
        GuildMedalList[ActiveGuildMedalItem].SetData(InUID, InName, InIconName, InRank,
                                                     trophy1, trophy2, trophy3, trophy4, trophy5, trophy6);
        ++ActiveGuildMedalItem;
    }
    
    /// <summary>
    /// Hides the medal rows in use and resets their counter, leaving them pooled.
    /// </summary>
    void ClearGuildMedalRank()
    {
        for (int i = 0; i < ActiveGuildMedalItem; ++i)
        {
            GuildMedalList[i].gameObject.SetActive(false);
        }
        ActiveGuildMedalItem = 0;
    }

    /// <summary>
    /// Handles both guild ranking and medal ranking replies, whose rows arrive through the
    /// callbacks. It places the view like the other handlers and computes LastDragPos from the
    /// medal count on tab 3 and from the guild count otherwise.
    /// </summary>
    void AckSearchMedalRank(int iErrorCode)
    {
        if (iErrorCode == (int)eResultCode.RESULT_OK)
        {
            PnDragRankList.ResetPosition();
            GridRankList.Reposition();
            PnDragRankList.DisableSpring();
            if (bNext == true)
            {
                PnDragRankList.SetDragAmount(0f, 0f, false);
            }
            else
            {
                PnDragRankList.SetDragAmount(0, 1f, false);
            }
            if (CurrentTabIndex == 3)
            {
                LastDragPos = GridRankList.cellHeight * (ActiveGuildMedalItem + 1) - PnDragRankList.panel.finalClipRegion.w;
            }
            else
            {
                LastDragPos = GridRankList.cellHeight * (ActiveGuildItem + 1) - PnDragRankList.panel.finalClipRegion.w;
            }
            LastDragPos *= (-1f);
        }
        bGetList = false;
    }

    /// <summary>
    /// Guild rows are not prebuilt in Start, so the first SetGuildRankInfo call (0 active, 0
    /// pooled) adds 5 here.
    /// </summary>
    void PrecacheGuildRank(int Count)
    {
        for (int i = 0; i < Count; ++i)
        {
            GameObject rank = Instantiate(Resources.Load("Prefabs/UI/HeroModeInfoGuildRank"), Vector3.zero, Quaternion.identity) as GameObject;
            Transform t = rank.transform;
            t.parent = GridRankList.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            HeroModeRankItem_Guild item = rank.GetComponent<HeroModeRankItem_Guild>();
            item.InitUI();
            GuildList.Add(item);
            rank.SetActive(false);
        }
    }

    /// <summary>
    /// Called back for each guild ranking entry. Member counts and the auto-join flag are accepted
    /// but not passed to the row.
    /// </summary>
    void SetGuildRankInfo(string InUID, int MemberCount, int MaxMemberCount, bool bIsAutoJoinFlag,
                            string InName, string InIconName, int InRank, long InPoint)
    {
        if (ActiveGuildItem > (GuildList.Count - 1))
        {
            PrecacheGuildRank(5);
        }
        GuildList[ActiveGuildItem].gameObject.SetActive(true);
        GuildList[ActiveGuildItem].SetData(InUID, InName, InIconName, InRank, InPoint);
        ++ActiveGuildItem;
    }

    /// <summary>
    /// Unlike the other Clear methods, this one also lays out the grid again at once.
    /// </summary>
    void ClearGuildRank()
    {
        for (int i = 0; i < ActiveGuildItem; ++i)
        {
            GuildList[i].gameObject.SetActive(false);
        }
        ActiveGuildItem = 0;
        GridRankList.Reposition();
    }


	/// <summary>
	/// Deactivating the panel also ends the UpdateDrag and TickUpdate loops, which stop when
	/// activeSelf is false.
	/// </summary>
	public override void OnCloseUI()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// The next refill is due 3600 seconds after the last update, minus the seconds already passed.
	/// For example, 600 seconds passed sets it 3000 seconds ahead and shows "50:00".
	/// </summary>
	IEnumerator TickUpdate()
    {
        StringBuilder TimerSb = new StringBuilder();
        float fFillTimeSeconds = 3600f;
        DateTime NextCountingTime = Singleton<AccountInfo>.instance.serverTime.AddSeconds(fFillTimeSeconds - Singleton<AccountInfo>.instance.Account.HeroBattle_PassedTimeAfterUpdated);
        // Update CountTimer
        while (true)
        {
            // Stops when the account is gone or the panel is inactive, so a stale timer does not
            // write to hidden labels.
            if (Singleton<AccountInfo>.instance.Account == null || this.gameObject.activeSelf == false)
            {
                yield break;
            }

            TimeSpan ts = NextCountingTime.Subtract(Singleton<AccountInfo>.instance.serverTime);
            // At or past the due time it raises the local count, updates the count label, and
            // either shows MAX and stops or schedules the next refill a full 3600 seconds ahead.
            if (ts <= TimeSpan.Zero)
            {
                Singleton<AccountInfo>.instance.Account.HeroBattleCount++;
                TimerSb.AppendFormat("{0:D2}/{1:D2}", Singleton<AccountInfo>.instance.Account.HeroBattleCount, Singleton<AccountInfo>.instance.Account.HeroBattleMax);
                LbCount.text = TimerSb.ToString();
                TimerSb.Length = 0;
                
                if (Singleton<AccountInfo>.instance.Account.HeroBattleCount >= Singleton<AccountInfo>.instance.Account.HeroBattleMax)
                {
                    LbCountTime.text = "MAX";
                    yield break;
                }
                else
                {
                    NextCountingTime = Singleton<AccountInfo>.instance.serverTime.AddSeconds(fFillTimeSeconds);
                }
            }
            // Shows only the minutes and seconds parts of the remaining time, refreshed every 0.2
            // seconds.
            TimerSb.AppendFormat("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
            LbCountTime.text = TimerSb.ToString();
            TimerSb.Length = 0;
            yield return new WaitForSeconds(0.2f);
        }
    }

    /// <summary>
    /// True while a ranking request or local page build is pending; UpdateDrag makes no new page
    /// request until it is cleared.
    /// </summary>
    bool bGetList = false;
    /// <summary>
    /// Makes Update send the enter request only once per SetModeUI call.
    /// </summary>
    bool bReqEnterData = false;
    float LastDragPos = 0f;
    /// <summary>
    /// Direction of the last page move; the ranking handlers use it to put the refilled list at the
    /// top or the bottom.
    /// </summary>
    bool bNext = true;    
	/// <summary>
	/// Polls the lobby data state every frame. Once it reaches SuccessGetData or Complete, it sends
	/// the enter request with the current mode a single time. The flag is set even when the
	/// protocol is missing, so no retry follows.
	/// </summary>
	void Update()
	{
		if (bReqEnterData == false)
		{
			if(MainLobbyController.GetDataState == MainLobbyController.EGetDataState.SuccessGetData
                || MainLobbyController.GetDataState == MainLobbyController.EGetDataState.Complete)
			{
				bReqEnterData = true;

		        // Send Arena.Enter Packet.
				ModeInfoPtc = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroBattleEnter)) as WebProtocol_HeroBattleEnter;
				if (ModeInfoPtc != null)
				{
					ModeInfoPtc.UIType = UIType;
			        ModeInfoPtc.Request(AckEnterHeroMode, AckEnterHeroMode);
				}
			}
		}
	}
}
