/*
 * Drives the lobby screen for the antique mode: a paged map list, a ticket refill timer, a
 * per-hero skill-tree unlock flow and a skill rollback. Awake resolves every child widget by path
 * and sets bInitUI last, so OpenUI does nothing until the references exist. OpenUI refreshes the
 * currency labels, picks the map page, builds it through InitPageInfo and sends the enter request;
 * its reply starts the TickUpdate coroutine. The hero picker fills a reusable pool of HeroItem
 * buttons, and selecting a hero fills a pool of skill items for the next tree tier. An unlock runs
 * OnOpenSkillPopup, then OnConfirmSkillEnchant, then the MixMaterial animation, then an effect,
 * and ends by calling back the delegate stored by the popup. Most text goes through the shared sb
 * builder, and every use clears it afterwards.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class AntiqueModeUI : MonoBehaviour {
    //맵 전체 개수
    private const int ALL_MAP_NUM = 21;
    //한 페이지당 맵 개수
    private const int PAGE_MAP_NUM = 7;

    /// <summary>
    /// Resolved by scene object name in Awake. Used to push the hero panel onto the UI stack and to
    /// open the shop.
    /// </summary>
    private MainLobbyController MainCtrl;

    /// <summary>
    /// Set when the hero panel is requested. Cleared only when SetActiveHeroList(false) hides it
    /// again.
    /// </summary>
    public bool bOpenHeroView = false;
    /// <summary>
    /// Blocks repeated hero clicks while a selection is being applied. AckHeroSelect releases it.
    /// </summary>
    bool bLockClickHero = false;
    bool bInitUI = false;
    /// <summary>
    /// Number of pooled hero buttons currently in use. They are always the first ActiveHeroItem
    /// entries of ListHeroes.
    /// </summary>
    int ActiveHeroItem;
    /// <summary>
    /// Button object of the currently selected hero. A second click on the same button is ignored.
    /// </summary>
    GameObject SelectedHero;

    /// <summary>
    /// Base resource index of the map list. A map's resource id is this value plus its zero-based
    /// position, so with 5001 page 1 starts at 5001 + 7 = 5008.
    /// </summary>
    private CryptoFloat eSTART_MAP_INDEX = new CryptoFloat("AntiqueStartMapIndex");
    public int START_MAP_INDEX {
        // The value is held as a float in the CryptoFloat and cast to and from int in this
        // property.
        get { return (int)eSTART_MAP_INDEX.value; }
        set { eSTART_MAP_INDEX.value = (float)value; }
    }

    //미숙련 선택창
    GameObject PnMakeSkill;
    GameObject HeroSkillUI;
    //드래그컴포넌트
    UIScrollView PnDrag;
    UITable HeroTable;
    GameObject SelectHeroGO;
    UILabel LbHeroSkillDesc;
    UILabel LbBonusEnchantRate;
    /// <summary>
    /// Shared text builder. Every method that appends to it sets Length to 0 after reading it, so
    /// the next user starts empty.
    /// </summary>
    StringBuilder sb = new StringBuilder();
    //현재 선택된 영웅 정보
    HeroInfo SelectedHeroInfo;

    //영웅 미스터리 정보 List
    List<HeroItem> ListHeroes = new List<HeroItem>();
    /// <summary>
    /// Wraps the large button at the top of the hero view that shows the selected hero. It is bound
    /// to its object in Awake.
    /// </summary>
    HeroItemElement SelectHeroItem = new HeroItemElement();

    // 스킬리스트
    GameObject SkillListParent;
    UIScrollView PnSkill;
    UIGrid SkillGrid;
    //슬롯 스킬 정보 List
    List<UIAntiqueSkillItem> ListSkills = new List<UIAntiqueSkillItem>();

    /// <summary>
    /// Number of pooled skill items in use. They are the first ActiveSkillItem entries of
    /// ListSkills.
    /// </summary>
    int ActiveSkillItem;
    GameObject MaxSkill;

    /// <summary>
    /// Skill resource for the selected hero's current tree skill, or null if it has none. The
    /// result screens read it as the "before" skill, so they must do so before it is refreshed.
    /// </summary>
    ResSkill CurrentSkill;

    //스킬 강화 성공 화면
    GameObject SkillOpenUI;
    UILabel LbOldSkillDesc;
    UILabel LbNewSkillDesc;
    UILabel LbDescription;
    UILabel LbTitle;

    //스킬 강화 금액 소모 팝업
    GameObject PnSkillEnchantBox;
    UILabel LbPowderCost;
    UILabel LbRelicCost;
    UILabel LbEnchantRate;
    UILabel LbBonusRate;
    UILabel LbSkillPopupDesc;
    /// <summary>
    /// Callback supplied by OnOpenSkillPopup. EffectResult invokes it with true once the unlock
    /// animation finishes.
    /// </summary>
    ResultDelegate EnchantResultDele;

    /// <summary>
    /// Index 0 is the magic powder icon and index 1 is the relic icon. MixMaterial animates both
    /// and then restores them.
    /// </summary>
    GameObject[] Consumes = new GameObject[2];
    Transform EffectParent;

    /// <summary>
    /// Tree skill point value saved just before an unlock attempt. OnFailedSkillOpen shows it next
    /// to the new value.
    /// </summary>
    int OldSkillPoint;
    /// <summary>
    /// Tree tier whose skills are listed. It is one above the hero's current tier and also selects
    /// the price row for unlocking.
    /// </summary>
    int iShowSkillLevel;
    /// <summary>
    /// True from the confirm press until EffectResult runs. It blocks a second unlock request.
    /// </summary>
    bool bEffecting;

    //고대자서전 맵 보기
    Transform TrViewParent;
    /// <summary>
    /// Two page views alternate. One is visible at x = 0 and the other waits off-screen to receive
    /// the next page during a slide.
    /// </summary>
    UIAntiqueMapInfo[] View = new UIAntiqueMapInfo[2];
    int CurrentPage;
    /// <summary>
    /// Index into View of the off-screen view that the next slide will fill. It is 1 after
    /// InitPageInfo and toggles on every slide.
    /// </summary>
    int bNextViewFlag;
    /// <summary>
    /// True while AnimateUpdatePageInfo runs. Both page buttons ignore clicks until it clears.
    /// </summary>
    bool bSlideAnim;

    //상단위젯
    UILabel LbClearMapButton;
    UILabel LbAntiqueCount;
    UILabel LbMagicPowderCount;
    UILabel LbTicketCount;
    UILabel LbCountTimer;

    WebProtocol_AntiqueEnter EnterPtc;

    /// <summary>
    /// The lookups in this method assume the prefab hierarchy exists. A missing path fails here,
    /// and bInitUI then stays false.
    /// </summary>
    private void Awake() {
        START_MAP_INDEX = 5001;

        MainCtrl = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();
        PnMakeSkill = transform.FindChild("Anchor_Center/PnMakeSkill").gameObject;
        HeroSkillUI = PnMakeSkill.transform.FindChild("HeroSkillUI").gameObject;
        PnDrag = HeroSkillUI.transform.FindChild("Panel_HeroTable").GetComponent<UIScrollView>();
        HeroTable = PnDrag.transform.FindChild("HeroTable").GetComponent<UITable>();

        Transform HeroSkill = PnMakeSkill.transform.FindChild("HeroView");
        SelectHeroGO = HeroSkill.FindChild("Top/HeroItemButton").gameObject;
        // Binds the wrapper to the top hero button, so SetHeroInfo can later show the selected
        // hero there.
        SelectHeroItem.Init(SelectHeroGO);
        LbHeroSkillDesc = HeroSkill.FindChild("Top/LbHeroSkillDesc").GetComponent<UILabel>();
        SkillListParent = HeroSkill.FindChild("Bottom").gameObject;
        PnSkill = SkillListParent.transform.FindChild("PnSkill").GetComponent<UIScrollView>();
        SkillGrid = PnSkill.transform.FindChild("SkillGrid").GetComponent<UIGrid>();
        // The hero picker, the result screen and the enchant popup all start hidden. Each one is
        // only shown by its own open call.
        PnMakeSkill.SetActive(false);

        MaxSkill = HeroSkill.FindChild("MaxSkill").gameObject;

        SkillOpenUI = transform.FindChild("Anchor_Center/PnSkillOpenResult").gameObject;
        LbOldSkillDesc = SkillOpenUI.transform.FindChild("SpTopBG/Label").GetComponent<UILabel>();
        LbNewSkillDesc = SkillOpenUI.transform.FindChild("SpBottomBG/Label").GetComponent<UILabel>();
        LbDescription = SkillOpenUI.transform.FindChild("LB_Description").GetComponent<UILabel>();
        LbTitle = SkillOpenUI.transform.FindChild("SpTitle/LB_Title").GetComponent<UILabel>();
        SkillOpenUI.SetActive(false);

        PnSkillEnchantBox = transform.FindChild("Anchor_Center/PnSkillEnchantBox").gameObject;
        EffectParent = PnSkillEnchantBox.transform.FindChild("Foreground/SpSkillCostBG");
        LbPowderCost = EffectParent.FindChild("LBPowderPrice").GetComponent<UILabel>();
        LbRelicCost = EffectParent.FindChild("LBRelicPrice").GetComponent<UILabel>();
        Consumes[0] = EffectParent.FindChild("SpMagicPowder").gameObject;
        Consumes[1] = EffectParent.FindChild("SpRelicPrice").gameObject;
        LbEnchantRate = PnSkillEnchantBox.transform.FindChild("Foreground/LbEnchantRate").GetComponent<UILabel>();
        LbBonusRate = PnSkillEnchantBox.transform.FindChild("Foreground/LbBonusRate").GetComponent<UILabel>();
        LbSkillPopupDesc = PnSkillEnchantBox.transform.FindChild("Foreground/Label_Desc").GetComponent<UILabel>();
        EnchantResultDele = null;
        PnSkillEnchantBox.SetActive(false);

        TrViewParent = this.transform.FindChild("Anchor_Center/PnMapList");
        View[0] = TrViewParent.FindChild("UIAntiqueMapInfo01").GetComponent<UIAntiqueMapInfo>();
        // Both views are set up for seven map slots and get a reference back to this screen.
        View[0].InitUI(PAGE_MAP_NUM, this);
        View[1] = TrViewParent.FindChild("UIAntiqueMapInfo02").GetComponent<UIAntiqueMapInfo>();
        View[1].InitUI(PAGE_MAP_NUM, this);

        LbAntiqueCount = transform.FindChild("Anchor_Bottom/BottomPanel/LeftSide/LB_AntiqueCount").GetComponent<UILabel>();
        LbMagicPowderCount = transform.FindChild("Anchor_Bottom/BottomPanel/LeftSide/LB_MagicPowderCount").GetComponent<UILabel>();
        LbTicketCount = transform.FindChild("Anchor_TopLeft/Panel/InitTimer/LbTimerTitleValue").GetComponent<UILabel>();
        LbCountTimer = transform.FindChild("Anchor_TopLeft/Panel/InitTimer/LbTimerValue").GetComponent<UILabel>();

        GameObject Left = transform.FindChild("Anchor_Left/Panel/BtLeft").gameObject;
        // Refits the left arrow's collider to its widget so that its clickable area matches what
        // is drawn.
        NGUITools.UpdateWidgetCollider(Left);

        //입장 정보
        EnterPtc = (WebProtocol_AntiqueEnter)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AntiqueEnter));
        // Set last so that OpenUI never runs against half-bound references.
        bInitUI = true;
    }

    public void OpenUI() {
        if( !bInitUI ) {
            return;
        }

        // Runs before the screen is shown, on every OpenUI call that gets past the init check.
        Singleton<AdFrescaHandler>.instance.ShowMarketingMoment();

        //재화 정보 갱신
        sb.AppendFormat(Localization.Get("AntiqueCount"), Singleton<AccountInfo>.instance.Account.Relic_Ancient_Num);
        LbAntiqueCount.text = sb.ToString();
        sb.Length = 0;
        sb.AppendFormat(Localization.Get("AntiqueDustCount"), Singleton<AccountInfo>.instance.Account.Relic_MagicMeal_Num);
        LbMagicPowderCount.text = sb.ToString();
        sb.Length = 0;

        //화면 열기
        this.gameObject.SetActive(true);
        //맵 설정
        WebProtocol_AntiqueStart S = (WebProtocol_AntiqueStart)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AntiqueStart));
        // A non-negative OldMapStep from the start protocol takes priority over the account's
        // current step. For example, step 15 gives page 15 / 7 = 2.
        if( S.OldMapStep >= 0 ) {
            CurrentPage = S.OldMapStep / PAGE_MAP_NUM;
        }
        else {
            CurrentPage = Singleton<AccountInfo>.instance.Account.Relic_CurrentStep / PAGE_MAP_NUM;
        }
        // Clamps to the last page. A step of 21 gives page 3, which is lowered to 2.
        CurrentPage = Mathf.Min((ALL_MAP_NUM / PAGE_MAP_NUM - 1), CurrentPage);

        int FirstIndex = CurrentPage * PAGE_MAP_NUM;
        ResMap M = ResouceManager.instance.GetResMap(START_MAP_INDEX + FirstIndex);
        // If the page's first map has no resource, the screen falls back one page. It steps back
        // only once and does not check again.
        if( M == null ) {
            CurrentPage -= 1;
            FirstIndex = CurrentPage * PAGE_MAP_NUM;
        }

        InitPageInfo(FirstIndex);

        WebProtocol_AntiqueEnter EnterPtc = (WebProtocol_AntiqueEnter)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AntiqueEnter));
        if( EnterPtc != null ) {
            // The same method is passed for both callbacks, so it has to branch on the error code
            // itself.
            EnterPtc.Request(AckAntiqueEnter, AckAntiqueEnter);
        }
    }

    /// <summary>
    /// On success, refreshes the ticket label and restarts the refill timer. Any other error code
    /// leaves the labels unchanged.
    /// </summary>
    void AckAntiqueEnter(int iErrorCode) {
        if( iErrorCode == (int)Defines.ServerReturnCode.Success ) {
            // D2 pads both numbers to two digits, so 3 tickets out of 5 show as "03/05".
            sb.AppendFormat("{0:D2}/{1:D2}", Singleton<AccountInfo>.instance.Account.Relic_TicketCount, Singleton<AccountInfo>.instance.Account.Relic_TicketMax);
            LbTicketCount.text = sb.ToString();
            sb.Length = 0;

            // Stops any timer from an earlier open by its string name, which matches the string
            // form of StartCoroutine below. This keeps at most one countdown running.
            StopCoroutine("TickUpdate");

            // With a full ticket count there is nothing to count down, so "MAX" is shown and no
            // timer is started.
            if( Singleton<AccountInfo>.instance.Account.Relic_TicketCount >= Singleton<AccountInfo>.instance.Account.Relic_TicketMax ) {
                LbCountTimer.text = "MAX";
            }
            else {
                StartCoroutine("TickUpdate");
            }

            // During the tutorial, opening this screen reports a tutorial sub-step to the server.
            // The tutorial advances only when that request succeeds.
            if( PopupUI_Tutorial2.bStartingNow ) {
                WebProtocol_TutorialUpdate TutorialPtc = (WebProtocol_TutorialUpdate)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TutorialUpdate));
                TutorialPtc.SubStep = (int)Defines.TutorialSubStep.UPDATE_INSERT_GOLD;
                TutorialPtc.Request(AckTutorial, AckTutorial);
            }
        }
    }

    void AckTutorial(int iErrorCode) {
        if( iErrorCode == (int)Defines.ServerReturnCode.Success ) {
            Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
        }
    }

    //HeroSkillUI 열기
    public void OpenHeroList() {
        // Set before the push because the stack calls SetActiveHeroList asynchronously with the
        // show or hide flag.
        bOpenHeroView = true;

        MainCtrl.screenChanger.PushUItack(SetActiveHeroList, ScreenChanger.ECurrentUIState.AntiqueHeroSkill);
    }

    /// <summary>
    /// Stack callback for the hero panel. True rebuilds the hero list and selects the first entry;
    /// false only hides the panel and clears bOpenHeroView.
    /// </summary>
    void SetActiveHeroList(bool b) {
        PnMakeSkill.SetActive(b);
        if( b ) {
            // Returns the pooled buttons to hidden and resets ActiveHeroItem and SelectedHero
            // before refilling.
            ClearHeroItemInfo();

            List<HeroInfo> listHeroes = new List<HeroInfo>();
            foreach( KeyValuePair<string, HeroInfo> kvp in Singleton<AccountInfo>.instance.heroes ) {
                // Only heroes above grade G3, at level 30 or higher and not flagged IsOnlyEnchant
                // are listed. All others are skipped.
                if( kvp.Value.Grade <= (int)Defines.HeroGrade.G3 || kvp.Value.Level < 30
                    || kvp.Value.IsOnlyEnchant == true ) {
                    continue;
                }
                listHeroes.Add(kvp.Value);
            }
            listHeroes.Sort(HeroSortDelegate);

            // Grows the pool to at least the number of listed heroes, so the indexing below stays
            // in range.
            PrecacheHeroList(listHeroes.Count);
            for( int i = 0; i < listHeroes.Count; ++i ) {
                if( listHeroes.Count <= i ) {
                    break;
                }
                ListHeroes[i].gameObject.SetActive(true);
                ListHeroes[i].SetHeroInfo(listHeroes[i]);
                ActiveHeroItem++;
            }

            listHeroes.Clear();

            // Asks the table to lay out the newly shown buttons again.
            HeroTable.repositionNow = true;
            if( 0 < ActiveHeroItem ) {
                // Auto-selects the first sorted hero. SelectedHero was cleared just before, so the
                // duplicate-click guard in OnClick_HeroItem does not block this call.
                OnClick_HeroItem(ListHeroes[0].gameObject);
            }
            else {
                SelectedHeroInfo = null;
                // With no eligible hero, a null selection makes AckHeroSelect hide the hero, skill
                // list and max-skill widgets.
                AckHeroSelect((int)Defines.ServerReturnCode.Success);
            }
        }
        else {
            bOpenHeroView = false;
        }
    }

    /// <summary>
    /// Called by the pooled buttons, which are wired to this method by name in PrecacheHeroList. It
    /// marks exactly one active button as selected and takes its hero info.
    /// </summary>
    public void OnClick_HeroItem(GameObject Clicked) {
        if( bLockClickHero || Clicked == null || SelectedHero == Clicked ) {
            return;
        }
        bLockClickHero = true;

        SelectedHero = Clicked;
        for( int i = 0; i < ActiveHeroItem; ++i ) {
            if( ListHeroes[i].gameObject == Clicked ) {
                ListHeroes[i].SelectItem(true);
                SelectedHeroInfo = ListHeroes[i].GetHeroInfo();
            }
            else {
                ListHeroes[i].SelectItem(false);
            }
        }

        // If no active button matched, SelectedHeroInfo keeps its earlier value. In that case only
        // the lock is released.
        if( SelectedHeroInfo != null ) {
            AckHeroSelect((int)Defines.ServerReturnCode.Success);
        }
        else {
            bLockClickHero = false;
        }
    }

    /// <summary>
    /// Applies the selection to the top widget and the skill list. The error code is only compared
    /// with Success, and both callers pass Success.
    /// </summary>
    void AckHeroSelect(int iErrorCode) {
        CurrentSkill = null;
        if( iErrorCode == (int)Defines.ServerReturnCode.Success ) {
            if( SelectedHeroInfo != null ) {
                SelectHeroGO.SetActive(true);
                SelectHeroItem.SetHeroInfo(SelectedHeroInfo);

                // The hero's current tree skill is looked up both as a skill resource and as a
                // tier in that hero's tree.
                int HeroSkillIndex = (int)SelectedHeroInfo.TreeSkillIndex;
                CurrentSkill = ResouceManager.instance.GetResSkill(HeroSkillIndex);
                if( CurrentSkill != null ) {
                    int HeroSkillTreeLevel = ResouceManager.instance.GetSkillTreeLevel(SelectedHeroInfo.ResID, HeroSkillIndex);
                    sb.AppendFormat("{0}\n[FFF8CA]{1}", CurrentSkill.Name, CurrentSkill.Desc);
                    LbHeroSkillDesc.text = sb.ToString();
                    sb.Length = 0;

                    // Lists the tier after the current one. A hero at tier 2 sees the tier-3
                    // choices.
                    SetSkillTreeInfo(HeroSkillTreeLevel + 1);
                }
                else {
                    LbHeroSkillDesc.text = Localization.Get("NoneText");

                    // A hero whose tree skill has no resource is treated as having no tier yet, so
                    // tier 1 is listed.
                    SetSkillTreeInfo(1);
                }
            }
            else {
                LbHeroSkillDesc.text = Localization.Get("NoneText");

                SelectHeroGO.SetActive(false);
                SkillListParent.SetActive(false);
                MaxSkill.SetActive(false);
            }
        }
        // The lock is released on every path, including non-success codes.
        bLockClickHero = false;
    }

    /// <summary>
    /// Adds only the missing items; for example, 5 wanted with 3 pooled creates 2. The pool is
    /// never shrunk, and new items start hidden and unselected.
    /// </summary>
    void PrecacheHeroList(int Count) {
        int PrecacheCount = Mathf.Max(0, Count - ListHeroes.Count);
        for( int i = 0; i < PrecacheCount; ++i ) {
            GameObject CloneGO = Instantiate(Resources.Load("Prefabs/UI/HeroItemButton"), Vector3.zero, Quaternion.identity) as GameObject;
            Transform CloneTr = CloneGO.transform;
            CloneTr.parent = HeroTable.transform;
            CloneTr.localPosition = Vector3.zero;
            CloneTr.localRotation = Quaternion.identity;
            CloneTr.localScale = Vector3.one;

            HeroItem InfoItem = CloneGO.GetComponent<HeroItem>();
            InfoItem.target = this.gameObject;
            // Each item calls back by method name into this component's OnClick_HeroItem.
            InfoItem.FunctionName = "OnClick_HeroItem";
            InfoItem.SelectItem(false);
            ListHeroes.Add(InfoItem);
            CloneGO.SetActive(false);
        }
    }

    /// <summary>
    /// Only the active items need resetting, because the items past ActiveHeroItem are already
    /// hidden.
    /// </summary>
    void ClearHeroItemInfo() {
        for( int i = 0; i < ActiveHeroItem; ++i ) {
            ListHeroes[i].SelectItem(false);
            ListHeroes[i].gameObject.SetActive(false);
        }
        ActiveHeroItem = 0;
        SelectedHero = null;
    }

    /// <summary>
    /// Negative values sort h1 first. Order: the shared hero, then heroes found in a deck by deck
    /// number, then grade, transcend, level and enchant (higher first), and finally hero name
    /// ascending.
    /// </summary>
    int HeroSortDelegate(HeroInfo h1, HeroInfo h2) {
        if( h1.UID == h2.UID ) {
            return 0;
        }

        if( h1.UID == Singleton<AccountInfo>.instance.Account.SharedHeroUID ) {
            return -1;
        }
        if( h2.UID == Singleton<AccountInfo>.instance.Account.SharedHeroUID ) {
            return 1;
        }

        int h1DeckNum = Singleton<AccountInfo>.instance.IsExistHeroInDeck(h1.UID);
        int h2DeckNum = Singleton<AccountInfo>.instance.IsExistHeroInDeck(h2.UID);
        // A non-negative value from IsExistHeroInDeck counts as being in a deck. A deck hero
        // always sorts before a hero that is in no deck.
        if( 0 <= h1DeckNum || 0 <= h2DeckNum ) {
            if( h2DeckNum < 0 ) {
                return -1;
            }
            if( h1DeckNum < 0 ) {
                return 1;
            }

            if( h1DeckNum > h2DeckNum ) {
                return 1;
            }
            else if( h1DeckNum < h2DeckNum ) {
                return -1;
            }
            else {
                // For heroes in the same deck, the two-argument overload supplies a further
                // number. The smaller one sorts first.
                h1DeckNum = Singleton<AccountInfo>.instance.IsExistHeroInDeck(h1DeckNum, h1.UID);
                h2DeckNum = Singleton<AccountInfo>.instance.IsExistHeroInDeck(h2DeckNum, h2.UID);

                if( h1DeckNum > h2DeckNum ) {
                    return 1;
                }
                return -1;
            }
        }

        if( h1.Grade > h2.Grade ) {
            return -1;
        }
        else if( h1.Grade < h2.Grade ) {
            return 1;
        }

        if( h1.Transcend > h2.Transcend ) {
            return -1;
        }
        else if( h1.Transcend < h2.Transcend ) {
            return 1;
        }

        if( h1.Level > h2.Level ) {
            return -1;
        }
        else if( h1.Level < h2.Level ) {
            return 1;
        }

        if( h1.Enchant > h2.Enchant ) {
            return -1;
        }
        else if( h1.Enchant < h2.Enchant ) {
            return 1;
        }

        // Last tie-breaker: an ordinal-free string.Compare of the display names, each built for
        // that hero's transcend level.
        ResCreature R1 = ResouceManager.instance.GetRes(h1.ResID);
        ResCreature R2 = ResouceManager.instance.GetRes(h2.ResID);
        return string.Compare(R1.GetHeroName(h1.Transcend), R2.GetHeroName(h2.Transcend));
    }

    /// <summary>
    /// Works like PrecacheHeroList but for skill items under SkillGrid. Each new item gets a back
    /// reference through InitUI(this).
    /// </summary>
    void PrecacheSkillList(int Count) {
        int PrecacheCount = Mathf.Max(0, Count - ListSkills.Count);
        for( int i = 0; i < PrecacheCount; ++i ) {
            GameObject CloneGO = Instantiate(Resources.Load("Prefabs/UI/UIAntiqueSkillItem"), Vector3.zero, Quaternion.identity) as GameObject;
            Transform CloneTr = CloneGO.transform;
            CloneTr.parent = SkillGrid.transform;
            CloneTr.localPosition = Vector3.zero;
            CloneTr.localRotation = Quaternion.identity;
            CloneTr.localScale = Vector3.one;

            UIAntiqueSkillItem SkillItem = CloneGO.GetComponent<UIAntiqueSkillItem>();
            SkillItem.InitUI(this);

            ListSkills.Add(SkillItem);
            CloneGO.SetActive(false);
        }
    }

    void ClearSkillItemInfo() {
        for( int i = 0; i < ActiveSkillItem; ++i ) {
            ListSkills[i].gameObject.SetActive(false);
        }
        ActiveSkillItem = 0;
    }

    /// <summary>
    /// Shows up to five skills of the given tier for the selected hero. It needs SelectedHeroInfo
    /// to be non-null. When no tier resource exists, the hero has reached the top of the tree and
    /// the max marker is shown instead.
    /// </summary>
    void SetSkillTreeInfo(int InShowSkillLevel) {
        ClearSkillItemInfo();
        // A tier has five skill slots, so five pooled items always cover the loop below.
        PrecacheSkillList(5);

        iShowSkillLevel = InShowSkillLevel;
        ResSkillTree Res = ResouceManager.instance.GetResSkillTree(SelectedHeroInfo.ResID, iShowSkillLevel);
        if( Res != null ) {
            MaxSkill.SetActive(false);
            SkillListParent.SetActive(true);

            ResSkill[] ResSkillsArr = new ResSkill[5];
            ResSkillsArr[0] = ResouceManager.instance.GetResSkill(Res.SkillIndex01);
            ResSkillsArr[1] = ResouceManager.instance.GetResSkill(Res.SkillIndex02);
            ResSkillsArr[2] = ResouceManager.instance.GetResSkill(Res.SkillIndex03);
            ResSkillsArr[3] = ResouceManager.instance.GetResSkill(Res.SkillIndex04);
            ResSkillsArr[4] = ResouceManager.instance.GetResSkill(Res.SkillIndex05);

            for( int i = 0; i < ResSkillsArr.Length; ++i ) {
                // Empty slots are skipped, so the visible items stay packed at the front of the
                // pool. For example, slots 1, 3 and 5 fill items 0, 1 and 2.
                if( ResSkillsArr[i] != null ) {
                    ListSkills[ActiveSkillItem].gameObject.SetActive(true);
                    ListSkills[ActiveSkillItem].SetData(ResSkillsArr[i], SelectedHeroInfo.UID);
                    ActiveSkillItem++;
                }
            }
        }
        else {
            SkillListParent.SetActive(false);
            MaxSkill.SetActive(true);
        }

        SkillGrid.repositionNow = true;
        // Scrolls the list back to its start after a refill.
        PnSkill.ResetPosition();
    }
    #region 페이지 버튼
    public void OnClickRight() {
        if( bSlideAnim ) {
            return;
        }
        WebProtocol_AntiqueStart S = (WebProtocol_AntiqueStart)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AntiqueStart));

        // Zero-based index of the first map on the next page. From page 2 it would be 21, which is
        // past the last map, so the click is ignored.
        int NextStartIndex = (CurrentPage + 1) * PAGE_MAP_NUM;
        if( NextStartIndex >= ALL_MAP_NUM ) {
            return;
        }

        // The next page is also refused when its first map has no resource.
        ResMap M = ResouceManager.instance.GetResMap(START_MAP_INDEX + NextStartIndex);
        if( M == null ) {
            return;
        }

        // The page counter changes before the slide starts. bSlideAnim rejects further clicks
        // until the slide ends.
        CurrentPage += 1;
        bSlideAnim = true;
        StartCoroutine(AnimateUpdatePageInfo(NextStartIndex, true));
    }

    public void OnClickLeft() {
        if( bSlideAnim ) {
            return;
        }
        // Page 0 gives -7, so the click does nothing on the first page.
        int OldStartIndex = (CurrentPage - 1) * PAGE_MAP_NUM;
        if( OldStartIndex < 0 ) {
            return;
        }

        ResMap M = ResouceManager.instance.GetResMap(START_MAP_INDEX + OldStartIndex);
        if( M == null ) {
            return;
        }

        CurrentPage -= 1;
        bSlideAnim = true;
        StartCoroutine(AnimateUpdatePageInfo(OldStartIndex, false));
    }

    /// <summary>
    /// Resets the two-view layout without animation. View 0 shows the page at x = 0, and view 1 is
    /// parked at x = 800 and becomes the target of the next slide.
    /// </summary>
    public void InitPageInfo(int FirstIndex) {
        bNextViewFlag = 0;
        View[bNextViewFlag].SetMapInfo(FirstIndex, FirstIndex + PAGE_MAP_NUM, TrViewParent.transform.localScale.y);
        View[bNextViewFlag].transform.localPosition = Vector3.zero;
        bNextViewFlag = (bNextViewFlag + 1) % 2;

        // OldViewNode
        Vector3 tmpVector = Vector3.zero;
        tmpVector.x += 800.0f;
        View[bNextViewFlag].transform.localPosition = tmpVector;
    }

    /// <summary>
    /// Slides the waiting view in from one side while the visible view moves the other way. The two
    /// then swap roles through bNextViewFlag.
    /// </summary>
    IEnumerator AnimateUpdatePageInfo(int FirstMapIndex, bool bRight) {
        int NextViewIdx = bNextViewFlag;

        // After the toggle, bNextViewFlag points at the view that is now leaving. That view
        // becomes the target of the following slide.
        bNextViewFlag = (bNextViewFlag + 1) % 2;
        int OldViewIdx = bNextViewFlag;

        float fOldViewPosX = 0, fNextViewPosX = 0.0f;
        float fDelta = 0.0f;
        // Going right, the new page starts at +800 and both views move left. Going left, it starts
        // at -800 and both move right.
        if( bRight ) {
            fNextViewPosX = 800.0f;
            fDelta = -0.01f;
        }
        else {
            fNextViewPosX = -800.0f;
            fDelta = 0.01f;
        }

        Vector3 tmpNextViewPos = Vector3.zero;
        Vector3 tmpOldViewPos = Vector3.zero;
        tmpNextViewPos.x = fNextViewPosX;
        tmpOldViewPos.x = fOldViewPosX;

        //NextViewNode
        View[NextViewIdx].SetMapInfo(FirstMapIndex, FirstMapIndex + PAGE_MAP_NUM, TrViewParent.transform.localScale.y);

        View[NextViewIdx].transform.localPosition = tmpNextViewPos;

        while( true ) {
            // The step doubles every tick until its size reaches 150. From 0.01 it passes 0.02,
            // 0.04 and so on up to 163.84 after 14 doublings, and then stays there.
            if( Mathf.Abs(fDelta) < 150f ) {
                fDelta += fDelta;
            }

            fNextViewPosX = fNextViewPosX + fDelta;
            tmpNextViewPos.x = fNextViewPosX;
            fOldViewPosX = fOldViewPosX + fDelta;
            tmpOldViewPos.x = fOldViewPosX;

            // With that growth the incoming view covers 800 units in about 17 ticks (327.66 after
            // 14 ticks, then 163.84 per tick). It then snaps to 0 and the outgoing view is parked
            // at +800.
            if( (bRight && tmpNextViewPos.x <= 0) || (bRight == false && tmpNextViewPos.x >= 0) ) {
                View[NextViewIdx].transform.localPosition = Vector3.zero;

                tmpOldViewPos.x = 800f;
                View[OldViewIdx].transform.localPosition = tmpOldViewPos;

                bSlideAnim = false;
                yield break;
            }

            View[NextViewIdx].transform.localPosition = tmpNextViewPos;
            View[OldViewIdx].transform.localPosition = tmpOldViewPos;

            // Steps about every 0.03 s instead of every frame, so the slide takes roughly half a
            // second.
            yield return new WaitForSeconds(.03f);
        }
    }
    #endregion
    /// <summary>
    /// Counts down to the next ticket and increments the local ticket count when the time is up. It
    /// stops at the maximum, when the account is gone or when the screen is hidden.
    /// </summary>
    IEnumerator TickUpdate() {
        // Uses its own builder so that the shared sb is left alone.
        StringBuilder TimerSb = new StringBuilder();

        // 40 * 60 = 2400 seconds, so one ticket takes 40 minutes.
        int TicketNeededTime = 40 * 60;
        float fFillTimeSeconds = TicketNeededTime;
        // The first target subtracts the time already passed since the server update. With 600
        // seconds passed, the label starts at 30:00.
        DateTime NextCountingTime = Singleton<AccountInfo>.instance.serverTime.AddSeconds(fFillTimeSeconds - Singleton<AccountInfo>.instance.Account.Relic_PassedTimeAfterUpdated);

        while( true ) {
            if( Singleton<AccountInfo>.instance.Account == null || !gameObject.activeSelf ) {
                yield break;
            }

            TimeSpan ts = NextCountingTime.Subtract(Singleton<AccountInfo>.instance.serverTime);

            if( ts <= TimeSpan.Zero ) {
                Singleton<AccountInfo>.instance.Account.Relic_TicketCount += 1;

                TimerSb.AppendFormat("{0:D2}/{1:D2}", Singleton<AccountInfo>.instance.Account.Relic_TicketCount, Singleton<AccountInfo>.instance.Account.Relic_TicketMax);
                LbTicketCount.text = TimerSb.ToString();
                TimerSb.Length = 0;

                if( Singleton<AccountInfo>.instance.Account.Relic_TicketCount >= Singleton<AccountInfo>.instance.Account.Relic_TicketMax ) {
                    LbCountTimer.text = "MAX";
                    yield break;
                }
                else {
                    // Later tickets start a full 2400-second interval from the current server
                    // time.
                    NextCountingTime = Singleton<AccountInfo>.instance.serverTime.AddSeconds(fFillTimeSeconds);
                }
            }

            // Only the Minutes and Seconds parts of the span are shown, which suits an interval
            // under an hour.
            TimerSb.AppendFormat("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
            LbCountTimer.text = TimerSb.ToString();
            TimerSb.Length = 0;

            yield return new WaitForSeconds(.2f);
        }
    }
    /// <summary>
    /// Result screen for a successful unlock. It shows the old skill (CurrentSkill before refresh)
    /// against the new one, then reloads CurrentSkill from the hero's tree skill index and moves
    /// the list up one tier.
    /// </summary>
    public void OnSuccessSkillOpen(ResSkill OpenSkill) {
        string OldDescStr;
        // This must run before CurrentSkill is replaced below, otherwise both sides would show the
        // new skill.
        if( CurrentSkill == null ) {
            OldDescStr = Localization.Get("NoneText");
        }
        else {
            sb.AppendFormat("[FFFF00]{0}\n[FFF8CA]{1}", CurrentSkill.Name, CurrentSkill.Desc);
            OldDescStr = sb.ToString();
            sb.Length = 0;
        }
        LbOldSkillDesc.text = OldDescStr;

        sb.AppendFormat("[FFFF00]{0}\n[FFF8CA]{1}", OpenSkill.Name, OpenSkill.Desc);
        LbNewSkillDesc.text = sb.ToString();
        sb.Length = 0;

        sb.Append("[00FF00]");
        sb.Append(Localization.Get("OpenSkillSuccessDesc"));
        LbDescription.text = sb.ToString();
        sb.Length = 0;
        LbTitle.text = Localization.Get("OpenSkillSuccess");

        Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_enchantsuccess");
        Singleton<UIEffectManager>.instance.PlayLight();

        SkillOpenUI.SetActive(true);

        SelectHeroItem.SetHeroInfo(SelectedHeroInfo);

        int HeroSkillIndex = (int)SelectedHeroInfo.TreeSkillIndex;
        CurrentSkill = ResouceManager.instance.GetResSkill(HeroSkillIndex);
        if( CurrentSkill != null ) {
            sb.AppendFormat("{0}\n[FFF8CA]{1}", CurrentSkill.Name, CurrentSkill.Desc);
            LbHeroSkillDesc.text = sb.ToString();
            sb.Length = 0;
            // The list advances only if the hero's new tree skill resolves. Otherwise the label
            // and list keep their earlier state.
            SetSkillTreeInfo(iShowSkillLevel + 1);
        }
    }
    /// <summary>
    /// Result screen for a failed unlock. It shows the skill points saved in OldSkillPoint next to
    /// the hero's current TreeSkillPoint.
    /// </summary>
    public void OnFailedSkillOpen() {
        sb.Append(Localization.Get("EnchantPoint"));
        // Points are stored in hundredths of a percent, so 1250 shows as 12.5%.
        sb.AppendFormat("\n[FFFFFF]{0:F1}%", OldSkillPoint / 100f);
        LbOldSkillDesc.text = sb.ToString();
        sb.Length = 0;

        sb.Append(Localization.Get("EnchantPoint"));
        sb.AppendFormat("\n[00FF00]{0:F1}%", SelectedHeroInfo.TreeSkillPoint / 100f);
        LbNewSkillDesc.text = sb.ToString();
        sb.Length = 0;

        sb.Append("[FF0000]");
        sb.Append(Localization.Get("OpenSkillFailDesc"));
        LbDescription.text = sb.ToString();
        sb.Length = 0;
        LbTitle.text = Localization.Get("OpenSkillFail");

        Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_enchantfail");
        SkillOpenUI.SetActive(true);
    }
    public void OnConfirmSkillOpen() {
        SkillOpenUI.SetActive(false);
    }

    /// <summary>
    /// Fills and opens the cost popup for unlocking at tier iShowSkillLevel and the hero's grade.
    /// If no price row exists, nothing opens and the previous callback is kept.
    /// </summary>
    public void OnOpenSkillPopup(ResultDelegate result, string SkillName) {
        ResSkillPrice ResPrice = ResouceManager.instance.GetSkillEnchantPrice((int)SelectedHeroInfo.Grade, iShowSkillLevel);
        if( ResPrice == null ) {
            return;
        }

        EnchantResultDele = result;

        sb.AppendFormat(Localization.Get("AntiqueOpenSkillDesc"), SkillName);
        LbSkillPopupDesc.text = sb.ToString();
        sb.Length = 0;
        sb.AppendFormat(Localization.Get("SkillPowderCost"), ResPrice.PowderPrice);
        LbPowderCost.text = sb.ToString();
        sb.Length = 0;
        sb.AppendFormat(Localization.Get("SkillRelicCost"), ResPrice.RelicPrice);
        LbRelicCost.text = sb.ToString();
        sb.Length = 0;
        // EnchantRate is scaled by 100 like the skill points, so 3500 is passed to the format as
        // 35.
        sb.AppendFormat(Localization.Get("SkillEnchantRate"), ResPrice.EnchantRate / 100f);
        LbEnchantRate.text = sb.ToString();
        sb.Length = 0;
        sb.AppendFormat(Localization.Get("SkillBonusRate"), SelectedHeroInfo.TreeSkillPoint / 100f);
        LbBonusRate.text = sb.ToString();
        sb.Length = 0;

        PnSkillEnchantBox.SetActive(true);
    }
    public void OnCloseSkillPopup() {
        PnSkillEnchantBox.SetActive(false);
    }
    /// <summary>
    /// Checks both currencies against the price row before starting. A shortage shows an error box
    /// and leaves the popup open.
    /// </summary>
    public void OnConfirmSkillEnchant() {
        if( bEffecting ) {
            return;
        }

        ResSkillPrice ResPrice = ResouceManager.instance.GetSkillEnchantPrice((int)SelectedHeroInfo.Grade, iShowSkillLevel);
        if( ResPrice == null ) {
            return;
        }

        if( Singleton<AccountInfo>.instance.Account.Relic_MagicMeal_Num < ResPrice.PowderPrice ) {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both,
                Localization.Get("ErrorLowPowder"), null, null,
                null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        if( Singleton<AccountInfo>.instance.Account.Relic_Ancient_Num < ResPrice.RelicPrice ) {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both,
                Localization.Get("ErrorLowRelic"), null, null,
                null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        // All buttons are disabled until EffectResult turns them back on, so the animation cannot
        // be interrupted by input.
        UIButton.DisableAll = true;
        bEffecting = true;
        // Saved before the unlock so that the failure screen can show the change in points.
        OldSkillPoint = SelectedHeroInfo.TreeSkillPoint;
        StartCoroutine(MixMaterial(Vector3.zero));
    }

    /// <summary>
    /// Over MaxTime (1 s), rotates both cost icons while shrinking them from full size to zero and
    /// moving them toward vTo. It then restores their positions and starts the result effect.
    /// </summary>
    IEnumerator MixMaterial(Vector3 vTo) {
        float MaxTime = 1.0f;
        float StartTime = Time.time;

        Vector3[] vFrom = new Vector3[2];
        for( int i = 0; i < Consumes.Length; ++i ) {
            vFrom[i] = Consumes[i].transform.localPosition;
        }

        Vector3 ScaleFrom = Vector3.one;
        Vector3 ScaleTo = Vector3.zero;

        while( true ) {
            float t = Time.time - StartTime;

            if( MaxTime < t ) {
                Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_disassemble");

                MoveMaterialResult(true);
                for( int i = 0; i < Consumes.Length; ++i ) {
                    // Only positions are restored here. Scale and rotation stay collapsed until
                    // EffectResult resets them, so the icons remain invisible while the effect
                    // plays.
                    Consumes[i].transform.localPosition = vFrom[i];
                }
                yield break;
            }
            for( int i = 0; i < Consumes.Length; ++i ) {
                Consumes[i].transform.RotateAround(transform.forward, 0.2f);
                // t / MaxTime runs from 0 to 1, so half a second in, each icon is at half scale
                // and halfway to vTo.
                Consumes[i].transform.localScale = Vector3.Lerp(ScaleFrom, ScaleTo, t / MaxTime);
                Consumes[i].transform.localPosition = Vector3.Lerp(vFrom[i], vTo, t / MaxTime);
            }

            yield return new WaitForSeconds(0.03f);
        }
    }

    /// <summary>
    /// A false result does nothing, which leaves the buttons disabled and bEffecting set.
    /// </summary>
    private void MoveMaterialResult(bool bResult) {
        if( bResult == false ) {
            return;
        }

        // Plays effect 7016 under the cost background for 2.5 s and calls EffectResult when it
        // ends.
        Singleton<UIEffectManager>.instance.PlayParentCallBack(7016, EffectParent, 2.5f, EffectResult);
    }

    /// <summary>
    /// Final step of the unlock sequence. It restores the icons and input, closes the popup and
    /// hands true to the delegate stored by OnOpenSkillPopup, which must therefore be set.
    /// </summary>
    private void EffectResult(bool bResult) {
        if( bResult == false ) {
            return;
        }

        for( int i = 0; i < Consumes.Length; ++i ) {
            Consumes[i].transform.localScale = Vector3.one;
            Consumes[i].transform.localRotation = Quaternion.identity;
        }

        UIButton.DisableAll = false;
        bEffecting = false;

        PnSkillEnchantBox.SetActive(false);
        EnchantResultDele(true);
    }

    public void OnClickOpenShopUI() {
        // Does nothing if the shop is already on top of the UI stack, so the shop is not pushed
        // twice.
        if( (ScreenChanger.ECurrentUIState.Shop == ScreenChanger.StackFunc.Peek().state) ) {
            return;
        }

        Transform UICameraTr = GameObject.Find("UICamera").transform;
        ShopUI SUI = UICameraTr.transform.FindChild("ShopUI").GetComponent<ShopUI>();
        if( SUI != null ) {
            //Gem tab
            SUI.SetInitTabNum(2, 1.0f);
            MainCtrl.OnClickShopUI();
        }
    }

    public void OnClickBuyRelicTicket() {
        if( (ScreenChanger.ECurrentUIState.Shop == ScreenChanger.StackFunc.Peek().state) ) {
            return;
        }

        Transform UICameraTr = GameObject.Find("UICamera").transform;
        ShopUI SUI = UICameraTr.transform.FindChild("ShopUI").GetComponent<ShopUI>();
        if( SUI != null ) {
            //Event tab
            SUI.SetInitTabNum(0, 0);
            MainCtrl.OnClickShopUI();
        }
    }

    /// <summary>
    /// Rollback needs at least 200 gems, which the account stores as a string and parses here. It
    /// then confirms the step back from the current tier-5 skill to the matching tier-4 skill.
    /// </summary>
    public void OnClickRollbackSkill() {
        if( int.Parse(Singleton<AccountInfo>.instance.Account.Gem) < 200 ) {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                Localization.Get("ErrorLowJewel2"), null, null,
                null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        }

        // Tier 5 is fixed here, so the lookup finds the same slot one tier lower. If the current
        // skill is not in tier 5, the index is 0.
        int PrevSkillIndex = GetPrevTreeSkill(SelectedHeroInfo.ResID, (int)SelectedHeroInfo.TreeSkillIndex, 5);
        ResSkill ResRollback = ResouceManager.instance.GetResSkill(PrevSkillIndex);
        if( ResRollback == null ) {
            return;
        }
        // Uses CurrentSkill, so a hero must already be selected with a resolved tree skill.
        sb.AppendFormat(Localization.Get("RollbackPopupDesc"), CurrentSkill.Name, ResRollback.Name);

        string RollbackExplanation = sb.ToString();

        sb.Length = 0;

        // The popup's confirm button calls RollbackSkill. Cancel only closes the popup.
        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both,
                RollbackExplanation, RollbackSkill, null,
                Localization.Get("RollbackSkill"), Localization.Get("Cancel"), TextAlignment.Center, "Sound_Ui_lobby_button_click");
    }

    /// <summary>
    /// Sends the rollback request for the selected hero only when the player confirmed.
    /// </summary>
    void RollbackSkill(bool bResult) {
        if( bResult ) {
            WebProtocol_AntiqueRollbackSkill RollbackPtc = (WebProtocol_AntiqueRollbackSkill)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AntiqueRollbackSkill));
            if( RollbackPtc != null ) {
                RollbackPtc.hInfo = SelectedHeroInfo;
                RollbackPtc.Request(AckRollbackSkill, AckRollbackSkill);
            }
        }
    }

    void AckRollbackSkill(int iErrorCode) {
        if( iErrorCode == (int)Defines.ServerReturnCode.Success ) {
            WebProtocol_AntiqueRollbackSkill RollbackPtc = (WebProtocol_AntiqueRollbackSkill)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AntiqueRollbackSkill));
            // The skill index the hero was rolled back to is read from the protocol object after
            // the reply.
            SetRollbackSkillPopup(RollbackPtc.SkillIndex);
        }
    }

    /// <summary>
    /// Rollback result screen. It shows the old skill in red against the returned one, then reloads
    /// the hero's current tree skill and moves the list down one tier.
    /// </summary>
    void SetRollbackSkillPopup(int SkillIndex) {
        string OldDescStr;
        // Like the success screen, this reads CurrentSkill before the reload below.
        if( CurrentSkill == null ) {
            OldDescStr = Localization.Get("NoneText");
        }
        else {
            sb.AppendFormat("[FF0000]{0}\n[FFF8CA]{1}", CurrentSkill.Name, CurrentSkill.Desc);
            OldDescStr = sb.ToString();
            sb.Length = 0;
        }
        LbOldSkillDesc.text = OldDescStr;

        ResSkill RollbackSkill = ResouceManager.instance.GetResSkill(SkillIndex);
        if( RollbackSkill != null ) {
            sb.AppendFormat("[FFFF00]{0}\n[FFF8CA]{1}", RollbackSkill.Name, RollbackSkill.Desc);
            LbNewSkillDesc.text = sb.ToString();
            sb.Length = 0;
        }

        sb.Append("[00FF00]");
        sb.Append(Localization.Get("SuccessRollbackSkill"));
        LbDescription.text = sb.ToString();
        sb.Length = 0;
        LbTitle.text = Localization.Get("RollbackSkill");

        Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_enchantsuccess");
        Singleton<UIEffectManager>.instance.PlayLight();

        SkillOpenUI.SetActive(true);

        SelectHeroItem.SetHeroInfo(SelectedHeroInfo);

        RollbackSkill = ResouceManager.instance.GetResSkill((int)SelectedHeroInfo.TreeSkillIndex);
        if( RollbackSkill != null ) {
            sb.AppendFormat("{0}\n[FFF8CA]{1}", RollbackSkill.Name, RollbackSkill.Desc);
            LbHeroSkillDesc.text = sb.ToString();
            sb.Length = 0;
            // The shown tier drops by one to match the lower skill. This happens only when the
            // hero's updated tree skill resolves to a resource.
            SetSkillTreeInfo(iShowSkillLevel - 1);
        }
    }

    /// <summary>
    /// Finds which of the five slots in tier SkillLevel holds CurSkillIndex and returns the skill
    /// in the same slot of tier SkillLevel - 1. For example, a match on SkillIndex03 of tier 5
    /// returns SkillIndex03 of tier 4.
    /// </summary>
    public int GetPrevTreeSkill(int HeroIndex, int CurSkillIndex, int SkillLevel) {
        int SkillIndex = 0;
        ResSkillTree Res = ResouceManager.instance.GetResSkillTree(HeroIndex, SkillLevel);
        if( Res != null ) {
            if( CurSkillIndex == Res.SkillIndex01 ) {
                SkillIndex = 1;
            }
            else if( CurSkillIndex == Res.SkillIndex02 ) {
                SkillIndex = 2;
            }
            else if( CurSkillIndex == Res.SkillIndex03 ) {
                SkillIndex = 3;
            }
            else if( CurSkillIndex == Res.SkillIndex04 ) {
                SkillIndex = 4;
            }
            else if( CurSkillIndex == Res.SkillIndex05 ) {
                SkillIndex = 5;
            }
        }

        // If no slot matched, SkillIndex is still 0 and the switch below falls through. The same
        // happens if the lower tier is missing, so the method returns 0.
        --SkillLevel;
        Res = ResouceManager.instance.GetResSkillTree(HeroIndex, SkillLevel);
        if( Res != null ) {
            switch( SkillIndex ) {
                case 1:
                    return Res.SkillIndex01;
                case 2:
                    return Res.SkillIndex02;
                case 3:
                    return Res.SkillIndex03;
                case 4:
                    return Res.SkillIndex04;
                case 5:
                    return Res.SkillIndex05;
            }
        }

        return 0;
    }
}
