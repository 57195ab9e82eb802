/*
 * Fills a three-slot story-mode map list for one act from resource tables and the account's
 * progress. InitUI must run first: it binds each slot's widgets into Maps, wires every enter
 * button to the lobby controller, and caches LastMapChapter from the current story map. SetData
 * then reads the act's maps, spawn lists and the shared map-experience table. For each slot it
 * sets the name, monsters, first-clear reward, grade tabs, progress bar, grade reward and locked
 * or complete state. The private grade helpers all walk ResouceManager.instance.ListMapExps as a
 * cumulative experience ladder, and one StringBuilder is reused throughout.
 */
using System;
using System.Text;
using System.Collections.Generic;

using UnityEngine;

///MainLobbyController가 가지고 있음
///스토리 모드 act별 맵 리스트 UI

public class UIMapListInAct : MonoBehaviour
{
    private UILabel LbActNum;

    /// <summary>
    /// Widget references for one map slot. Being a struct, it is copied when passed to the
    /// Update*RewardInfos helpers, but its fields are references, so changes made through the copy
    /// still reach the scene objects.
    /// </summary>
    private struct SSMapInfo
    {
        public UILabel LbMapName;
        public UIButtonTabIndex BtMapIndex;
        public GameObject GoDisable;

        public UISprite SpFirstRewardHero;
        public UISprite SpFirstRewardItem;

        public UISprite SpGradeRewardHero;
        public UISprite SpGradeRewardItem;
        public UISprite SpGradeRewardETC;
        public UILabel LbGradeRewardTitle;

        public UISprite[] SpGradeTabs;
        public UISprite SpGradeBar;
        public UILabel LbGradePer;
        public UILabel LbGradeBuff;
        public GameObject GradeBlock;

        public UIMapItemMonster[] Monsters;

        public GameObject SpComplete;
    }

    /// <summary>
    /// Computed once in InitUI from StoryModeCurrentMap; SetData compares it with the act number to
    /// decide whether the grade block overlay is shown.
    /// </summary>
    private int LastMapChapter = 0;

    /// <summary>
    /// Shared scratch builder; every use ends with Length = 0 so that the next format starts from
    /// an empty buffer instead of appending to old text.
    /// </summary>
    private StringBuilder sb = new StringBuilder();

    /// <summary>
    /// Fixed at three slots; SetData ignores any maps in the act beyond the third.
    /// </summary>
    SSMapInfo[] Maps = new SSMapInfo[3];

    GameObject[] goGuides = new GameObject[3];
    //////////////////////////////////////////////////////////////////////

    public void InitUI()
    {
        // Found by object name; each enter button wired below calls OnClickButtonInMap on this
        // controller.
        MainLobbyController mainLobbyCtrl = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();

        LbActNum = transform.FindChild("LbActNum").GetComponent<UILabel>();

        for (int i = 0; i < Maps.Length; i++)
        {
            // Slots are named with two digits counting from zero, giving NormalMapItem00 to
            // NormalMapItem02.
            sb.AppendFormat("PnMapList/Grid/NormalMapItem{0:D2}", i);
            Transform mapTran = transform.FindChild(sb.ToString());
            sb.Length = 0;

            SSMapInfo map = new SSMapInfo();
            map.LbMapName = mapTran.FindChild("LbMapName").GetComponent<UILabel>();

            UIButton btMap = mapTran.FindChild("BtEnter").GetComponent<UIButton>();
            EventDelegate emap = new EventDelegate();
            emap.Set(mainLobbyCtrl, "OnClickButtonInMap"); //OnClickButtonInMap(index) 호출
            btMap.onClick.Add(emap);

            // SetData puts the map's resource Index on this same button's UIButtonTabIndex, so the
            // three buttons share one delegate but carry different indices.
            map.BtMapIndex = btMap.gameObject.GetComponent<UIButtonTabIndex>();
            map.GoDisable = mapTran.FindChild("SP_Disable").gameObject;

            map.SpFirstRewardHero = mapTran.FindChild("FirstClearReward/SpRewardHero").GetComponent<UISprite>();
            map.SpFirstRewardItem = mapTran.FindChild("FirstClearReward/SpRewardItem").GetComponent<UISprite>();
            map.SpComplete = mapTran.FindChild("FirstClearReward/SpComplete").gameObject;

            map.SpGradeRewardHero = mapTran.FindChild("MasterReward/SpRewardHero").GetComponent<UISprite>();
            map.SpGradeRewardItem = mapTran.FindChild("MasterReward/SpRewardItem").GetComponent<UISprite>();
            map.SpGradeRewardETC = mapTran.FindChild("MasterReward/SpRewardIETC").GetComponent<UISprite>();
            map.LbGradeRewardTitle = mapTran.FindChild("MasterReward/LbRewardTitle").GetComponent<UILabel>();

            map.SpGradeBar = mapTran.FindChild("MapGrade/ExpBar/ExpGuage").GetComponent<UISprite>();
            map.LbGradePer = mapTran.FindChild("MapGrade/ExpBar/LB_Percent").GetComponent<UILabel>();
            map.GradeBlock = mapTran.FindChild("MapGrade/SpBlock").gameObject;

            // Four grade tabs per slot, named SpTabs01 to SpTabs04; each label gets the localized
            // RankText filled with rank numbers 1 to 4.
            map.SpGradeTabs = new UISprite[4];
            for (int tabIndex = 0; tabIndex < 4; tabIndex++)
            {
                sb.AppendFormat("MapGrade/GradeTabs/SpTabs{0:D2}", tabIndex + 1);

                map.SpGradeTabs[tabIndex] = mapTran.FindChild(sb.ToString()).GetComponent<UISprite>();
                sb.Length = 0;

                map.SpGradeTabs[tabIndex].transform.FindChild("Label").GetComponent<UILabel>().text = string.Format(Localization.Get("RankText"), tabIndex + 1);
            }

            map.LbGradeBuff = mapTran.FindChild("MapGrade/LbGradeBuff").GetComponent<UILabel>();

            // Three monster icons: SetData fills indices 0 and 1 with ordinary monsters and keeps
            // the last index for the stage boss.
            map.Monsters = new UIMapItemMonster[3];
            for (int monIndex = 0; monIndex < 3; monIndex++)
            {
                sb.AppendFormat("Monsters/SpMonsterIcon{0:D2}", monIndex);
                map.Monsters[monIndex] = mapTran.FindChild(sb.ToString()).GetComponent<UIMapItemMonster>();
                map.Monsters[monIndex].InitUI();
                sb.Length = 0;
            }

            Maps[i] = map;
        }

        // Integer division groups story maps by 21; for example, current map 43 gives (43 - 1) /
        // 21 = 2. The value is read only here, so later progress is not reflected until InitUI
        // runs again.
        LastMapChapter = (Singleton<AccountInfo>.instance.Account.StoryModeCurrentMap - 1) / 21;
    }

    public void SetData(int ActIndex)
    {
        // True when the cached LastMapChapter does not exceed this act's group of seven. With
        // LastMapChapter 2, acts 1 to 21 give (ActIndex - 1) / 7 of 0 to 2 and set it; act 22
        // gives 3 and does not.
        bool isFixedGrade = false;

        if (LastMapChapter <= (ActIndex - 1) / 7)
        {
            isFixedGrade = true;
        }

        sb.AppendFormat("ACT {0}", ActIndex);
        LbActNum.text = sb.ToString();
        sb.Length = 0;

        List<ResMap> res = new List<ResMap>();

        // When the act yields no map data, nothing below runs, and the slots keep whatever the
        // previous call showed.
        if( ResouceManager.instance.GetResMapInAct(ActIndex, ref res) )
        {
            for (int i = 0; i < res.Count; i++)
            {
                if (Maps.Length <= i)
                    break;

                Maps[i].LbMapName.text = res[i].MapName;
                Maps[i].BtMapIndex.TabIndex = res[i].Index;
                
                List<int> resmonids = Singleton<SpawnManager>.instance.GetSpawnUnitList(res[i].SpawnIndex);

                bool checkBoss = false;
                int iMon = 0;

                // Each spawn id packs a creature index and a level, so 12034 gives creature 12 at
                // level 34. Ordinary monsters fill slots from the front until only the boss slot
                // is left, and further ones are skipped. A later boss overwrites an earlier one in
                // the last slot.
                for (int j = 0; j < resmonids.Count; j++)
                {
                    //네트하고 하드코드는 몬스터 유닛 인덱스 맨 뒤에 몬스터 레벨 붙여서 옴
                    ResCreature resMon = ResouceManager.instance.GetRes(resmonids[j] / 1000);

                    if (resMon == null)
                        continue;

                    if (resMon.CharType == ResCreature.eCharacterType.StageBoss)
                    {
                        checkBoss = true;
                        Maps[i].Monsters[Maps[i].Monsters.Length - 1].SetData(resMon, resmonids[j] % 1000);
                    }
                    else
                    {
                        if (iMon < Maps[i].Monsters.Length - 1)
                        {
                            Maps[i].Monsters[iMon].SetData(resMon, resmonids[j] % 1000);
                            iMon++;
                        }
                        else
                        {
                            continue;
                        }
                    }
                }

                // Unfilled ordinary slots are cleared, and the boss slot is cleared when no
                // StageBoss was found, so icons from the previous act do not linger.
                for (; iMon < Maps[i].Monsters.Length - 1; iMon++)
                {
                    Maps[i].Monsters[iMon].OffData();
                }

                if (!checkBoss)
                    Maps[i].Monsters[Maps[i].Monsters.Length - 1].OffData();

                UpdateFirstRewardInfos(Maps[i], res[i].FirstDropItem);

                int rank = 0;
                // rank is the 1-based grade whose cumulative threshold EXP has not yet reached.
                // Past the whole table it comes back as 6 with a null entry, and this block is
                // skipped.
                ResMapExp tempMapExp = GetMapExpData(res[i].MapEXP, out rank);

                if (tempMapExp != null)
                {
                    sb.AppendFormat(Localization.Get("RankText"), rank);
                    sb.AppendFormat(" {0}", Localization.Get("RewardText"));
                    Maps[i].LbGradeRewardTitle.text = sb.ToString();
                    sb.Length = 0;

                    // Only the tab for the current rank is lit. The check after the loop also
                    // lights the fourth tab once rank reaches the table's entry count.
                    for (int j = 0; j < Maps[i].SpGradeTabs.Length; j++)
                    {
                        if(j == rank - 1)
                        {
                            Maps[i].SpGradeTabs[j].spriteName = "Act_On";
                        }
                        else
                        {
                            Maps[i].SpGradeTabs[j].spriteName = "Act_Off";
                        }
                    }

                    if( rank >= ResouceManager.instance.ListMapExps.Count )
                        Maps[i].SpGradeTabs[3].spriteName = "Act_On";

                    // The buff text uses the previous entry (index rank - 2), with each value
                    // divided by 100 and floored. At rank 1 there is no previous entry, and the
                    // first-grade text is shown instead.
                    ResMapExp tempMapExpPrev = GetPrevMapExpInfo(rank);

                    if (tempMapExpPrev != null)
                    {
                        sb.AppendFormat(Localization.Get("StoryGradeBuff"), Mathf.FloorToInt(tempMapExpPrev.GoldUpBuff / 100f), Mathf.FloorToInt(tempMapExpPrev.DropUpBuff / 100f));
                        Maps[i].LbGradeBuff.text = sb.ToString();
                        sb.Length = 0;
                    }
                    else
                    {
                        Maps[i].LbGradeBuff.text = Localization.Get("StoryBuffFirst");
                    }

                    // A negative result means the top grade of the table, shown as a full bar with
                    // MAX. Example with NeedExp 100, 200, 300 and EXP 150: rank 2, (150 - 100) /
                    // 200 = 0.25, shown as 25%.
                    float curRankPer = GetPerCurrentRank(rank, res[i].MapEXP);

                    if(curRankPer >= 0f)
                    {
                        Maps[i].SpGradeBar.fillAmount = curRankPer;
                        sb.AppendFormat("{0}%", Mathf.FloorToInt(curRankPer * 100f));
                        Maps[i].LbGradePer.text = sb.ToString();
                        sb.Length = 0;
                    }
                    else
                    {
                        Maps[i].SpGradeBar.fillAmount = 1f;
                        Maps[i].LbGradePer.text = "MAX";
                    }
                }

                // The overlay covers the grade area whenever isFixedGrade holds, and is switched
                // off only if it is currently active.
                if (isFixedGrade)
                {
                    Maps[i].GradeBlock.SetActive(true);
                }
                else
                {
                    if (Maps[i].GradeBlock.activeSelf)
                        Maps[i].GradeBlock.SetActive(false);
                }

                // Rank n shows the drop of RankDrop(n + 1), the next grade's reward. Any other
                // rank, including the 6 returned past the table, leaves RewardIndex at 0.
                int RewardIndex = 0;
                
                switch(rank)
                {
                    case 1:
                        RewardIndex = res[i].RankDrop2;
                        break;

                    case 2:
                        RewardIndex = res[i].RankDrop3;
                        break;

                    case 3:
                        RewardIndex = res[i].RankDrop4;
                        break;

                    case 4:
                        RewardIndex = res[i].RankDrop5;
                        break;
                }

                UpdateGradeRewardInfos(Maps[i], RewardIndex);

                // Maps beyond the account's current story map are shown disabled. The current map
                // is open but not marked complete, and earlier maps are open and marked complete.
                if (res[i].Index > Singleton<AccountInfo>.instance.Account.StoryModeCurrentMap)
                {
                    Maps[i].GoDisable.SetActive(true);

                    if (Maps[i].SpComplete.activeSelf)
                        Maps[i].SpComplete.SetActive(false);
                }
                else
                {
                    Maps[i].GoDisable.SetActive(false);

                    if (Singleton<AccountInfo>.instance.Account.StoryModeCurrentMap != res[i].Index)
                    {
                        Maps[i].SpComplete.SetActive(true);
                    }
                    else
                    {
                        if (Maps[i].SpComplete.activeSelf)
                            Maps[i].SpComplete.SetActive(false);
                    }
                }
            }
        }
    }

    public void OpenUI()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Also reached from Update when Escape is pressed.
    /// </summary>
    public void CloseUI()
    {
        if(gameObject.activeSelf)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The reward index is tried as a creature first and only then as an item; if neither resolves,
    /// both sprites are hidden. Item icons get a grade background named Hero_base0 plus the
    /// ItemGrade number, so grade 3 gives Hero_base03.
    /// </summary>
    private void UpdateFirstRewardInfos(SSMapInfo map, int RewardIndex)
    {
        ResCreature tempCretRes = ResouceManager.instance.GetRes(RewardIndex);

        if (tempCretRes != null)
        {
            map.SpFirstRewardItem.gameObject.SetActive(false);
            map.SpFirstRewardHero.gameObject.SetActive(true);

            map.SpFirstRewardHero.spriteName = tempCretRes.IconName;
        }
        else
        {
            map.SpFirstRewardHero.gameObject.SetActive(false);
            ItemRes tempItemRes = ResouceManager.instance.GetResItem(RewardIndex);

            if (tempItemRes != null)
            {
                map.SpFirstRewardItem.gameObject.SetActive(true);
                map.SpFirstRewardItem.spriteName = tempItemRes.ItemIconName;

                sb.AppendFormat("Hero_base0{0}", (int)tempItemRes.ItemGrade);
                map.SpFirstRewardItem.transform.FindChild("SP_GradeBG").GetComponent<UISprite>().spriteName = sb.ToString();
                sb.Length = 0;
            }
            else
            {
                map.SpFirstRewardItem.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Same lookup order as the first-clear reward, with three outcomes: a hero icon; an equipment
    /// icon with grade background for accessories, armor and weapons; or the ETC icon with a
    /// +Amount label for every other item type. At most one of the three sprites stays active.
    /// </summary>
    private void UpdateGradeRewardInfos(SSMapInfo map, int RewardIndex)
    {
        ResCreature tempCretRes = ResouceManager.instance.GetRes(RewardIndex);

        if (tempCretRes != null)
        {
            map.SpGradeRewardItem.gameObject.SetActive(false);
            map.SpGradeRewardETC.gameObject.SetActive(false);
            map.SpGradeRewardHero.gameObject.SetActive(true);

            map.SpGradeRewardHero.spriteName = tempCretRes.IconName;
        }
        else
        {
            map.SpGradeRewardHero.gameObject.SetActive(false);
            ItemRes tempItemRes = ResouceManager.instance.GetResItem(RewardIndex);

            if (tempItemRes != null)
            {
                if (tempItemRes.ItemType == ItemRes.EItemType.Acces ||
                    tempItemRes.ItemType == ItemRes.EItemType.Armor ||
                    tempItemRes.ItemType == ItemRes.EItemType.Weapon)
                {
                    map.SpGradeRewardETC.gameObject.SetActive(false);
                    map.SpGradeRewardItem.gameObject.SetActive(true);
                    map.SpGradeRewardItem.spriteName = tempItemRes.ItemIconName;

                    sb.AppendFormat("Hero_base0{0}", (int)tempItemRes.ItemGrade);
                    map.SpGradeRewardItem.transform.FindChild("SP_GradeBG").GetComponent<UISprite>().spriteName = sb.ToString();
                    sb.Length = 0;
                }
                else
                {
                    map.SpGradeRewardItem.gameObject.SetActive(false);
                    map.SpGradeRewardETC.gameObject.SetActive(true);
                    map.SpGradeRewardETC.spriteName = tempItemRes.ItemIconName;

                    sb.AppendFormat("+{0}", tempItemRes.Amount);
                    map.SpGradeRewardETC.transform.FindChild("LbETCAmount").GetComponent<UILabel>().text = sb.ToString();
                    sb.Length = 0;
                }
            }
            else
            {
                map.SpGradeRewardItem.gameObject.SetActive(false);
                map.SpGradeRewardETC.gameObject.SetActive(false);
            }
        }
    }

    #region 등급 정보
    /// <summary>
    /// Returns the entry one grade below Rank (index Rank - 2). Returns null when that index falls
    /// outside the list, as for Rank 1 or for Rank above Count + 1.
    /// </summary>
    private ResMapExp GetPrevMapExpInfo(int Rank)
    {
        if (ResouceManager.instance.ListMapExps.Count <= (Rank - 2) || 0 > (Rank - 2))
            return null;

        return ResouceManager.instance.ListMapExps[Rank - 2];
    }

    /// <summary>
    /// Fraction of the current grade already earned: the experience above the sum of all lower
    /// grades' NeedExp, divided by this grade's NeedExp. Returns -1 when Rank is at or past the
    /// table's count, which SetData treats as maxed.
    /// </summary>
    private float GetPerCurrentRank(int Rank, int CurExp)
    {
        if (Rank >= ResouceManager.instance.ListMapExps.Count)
            return -1f;

        int TotalExpPrev = 0;

        for(int i = 0; i < Rank - 1; i++)
        {
            TotalExpPrev += ResouceManager.instance.ListMapExps[i].NeedExp;
        }

        int StageGradeExp = ResouceManager.instance.ListMapExps[Rank - 1].NeedExp;

        float per = (float)(CurExp - TotalExpPrev) / (float)StageGradeExp;

        return per;
    }

    /// <summary>
    /// Adds up NeedExp until the running total exceeds EXP, then returns that entry with Rank = i +
    /// 1. With NeedExp 100, 200, 300, EXP 99 gives rank 1, EXP 100 gives rank 2, and EXP 600 or
    /// more runs off the end.
    /// </summary>
    private ResMapExp GetMapExpData(int EXP, out int Rank)
    {
        int needexp = 0;
        for (int i = 0; i < ResouceManager.instance.ListMapExps.Count; i++)
        {
            needexp += ResouceManager.instance.ListMapExps[i].NeedExp;

            if (needexp > EXP)
            {
                
                Rank = i + 1;
                return ResouceManager.instance.ListMapExps[i];
            }
        }

        Rank = 6;
        //인덱스 5번, 6등급이 max
        return null;
    }

    #endregion

    /// <summary>
    /// Shows the grade description in a single-button confirm box.
    /// </summary>
    public void OnClickStoryGrade()
    {
        Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                                                                Localization.Get("StoryGradeDesc"),
                                                                null,
                                                                null,
                                                                null,
                                                                null,
                                                                TextAlignment.Center);                                                                
    }

    /// <summary>
    /// Escape closes the list unless a tutorial is running or all buttons are globally disabled, so
    /// the key cannot dismiss it in those states.
    /// </summary>
    private void Update()
    {
        if (gameObject.activeSelf == true)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (PopupUI_Tutorial2.bStartingNow == true) return;
                if (true == PopupUI_Tutorial.IsTutorial()) return;

                if (UIButton.DisableAll == true) return;

                CloseUI();
            }
        }
    }
}
