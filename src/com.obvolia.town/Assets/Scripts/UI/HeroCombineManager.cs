/*
 * Lets the player pick a material hero to combine with a target hero. Init resizes a list of item
 * buttons to the number of owned heroes that qualify as material, then fills the buttons in order
 * of grade, transcendence, level, enchant and name. Start must run first, because it caches the
 * sticker manager and the panel objects that OpenUI and every later step use. TargetHero must be
 * set through SetTargetHeroInfo before Init builds the list. Confirming sends both UIDs to the
 * server; the reply yields two reward choices, and the chosen one's resource ID is sent in a
 * second request before returning to the lobby.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeroCombineManager : MainUIParent
{
    /// <summary>
    /// Set at the end of Start; OpenUI does nothing until then.
    /// </summary>
    bool bIsStarted;

    GameObject HeroList_Root;
    GameObject Combine_Root;

    GameObject HeroTable;
    GameObject TargetButton;
    GameObject ConsumeButton;

    HeroInfo TargetHero;
    HeroInfo ConsumeHero;

    /// <summary>
    /// Item buttons in table child order; SortHeroes writes the sorted heroes into them by index.
    /// </summary>
    List<GameObject> ListHeroes = new List<GameObject>();
    UIStickerManager StickerMng;
    HeroItemStickerPool StickerPool = new HeroItemStickerPool();

    public HeroCombineManager()
    {        
    }

    private void Start()
    {
        // The sticker manager is found by object name in the scene, and the transform paths below
        // must exist.
        StickerMng = GameObject.Find("UIStickerManager").GetComponent<UIStickerManager>();
        StickerPool.Init(this.gameObject);

        HeroList_Root = gameObject.transform.FindChild("Anchor_Center/Panel_CombineMgrUI/Panel_HeroList").gameObject;
        Combine_Root = gameObject.transform.FindChild("Anchor_Center/Panel_CombineMgrUI/Panel_Combine").gameObject;

        HeroTable = HeroList_Root.transform.FindChild("Panel_HeroTable/HeroTable").gameObject;
        TargetButton = Combine_Root.transform.FindChild("Combine/Panel/CombineHero").gameObject;
        ConsumeButton = Combine_Root.transform.FindChild("Combine/Panel/CombineMaterial").gameObject;

        bIsStarted = true;
    }

    private void OnEnable()
    {
    }

    public void OpenUI()
    {
        // Before Start has run, the call is dropped rather than deferred, so the list stays
        // unbuilt until OpenUI is called again.
        if (bIsStarted)
            Init();
    }

    public override void OnCloseUI()
    {
        // Removes the transcend stickers placed by SortHeroes before hiding the screen.
        StickerMng.ClearTranscendList();
        gameObject.SetActive(false);
    }

    // -----------------------------------------
    // 리스트 초기화
    // -----------------------------------------
    bool IsCanConsume(HeroInfo hInfo)
    {
        // A hero qualifies only if it is not the target, not the account's shared hero, has
        // Transcend below 2, is at least level 30 with enchant at least 5, has the target's grade
        // and gets a negative result from IsExistHeroInDeck. For example, level 30 with enchant 4
        // is rejected. With no target set, nothing qualifies.
        if (hInfo == null ||
            TargetHero == null)
            return false;

        if (hInfo.UID == TargetHero.UID)
            return false;

        if( Singleton<AccountInfo>.instance.Account.SharedHeroUID == hInfo.UID )
            return false;

        if (hInfo.Transcend >= 2)
            return false;

        int level = (int)hInfo.Level;
        int enchant = (int)hInfo.Enchant;
        if (level < 30 || enchant < 5)
            return false;

        if (hInfo.Grade != TargetHero.Grade)
            return false;
        

        if (Singleton<AccountInfo>.instance.IsExistHeroInDeck(hInfo.UID) >= 0)
            return false;

        return true;
    }

    void ReleaseSticker(Transform tr)
    {
        // Stickers are hidden and moved under the sticker manager, so destroying the item
        // afterwards does not take them with it.
        Transform sticker = tr.FindChild("SpNewSticker");
        if (sticker != null)
        {
            sticker.gameObject.SetActive(false);
            sticker.transform.parent = StickerMng.transform;
        }

        sticker = tr.FindChild("TranscendSticker");
        if (sticker != null)
        {
            sticker.gameObject.SetActive(false);
            sticker.transform.parent = StickerMng.transform;
        }
    }

    void Reset()
    {
        // 소모 가능한 영웅 숫자만큼 리스트(Table) 초기화
        int HeroesCount_Can = 0;
        // Counts qualifying heroes first, then grows or shrinks the table to exactly that many
        // buttons. For example, 5 buttons and 3 qualifying heroes remove the last two.
        List<HeroInfo> listAllHeroes = new List<HeroInfo>(Singleton<AccountInfo>.instance.heroes.Values);
        for (int i = 0; i < listAllHeroes.Count; i++)
        {
            if (IsCanConsume(listAllHeroes[i]) == true)
                HeroesCount_Can++;
        }

        listAllHeroes.Clear();

        if (HeroTable.transform.childCount != HeroesCount_Can)
        {
            // 아이템 싹 비워버린다.
            if (HeroTable.transform.childCount > HeroesCount_Can)
            {
                while (HeroTable.transform.childCount != HeroesCount_Can)
                {
                    // Removes from the end and releases the stickers first; DestroyImmediate
                    // lowers childCount at once, so the loop ends.
                    Transform tChild = HeroTable.transform.GetChild(HeroTable.transform.childCount - 1);
                    ReleaseSticker(tChild);
                    DestroyImmediate(tChild.gameObject);
                }
            }
            else
            {
                while (HeroTable.transform.childCount != HeroesCount_Can)
                {
                    GameObject HeroItemButton = Instantiate(Resources.Load("Prefabs/UI/HeroItemButton"), Vector3.zero, Quaternion.identity) as GameObject;
                    // Appends the current child count to the clone's name, so the fourth button
                    // becomes HeroItemButton(Clone)3.
                    HeroItemButton.name += HeroTable.transform.childCount.ToString();
                    HeroItemButton.transform.parent = HeroTable.transform;
                    HeroItemButton.transform.localPosition = Vector3.zero;
                    HeroItemButton.transform.localRotation = Quaternion.identity;
                    HeroItemButton.transform.localScale = Vector3.one;
                    HeroItemButton.SendMessage("SelectItem", false);
                }
            }
        }

        HeroTable.GetComponent<UITable>().repositionNow = true;

        // ListHeroes 초기화
        ListHeroes.Clear();
        // ListHeroes is rebuilt from the table in child order, and each item is deselected and
        // passed to StickerPool.Pop, so every button starts unselected.
        for (int i = 0; i < HeroTable.transform.childCount; i++)
        {
            ListHeroes.Add(HeroTable.transform.GetChild(i).gameObject);
            ListHeroes[ListHeroes.Count - 1].SendMessage("SelectItem", false);
            StickerPool.Pop(ListHeroes[ListHeroes.Count - 1]);
        }
    }

    int HeroSortDelegate(HeroInfo h1, HeroInfo h2)
    {
        // Ranks higher grade first, then higher Transcend, level and enchant. Full ties fall back
        // to an ascending culture-sensitive string.Compare of the names. For example, grade 5
        // comes before grade 4, and at equal grade and Transcend, level 40 comes before level 35.
        // The same UID always compares equal.
        if (h1.UID == h2.UID)
            return 0;

        // 등급
        if (h1.Grade > h2.Grade) return -1;
        else if (h1.Grade < h2.Grade) return 1;

        // 초월
        if (h1.Transcend > h2.Transcend) return -1;
        else if (h1.Transcend < h2.Transcend) return 1;

        // 레벨
        if (h1.Level > h2.Level) return -1;
        else if (h1.Level < h2.Level) return 1;
        
        // 강화
        if (h1.Enchant > h2.Enchant) return -1;
        else if (h1.Enchant < h2.Enchant) return 1;

        // 이름
        ResCreature r1 = ResouceManager.instance.GetRes(h1.ResID);
        ResCreature r2 = ResouceManager.instance.GetRes(h2.ResID);
        return string.Compare(r1.GetHeroName(h1.Transcend), r2.GetHeroName(h2.Transcend));
    }

    void SortHeroes()
    {
        // Clears the previous transcend stickers before new ones are placed.
        StickerMng.ClearTranscendList();

        List<HeroInfo> listAllHeroes = new List<HeroInfo>(Singleton<AccountInfo>.instance.heroes.Values);
        // Filters in place: the index advances only when a hero is kept, because RemoveAt shifts
        // the next hero into position i.
        for (int i = 0; i < listAllHeroes.Count; )
        {
            if (IsCanConsume(listAllHeroes[i]) == false)
            {
                listAllHeroes.RemoveAt(i);
                continue;
            }

            i++;
        }

        // 정렬
        listAllHeroes.Sort(HeroSortDelegate);

        // 리스트에 데이터 입히기
        for (int i = 0; i < listAllHeroes.Count; i++)
        {
            // Indexing ListHeroes relies on Reset having sized the table to the same count from
            // the same IsCanConsume test, so Reset must run immediately before this.
            HeroItem hItem = ListHeroes[i].GetComponent<HeroItem>();

            // IsCanConsume rejects Transcend 2 and above, so every sticker set here shows 1.
            if (listAllHeroes[i].Transcend >= 1)
                StickerMng.SetTranscend(ListHeroes[i].transform, Vector3.zero, (int)listAllHeroes[i].Transcend);

            hItem.SetHeroInfo(listAllHeroes[i]);
        }

        listAllHeroes.Clear();
    }

    void Init()
    {
        // Reset must run before SortHeroes so that there are enough buttons to fill.
        Reset();
        SortHeroes();

        HeroTable.GetComponent<UITable>().repositionNow = true;

        // Redirects every UIButtonMessage and HeroItem below this object to this GameObject, so
        // their messages reach this component's handlers.
        UIButtonMessage[] uIButtonMessages = gameObject.GetComponentsInChildren<UIButtonMessage>();
        for (int i = 0; i < uIButtonMessages.Length; i++)
        {
            uIButtonMessages[i].target = gameObject;
        }

        HeroItem[] heroItems = gameObject.GetComponentsInChildren<HeroItem>();
        for (int i = 0; i < heroItems.Length; i++)
        {
            heroItems[i].target = gameObject;
        }

        // Re-shows the current target and empties the material slot.
        SetTargetHeroInfo(TargetHero);
        SetConsumeHeroInfo(null);
    }
    // -----------------------------------------
    // 진화 성공 팝업에서 교환 영웅 선택 시
    // -----------------------------------------
    void Ack_RequestHeroCombineReward(int iErrorCode)
    {
        // Returns to the lobby whatever the error code.
        GameObject.Find("MainLobbyController").SendMessage("ReturnLobby");
    }
    void Clicked_MessageBox_SelectedReward(bool bResult)
    {
        // 응답 처리.
        WebProtocol_HeroCombine_Selected protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroCombine_Selected)) as WebProtocol_HeroCombine_Selected;
        if(protocol != null)
        {
            // Sends, as a string, the resource ID of the hero currently selected in
            // PopupMessageBox_CombineSelect, regardless of bResult.
            protocol.heroResID = Singleton_PrefabUI<PopupMessageBox_CombineSelect>.instance.selectedHeroInfo.ResID.ToString();
            protocol.Request(Ack_RequestHeroCombineReward, Ack_RequestHeroCombineReward);
        }
    }
    // -----------------------------------------
    // 서버 통신 부분
    // -----------------------------------------
    void Ack_RequestHeroCombine(int iErrorCode)
    {
        // Only a zero code continues; any other code leaves the screen as it is.
        if (iErrorCode == 0)
        {
            WebProtocol_HeroCombine protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroCombine)) as WebProtocol_HeroCombine;
            if (protocol != null)
            {
                // Builds two HeroInfo objects for the choice popup from the first two reward IDs
                // in the reply; int.Parse throws if either is not an integer. Each gets UID "0" or
                // "1", level 1, enchant 0 and the grade of its resource.
                HeroInfo[] m_arrRewards = new HeroInfo[2];

                // 리워드 정보(임시) 생성
                m_arrRewards[0] = new HeroInfo();
                m_arrRewards[0].ResID = int.Parse(protocol.rewards[0]);

                m_arrRewards[1] = new HeroInfo();
                m_arrRewards[1].ResID = int.Parse(protocol.rewards[1]);

                for (int i = 0; i < m_arrRewards.Length; i++)
                {
                    m_arrRewards[i].UID = i.ToString();
                    m_arrRewards[i].Level = 1;
                    m_arrRewards[i].Enchant = 0;
                    m_arrRewards[i].Grade = ResouceManager.instance.GetRes(m_arrRewards[i].ResID).Grade;
                }
                
                Singleton_PrefabUI<PopupMessageBox_CombineSelect>.instance.MessageBox(m_arrRewards, Clicked_MessageBox_SelectedReward);
            }

        }
    }

    void RequestHeroCombine(int iErrorCode)
    {
        // The iErrorCode parameter is unused. If the protocol cannot be obtained,
        // Ack_RequestHeroCombine(-1) is called and does nothing further.
        WebProtocol_HeroCombine protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroCombine)) as WebProtocol_HeroCombine;
        if (protocol != null)
        {
            // Both TargetHero and ConsumeHero must be non-null here.
            protocol.heroUID = TargetHero.UID;
            protocol.materialUID = ConsumeHero.UID;

            protocol.Request(Ack_RequestHeroCombine, Ack_RequestHeroCombine);
        }
        else
        {
            Ack_RequestHeroCombine(-1);
        }
    }

    void Clicked_MessageBox_RequestCombine(bool bResult)
    {
        // Only a confirmed answer sends the request; declining leaves both slots unchanged.
        if (bResult == true)
        {
            RequestHeroCombine(0);
        }
        else
        {
        }
    }
    #region OnClick_

    // -----------------------------------------
    // Combine 버튼 선택
    // -----------------------------------------
    public void OnClick_Combine()
    {
        // Ignored while the tutorial is running.
        if( PopupUI_Tutorial2.bStartingNow == true ) return;

        // Checks run in order: a material must be chosen, then neither hero may carry a weapon,
        // armor or accessory ID. Each failure shows one confirm box and stops.
        if (ConsumeHero == null)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                                                                 Localization.Get("NoSelectedMaterial"),
                                                                 null,
                                                                 null,
                                                                 null, null,
                                                                 TextAlignment.Center,
                                                                 "Sound_Ui_lobby_button_click"
                                                                 );
            return;
        }

        // ArmorID, WeaponID, AccessoryID 체크
        if (string.IsNullOrEmpty(TargetHero.WeaponID) == false ||
            string.IsNullOrEmpty(TargetHero.ArmorID) == false ||
             string.IsNullOrEmpty(TargetHero.AccessoryID) == false)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                                                                 Localization.Get("DestroyTargetHaveItem"),
                                                                 null,
                                                                 null,
                                                                 null, null,
                                                                 TextAlignment.Center,
                                                                 "Sound_Ui_lobby_button_click"
                                                                 );
            return;
        }

        if (string.IsNullOrEmpty(ConsumeHero.WeaponID) == false ||
            string.IsNullOrEmpty(ConsumeHero.ArmorID) == false ||
             string.IsNullOrEmpty(ConsumeHero.AccessoryID) == false)
        {
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                                                                 Localization.Get("DestroyTargetHaveItem"),
                                                                 null,
                                                                 null,
                                                                 null, null,
                                                                 TextAlignment.Center,
                                                                 "Sound_Ui_lobby_button_click"
                                                                 );
            return;
        }

        // Both heroes are shown in the confirmation, and Clicked_MessageBox_RequestCombine
        // receives the answer.
        HeroInfo[] ConsumeHeroes = new HeroInfo[2];
        ConsumeHeroes[0] = TargetHero;
        ConsumeHeroes[1] = ConsumeHero;

        Singleton_PrefabUI<PopupMessageBox_WithHero>.instance.MessageBox(MessageBoxType.MBT_Both,
                                                                        Localization.Get("NotifyReallyCombineHero"),
                                                                        Clicked_MessageBox_RequestCombine,
                                                                        ConsumeHeroes,
                                                                        true,
                                                                        false,
                                                                        Localization.Get("UITopInfoHeroCombine"),
                                                                        Localization.Get("CombineConfirm"),
                                                                        null,
                                                                        TextAlignment.Center,
                                                                        7017,
                                                                        "Sound_Ui_lobby_button_click",
                                                                        "Sound_Ui_lobby_hero_evolution");
    }

    // -----------------------------------------
    // HeroItem list 선택
    // -----------------------------------------
    public void OnClick_HeroItem(GameObject Clicked)
    {
        // Ignored while the tutorial runs; Clicked is matched by reference against ListHeroes.
        if (Clicked == null || PopupUI_Tutorial2.bStartingNow == true) return;

        // If the clicked item is in the list, only it ends selected and goes through
        // StickerPool.Push with true; every other item is deselected and goes through Pop.
        for (int i = 0; i < ListHeroes.Count; i++)
        {
            if (ListHeroes[i] == Clicked)
            {

                ListHeroes[i].SendMessage("SelectItem", true);
                StickerPool.Push(ListHeroes[i], true);
            }
            else
            {
                ListHeroes[i].SendMessage("SelectItem", false);
                StickerPool.Pop(ListHeroes[i]);
            }
        }

        // The material is read from the clicked item's HeroItem; if the item has none,
        // GetComponent returns null and the call throws.
        SetConsumeHeroInfo(Clicked.GetComponent<HeroItem>().GetHeroInfo());
    }

    public void SetTargetHeroInfo(HeroInfo hInfo)
    {
        // Stores the hero and shows it on the slot button; the button reference is null until
        // Start has run, and the display is then skipped.
        TargetHero = hInfo;
        if (TargetButton != null) TargetButton.GetComponent<FormationButton>().SetHeroInfo(hInfo);
    }

    public void SetConsumeHeroInfo(HeroInfo hInfo)
    {
        // Unlike the tutorial screen, null is stored here, which empties the material slot.
        ConsumeHero = hInfo;
        if (ConsumeButton != null) ConsumeButton.GetComponent<FormationButton>().SetHeroInfo(hInfo);
    }
    #endregion
}
