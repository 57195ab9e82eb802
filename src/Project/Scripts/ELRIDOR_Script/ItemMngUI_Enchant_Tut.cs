/*
 * A tutorial version of the item management screen that runs one of two scripted flows, item
 * evolution or item division, chosen from the account's next tutorial step. OpenUI finds the
 * panels under Item_AnchorCenter, picks the flow and builds it around a dummy item from
 * PopupUI_Tutorial2. Each click handler and effect callback calls ProcessStep, so the calls have
 * to happen in the order the tutorial script expects. bIsEffecting and UIButton.DisableAll block
 * input while animations play. Closing turns the ItemMngUI_Enchant component on the same object
 * back on and destroys this one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class ItemMngUI_Enchant_Tut : MainUIParent
{
	public enum EMngUIState
	{
		Enchant = 0,
		Evolution = 1,
		Divide = 2
	}

	/// <summary>
	/// Starts as Enchant (0). OpenUI changes it only for the ItemEvolution and ItemSmelt steps, and
	/// any value other than Evolution sends OpenUI into the divide flow.
	/// </summary>
	private ItemMngUI_Enchant_Tut.EMngUIState eMngUIState;

	private GameObject PnEnchantResult;

	private GameObject RootItemEnchant;

	private GameObject RootItemEvolution;

	private GameObject RootItemList;

	private GameObject RootItemDivide;

	private UISprite SpGradationBG;

	private UIGrid ItemListGrid;

	private UIDraggablePanelEx EnchantDragPanel;

	private GameObject PnGradation;

	private EquipmentInfo SelectedItem;

	private UIItemData ItemEvolutionTarget;

	private UIItemData ItemEvolutionResult;

	private GameObject EvolutionResult;

	private Transform EffectLocObj;

	/// <summary>
	/// Set while an evolution request or a divide animation is running. The click handlers return
	/// early while it is true, so a second click cannot start the effect twice.
	/// </summary>
	private bool bIsEffecting;

	private Transform DivideEffectLocObj;

	private StringBuilder sb = new StringBuilder();

	/// <summary>
	/// Backing data for the draggable item list. NotifyUpdateItem maps each cell to an element of
	/// this list by row index and cell position.
	/// </summary>
	private List<EquipmentInfo> SortItemInfoList = new List<EquipmentInfo>();

	/// <summary>
	/// Ten divide slots, filled in InitDivideMng from the children ItemDivideTarget01 to
	/// ItemDivideTarget10. Slot i shows DivideMaterialList[i].
	/// </summary>
	private UIItemData[] TargetDivideItemList = new UIItemData[10];

	/// <summary>
	/// The slot scale captured once the slots are set up. AckDivideItem restores it after
	/// EffectDivide has shrunk the slots to zero.
	/// </summary>
	private Vector3 TargetDivideItemScale;

	private List<EquipmentInfo> DivideMaterialList = new List<EquipmentInfo>();

	public void OpenUI()
	{
		this.RootItemEnchant = base.transform.FindChild("Item_AnchorCenter/RootItemEnchant").gameObject;
		this.RootItemList = base.transform.FindChild("Item_AnchorCenter/RootItemList").gameObject;
		this.RootItemDivide = base.transform.FindChild("Item_AnchorCenter/RootItemDivide").gameObject;
		this.PnEnchantResult = base.transform.FindChild("Item_AnchorCenter/PN_EnchantResult").gameObject;
		this.RootItemEvolution = base.transform.FindChild("Item_AnchorCenter/RootItemEvolution").gameObject;
		this.EvolutionResult = this.RootItemEvolution.transform.FindChild("PN_EvolutionResult").gameObject;
		this.EnchantDragPanel = this.RootItemList.transform.FindChild("PN_EnchantDragItemList").GetComponent<UIDraggablePanelEx>();
		this.ItemListGrid = this.EnchantDragPanel.transform.FindChild("ItemListGrid").GetComponent<UIGrid>();
		this.PnGradation = base.transform.FindChild("Item_AnchorCenter/PN_Gradation").gameObject;
		this.SpGradationBG = this.PnGradation.transform.FindChild("SP_GradationBG").GetComponent<UISprite>();
		this.PnGradation.SetActive(false);
		// The stored step plus one is the step that is starting now. If the account's tutorialStep
		// is the value just before ItemEvolution, the cast gives ItemEvolution. Any other step
		// leaves eMngUIState unchanged.
		switch ((PopupUI_Tutorial.eTutorialStep)((int)Singleton<AccountInfo>.instance.Account.tutorialStep + 1))
		{
		case PopupUI_Tutorial.eTutorialStep.ItemEvolution:
			this.eMngUIState = ItemMngUI_Enchant_Tut.EMngUIState.Evolution;
			break;
		case PopupUI_Tutorial.eTutorialStep.ItemSmelt:
			this.eMngUIState = ItemMngUI_Enchant_Tut.EMngUIState.Divide;
			break;
		}
		switch (this.eMngUIState)
		{
		case ItemMngUI_Enchant_Tut.EMngUIState.Evolution:
			this.InitEvolutionMng();
			break;
		default:
			this.InitDivideMng();
			break;
		}
		// Advances the tutorial only after the chosen panel is fully built and visible.
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
	}

	public void InitEvolutionMng()
	{
		this.SelectedItem = Singleton_PrefabUI<PopupUI_Tutorial2>.instance.MakeItemEvolutionDummy();
		UIButton component = this.EvolutionResult.transform.FindChild("BT_EvolutionResultOK").GetComponent<UIButton>();
		// Points the first onClick entry at this component so the handler method resolves on this
		// class. The button must already have at least one onClick entry.
		component.onClick[0].target = this;
		GameObject gameObject = this.RootItemEvolution.transform.FindChild("PN_EvolutionBody").gameObject;
		GameObject gameObject2 = gameObject.transform.FindChild("BT_RandEvolution").gameObject;
		UIButton component2 = gameObject2.GetComponent<UIButton>();
		component2.onClick[0].target = this;
		GameObject gameObject3 = gameObject.transform.FindChild("BT_FixEvolution").gameObject;
		UILabel component3 = gameObject3.transform.FindChild("LbEvolutionCost").GetComponent<UILabel>();
		this.EffectLocObj = gameObject.transform.FindChild("EffectLoc");
		this.ItemEvolutionTarget = gameObject.transform.FindChild("ItemEvolutionTarget").GetComponent<UIItemData>();
		this.ItemEvolutionTarget.init(base.gameObject, base.GetType());
		this.ItemEvolutionResult = this.EvolutionResult.transform.FindChild("EqItem").GetComponent<UIItemData>();
		this.ItemEvolutionResult.init(base.gameObject, base.GetType());
		this.EvolutionResult.SetActive(false);
		this.PnGradation.SetActive(false);
		this.RootItemEnchant.SetActive(false);
		this.RootItemList.SetActive(false);
		this.RootItemDivide.SetActive(false);
		this.PnEnchantResult.SetActive(false);
		this.EvolutionResult.SetActive(false);
		this.RootItemEvolution.SetActive(true);
		this.ItemEvolutionTarget.transform.localScale = Vector3.one;
		this.ItemEvolutionTarget.transform.localRotation = Quaternion.identity;
		this.ItemEvolutionTarget.SetData(this.SelectedItem);
		// Only the random evolution button stays in play: it is moved into place here, and the
		// fixed evolution button is hidden on the next line.
		gameObject2.transform.localPosition = new Vector3(-17f, -89f, 0f);
		gameObject3.SetActive(false);
	}

	public void InitDivideMng()
	{
		this.SelectedItem = Singleton_PrefabUI<PopupUI_Tutorial2>.instance.MakeItemDivideDummy();
		this.DivideEffectLocObj = this.RootItemDivide.transform.FindChild("PN_DivideBody/EffectLoc");
		this.PnGradation.SetActive(false);
		this.RootItemEnchant.SetActive(false);
		this.PnEnchantResult.SetActive(false);
		this.EvolutionResult.SetActive(false);
		this.RootItemEvolution.SetActive(false);
		this.RootItemList.SetActive(true);
		this.RootItemDivide.SetActive(true);
		// Must run before the preselection below, because it fills SortItemInfoList with the dummy
		// item.
		this.InitItemList();
		UIButton component = this.RootItemDivide.transform.FindChild("PN_DivideBody/BT_Divide").GetComponent<UIButton>();
		component.onClick[0].target = this;
		GameObject gameObject = this.RootItemDivide.transform.FindChild("PN_DivideBody/ItemDivideListGroup").gameObject;
		this.sb.Length = 0;
		for (int i = 0; i < this.TargetDivideItemList.Length; i++)
		{
			// The D2 format pads the number to two digits, so i = 0 gives ItemDivideTarget01 and i
			// = 9 gives ItemDivideTarget10. sb is cleared after each lookup so the names never run
			// together.
			this.sb.AppendFormat(string.Format("ItemDivideTarget{0:D2}", i + 1), new object[0]);
			this.TargetDivideItemList[i] = gameObject.transform.FindChild(this.sb.ToString()).gameObject.GetComponent<UIItemData>();
			this.TargetDivideItemList[i].init(base.gameObject, base.GetType());
			this.sb.Length = 0;
		}
		this.DivideMaterialList.Clear();
		for (int j = 0; j < this.TargetDivideItemList.Length; j++)
		{
			this.TargetDivideItemList[j].SetEmpty();
		}
		// DivideMaterialList was just cleared, so its Count is 0 and the dummy item goes into slot
		// 0 as the first selected material.
		if (this.SortItemInfoList.Count > 0)
		{
			this.TargetDivideItemList[this.DivideMaterialList.Count].SetData(this.SortItemInfoList[0]);
			this.DivideMaterialList.Add(this.SortItemInfoList[0]);
		}
		this.UpdateDivideInfo();
		// Each row holds four cells, so the row count is ceil(count / 4). One item gives 1 row;
		// five items would give 2.
		this.EnchantDragPanel.Refresh(Mathf.CeilToInt((float)this.SortItemInfoList.Count / 4f));
		// Read from slot 0 before any effect has changed it, so it holds the scale the slots
		// started with.
		this.TargetDivideItemScale = this.TargetDivideItemList[0].transform.localScale;
	}

	private void InitItemList()
	{
		this.SortItemInfoList.Clear();
		this.SortItemInfoList.Add(this.SelectedItem);
		// Builds the list with the row count and two callbacks: NotifyUpdateItem fills a row and
		// NotifyCreateItem sets up a new one.
		this.EnchantDragPanel.Init(Mathf.CeilToInt((float)this.SortItemInfoList.Count / 4f), new UIDraggablePanelEx.deleNotifyChangeIndex(this.NotifyUpdateItem), new UIDraggablePanelEx.deleNotifyCreateItem(this.NotifyCreateItem), null);
	}

	/// <summary>
	/// Comparer that puts a higher GradeForDisplay first and breaks ties by item name in ascending
	/// order. Grades 5 and 3 return -1, so the grade-5 item sorts first. It returns 0 if either
	/// item resource is missing.
	/// </summary>
	private int ItemSortDelegate(EquipmentInfo e1, EquipmentInfo e2)
	{
		if (e1.GradeForDisplay > e2.GradeForDisplay)
		{
			return -1;
		}
		if (e1.GradeForDisplay < e2.GradeForDisplay)
		{
			return 1;
		}
		ItemRes resItem = ResouceManager.instance.GetResItem(e1.ResIDForDisplay);
		ItemRes resItem2 = ResouceManager.instance.GetResItem(e2.ResIDForDisplay);
		if (resItem == null || resItem2 == null)
		{
			return 0;
		}
		return string.Compare(resItem.ItemName, resItem2.ItemName);
	}

	/// <summary>
	/// Clears both lists, empties the panel and advances the tutorial. It then switches the regular
	/// ItemMngUI_Enchant on, hides the object and destroys this component. That component must be
	/// on the same GameObject.
	/// </summary>
	public override void OnCloseUI()
	{
		this.SortItemInfoList.Clear();
		this.DivideMaterialList.Clear();
		this.EnchantDragPanel.RemoveAllItem();
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
		ItemMngUI_Enchant component = base.gameObject.GetComponent<ItemMngUI_Enchant>();
		component.enabled = true;
		base.gameObject.SetActive(false);
		base.enabled = false;
		UnityEngine.Object.Destroy(this);
	}

	/// <summary>
	/// Buttons are disabled before the request is sent. The same method is given as both the
	/// success and the failure callback; it tells the two apart by the error code.
	/// </summary>
	public void OnClickRandEvolution()
	{
		if (this.bIsEffecting)
		{
			return;
		}
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
		UIButton.DisableAll = true;
		this.bIsEffecting = true;
		(Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TutorialUpdate)) as WebProtocol_TutorialUpdate).Request(new OnAckDelegate(this.AckSuccessEvolutionItem), new OnAckDelegate(this.AckSuccessEvolutionItem));
	}

	/// <summary>
	/// A nonzero code goes straight to EffectEvolutionResult(false). That only unlocks input and
	/// shows no result.
	/// </summary>
	private void AckSuccessEvolutionItem(int iErrorCode)
	{
		if (iErrorCode != 0)
		{
			this.EffectEvolutionResult(false);
		}
		else
		{
			base.StartCoroutine(this.EffectEvolution());
		}
	}

	/// <summary>
	/// Over 0.5 s the target spins and shrinks, one step every 0.03 s; at t = 0.25 its scale is
	/// 0.5. The loop can end before the lerp reaches 1, so the scale is forced to zero before the
	/// effect plays at EffectLocObj.
	/// </summary>
	private IEnumerator EffectEvolution()
	{
		float ScaleTime = 0.5f;
		Vector3 ScaleFrom = new Vector3(1f, 1f, 1f);
		Vector3 ScaleTo = Vector3.zero;
		float StartTime = Time.time;
		while (true)
		{
			float t = Time.time - StartTime;
			if (t > ScaleTime)
			{
				break;
			}
			this.ItemEvolutionTarget.transform.RotateAround(base.transform.forward, 0.2f);
			this.ItemEvolutionTarget.transform.localScale = Vector3.Lerp(ScaleFrom, ScaleTo, t / ScaleTime);
			yield return new WaitForSeconds(0.03f);
		}
		this.ItemEvolutionTarget.transform.localScale = ScaleTo;
		Singleton<UIEffectManager>.instance.PlayParentCallBack(7018, this.EffectLocObj, 2f, new ResultDelegate(this.EffectEvolutionResult));
		Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_item_evolution");
		yield break;
	}

	/// <summary>
	/// On success the first reward UID from the protocol becomes the result item. The UID list is
	/// then cleared so a later read finds no stale reward. At least one UID must be present.
	/// </summary>
	private void EffectEvolutionResult(bool bResult)
	{
		if (bResult)
		{
			Singleton<UIEffectManager>.instance.PlayLight();
			WebProtocol_TutorialUpdate webProtocol_TutorialUpdate = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TutorialUpdate)) as WebProtocol_TutorialUpdate;
			EquipmentInfo equipment = Singleton<AccountInfo>.instance.GetEquipment(webProtocol_TutorialUpdate.GetRewardUID[0]);
			webProtocol_TutorialUpdate.GetRewardUID.Clear();
			this.ItemEvolutionResult.SetData(equipment);
			this.PnGradation.SetActive(true);
			this.EvolutionResult.SetActive(true);
			Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
		}
		UIButton.DisableAll = false;
		this.bIsEffecting = false;
	}

	/// <summary>
	/// Advances the tutorial, hides the result and sends ReturnLobby to the MainLobbyController
	/// object by SendMessage.
	/// </summary>
	public void OnCloseEvolutionResult()
	{
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
		this.PnGradation.SetActive(false);
		this.EvolutionResult.SetActive(false);
		GameObject.Find("MainLobbyController").SendMessage("ReturnLobby");
	}

	/// <summary>
	/// Adds up the minimum and maximum yield for each selected material by grade and writes them,
	/// with the account's Hammer count, into the ItemDivideInfo text. With no materials both
	/// numbers show as "?".
	/// </summary>
	private void UpdateDivideInfo()
	{
		ResItemDivInfo itemDivInfo = ResouceManager.instance.ItemDivInfo;
		int num = 0;
		int num2 = 0;
		for (int i = 0; i < this.DivideMaterialList.Count; i++)
		{
			// Mathf.RoundToInt rounds halves to even: 4.4 and 4.5 both give 4, and 5.5 gives 6.
			// Any result outside 1 to 5, including 0 and 6, uses the Grade06 values. For grades 2
			// and 4.5 the minimum is MinItemDivGrade02 + MinItemDivGrade04.
			int num3 = Mathf.RoundToInt(this.DivideMaterialList[i].Grade);
			switch (num3)
			{
			case 1:
				num += itemDivInfo.MinItemDivGrade01;
				num2 += itemDivInfo.MaxItemDivGrade01;
				break;
			case 2:
				num += itemDivInfo.MinItemDivGrade02;
				num2 += itemDivInfo.MaxItemDivGrade02;
				break;
			case 3:
				num += itemDivInfo.MinItemDivGrade03;
				num2 += itemDivInfo.MaxItemDivGrade03;
				break;
			case 4:
				num += itemDivInfo.MinItemDivGrade04;
				num2 += itemDivInfo.MaxItemDivGrade04;
				break;
			case 5:
				num += itemDivInfo.MinItemDivGrade05;
				num2 += itemDivInfo.MaxItemDivGrade05;
				break;
			default:
				num += itemDivInfo.MinItemDivGrade06;
				num2 += itemDivInfo.MaxItemDivGrade06;
				break;
			}
		}
		this.sb.Length = 0;
		if (this.DivideMaterialList.Count == 0)
		{
			this.sb.AppendFormat(Localization.Get("ItemDivideInfo"), Singleton<AccountInfo>.instance.Account.Hammer, "?", "?");
		}
		else
		{
			this.sb.AppendFormat(Localization.Get("ItemDivideInfo"), Singleton<AccountInfo>.instance.Account.Hammer, Mathf.RoundToInt((float)num), Mathf.RoundToInt((float)num2));
		}
		this.RootItemDivide.transform.FindChild("PN_DivideDisplay/LB_DivideInfo").GetComponent<UILabel>().text = this.sb.ToString();
		this.sb.Length = 0;
	}

	/// <summary>
	/// sb is not cleared before the append. This works because every other user of sb clears it
	/// after use. The confirm button of the box calls OnClickDivideConfirm.
	/// </summary>
	public void OnClickNoticeDivide()
	{
		if (this.bIsEffecting)
		{
			return;
		}
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
		this.sb.AppendFormat(Localization.Get("NoticeItemDivide"), new object[0]);
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, this.sb.ToString(), new ResultDelegate(this.OnClickDivideConfirm), null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
		Singleton_PrefabUI<PopupMessageBox>.instance.SetConfirmName(Localization.Get("DivideConfirm"));
		this.sb.Length = 0;
	}

	/// <summary>
	/// Switches off fillCenter on the gradation background for the duration of the effect;
	/// AckDivideItem switches it back on. Input stays locked from here until the divide result
	/// window closes.
	/// </summary>
	public void OnClickDivideConfirm(bool bResult)
	{
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
		this.PnGradation.SetActive(true);
		this.SpGradationBG.fillCenter = false;
		this.bIsEffecting = true;
		UIButton.DisableAll = true;
		base.StartCoroutine(this.EffectDivide());
	}

	/// <summary>
	/// The same shrink as in EffectEvolution, applied only to the slots that hold materials and
	/// turning 0.2 per step. Every such slot is then set to zero scale before effect 7018 plays at
	/// DivideEffectLocObj.
	/// </summary>
	private IEnumerator EffectDivide()
	{
		float AnimRotateValue = 2f;
		float ScaleTime = 0.5f;
		Vector3 ScaleFrom = new Vector3(1f, 1f, 1f);
		Vector3 ScaleTo = Vector3.zero;
		float StartTime = Time.time;
		while (true)
		{
			float t = Time.time - StartTime;
			if (t > ScaleTime)
			{
				break;
			}
			for (int i = 0; i < this.DivideMaterialList.Count; i++)
			{
				this.TargetDivideItemList[i].transform.RotateAround(base.transform.forward, AnimRotateValue * 0.1f);
				this.TargetDivideItemList[i].transform.localScale = Vector3.Lerp(ScaleFrom, ScaleTo, t / ScaleTime);
			}
			yield return new WaitForSeconds(0.03f);
		}
		for (int i = 0; i < this.DivideMaterialList.Count; i++)
		{
			this.TargetDivideItemList[i].transform.localScale = Vector3.zero;
		}
		Singleton<UIEffectManager>.instance.PlayParentCallBack(7018, this.DivideEffectLocObj, 2f, new ResultDelegate(this.EffectDivideResult));
		Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_enchant");
		yield break;
	}

	/// <summary>
	/// Ignores the effect result and goes on as a successful divide with code 0. No server request
	/// is made in this flow.
	/// </summary>
	private void EffectDivideResult(bool bResult)
	{
		this.AckDivideItem(0);
	}

	/// <summary>
	/// Opens the divide result window and sets bStartDivide on the tutorial protocol. The slot
	/// reset loop must run before DivideMaterialList is cleared, because the loop uses its Count to
	/// know which slots to reset.
	/// </summary>
	private void AckDivideItem(int iErrorCode)
	{
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
		Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_hero_enchantsuccess");
		this.SpGradationBG.fillCenter = true;
		Singleton_PrefabUI<PopupUI_ItemDivideResult>.instance.OpenWindow(10, new ResultDelegate(this.OnCloseDivideResult));
		WebProtocol_TutorialUpdate webProtocol_TutorialUpdate = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_TutorialUpdate)) as WebProtocol_TutorialUpdate;
		webProtocol_TutorialUpdate.bStartDivide = true;
		for (int i = 0; i < this.DivideMaterialList.Count; i++)
		{
			this.TargetDivideItemList[i].SetEmpty();
			this.TargetDivideItemList[i].transform.localScale = this.TargetDivideItemScale;
			this.TargetDivideItemList[i].transform.localRotation = Quaternion.identity;
		}
		this.DivideMaterialList.Clear();
		this.UpdateDivideInfo();
		this.SortItemInfoList.Clear();
		// With SortItemInfoList now empty, the row count is ceil(0 / 4) = 0, so the list is
		// rebuilt with no rows.
		this.EnchantDragPanel.Init(Mathf.CeilToInt((float)this.SortItemInfoList.Count / 4f), new UIDraggablePanelEx.deleNotifyChangeIndex(this.NotifyUpdateItem), new UIDraggablePanelEx.deleNotifyCreateItem(this.NotifyCreateItem), null);
		this.EnchantDragPanel.Refresh(Mathf.CeilToInt((float)this.SortItemInfoList.Count / 4f));
		this.bIsEffecting = false;
	}

	/// <summary>
	/// Input is unlocked only here, when the result window closes. bIsEffecting was already cleared
	/// in AckDivideItem.
	/// </summary>
	public void OnCloseDivideResult(bool bResult)
	{
		this.PnGradation.SetActive(false);
		UIButton.DisableAll = false;
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
	}

	/// <summary>
	/// Each row is a grid whose children are item cells, and cell i of row index shows element
	/// index * childCount + i. With four cells, row 1, cell 2 shows element 6. Cells past the end
	/// of the list are hidden.
	/// </summary>
	private void NotifyUpdateItem(UIListItem item, int index)
	{
		int childCount = item.Target.transform.childCount;
		for (int i = 0; i < childCount; i++)
		{
			UIItemData component = item.Target.transform.GetChild(i).GetComponent<UIItemData>();
			if (this.SortItemInfoList.Count <= index * childCount + i)
			{
				if (component.gameObject.activeSelf)
				{
					component.gameObject.SetActive(false);
				}
			}
			else
			{
				if (!component.gameObject.activeSelf)
				{
					component.gameObject.SetActive(true);
				}
				int index2 = index * childCount + i;
				component.SetData(this.SortItemInfoList[index2]);
				// The shared marker is hidden first, then shown again only in Divide mode, on
				// items found in DivideMaterialList by reference.
				if (component.GmSharedDisplay != null)
				{
					if (component.GmSharedDisplay.activeSelf)
					{
						component.GmSharedDisplay.SetActive(false);
					}
				}
				if (this.eMngUIState == ItemMngUI_Enchant_Tut.EMngUIState.Divide)
				{
					int j = 0;
					while (j < this.DivideMaterialList.Count)
					{
						if (this.DivideMaterialList[j] == component.userItem)
						{
							if (!component.GmSharedDisplay.activeSelf)
							{
								component.GmSharedDisplay.SetActive(true);
							}
							break;
						}
						j++;
					}
				}
			}
		}
		// The grid is re-laid out because cells may have been shown or hidden above.
		item.Target.GetComponent<UIGrid>().repositionNow = true;
	}

	/// <summary>
	/// Runs once for each new row and initialises every cell with this object as its owner, as the
	/// divide slots are.
	/// </summary>
	private void NotifyCreateItem(UIListItem item)
	{
		Transform transform = item.Target.transform;
		for (int i = 0; i < transform.childCount; i++)
		{
			UIItemData component = transform.GetChild(i).GetComponent<UIItemData>();
			component.init(base.gameObject, base.GetType());
		}
	}
}
