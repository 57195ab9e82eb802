/*
 * Shows a popup listing the monsters a map spawns, with one selected unit's details in a side
 * window. For map 3000, OpenWindow shows weekday tabs and clicks the tab for today's server
 * weekday; for any other positive map index it hides the tabs and fills the list directly. Tab
 * clicks refill the list through OnClickWeekTab. Filling hides all pooled HeroBookItem objects,
 * decodes each spawn entry into a resource index and a level, skips units already listed, and
 * activates pooled items in order. The first item is then shown in the side window and the scroll
 * returns to the start.
 */
using UnityEngine;
using System.Collections.Generic;


public class PopupUI_MonsterInfoView : Singleton_PrefabUI<PopupUI_MonsterInfoView> {

	UILabel LbTitle;

	UIButton_Tab WeekTabs;

	/// <summary>
	/// When the map index equals this, the week tabs are shown, and tab N loads map TOWER_MAP_IDX +
	/// N + 1, so tab 0 loads 3001 and tab 6 loads 3007.
	/// </summary>
	private const int TOWER_MAP_IDX = 3000;

	// 리스트 드래그
	UIScrollView PnHeroBookList;
	UITable HeroBookTable;

	HeroBookWindow bWindow;

	ResCreature SelectUnitRes;

	/// <summary>
	/// Pooled list items: only the first ActiveItemCount entries are active and hold current data,
	/// and the rest stay hidden for reuse.
	/// </summary>
	List<HeroBookItem> bookItems = new List<HeroBookItem>();
	int ActiveItemCount = 0;

	public override void Init() {

		LbTitle = transform.FindChild("Anchor_Center/Pn_Root/LB_Title").GetComponent<UILabel>();

		PnHeroBookList = transform.FindChild("Anchor_Center/Pn_Root/PN_HeroBookList").GetComponent<UIScrollView>();
		HeroBookTable = PnHeroBookList.transform.FindChild("HeroBookTable").GetComponent<UITable>();

		bWindow = transform.FindChild("Anchor_Center/Pn_Root/HeroBookWindow").GetComponent<HeroBookWindow>();

		WeekTabs = transform.FindChild("Anchor_Center/Pn_Root/WeekTabs").GetComponent<UIButton_Tab>();
		WeekTabs.Init (StartIndex: 0, bForceClick : false);

		// Ten items are pooled up front, and SetMonsterItemInfo adds five more whenever the pool
		// runs out.
		InitPrecacheMonsterItem (10);

		PnHeroBookList.ResetPosition ();
	}

	public override void PressBackKey() {
		OnCloseButton ();
	}

	public void OpenWindow(string title, int MapIdx, ResultDelegate InResultDelegate = null) {
		base.OpenWindow (InResultDelegate);

		LbTitle.text = string.Format(Localization.Get ("MonsterInfoTitle"), title);

		// A map index of zero or less matches neither branch, so the list keeps whatever it last
		// showed.
		if (MapIdx == TOWER_MAP_IDX) {
			WeekTabs.gameObject.SetActive(true);
			// DayOfWeek gives Sunday as 0, so adding 6 and taking mod 7 makes Monday tab 0 and
			// Sunday tab 6; for example, Wednesday (3) gives (3 + 6) % 7 = 2.
			WeekTabs.ForceClickTab(((int)Singleton<AccountInfo>.instance.serverTime.DayOfWeek + 6) % 7);
		} else if (MapIdx > 0) {
			WeekTabs.gameObject.SetActive(false);
			UpdateMosterInfo(MapIdx);
		}
	}

	void UpdateMosterInfo(int MapIdx) {
		ClearMonsterItemInfo();

		ResMap resMap = ResouceManager.instance.GetResMap(MapIdx);
		if(resMap == null) return;

		// Each entry packs a resource index and a level as index * 1000 + level, so 12005 becomes
		// resource 12 at level 5.
		List<int> unitList = Singleton<SpawnManager>.instance.GetSpawnUnitList(resMap.SpawnIndex);
		
		for(int i = 0; i < unitList.Count; i++) {
			bool alreadyhad = false;

			// Only the resource index is compared, so a unit that spawns at several levels is
			// listed once, with the first level seen.
			for(int k = 0; k < ActiveItemCount; k++) {
				if(bookItems[k].ResUnit.Index == unitList[i] / 1000) {
					alreadyhad = true; break;
				}
			}

			if(alreadyhad == false) {
				SetMonsterItemInfo(ResouceManager.instance.GetRes(unitList[i] / 1000), unitList[i] % 1000);
			}			
		}

		HeroBookTable.repositionNow = true;

		// With no units listed, the side window keeps its previous content.
		if(ActiveItemCount > 0) {
			bWindow.SetUnitResInfo(bookItems[0].ResUnit, bookItems[0].Level);
		}

		PnHeroBookList.SetDragAmount(0f, 0f, false);
	}

	public void OnCloseButton() {
		CloseWindow (bConfirm: true);
	}

	// 5 ~ 10개 단위로 할당
	private void InitPrecacheMonsterItem(int Count) {
		// 아이템 초기화!!
		for(int i = 0; i < Count; i++) {
			GameObject GridItemPrefab = Instantiate(Resources.Load("Prefabs/UI/HeroBookItem"), Vector3.zero, Quaternion.identity) as GameObject;
			Transform ItemTransform = GridItemPrefab.transform;
			ItemTransform.parent = HeroBookTable.transform;
			ItemTransform.localPosition = Vector3.zero;
			ItemTransform.localRotation = Quaternion.identity;
			ItemTransform.localScale = Vector3.one;
			
			HeroBookItem item = GridItemPrefab.GetComponent<HeroBookItem>();
			// Each item receives this popup's GameObject.
			item.Init (gameObject);
			bookItems.Add (item);

			GridItemPrefab.SetActive (false);
		}
	}

	public void SetMonsterItemInfo(ResCreature res, int Level) {
		// The pool grows once every item is in use; with 10 pooled items, the 11th call adds 5
		// more.
		if (ActiveItemCount > bookItems.Count - 1) {
			InitPrecacheMonsterItem (5);
		}

		bookItems [ActiveItemCount].gameObject.SetActive (true);
		bookItems [ActiveItemCount].SetData (res, Level);
		++ActiveItemCount;
	}

	void ClearMonsterItemInfo() {
		// Items are only hidden, not destroyed, so the next fill reuses them from index 0.
		ActiveItemCount = 0;

		for(int i = 0; i < bookItems.Count; i++) {
			bookItems[i].gameObject.SetActive(false);
		}
	}

	public void OnClick_HeroItem(GameObject Clicked) {
		if (Clicked == null) return;

		HeroBookItem bookItem = Clicked.GetComponent<HeroBookItem> ();
		SelectUnitRes = bookItem.ResUnit;
		// Items without a resource are ignored, and the side window keeps its current unit.
		if (SelectUnitRes == null) return;
		bWindow.SetUnitResInfo (SelectUnitRes, bookItem.Level);
	}

	public void OnClickWeekTab(int TabIdx, int OldTabIdx) {
		UpdateMosterInfo(TOWER_MAP_IDX + TabIdx + 1);
	}
}
