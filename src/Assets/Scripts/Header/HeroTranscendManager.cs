/*
 * Drives the hero transcend screen: it lists each owned hero that may be consumed for the current
 * target, lets the player pick one as material, and starts the transcend. OpenUI must run after
 * SetTargetHeroInfo, since Init reads TargetHero. Init calls Reset to size the hero table to the
 * number of eligible heroes, then SortHeroes to fill those rows in sorted order, so both must see
 * the same hero set. TargetHero and ConsumeHero are shared by the click handlers. A target with
 * Transcend 0 goes through a confirm box and a web request; a higher one opens the
 * second-transcend popup.
 */
using UnityEngine;
using System.Collections.Generic;

///==============================================================================
/// hero transcend manager.
///==============================================================================
public class HeroTranscendManager : MainUIParent {
	/// <summary>
	/// Set once InitUI has looked up the UI objects, so the lookups run only once, whether Start or
	/// OpenUI comes first.
	/// </summary>
	private bool	bIsStarted			= false;
	private GameObject		HeroList_Root		= null;
	private GameObject		Transcend_Root		= null;
	private GameObject		HeroTable			= null;
	private GameObject		TargetButton		= null;
	private GameObject		ConsumeButton		= null;
	private HeroInfo		TargetHero			= null;
	/// <summary>
	/// Material hero picked from the list; null until a row is clicked, and reset to null on every
	/// Init.
	/// </summary>
	private HeroInfo		ConsumeHero			= null;

	private UIStickerManager			StickerMng	= null;
	private UILabel						LbTooltip	= null;
	private UILabel						LbTargetHero	= null;
	private UILabel						LbMenuTitle	= null;
	private UILabel						LbTrancendRate100	= null;
	private UILabel						LbTrancendRun	= null;
	/// <summary>
	/// Row objects under HeroTable in child order; SortHeroes fills them by index, so this list
	/// must match the table after Reset.
	/// </summary>
	private List<GameObject>			ListHeroes	= new List<GameObject>();
	private HeroItemStickerPool			StickerPool	= new HeroItemStickerPool();

	private void Start () {
		if (bIsStarted == false)
			InitUI ();
	}

	/// <summary>
	/// initialize ui.
	/// </summary>
	private void InitUI () {
		// The sticker manager is the parent that stickers return to when a row is destroyed.
		StickerMng	= GameObject.Find("UIStickerManager").GetComponent<UIStickerManager>();
		StickerPool.Init(gameObject);

		HeroList_Root = gameObject.transform.FindChild ("Anchor_Center/Panel_TranscendMgrUI/Panel_HeroList").gameObject;
		Transcend_Root = gameObject.transform.FindChild ("Anchor_Center/Panel_TranscendMgrUI/Panel_Transcend").gameObject;
		HeroTable = HeroList_Root.transform.FindChild ("Panel_HeroTable/HeroTable").gameObject;
		TargetButton = Transcend_Root.transform.FindChild ("Transcend/Panel/TranscendHero").gameObject;
		ConsumeButton = Transcend_Root.transform.FindChild ("Transcend/Panel/TranscendMaterial").gameObject;
		LbTooltip = Transcend_Root.transform.FindChild ("Transcend_Tip/Label").GetComponent<UILabel> ();
		LbMenuTitle = Transcend_Root.transform.FindChild ("Label_TranscendTitle").GetComponent<UILabel> ();
		LbTargetHero = Transcend_Root.transform.FindChild ("Transcend/TargetLabel").GetComponent<UILabel> ();
		LbTrancendRate100 = Transcend_Root.transform.FindChild ("Transcend_Desc/Label_TranscendRate").GetComponent<UILabel> ();
		UIButton confirmBtn	= Transcend_Root.transform.FindChild ("Button_Transcend").GetComponent<UIButton> ();
		// Clearing first keeps the handler from being added a second time if the UI is initialised
		// again.
		confirmBtn.onClick.Clear ();
		confirmBtn.onClick.Add (new EventDelegate (this, "OnClick_Transcend"));
		LbTrancendRun = confirmBtn.transform.FindChild ("Label").GetComponent<UILabel> ();
		bIsStarted = true;
	}

	/// <summary>
	/// Opens the ui.
	/// </summary>
	public void OpenUI () {
		if (bIsStarted == false)
			InitUI ();
		// Init runs on every open, so the list is rebuilt from the heroes owned at that moment.
		Init ();
	}
	/// <summary>
	/// Close UI from lobby.
	/// </summary>
	public override void OnCloseUI () {
		// When the second-transcend popup is still open and the target has finished its second
		// transcend, closing plays the achievement sound and light, closes the popup and shows the
		// completion box before hiding.
		if (Singleton_PrefabUI<PopupUI_Hero2ndTranscend>.instance.gameObject.activeSelf &&
			TargetHero != null && TargetHero.Is2ndTranscend == true ) {
			Singleton<SoundManager>.instance.Active (null, "sound_Ui_lobby_achievement");
			Singleton<UIEffectManager>.instance.PlayLight();
			Singleton_PrefabUI<PopupUI_Hero2ndTranscend>.instance.CloseWindow (true);
			Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox (null);
		}
		// Transcend stickers placed by SortHeroes are cleared so they don't stay on rows after the
		// screen closes.
		StickerMng.ClearTranscendList();
		gameObject.SetActive (false);
	}
	/// <summary>
	/// Is can consume hero?
	/// </summary>
	/// <returns><c>true</c>, if can consume was ised, <c>false</c> otherwise.</returns>
	/// <param name="hInfo">H info.</param>
	private bool IsCanConsume (HeroInfo hInfo) {
		// A hero qualifies only if it passes every check below: not the target itself, not the
		// account's shared hero, Transcend below 2, same ResID or an allowed cross-ResID material,
		// and not placed in any deck.
		if (hInfo == null || TargetHero == null)
			return false;
		if (hInfo.UID == TargetHero.UID)
			return false;
		if (Singleton<AccountInfo>.instance.Account.SharedHeroUID == hInfo.UID)
			return false;
		if (hInfo.Transcend >= 2)
			return false;
		if (hInfo.ResID != TargetHero.ResID && ResouceManager.instance.IsCanUseConsumeHero(TargetHero.ResID, hInfo.ResID) == false)
			return false;
		// A negative result means the hero is in no deck; any deck position rejects it.
		if (Singleton<AccountInfo>.instance.IsExistHeroInDeck (hInfo.UID) < 0)
			return true;

		return false;
	}

	/// <summary>
	/// Moves both sticker children off a row, hidden, back under the sticker manager, so destroying
	/// the row does not destroy them.
	/// </summary>
	void ReleaseSticker (Transform tr) {
		Transform tmp = tr.FindChild ("SpNewSticker");
		if (tmp != null) {
			tmp.gameObject.SetActive (false);
			tmp.parent = StickerMng.transform;
		}
		tmp = tr.FindChild ("TranscendSticker");
		if (tmp != null) {
			tmp.gameObject.SetActive (false);
			tmp.parent = StickerMng.transform;
		}
	}
	/// <summary>
	/// reset hero table.
	/// </summary>
	private void Reset () {
		// This pass only counts eligible heroes; the rows get their heroes later in SortHeroes.
		int		iHeroCount	= 0;
		List<HeroInfo> ListHero	= new List<HeroInfo>(Singleton<AccountInfo>.instance.heroes.Values);
		for (int i = 0; i < ListHero.Count; i++) {
			if (IsCanConsume (ListHero [i]))
				iHeroCount++;
		}
		ListHero.Clear ();
		// Rows are removed from or added at the end until the child count equals the count; e.g. 5
		// rows and 3 eligible heroes destroys the last 2, while 3 rows and 5 heroes instantiates 2
		// more.
		if (HeroTable.transform.childCount != iHeroCount) {
			if (HeroTable.transform.childCount > iHeroCount) {
				while (HeroTable.transform.childCount != iHeroCount) {
					Transform tr	= HeroTable.transform.GetChild (HeroTable.transform.childCount - 1);
					ReleaseSticker (tr);
					// DestroyImmediate is needed because childCount must drop right away for the
					// while loop to end; Unity's deferred Destroy would leave the count unchanged
					// within the loop.
					GameObject.DestroyImmediate (tr.gameObject);
				}
			}
			else {
				while (HeroTable.transform.childCount != iHeroCount) {
					GameObject tmp	= GameObject.Instantiate (Resources.Load ("Prefabs/UI/HeroItemButton"), Vector3.zero, Quaternion.identity) as GameObject;
					// The current child count is appended to the name, so each new row gets a
					// distinct name.
					tmp.name		+= HeroTable.transform.childCount.ToString ();
					tmp.transform.parent = HeroTable.transform;
					tmp.transform.localPosition	= Vector3.zero;
					tmp.transform.localRotation	= Quaternion.identity;
					tmp.transform.localScale	= Vector3.one;
					tmp.SendMessage ("SelectItem", false);
				}
			}
		}
		HeroTable.GetComponent<UITable>().repositionNow	= true;
		ListHeroes.Clear ();
		// Every row, reused or new, is deselected and its sticker popped from the pool, so no
		// selection survives from the last open.
		for (int i = 0; i < HeroTable.transform.childCount; i++)
		{
			ListHeroes.Add (HeroTable.transform.GetChild (i).gameObject);
			ListHeroes [ListHeroes.Count - 1].SendMessage ("SelectItem", false);
			StickerPool.Pop(ListHeroes [ListHeroes.Count - 1]);
		}

		// The texts follow the target: Transcend 1 or more shows the second-transcend wording.
		if (IsTranscend2ndState()) {
			LbMenuTitle.text		= Localization.Get ("NormalTranscend2nd");
			LbTargetHero.text		= Localization.Get ("HeroTrancend2ndTarget");
			LbTrancendRate100.text	= Localization.Get ("Transcend2ndRate100");
			LbTrancendRun.text		= Localization.Get ("Trancend2ndConfirm");
		}
		else {
			LbMenuTitle.text		= Localization.Get ("NormalTranscend");
			LbTargetHero.text		= Localization.Get ("HeroTrancendTarget");
			LbTrancendRate100.text	= Localization.Get ("TranscendRate100");
			LbTrancendRun.text		= Localization.Get ("TrancendConfirm");
		}
	}
	/// <summary>
	/// heroes sort.
	/// </summary>
	/// <returns>The sort delegate.</returns>
	/// <param name="h1">The first h1.</param>
	/// <param name="h2">The second h2.</param>
	private int HeroSortDelegate (HeroInfo h1, HeroInfo h2) {
		// Orders by grade, transcend, level and enchant, each descending, then by hero name
		// ascending; the first field that differs decides, e.g. two grade 5 heroes with transcend
		// 1 and 0 put the transcend 1 hero first.
		if (h1.UID == h2.UID)
			return 0;
		if (h1.Grade > h2.Grade)
			return -1;
		else if (h1.Grade < h2.Grade)
			return 1;
		if (h1.Transcend > h2.Transcend)
			return -1;
		else if (h1.Transcend < h2.Transcend)
			return 1;
		if (h1.Level > h2.Level)
			return -1;
		else if (h1.Level < h2.Level)
			return 1;
		if (h1.Enchant > h2.Enchant)
			return -1;
		else if (h1.Enchant < h2.Enchant)
			return 1;
		ResCreature res1	= ResouceManager.instance.GetRes (h1.ResID);
		ResCreature res2	= ResouceManager.instance.GetRes (h2.ResID);
		// Names come from each hero's resource with its own transcend value, so the tie-break uses
		// that transcend's name.
		return string.Compare (res1.GetHeroName (h1.Transcend), res2.GetHeroName (h2.Transcend));
	}
	/// <summary>
	/// Sorts the heroes.
	/// </summary>
	private void SortHeroes () {
		// Old transcend stickers are cleared before new ones are placed for the sorted order.
		StickerMng.ClearTranscendList();
		List<HeroInfo> ListHero	= new List<HeroInfo>(Singleton<AccountInfo>.instance.heroes.Values);
		int	index_a	= 0;
		// Removes ineligible heroes in place; the index only moves on when nothing was removed, so
		// the next item is not skipped.
		while (index_a < ListHero.Count) {
			if (IsCanConsume (ListHero [index_a]) == false)
				ListHero.RemoveAt (index_a);
			else
				index_a++;
		}
		ListHero.Sort (HeroSortDelegate);
		// Relies on Reset having made one row per eligible hero, so ListHeroes[i] exists for each
		// i.
		for (int i = 0; i < ListHero.Count; i++)
		{
			HeroItem item	= ListHeroes [i].GetComponent<HeroItem>();
			// Only heroes with Transcend 1 or more get a sticker, set to that value.
			if ( ListHero[i].Transcend >= 1 )
				StickerMng.SetTranscend(ListHeroes [i].transform, Vector3.zero, (int)ListHero[i].Transcend);
			item.SetHeroInfo (ListHero [i]);
		}
		ListHero.Clear ();
	}
	/// <summary>
	/// invoked when object was opened.
	/// </summary>
	private void Init () {
		// Reset must come before SortHeroes so the row count matches the sorted list.
		Reset ();
		SortHeroes ();
		HeroTable.GetComponent<UITable>().repositionNow	= true;

		// re regist button click delegate.
		UIButtonMessage[] listButtons	= (UIButtonMessage[])gameObject.GetComponentsInChildren<UIButtonMessage> ();
		for (int i = 0; i < listButtons.Length; i++)
			listButtons [i].target	= gameObject;
		HeroItem[] listHeros	= (HeroItem[])gameObject.GetComponentsInChildren<HeroItem> ();
		for (int i = 0; i < listHeros.Length; i++)
			listHeros [i].target	= gameObject;

		// regist click delegate.
		UIButton confirmBtn	= Transcend_Root.transform.FindChild ("Button_Transcend").GetComponent<UIButton> ();
		confirmBtn.onClick.Clear ();
		confirmBtn.onClick.Add (new EventDelegate (this, "OnClick_Transcend"));
		confirmBtn.transform.FindChild ("Label").GetComponent<UILabel> ().text = Localization.Get ("TrancendConfirm");

		// init target hero.
		SetTargetHeroInfo (TargetHero);
		SetConsumeHeroInfo (null);
		// Reads TargetHero directly, so a target must be set before OpenUI.
		if (TargetHero.Transcend >= 1) LbTooltip.text = string.Format (Localization.Get ("HeroTranscend2ndTip"));
		else LbTooltip.text = string.Format (Localization.Get ("HeroTranscendTip"));
	}
	/// <summary>
	/// Ack hero transcend protocol.
	/// </summary>
	/// <param name="iErrorCode">I error code.</param>
	private void Ack_HeroTranscend (int iErrorCode) {
		// The same method is passed as both request callbacks, so the lobby is reloaded either
		// way.
		GameObject.Find ("MainLobbyController").SendMessage ("ReturnLobby");
	}
	/// <summary>
	/// Clicked messagebox.
	/// </summary>
	/// <param name="bResult">If set to <c>true</c> b result.</param>
	private void Clicked_MessageBox (bool bResult) {
		// Only the confirming button sends the request.
		if (bResult == false)
			return;
		
		// The request carries the target and material UIDs; nothing is sent if no protocol object
		// is returned.
		WebProtocol_HeroTranscend web	= (WebProtocol_HeroTranscend)Singleton<WebClientController>.instance.GetProtocol (typeof(WebProtocol_HeroTranscend));
		if (web != null) {
			web.heroUID				= TargetHero.UID;
			web.materialHeroUID		= ConsumeHero.UID;
			web.Request (Ack_HeroTranscend, Ack_HeroTranscend);
		}
	}
	/// <summary>
	/// Raises the click transcend event.
	/// </summary>
	public void OnClick_Transcend ( ) {
		// Clicks are ignored while the tutorial is running.
		if (PopupUI_Tutorial2.bStartingNow)
			return;
		// Checks run in order and the first failure shows its message and stops: no material, a
		// ResID pair that is not allowed, or material still wearing a weapon, armor or accessory.
		if ( ConsumeHero == null ) {
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox (
				MessageBoxType.MBT_Confirm, Localization.Get ("NoSelectedMaterial"), null, null, null, null,
				TextAlignment.Center, "Sound_Ui_lobby_button_click");

			return;
		}
		if ( ConsumeHero.ResID != TargetHero.ResID && ResouceManager.instance.IsCanUseConsumeHero( TargetHero.ResID, ConsumeHero.ResID ) == false ) {
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox (
					MessageBoxType.MBT_Confirm, Localization.Get ("HeroTranscendNotSame"), null, null, null, null,
					TextAlignment.Center, "Sound_Ui_lobby_button_click");
			
			return;
		}
		if (string.IsNullOrEmpty (ConsumeHero.WeaponID) == false ||
			string.IsNullOrEmpty (ConsumeHero.ArmorID) == false || string.IsNullOrEmpty (ConsumeHero.AccessoryID) == false) {
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox (
					MessageBoxType.MBT_Confirm, Localization.Get ("DestroyTargetHaveItem"), null, null, null, null,
					TextAlignment.Center, "Sound_Ui_lobby_button_click");

			return;
		}
		// A target with Transcend 0 gets a confirm box that calls Clicked_MessageBox; at 1 or more
		// the second-transcend popup takes over.
		if (TargetHero.Transcend < 1) {
			HeroInfo[] listHeroes = new HeroInfo[] { TargetHero, ConsumeHero };
			Singleton_PrefabUI<PopupMessageBox_WithHero>.instance.MessageBox (MessageBoxType.MBT_Both,
				Localization.Get ("NotifyReallyTrancendHero"),
				Clicked_MessageBox, listHeroes, true, false, Localization.Get ("UITopInfoHeroTranscend"), Localization.Get("TrancendConfirm"), null,
					TextAlignment.Center, 7018, "Sound_Ui_lobby_button_click", "Sound_Ui_lobby_hero_enchant");
		} else if (TargetHero.Transcend >= 1) {
			Singleton_PrefabUI<PopupUI_Hero2ndTranscend>.instance.OpenWindow (TargetHero, ConsumeHero, null);
		}
	}
	/// <summary>
	/// Raises the click hero item event.
	/// </summary>
	/// <param name="Clicked">Clicked.</param>
	public void OnClick_HeroItem (GameObject Clicked) {
		if (Clicked == null || PopupUI_Tutorial2.bStartingNow)
			return;
		// Only the clicked row is selected and has its pool sticker pushed; every other row is
		// deselected and popped.
		for (int i = 0; i < ListHeroes.Count; i++) {
			if (ListHeroes [i] == Clicked) {
				ListHeroes [i].SendMessage ("SelectItem", true);
				StickerPool.Push(ListHeroes [i], true);
			}
			else
			{
				ListHeroes [i].SendMessage ("SelectItem", false);
				StickerPool.Pop(ListHeroes [i]);
			}
		}
		// The clicked row's hero becomes the material.
		SetConsumeHeroInfo (Clicked.GetComponent<HeroItem>().GetHeroInfo());
	}
	/// <summary>
	/// Set Target hero info.
	/// </summary>
	/// <param name="hInfo">H info.</param>
	public void SetTargetHeroInfo (HeroInfo hInfo) {
		TargetHero			= hInfo;
		// Before InitUI the button is still null, so only the field is set.
		if (TargetButton != null)
			TargetButton.GetComponent<FormationButton>().SetHeroInfo (hInfo);
	}
	/// <summary>
	/// Set Consume Hero Info.
	/// </summary>
	/// <param name="hInfo">H info.</param>
	public void SetConsumeHeroInfo (HeroInfo hInfo) {
		ConsumeHero			= hInfo;
		if (ConsumeButton != null)
			ConsumeButton.GetComponent<FormationButton>().SetHeroInfo (hInfo);
	}
	/// <summary>
	/// Determines whether this instance is transcend2nd state.
	/// </summary>
	/// <returns><c>true</c> if this instance is transcend2nd state; otherwise, <c>false</c>.</returns>
	public bool IsTranscend2ndState () {
		// True once the target has transcended at least once; false with no target.
		if (TargetHero != null)
			return ( TargetHero.Transcend >= 1 );

		return false;
	}
}
