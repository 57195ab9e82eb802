/*
 * Runs a scripted version of the transcend screen for the tutorial: one placeholder hero is shown
 * as material, the target comes from the hero window, and the tutorial step advances at each
 * stage. OpenUI builds the screen and advances one step; picking the material, pressing transcend
 * and closing each advance another. The confirm sends a tutorial update instead of a transcend
 * request. Closing enables the regular HeroTranscendManager on the same object and removes this
 * component.
 */
using UnityEngine;

///==============================================================================
/// Tutorial Hero transcend manager.
///==============================================================================
public class HeroTranscendManager_Tut : MainUIParent {
	// target & consume hero info.
	private HeroInfo		TargetHero			= null;
	private HeroInfo		ConsumeHero			= null;
	// UIs.
	private GameObject		Transcend_Root		= null;

	/// <summary>
	/// Opens the ui.
	/// </summary>
	public void OpenUI () {
		// The root is looked up on each open; SetConsumeHeroInfo reads it, so it must be set
		// before that call.
		Transcend_Root = transform.FindChild ("Anchor_Center/Panel_TranscendMgrUI/Panel_Transcend").gameObject;
		Transcend_Root.transform.FindChild ("Label_TranscendTitle").GetComponent<UILabel> ().text = Localization.Get ("NormalTranscend");
		Transcend_Root.transform.FindChild ("Transcend/TargetLabel").GetComponent<UILabel> ().text = Localization.Get ("HeroTrancendTarget");
		Transcend_Root.transform.FindChild ("Transcend_Desc/Label_TranscendRate").GetComponent<UILabel> ().text = Localization.Get ("TranscendRate100");
		UIButton confirmBtn	= Transcend_Root.transform.FindChild ("Button_Transcend").GetComponent<UIButton> ();
		confirmBtn.onClick.Clear ();
		confirmBtn.onClick.Add (new EventDelegate (this, "OnClick_Transcend"));
		confirmBtn.transform.FindChild ("Label").GetComponent<UILabel> ().text = Localization.Get ("TrancendConfirm");
		// Init builds the row before the rewiring below, so the new row's HeroItem gets its target
		// set too.
		Init ();
		TargetHero = Singleton_PrefabUI<HeroWindow>.instance.HeroInfo;
		FormationButton targetFormationBtn = Transcend_Root.transform.FindChild ("Transcend/Panel/TranscendHero").GetComponent<FormationButton> ();

		if (targetFormationBtn != null) {
			targetFormationBtn.SetHeroInfo (TargetHero);
		}
		// Passing null clears the material without advancing the tutorial step.
		SetConsumeHeroInfo (null);

		// re regist button click delegate.
		UIButtonMessage[] listButtons = (UIButtonMessage[])gameObject.GetComponentsInChildren<UIButtonMessage> ();
		for (int i = 0; i < listButtons.Length; i++)
			listButtons [i].target = gameObject;
		HeroItem[] listHeros = (HeroItem[])gameObject.GetComponentsInChildren<HeroItem> ();
		for (int i = 0; i < listHeros.Length; i++)
			listHeros [i].target = gameObject;

		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
	}
	/// <summary>
	/// initialize ui.
	/// </summary>
	private void Init () {
		UITable HeroTable = transform.FindChild ("Anchor_Center/Panel_TranscendMgrUI/Panel_HeroList/Panel_HeroTable/HeroTable").GetComponent<UITable>();
		// The table ends with one row: with rows present, child 0 is destroyed childCount - 1
		// times, keeping the last row; an empty table gets one new row.
		if (HeroTable.transform.childCount > 0) {
			for (int i = HeroTable.transform.childCount - 1; i > 0; i--) {
				Transform tr	= HeroTable.transform.GetChild (0);
				// DestroyImmediate removes the child at once, so the next GetChild(0) returns the
				// following row.
				GameObject.DestroyImmediate (tr.gameObject);
			}
		}
		else {
			GameObject tmp	= GameObject.Instantiate (Resources.Load ("Prefabs/UI/HeroItemButton"), Vector3.zero, Quaternion.identity) as GameObject;
			tmp.transform.parent = HeroTable.transform;
			tmp.transform.localPosition	= Vector3.zero;
			tmp.transform.localRotation	= Quaternion.identity;
			tmp.transform.localScale	= Vector3.one;
			tmp.SendMessage ("SelectItem", false);
		}
		int creatureResID	= 13102;
		int iTutorialResIndex = 19;
		// The creature comes from the tutorial data entry when the table is long enough and the
		// entry is non-zero; otherwise the built-in default ID is kept.
		if (ResouceManager.instance.TutorialData.Length > iTutorialResIndex)
			creatureResID = ResouceManager.instance.TutorialData [iTutorialResIndex];
		if (creatureResID == 0)
			creatureResID	= 13102;
		ResCreature res	= ResouceManager.instance.GetRes (creatureResID);
		// A placeholder hero with a fixed UID and level 30 fills the single row; its grade follows
		// the resource.
		HeroInfo tmpInfo = new HeroInfo();
		tmpInfo.UID		= "11111";
		tmpInfo.ResID	= res.Index;
		tmpInfo.Level	= 30;
		tmpInfo.Enchant	= 0;
		tmpInfo.Grade	= res.Grade;
		HeroTable.transform.GetChild (0).SendMessage ("SetHeroInfo", tmpInfo);
		HeroTable.repositionNow	= true;
	}
	/// <summary>
	/// Close UI from lobby.
	/// </summary>
	public override void OnCloseUI () {
		// The step advances before this component is removed, and the regular manager is enabled
		// so later opens use it.
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
		HeroTranscendManager script	= gameObject.GetComponent<HeroTranscendManager>();
		script.enabled	= true;
		gameObject.SetActive (false);
		enabled	= false;
		GameObject.Destroy (this);
	}
	/// <summary>
	/// Raises the click transcend event.
	/// </summary>
	public void OnClick_Transcend ( ) {
		// The confirm box lists TargetHero and ConsumeHero as they stand at this click.
		Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();

	HeroInfo[] listHeroes = new HeroInfo[] { TargetHero, ConsumeHero };
	Singleton_PrefabUI<PopupMessageBox_WithHero>.instance.MessageBox (MessageBoxType.MBT_Both,
		Localization.Get ("NotifyReallyTrancendHero"),
		Clicked_MessageBox, listHeroes, true, false, Localization.Get ("UITopInfoHeroTranscend"), Localization.Get("TrancendConfirm"), null,
			TextAlignment.Center, 7018, "Sound_Ui_lobby_button_click", "Sound_Ui_lobby_hero_enchant");
	}
	/// <summary>
	/// Clicked messagebox.
	/// </summary>
	/// <param name="bResult">If set to <c>true</c> b result.</param>
	private void Clicked_MessageBox (bool bResult) {
		// Sends the tutorial update for either button result; the same method is passed as both
		// callbacks, returning to the lobby either way.
		WebProtocol_TutorialUpdate web	= (WebProtocol_TutorialUpdate)Singleton<WebClientController>.instance.GetProtocol (typeof(WebProtocol_TutorialUpdate));
		web.Request (Ack_HeroTranscend, Ack_HeroTranscend);
	}
	private void Ack_HeroTranscend (int iErrorCode) {
		GameObject.Find ("MainLobbyController").SendMessage ("ReturnLobby");
	}
	/// <summary>
	/// Raises the click hero item event.
	/// </summary>
	/// <param name="Clicked">Clicked.</param>
	public void OnClick_HeroItem (GameObject Clicked) {
		if (Clicked == null)
			return;
		// Only the clicked row is marked selected; no other row is deselected, since the table
		// holds one row.
		Clicked.SendMessage ("SelectItem", true);
		SetConsumeHeroInfo (Clicked.GetComponent<HeroItem>().GetHeroInfo());
	}
	/// <summary>
	/// Set Consume Hero Info.
	/// </summary>
	/// <param name="hInfo">H info.</param>
	public void SetConsumeHeroInfo (HeroInfo hInfo) {
		// Only a real hero advances the step, so OpenUI's null reset does not.
		if (hInfo != null)
			Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
		FormationButton ConsumeButton = Transcend_Root.transform.FindChild ("Transcend/Panel/TranscendMaterial").GetComponent<FormationButton> ();
		ConsumeHero			= hInfo;
		if (ConsumeButton != null)
			ConsumeButton.GetComponent<FormationButton>().SetHeroInfo (hInfo);
	}
}
