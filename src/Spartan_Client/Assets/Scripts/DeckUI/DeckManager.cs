/*
 * Drives the deck screen, which holds a scrollable table of the account's heroes and a four-slot
 * formation for the selected party tab. Start resolves the scene objects once; OpenUI and Init
 * then rebuild the table. Reset sizes the hero buttons to the account's hero count, and SortHeroes
 * orders the heroes and applies stickers and deck badges. A small State machine changed only
 * through ChangeState controls clicks. In WaitForSelectFormation, a formation click places the
 * hero shown in HeroWindow into that slot through a server request, or by editing AccountInfo
 * directly when no protocol object is returned; in WaitForSelectSharedHero, a hero click asks to
 * set it as the shared hero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DeckManager : MainUIParent
{
	/// <summary>
	/// Click modes. ChangeState shows or hides the formation arrows and hero-list arrows as these
	/// modes are entered or left.
	/// </summary>
	public enum State
	{
		None,
		WaitForSelectFormation,
		OpenHeroWindow,
		WaitForSelectSharedHero,
	};

	/// <summary>
	/// Changed only through ChangeState, so the arrow visuals stay in step with the mode.
	/// </summary>
	State state = State.None;
	int SelectedDeckIndex = 0;
	public int selectedDeckIndex
	{
		get
		{
			return SelectedDeckIndex;
		}
	}

	/// <summary>
	/// Set at the end of Start; OpenUI does nothing until then because the looked-up objects are
	/// still null.
	/// </summary>
	bool bIsStarted = false;

	/// <summary>
	/// Hero buttons under HeroTable that carry a HeroItem, in child order; rebuilt by Reset and
	/// filled with heroes by SortHeroes.
	/// </summary>
	private List<GameObject> ListHeroes = new List<GameObject>(); 
	HeroInfo SelectedHeroInfo = null;
	public HeroInfo selectedHeroInfo
	{
		get
		{
			return SelectedHeroInfo; 
		}
		set
		{
			SelectedHeroInfo = value;
		}
	}
	GameObject HeroList_Root;
	GameObject Party_Root;
	/// <summary>
	/// Index 3 is the arena tab; indices match the deck index passed to SelectedPartyTab.
	/// </summary>
	UIButton[] PartyTabs = new UIButton[4];
	
	GameObject[] FormationsButtons = new GameObject[4];
	/// <summary>
	/// Per-slot effect object, turned on when AccountInfo reports party synergy for that slot.
	/// </summary>
	GameObject[] HeroDeckEffect = new GameObject[4];
	GameObject HeroTable;
	UILabel Label_HeroCount;

	private UIStickerManager StickerMng = null;
    /// <summary>
    /// Local offset used when the new-hero sticker is attached to a hero button.
    /// </summary>
    private Vector3 vNewStickerPos = new Vector3(29.0f, 44.0f, 0.0f);

	/// <summary>
	/// Gives and takes back the deck/shared badge on hero buttons; see SortHeroes for the position
	/// codes.
	/// </summary>
	HeroItemStickerPool StickerPool = new HeroItemStickerPool();

	GameObject BtArenaUI;

	void Start()
	{
		StickerPool.Init(gameObject);
		StickerMng = GameObject.Find("UIStickerManager").GetComponent<UIStickerManager>();

		HeroList_Root = gameObject.transform.Find("Anchor_Center/Panel_DeckMgrUI/Panel_HeroList").gameObject;
		Party_Root = gameObject.transform.Find("Anchor_Center/Panel_DeckMgrUI/Panel_PartyFormation").gameObject;

		// At or below this content version the arena hero management button is hidden.
		if( Launch.LaunchConfig.ContentVersion <= 1.0999f )
		{
			Party_Root.transform.Find("BtArenaHeroMng").gameObject.SetActive(false);
		}

		HeroTable = HeroList_Root.transform.Find("Panel_HeroTable/HeroTable").gameObject;
		// The first child of the table is kept as the shop button; Reset relies on it by counting
		// childCount minus one as hero items.
		if( HeroTable.transform.childCount > 0)
		{
			GotoShopButton = HeroTable.transform.GetChild(0).gameObject;
		}
        Label_HeroCount = HeroList_Root.transform.Find("Label_HeroCount").gameObject.GetComponent<UILabel>();

		BtArenaUI = Party_Root.transform.Find("BtArenaHeroMng").gameObject;

		FormationsButtons[0] = Party_Root.transform.Find("Formation/Panel/Formation_1").gameObject;
        FormationsButtons[1] = Party_Root.transform.Find("Formation/Panel/Formation_2").gameObject;
        FormationsButtons[2] = Party_Root.transform.Find("Formation/Panel/Formation_3").gameObject;
        FormationsButtons[3] = Party_Root.transform.Find("Formation/Panel/Formation_4").gameObject;

		HeroDeckEffect[0] = FormationsButtons[0].transform.Find("Background/Background/HeroDeckMoveObj").gameObject;
		HeroDeckEffect[1] = FormationsButtons[1].transform.Find("Background/Background/HeroDeckMoveObj").gameObject;
		HeroDeckEffect[2] = FormationsButtons[2].transform.Find("Background/Background/HeroDeckMoveObj").gameObject;
		HeroDeckEffect[3] = FormationsButtons[3].transform.Find("Background/Background/HeroDeckMoveObj").gameObject;

		PartyTabs[0] = Party_Root.transform.Find("PartyTabs/Button_Party1").GetComponent<UIButton>();
		PartyTabs[1] = Party_Root.transform.Find("PartyTabs/Button_Party2").GetComponent<UIButton>();
		PartyTabs[2] = Party_Root.transform.Find("PartyTabs/Button_Party3").GetComponent<UIButton>();
		PartyTabs[3] = Party_Root.transform.Find("PartyTabs/Button_Arena").GetComponent<UIButton>();

		// Tabs unlock by account level: below 20 only parties 1 and 2 show; from 20 to 39 party 3
		// also shows; from 40 the arena tab shows too.
		int AccountLevel = int.Parse(Singleton<AccountInfo>.instance.Account.Level);
		if (AccountLevel < 20 )
		{
			PartyTabs[2].gameObject.SetActive(false);
			PartyTabs[3].gameObject.SetActive(false);
		}
		else if (AccountLevel < 40)
		{
			PartyTabs[3].gameObject.SetActive(false);
		}

		bIsStarted = true;
	}

	void OnEnable()
	{
	}

	public void OpenUI()
	{
		if (bIsStarted)
		{
			// Called from outside; runs Init and, outside the tutorial, starts the free-shop poll
			// on the shop button.
			if (!HeroTable.activeSelf)
				HeroTable.SetActive(true);

			Init();

			if (PopupUI_Tutorial.IsTutorial())
			{
				GotoShopButton.SetActive(false);
			}
			else
			{
				GotoShopButton.SetActive(true);
				// The coroutine loops forever, but Unity stops coroutines when this GameObject is
				// deactivated in OnCloseUI, so each open starts only one live poll.
				StartCoroutine(CheckFreeShopCool());
			}
		}
	}

	public override void OnCloseUI()
	{
		// Pending selection modes are cancelled on close, while OpenHeroWindow is kept so the next
		// Init can reopen the window for the same hero.
		if(state == State.WaitForSelectFormation || state == State.WaitForSelectSharedHero)
			ChangeState(State.None);

		StickerMng.ClearStickerList();
		StickerMng.ClearTranscendList();

		gameObject.SetActive(false);
	}

    /// <summary>
    /// Moves the pooled sticker children back under the sticker manager before a hero button is
    /// destroyed, so the stickers survive DestroyImmediate and can be reused.
    /// </summary>
    private void ReleaseSticker(Transform tr)
    {
        Transform NewStickerTr = tr.Find("SpNewSticker");
        if (NewStickerTr != null)
        {
            NewStickerTr.gameObject.SetActive(false);
            NewStickerTr.parent = StickerMng.transform;
        }

        Transform TranscendTr = tr.Find("TranscendSticker");
        if (TranscendTr != null)
        {
            TranscendTr.gameObject.SetActive(false);
            TranscendTr.parent = StickerMng.transform;
        }
    }

	private void Reset()
	{
		// Number of hero buttons now in the table, excluding the shop button child.
		int IteamItemCount = HeroTable.transform.childCount - 1;
		if(IteamItemCount != Singleton<AccountInfo>.instance.GetHeroNum())
		{
			if(IteamItemCount > Singleton<AccountInfo>.instance.GetHeroNum())
			{
				int removeCount = IteamItemCount - Singleton<AccountInfo>.instance.GetHeroNum();
                int remove = 0;
                // Walks from the front: non-HeroItem children such as the shop button are skipped
                // by moving the index on, while a destroyed hero button makes the next child shift
                // into the same index. Example: 12 buttons and 10 heroes gives two removals, both
                // at index 1 if the shop button is child 0.
                while (removeCount > 0)
                {
                    Transform tr = HeroTable.transform.GetChild(remove);
                    if (tr.GetComponent<HeroItem>() == null)
                    {
                        remove++;
                        continue;
                    }
                    ReleaseSticker(tr);
                    GameObject.DestroyImmediate(tr.gameObject);
                    removeCount--;
                }
            }
			else
			{
				// Adds buttons until the count matches; each new button starts unselected and is
				// parented with identity local transform so UITable can lay it out.
				for(;IteamItemCount != Singleton<AccountInfo>.instance.GetHeroNum();++IteamItemCount)
				{					
					GameObject go = Instantiate( Resources.Load("Prefabs/UI/HeroItemButton"), Vector3.zero, Quaternion.identity ) as GameObject;
					go.transform.parent = HeroTable.transform;
					go.transform.localPosition = Vector3.zero;
					go.transform.localRotation = Quaternion.identity;
					go.transform.localScale = Vector3.one;
					go.SendMessage("SelectItem", false);
				}
			}
		}

		// Asks UITable to lay out again after children were added or removed.
		HeroTable.GetComponent<UITable>().repositionNow = true;
        ListHeroes.Clear();

		for (int i = 0; i < HeroTable.transform.childCount; i++)
		{
			GameObject go = HeroTable.transform.GetChild(i).gameObject;
			if( go.GetComponent<HeroItem>() != null )
				ListHeroes.Add(HeroTable.transform.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Comparison for List.Sort: the shared hero first, then normal heroes before enchant-only
	/// ones, then heroes in decks by deck index and slot order, then grade, transcend, level and
	/// enchant (all descending), then name. Example: a hero in deck 0 sorts before one in deck 2
	/// because 0 &lt; 2 returns -1.
	/// </summary>
	private int HeroSortDelegate(HeroInfo h1, HeroInfo h2)
	{
		if(h1.UID == h2.UID)
			return 0;

		// 공유 용병으로 체크되어있는 용병은 가장 앞쪽으로
		if(h1.UID == Singleton<AccountInfo>.instance.Account.SharedHeroUID)
			return -1;

		if(h2.UID == Singleton<AccountInfo>.instance.Account.SharedHeroUID)
			return 1;

		// 강화 전용 용병 추가
		if(h1.IsOnlyEnchant && !h2.IsOnlyEnchant)
			return 1;

		if(!h1.IsOnlyEnchant && h2.IsOnlyEnchant)
			return -1;

		// 부대에 속한 용병 정렬
		int h1index = Singleton<AccountInfo>.instance.IsExistHeroInDeck(h1.UID);
		int h2index = Singleton<AccountInfo>.instance.IsExistHeroInDeck(h2.UID);
		// Once either hero is in a deck, the deck ordering decides and the stat comparisons below
		// are never reached.
		if(h1index >= 0 || h2index >= 0)
		{
			if(h2index < 0)
				return -1;
			if(h1index < 0)
				return 1;

			if(h1index > h2index)
				return 1;

			if(h1index < h2index)
				return -1;

			// Both heroes are in the same deck here, so the two-argument lookup gives their
			// position within that deck.
			int h1Order = Singleton<AccountInfo>.instance.IsExistHeroInDeck(h1index, h1.UID);
			int h2Order = Singleton<AccountInfo>.instance.IsExistHeroInDeck(h2index, h2.UID);
			if(h1Order > h2Order)
				return 1;

			return -1;
		}

		if(h1.Grade > h2.Grade)
			return -1;
		if(h1.Grade < h2.Grade)
			return 1;

		if(h1.Transcend > h2.Transcend)
			return -1;
		if(h1.Transcend < h2.Transcend)
			return 1;

		if(h1.Level > h2.Level)
			return -1;
		if(h1.Level < h2.Level)
			return 1;

		if(h1.Enchant > h2.Enchant)
			return -1;
		if(h1.Enchant < h2.Enchant)
			return 1;

		ResCreature h1res = ResouceManager.instance.GetRes(h1.ResID);
		ResCreature h2res = ResouceManager.instance.GetRes(h2.ResID);

		// Final tie-break by the displayed name, which depends on the transcend level.
		return String.Compare(h1res.GetHeroName(h1.Transcend), h2res.GetHeroName(h2.Transcend));
	}

	/// <summary>
	/// Fills the existing buttons in sorted order. It relies on ListHeroes holding at least one
	/// button per hero in the dictionary, which Reset sizes from GetHeroNum before Init calls this.
	/// </summary>
	private void SortHeroes()
	{
		// Stickers are cleared first because they are re-attached below to whichever button now
		// shows that hero.
		StickerMng.ClearStickerList();
		StickerMng.ClearTranscendList();

		List<HeroInfo> SortList = new List<HeroInfo>(Singleton<AccountInfo>.instance.heroes.Values);
		SortList.Sort(HeroSortDelegate);

		for (int i = 0; i < SortList.Count; ++i)
		{
			HeroItem hero = ListHeroes[i].GetComponent<HeroItem>();
			hero.SetHeroInfo(SortList[i]);

			if(SortList[i].bIsNew)
			{
				// The new flag is consumed on the first display, so the sticker appears only once
				// per hero.
				SortList[i].bIsNew = false;
				hero.bSetNewSticker = true;

                StickerMng.SetSticker(ListHeroes[i].transform, vNewStickerPos);
			}

            if (SortList[i].Transcend > 0.0f)
            {
                StickerMng.SetTranscend(ListHeroes[i].transform, Vector3.zero, (int)SortList[i].Transcend);
            }

			if (SelectedHeroInfo != null && SelectedHeroInfo.UID == SortList[i].UID)
				ListHeroes[i].SendMessage("SelectItem", true);
			else
				ListHeroes[i].SendMessage("SelectItem", false);

			int heroIndex = Singleton<AccountInfo>.instance.IsExistHeroInDeck(SortList[i].UID);
			byte pos = 0;
			// Position
			if (heroIndex < 0 && Singleton<AccountInfo>.instance.Account.SharedHeroUID != SortList[i].UID)
			{
				StickerPool.Pop(ListHeroes[i].gameObject);
				continue;
			}

			// Badge position code: 1 for deck index 0 to 3, 2 for index 4 and above, and 0 when
			// the hero is only the shared hero.
			if (heroIndex >= 0)
			{
				if (heroIndex >= 4)
				{
					pos = 2;
				}
				else
				{
					pos = 1;
				}
			}

			bool sharedHero = Singleton<AccountInfo>.instance.Account.SharedHeroUID == SortList[i].UID;

			StickerPool.Push(ListHeroes[i].gameObject, pos, sharedHero);
		}

		SortList.Clear();
	}

	/// <summary>
	/// Full rebuild: resize, sort and re-layout the table, refresh the count label, select a party
	/// tab, and point every UIButtonMessage and HeroItem at this object. Buttons created by Reset
	/// send their clicks here because of this step.
	/// </summary>
	public void Init()
	{
		Reset();

		SortHeroes();
        HeroTable.GetComponent<UITable>().repositionNow = true;

        // Shows buttons in use against the account's maximum hero inventory, for example "10/30".
        Label_HeroCount.text = string.Format("{0}/{1}", ListHeroes.Count, (int)Singleton<AccountInfo>.instance.Account.MaxHeroInvenCount);

		// Coming from the hero mode screen always opens party 1; otherwise the deck index stored
		// in AccountInfo is restored.
		if ( ScreenChanger.OldUIState == ScreenChanger.ECurrentUIState.ModeHero )
		{
			SelectedPartyTab(0);
		}
		else
		{
			SelectedPartyTab(Singleton<AccountInfo>.instance.currentDeckIndex);
		}

        UIButtonMessage[] uibuttons = gameObject.GetComponentsInChildren<UIButtonMessage>();
        for (int i = 0; i < uibuttons.Length; i++)
        {
            uibuttons[i].target = gameObject;
        }

        HeroItem[] heroItem = gameObject.GetComponentsInChildren<HeroItem>();
        for (int i = 0; i < heroItem.Length; i++)
        {
            heroItem[i].target = gameObject;
        }

		// After a rebuild, for example after selling, the hero window is reopened by simulating a
		// click on the selected hero; if that hero is gone, the mode falls back to None.
		if(state == State.OpenHeroWindow)
		{
			bool bIsClosedState = false;
			if (SelectedHeroInfo != null)
			{
				for (int i = 0; i < ListHeroes.Count; i++)
				{
					if (SelectedHeroInfo.UID == ListHeroes[i].GetComponent<HeroItem>().GetHeroInfo().UID)
					{
						OnClick_HeroItem(ListHeroes[i]);
						bIsClosedState = true;
						break;
					}
				}
			}
			if(bIsClosedState == false)
				ChangeState(State.None);
		}
	}

    /// <summary>
    /// Recomputes synergy for the deck, then shows each slot's hero (GetHero may return null for an
    /// empty slot) and toggles its synergy effect.
    /// </summary>
    private void UpdatePartyDeckUI(int DeckIndex)
    {
        Singleton<AccountInfo>.instance.UpdatePartySynergy(DeckIndex);

        for (int i = 0; i < 4; i++)
        {
            HeroInfo hInfo = Singleton<AccountInfo>.instance.GetHero(DeckIndex, i);

            FormationsButtons[i].GetComponent<FormationButton>().SetHeroInfo(hInfo);
			
            if (Singleton<AccountInfo>.instance.GetHeroPartySynergy(DeckIndex, i))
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
	/// Also writes AccountInfo.currentDeckIndex, so the choice persists beyond this screen. Hidden
	/// tabs keep their sprite.
	/// </summary>
	private void SelectedPartyTab(int Index)
	{
		Singleton<AccountInfo>.instance.currentDeckIndex = Index;
		SelectedDeckIndex = Index;
        UpdatePartyDeckUI(Index);

		for(int i = 0 ; i < 4 ; ++i)
		{
			if (PartyTabs[i].gameObject.activeSelf == false)
				continue;
			
			if(i == Index)
			{
				PartyTabs[i].normalSprite = "HeroTabOn";
			}
			else
			{
				PartyTabs[i].normalSprite = "HeroTabOff";
			}
		}

		// The arrow layout depends on which deck is shown, so it is recomputed when switching tabs
		// mid-selection.
		if (state == State.WaitForSelectFormation )
		{
			ShowArrow(true);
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

	public void OnClick_Arena()
	{
		SelectedPartyTab(3);
	}
	
	/// <summary>
	/// Called for both success and failure; the list is re-sorted so the shared hero moves to the
	/// front, and the mode returns to None.
	/// </summary>
	void NetworkCallback_SharedHero(int iErrorCode)
	{
		SortHeroes();
		ChangeState(State.None);
	}

	/// <summary>
	/// Answer from the shared-hero confirmation box. Without a protocol object the shared UID is
	/// set locally and the callback is called directly with 0.
	/// </summary>
	void NotifyChangeSharedHero(bool bResult)
	{
		if (bResult == true)
		{
			WebProtocol_SharedHero_Change protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_SharedHero_Change)) as WebProtocol_SharedHero_Change;
			
			if (protocol != null)
			{
				protocol.heroUID = SelectedHeroInfo.UID;
				protocol.Request(NetworkCallback_SharedHero, NetworkCallback_SharedHero);
			}
			else
			{
				Singleton<AccountInfo>.instance.Account.SharedHeroUID = SelectedHeroInfo.UID;
				
				NetworkCallback_SharedHero(0);
			}
		}
		else
		{
			ChangeState(State.None);
		}
	}

	/// <summary>
	/// Marks only the clicked button as selected and drops its new sticker. In shared-hero mode it
	/// asks for confirmation, ignoring enchant-only heroes. Otherwise enchant-only heroes open the
	/// sell dialog and others open the hero window.
	/// </summary>
	public void OnClick_HeroItem(GameObject Clicked)
	{
		if (Clicked == null)
			return;
		// 체크 표시 하기
		
		for (int i = 0; i < ListHeroes.Count; ++i)
		{
			if (ListHeroes[i] == Clicked)
			{
				ListHeroes[i].SendMessage("SelectItem", true);
			}
			else
			{
				ListHeroes[i].SendMessage("SelectItem", false);
			}
		}
		HeroItem item = Clicked.GetComponent<HeroItem>();
		SelectedHeroInfo = item.GetHeroInfo();
        if (SelectedHeroInfo == null)
            return;

        Transform NewStickerTr = item.transform.Find("SpNewSticker");
        if (NewStickerTr != null)
        {
            NewStickerTr.gameObject.SetActive(false);
            NewStickerTr.parent = StickerMng.transform;
            item.bSetNewSticker = false;
        }

		if (state == State.WaitForSelectSharedHero)
		{
			if (SelectedHeroInfo.IsOnlyEnchant)
				return;

			// 메시지 창
			Singleton_PrefabUI<PopupMessageBox>.instance.SetConfirmName(Localization.Get("Yes"));
			Singleton_PrefabUI<PopupMessageBox>.instance.SetCancelName(Localization.Get("No"));
			string Msg = string.Format(Localization.Get("NotifyShareHero"), (int)SelectedHeroInfo.Grade, ResouceManager.instance.GetRes(SelectedHeroInfo.ResID).GetHeroName(SelectedHeroInfo.Transcend));
			// Placeholders in the localized text are filled with the grade number and the hero's
			// displayed name.
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Msg, NotifyChangeSharedHero, null, null, null, TextAlignment.Center );
		}
		else
		{
			if(SelectedHeroInfo.IsOnlyEnchant)
			{
				OpenSellWindow();
			}
			else
			{
				OpenHeroWindow(SelectedHeroInfo);
				if(PopupUI_Tutorial.IsTutorial())
					Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
			}
		}
	}
	
	/// <summary>
	/// Shows the matching notice and returns true when the selected hero is in any deck or is the
	/// shared hero.
	/// </summary>
	bool CheckHeroInDeckOrShared(String msgInDeck, String msgShared)
	{
		if (Singleton<AccountInfo>.instance.IsExistHeroInDeck(SelectedHeroInfo.UID) >= 0)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, msgInDeck);
			return true;
		}
		if(Singleton<AccountInfo>.instance.Account.SharedHeroUID == SelectedHeroInfo.UID)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, msgShared);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Builds the sell dialog: below grade 3 it uses the normal title, and from grade 3 up it uses
	/// a red warning title (the [FF0000] prefix is an NGUI colour tag). The body is filled with
	/// grade, name and the price from GetHeroPrice.
	/// </summary>
	void OpenSellWindow()
	{
		if (SelectedHeroInfo == null)
			return;

		String MsgType2;
		String MsgTitle;
		if (SelectedHeroInfo.Grade < 3)
		{
			MsgType2= Localization.Get("HeroSellUnder3Grade");
			MsgTitle = Localization.Get("HeroSell");
		}
		else
		{
			MsgType2 = Localization.Get("HeroSellAbove3Grade");
			MsgTitle = "[FF0000]" + Localization.Get("Warning");
		}
		
		int getGold = ResouceManager.instance.GetHeroPrice((int)SelectedHeroInfo.Grade, (int)SelectedHeroInfo.Enchant, (int)SelectedHeroInfo.Level );
		MsgType2 = string.Format(MsgType2, ((int)SelectedHeroInfo.Grade)
												, ResouceManager.instance.GetRes(SelectedHeroInfo.ResID).GetHeroName(SelectedHeroInfo.Transcend)
												, getGold);
		String MsgBtnName = Localization.Get("SellConfirm");
		HeroInfo[] heroObj = new HeroInfo[] { SelectedHeroInfo };
		Singleton_PrefabUI<PopupMessageBox_WithHero>.instance.MessageBox(MessageBoxType.MBT_Both, Localization.Get("HeroSellOnlyEnchant")
																														+ MsgType2
																										, ClickedMessageBox_Sell, heroObj, false, false
																										, MsgTitle, MsgBtnName);
		Singleton_PrefabUI<PopupMessageBox_WithHero>.instance.selectedHeroInfo = SelectedHeroInfo;
	}
	
	/// <summary>
	/// Called for both outcomes of the sell request; Init rebuilds the table so the sold hero's
	/// button is removed.
	/// </summary>
	void Ack_HeroSell( int iErrorCode )
	{
		Init();
	}
	
	void ClickedMessageBox_Sell( bool bResult )
	{
		if (bResult)
		{
			// A hero with any weapon, armor or accessory equipped cannot be sold; the user is told
			// and no request is sent.
			if (!string.IsNullOrEmpty(SelectedHeroInfo.WeaponID) || !string.IsNullOrEmpty(SelectedHeroInfo.ArmorID) || !string.IsNullOrEmpty(SelectedHeroInfo.AccessoryID))
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("DestroyTargetHaveItem"));
				return;
			}
			
			WebProtocol_HeroSell protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroSell)) as WebProtocol_HeroSell;
			if (protocol != null)
			{
				protocol.heroUID = SelectedHeroInfo.UID;
				protocol.Request(Ack_HeroSell, Ack_HeroSell);
			}
		}
	}

	/// <summary>
	/// On success the tutorial moves a step; on failure the game reloads scene 0. Either way
	/// formation clicks are unblocked.
	/// </summary>
	void NetworkCallback_UpdateTutorialStep(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			if (PopupUI_Tutorial.IsTutorial())
				Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
		}
		else
		{
			Application.LoadLevel(0);
		}
		bBlockButton = false;
	}

	void RequestTutorialStep()
	{
		bBlockButton = true;
		// When no request object is returned, the callback is run at once with success so the
		// tutorial still moves on.
		if( Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_TutorialUpdate), NetworkCallback_UpdateTutorialStep, NetworkCallback_UpdateTutorialStep) == null )
		{
			NetworkCallback_UpdateTutorialStep(0);
		}
	}

	/// <summary>
	/// Shared by join and swap, for both success and failure. It unblocks clicks and leaves
	/// selection mode before checking the code, and advances the tutorial only at its join-party
	/// steps.
	/// </summary>
	void Ack_JoinParty(int iErrorCode)
	{
		bBlockButton = false;
		CompletedSelectFormation();
		if (iErrorCode == 0)
		{
			if (PopupUI_Tutorial.IsTutorial())
			{
				if (Singleton<AccountInfo>.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.JoinParty ||
				Singleton<AccountInfo>.instance.Account.tutorialStep == PopupUI_Tutorial.eTutorialStep.JoinParty2)
					RequestTutorialStep();
			}
		}
		else
		{
			if (PopupUI_Tutorial.IsTutorial())
				Application.LoadLevel(0);
		}
	}

	/// <summary>
	/// Moves a hero already in this deck from its current slot to SlotIndex. The offline branch
	/// applies the change locally and reports success.
	/// </summary>
	void Request_SwapParty(int DeckIndex, int SlotIndex, string HeroUID)
	{
		WebProtocol_PartySwap protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_PartySwap)) as WebProtocol_PartySwap;
		if(protocol)
		{
			int fromSlotIndex = -1, toSlotIndex = -1;
			fromSlotIndex = Singleton<AccountInfo>.instance.GetSlotInDeck(DeckIndex, HeroUID);
			toSlotIndex = SlotIndex;

			protocol.partyIndex = DeckIndex;
			protocol.fromSlotIndex = fromSlotIndex;
			protocol.toSlotIndex = toSlotIndex;
			protocol.heroUID = HeroUID;

			protocol.Request(Ack_JoinParty, Ack_JoinParty);
		}
		else
		{
			Singleton<AccountInfo>.instance.ReplaceDeckInfo(DeckIndex, SlotIndex, HeroUID);
			Ack_JoinParty(0);
		}
	}

	/// <summary>
	/// Puts a hero not yet in this deck into a slot, blocking formation clicks until Ack_JoinParty
	/// runs.
	/// </summary>
	void Request_JoinParty(int DeckIndex, int SlotIndex, string HeroUID, int ResIndex)
	{
		bBlockButton = true;
		WebProtocol_PartyJoin protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_PartyJoin)) as WebProtocol_PartyJoin;
		if(protocol)
		{
			protocol.partyIndex = DeckIndex;
			protocol.slotIndex = SlotIndex;
			protocol.heroUID = HeroUID;
			protocol.heroResIndex = ResIndex;
			
			protocol.Request(Ack_JoinParty, Ack_JoinParty);
		}
		else
		{
			Singleton<AccountInfo>.instance.SetDeckInfo(DeckIndex, SlotIndex, HeroUID);
			Ack_JoinParty(0);
		}
	}

	/// <summary>
	/// Outside selection mode, a click shows the slot's hero in the hero window and marks it in the
	/// list. In selection mode it places the HeroWindow's hero, cancelling when the window has no
	/// hero or the slot already holds that hero.
	/// </summary>
	void SelectedFormation(int i)
	{
		if (bBlockButton)
			return;
		if (state != State.WaitForSelectFormation)
		{
			HeroInfo hInfo = Singleton<AccountInfo>.instance.GetHero(SelectedDeckIndex, i);

			if(hInfo != null)
			{
				SelectedHeroInfo = hInfo;
				for (int j = 0; j < ListHeroes.Count; ++j)
				{
					HeroItem item = ListHeroes[j].GetComponent<HeroItem>();
					if (SelectedHeroInfo == item.GetHeroInfo())
					{
						ListHeroes[j].SendMessage("SelectItem", true);
					}
					else
					{
						ListHeroes[j].SendMessage("SelectItem", false);
					}
				}
				
				// 정보 보이기
				OpenHeroWindow(hInfo);
			}
			return;
		}

		if(Singleton_PrefabUI<HeroWindow>.instance.HeroInfo == null)
		{
			CompletedSelectFormation();
			return;
		}

		HeroInfo existInfo = Singleton<AccountInfo>.instance.GetHero( SelectedDeckIndex, i );
		if(existInfo != null)
		{
			if ( Singleton_PrefabUI<HeroWindow>.instance.HeroInfo.UID == existInfo.UID )
			{
				CompletedSelectFormation();
				return;			
			}
		}

		// Only one hero of a group may be in a deck. If another hero of the same group sits in
		// slot 2, clicks on slots 0, 1 and 3 are ignored and slot 2 is replaced.
		int SameResIDInDeck = GetSameResIDInDeck(SelectedDeckIndex);
		if(SameResIDInDeck >= 0)
		{
			if(SameResIDInDeck != i)
			{
				return;
			}
		}

		// A hero already in this deck is swapped to the slot; any other hero joins the deck.
		if (Singleton<AccountInfo>.instance.IsExistHeroInDeck(SelectedDeckIndex, Singleton_PrefabUI<HeroWindow>.instance.HeroInfo.UID) >= 0 )
		{
			// Swap
			Request_SwapParty( SelectedDeckIndex, i, Singleton_PrefabUI<HeroWindow>.instance.HeroInfo.UID );
		}
		else
		{
			// Put
			Request_JoinParty( SelectedDeckIndex, i, Singleton_PrefabUI<HeroWindow>.instance.HeroInfo.UID, Singleton_PrefabUI<HeroWindow>.instance.HeroInfo.ResID);
		}
	}

	public void OnClick_Formation1()
	{
		SelectedFormation(0);
	}	
	public void OnClick_Formation2()
	{
		SelectedFormation(1);
	}
	public void OnClick_Formation3()
	{
		SelectedFormation(2);
	}
	public void OnClick_Formation4()
	{
		SelectedFormation(3);
	}
	public void OnClick_SharedHero()
	{
		ChangeState(State.WaitForSelectSharedHero);		
	}

	void ShowHeroListArrow(bool bShow)
	{
		for (int i = 0; i < ListHeroes.Count; ++i)
		{
			HeroInfo info = ListHeroes[i].GetComponent<HeroItem>().GetHeroInfo();
			if (info == null)
				continue;
			if (info.IsOnlyEnchant)
				continue;

			ListHeroes[i].GetComponent<HeroItem>().ActiveArrow(bShow);
		}
	}

	public void CloseHeroWindow()
	{
		Singleton_PrefabUI<HeroWindow>.instance.CloseWindow(true);
		ChangeState(State.None);
	}

	/// <summary>
	/// Opening the window puts the screen in OpenHeroWindow mode, which Init uses to restore the
	/// window after a rebuild.
	/// </summary>
	public void OpenHeroWindow(HeroInfo hInfo)
	{
		Singleton_PrefabUI<HeroWindow>.instance.OpenWindow(this, hInfo);
		ChangeState(State.OpenHeroWindow);
	}

	/// <summary>
	/// Called to start placing the window's hero. The window is closed first, and selection mode
	/// starts only if it still reports a hero.
	/// </summary>
	public void WaitForSelectFormation()
	{
		CloseHeroWindow();

		if(Singleton_PrefabUI<HeroWindow>.instance.HeroInfo == null)
			return;

		ChangeState(State.WaitForSelectFormation);
	}

	/// <summary>
	/// Switches to the first deck tab, checked from 0 to 3, that contains the hero, unless the
	/// current deck already has it.
	/// </summary>
	void MoveTabExistHero(String HeroUID)
	{
		// 이미 이 부대에 있으면 리턴
		if (Singleton<AccountInfo>.instance.IsExistHeroInDeck(SelectedDeckIndex, HeroUID) >= 0)
			return;

		for (int i = 0; i < 4; ++i)
		{
			if (Singleton<AccountInfo>.instance.IsExistHeroInDeck(i, HeroUID) >= 0)
			{
				// 탭 이동
				SelectedPartyTab(i);
				break;
			}
		}
	}

	/// <summary>
	/// Leaves selection mode, which hides the arrows, then refreshes the slots and the hero order
	/// to show the new formation.
	/// </summary>
	public void CompletedSelectFormation()
	{
		ChangeState(State.None);
		UpdatePartyDeckUI(SelectedDeckIndex);

		SortHeroes();
	}

	void Ack_LeftParty(int iErrorCode)
	{
        UpdatePartyDeckUI(SelectedDeckIndex);
		SortHeroes();
	}

	void Ack_LeftParty_All(int iErrorCode)
	{
        UpdatePartyDeckUI(SelectedDeckIndex);
		SortHeroes();
	}

	void Request_LeftParty(String HeroUID)
	{
		WebProtocol_PartyLeft protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_PartyLeft)) as WebProtocol_PartyLeft;
		if(protocol)
		{
			protocol.heroUID = HeroUID;
			protocol.partyIndex = SelectedDeckIndex;

			protocol.Request(Ack_LeftParty, Ack_LeftParty);
		}
		else
		{
			Singleton<AccountInfo>.instance.RemoveHeroInDeck(SelectedDeckIndex, HeroUID);
			Ack_LeftParty(0);
		}
	}
	
	void Request_LeftParty_All(String HeroUID)
	{
		WebProtocol_PartyLeft_All protocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_PartyLeft_All)) as WebProtocol_PartyLeft_All;
		if(protocol)
		{
			protocol.heroUID = HeroUID;

			protocol.Request(Ack_LeftParty_All, Ack_LeftParty_All);
		}
		else
		{
			Singleton<AccountInfo>.instance.RemoveHeroInDeck(HeroUID);

			Ack_LeftParty_All(0);
		}
	}

	/// <summary>
	/// With bInAllDeck false and the hero in the current deck, it leaves only this deck; in every
	/// other case, including a hero not in this deck, the request removes it from all decks.
	/// </summary>
	public void LeftParty(String HeroUID, bool bInAllDeck = false)
	{
		CloseHeroWindow();

		bool PartyLeft = false;
		if(bInAllDeck == false)
			PartyLeft = Singleton<AccountInfo>.instance.IsExistHeroInDeck(SelectedDeckIndex, HeroUID) >= 0;

		if( PartyLeft )
			Request_LeftParty( HeroUID );
		else
			Request_LeftParty_All( HeroUID );
	}

	/// <summary>
	/// Returns the slot of a different hero in the deck whose resource group matches the
	/// HeroWindow's hero, or -1 when there is none or the window has no hero.
	/// </summary>
	private int GetSameResIDInDeck(int iDeckIndex)
	{
		if (Singleton_PrefabUI<HeroWindow>.instance.HeroInfo == null)
			return -1;

		DeckInfo deck = Singleton<AccountInfo>.instance.GetDeckInfo(iDeckIndex);
		for(int i=0; i<deck.Length; ++i)
		{
			HeroInfo hero = Singleton<AccountInfo>.instance.GetHero(iDeckIndex, i);
			if (hero == null)
				continue;

			ResCreature newResInfo = ResouceManager.instance.GetRes(hero.ResID);
			ResCreature curResInfo = ResouceManager.instance.GetRes(Singleton_PrefabUI<HeroWindow>.instance.HeroInfo.ResID);
			if (newResInfo == null || curResInfo == null)
				continue;

			if(newResInfo.GroudID == curResInfo.GroudID)
			{
				if (hero.UID != Singleton_PrefabUI<HeroWindow>.instance.HeroInfo.UID)
					return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// With b true, the slot holding the window's hero is shown as selected. When a same-group hero
	/// blocks the deck, every other slot gets no marker, and the remaining slots get an arrow. With
	/// b false all markers and arrows are cleared.
	/// </summary>
	private void ShowArrow(bool b)
	{
		int SameResIDInDeck = GetSameResIDInDeck(SelectedDeckIndex);

		for (int i = 0; i < 4; ++i)
		{
			if (b)
			{
				HeroInfo hInfo = Singleton<AccountInfo>.instance.GetHero(SelectedDeckIndex, i);

				if (hInfo != null && Singleton_PrefabUI<HeroWindow>.instance.HeroInfo != null && hInfo.UID == Singleton_PrefabUI<HeroWindow>.instance.HeroInfo.UID)
				{
					FormationsButtons[i].GetComponent<FormationButton>().SetActiveArrow(false);
					FormationsButtons[i].GetComponent<FormationButton>().SetActiveSelect(true);
					continue;
				}
				else if (SameResIDInDeck >= 0 && SameResIDInDeck != i)
				{
					FormationsButtons[i].GetComponent<FormationButton>().SetActiveArrow(false);
					FormationsButtons[i].GetComponent<FormationButton>().SetActiveSelect(false);
					continue;
				}
			}
            FormationsButtons[i].GetComponent<FormationButton>().SetActiveSelect(false);
			FormationsButtons[i].GetComponent<FormationButton>().SetActiveArrow(b);
		}
	}

	/// <summary>
	/// Repeated requests for the current state are ignored so the enter/leave visuals run once.
	/// Leaving effects are applied before state is overwritten.
	/// </summary>
	void ChangeState(State InState)
	{
		if (InState == state)
			return;

		if(InState == State.WaitForSelectFormation)
		{
			ShowArrow(true);

			if(PopupUI_Tutorial.IsTutorial())
				Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
		}

		if(state == State.WaitForSelectFormation)
			ShowArrow(false);

		if (InState == State.WaitForSelectSharedHero)
			ShowHeroListArrow(true);

		if (state == State.WaitForSelectSharedHero)
			ShowHeroListArrow(false);

		state = InState;
	}
	
	public void MoveShopUI()
	{
        // Does nothing when the gacha screen is already on top of the ScreenChanger stack;
        // otherwise it opens it on tab 0 through the lobby controller.
        if (ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.Gacha)
            return;
          
	    transform.parent.Find("GachaUI").GetComponent<GachaUI>().SetInitTabNum(0);
		GameObject MainLobbyController = GameObject.Find("MainLobbyController");	
		MainLobbyController.SendMessage("OnClickGachaUI");		
	}

	public void OnClickArenaDeckMng()
	{
		GameObject MainLobbyController = GameObject.Find("MainLobbyController");	
		MainLobbyController.SendMessage("OnClickArenaUI");
	}

	GameObject GotoShopButton;
	private bool bBlockButton = false;

	/// <summary>
	/// Collects the free-time shop entries of every BuyType 0 shop that has a FreeTimeIndex. It
	/// then rechecks every five seconds and shows the free-pick label while any of them can be
	/// used.
	/// </summary>
	private IEnumerator CheckFreeShopCool()
	{
		System.Collections.Generic.List<ResShop> ListShop = new System.Collections.Generic.List<ResShop>();

		foreach (System.Collections.Generic.KeyValuePair<int, ResShop> shop in ResouceManager.instance.GetResShopDic())
		{
			if (shop.Value.BuyType == 0 && shop.Value.FreeTimeIndex > 0)
			{
				ResShop FreeRes = ResouceManager.instance.GetResShop(shop.Value.FreeTimeIndex);
				ListShop.Add(FreeRes);
			}
		}

		GameObject LbFreePick = GotoShopButton.transform.Find("LbFreePick").gameObject;
		while (true)
		{
			bool bActive = false;
			for (int i = 0; i < ListShop.Count; ++i)
			{
				if (Singleton<AccountInfo>.instance.CheckCanUseFreeShop(ListShop[i]))
				{
					bActive = true;
					break;
				}
			}

			if (bActive)
			{
				if (!LbFreePick.activeSelf)
					LbFreePick.SetActive(true);
			}
			else
			{
				if (LbFreePick.activeSelf)
					LbFreePick.SetActive(false);
			}

			yield return new WaitForSeconds(5);
		}
    }
}
