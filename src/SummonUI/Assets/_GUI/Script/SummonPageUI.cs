/*
 * Runs the hero summon page: the player picks a hero grade from 3 to 6, puts four kinds of summon
 * stones on a class graph, and sends a summon request once the placed total matches the grade's
 * requirement. InitUI sorts qualifying creatures by grade and counts them per class. Each grade
 * button resets placed stones from the account and opens a paged hero list whose odds follow each
 * class's share of stones. Held plus/minus buttons move stones by ten through a repeating
 * coroutine, and a confirmed request plays two chained effects before the result popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SummonPageUI : MainUIParent 
{
    /// <summary>
    /// Creature id shown on the 3D viewer by ResetSummonModel whenever the page returns to its idle
    /// summon model.
    /// </summary>
    private const int           DEFINE_SUMMON_ID            = 19105;
    private const int           DEFAULT_HERO_GRADE          = 3;

    /// <summary>
    /// MinHeroGrade and MaxHeroGrade bound iSelectHeroGrade; subtracting MinHeroGrade (or the
    /// literal 3 used elsewhere) turns a grade number into an index for HeroResList and
    /// HeroGradeInfo.
    /// </summary>
    private const int           MinHeroGrade                = 3;
    private const int           MaxHeroGrade                = 6;

    public bool IsInit 
    {
        get { return bIsInit; }
        set { bIsInit = value; }
    }

    /// <summary>
    /// Pick odds for one class, kept per EBossType in HeroPickInfo. iPickClassHeroPer is the
    /// class's share of the required stones in percent; iPickHeroPer is that share split over the
    /// class's heroes at the selected grade, rounded up. iLastPickHeroPer remembers the last value
    /// the hero list was refreshed with.
    /// </summary>
    class SHeroPickInfo
    {
        public int iLastPickHeroPer = 0;
        public int iPickHeroPer = 0;
        public int iPickClassHeroPer = 0;

        public SHeroPickInfo()
        {

        }

        /// <summary>
        /// Reports whether iPickHeroPer moved since the last call and records the new value, so
        /// callers refresh the hero list only when a shown percentage can differ.
        /// ResetPutInSummonStone sets the last value to -1, so the first check after a reset always
        /// reports a change.
        /// </summary>
        public bool IsRefreshData()
        {
            bool bChange = false;

            if (iLastPickHeroPer != iPickHeroPer)
            {
                iLastPickHeroPer = iPickHeroPer;
                bChange = true;
            }

            return bChange;
        }
    }

    /// <summary>
    /// Number of heroes of one grade in each class, indexed by EBossType; PutInSummonStone divides
    /// a class's percentage by this count to get per-hero odds.
    /// </summary>
    class SHeroGradeInfo
    {
        public int[] iHeroCnt = new int[(int)ResWeeklyDungeonInfo.EBossType.Max];

        public SHeroGradeInfo()
        {

        }
    }

    /// <summary>
    /// Values are array indices (Grade3 is 0), while iSelectHeroGrade holds grade numbers 3 to 6;
    /// only Invalid (-1) is assigned to iSelectHeroGrade directly, to mark that no grade is chosen.
    /// </summary>
    private enum HeroGrade
    {
        Invalid = -1,
        Grade3   = 0,   //3등급
        Grade4,         //4등급
        Grade5,         //5등급
        Grade6,         //6등급
        Max,
    }


    private const int               HeroList_ViewCount          = 4;
    private GameObject              uiCamera                    = null;
    MainLobbyController             MainCtrl                    = null;

    private bool                    bIsInit                     = false;
    private bool                    bIsEffecting                = false;

    /// <summary>
    /// One pick-odds record per class; created in InitUI or InitHeroList and reset on every grade
    /// change or stone reset.
    /// </summary>
    private SHeroPickInfo[]         HeroPickInfo                = new SHeroPickInfo[(int)ResWeeklyDungeonInfo.EBossType.Max];
    private SHeroGradeInfo[]        HeroGradeInfo               = new SHeroGradeInfo[(int)HeroGrade.Max];

    /// <summary>
    /// Selected grade number (3 to 6) or -1 after ResetUI; GetResHeroInfo returns null while it is
    /// outside 3 to 6, which hides every slot in the hero list.
    /// </summary>
    private int                     iSelectHeroGrade            = 0;

    /// <summary>
    /// Stones placed on each class, stored as floats so graph ratios and percentages divide without
    /// integer truncation.
    /// </summary>
    private float[]                 fCurSummonStat              = new float[(int)ResWeeklyDungeonInfo.EBossType.Max];
    /// <summary>
    /// Total stones placed across all classes and the total the selected grade needs; the request
    /// can only be sent when the two are equal.
    /// </summary>
    private float                   fCurSummonStoneCnt          = 0;
    private float                   fMaxSummonStoneCnt          = 0;

    /// <summary>
    /// Stones the account still holds per class after subtracting what is placed; refilled from the
    /// account in ResetPutInSummonStone.
    /// </summary>
    private int[]                   iMySummonStoneCnt           = new int[(int)ResWeeklyDungeonInfo.EBossType.Max];
    private UISummonStoneItem[]     MySummonStone               = new UISummonStoneItem[(int)ResWeeklyDungeonInfo.EBossType.Max];
    private UILabel[]               LbNeedSummonStoneCnt        = new UILabel[(int)HeroGrade.Max];
    private UILabel[]               LbSummonHeroGrade           = new UILabel[(int)HeroGrade.Max];

    /// <summary>
    /// Screen-space vertex of each class on the graph, with y measured from the top for OnGUI
    /// drawing; written by UpdateSummonGraph and read by DrawSummonGraph.
    /// </summary>
    private Vector2[]               vGraphPos                   = new Vector2[(int)ResWeeklyDungeonInfo.EBossType.Max];
    private UILabel[]               LbSummonStatRatio           = new UILabel[(int)ResWeeklyDungeonInfo.EBossType.Max];

    private GameObject              GmSummonPriviewGroup        = null;
    private GameObject              GmSummonGraphGroup          = null;

    private UILabel                 LbSummonRunNeeds            = null;
    private UILabel                 LbSummonRunApply            = null;
    private UILabel                 LbSummonRunTitle            = null;

    /// <summary>
    /// Anchors on the graph background: each class moves from its center anchor toward its outer
    /// anchor as its placed share grows.
    /// </summary>
    private GameObject              GmBottomDummyPos            = null;
    private GameObject              GmTopDummyPos               = null;
    private GameObject              GmLeftDummyPos              = null;
    private GameObject              GmRightDummyPos             = null;
    private GameObject              GmLeftCenterDummyPos        = null;
    private GameObject              GmRightCenterDummyPos       = null;
    private GameObject              GmTopCenterDummyPos         = null;
    private GameObject              GmBottomCenterDummyPos      = null;

    private Transform               TrSummonEffectLoc           = null;
    private GameObject              GmSummonRoomModel           = null;

    private UILabel                 LbHeroPickTitle             = null;
    private UIDraggablePanelEx      PnDragHeroList              = null;

    /// <summary>
    /// Qualifying creatures of each grade, index 0 for grade 3 through 3 for grade 6; the hero list
    /// pages through the selected grade's list.
    /// </summary>
    private List<ResCreature>[]     HeroResList                 = new List<ResCreature>[(int)HeroGrade.Max];

    private GameObject              GmSummonRoomIdleEffect      = null;

    /// <summary>
    /// Finds the camera, lobby controller and every widget by hierarchy path, so renaming any of
    /// these scene objects breaks lookup here. Stone slots 01 to 04 map to Defence, Melee, Ranged
    /// and Heal in that order.
    /// </summary>
    private void Awake()
    {
        uiCamera = GameObject.Find("UICamera").gameObject;
        MainCtrl = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();

        Transform SummonStoneLayer = transform.FindChild("PnSummonMain/SummonList");

        MySummonStone[(int)ResWeeklyDungeonInfo.EBossType.Defence]  = SummonStoneLayer.FindChild("SummonStoneItem01").GetComponent<UISummonStoneItem>();
        MySummonStone[(int)ResWeeklyDungeonInfo.EBossType.Melee]    = SummonStoneLayer.FindChild("SummonStoneItem02").GetComponent<UISummonStoneItem>();
        MySummonStone[(int)ResWeeklyDungeonInfo.EBossType.Ranged]   = SummonStoneLayer.FindChild("SummonStoneItem03").GetComponent<UISummonStoneItem>();
        MySummonStone[(int)ResWeeklyDungeonInfo.EBossType.Heal]     = SummonStoneLayer.FindChild("SummonStoneItem04").GetComponent<UISummonStoneItem>();

        LbNeedSummonStoneCnt[0]         = SummonStoneLayer.FindChild("BT_HeroGrade3/LB_NeedsCount").GetComponent<UILabel>();
        LbNeedSummonStoneCnt[1]         = SummonStoneLayer.FindChild("BT_HeroGrade4/LB_NeedsCount").GetComponent<UILabel>();
        LbNeedSummonStoneCnt[2]         = SummonStoneLayer.FindChild("BT_HeroGrade5/LB_NeedsCount").GetComponent<UILabel>();
        LbNeedSummonStoneCnt[3]         = SummonStoneLayer.FindChild("BT_HeroGrade6/LB_NeedsCount").GetComponent<UILabel>();

        LbSummonHeroGrade[0]    = SummonStoneLayer.FindChild("BT_HeroGrade3/Label").GetComponent<UILabel>();
        LbSummonHeroGrade[1]    = SummonStoneLayer.FindChild("BT_HeroGrade4/Label").GetComponent<UILabel>();
        LbSummonHeroGrade[2]    = SummonStoneLayer.FindChild("BT_HeroGrade5/Label").GetComponent<UILabel>();
        LbSummonHeroGrade[3]    = SummonStoneLayer.FindChild("BT_HeroGrade6/Label").GetComponent<UILabel>();

        Transform SummonRunLayer = transform.FindChild("PnSummonMain/SummonRun");

        LbSummonRunNeeds        = SummonRunLayer.FindChild("LB_SummonNeeds").GetComponent<UILabel>();
        LbSummonRunApply        = SummonRunLayer.FindChild("SummonGraphGroup/LB_SummonApply").GetComponent<UILabel>();
        LbSummonRunTitle        = SummonRunLayer.FindChild("SP_UITitleBG/Label").GetComponent<UILabel>();

        GmSummonPriviewGroup    = SummonRunLayer.FindChild("SummonPreviewGroup").gameObject;
        GmSummonGraphGroup      = SummonRunLayer.FindChild("SummonGraphGroup").gameObject;

        TrSummonEffectLoc       = GmSummonPriviewGroup.transform.FindChild("EffectLoc");

        LbSummonStatRatio[(int)ResWeeklyDungeonInfo.EBossType.Heal]      = GmSummonGraphGroup.transform.FindChild("SP_HealValueBG/Label").GetComponent<UILabel>();
        LbSummonStatRatio[(int)ResWeeklyDungeonInfo.EBossType.Melee]     = GmSummonGraphGroup.transform.FindChild("SP_MeleeValueBG/Label").GetComponent<UILabel>();
        LbSummonStatRatio[(int)ResWeeklyDungeonInfo.EBossType.Ranged]    = GmSummonGraphGroup.transform.FindChild("SP_RangeValueBG/Label").GetComponent<UILabel>();
        LbSummonStatRatio[(int)ResWeeklyDungeonInfo.EBossType.Defence]   = GmSummonGraphGroup.transform.FindChild("SP_DefenceValueBG/Label").GetComponent<UILabel>();

        Transform SPSummonGroupBG = SummonRunLayer.FindChild("SummonGraphGroup/SP_SummonGroupBG");
        GmBottomDummyPos        = SPSummonGroupBG.FindChild("BottomDummyPos").gameObject;
        GmTopDummyPos           = SPSummonGroupBG.FindChild("TopDummyPos").gameObject;
        GmLeftDummyPos          = SPSummonGroupBG.FindChild("LeftDummyPos").gameObject;
        GmRightDummyPos         = SPSummonGroupBG.FindChild("RightDummyPos").gameObject;
        GmLeftCenterDummyPos    = SPSummonGroupBG.FindChild("LeftCenterDummyPos").gameObject;
        GmRightCenterDummyPos   = SPSummonGroupBG.FindChild("RightCenterDummyPos").gameObject;
        GmTopCenterDummyPos     = SPSummonGroupBG.FindChild("TopCenterDummyPos").gameObject;
        GmBottomCenterDummyPos  = SPSummonGroupBG.FindChild("BottomCenterDummyPos").gameObject;

        Transform SummonHeroListLayer   = transform.FindChild("PnSummonMain/HeroList");

        LbHeroPickTitle                 = SummonHeroListLayer.transform.FindChild("SP_UITitleBG/Label").GetComponent<UILabel>();
        PnDragHeroList                  = SummonHeroListLayer.transform.FindChild("PN_HeroList").GetComponent<UIDraggablePanelEx>();    
    
        // Labels the four grade buttons with their stone requirement and grade number, so loop
        // index 0 covers grade 3 and index 3 covers grade 6.
        for(int Loop = 0; Loop < (int)HeroGrade.Max; ++Loop)
        {
            // The shared builder is emptied before every use because other code writes into the
            // same instance.
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("SummonStoneButtonNeedsCount"), ResouceManager.instance.GetSummonStoneNeeds(MinHeroGrade + Loop).ToString());

            LbNeedSummonStoneCnt[Loop].text = Utility.Game.stringBuilder.ToString();

            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("SummonHeroGrade"), (MinHeroGrade + Loop));
            LbSummonHeroGrade[Loop].text = Utility.Game.stringBuilder.ToString();
        }

        Utility.Game.stringBuilder.Length = 0;
    }

    /// <summary>
    /// Builds the hero tables once, shows the preview instead of the graph, restores the idle model
    /// and selects grade 4 as the starting grade.
    /// </summary>
    public void OpenUI()
    {
        if (!bIsInit)
        {
            InitUI();  
        }        

        GmSummonGraphGroup.SetActive(false);
        GmSummonPriviewGroup.SetActive(true);

        ResetSummonModel();

        OnClick_HeroGrade4();
    }

    /// <summary>
    /// Turns off the ready effect and drops the cached idle effect so SummonReadyEffect fetches it
    /// again on the next open; DrawLine2D64.Clear removes any graph lines already drawn.
    /// </summary>
    public override void OnCloseUI()
    {
        SummonReadyEffect(false);
        GmSummonRoomIdleEffect = null;
        gameObject.SetActive(false);
        DrawLine2D64.Clear();
    }

    /// <summary>
    /// Fills HeroResList and HeroGradeInfo from the full creature table only on the first call. A
    /// creature qualifies only with Area above 0, grade at least 3 and character type Character;
    /// grades 3 to 6 go into the four lists.
    /// </summary>
    public void InitUI()
    {
        if (bIsInit == false)
        {
            for (int Loop = 0; Loop < (int)HeroGrade.Max; ++Loop)
            {
                HeroResList[Loop] = new List<ResCreature>();
                HeroGradeInfo[Loop] = new SHeroGradeInfo();
            }

            for (int Loop = 0; Loop < (int)ResWeeklyDungeonInfo.EBossType.Max; ++Loop)
            {
                HeroPickInfo[Loop] = new SHeroPickInfo();
            }

            //hero setting
            Dictionary<int, ResCreature> HeroDic = ResouceManager.instance.GetCreatureDic();

            // Example: a grade 5 Ranged_Piercing character lands in HeroResList[2] and adds one to
            // HeroGradeInfo[2] under Ranged.
            foreach (KeyValuePair<int, ResCreature> Kvp in HeroDic)
            {
                 if ((Kvp.Value.Area <= 0) || (Kvp.Value.Grade < MinHeroGrade) || (Kvp.Value.CharType != ResCreature.eCharacterType.Character))
                 {
                   continue;
                 }

                switch (Kvp.Value.Grade)
                {
                    case 3:
                        {
                            HeroResList[0].Add(Kvp.Value);
                        }
                        break;
                    case 4:
                        {
                            HeroResList[1].Add(Kvp.Value);
                        }
                        break;
                    case 5:
                        {
                            HeroResList[2].Add(Kvp.Value);
                        }
                        break;
                    case 6:
                        {
                            HeroResList[3].Add(Kvp.Value);
                        }
                        break;
                }

                // Seven creature classes fold into four stone types: both melee classes count as
                // Melee, the three ranged classes as Ranged, and both support classes as Heal. Any
                // other class adds to no count.
                switch (Kvp.Value.Class)
                {
                    case ResCreature.eClassType.Defense:
                        {
                            HeroGradeInfo[Kvp.Value.Grade - 3].iHeroCnt[(int)ResWeeklyDungeonInfo.EBossType.Defence]++;
                        }
                        break;
                    case ResCreature.eClassType.Melee_Raid:
                    case ResCreature.eClassType.Melee_Deal:
                        {
                            HeroGradeInfo[Kvp.Value.Grade - 3].iHeroCnt[(int)ResWeeklyDungeonInfo.EBossType.Melee]++;
                        }
                        break;
                    case ResCreature.eClassType.Ranged_Magic:
                    case ResCreature.eClassType.Ranged_Piercing:
                    case ResCreature.eClassType.Ranged_Explosion:
                        {
                            HeroGradeInfo[Kvp.Value.Grade - 3].iHeroCnt[(int)ResWeeklyDungeonInfo.EBossType.Ranged]++;
                        }
                        break;
                    case ResCreature.eClassType.Support_Mix:
                    case ResCreature.eClassType.Support_Heal:
                        {
                            HeroGradeInfo[Kvp.Value.Grade - 3].iHeroCnt[(int)ResWeeklyDungeonInfo.EBossType.Heal]++;
                        }
                        break;
                    default:
                        {

                        }
                        break;
                }
            }

            bIsInit = true;
        }
    }

    /// <summary>
    /// Clears the lists, class counts and pick records without scanning the creature table and
    /// without setting bIsInit; AddHero can then fill them one creature at a time.
    /// </summary>
    public void InitHeroList()
    {
        //hero setting
        for (int Loop = 0; Loop < (int)HeroGrade.Max; ++Loop)
        {
            HeroResList[Loop] = new List<ResCreature>();
            HeroGradeInfo[Loop] = new SHeroGradeInfo();
        }

        for (int Loop = 0; Loop < (int)ResWeeklyDungeonInfo.EBossType.Max; ++Loop)
        {
            HeroPickInfo[Loop] = new SHeroPickInfo();
        }
    }

    /// <summary>
    /// Adds one creature with the same filter and the same grade and class mapping as InitUI,
    /// returning false when the filter rejects it. The lists and counters must already exist
    /// through InitUI or InitHeroList.
    /// </summary>
    public bool AddHero(ResCreature InHero)
    {
        if ((InHero.Area <= 0) || (InHero.Grade < MinHeroGrade) || (InHero.CharType != ResCreature.eCharacterType.Character))
        {
            return false;
        }

        switch (InHero.Grade)
        {
            case 3:
                {
                    HeroResList[0].Add(InHero);
                }
                break;
            case 4:
                {
                    HeroResList[1].Add(InHero);
                }
                break;
            case 5:
                {
                    HeroResList[2].Add(InHero);
                }
                break;
            case 6:
                {
                    HeroResList[3].Add(InHero);
                }
                break;
        }

        switch (InHero.Class)
        {
            case ResCreature.eClassType.Defense:
                {
                    HeroGradeInfo[InHero.Grade - 3].iHeroCnt[(int)ResWeeklyDungeonInfo.EBossType.Defence]++;
                }
                break;
            case ResCreature.eClassType.Melee_Raid:
            case ResCreature.eClassType.Melee_Deal:
                {
                    HeroGradeInfo[InHero.Grade - 3].iHeroCnt[(int)ResWeeklyDungeonInfo.EBossType.Melee]++;
                }
                break;
            case ResCreature.eClassType.Ranged_Magic:
            case ResCreature.eClassType.Ranged_Piercing:
            case ResCreature.eClassType.Ranged_Explosion:
                {
                    HeroGradeInfo[InHero.Grade - 3].iHeroCnt[(int)ResWeeklyDungeonInfo.EBossType.Ranged]++;
                }
                break;
            case ResCreature.eClassType.Support_Mix:
            case ResCreature.eClassType.Support_Heal:
                {
                    HeroGradeInfo[InHero.Grade - 3].iHeroCnt[(int)ResWeeklyDungeonInfo.EBossType.Heal]++;
                }
                break;
            default:
                {

                }
                break;
        }

        return true;
    }


    /// <summary>
    /// Creation callback for list rows; rows need no setup here because NotifyUpdateHeroList fills
    /// them.
    /// </summary>
    void NotifyCreateHeroList(UIListItem item)
    { }

    /// <summary>
    /// Fills one list row, where index is the row number and each row shows Panel.ElemCount heroes.
    /// With 4 per row, row 2 shows heroes 8 to 11 of the selected grade. Each hero gets its class's
    /// per-hero odds; slots past the end of the list, or heroes with an unmapped class, are hidden.
    /// </summary>
    void NotifyUpdateHeroList(UIListItem item, int index)
    {
        UIHeroItemList Panel = item.Target.GetComponent<UIHeroItemList>();

        if(Panel != null)
        {
            int iMinIndex = index * Panel.ElemCount;
            int iMaxIndex = (index + 1) * Panel.ElemCount;

            int iIndex = 0;

            for(; iMinIndex < iMaxIndex; ++iMinIndex)
            {
                ResCreature ResHero = GetResHeroInfo(iMinIndex);
                
                if(ResHero != null)
                {
                    switch(ResHero.Class)
                    {
                        case ResCreature.eClassType.Defense:
                            {
                                Panel.SetData(iIndex, ResHero, HeroPickInfo[(int)ResWeeklyDungeonInfo.EBossType.Defence].iPickHeroPer);
                            }
                            break;
                        case ResCreature.eClassType.Melee_Raid:
                        case ResCreature.eClassType.Melee_Deal:
                            {
                                Panel.SetData(iIndex, ResHero, HeroPickInfo[(int)ResWeeklyDungeonInfo.EBossType.Melee].iPickHeroPer);
                            }
                            break;
                        case ResCreature.eClassType.Ranged_Magic:
                        case ResCreature.eClassType.Ranged_Piercing:
                        case ResCreature.eClassType.Ranged_Explosion:
                            {
                                Panel.SetData(iIndex, ResHero, HeroPickInfo[(int)ResWeeklyDungeonInfo.EBossType.Ranged].iPickHeroPer);
                            }
                            break;
                        case ResCreature.eClassType.Support_Mix:
                        case ResCreature.eClassType.Support_Heal:
                            {
                                Panel.SetData(iIndex, ResHero, HeroPickInfo[(int)ResWeeklyDungeonInfo.EBossType.Heal].iPickHeroPer);
                            }
                            break;
                        default:
                            {
                                Panel.SetHide(iIndex);
                            }
                            break;
                    }
                }
                else
                {
                    Panel.SetHide(iIndex);
                }


                ++iIndex;
            }
        }
    }

    /// <summary>
    /// Returns every placed stone, clears the grade and the list, and zeroes the requirement.
    /// UpdateSummonState only touches labels for a positive count, so the labels keep their old
    /// text until a grade button sets a new requirement.
    /// </summary>
    private void ResetUI()
    {
        ResetPutInSummonStone();

        iSelectHeroGrade = (int)HeroGrade.Invalid;

        PnDragHeroList.RemoveAllItem();

        fMaxSummonStoneCnt = 0;

        UpdateSummonState(ResouceManager.instance.GetSummonStoneNeeds(iSelectHeroGrade));
    }

    /// <summary>
    /// Reloads held stones from the account strings, where int.Parse throws if a value is not a
    /// plain integer. It then zeroes every placed count and percentage, moves every graph vertex
    /// back to its center anchor, and turns off the ready effect.
    /// </summary>
    private void ResetPutInSummonStone()
    {
        iMySummonStoneCnt[(int)ResWeeklyDungeonInfo.EBossType.Defence] = int.Parse(Singleton<AccountInfo>.instance.Account.defStone);
        iMySummonStoneCnt[(int)ResWeeklyDungeonInfo.EBossType.Heal]    = int.Parse(Singleton<AccountInfo>.instance.Account.healStone);
        iMySummonStoneCnt[(int)ResWeeklyDungeonInfo.EBossType.Melee]   = int.Parse(Singleton<AccountInfo>.instance.Account.meleeStone);
        iMySummonStoneCnt[(int)ResWeeklyDungeonInfo.EBossType.Ranged]  = int.Parse(Singleton<AccountInfo>.instance.Account.rangeStone);

        fCurSummonStoneCnt = 0;

        for (int Loop = 0; Loop < (int)ResWeeklyDungeonInfo.EBossType.Max; ++Loop)
        {
            fCurSummonStat[Loop] = 0;

            HeroPickInfo[Loop].iPickClassHeroPer = 0;
            HeroPickInfo[Loop].iPickHeroPer = 0;
            // -1 differs from any real percentage, so the next IsRefreshData call reports a change
            // and the list is redrawn.
            HeroPickInfo[Loop].iLastPickHeroPer = -1;

            UpdateSummonGraph((ResWeeklyDungeonInfo.EBossType)Loop);
        }

        UpdateMySummonStone();
        UpdateSummonStat();

        SummonReadyEffect(false);
    }

    private void UpdateMySummonStone()
    {
        MySummonStone[(int)ResWeeklyDungeonInfo.EBossType.Defence].SetData(ResWeeklyDungeonInfo.EBossType.Defence, iMySummonStoneCnt[(int)ResWeeklyDungeonInfo.EBossType.Defence]);
        MySummonStone[(int)ResWeeklyDungeonInfo.EBossType.Melee].SetData(ResWeeklyDungeonInfo.EBossType.Melee, iMySummonStoneCnt[(int)ResWeeklyDungeonInfo.EBossType.Melee]);
        MySummonStone[(int)ResWeeklyDungeonInfo.EBossType.Ranged].SetData(ResWeeklyDungeonInfo.EBossType.Ranged, iMySummonStoneCnt[(int)ResWeeklyDungeonInfo.EBossType.Ranged]);
        MySummonStone[(int)ResWeeklyDungeonInfo.EBossType.Heal].SetData(ResWeeklyDungeonInfo.EBossType.Heal, iMySummonStoneCnt[(int)ResWeeklyDungeonInfo.EBossType.Heal]);
    }

    /// <summary>
    /// Sets a new requirement and restarts the placed total at zero, then fills the needs, applied,
    /// title and hero-list title labels. The titles read iSelectHeroGrade, so callers set the grade
    /// before calling this. A count of 0 or less changes nothing.
    /// </summary>
    private void UpdateSummonState(int InSummonNeedsCnt)
    {
        if (InSummonNeedsCnt > 0)
        {
            fCurSummonStoneCnt = 0;
            fMaxSummonStoneCnt = InSummonNeedsCnt;

            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("SummonStoneNeedsCount"), InSummonNeedsCnt.ToString());
            LbSummonRunNeeds.text = Utility.Game.stringBuilder.ToString();

            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("SummonStoneApplyCount"), ((int)fCurSummonStoneCnt).ToString(), ((int)fMaxSummonStoneCnt).ToString());
            LbSummonRunApply.text = Utility.Game.stringBuilder.ToString();

            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("SummonHeroGrade"), iSelectHeroGrade.ToString());
            LbSummonRunTitle.text = Utility.Game.stringBuilder.ToString();

            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("SummonStoneHeroPickTitle"), iSelectHeroGrade.ToString());
            LbHeroPickTitle.text = Utility.Game.stringBuilder.ToString();

            Utility.Game.stringBuilder.Length = 0;
        }
    }

    void DrawSummonGraph()
    {
        DrawLine2D64.DrawLine(vGraphPos[(int)ResWeeklyDungeonInfo.EBossType.Defence], vGraphPos[(int)ResWeeklyDungeonInfo.EBossType.Heal],   new Color(0.0f, 1.0f, 0.0f), 5);
        DrawLine2D64.DrawLine(vGraphPos[(int)ResWeeklyDungeonInfo.EBossType.Heal],    vGraphPos[(int)ResWeeklyDungeonInfo.EBossType.Ranged], new Color(0.0f, 1.0f, 0.0f), 5);
        DrawLine2D64.DrawLine(vGraphPos[(int)ResWeeklyDungeonInfo.EBossType.Ranged],  vGraphPos[(int)ResWeeklyDungeonInfo.EBossType.Melee],  new Color(0.0f, 1.0f, 0.0f), 5);
        DrawLine2D64.DrawLine(vGraphPos[(int)ResWeeklyDungeonInfo.EBossType.Melee],   vGraphPos[(int)ResWeeklyDungeonInfo.EBossType.Defence], new Color(0.0f, 1.0f, 0.0f), 5);
    }

    /// <summary>
    /// Places one class's vertex at its share of the requirement along its axis. Example: 15 of 30
    /// stones gives ratio 0.5, halfway from center to outer anchor. With nothing placed and a zero
    /// requirement, 0/0 gives NaN, which is forced to 0 so the vertex sits at the center.
    /// </summary>
    private void UpdateSummonGraph(ResWeeklyDungeonInfo.EBossType InType)
    {
        Vector3 vNewPos = Vector3.zero;
        float fRatio = Mathf.Clamp01(fCurSummonStat[(int)InType] / fMaxSummonStoneCnt);

        if(float.IsNaN(fRatio) == true)
        {
            fRatio = 0.0f;
        }

        switch (InType)
        {
            case ResWeeklyDungeonInfo.EBossType.Defence:
                {
                    vNewPos = Vector3.Lerp(GmTopCenterDummyPos.transform.position, GmTopDummyPos.transform.position, fRatio);

                    vNewPos = uiCamera.camera.WorldToScreenPoint(vNewPos);
                }
                break;
            case ResWeeklyDungeonInfo.EBossType.Heal:
                {
                    vNewPos = Vector3.Lerp(GmLeftCenterDummyPos.transform.position, GmLeftDummyPos.transform.position, fRatio);

                    vNewPos = uiCamera.camera.WorldToScreenPoint(vNewPos);
                }
                break;
            case ResWeeklyDungeonInfo.EBossType.Melee:
                {
                    vNewPos = Vector3.Lerp(GmRightCenterDummyPos.transform.position, GmRightDummyPos.transform.position, fRatio);
                     
                    vNewPos = uiCamera.camera.WorldToScreenPoint(vNewPos);
                }
                break;
            case ResWeeklyDungeonInfo.EBossType.Ranged:
                {
                    vNewPos = Vector3.Lerp(GmBottomCenterDummyPos.transform.position, GmBottomDummyPos.transform.position, fRatio);

                    vNewPos = uiCamera.camera.WorldToScreenPoint(vNewPos);
                }
                break;
        }

        // WorldToScreenPoint measures y from the bottom of the screen, while GUI drawing measures
        // from the top, so y is flipped.
        vGraphPos[(int)InType] = new Vector2(vNewPos.x, Screen.height - vNewPos.y);        
    }

    private void UpdateSummonStat()
    {
        for(int Loop = 0; Loop < (int)ResWeeklyDungeonInfo.EBossType.Max; ++Loop)
        {
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat("{0}%", HeroPickInfo[Loop].iPickClassHeroPer);
            LbSummonStatRatio[Loop].text = Utility.Game.stringBuilder.ToString();
        }

        Utility.Game.stringBuilder.Length = 0;
        Utility.Game.stringBuilder.AppendFormat(Localization.Get("SummonStoneApplyCount"), ((int)fCurSummonStoneCnt).ToString(), ((int)fMaxSummonStoneCnt).ToString());
        LbSummonRunApply.text = Utility.Game.stringBuilder.ToString();

        Utility.Game.stringBuilder.Length = 0;
    }

    /// <summary>
    /// Moves up to InCount stones between the account and one class and returns false when nothing
    /// can move. Positive counts are capped by the room left and the stones held. Example: need 30,
    /// placed 25, 7 held, +10 becomes +5, leaving 2 held. Negative counts are capped by what the
    /// class holds: 5 placed and -10 becomes -5.
    /// </summary>
    private bool PutInSummonStone(int InCount, ResWeeklyDungeonInfo.EBossType InType)
    {
        if (InCount > 0)
        {
            if ((fMaxSummonStoneCnt - fCurSummonStoneCnt) < 1)
            {
                return false;
            }

            if(iMySummonStoneCnt[(int)InType] <= 0)
            {
                return false;
            }
        }
        else
        {
            // A zero count also falls into this branch; if the checks pass it moves nothing and
            // only recomputes the percentages.
            if(fCurSummonStoneCnt <= 0)
            {
                return false;
            }

            if(fCurSummonStat[(int)InType] <= 0)
            {
                return false;
            }
        }

        if (InCount > 0)
        {
            if ((float)(fMaxSummonStoneCnt) < ((float)fCurSummonStoneCnt + InCount))
            {
                InCount = (int)(fMaxSummonStoneCnt - fCurSummonStoneCnt);
            }
            if (iMySummonStoneCnt[(int)InType] < InCount)
            {
                InCount = iMySummonStoneCnt[(int)InType];
            }
        }
        else if (InCount < 0)
        {
            if ((fCurSummonStat[(int)InType] + InCount) < 0)
            {
                InCount = (int)(-1 * fCurSummonStat[(int)InType]);
            }
        }

        fCurSummonStoneCnt += InCount;
        iMySummonStoneCnt[(int)InType] -= InCount;
        fCurSummonStat[(int)InType] += InCount;

        // Example: 15 of 30 stones gives 50 percent for the class; with 4 heroes of that class at
        // the selected grade each shows ceil(50 / 4) = 13 percent.
        HeroPickInfo[(int)InType].iPickClassHeroPer = Mathf.RoundToInt(fCurSummonStat[(int)InType] / fMaxSummonStoneCnt * 100.0f);
        HeroPickInfo[(int)InType].iPickHeroPer = Mathf.CeilToInt(((fCurSummonStat[(int)InType] / fMaxSummonStoneCnt * 100.0f) / (float)HeroGradeInfo[iSelectHeroGrade - MinHeroGrade].iHeroCnt[(int)InType]));

        return true;
    }

    /// <summary>
    /// Checks in order: an effect in progress ignores the tap; no stones placed, a partial fill or
    /// a full hero inventory each show a message. Otherwise a confirm box showing the requirement
    /// leads to MessageBox_SummonRun.
    /// </summary>
    public void OnClick_SummonRun()
    {
        if(bIsEffecting == true)
        {
            return;
        }

        if ((fCurSummonStoneCnt == 0) || ((iSelectHeroGrade < MinHeroGrade) && (iSelectHeroGrade > MaxHeroGrade)))
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("MessageEmptySummonStoneCount"), null);
        }       
        else if (fCurSummonStoneCnt != fMaxSummonStoneCnt)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("MessageNoEnoughSummon"), null);
        }
        else if ((Singleton<AccountInfo>.instance.heroes.Count + 1) > Singleton<AccountInfo>.instance.Account.MaxHeroInvenCount)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorHeroFull"), null);
        }
        else
        {
            Utility.Game.stringBuilder.Length = 0;
            Utility.Game.stringBuilder.AppendFormat(Localization.Get("MessageSummon"), ResouceManager.instance.GetSummonStoneNeeds(iSelectHeroGrade));
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Utility.Game.stringBuilder.ToString(), new ResultDelegate(MessageBox_SummonRun));

            Utility.Game.stringBuilder.Length = 0;
        }
    }

    /// <summary>
    /// On confirmation sends the summon request with each class's placed stones rounded to whole
    /// numbers and the grade as a byte. Success and failure both report to AckSummonRun, which
    /// branches on the error code.
    /// </summary>
    private void MessageBox_SummonRun(bool bResult)
    {
        if (bResult == true)
        {
            WebProtocol_WeeklyDungeon Protocol = (WebProtocol_WeeklyDungeon)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_WeeklyDungeon));

            if (Protocol != null)
            {
                Protocol.reqType = WebProtocol_WeeklyDungeon.ReqType.Summon;
                Protocol.iGainDefenceStone = Mathf.RoundToInt(fCurSummonStat[(int)ResWeeklyDungeonInfo.EBossType.Defence]);
                Protocol.iGainHealStone = Mathf.RoundToInt(fCurSummonStat[(int)ResWeeklyDungeonInfo.EBossType.Heal]);
                Protocol.iGainMeleeStone = Mathf.RoundToInt(fCurSummonStat[(int)ResWeeklyDungeonInfo.EBossType.Melee]);
                Protocol.iGainRangedStone = Mathf.RoundToInt(fCurSummonStat[(int)ResWeeklyDungeonInfo.EBossType.Ranged]);

                Protocol.byHeroGrade = (byte)iSelectHeroGrade;
                Protocol.Request(new OnAckDelegate(AckSummonRun), new OnAckDelegate(AckSummonRun));
            }
        }
    }

    /// <summary>
    /// Switches from the preview to the stone graph, refused while an effect runs or before a grade
    /// is chosen.
    /// </summary>
    public void OnClick_SummonGraph()
    {
        if(bIsEffecting == true)
        {
            return;
        }

        if (iSelectHeroGrade == (int)HeroGrade.Invalid)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("MessageSummonNoHeroGrade"), null);
            return;
        }

        if (GmSummonPriviewGroup.activeSelf == true)
        {
            GmSummonPriviewGroup.gameObject.SetActive(false);
            GmSummonGraphGroup.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Returns all placed stones to the account and redraws the hero list with the zeroed odds.
    /// </summary>
    public void OnClick_SummonReset()
    {
        if (bIsEffecting == true)
        {
            return;
        }

        ResetPutInSummonStone();
        RefreshHeroList();
    }

    /// <summary>
    /// Leaving the graph with an incomplete fill asks for confirmation first and keeps the ready
    /// effect off. A complete fill returns to the preview at once and then attaches the ready
    /// effect, after ResetSummonModel so it goes onto the current model.
    /// </summary>
    public void OnClick_SummonSetupComplete()
    {
        if(bIsEffecting == true)
        {
            return;
        }

        if (GmSummonGraphGroup.activeSelf == true)
        {
            if (fCurSummonStoneCnt != fMaxSummonStoneCnt)
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("MessagePutInSummonOut"), new ResultDelegate(PopupMessageBox_PutInSummonOut));
                SummonReadyEffect(false);
            }
            else
            {
                PopupMessageBox_PutInSummonOut(true);
                SummonReadyEffect(true);
            }
        }
    }

    /// <summary>
    /// Confirmation result for leaving the graph; on yes shows the preview again and restores the
    /// idle model, keeping the placed stones.
    /// </summary>
    void PopupMessageBox_PutInSummonOut(bool bResult)
    {
        if (bResult == true)
        {
            GmSummonPriviewGroup.gameObject.SetActive(true);
            GmSummonGraphGroup.gameObject.SetActive(false);

            ResetSummonModel();
        }
    }

    /// <summary>
    /// The four grade handlers share one order: read the requirement, ResetUI (which clears the
    /// grade and requirement), set the grade, set the requirement and labels, then size the list.
    /// Rows are ceil(count / 4), so 9 heroes give 3 rows.
    /// </summary>
    public void OnClick_HeroGrade3()
    {
        if (bIsEffecting == true)
        {
            return;
        }

        int iSummonNeedCnt = ResouceManager.instance.GetSummonStoneNeeds(3);
         
        ResetUI();

        iSelectHeroGrade = MinHeroGrade;

        UpdateSummonState(iSummonNeedCnt);

        int iListSize = (HeroResList[0].Count / 4);

        if (HeroResList[0].Count % 4 > 0)
        {
            ++iListSize;
        }

        PnDragHeroList.Init(iListSize, new UIDraggablePanelEx.deleNotifyChangeIndex(NotifyUpdateHeroList), new UIDraggablePanelEx.deleNotifyCreateItem(NotifyCreateHeroList), null);
    }

    public void OnClick_HeroGrade4()
    {
        if (bIsEffecting == true)
        {
            return;
        }

        int iSummonNeedCnt = ResouceManager.instance.GetSummonStoneNeeds(4);
         
        ResetUI();
        
        iSelectHeroGrade       = MinHeroGrade + 1;

        UpdateSummonState(iSummonNeedCnt);

        int iListSize = (HeroResList[1].Count / 4);

        if (HeroResList[1].Count % 4 > 0)
        {
            ++iListSize;
        }

        PnDragHeroList.Init(iListSize, new UIDraggablePanelEx.deleNotifyChangeIndex(NotifyUpdateHeroList), new UIDraggablePanelEx.deleNotifyCreateItem(NotifyCreateHeroList), null);
    }

    public void OnClick_HeroGrade5()
    {
        if (bIsEffecting == true)
        {
            return;
        }

        int iSummonNeedCnt = ResouceManager.instance.GetSummonStoneNeeds(5);
         
       
        ResetUI();

        iSelectHeroGrade = MinHeroGrade + 2;

        UpdateSummonState(iSummonNeedCnt);

        int iListSize = (HeroResList[2].Count / 4);

        if (HeroResList[2].Count % 4 > 0)
        {
            ++iListSize;
        }

        PnDragHeroList.Init(iListSize, new UIDraggablePanelEx.deleNotifyChangeIndex(NotifyUpdateHeroList), new UIDraggablePanelEx.deleNotifyCreateItem(NotifyCreateHeroList), null);
    }

    public void OnClick_HeroGrade6()
    {
        if (bIsEffecting == true)
        {
            return;
        }

        int iSummonNeedCnt = ResouceManager.instance.GetSummonStoneNeeds(6);
         
        ResetUI();
        
        iSelectHeroGrade = MinHeroGrade + 3;

        UpdateSummonState(iSummonNeedCnt);

        int iListSize = (HeroResList[3].Count / 4);

        if(HeroResList[3].Count % 4 > 0)
        {
            ++iListSize;
        }

        PnDragHeroList.Init(iListSize, new UIDraggablePanelEx.deleNotifyChangeIndex(NotifyUpdateHeroList), new UIDraggablePanelEx.deleNotifyCreateItem(NotifyCreateHeroList), null);
    }


    //PUT IN STONE COUNT
    private int iPutInStoneCnt = 0;
    private ResWeeklyDungeonInfo.EBossType ePutInStoneType;
    private bool bPutInClick = false;

    /// <summary>
    /// A release before the coroutine's first 0.2 second wait ends has moved nothing yet, so
    /// exactly one step is applied here. Releasing later only stops the repeat.
    /// </summary>
    public void OnRelease_Summon()
    {
        if (bPutInClick == false)
        {
            if (PutInSummonStone(iPutInStoneCnt, ePutInStoneType))
            {
                UpdateSummonGraph(ePutInStoneType);
                UpdateSummonStat();
                UpdateMySummonStone();

                if (HeroPickInfo[(int)ePutInStoneType].IsRefreshData() == true)
                {
                    RefreshHeroList();
                }
            }
        }

        StopCoroutine("OnPressedButton");
    }

    /// <summary>
    /// Each of the eight plus/minus handlers sets the step and class, then starts the repeat
    /// coroutine, which moves stones until release or until a step fails.
    /// </summary>
    public void OnClick_HealPlus()
    {
        if(bIsEffecting == true)
        {
            return;
        }

        iPutInStoneCnt      = 10;
        ePutInStoneType     = ResWeeklyDungeonInfo.EBossType.Heal;

        StartCoroutine("OnPressedButton");
    }

    public void OnClick_HealMinus()
    {
        if(bIsEffecting == true) 
        {
            return;
        }

        iPutInStoneCnt = -10;
        ePutInStoneType = ResWeeklyDungeonInfo.EBossType.Heal;

        StartCoroutine("OnPressedButton");
    }

    public void OnClick_DefencePlus()
    {
        if(bIsEffecting == true)
        {
            return;
        }

        iPutInStoneCnt      = 10;
        ePutInStoneType     = ResWeeklyDungeonInfo.EBossType.Defence;

        StartCoroutine("OnPressedButton");
    }

    public void OnClick_DefenceMinus()
    {
        if(bIsEffecting == true) 
        {
            return;
        }

        iPutInStoneCnt  = -10;
        ePutInStoneType = ResWeeklyDungeonInfo.EBossType.Defence;

        StartCoroutine("OnPressedButton");
    }

    public void OnClick_RangePlus()
    {
        if(bIsEffecting == true)
        {
            return;
        }

        iPutInStoneCnt  = 10;
        ePutInStoneType = ResWeeklyDungeonInfo.EBossType.Ranged;

        StartCoroutine("OnPressedButton");
    }

    public void OnClick_RangeMinus()
    {
        if(bIsEffecting == true)
        {
            return; 
        }
        iPutInStoneCnt = -10;
        ePutInStoneType = ResWeeklyDungeonInfo.EBossType.Ranged;

        StartCoroutine("OnPressedButton");
    }

    public void OnClick_MeleePlus()
    {
        if(bIsEffecting == true)
        {
            return;
        }
        iPutInStoneCnt = 10;
        ePutInStoneType = ResWeeklyDungeonInfo.EBossType.Melee;

        StartCoroutine("OnPressedButton");
    }

    public void OnClick_MeleeMinus()
    {
        if(bIsEffecting == true) 
        {
            return;
        }

        iPutInStoneCnt = -10;
        ePutInStoneType = ResWeeklyDungeonInfo.EBossType.Melee;

        StartCoroutine("OnPressedButton");
    }

    /// <summary>
    /// Applies a step after each wait and speeds up once 0.5 seconds of steps have passed. Waits
    /// run 0.2, 0.2, 0.2, then 0.15, 0.1, 0.05 and 0.02 at the floor. It stops by itself when
    /// PutInSummonStone can move nothing more.
    /// </summary>
    private IEnumerator OnPressedButton()
    {
        float fTimer     = 0.0f;
        
        float fDuration  = 0.2f;
        
        bPutInClick = false;
        
        while (true)
        {
            yield return new WaitForSeconds(fDuration);

            bPutInClick = true;

            if (PutInSummonStone(iPutInStoneCnt, ePutInStoneType) == true)
            {
                UpdateSummonGraph(ePutInStoneType);
                UpdateSummonStat();
                UpdateMySummonStone();

                fTimer += fDuration;

                if (fTimer >= 0.5f)
                {
                    fDuration = Mathf.Clamp((fDuration - 0.05f), 0.02f, 0.2f);
                }

                if (HeroPickInfo[(int)ePutInStoneType].IsRefreshData() == true)
                {
                   RefreshHeroList();
                }
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Draws the graph only while it is visible and none of the message, chat or recharge popups is
    /// open, so the lines never cover those popups.
    /// </summary>
    private void OnGUI()
    {
        if ((GmSummonGraphGroup.activeSelf    == true) && 
            (Singleton_PrefabUI<PopupMessageBox>.instance.gameObject.activeSelf == false) && 
            (Singleton_PrefabUI<PopupUI_Chat>.instance.gameObject.activeSelf    == false) && 
            (Singleton_PrefabUI<PopupUI_Recharge>.instance.gameObject.activeSelf == false))
        {
            DrawSummonGraph();
        }
    }


    /// <summary>
    /// Success starts the summon effects; any nonzero error code clears the effect lock and
    /// re-enables all buttons so the page stays usable.
    /// </summary>
    private void AckSummonRun(int iErrorCode)
    {
        if(iErrorCode == 0)
        {
            SummonEffectStart();
        }
        else
        {
            bIsEffecting    = false;
            UIButton.DisableAll = false;
        }
    }

    /// <summary>
    /// Closing the result popup returns the page to grade 4 with stones reset and the idle model
    /// restored.
    /// </summary>
    void MessageBox_SummonRunResult(bool bResult) 
    {
        if (bResult == true)
        {
            OnClick_HeroGrade4();
            ResetSummonModel();
        }
    }


    /// <summary>
    /// Looks up a hero by position in the selected grade's list, or null when no grade 3 to 6 is
    /// selected or the position is past the end.
    /// </summary>
    private ResCreature GetResHeroInfo(int InOrder)
    {
        if((iSelectHeroGrade < MinHeroGrade) || ((iSelectHeroGrade > MaxHeroGrade)))
        {
            return null; 
        }

        int iHeroGradeIndex = (int)iSelectHeroGrade - 3; 

        if(HeroResList[iHeroGradeIndex].Count > InOrder)
        {
            return HeroResList[iHeroGradeIndex][InOrder];
        }

        return null;
    }


    /// <summary>
    /// Recounts rows for the selected grade, using the same ceil(count / 4) as the grade buttons,
    /// and passes the count to the panel's Refresh. It indexes HeroResList with the selected grade,
    /// so it needs a grade from 3 to 6.
    /// </summary>
    private void RefreshHeroList()
    {
        int iHeroGradeIndex = (int)iSelectHeroGrade - 3;
        int iListSize = (HeroResList[iHeroGradeIndex].Count / 4);


        if (HeroResList[iHeroGradeIndex].Count % 4 > 0)
        {
            ++iListSize;
        }

        PnDragHeroList.Refresh(iListSize);
    }

    /// <summary>
    /// Second stage, called when the first effect finishes: hides the idle effect and plays effect
    /// 7030 on the model for 2.5 seconds, ending in SummonEffectResult. The effect object is then
    /// placed at the model's origin with no rotation.
    /// </summary>
    private void SummonEffectReadyEnd(bool bResult)
    {
        SummonReadyEffect(false);

        GameObject GmReadyEffect = Singleton<UIEffectManager>.instance.GetEffect(7030, true, false);
        
        if (GmReadyEffect != null)  
        {
            GmReadyEffect.SetActive(false);

            Transform TrEffectLoc = Hero3DViewer.instance.GetModel().transform;

            Singleton<UIEffectManager>.instance.PlayParentCallBack(7030, TrEffectLoc, 2.5f, new ResultDelegate(SummonEffectResult));

            GmReadyEffect.transform.parent          = TrEffectLoc;
            GmReadyEffect.transform.localPosition   = Vector3.zero;
            GmReadyEffect.transform.localRotation   = (Quaternion.Euler(new Vector3(0, 0, 0)));
        }
    }

    /// <summary>
    /// Final stage: unlocks input before anything else, detaches and hides effect 7030, then opens
    /// the result popup with the hero id and grade kept on the protocol from the last response.
    /// </summary>
    private void SummonEffectResult(bool bResult)
    {
        bIsEffecting        = false;
        UIButton.DisableAll = false;

        if (bResult == true)
        {
            GameObject GmReadyEffect = Singleton<UIEffectManager>.instance.GetEffect(7030, true, false);

            if (GmReadyEffect != null)
            {
                GmReadyEffect.transform.parent  = null;
                GmReadyEffect.SetActive(false);
            }

            WebProtocol_WeeklyDungeon Protocol = (WebProtocol_WeeklyDungeon)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_WeeklyDungeon));

            if (Protocol != null)
            {
                Singleton_PrefabUI<PopupMessageBox_SummonResult>.instance.SetHero(Protocol.iHeroResId, Protocol.byHeroGrade);
                Singleton_PrefabUI<PopupMessageBox_SummonResult>.instance.OpenMessageBox(this, new ResultDelegate(this.MessageBox_SummonRunResult));
            }
        }
    }

    /// <summary>
    /// Shows the idle summon creature in the 3D viewer at a fixed position and rotation, skipped if
    /// the viewer returns no model.
    /// </summary>
    private void ResetSummonModel()
    {
        Hero3DViewer.instance.SetModel(DEFINE_SUMMON_ID, 0, false);
        GameObject GmHero = Hero3DViewer.instance.GetModel();

        if (GmHero != null)
        {
            GmHero.transform.localPosition = new Vector3(1, -3, -53);
            GmHero.transform.localRotation = Quaternion.Euler(14, 47, 16);
        }
    }

    //true : ready
    //false : end
    private bool SummonReadyEffect(bool InReadyState)
    {
        // Fetches the idle effect once and hides it; the cached object is reused until OnCloseUI
        // clears it.
        if (GmSummonRoomIdleEffect == null)
        {
            GmSummonRoomIdleEffect = Singleton<UIEffectManager>.instance.GetEffect(7032, true, false);

            if (GmSummonRoomIdleEffect != null)
            {
                GmSummonRoomIdleEffect.SetActive(false);
            }
        }

        if (GmSummonRoomIdleEffect != null)
        {
            if (InReadyState == true)
            {
                Transform TrEffectLoc = Hero3DViewer.instance.GetModel().transform;

                GmSummonRoomIdleEffect.transform.parent         = TrEffectLoc;
                GmSummonRoomIdleEffect.transform.localPosition  = Vector3.zero;
                GmSummonRoomIdleEffect.transform.localRotation  = (Quaternion.Euler(new Vector3(0, 0, 0)));

                GmSummonRoomIdleEffect.SetActive(true);
            }
            else
            {
                // Only an active effect is detached, so repeated calls to turn it off do nothing.
                if (GmSummonRoomIdleEffect.activeSelf == true)
                {
                    GmSummonRoomIdleEffect.transform.parent = null;
                    GmSummonRoomIdleEffect.SetActive(false);
                }
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// First stage after a successful request: locks input, restores the model, attaches the idle
    /// effect, then hides it and plays effect 7032 for 1.5 seconds ending in SummonEffectReadyEnd.
    /// If no idle effect has been cached, input is unlocked and no effect plays.
    /// </summary>
    public void SummonEffectStart()
    {
        if (GmSummonRoomIdleEffect != null)
        {
            Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_summon");

            bIsEffecting        = true;
            UIButton.DisableAll = true;

            ResetSummonModel();
            if (SummonReadyEffect(true) == true)
            {
                GmSummonRoomIdleEffect.SetActive(false);

                Transform TrEffectLoc = Hero3DViewer.instance.GetModel().transform;
                Singleton<UIEffectManager>.instance.PlayParentCallBack(7032, TrEffectLoc, 1.5f, new ResultDelegate(this.SummonEffectReadyEnd));
            }
        }
        else
        {
            bIsEffecting = false;
            UIButton.DisableAll = false;
        }
    }

}
