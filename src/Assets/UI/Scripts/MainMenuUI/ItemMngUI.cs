/*
 * Runs the lobby equipment screen: a scrolling grid of unequipped items, a scrolling list of
 * heroes with equipment slots, and popups for item details, selling and equip or unequip. InitMng
 * rebuilds SortItemInfoList and SortHeroInfoList from AccountInfo and hands their sizes to two
 * recycling drag panels, which call back NotifyCreate* once per pooled row and NotifyUpdate*
 * whenever a row is shown for a data index. Equip runs in two steps: OnSelectItem and OnClickEquip
 * highlight matching hero slots, then OnSelectSlotItem sends the request. Server acks then patch
 * the sorted list in place instead of rebuilding it. Tutorial mode changes several branches and
 * advances the tutorial step after key clicks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ItemMngUI : MainUIParent
{
	/// <summary>
	/// One entry per pooled grid row, indexed by UIListItem.nCreateIndex, holding that row's item
	/// cells.
	/// </summary>
	private List<ItemMngUI.SItemSet> ItemList = new List<ItemMngUI.SItemSet>();

	/// <summary>
	/// Pooled hero rows indexed by nCreateIndex; OnSelectSlotItem and the acks index it with a
	/// slot's HeroListIndex, which NotifyCreateHero passes to Init as the row's nCreateIndex.
	/// </summary>
	private List<UIItemHeroList> HeroList = new List<UIItemHeroList>();

	/// <summary>
	/// Unequipped items in display order; outside tutorial, index 0 holds a filler entry, so the
	/// shown item count is Count - 1.
	/// </summary>
	private List<HeroInfo> SortHeroInfoList = new List<HeroInfo>();

	private List<EquipmentInfo> SortItemInfoList = new List<EquipmentInfo>();

	private StringBuilder sb = new StringBuilder();

	/// <summary>
	/// Local offset at which the "new" sticker is placed on an item cell.
	/// </summary>
	private Vector3 vNewStickerPos = new Vector3(18f, 32f, 0f);

	private bool bInitUI;

	private UIItemData PopupItem;

	private GameObject PnGradation;

	private UILabel LbItemCount;

	private UILabel LbSmeltMaterialCount;

	private UIGrid ItemGrid;

	private UIDraggablePanelEx ItemDragPanel;

	/// <summary>
	/// Only cleared here on close; nothing in this class assigns it.
	/// </summary>
	private GameObject OldSelectImage;

	private EquipmentInfo SelectedItemInfo;

	[HideInInspector]
	public UIItemData SelectedItem;

	/// <summary>
	/// Hero row and slot picked by the last OnSelectSlotItem; the equip and unequip acks read them
	/// after the server replies.
	/// </summary>
	private int UnEquipHeroSelectIdx;

	private int UnEquipSlotSelectIdx;

	private GameObject PN_SellPopup;

	private UIItemData SellUIItem;

	private UILabel LbSellDesc;

	private UILabel LbSellTitle;

	private GameObject PnItemPopup;

	private UIStatusLabel ItemPopupStatus;

	private UILabel LbPopupItemName;

	private UILabel LbPopupItemEnchantLevel;

	private UISprite SpPopupItemImage;

	private UISprite SpSellGradeBG;

	private UISprite SP_EqItemGrade;

	private UIButton BtEquipButton;

	private UILabel LbEquipButton;

	private HeroInfo SelectedHeroInfo;

	private GameObject RootHeroList;

	private UIDraggablePanelEx PnDragHeroList;

	private UIGrid HeroListGrid;

	/// <summary>
	/// True while OnClickEquip's slot highlighting is active, so rows recycled during scrolling get
	/// the highlight again.
	/// </summary>
	private bool bActiveSlot;

	private int ActiveSlotIndex;

	private UIStickerManager StickerMng;

	private GameObject GotoShopButton;

	private UIButton BtEvolution;

	private UIButton BtDivide;

	private UIButton BtSmelt;

	private GameObject GoLock;

	private GameObject BlEvolution;

	private GameObject BlDivide;

	private GameObject BlSmelt;

	private TooltipWithTitle ToolTip;

	/// <summary>
	/// Set while an equip request (and, in tutorial, the follow-up tutorial update) is pending;
	/// OnSelectSlotItem ignores clicks until an ack clears it.
	/// </summary>
	private bool bBlockButton;

	/// <summary>
	/// OpenUI also calls InitUI when bInitUI is false, so either entry point finds the children
	/// first.
	/// </summary>
	private void Start()
	{
		this.InitUI();
	}

	/// <summary>
	/// Finds every child widget by fixed hierarchy path; a renamed or moved child makes the
	/// matching GetComponent call fail here.
	/// </summary>
	private void InitUI()
	{
		this.StickerMng = GameObject.Find("UIStickerManager").GetComponent<UIStickerManager>();
		this.LbItemCount = base.transform.FindChild("Item_AnchorCenter/RootItemList/LB_Itemcount").GetComponent<UILabel>();
		this.LbSmeltMaterialCount = base.transform.FindChild("Item_AnchorCenter/RootItemList/LB_SmeltMaterialcount").GetComponent<UILabel>();
		this.PnGradation = base.transform.FindChild("Item_AnchorCenter/PN_Gradation").gameObject;
		this.PnGradation.SetActive(false);
		this.PN_SellPopup = base.transform.FindChild("Item_AnchorCenter/PN_SellPopup").gameObject;
		this.SellUIItem = this.PN_SellPopup.transform.FindChild("EqItem").GetComponent<UIItemData>();
		this.SellUIItem.init(base.gameObject, base.GetType());
		this.LbSellDesc = this.PN_SellPopup.transform.FindChild("LB_Description").GetComponent<UILabel>();
		this.LbSellTitle = this.PN_SellPopup.transform.FindChild("LB_Title").GetComponent<UILabel>();
		this.PN_SellPopup.SetActive(false);
		this.PnItemPopup = base.transform.FindChild("Item_AnchorCenter/PN_ItemPopup").gameObject;
		this.LbPopupItemName = this.PnItemPopup.transform.FindChild("ItemPopupRoot/LB_ItemName").GetComponent<UILabel>();
		this.ItemPopupStatus = this.PnItemPopup.transform.FindChild("ItemPopupRoot/ItemPopupStatus").GetComponent<UIStatusLabel>();
		this.SpPopupItemImage = this.PnItemPopup.transform.FindChild("ItemPopupRoot/SP_ItemImage").GetComponent<UISprite>();
		this.LbPopupItemEnchantLevel = this.SpPopupItemImage.transform.FindChild("LB_ItemEnchantLevel").GetComponent<UILabel>();
		this.SP_EqItemGrade = this.PnItemPopup.transform.FindChild("ItemPopupRoot/SP_EqItemGrade").GetComponent<UISprite>();
		this.SpSellGradeBG = this.PnItemPopup.transform.FindChild("ItemPopupRoot/SP_GradeBG").GetComponent<UISprite>();
		this.BtEquipButton = this.PnItemPopup.transform.FindChild("ItemPopupRoot/BT_ItemEquip").GetComponent<UIButton>();
		this.LbEquipButton = this.BtEquipButton.transform.FindChild("LB_ItemEquip").GetComponent<UILabel>();
		this.BtEvolution = this.PnItemPopup.transform.FindChild("ItemPopupRoot/BT_ItemSum").GetComponent<UIButton>();
		this.BtSmelt = this.PnItemPopup.transform.FindChild("ItemPopupRoot/BT_ItemSmelt").GetComponent<UIButton>();
		this.BtDivide = this.PnItemPopup.transform.FindChild("ItemPopupRoot/BT_ItemDivide").GetComponent<UIButton>();
		this.GoLock = this.PnItemPopup.transform.FindChild("RightBlock").gameObject;
		this.BlEvolution = this.GoLock.transform.FindChild("SpLock01").gameObject;
		this.BlSmelt = this.GoLock.transform.FindChild("SpLock02").gameObject;
		this.BlDivide = this.GoLock.transform.FindChild("SpLock03").gameObject;
		this.ToolTip = base.transform.FindChild("Item_AnchorCenter/Panel_ToolTip").GetComponent<TooltipWithTitle>();
		this.ItemDragPanel = GameObject.Find("PN_DragItemList").GetComponent<UIDraggablePanelEx>();
		this.ItemGrid = this.ItemDragPanel.transform.FindChild("ItemListGrid").GetComponent<UIGrid>();
		this.GotoShopButton = this.ItemDragPanel.transform.FindChild("ItemMngDirectShop").gameObject;
		this.RootHeroList = base.transform.FindChild("Item_AnchorCenter/RootHeroList").gameObject;
		this.PnDragHeroList = this.RootHeroList.transform.FindChild("PN_HeroList").GetComponent<UIDraggablePanelEx>();
		this.HeroListGrid = this.PnDragHeroList.transform.FindChild("HeroListGrid").GetComponent<UIGrid>();
		// PopupItem lives on a new child object and holds data for an item that sits in a hero
		// slot, since such items have no cell in the item grid.
		GameObject popupObject = new GameObject();
		popupObject.name = "PopupItemInfoObject";
		popupObject.transform.parent = base.transform;
		this.PopupItem = popupObject.AddComponent<UIItemData>();
		this.bInitUI = true;
	}

	/// <summary>
	/// Back key closes the topmost layer first: the item popup, then the sell popup, and only then
	/// goes back to the lobby.
	/// </summary>
	public void PressBackKey()
	{
		if (this.PnItemPopup.activeSelf)
		{
			this.OnCloseItemPopup();
		}
		else if (this.PN_SellPopup.activeSelf)
		{
			this.OnCloseItemSell();
		}
		else
		{
			GameObject.Find("MainLobbyController").SendMessage("ReturnLobby");
		}
	}

	/// <summary>
	/// Popups are hidden after InitMng so that reopening never shows a popup left over from the
	/// last visit.
	/// </summary>
	public void OpenUI()
	{
		if (!this.bInitUI)
		{
			this.InitUI();
		}
		this.InitMng();
		this.SetBlock();
		this.PnItemPopup.SetActive(false);
		this.PN_SellPopup.SetActive(false);
	}

	/// <summary>
	/// CheckOpen returns 0 when a feature is unlocked, so each button is enabled only then; Divide
	/// and Smelt both follow the smelt step.
	/// </summary>
	private void SetBlock()
	{
		bool bEvolutionOpen = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.ItemEvolution) == 0;
		bool bSmeltOpen = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.ItemSmelt) == 0;
		this.BtEvolution.isEnabled = bEvolutionOpen;
		this.BtDivide.isEnabled = bSmeltOpen;
		this.BtSmelt.isEnabled = bSmeltOpen;
		// Lock overlays forward their clicks to OnClickBlock on this object.
		UIButtonMessage[] lockButtons = this.GoLock.GetComponentsInChildren<UIButtonMessage>();
		for (int i = 0; i < lockButtons.Length; i++)
		{
			lockButtons[i].target = base.gameObject;
		}
		// Each lock overlay is shown exactly when its feature is locked; SetActive runs only when
		// the current state differs.
		if (this.BlEvolution.activeSelf == bEvolutionOpen)
		{
			this.BlEvolution.SetActive(!bEvolutionOpen);
		}
		if (this.BlDivide.activeSelf == bSmeltOpen)
		{
			this.BlDivide.SetActive(!bSmeltOpen);
		}
		if (this.BlSmelt.activeSelf == bSmeltOpen)
		{
			this.BlSmelt.SetActive(!bSmeltOpen);
		}
	}

	/// <summary>
	/// Clearing bIsNew on every listed item means "new" stickers are not shown again after the
	/// screen has been closed once.
	/// </summary>
	public override void OnCloseUI()
	{
		if (this.OldSelectImage != null)
		{
			this.OldSelectImage.SetActive(false);
		}
		this.bActiveSlot = false;
		for (int i = 0; i < this.HeroList.Count; i++)
		{
			this.HeroList[i].ActiveAllSlot(false);
		}
		for (int j = 0; j < this.SortItemInfoList.Count; j++)
		{
			this.SortItemInfoList[j].bIsNew = false;
		}
		this.SortItemInfoList.Clear();
		this.SortHeroInfoList.Clear();
		this.StickerMng.ClearStickerList();
		// Deactivating the object also stops the CheckFreeShopCool coroutine that InitMng started.
		base.gameObject.SetActive(false);
	}

	public void InitMng()
	{
		if (!this.ItemGrid.gameObject.activeSelf)
		{
			this.ItemGrid.gameObject.SetActive(true);
		}
		// The selected hero is kept only when coming from the deck screen, where HeroSortDelegate
		// puts it first in the list.
		if (ScreenChanger.OldUIState != ScreenChanger.ECurrentUIState.DeckMgr)
		{
			this.SelectedHeroInfo = null;
		}
		this.InitItemList();
		this.InitHeroList();
		this.PnItemPopup.SetActive(false);
		this.PnGradation.SetActive(false);
		// Count - 1 leaves out the filler entry at index 0; for example 31 entries with a 100-slot
		// cap format as 30 and 100.
		this.LbItemCount.text = string.Format(Localization.Get("ItemStorageCount"), this.SortItemInfoList.Count - 1, (int)Singleton<AccountInfo>.instance.Account.MaxItemInvenCount);
		if (PopupUI_Tutorial.IsTutorial())
		{
			// In tutorial the hero list cannot be dragged and the shop shortcut is hidden;
			// otherwise the coroutine polls free-shop availability for the shop button.
			this.PnDragHeroList.enabled = false;
			this.GotoShopButton.SetActive(false);
		}
		else
		{
			this.GotoShopButton.SetActive(true);
			base.StartCoroutine(this.CheckFreeShopCool());
		}
	}

	/// <summary>
	/// Heroes flagged IsOnlyEnchant are left out; the rest are sorted by HeroSortDelegate, and the
	/// hero panel gets one row per hero.
	/// </summary>
	private void InitHeroList()
	{
		this.SortHeroInfoList.Clear();
		foreach (KeyValuePair<string, HeroInfo> hero in Singleton<AccountInfo>.instance.heroes)
		{
			if (!hero.Value.IsOnlyEnchant)
			{
				this.SortHeroInfoList.Add(hero.Value);
			}
		}
		this.SortHeroInfoList.Sort(new Comparison<HeroInfo>(this.HeroSortDelegate));
		this.PnDragHeroList.Init(this.SortHeroInfoList.Count, new UIDraggablePanelEx.deleNotifyChangeIndex(this.NotifyUpdateHero), new UIDraggablePanelEx.deleNotifyCreateItem(this.NotifyCreateHero), null);
	}

	/// <summary>
	/// Called when a pooled hero row is bound to a new data index; active slot highlighting is
	/// applied again because the row may have come from elsewhere in the list.
	/// </summary>
	private void NotifyUpdateHero(UIListItem item, int index)
	{
		this.HeroList[item.nCreateIndex].SetHeroInfo(this.SortHeroInfoList[index], false);
		if (this.bActiveSlot)
		{
			this.HeroList[item.nCreateIndex].ActiveSlot(this.ActiveSlotIndex, true);
		}
	}

	/// <summary>
	/// Pooled rows are numbered in creation order, so nCreateIndex equals the row's position in
	/// HeroList.
	/// </summary>
	private void NotifyCreateHero(UIListItem item)
	{
		item.nCreateIndex = this.HeroList.Count;
		UIItemHeroList component = item.Target.GetComponent<UIItemHeroList>();
		component.Init(item.nCreateIndex, base.gameObject);
		this.HeroList.Add(component);
	}

	/// <summary>
	/// Splits AccountInfo.equipments: items worn by any hero are marked isEquip = 1 and left out,
	/// all others are marked 0 and listed.
	/// </summary>
	private void InitItemList()
	{
		this.SortItemInfoList.Clear();
		foreach (KeyValuePair<string, EquipmentInfo> equipment in Singleton<AccountInfo>.instance.equipments)
		{
			if (Singleton<AccountInfo>.instance.GetHeroInfoByEquipment(equipment.Value.UID) == null)
			{
				equipment.Value.isEquip = 0;
				this.SortItemInfoList.Add(equipment.Value);
			}
			else
			{
				equipment.Value.isEquip = 1;
			}
		}
		// Stickers are cleared before the panel is rebuilt; NotifyUpdateItem then places them
		// again for items still flagged new.
		this.StickerMng.ClearStickerList();
		if (!PopupUI_Tutorial.IsTutorial())
		{
			// Outside tutorial the list is sorted and a filler entry with Grade 10 goes to index
			// 0; NotifyUpdateItem calls SetData only for entries whose GradeForDisplay is below
			// 10. In tutorial the list keeps dictionary order.
			EquipmentInfo equipmentInfo = new EquipmentInfo();
			equipmentInfo.Grade = 10f;
			this.SortItemInfoList.Sort(new Comparison<EquipmentInfo>(new ItemMngUI.CompareEquipment().Compare));
			this.SortItemInfoList.Insert(0, equipmentInfo);
		}
		// Four items per row, rounded up: 9 entries give CeilToInt(2.25) = 3 rows, the last row
		// holding one item.
		this.ItemDragPanel.Init(Mathf.CeilToInt((float)this.SortItemInfoList.Count / 4f), new UIDraggablePanelEx.deleNotifyChangeIndex(this.NotifyUpdateItem), new UIDraggablePanelEx.deleNotifyCreateItem(this.NotifyCreateItem), null);
		this.LbItemCount.text = string.Format(Localization.Get("ItemStorageCount"), this.SortItemInfoList.Count - 1, (int)Singleton<AccountInfo>.instance.Account.MaxItemInvenCount);
		this.LbSmeltMaterialCount.text = string.Format(Localization.Get("SmeltMaterialStorageCount"), Singleton<AccountInfo>.instance.Account.Hammer);
	}

	/// <summary>
	/// Removes one item and refreshes the panel and the count label without sorting the list again.
	/// </summary>
	private void RemoveItemInSortedList(EquipmentInfo eInfo)
	{
		this.SortItemInfoList.Remove(eInfo);
		this.ItemDragPanel.Refresh(Mathf.CeilToInt((float)this.SortItemInfoList.Count / 4f));
		this.LbItemCount.text = string.Format(Localization.Get("ItemStorageCount"), this.SortItemInfoList.Count - 1, (int)Singleton<AccountInfo>.instance.Account.MaxItemInvenCount);
	}

	/// <summary>
	/// Keeps the list sorted: a miss in BinarySearch returns the bitwise complement of the
	/// insertion point, for example -3 becomes index 2. A UID match returns 0 from the comparer, so
	/// a found index inserts next to the matching entry.
	/// </summary>
	private void InsertItemInSortedList(EquipmentInfo eInfo)
	{
		ItemMngUI.CompareEquipment comparer = new ItemMngUI.CompareEquipment();
		int insertIndex = this.SortItemInfoList.BinarySearch(eInfo, comparer);
		if (insertIndex < 0)
		{
			insertIndex = ~insertIndex;
		}
		this.SortItemInfoList.Insert(insertIndex, eInfo);
		this.ItemDragPanel.Refresh(Mathf.CeilToInt((float)this.SortItemInfoList.Count / 4f));
		this.LbItemCount.text = string.Format(Localization.Get("ItemStorageCount"), this.SortItemInfoList.Count - 1, (int)Singleton<AccountInfo>.instance.Account.MaxItemInvenCount);
	}

	/// <summary>
	/// Binds one grid row to data: cell i of row index shows entry index * columnCount + i. With 4
	/// cells, row 2 covers entries 8 to 11, and with 9 entries only cell 0 stays visible.
	/// </summary>
	private void NotifyUpdateItem(UIListItem item, int index)
	{
		int columnCount = this.ItemList[item.nCreateIndex].Items.Length;
		for (int i = 0; i < columnCount; i++)
		{
			UIItemData uiItem = this.ItemList[item.nCreateIndex].Items[i];
			if (this.SortItemInfoList.Count <= index * columnCount + i)
			{
				if (uiItem.gameObject.activeSelf)
				{
					uiItem.gameObject.SetActive(false);
				}
			}
			else
			{
				if (!uiItem.gameObject.activeSelf)
				{
					uiItem.gameObject.SetActive(true);
				}
				int dataIndex = index * columnCount + i;
				if (this.SortItemInfoList[dataIndex].GradeForDisplay < 10f)
				{
					uiItem.SetData(this.SortItemInfoList[dataIndex]);
				}
				if (uiItem.GmSharedDisplay != null && uiItem.GmSharedDisplay.activeSelf)
				{
					uiItem.GmSharedDisplay.SetActive(false);
				}
				// A sticker is added to a recycled cell whose new item has none yet, and taken off
				// a cell that had one when its item is no longer new.
				if (!uiItem.bHasSticker && this.SortItemInfoList[dataIndex].bIsNew)
				{
					uiItem.bHasSticker = true;
					this.StickerMng.SetSticker(uiItem.transform, this.vNewStickerPos);
				}
				else if (uiItem.bHasSticker && !this.SortItemInfoList[dataIndex].bIsNew)
				{
					uiItem.bHasSticker = false;
					Transform sticker = uiItem.transform.FindChild("SpNewSticker");
					if (sticker != null)
					{
						sticker.gameObject.SetActive(false);
						// The sticker is moved back under the sticker manager rather than staying
						// on the cell.
						sticker.transform.parent = this.StickerMng.transform;
					}
				}
			}
		}
		// Grid repositioning is needed because cells may have been hidden or shown above.
		item.Target.GetComponent<UIGrid>().repositionNow = true;
	}

	/// <summary>
	/// Each pooled row gets one UIItemData per child transform, each given this object as its
	/// owner; the row's child count sets the column count used by NotifyUpdateItem.
	/// </summary>
	private void NotifyCreateItem(UIListItem item)
	{
		item.nCreateIndex = this.ItemList.Count;
		ItemMngUI.SItemSet itemSet = default(ItemMngUI.SItemSet);
		itemSet.grid = item.Target.GetComponent<UIGrid>();
		Transform targetTransform = item.Target.transform;
		itemSet.Items = new UIItemData[targetTransform.childCount];
		for (int i = 0; i < targetTransform.childCount; i++)
		{
			UIItemData component = targetTransform.GetChild(i).GetComponent<UIItemData>();
			component.init(base.gameObject, base.GetType());
			itemSet.Items[i] = component;
		}
		this.ItemList.Add(itemSet);
	}

	public void SetSelectedHeroInfo(HeroInfo hInfo)
	{
		this.SelectedHeroInfo = hInfo;
	}

	/// <summary>
	/// Used for both the success and the failure callback; only error code 0 removes the sold item
	/// and clears the selection.
	/// </summary>
	private void AckSuccessSellItem(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			this.RemoveItemInSortedList(this.SelectedItemInfo);
			this.SelectedItem = null;
			this.SelectedItemInfo = null;
		}
	}

	/// <summary>
	/// Used for both callbacks; the block flag is cleared in either case. On success the equipped
	/// item leaves the grid list.
	/// </summary>
	private void AckEquipItem(int iErrorCode)
	{
		this.bBlockButton = false;
		if (iErrorCode == 0)
		{
			Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_item_equip");
			this.RemoveItemInSortedList(this.SelectedItemInfo);
			// The slot's EquipItem is read before UpdateData(true) refreshes the hero row, and if
			// present it goes back into the sorted list.
			if (this.HeroList[this.UnEquipHeroSelectIdx].itemSlot[this.UnEquipSlotSelectIdx].EquipItem != null)
			{
				this.InsertItemInSortedList(this.HeroList[this.UnEquipHeroSelectIdx].itemSlot[this.UnEquipSlotSelectIdx].EquipItem);
			}
			this.HeroList[this.UnEquipHeroSelectIdx].UpdateData(true);
			// In tutorial the block is set again until AckTutorial has advanced the step.
			if (PopupUI_Tutorial.IsTutorial())
			{
				this.bBlockButton = true;
				Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_TutorialUpdate), new OnAckDelegate(this.AckTutorial), new OnAckDelegate(this.AckTutorial));
			}
		}
	}

	/// <summary>
	/// Advances the tutorial only on success, but always releases the button block.
	/// </summary>
	private void AckTutorial(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
		}
		this.bBlockButton = false;
	}

	/// <summary>
	/// On success the item goes back into the grid list before the slot is cleared; the popup
	/// closes whatever the result.
	/// </summary>
	private void AckUnEquipItem(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_item_equip");
			this.InsertItemInSortedList(this.HeroList[this.UnEquipHeroSelectIdx].itemSlot[this.UnEquipSlotSelectIdx].EquipItem);
			this.HeroList[this.UnEquipHeroSelectIdx].UnEquipSlot(this.UnEquipSlotSelectIdx);
		}
		this.PnItemPopup.SetActive(false);
		this.PnGradation.SetActive(false);
	}

	/// <summary>
	/// Maps the item's equip slot to slot index 0, 1 or 2 and highlights that slot on every hero
	/// row; any other slot value keeps the previous ActiveSlotIndex.
	/// </summary>
	public void OnClickEquip()
	{
		Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_button_click");
		switch (this.SelectedItem.EquipSlot)
		{
		case EquipmentInfo.EEquipSlot.Weapon:
			this.ActiveSlotIndex = 0;
			break;
		case EquipmentInfo.EEquipSlot.Armor:
			this.ActiveSlotIndex = 1;
			break;
		case EquipmentInfo.EEquipSlot.Acces:
			this.ActiveSlotIndex = 2;
			break;
		}
		this.bActiveSlot = true;
		for (int i = 0; i < this.HeroList.Count; i++)
		{
			this.HeroList[i].ActiveSlot(this.ActiveSlotIndex, true);
		}
		this.PnItemPopup.SetActive(false);
		this.PnGradation.SetActive(false);
		if (PopupUI_Tutorial.IsTutorial())
		{
			Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
		}
	}

	/// <summary>
	/// Negative indices mean no slot has been picked yet.
	/// </summary>
	public void OnClickUnEquip()
	{
		if (this.UnEquipHeroSelectIdx < 0 || this.UnEquipSlotSelectIdx < 0)
		{
			return;
		}
		// The filler entry is left out of the count: with a cap of 100 and 101 entries, 100 >= 100
		// shows the full-inventory message and sends no request.
		if (this.SortItemInfoList.Count - 1 >= (int)Singleton<AccountInfo>.instance.Account.MaxItemInvenCount)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("FullEquipmentInventory2"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}
		WebProtocol_ItemUnEquip webProtocol_ItemUnEquip = (WebProtocol_ItemUnEquip)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ItemUnEquip));
		if (webProtocol_ItemUnEquip != null)
		{
			webProtocol_ItemUnEquip.itemUID = this.HeroList[this.UnEquipHeroSelectIdx].itemSlot[this.UnEquipSlotSelectIdx].EquipItem.UID;
			webProtocol_ItemUnEquip.heroUID = this.HeroList[this.UnEquipHeroSelectIdx].heroInfo.UID;
			webProtocol_ItemUnEquip.slotIndex = this.UnEquipSlotSelectIdx;
			webProtocol_ItemUnEquip.Request(new OnAckDelegate(this.AckUnEquipItem), new OnAckDelegate(this.AckUnEquipItem));
		}
	}

	/// <summary>
	/// bEquip picks the button's role: Equip for grid items, UnEquip for slot items. The click list
	/// is cleared each time so only one handler stays attached.
	/// </summary>
	public void OpenItemPopup(UIItemData UiItem, bool bEquip)
	{
		UiItem.RefreshStatData();
		this.PnGradation.SetActive(true);
		this.PnItemPopup.gameObject.SetActive(true);
		if (bEquip)
		{
			this.BtEquipButton.onClick.Clear();
			this.BtEquipButton.onClick.Add(new EventDelegate(this, "OnClickEquip"));
			this.LbEquipButton.text = Localization.Get("Equip");
		}
		else
		{
			this.BtEquipButton.onClick.Clear();
			// In tutorial the UnEquip button gets no handler, and opening the popup advances the
			// tutorial step.
			if (PopupUI_Tutorial.IsTutorial())
			{
				Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
			}
			else
			{
				this.BtEquipButton.onClick.Add(new EventDelegate(this, "OnClickUnEquip"));
			}
			this.LbEquipButton.text = Localization.Get("UnEquip");
		}
		this.UpdatePopupItemInfo(UiItem);
	}

	public void OnCloseItemPopup()
	{
		this.PnItemPopup.SetActive(false);
		this.PnGradation.SetActive(false);
	}

	/// <summary>
	/// With slots highlighted by OnClickEquip, clicking an active slot sends the equip request for
	/// SelectedItemInfo; any other slot click opens its item in the popup in unequip mode.
	/// </summary>
	public void OnSelectSlotItem(UIItemEquipSlot Slot)
	{
		if (this.bBlockButton)
		{
			return;
		}
		this.UnEquipHeroSelectIdx = Slot.HeroListIndex;
		this.UnEquipSlotSelectIdx = Slot.SlotListIndex;
		// The block flag is set before the request so a second click cannot send a duplicate
		// request while the first is pending.
		if (Slot.bActiveSlot && this.UnEquipHeroSelectIdx >= 0 && this.UnEquipSlotSelectIdx >= 0)
		{
			this.bBlockButton = true;
			WebProtocol_ItemEquip webProtocol_ItemEquip = (WebProtocol_ItemEquip)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ItemEquip));
			if (webProtocol_ItemEquip != null)
			{
				webProtocol_ItemEquip.itemUID = this.SelectedItemInfo.UID;
				webProtocol_ItemEquip.heroUID = this.HeroList[this.UnEquipHeroSelectIdx].heroInfo.UID;
				webProtocol_ItemEquip.slotIndex = Slot.SlotListIndex;
				webProtocol_ItemEquip.Request(new OnAckDelegate(this.AckEquipItem), new OnAckDelegate(this.AckEquipItem));
			}
		}
		else
		{
			this.PopupItem.SetData(Slot.EquipItem);
			this.SelectedItem = this.PopupItem;
			this.SelectedItemInfo = this.PopupItem.userItem;
			this.OpenItemPopup(this.PopupItem, false);
		}
		// Any slot click ends highlight mode, whichever branch ran.
		this.bActiveSlot = false;
		for (int i = 0; i < this.HeroList.Count; i++)
		{
			this.HeroList[i].ActiveAllSlot(false);
		}
	}

	/// <summary>
	/// Picking a grid item ends highlight mode, drops its new flag and sticker, and opens the popup
	/// in equip mode.
	/// </summary>
	public void OnSelectItem(UIItemData UiItem)
	{
		this.bActiveSlot = false;
		for (int i = 0; i < this.HeroList.Count; i++)
		{
			this.HeroList[i].ActiveAllSlot(false);
		}
		if (UiItem.userItem.bIsNew)
		{
			UiItem.userItem.bIsNew = false;
			Transform sticker = UiItem.transform.FindChild("SpNewSticker");
			if (sticker != null)
			{
				sticker.gameObject.SetActive(false);
				sticker.transform.parent = this.StickerMng.transform;
			}
		}
		this.SelectedItemInfo = UiItem.userItem;
		this.SelectedItem = UiItem;
		this.OpenItemPopup(UiItem, true);
		if (PopupUI_Tutorial.IsTutorial())
		{
			Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
		}
	}

	/// <summary>
	/// Equipped items cannot be sold; otherwise the item popup is replaced by the sell popup.
	/// Grades above 3 use the warning title and text, and the text carries the item name and the
	/// price from GetItemPrice.
	/// </summary>
	public void OnClickItemSell()
	{
		if (this.SelectedItemInfo.isEquip > 0)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("EquipItemNotSell"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}
		this.OnCloseItemPopup();
		this.PN_SellPopup.SetActive(true);
		this.PnGradation.SetActive(true);
		if (this.SelectedItem.Grade > 3)
		{
			this.LbSellTitle.text = Localization.Get("WarningTitle");
			this.sb.AppendFormat(Localization.Get("ItemSellWarningDes"), this.SelectedItem.itemRes.ItemName, ResouceManager.instance.GetItemPrice(this.SelectedItem.Grade, this.SelectedItem.Enchant));
			this.LbSellDesc.text = this.sb.ToString();
			// The shared builder is emptied after each use so the next AppendFormat starts from an
			// empty string.
			this.sb.Length = 0;
		}
		else
		{
			this.LbSellTitle.text = Localization.Get("ItemSellPopupTitle");
			this.sb.AppendFormat(Localization.Get("ItemSellDes"), this.SelectedItem.itemRes.ItemName, ResouceManager.instance.GetItemPrice(this.SelectedItem.Grade, this.SelectedItem.Enchant));
			this.LbSellDesc.text = this.sb.ToString();
			this.sb.Length = 0;
		}
		this.SellUIItem.SetData(this.SelectedItemInfo);
	}

	/// <summary>
	/// The sell popup closes right after the request is sent; the list changes only when
	/// AckSuccessSellItem sees a success code.
	/// </summary>
	public void OnClickItemSellConfirm()
	{
		WebProtocol_ItemSell webProtocol_ItemSell = (WebProtocol_ItemSell)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ItemSell));
		if (webProtocol_ItemSell != null)
		{
			webProtocol_ItemSell.itemUID = this.SelectedItemInfo.UID;
			webProtocol_ItemSell.Request(new OnAckDelegate(this.AckSuccessSellItem), new OnAckDelegate(this.AckSuccessSellItem));
		}
		this.OnCloseItemSell();
	}

	public void OnCloseItemSell()
	{
		this.PN_SellPopup.SetActive(false);
		this.PnGradation.SetActive(false);
	}

	/// <summary>
	/// The popup status shows only the first two entries of UiItem.stats.
	/// </summary>
	private void UpdatePopupItemInfo(UIItemData UiItem)
	{
		string[] statusKeys = new string[]
		{
			UiItem.stats[0].KeyName,
			UiItem.stats[1].KeyName
		};
		string[] statusVals = new string[]
		{
			UiItem.stats[0].StatusValue,
			UiItem.stats[1].StatusValue
		};
		float[] optionGauageVals = new float[]
		{
			UiItem.stats[0].OptionGauage,
			UiItem.stats[1].OptionGauage
		};
		this.ItemPopupStatus.ChangeKey(statusKeys);
		this.ItemPopupStatus.SetValue(statusVals);
		this.ItemPopupStatus.SetOptionGauage(optionGauageVals);
		this.LbPopupItemName.text = UiItem.itemRes.ItemName;
		this.sb.Length = 0;
		// Enchant is shown with a plus sign, for example 3 becomes "+3".
		this.sb.AppendFormat("+{0}", UiItem.Enchant);
		this.LbPopupItemEnchantLevel.text = this.sb.ToString();
		this.sb.Length = 0;
		this.SpPopupItemImage.spriteName = UiItem.itemRes.ItemIconName;
		this.SP_EqItemGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby(UiItem.Grade, false);
		this.sb.Length = 0;
		// The grade background sprite name is built from the grade, for example grade 5 gives
		// "Hero_base05".
		this.sb.AppendFormat("Hero_base0{0}", UiItem.Grade);
		this.SpSellGradeBG.spriteName = this.sb.ToString();
		this.sb.Length = 0;
	}

	/// <summary>
	/// Ordering: same UID is equal; then the selected hero, then the shared hero, then heroes not
	/// flagged IsOnlyEnchant. Heroes in a deck come before those in none, ordered by deck and then
	/// by a second lookup. The rest sort by grade, transcend, level and enchant, all descending,
	/// then by hero name.
	/// </summary>
	private int HeroSortDelegate(HeroInfo h1, HeroInfo h2)
	{
		if (h1.UID == h2.UID)
		{
			return 0;
		}
		if (this.SelectedHeroInfo != null)
		{
			if (string.Compare(this.SelectedHeroInfo.UID, h1.UID) == 0)
			{
				return -1;
			}
			if (string.Compare(this.SelectedHeroInfo.UID, h2.UID) == 0)
			{
				return 1;
			}
		}
		if (h1.UID == Singleton<AccountInfo>.instance.Account.SharedHeroUID)
		{
			return -1;
		}
		if (h2.UID == Singleton<AccountInfo>.instance.Account.SharedHeroUID)
		{
			return 1;
		}
		if (!h1.IsOnlyEnchant && h2.IsOnlyEnchant)
		{
			return -1;
		}
		if (h1.IsOnlyEnchant && !h2.IsOnlyEnchant)
		{
			return 1;
		}
		int deckIdx1 = Singleton<AccountInfo>.instance.IsExistHeroInDeck(h1.UID);
		int deckIdx2 = Singleton<AccountInfo>.instance.IsExistHeroInDeck(h2.UID);
		// IsExistHeroInDeck gives a non-negative value for a hero in a deck; if only one hero is
		// in a deck, that hero sorts first.
		if (deckIdx1 >= 0 || deckIdx2 >= 0)
		{
			if (deckIdx2 < 0)
			{
				return -1;
			}
			if (deckIdx1 < 0)
			{
				return 1;
			}
			if (deckIdx1 > deckIdx2)
			{
				return 1;
			}
			if (deckIdx1 < deckIdx2)
			{
				return -1;
			}
			// Same first value: the two-argument lookup breaks the tie, with the larger result
			// sorting later and equal results returning -1.
			deckIdx1 = Singleton<AccountInfo>.instance.IsExistHeroInDeck(deckIdx1, h1.UID);
			deckIdx2 = Singleton<AccountInfo>.instance.IsExistHeroInDeck(deckIdx2, h2.UID);
			if (deckIdx1 > deckIdx2)
			{
				return 1;
			}
			return -1;
		}
		else
		{
			if (h1.Grade > h2.Grade)
			{
				return -1;
			}
			if (h1.Grade < h2.Grade)
			{
				return 1;
			}
			if (h1.Transcend > h2.Transcend)
			{
				return -1;
			}
			if (h1.Transcend < h2.Transcend)
			{
				return 1;
			}
			if (h1.Level > h2.Level)
			{
				return -1;
			}
			if (h1.Level < h2.Level)
			{
				return 1;
			}
			if (h1.Enchant > h2.Enchant)
			{
				return -1;
			}
			if (h1.Enchant < h2.Enchant)
			{
				return 1;
			}
			ResCreature creature1 = ResouceManager.instance.GetRes(h1.ResID);
			ResCreature creature2 = ResouceManager.instance.GetRes(h2.ResID);
			return string.Compare(creature1.GetHeroName(h1.Transcend), creature2.GetHeroName(h2.Transcend));
		}
	}

	/// <summary>
	/// Does nothing when the gacha screen is already on top of the screen stack; otherwise it sets
	/// GachaUI to open on tab 1 and asks the lobby controller to show it.
	/// </summary>
	public void MoveShopUI()
	{
		if (ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.Gacha)
		{
			return;
		}
		GachaUI component = base.transform.parent.FindChild("GachaUI").GetComponent<GachaUI>();
		component.SetInitTabNum(1, 0f);
		GameObject lobbyController = GameObject.Find("MainLobbyController");
		lobbyController.SendMessage("OnClickGachaUI");
	}

	/// <summary>
	/// Collects the free-time shop entries linked from item shops once, then every 5 seconds shows
	/// LbFreePick if any of them can be used now. It loops until the object is deactivated.
	/// </summary>
	private IEnumerator CheckFreeShopCool()
	{
		List<ResShop> ListShop = new List<ResShop>();
		foreach (KeyValuePair<int, ResShop> shop in ResouceManager.instance.GetResShopDic())
		{
			if (shop.Value.BuyType == ResShop.EBuyType.Item && shop.Value.FreeTimeIndex > 0)
			{
				ResShop FreeRes = ResouceManager.instance.GetResShop(shop.Value.FreeTimeIndex);
				ListShop.Add(FreeRes);
			}
		}
		GameObject LbFreePick = this.GotoShopButton.transform.FindChild("LbFreePick").gameObject;
		while (true)
		{
			bool bActive = false;
			for (int i = 0; i < ListShop.Count; i++)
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
				{
					LbFreePick.SetActive(true);
				}
			}
			else if (LbFreePick.activeSelf)
			{
				LbFreePick.SetActive(false);
			}
			yield return new WaitForSeconds(5f);
		}
	}

	/// <summary>
	/// Shows a tooltip next to a locked button. Tab 1 is evolution; tabs 2 and 3 share the smelt
	/// check and the smelt button.
	/// </summary>
	public void OnClickBlock(GameObject go)
	{
		StringBuilder stringBuilder = new StringBuilder();
		int stageIndex = 0;
		Transform buttonTransform = null;
		switch (go.GetComponent<UIButtonTabIndex>().TabIndex)
		{
		case 1:
			stageIndex = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.ItemEvolution);
			buttonTransform = this.BtEvolution.transform;
			break;
		case 2:
		case 3:
			stageIndex = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.ItemSmelt);
			buttonTransform = this.BtSmelt.transform;
			break;
		}
		// The value from CheckOpen is reduced by 2 and split into groups of three: a result of 8
		// gives 6, shown as "3-1" because 6 / 3 + 1 = 3 and 6 % 3 + 1 = 1.
		stageIndex -= 2;
		stringBuilder.Append(Localization.Get("UITopInfoStoryTitle"));
		stringBuilder.AppendFormat(" {0}-{1}", stageIndex / 3 + 1, stageIndex % 3 + 1);
		string stageName = stringBuilder.ToString();
		stringBuilder.Length = 0;
		stringBuilder.AppendFormat(Localization.Get("AfterComplete"), stageName);
		string description = stringBuilder.ToString();
		stringBuilder.Length = 0;
		// The tooltip is moved under the button and placed 150 units to its left with its rotation
		// and scale reset.
		this.ToolTip.gameObject.transform.parent = buttonTransform;
		this.ToolTip.gameObject.transform.localPosition = new Vector3(-150f, 0f, 0f);
		this.ToolTip.gameObject.transform.localRotation = Quaternion.identity;
		this.ToolTip.gameObject.transform.localScale = Vector3.one;
		this.ToolTip.ShowTooltip(description, Localization.Get("CanUse"), 3f, 4f);
	}

	/// <summary>
	/// One pooled grid row: its UIGrid plus its item cells in child order.
	/// </summary>
	private struct SItemSet
	{
		public UIGrid grid;

		public UIItemData[] Items;
	}

	/// <summary>
	/// Sorts by GradeForDisplay, then EnchantForDisplay, both descending, then item name ascending.
	/// It returns 0 only for the same UID, which InsertItemInSortedList's BinarySearch depends on.
	/// </summary>
	private class CompareEquipment : IComparer<EquipmentInfo>
	{
		public int Compare(EquipmentInfo e1, EquipmentInfo e2)
		{
			if (e1.UID == e2.UID)
			{
				return 0;
			}
			if (e1.GradeForDisplay > e2.GradeForDisplay)
			{
				return -1;
			}
			if (e1.GradeForDisplay < e2.GradeForDisplay)
			{
				return 1;
			}
			if (e1.EnchantForDisplay > e2.EnchantForDisplay)
			{
				return -1;
			}
			if (e1.EnchantForDisplay < e2.EnchantForDisplay)
			{
				return 1;
			}
			ItemRes itemRes1 = ResouceManager.instance.GetResItem(e1.ResIDForDisplay);
			ItemRes itemRes2 = ResouceManager.instance.GetResItem(e2.ResIDForDisplay);
			return string.Compare(itemRes1.ItemName, itemRes2.ItemName);
		}
	}
}
