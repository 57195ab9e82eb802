/*
 * Runs the item management screen for three modes (enchanting a selected item with a material
 * item, evolving it, and dividing up to ten items) on one panel, switching child roots on and off
 * by eMngUIState. Awake caches every widget once and sets bInitUI, so OpenUI does nothing before
 * Awake has run. Each mode follows the same path: the user picks items, a confirmation popup calls
 * back, a web protocol request is sent, and its acknowledgement starts a shrink-and-spin
 * coroutine. A UI effect then calls back to show the result. While this runs, bIsEffecting and
 * UIButton.DisableAll block further input, and the shared StringBuilder sb is cleared after each
 * use.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class ItemMngUI_Enchant : MainUIParent {
	
	public enum EMngUIState {
		Enchant,
		Evolution,
		Divide,
	}
	
	//! common
	private int OldTargetEnchant;
	/// <summary>
	/// Enchant score of the target before the chosen material is applied, in the same units as
	/// EnchantRate, where 10000 fills the gauge once and equals one enchant level.
	/// </summary>
	private int OldEnchantRate;
	/// <summary>
	/// Projected enchant score after the chosen material is added; it can exceed 10000, and each
	/// whole 10000 counts as one more level.
	/// </summary>
	private int NewEnchantRate;
	
	/// <summary>
	/// Scratch builder shared by most methods; every user sets Length to 0 when done, otherwise the
	/// next label would start with leftover text.
	/// </summary>
	private StringBuilder sb = new StringBuilder();
	/// <summary>
	/// Unequipped inventory items shown in the scroll grid, in the order set by the active sort
	/// delegate; the grid maps cells to indexes in this list.
	/// </summary>
	private List<EquipmentInfo> SortItemInfoList = new List<EquipmentInfo>();
	private List<UIItemData> EnchantList = new List<UIItemData>();
	/// <summary>
	/// Score each material adds, indexed by how many grades the target is above the material (0 to
	/// 5); 10000 is one full level, so a same-grade material gives 100.00 and a material five
	/// grades lower gives 1.00 on the rate label.
	/// </summary>
	private int[] EnchantRate = new int[]{ 10000, 5000, 2500, 1000, 300, 100 };
	
	[HideInInspector]
	public EMngUIState eMngUIState;
	/// <summary>
	/// Set only at the end of Awake, so OpenUI can tell whether the widget references are ready.
	/// </summary>
	private bool bInitUI = false;
	
	private int ActiveItemCount;
	[HideInInspector]
	public UIItemData	SelectedItem;	// 강화, 진화, 분해 대상
	
	private GameObject PnGradation;
	/// <summary>
	/// Highlight object of the grid cell currently chosen as enchant material, kept so the old
	/// highlight can be turned off when another cell is picked.
	/// </summary>
	private GameObject OldSelectImage;
	private UISprite SpGradationBG;
	
	private UILabel LbUITitle;
	
	private GameObject RootItemList;
	private GameObject RootItemEnchant;
	
	/// <summary>
	/// Material picked for the next enchant; null means none is picked, which OnClickNoticEnchant
	/// rejects.
	/// </summary>
	private EquipmentInfo	ConsumeItem;
	
	private UIGrid ItemListGrid;
	private UIDraggablePanelEx EnchantDragPanel;
	private UILabel LbItemCount;

	//! for enchant
	private GameObject PnItemDisplay;
	private UIStatusLabel LbDisplayStatus;
	private UILabel LbItemDispName;
	private UISprite SpItemImage;
	private UISprite SP_EqItemGrade;
	private UISprite SpDispItemGradeBG;
	
	private UILabel LbEnchantPoint;
	private UILabel LbEnchantRate;
	private UILabel LbTargetName;
	private UILabel LbTargetEnchant;
	private UILabel LbEnchantCost;
	/// <summary>
	/// Shows the price after an event buff discount; it stays hidden when no discount buff applies.
	/// </summary>
	private UILabel LB_DiscountCost;	// 강화비용 할인

	private UISprite SpEnchantItemImage;
	private UISprite SpEnchantItemGradeBG;
	private UISprite SpEnchantStar;
	
	private Transform ItemEnchantObject;
	private UILabel LbItemObjName;
	private UILabel LbItemObjEnchant;
	private UISprite SpItemObjImage;
	private UISprite SpItemObjGradeBG;
	private UISprite SpItemObjStar;
	
	private GameObject PnEnchantResult;
	private GameObject StatusOld;
	private GameObject StatusNew;
	private GameObject PointOld;
	private GameObject PointNew;
	
	private UIItemData EnchantResultItemInfo;
	private UILabel LbNewEnchantCount;
	private UIStatusLabel LbNewStatus;
	
	private UILabel LbOldEnchantCount;
	private UIStatusLabel LbOldStatus;

	private UILabel LbOldEnchantPoint;
	private UILabel LbNewEnchantPoint;

	private UILabel LbResultDescript;
	private UILabel LbResultTitle;
	
	//! for evolution 
	private GameObject	RootItemEvolution;
	private GameObject	EvolutionResult;
	private UIItemData	ItemEvolutionResult;
	private UIItemData	ItemEvolutionTarget;
	private Transform	EffectLocObj;
	
	//! for Divide
	private GameObject RootItemDivide;
	
	private UILabel LbDivideInfo;
	private Transform DivideEffectLocObj;
	/// <summary>
	/// Scale of the divide slots as loaded, used to restore them after the shrink animation has
	/// brought them to zero.
	/// </summary>
	private Vector3 TargetDivideItemScale;
	
	/// <summary>
	/// Ten fixed divide slots, found in Awake by name; DivideMaterialList fills them from index 0
	/// upward, which caps a divide at ten items.
	/// </summary>
	private UIItemData[] TargetDivideItemList = new UIItemData[10];
	private List<EquipmentInfo> DivideMaterialList = new List<EquipmentInfo>();
	
	MainLobbyController MainLobby;
	
	#region Evolution
	
	// for ui modify
	private Vector3 vPosEvolutionOne = new Vector3(-17f, -89f, 0);
	private Vector3 vPosEvolutionTwo = new Vector3(-105f, -89f, 0);
	
	private GameObject	BT_RandEvolution;
	private GameObject	BT_FixEvolution;
	private string 	FixEvolution;
	private UILabel		LbEvolutionCashCost;
	
	
	#endregion
	
	private bool bIsEffecting;	// 이펙트가 도는 시간동안 처리를 막는 변수.
	
	private Transform EffParent;
	/// <summary>
	/// Start and end of the flying enchant effect: from the material display object to the target
	/// display, both taken in Awake as local positions under EffParent.
	/// </summary>
	private Vector3 vEffFromPos;
	private Vector3 vEffToPos;
	
	private UISliderFilled EnchantGuage;
	private UILabel EnchantPercent;
	
	#region MonoBehaviour Functions
	
	void Awake(){
		// Every lookup below uses fixed hierarchy paths, so renaming or moving a child in the
		// prefab makes that FindChild return null and Awake fail at the next GetComponent.
		LbUITitle = transform.FindChild("Item_AnchorCenter/PN_ItemMngBG/SpUITitle_Left/title").GetComponent<UILabel>();
		
		PnGradation = transform.FindChild("Item_AnchorCenter/PN_Gradation").gameObject;
		PnGradation.SetActive( false );
		SpGradationBG = PnGradation.transform.FindChild("SP_GradationBG").GetComponent<UISprite>();
		
		RootItemEnchant = transform.FindChild("Item_AnchorCenter/RootItemEnchant").gameObject;
		RootItemList = transform.FindChild("Item_AnchorCenter/RootItemList").gameObject;
		
		LbItemCount = RootItemList.transform.FindChild("PN_ItemListBG/LB_Itemcount").GetComponent<UILabel>();
		
		//! 강화 및 진화 결과 화면.
		PnEnchantResult = transform.FindChild("Item_AnchorCenter/PN_EnchantResult").gameObject;
		
		EnchantResultItemInfo = PnEnchantResult.transform.FindChild("EqItem").GetComponent<UIItemData>();
		// The result slots are initialised with this object as owner so their events can come back
		// here; the enchant result slot gets no type while the evolution and divide slots pass
		// this type.
		EnchantResultItemInfo.init(gameObject, null);
		LbResultTitle = PnEnchantResult.transform.FindChild("LB_Title").GetComponent<UILabel>();
		LbResultDescript = PnEnchantResult.transform.FindChild("LB_Description").GetComponent<UILabel>();
		
		StatusNew = PnEnchantResult.transform.FindChild("LB_StatusNew").gameObject;
		LbNewStatus = StatusNew.transform.FindChild("NewStatus").GetComponent<UIStatusLabel>();
		LbNewEnchantCount = StatusNew.transform.FindChild("LB_EnchantCount").GetComponent<UILabel>();
		
		StatusOld = PnEnchantResult.transform.FindChild("LB_StatusOld").gameObject;
		LbOldStatus = StatusOld.transform.FindChild("OldStatus").GetComponent<UIStatusLabel>();
		LbOldEnchantCount = StatusOld.transform.FindChild("LB_EnchantCount").GetComponent<UILabel>();
		
		PointOld = PnEnchantResult.transform.FindChild("LB_PointOld").gameObject;
		LbOldEnchantPoint = PointOld.transform.FindChild("LB_Point01").GetComponent<UILabel>();
		PointNew = PnEnchantResult.transform.FindChild("LB_PointNew").gameObject;
		LbNewEnchantPoint = PointNew.transform.FindChild("LB_Point01").GetComponent<UILabel>();

		PnEnchantResult.SetActive(false);
		
		EnchantDragPanel = RootItemList.transform.FindChild("PN_EnchantDragItemList").GetComponent<UIDraggablePanelEx>();
		ItemListGrid = EnchantDragPanel.transform.FindChild("ItemListGrid").GetComponent<UIGrid>();
		
		PnItemDisplay = RootItemList.transform.FindChild("PN_ItemListBG/PN_ItemDisplay").gameObject;
		LbDisplayStatus = PnItemDisplay.transform.FindChild("DisplayStatus").GetComponent<UIStatusLabel>();
		LbItemDispName = PnItemDisplay.transform.FindChild("Lb_ItemName").GetComponent<UILabel>();
		SpItemImage = PnItemDisplay.transform.FindChild("SP_ItemImage").GetComponent<UISprite>();
		SP_EqItemGrade = PnItemDisplay.transform.FindChild("SP_EqItemGrade").GetComponent<UISprite>();
		SpDispItemGradeBG = PnItemDisplay.transform.FindChild("SP_GradeBG").GetComponent<UISprite>();
		
		PnItemDisplay.SetActive(false);
		
		LbEnchantPoint = RootItemEnchant.transform.FindChild("PN_EnchantBody/LB_EnchantPoint").GetComponent<UILabel>();
		LbEnchantRate = RootItemEnchant.transform.FindChild("PN_EnchantBody/LB_EnchantRate").GetComponent<UILabel>();
		
		EffParent = RootItemEnchant.transform.FindChild("PN_EnchantBody");
		Transform TargetData = EffParent.FindChild("ItemEnchantTarget");
		// The target's local position is stored as the end point of the enchant effect before the
		// target's child labels are looked up.
		vEffToPos = TargetData.transform.localPosition;
		
		SpEnchantStar = TargetData.FindChild("SP_EqItemGrade").GetComponent<UISprite>();
		LbTargetName = TargetData.FindChild("LB_EqItemName").GetComponent<UILabel>();
		LbTargetEnchant = TargetData.FindChild("LB_Enchant").GetComponent<UILabel>();
		SpEnchantItemImage = TargetData.FindChild("SP_EqItem").GetComponent<UISprite>();
		SpEnchantItemGradeBG = TargetData.FindChild("SP_GradeBG").GetComponent<UISprite>();
		
		LbEnchantCost = EffParent.FindChild("LB_EnchantCost").GetComponent<UILabel>();
		LB_DiscountCost = EffParent.FindChild("LB_DiscountCost").GetComponent<UILabel>();
		
		EnchantGuage			= EffParent.transform.FindChild("EnchantGuage").GetComponent<UISliderFilled>();
		
		ItemEnchantObject = EffParent.FindChild("ItemEnchantObject");
		// The material display's local position is stored as the effect's start point; the object
		// is then hidden until a material is chosen.
		vEffFromPos = ItemEnchantObject.transform.localPosition;
		SpItemObjStar = ItemEnchantObject.FindChild("SP_EqItemGrade").GetComponent<UISprite>();
		LbItemObjName = ItemEnchantObject.FindChild("LB_EqItemName").GetComponent<UILabel>();
		LbItemObjEnchant = ItemEnchantObject.FindChild("LB_Enchant").GetComponent<UILabel>();
		SpItemObjImage = ItemEnchantObject.FindChild("SP_EqItem").GetComponent<UISprite>();
		SpItemObjGradeBG = ItemEnchantObject.FindChild("SP_GradeBG").GetComponent<UISprite>();
		ItemEnchantObject.gameObject.SetActive(false);
		
		RootItemEvolution = transform.FindChild("Item_AnchorCenter/RootItemEvolution").gameObject;
		EvolutionResult = RootItemEvolution.transform.FindChild("PN_EvolutionResult").gameObject;
		GameObject PN_EvolutionBody = RootItemEvolution.transform.FindChild("PN_EvolutionBody").gameObject;
		BT_RandEvolution = PN_EvolutionBody.transform.FindChild("BT_RandEvolution").gameObject;
		BT_FixEvolution = PN_EvolutionBody.transform.FindChild("BT_FixEvolution").gameObject;
		LbEvolutionCashCost = BT_FixEvolution.transform.FindChild("LbEvolutionCost").GetComponent<UILabel>();
		
		EffectLocObj = PN_EvolutionBody.transform.FindChild("EffectLoc");
		ItemEvolutionTarget = PN_EvolutionBody.transform.FindChild("ItemEvolutionTarget").GetComponent<UIItemData>();
		ItemEvolutionTarget.init(gameObject, this.GetType());
		ItemEvolutionResult = EvolutionResult.transform.FindChild("EqItem").GetComponent<UIItemData>();
		ItemEvolutionResult.init(gameObject, this.GetType());
		EvolutionResult.SetActive(false);
		
		RootItemEvolution.SetActive(false);

		RootItemDivide = transform.FindChild("Item_AnchorCenter/RootItemDivide").gameObject;
		GameObject ItemDivideListGroup = RootItemDivide.transform.FindChild("PN_DivideBody/ItemDivideListGroup").gameObject;
		
		// Builds slot names with two-digit numbers, so index 0 looks up "ItemDivideTarget01" and
		// index 9 looks up "ItemDivideTarget10"; sb is cleared inside the loop so names don't run
		// together.
		sb.Length = 0;
		for( int i = 0; i < TargetDivideItemList.Length; i++ ) {
			sb.AppendFormat( System.String.Format("ItemDivideTarget{0:D2}", (i+1)) );
			TargetDivideItemList[i] = ItemDivideListGroup.transform.FindChild(sb.ToString()).gameObject.GetComponent<UIItemData>();
			TargetDivideItemList[i].init(gameObject, this.GetType());
			sb.Length = 0;
		}

		LbDivideInfo = RootItemDivide.transform.FindChild("PN_DivideDisplay/LB_DivideInfo")	.GetComponent<UILabel>();
		DivideEffectLocObj = RootItemDivide.transform.FindChild("PN_DivideBody/EffectLoc");
		
		// All divide slots are assumed to share the first slot's scale, which is restored on each
		// of them after an animation.
		TargetDivideItemScale = TargetDivideItemList[0].transform.localScale;
		
		MainLobby = GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();
		
		bInitUI = true;
	}
	
	void OnEnable() {
	}
	
	#endregion
	
	#region Manager Functions
	// 기본 Open함수
	public void OpenUI(){
		//! 초기화 미끝났으면 실행 안해준다.
		if( bInitUI == false ) {
			return;
		}
		
		switch( eMngUIState ) {
		case EMngUIState.Enchant:
			InitMng();
			break;
			
		case EMngUIState.Evolution:
			InitEvolutionMng();
			break;
			
		// Any state other than Enchant or Evolution, which means Divide, goes to the divide setup.
		default:
			InitDivideMng();
			break;
		}
		
		// 아이템 보관함 갯수 표시.
		LbItemCount.text = string.Format( Localization.Get("ItemStorageCount"), SortItemInfoList.Count, (int)Singleton<AccountInfo>.instance.Account.MaxItemInvenCount );
	}
	
	#endregion
	
	#region Override
	public override void OnCloseUI () {
		// Emptying the list drops references to account items; the next OpenUI rebuilds it from
		// the account.
		SortItemInfoList.Clear();
		
		gameObject.SetActive(false);
	}
	
	public void PressBackKey() {
		// Back closes the uppermost result panel first, and only leaves for the lobby when no
		// result panel is open.
		if( PnEnchantResult.activeSelf ) {
			OnCloseEnchantResult();
		}
		else if( EvolutionResult.activeSelf ) {
			OnCloseEvolutionResult();
		}
		else {
			MainLobby.SendMessage("ReturnLobby");
		}
	}
	#endregion
	
	#region MainUI Manager
	/// <summary>
	/// Sets up Enchant mode: shows the enchant body and item list, hides the other roots, clears
	/// any chosen material and rebuilds the list without the target item. The target panel is
	/// filled only if SetSelectedItem was called earlier.
	/// </summary>
	public void InitMng() {
		ActiveItemCount = 0;
	
		LbUITitle.text = Localization.Get("UITopInfoEnchantTitle");
		
		RootItemEnchant.SetActive(true);
		RootItemList.SetActive(true);
		PnItemDisplay.SetActive(false);
		RootItemDivide.SetActive(false);
		
		PnEnchantResult.SetActive(false);
		EvolutionResult.SetActive(false);
		RootItemEvolution.SetActive(false);
		
		PnGradation.SetActive(false);
		
		ConsumeItem	= null;
		
		InitItemList();
	
		if( SelectedItem != null) {
			UpdateEnchantInfo();
		}
	}
	
	/// <summary>
	/// Sets up Evolution mode around SelectedItem, which must be set before this runs, because it
	/// is used without a null check.
	/// </summary>
	public void InitEvolutionMng() {
		LbUITitle.text = Localization.Get("UITopInfoEvolutionTitle");
		
		PnGradation.SetActive(false);
		RootItemEnchant.SetActive(false);
		RootItemList.SetActive(false);
		RootItemDivide.SetActive(false);
		
		PnEnchantResult.SetActive(false);
		EvolutionResult.SetActive(false);
		RootItemEvolution.SetActive(true);
		
		// Scale and rotation are reset because EffectEvolution shrinks and spins this slot to
		// zero, and a second evolution would otherwise start invisible.
		ItemEvolutionTarget.gameObject.transform.localScale = Vector3.one;
		ItemEvolutionTarget.gameObject.transform.localRotation = Quaternion.identity;
		ItemEvolutionTarget.SetData(SelectedItem.userItem);
		
		UIButton btnRandomEvolution = BT_RandEvolution.GetComponent<UIButton>();
		// Points the first click handler of each button at this component, so the button's
		// configured method is called on this instance.
		btnRandomEvolution.onClick[0].target = this;
		
		UIButton btnfixEvolution = EvolutionResult.transform.FindChild("BT_EvolutionResultOK").GetComponent<UIButton>();
		btnfixEvolution.onClick[0].target = this;
		
		// Items above grade 2 also offer evolution for gems, and both buttons are laid out side by
		// side. The gem prices here must match the ones charged in OnClickFixEvolutionProcessing.
		if( 2 < SelectedItem.Grade ) {
			BT_RandEvolution.transform.localPosition = vPosEvolutionTwo;
			BT_FixEvolution.SetActive( true );
			switch( SelectedItem.Grade ) {
			case 3:
				LbEvolutionCashCost.text = "7";
				break;
				
			case 4:
				LbEvolutionCashCost.text = "21";
				break;
				
			case 5:
				LbEvolutionCashCost.text = "35";
				break;
			}
		}
		else {
			BT_RandEvolution.transform.localPosition = vPosEvolutionOne;
			BT_FixEvolution.SetActive( false );
		}
	}
	
	/// <summary>
	/// Sets up Divide mode: clears all ten slots and the material list, rebuilds the item list, and
	/// puts SelectedItem in the first slot if it is among the listed items.
	/// </summary>
	public void InitDivideMng() {
		LbUITitle.text = Localization.Get("UITopInfoDivideTitle");
		ActiveItemCount = 0;
		
		PnGradation.SetActive(false);
		RootItemEnchant.SetActive(false);		
		PnEnchantResult.SetActive(false);
		EvolutionResult.SetActive(false);
		RootItemEvolution.SetActive(false);

		RootItemList.SetActive(true);
		RootItemDivide.SetActive(true);
		
		UIButton btnDevide = RootItemDivide.transform.FindChild("PN_DivideBody/BT_Divide").GetComponent<UIButton>();
		btnDevide.onClick[0].target = this;
		
		ConsumeItem	= null;
		
		InitItemList();
		
		// The material list is emptied before the slots are cleared, so slot indexes and list
		// indexes start out aligned at zero.
		DivideMaterialList.Clear();
		for( int i = 0; i < TargetDivideItemList.Length; i++ ) {
			TargetDivideItemList[i].SetEmpty();
		}
		
		EquipmentInfo MaterialItem = null;
		// SelectedItem is matched by UID against the freshly built list, so an item worn by a hero
		// is not found and is not preselected.
		if( SelectedItem != null ) {
			for( int i = 0; i < SortItemInfoList.Count; i++ ) {
				if( SortItemInfoList[i].UID.Equals(SelectedItem.userItem.UID) ) {
					MaterialItem = SortItemInfoList[i];
					break;
				}
			}
		}
		
		if( MaterialItem != null ) {
			// Slot index equals the list count before Add, so the first material always goes into
			// slot 0.
			TargetDivideItemList[DivideMaterialList.Count].SetData(MaterialItem);
			DivideMaterialList.Add(MaterialItem);
		}

		UpdateDivideInfo();
		
		// Refreshes the grid so the cell showing the preselected item gets its shared-display mark
		// from NotifyUpdateItem.
		EnchantDragPanel.Refresh(Mathf.CeilToInt(SortItemInfoList.Count / (float)4));
	}
	
	/// <summary>
	/// Rebuilds SortItemInfoList from the account's equipment dictionary and resets the scroll
	/// panel with four cells per row; for example 9 items need CeilToInt(9 / 4f) = 3 rows.
	/// </summary>
	private void InitItemList(){
		SortItemInfoList.Clear();
		
		foreach( System.Collections.Generic.KeyValuePair<string, EquipmentInfo> Pair in Singleton<AccountInfo>.instance.equipments ) {
			// The enchant or evolution target can't be its own material, so it is skipped outside
			// Divide; in Divide the selected item stays in the list so it can be divided.
			if( eMngUIState != EMngUIState.Divide ) {
				if( SelectedItem != null ) {
					if( SelectedItem.userItem.UID == Pair.Value.UID ) {
						continue;
					}
				}
			}
			
			// Items worn by any hero are left out in every mode, so they can never be used up.
			if( Singleton<AccountInfo>.instance.GetHeroInfoByEquipment( Pair.Value.UID) != null ) {
				continue;
			}
			SortItemInfoList.Add(Pair.Value);
		}
		
		// Divide lists low grades and low enchants first, while Enchant lists the best items
		// first.
		if( eMngUIState == EMngUIState.Divide ) {
			SortItemInfoList.Sort(ItemReverseSortDelegate);
		}
		else {
			SortItemInfoList.Sort(ItemSortDelegate);
		}
		
		EnchantDragPanel.Init(Mathf.CeilToInt(SortItemInfoList.Count / (float)4), NotifyUpdateItem, NotifyCreateItem);
	}
	
	/// <summary>
	/// Fills one reused row of cells when it scrolls into view. Cell i of row index maps to list
	/// entry index × ChildCount + i, so with four cells, row 2 cell 1 shows entry 9. Cells past the
	/// end of the list are hidden.
	/// </summary>
	private void NotifyUpdateItem(UIListItem item, int index){
		int ChildCount = item.Target.transform.childCount;
		
		for(int i = 0; i < ChildCount; ++i){
			UIItemData Data= item.Target.transform.GetChild(i).GetComponent<UIItemData>();
			
			if( SortItemInfoList.Count <= (index * ChildCount + i) ) {
				if( Data.gameObject.activeSelf ) {
					Data.gameObject.SetActive(false);
				}
			}
			else {
				if( !Data.gameObject.activeSelf ) {
					Data.gameObject.SetActive(true);
				}
				
				int RealIndex = index * ChildCount + i;
				
				Data.SetData(SortItemInfoList[RealIndex]);
				// Cells are reused while scrolling, so the shared-display mark is cleared first
				// and set again only when this cell's item is a chosen material.
				if( (Data.GmSharedDisplay != null) && Data.GmSharedDisplay.activeSelf ) {
					Data.GmSharedDisplay.SetActive( false );
				}
				
				if( eMngUIState == EMngUIState.Divide ) {
					for( int j = 0; j < DivideMaterialList.Count; j++ ) {
						// Match is by object reference, so it depends on DivideMaterialList
						// holding the same EquipmentInfo instances as SortItemInfoList.
						if( DivideMaterialList[j] == Data.userItem ) {
							if( !Data.GmSharedDisplay.activeSelf ) {
								Data.GmSharedDisplay.SetActive( true );
							}
							break;
						}
					}
				}
				else if( ConsumeItem == Data.userItem ) {
					// Restores the material highlight when the chosen material's row is redrawn,
					// and records it so the next pick can clear it.
					Data.SelectedImage.SetActive(true);
					OldSelectImage = Data.SelectedImage;
				}
			}
		}
		// Asks the row's grid to lay out its cells again after cells were turned on or off.
		item.Target.GetComponent<UIGrid>().repositionNow = true;
	}
	
	/// <summary>
	/// Runs once for each newly created row and registers every cell with this object, so clicks in
	/// the cells reach this component.
	/// </summary>
	private void NotifyCreateItem(UIListItem item) {
		Transform TargetObj = item.Target.transform;
		
		for(int i = 0; i < TargetObj.childCount; ++i){
			UIItemData Data = TargetObj.GetChild(i).GetComponent<UIItemData>();
			
			Data.init( gameObject, this.GetType() );
		}
	}
	
	// 강화/진화 에 성공시 소진된 재료 목록을 통째로 지우고 다시 받아오는 코드가 비효율적이라 수정함.
	private void RemoveItemInSortedList( EquipmentInfo eInfo ) {
		// Removes a used-up material without rebuilding the whole list, then resizes the grid and
		// updates the count label.
		SortItemInfoList.Remove( eInfo );
		EnchantDragPanel.Refresh(Mathf.CeilToInt(SortItemInfoList.Count / (float)4));
		
		// 아이템 보관함 갯수 표시.
		LbItemCount.text = string.Format( Localization.Get("ItemStorageCount"), SortItemInfoList.Count, (int)Singleton<AccountInfo>.instance.Account.MaxItemInvenCount );
	}
	
	/// <summary>
	/// Divide order: lower display grade first, then lower enchant, then item name in reverse
	/// alphabetical order. Items with the same UID, or whose item resource can't be found, compare
	/// as equal.
	/// </summary>
	private int ItemReverseSortDelegate( EquipmentInfo e1, EquipmentInfo e2 ) {
		//! uid 같으니 pass
		if( e1.UID == e2.UID ) {
			return 0;
		}
		
		if( e1.GradeForDisplay > e2.GradeForDisplay ) {
			return 1;
		}
		else if( e1.GradeForDisplay < e2.GradeForDisplay ) {
			return -1;
		}
		
		if( e1.EnchantForDisplay > e2.EnchantForDisplay ) {
			return 1;
		}
		else if( e1.EnchantForDisplay < e2.EnchantForDisplay ) {
			return -1;
		}
		
		ItemRes Res1 = ResouceManager.instance.GetResItem( e1.ResIDForDisplay );
		ItemRes Res2 = ResouceManager.instance.GetResItem( e2.ResIDForDisplay );
		if( (Res1 == null) || (Res2 == null) ) {
			return 0;
		}

		return String.Compare(Res1.ItemName, Res2.ItemName) * -1;
	}
	
	/// <summary>
	/// Enchant order: higher display grade first, then higher enchant, then item name in
	/// alphabetical order. Items with the same UID, or whose item resource can't be found, compare
	/// as equal.
	/// </summary>
	private int ItemSortDelegate( EquipmentInfo e1, EquipmentInfo e2 ) {
		if( e1.UID == e2.UID ) {
			return 0;
		}
		
		if( e1.GradeForDisplay > e2.GradeForDisplay ) {
			return -1;
		}
		else if( e1.GradeForDisplay < e2.GradeForDisplay ) {
			return 1;
		}
		
		//! enchant정렬 추가
		if( e1.EnchantForDisplay > e2.EnchantForDisplay ) {
			return -1;
		}
		else if( e1.EnchantForDisplay < e2.EnchantForDisplay ) {
			return 1;
		}
		
		ItemRes Res1 = ResouceManager.instance.GetResItem( e1.ResIDForDisplay );
		ItemRes Res2 = ResouceManager.instance.GetResItem( e2.ResIDForDisplay );
		if( (Res1 == null) || (Res2 == null) ) {
			return 0;
		}
		
		return String.Compare(Res1.ItemName, Res2.ItemName) ;
	}

	/// <summary>
	/// Must be called before OpenUI in Enchant or Evolution mode, because those paths use
	/// SelectedItem without checking it; it also seeds the level counter used by the enchant gauge.
	/// </summary>
	public void SetSelectedItem ( UIItemData InItem ) {
		SelectedItem = InItem;
		OldTargetEnchant = InItem.Enchant;
	}
	
	/// <summary>
	/// Checks the gem price of a fixed evolution by grade (3 → 7, 4 → 21, 5 → 35) and asks for
	/// confirmation; other grades leave the price at 0.
	/// </summary>
	public void OnClickFixEvolutionProcessing( ) {
		if( bIsEffecting ) {
			return;
		}
		
		int nPrice = 0;
		switch( SelectedItem.Grade ) {
		case 3:
			nPrice = 7;
			break;
			
		case 4:
			nPrice = 21;
			break;
			
		case 5:
			nPrice = 35;
			break;
		}
		
		// The account stores gems as a string and parses it here, so a gem value that is not a
		// number throws instead of showing the message.
		if( int.Parse(Singleton<AccountInfo>.instance.Account.Gem) < nPrice ) {
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("ErrorLowJewel2"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
			return;
		}
		
		// This appends without clearing first, so it needs sb to be empty on entry, which the
		// other methods ensure by clearing after use.
		sb.AppendFormat( Localization.Get("ItemCombineFixMsg"), nPrice );
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Both, sb.ToString(), OnClickFixEvolution, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
		sb.Length = 0;
	}

	/// <summary>
	/// Called by the confirmation popup; only a positive answer sends the request, with
	/// FixEvolution set to "1".
	/// </summary>
	public void OnClickFixEvolution( bool bResult ) {
		if( bResult ) {
			WebProtocol_ItemEvolution protocol = Singleton<WebClientController>.instance.GetProtocol( typeof(WebProtocol_ItemEvolution) ) as WebProtocol_ItemEvolution;
			if( protocol != null ) {
				protocol.itemUID = SelectedItem.userItem.UID;
				protocol.FixEvolution = "1";
				// The same method handles both request callbacks and tells them apart by the error
				// code.
				protocol.Request(AckSuccessEvolutionItem, AckSuccessEvolutionItem);
			}
			
			// Input is blocked right after sending, so a second evolution can't be started before
			// the acknowledgement arrives.
			UIButton.DisableAll = true;
			bIsEffecting = true;
		}
	}

	/// <summary>
	/// Random evolution needs no gem check or confirmation and sends FixEvolution "0"; it is
	/// ignored while a tutorial step is starting.
	/// </summary>
	public void OnClickRandEvolution( ) {
		if( bIsEffecting ) {
			return;
		}
		if( PopupUI_Tutorial2.bStartingNow ) {
			return;
		}
		
		WebProtocol_ItemEvolution protocol = Singleton<WebClientController>.instance.GetProtocol( typeof(WebProtocol_ItemEvolution) ) as WebProtocol_ItemEvolution;
		if( protocol != null ) {
			protocol.itemUID = SelectedItem.userItem.UID;
			protocol.FixEvolution = "0";
			protocol.Request(AckSuccessEvolutionItem, AckSuccessEvolutionItem);
		}
		
		UIButton.DisableAll = true;
		bIsEffecting = true;
	}
	
	/// <summary>
	/// Error code 0 starts the shrink animation, and the result is shown when the effect ends. Any
	/// other code skips the animation and only unblocks input.
	/// </summary>
	private void AckSuccessEvolutionItem( int iErrorCode ) {
		if( iErrorCode == 0 ) {
			StartCoroutine(EffectEvolution());
		}
		else {
			EffectEvolutionResult(false);
		}
	}
	
	/// <summary>
	/// Spins and shrinks the target over 0.5 seconds in steps of about 0.03 seconds, with the scale
	/// going linearly from 1 to 0. It then plays effect 7018 at EffectLocObj for 2 seconds, which
	/// calls EffectEvolutionResult.
	/// </summary>
	private IEnumerator EffectEvolution() {
		float AnimRotateValue	= 0.2f;
		float ScaleTime			= 0.5f;
			
		Vector3 ScaleFrom	= new Vector3(1f, 1f, 1f);
		Vector3 ScaleTo		= Vector3.zero;

		float StartTime = Time.time;
		while( true ) {
			float t = Time.time - StartTime;
			if( t > ScaleTime ) {
				ItemEvolutionTarget.gameObject.transform.localScale = ScaleTo;
				
				Singleton<UIEffectManager>.instance.PlayParentCallBack(7018, EffectLocObj, 2f, EffectEvolutionResult);
				
				Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_item_evolution");
				
				break;
			}
			
			ItemEvolutionTarget.gameObject.transform.RotateAround(transform.forward, AnimRotateValue);
			ItemEvolutionTarget.gameObject.transform.localScale = Vector3.Lerp(ScaleFrom, ScaleTo, t / ScaleTime);
			
			yield return new WaitForSeconds(0.03f);
		}
	}
	
	/// <summary>
	/// On success, shows the evolved item from the protocol's evolutionGet under the gradation
	/// overlay; in every case it re-enables buttons and clears bIsEffecting.
	/// </summary>
	private void EffectEvolutionResult( bool bResult ) {
		if( bResult ) {
			Singleton<UIEffectManager>.instance.PlayLight();
			
			WebProtocol_ItemEvolution protocol = Singleton<WebClientController>.instance.GetProtocol( typeof(WebProtocol_ItemEvolution) ) as WebProtocol_ItemEvolution;
			if( protocol != null ) {
				ItemEvolutionResult.SetData( protocol.evolutionGet );
			}
			
			PnGradation.SetActive( true );
			EvolutionResult.SetActive(true);
		}
		
		UIButton.DisableAll = false;
		bIsEffecting = false;
	}
	
	/// <summary>
	/// Evolution ends by going back to the lobby instead of staying on this screen.
	/// </summary>
	public void OnCloseEvolutionResult() {
		PnGradation.SetActive( false );
		EvolutionResult.SetActive(false);

		MainLobby.ReturnLobby();
	}
	
	//! for enchant
	public void OnSelectEnchantItem ( UIItemData item ){
		if( bIsEffecting ) {
			return;
		}
		
		if( PopupUI_Tutorial.IsTutorial() ) {
			Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
		}
		
		PnItemDisplay.SetActive(true);
		
		ConsumeItem = item.userItem;
		
		//! 설명 컨트롤
		ItemEnchantObject.gameObject.SetActive(true);
		LbItemObjName.text = item.itemRes.ItemName;
		
		sb.Append( "+" );
		sb.Append( item.Enchant.ToString() );
		LbItemObjEnchant.text = sb.ToString();
		
		sb.Length = 0;
		SpItemObjImage.spriteName = item.itemRes.ItemIconName;
		sb.AppendFormat( "Hero_base0{0}", item.Grade );
		SpItemObjGradeBG.spriteName = sb.ToString();
		SpItemObjStar.spriteName = Utility.Game.GetSpNameByGradeInLobby(item.Grade);
		sb.Length = 0;
		
		item.RefreshStatData();
		
		// Only the first two stat entries are shown, so the item's stats must hold at least two.
		string[] KeyArray = new string[] { item.stats[0].KeyName, item.stats[1].KeyName };
		string[] ValueArray = new string[] { item.stats[0].StatusValue, item.stats[1].StatusValue };
		LbDisplayStatus.ChangeKey(KeyArray);
		LbDisplayStatus.SetValue(ValueArray);
		
		//! 재료 정보 컨트롤
		sb.AppendFormat( Localization.Get("ItemDisplayName"), item.itemRes.ItemName, item.Enchant );
		LbItemDispName.text = sb.ToString();
		
		sb.Length = 0;
		SpItemImage.spriteName = item.itemRes.ItemIconName;
		SP_EqItemGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby(item.Grade);
		sb.AppendFormat( "Hero_base0{0}", item.Grade );
		SpDispItemGradeBG.spriteName = sb.ToString();
		sb.Length = 0;
		
		//! 강화정보 컨트롤
		int Differ = SelectedItem.Grade - item.Grade;
		if( Differ < 0 ) {
			Differ = 0;
		}
		
		LbEnchantRate.gameObject.SetActive(true);
		LbEnchantRate.text = ( (float)EnchantRate[Differ] / 100.0f ).ToString();
		
		OldTargetEnchant = SelectedItem.Enchant;
		OldEnchantRate = SelectedItem.userItem.EnchantScore;
		// Adds the material's score and the target's stored Enchant_Point to the current score.
		// For example, 8000 + 2500 + 0 = 10500, which fills the gauge once and means one level
		// gain.
		NewEnchantRate = ( int )( OldEnchantRate + EnchantRate[Differ] + SelectedItem.userItem.Enchant_Point );

		// Projected level is the current level plus whole multiples of 10000; at or above
		// ITEM_ENCHANT_MAX it is capped, and the score is cut to exactly the number of full gauges
		// needed to reach the cap.
		int nNotCheckingEnchcant = OldTargetEnchant + (int)( NewEnchantRate / 10000.0f );
		if( nNotCheckingEnchcant >= Utility.Game.ITEM_ENCHANT_MAX ) {
			nNotCheckingEnchcant = Utility.Game.ITEM_ENCHANT_MAX;
			NewEnchantRate = (nNotCheckingEnchcant-OldTargetEnchant) * 10000;
		}
		// Animates the gauge from the old to the new score on a 10000 scale, and GuageMaxUpdate is
		// passed as the callback that raises the level label.
		EnchantGuage.SetValue( 10000, OldEnchantRate, NewEnchantRate, 0.5f, GuageMaxUpdate );
		
		sb.Append( "+" );
		sb.Append( nNotCheckingEnchcant.ToString() );
		LbTargetEnchant.text = sb.ToString();
		
		sb.Length = 0;
		
		if( OldSelectImage != null ) {
			OldSelectImage.SetActive(false);
		}
		
		item.SelectedImage.SetActive(true);
		OldSelectImage = item.SelectedImage;
	}
	
	//! EnchantGuage child
	private void GuageMaxUpdate() {
		OldTargetEnchant++;
		sb.Append( "+" );
		sb.Append( OldTargetEnchant.ToString() );
		LbTargetEnchant.text = sb.ToString();
		sb.Length = 0;
	}
	
	
	//! Divide
	public void OnSelectDivideItem( UIItemData item ) {
		if( bIsEffecting ) {
			return;
		}
		
		if( item.userItem == null ) {
			return;
		}
		
		int nRemoveIndex = DivideMaterialList.IndexOf( item.userItem );
		if( nRemoveIndex >= 0 ) {
			// Clears the shared-display mark on the grid cell showing this item, searching only
			// active rows and stopping at the first match in each row.
			for( int i = 0; i < ItemListGrid.transform.childCount; i++ ) {
				Transform BoxGroup = ItemListGrid.transform.GetChild( i );
				
				if( !BoxGroup.gameObject.activeSelf ) {
					continue;
				}
				
				for( int j = 0; j < BoxGroup.childCount; j++ ) {
					UIItemData BoxItem = BoxGroup.GetChild( j ).GetComponent<UIItemData>();
					
					if( BoxItem.userItem == item.userItem ) {
						BoxItem.GmSharedDisplay.SetActive( false );
						break;	
					}
				}
			}
			
			
			DivideMaterialList.Remove( item.userItem );
			// After Remove the last used slot is at index Count, so it is emptied, and the
			// remaining materials are written again from slot 0 to close the gap. For example,
			// [A,B,C] minus B gives A,C in slots 0 and 1 and an empty slot 2.
			TargetDivideItemList[DivideMaterialList.Count].SetEmpty();
			
			for( int i = 0; i < DivideMaterialList.Count; i++ ) {
				TargetDivideItemList[i].SetData(DivideMaterialList[i]);
			}
		}
		else {
			//! 재료 갯수가 꽉찼으면 그냥 리턴
			if( DivideMaterialList.Count >= 10 ) {
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("FullSelectedMaterial"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
				return;
			}
			
			TargetDivideItemList[DivideMaterialList.Count].SetData(item.userItem);
			DivideMaterialList.Add(item.userItem);
			
			if( item.GmSharedDisplay != null ) {
				item.GmSharedDisplay.SetActive( true );
			}
		}
		
		UpdateDivideInfo();
	}
	
	/// <summary>
	/// Sums the expected minimum and maximum yield over all chosen materials, using the resource
	/// table's per-grade values. Grades outside 1 to 5 use the grade 6 values. For example, two
	/// grade 1 items with a minimum of 1 and a maximum of 3 show 2 to 6.
	/// </summary>
	private void UpdateDivideInfo( ) {
		ResItemDivInfo DivInfo = ResouceManager.instance.ItemDivInfo;
		
		int nMinCount = 0;
		int nMaxCount = 0;
		
		for( int i = 0; i < DivideMaterialList.Count; i++ ) {
			int nGrade = Mathf.RoundToInt(DivideMaterialList[i].Grade);
			switch( nGrade ) {
			case 1:
				nMinCount += DivInfo.MinItemDivGrade01;
				nMaxCount += DivInfo.MaxItemDivGrade01;
				break;

			case 2:
				nMinCount += DivInfo.MinItemDivGrade02;
				nMaxCount += DivInfo.MaxItemDivGrade02;
				break;
				
			case 3:
				nMinCount += DivInfo.MinItemDivGrade03;
				nMaxCount += DivInfo.MaxItemDivGrade03;
				break;
				
			case 4:
				nMinCount += DivInfo.MinItemDivGrade04;
				nMaxCount += DivInfo.MaxItemDivGrade04;
				break;
				
			case 5:
				nMinCount += DivInfo.MinItemDivGrade05;
				nMaxCount += DivInfo.MaxItemDivGrade05;
				break;
				
			case 6:
			default:
				nMinCount += DivInfo.MinItemDivGrade06;
				nMaxCount += DivInfo.MaxItemDivGrade06;
				break;
			}
		}
		
		sb.Length = 0;
		
		// With no materials the range is shown as "?" instead of 0 to 0, next to the account's
		// current Hammer value.
		if( DivideMaterialList.Count == 0 ) {
			sb.AppendFormat( Localization.Get("ItemDivideInfo"), Singleton<AccountInfo>.instance.Account.Hammer, "?", "?" );
		}
		else {
			sb.AppendFormat( Localization.Get("ItemDivideInfo"), Singleton<AccountInfo>.instance.Account.Hammer, Mathf.RoundToInt(nMinCount), Mathf.RoundToInt(nMaxCount) );
		}
		LbDivideInfo.text = sb.ToString();
		
		sb.Length = 0;
	}
	
	/// <summary>
	/// Refuses to continue with no materials; otherwise it asks for confirmation and renames the
	/// confirm button.
	/// </summary>
	public void OnClickNoticeDivide() {
		if( bIsEffecting ) {
			return;
		}
		
		if( DivideMaterialList.Count == 0 ) {
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("NoSelectedMaterial"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}
		
		sb.AppendFormat( Localization.Get("NoticeItemDivide"));

		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Both, sb.ToString(), OnClickDivideConfirm, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
		Singleton_PrefabUI<PopupMessageBox>.instance.SetConfirmName( Localization.Get("DivideConfirm") );
		
		sb.Length = 0;
	}

	/// <summary>
	/// The gradation overlay is shown with fillCenter off during the animation, and input is
	/// blocked until the acknowledgement is handled.
	/// </summary>
	public void OnClickDivideConfirm( bool bResult ) {
		if( bResult ) {
			PnGradation.SetActive( true );
			SpGradationBG.fillCenter = false;
			bIsEffecting = true;
			
			UIButton.DisableAll = true;
			
			StartCoroutine(EffectDivide());
		}
	}
	
	/// <summary>
	/// Spins and shrinks every used divide slot over 0.5 seconds. The effect plays at
	/// DivideEffectLocObj, and the request is sent only when the effect calls EffectDivideResult.
	/// </summary>
	private IEnumerator EffectDivide() {
		float AnimRotateValue	= 2f;
		float ScaleTime			= 0.5f;
			
		Vector3 ScaleFrom	= new Vector3(1f, 1f, 1f);
		Vector3 ScaleTo		= Vector3.zero;

		float StartTime = Time.time;
		while( true ) {
			float t = Time.time - StartTime;
			if( t > ScaleTime ) {
				for( int i = 0; i < DivideMaterialList.Count; i++ ) {
					TargetDivideItemList[i].gameObject.transform.localScale = Vector3.zero;
				}
				
				Singleton<UIEffectManager>.instance.PlayParentCallBack(7018, DivideEffectLocObj, 2f, EffectDivideResult);
				
				Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_enchant");
				
				break;
			}
			
			for( int i = 0; i < DivideMaterialList.Count; i++ ) {
				TargetDivideItemList[i].gameObject.transform.RotateAround(transform.forward, AnimRotateValue * 0.1f);
				TargetDivideItemList[i].gameObject.transform.localScale = Vector3.Lerp(ScaleFrom, ScaleTo, t / ScaleTime);
			}
			
			yield return new WaitForSeconds(0.03f);
		}
	}
	
	/// <summary>
	/// Sends the UIDs of all chosen materials in slot order, after clearing the protocol's list
	/// from any earlier request; it doesn't check the flag the effect passes in.
	/// </summary>
	private void EffectDivideResult( bool bResult ) {
		WebProtocol_BreakdownItem protocol = Singleton<WebClientController>.instance.GetProtocol( typeof(WebProtocol_BreakdownItem) ) as WebProtocol_BreakdownItem;
		if( protocol != null ) {
			protocol.ItemSeqList.Clear();
			for( int i = 0; i < DivideMaterialList.Count; i++ ) {
				protocol.ItemSeqList.Add( DivideMaterialList[i].UID );
			}
			protocol.Request(AckDivideItem, AckDivideItem);
		}
	}
	
	/// <summary>
	/// On success, the acquired count popup is opened with OnCloseDivideResult as its close
	/// callback. The slots are restored and cleared, and the item list is rebuilt from the account.
	/// Buttons stay disabled until that popup closes.
	/// </summary>
	private void AckDivideItem( int iErrorCode ) {
		if( iErrorCode == 0 ) {
			WebProtocol_BreakdownItem protocol = Singleton<WebClientController>.instance.GetProtocol( typeof(WebProtocol_BreakdownItem) ) as WebProtocol_BreakdownItem;
			if( protocol != null ) {
				Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_enchantsuccess");
				SpGradationBG.fillCenter = true;
				Singleton_PrefabUI<PopupUI_ItemDivideResult>.instance.OpenWindow(protocol.nAcquireCount, OnCloseDivideResult);
			}
			
			
			for( int i = 0; i < DivideMaterialList.Count; i++ ) {
				TargetDivideItemList[i].SetEmpty();
				// Scale and rotation are restored as well as the data, because the animation left
				// these slots at zero scale.
				TargetDivideItemList[i].gameObject.transform.localScale = TargetDivideItemScale;
				TargetDivideItemList[i].gameObject.transform.localRotation = Quaternion.identity;
			}
			
			DivideMaterialList.Clear();
			
			UpdateDivideInfo();
			
			InitItemList();
			EnchantDragPanel.Refresh(Mathf.CeilToInt(SortItemInfoList.Count / (float)4));
			LbItemCount.text = string.Format( Localization.Get("ItemStorageCount"), SortItemInfoList.Count, (int)Singleton<AccountInfo>.instance.Account.MaxItemInvenCount );
		}
		else {
			// On failure the materials stay selected and only their scale and rotation are
			// restored, so the user can try again.
			for( int i = 0; i < DivideMaterialList.Count; i++ ) {
				TargetDivideItemList[i].gameObject.transform.localScale = TargetDivideItemScale;
				TargetDivideItemList[i].gameObject.transform.localRotation = Quaternion.identity;
			}
			
			// Error 960 keeps the overlay up until the user confirms the message, and
			// ErrorMessageBoxCallback_Confirm then hides it; other errors hide it at once.
			if( iErrorCode == 960 ) {
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("ErrorNotExistUser"), ErrorMessageBoxCallback_Confirm, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			}
			else {
				PnGradation.SetActive( false );
				SpGradationBG.fillCenter = true;
			}
			
			UIButton.DisableAll = false;
		}
		
		bIsEffecting = false;
		
	}
	
	/// <summary>
	/// Closes the divide flow by hiding the overlay and re-enabling the buttons that AckDivideItem
	/// left disabled.
	/// </summary>
	public void OnCloseDivideResult( bool bResult ) {
		PnGradation.SetActive( false );
		UIButton.DisableAll = false;
		
		Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox(null);
	}
	
	/// <summary>
	/// Checks that a material is picked, that the target is below the enchant cap, and that gold
	/// covers the price after any discount, then asks for confirmation.
	/// </summary>
	public void OnClickNoticEnchant() {
		if( bIsEffecting ) {
			return;
		}
		
		if( ConsumeItem == null ) {
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("NoSelectedMaterial"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}
		
		if( SelectedItem.Enchant >= Utility.Game.ITEM_ENCHANT_MAX) {
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("MaxEnchant"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}
		
		int nPrice = ResouceManager.instance.GetItemEnchantPrice( SelectedItem.Grade, SelectedItem.Enchant );
		
		//! 강화비용 할인..
		if( Singleton<AccountInfo>.instance.CheckUseEventBuff() ) {
			ResGlobalBuff ResHeroBuff = ResouceManager.instance.GetResGlobalBuff( Singleton<AccountInfo>.instance.eventBuff.BuffIndex );
			if( ResHeroBuff != null ) {
				//! 강화비용 감소
				if( ResHeroBuff.BuffType == ResGlobalBuff.EBuffType.ItemEnchantSale ) {
					nPrice -= Mathf.CeilToInt(nPrice * ResHeroBuff.Value1 * 0.01f );
				}
				//! 강화비용 감소2
				else if( ResHeroBuff.BuffType == ResGlobalBuff.EBuffType.Heroitem_EnchantSale ) {
					nPrice -= Mathf.CeilToInt(nPrice * ResHeroBuff.Value2 * 0.01f );
				}
			}
		}
		
		// Gold is stored as a string and parsed here; the price is compared after the discount.
		if( ( int.Parse(Singleton<AccountInfo>.instance.Account.Gold) - nPrice ) < 0 ) {
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("NotEnoughGold"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}
		
		
		if( PopupUI_Tutorial.IsTutorial() ) {
			Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
		}
		
		sb.AppendFormat( Localization.Get("NoticeEnchant"), nPrice );
		
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Both, sb.ToString(), OnClickEnchantConfirm, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
		Singleton_PrefabUI<PopupMessageBox>.instance.SetConfirmName( Localization.Get("EnchantConfirm") );
		
		sb.Length = 0;
	}
	
	/// <summary>
	/// Sends the enchant request for SelectedItem with ConsumeItem as material; bIsEffecting is set
	/// here, and buttons are disabled later when the acknowledgement arrives.
	/// </summary>
	public void OnClickEnchantConfirm( bool bResult ) {
		if( bResult ) {
			bIsEffecting = true;
			
			WebProtocol_ItemEnchant protocol = Singleton<WebClientController>.instance.GetProtocol( typeof(WebProtocol_ItemEnchant) ) as WebProtocol_ItemEnchant;
			if( protocol != null ) {
				protocol.itemUID = SelectedItem.userItem.UID;
				protocol.materialItemUID = ConsumeItem.UID;
				protocol.Request(AckSuccessEnchantItem, AckSuccessEnchantItem);
			}
			
			if( PopupUI_Tutorial.IsTutorial() ) {
				Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
			}
		}
	}
	
	/// <summary>
	/// Both request callbacks land here. Buttons are disabled before branching, and error code 0
	/// runs the animation first, while any other code goes straight to cleanup with a false result.
	/// </summary>
	private void AckSuccessEnchantItem( int iErrorCode ) {
		UIButton.DisableAll = true;
		
		if( iErrorCode == 0 ) {
			StartCoroutine(EffectEnchant());
		}
		else {
			EffectEnchantResult(false);
		}
	}
	
	/// <summary>
	/// Spins and shrinks the material display over 0.5 seconds. It then flies effect 7014 from
	/// vEffFromPos to vEffToPos under EffParent, which calls EffectEnchantResult after 2 seconds.
	/// </summary>
	private IEnumerator EffectEnchant() {
		float AnimRotateValue	= 2f;
		float ScaleTime			= 0.5f;
			
		Vector3 ScaleFrom	= new Vector3(1f, 1f, 1f);
		Vector3 ScaleTo		= Vector3.zero;

		float StartTime = Time.time;
		while( true ) {
			float t = Time.time - StartTime;
			if( t > ScaleTime ) {
				ItemEnchantObject.localScale = ScaleTo;
				Singleton<UIEffectManager>.instance.PlayMoveCallBack(7014, EffParent, vEffFromPos, vEffToPos, 0.07f, 2f, EffectEnchantResult);
				Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_enchant");
				
				break;
			}
			
			ItemEnchantObject.RotateAround(transform.forward, AnimRotateValue * 0.1f);
			ItemEnchantObject.localScale = Vector3.Lerp(ScaleFrom, ScaleTo, t / ScaleTime);
			
			yield return new WaitForSeconds(0.03f);
		}
	}
	
	/// <summary>
	/// Hands over to a coroutine so the gauge animation can be awaited before the result is shown.
	/// </summary>
	private void EffectEnchantResult( bool bResult ) {
			StartCoroutine(WaitGuageRaise(bResult));
	}
	
	private IEnumerator WaitGuageRaise( bool bResult ) {
		if( bResult ) {
			// Resets the level label to the counted starting level before the gauge runs, because
			// GuageMaxUpdate raises it again for each fill.
			sb.Append( "+" );
			sb.Append( OldTargetEnchant.ToString() );
			LbTargetEnchant.text = sb.ToString();
			
			sb.Length = 0;
			
			EnchantGuage.StartAnimGuage();
			// Waits one second for the gauge to finish before reading the result.
			yield return new WaitForSeconds(1f);
			
			WebProtocol_ItemEnchant protocol = Singleton<WebClientController>.instance.GetProtocol( typeof(WebProtocol_ItemEnchant) ) as WebProtocol_ItemEnchant;
			// The server's success flag picks the success or failure panel, and it is reset
			// afterwards so the next enchant starts from false.
			if( protocol.isSuccess ) {
				Singleton<UIEffectManager>.instance.PlayLight();
				Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_enchantsuccess");
				UpdateEnchantSuccessInfo();
			}
			else {
				Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_enchantfail");
				UpdateEnchantFailInfo();
			}
			
			protocol.isSuccess = false;
			
			if( PopupUI_Tutorial.IsTutorial() ) {
				Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
			}
		}
		
		// Cleanup runs for both outcomes; the material leaves the list only when the flow reached
		// a result. The material display is reset after its shrink, and the overlay stays up only
		// when a result panel was opened.
		OldSelectImage.SetActive(false);
		if( bResult ) {
			RemoveItemInSortedList(ConsumeItem);
		}
		ConsumeItem = null;
		PnItemDisplay.gameObject.SetActive(false);
		
		ItemEnchantObject.transform.localScale = Vector3.one;
		ItemEnchantObject.transform.localRotation = Quaternion.identity;
		
		PnGradation.SetActive( bResult );
		UIButton.DisableAll = false;
		bIsEffecting = false;
	}
	
	public void OnCloseNoticeEnchant() {
	}
	
	/// <summary>
	/// Closing the enchant result keeps the screen open for further enchants and opens the
	/// quest-complete message box.
	/// </summary>
	public void OnCloseEnchantResult() {
		if( PopupUI_Tutorial.IsTutorial() ) {
			Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
		}
		
		PnGradation.SetActive( false );
		
		PnEnchantResult.SetActive( false );
		Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox(null);
	}
	
	//! 강화 실패의 경우 강화 포인트 정보를 출력.
	private void UpdateEnchantFailInfo() {
		PnEnchantResult.SetActive( true );
		
		StatusOld.SetActive( false );
		StatusNew.SetActive( false );
		
		PointOld.SetActive( true );
		PointNew.SetActive( true );
		
		LbResultTitle.text = Localization.Get("EnchantFail");		
		LbResultDescript.text = Localization.Get("EnchantFailDes");

		sb.AppendFormat( "{0:F1}", OldEnchantRate / 100.0f );
		LbOldEnchantPoint.text = sb.ToString();

		sb.Length = 0;
		// The item data is refreshed between the two labels, and the target panel is then redrawn
		// from the refreshed item.
		SelectedItem.RefreshItemData();		//! 강화 실패의 경우, 강화 포인트 정보를 얻기위해, 진화, 강화 결과가 갱신된 이후의 아이템 정보를 갱신해줌.
		
		sb.AppendFormat( "+{0:F1}", NewEnchantRate / 100.0f );
		LbNewEnchantPoint.text = sb.ToString();
		sb.Length = 0;
		
		EnchantResultItemInfo.SetData(SelectedItem.userItem);
		UpdateEnchantInfo();
	}
	
	/// <summary>
	/// Builds the success panel. The level and first two stats are read before RefreshStatData and
	/// again after it, so the panel shows the values before and after the refresh.
	/// </summary>
	private void UpdateEnchantSuccessInfo() {
		PnEnchantResult.SetActive( true );
		
		StatusOld.SetActive( true );
		StatusNew.SetActive( true );
		
		PointOld.SetActive( false );
		PointNew.SetActive( false );
		
		LbResultTitle.text = Localization.Get("EnchantSuccess");

		int nOldEnchant = SelectedItem.Enchant;

		// Uses the shared Utility.Game builder instead of sb, clearing it before and after each
		// format.
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat( Localization.Get("Enchant"), nOldEnchant );
		LbOldEnchantCount.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
				
		string[] KeyArray = new string[] { SelectedItem.stats[0].KeyName, SelectedItem.stats[1].KeyName };
		string[] ValueArray = new string[] { SelectedItem.stats[0].StatusValue, SelectedItem.stats[1].StatusValue };
	
		LbOldStatus.ChangeKey(KeyArray);
		LbOldStatus.SetValue(ValueArray);
	
		SelectedItem.RefreshStatData();
		
		KeyArray[0] = SelectedItem.stats[0].KeyName;	KeyArray[1] = SelectedItem.stats[1].KeyName;
		ValueArray[0] = SelectedItem.stats[0].StatusValue;	ValueArray[1] = SelectedItem.stats[1].StatusValue;
	
		//! 강화 성공의 경우 강화 결과 화면에 변경전 스테이터스, 강화횟수 정보를 출력해줌.
		Utility.Game.stringBuilder.AppendFormat( Localization.Get("EnchantSuccessDes"), nOldEnchant
																					  , SelectedItem.Enchant );
		LbResultDescript.text = Utility.Game.stringBuilder.ToString();

		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat( Localization.Get("Enchant"), SelectedItem.Enchant );
		LbNewEnchantCount.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
		
		LbNewStatus.ChangeKey(KeyArray);
		LbNewStatus.SetValue(ValueArray);
		EnchantResultItemInfo.SetData(SelectedItem.userItem);
		UpdateEnchantInfo();
	}
	
	/// <summary>
	/// Redraws the target panel from SelectedItem. The gauge is set with equal start and end scores
	/// and zero time, so it sits still, and the stored enchant point is shown divided by 100 (250
	/// shows "+2.5").
	/// </summary>
	private void UpdateEnchantInfo() {
		ItemEnchantObject.gameObject.SetActive(false);
		
		LbTargetName.text = SelectedItem.itemRes.ItemName;
		
		sb.Append( "+" );
		sb.Append( SelectedItem.Enchant.ToString() );
		LbTargetEnchant.text = sb.ToString();
		
		sb.Length = 0;
		SpEnchantItemImage.spriteName = SelectedItem.itemRes.ItemIconName;
		sb.AppendFormat( "Hero_base0{0}", SelectedItem.Grade );
		SpEnchantItemGradeBG.spriteName = sb.ToString();
		SpEnchantStar.spriteName = Utility.Game.GetSpNameByGradeInLobby(SelectedItem.Grade);
		sb.Length = 0;

		EnchantGuage.SetValue(10000, SelectedItem.userItem.EnchantScore, SelectedItem.userItem.EnchantScore, 0f);
		SelectedItem.EnchantPoint = SelectedItem.userItem.Enchant_Point / 100.0f;
		sb.AppendFormat( "+{0:F1}", SelectedItem.EnchantPoint );
		LbEnchantPoint.text = sb.ToString();
				
		sb.Length = 0;
		
		LbEnchantRate.gameObject.SetActive(false);
		
		// Price is formatted with group separators; the discounted price follows the same rule as
		// OnClickNoticEnchant and is shown only for the two buff types.
		int nPrice = ResouceManager.instance.GetItemEnchantPrice( SelectedItem.Grade, SelectedItem.Enchant );
		sb.AppendFormat( "{0:N0}", nPrice );
		LbEnchantCost.text = sb.ToString();
		sb.Length = 0;
		
		//! 강화비용 할인...
		LB_DiscountCost.gameObject.SetActive(false);
		if( Singleton<AccountInfo>.instance.CheckUseEventBuff() ) {
			ResGlobalBuff ResHeroBuff = ResouceManager.instance.GetResGlobalBuff( Singleton<AccountInfo>.instance.eventBuff.BuffIndex );
			if( ResHeroBuff != null ) {
				//! 강화비용 감소
				if( ResHeroBuff.BuffType == ResGlobalBuff.EBuffType.ItemEnchantSale ) {
					LB_DiscountCost.gameObject.SetActive(true);
					nPrice -= Mathf.CeilToInt(nPrice * ResHeroBuff.Value1 * 0.01f );
					sb.AppendFormat( "{0:N0}", nPrice );
					LB_DiscountCost.text = sb.ToString();
					sb.Length = 0;
				}
				//! 강화비용 감소2
				else if( ResHeroBuff.BuffType == ResGlobalBuff.EBuffType.Heroitem_EnchantSale ) {
					LB_DiscountCost.gameObject.SetActive(true);
					nPrice -= Mathf.CeilToInt(nPrice * ResHeroBuff.Value2 * 0.01f );
					sb.AppendFormat( "{0:N0}", nPrice );
					LB_DiscountCost.text = sb.ToString();
					sb.Length = 0;
				}
			}
		}
	}
	
	/// <summary>
	/// Close callback of the error 960 popup; it hides the overlay that AckDivideItem left shown
	/// and restores fillCenter.
	/// </summary>
	public void ErrorMessageBoxCallback_Confirm( bool bResult ) {
		PnGradation.SetActive( false );
		SpGradationBG.fillCenter = true;
	}
	
	#endregion
}
