/*
 * Runs a smelting screen for one selected item. It shows the item's name, enchant level, grade
 * art, hammer cost (with an event discount) and two stat option gauges. The smelt button checks
 * the hammer balance and asks for confirmation. It then sends an item-smelt web request and
 * disables every button. On success the gauges fill in 20 percent steps, one step per call to
 * NotifyAnimSmeltProgress. The smith model's SmeltAnimNotify is given a reference to this UI.
 * After NotifyAnimSmeltEnd and a one-second delay, input comes back and a result popup opens, from
 * which the player can retry, confirm or request a revert. One shared StringBuilder formats all
 * text.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class ItemMngUI_Smelt : MainUIParent{
	/// <summary>
	/// States of the gauge animation; they change only inside NotifyAnimSmeltProgress, and Finish
	/// is the only state NotifyAnimSmeltEnd acts on.
	/// </summary>
	private enum EEffectSmeltStep{
		Stat1_Begin = 0,
		Stat1_Progress = 1,
		Stat2_Begin = 2,
		Stat2_Progress = 3,
		Finish = 4,
	}
	/// <summary>
	/// Model id passed to Hero3DViewer.SetModel when the screen opens with an item selected.
	/// </summary>
	private const int DEFINE_SMITH_ID = 19100;
	private EEffectSmeltStep eSmeltStep = EEffectSmeltStep.Stat1_Begin;

	/// <summary>
	/// Lets InitUI run once, whether Start or OpenUI comes first.
	/// </summary>
	private bool bInitUI = false;
	UISprite SpGradationBG = null;
	GameObject PnGradation = null;

	UILabel LbTargetName = null;
	UILabel LbTargetEnchant = null;
	UISprite SpSmeltItemImage = null;
	UISprite SpSmeltItemGradeBG = null;
	UISprite SpEnchantStar = null;
	UILabel LbSmeltMaterialCount = null;
	UILabel LbSmeltCostCount = null;
	UILabel LB_DiscountCost = null;
	
	UIStatusLabel LbCurItemStatus = null;
	/// <summary>
	/// Index 0 and 1 of these arrays match the item's first and second stat.
	/// </summary>
	UISlider[] PgProgressItemOptionValue = new UISlider[2];
	UISprite[] SpProgressItemOptionValue = new UISprite[2];
	UILabel[] LbProgressItemOptionGauage = new UILabel[2];
	UISprite[] SpProgressItemOptionFrameImage = new UISprite[2];
	UILabel[] LbItemOptionInfo = new UILabel[2];
	GameObject[] GmProgressUnknownMark = new GameObject[2];
	GameObject GmHammerHitEffect = null;

	[HideInInspector] public UIItemData SelectedItem = null;
	/// <summary>
	/// Number of progress calls planned for each stat, set in AckSuccessSmeltItem before the
	/// animation starts.
	/// </summary>
	int[] nStatProgressCount = new int[2];
	/// <summary>
	/// Every method clears this builder by setting Length to 0 after use, because text left in it
	/// would be prepended to the next label.
	/// </summary>
	StringBuilder sb = new StringBuilder();
	/// <summary>
	/// True from a confirmed request until the effect finishes or fails, so OnClickItemSmelt cannot
	/// open a second confirmation meanwhile.
	/// </summary>
	bool IsRunItemSmelt = false;
	MainLobbyController MainCtrl;
	ShopUI shop = null;

	void Start(){
		if (!bInitUI) {
			InitUI();
		}
	}
	
	/// <summary>
	/// Caches widgets by exact hierarchy paths, so renaming or moving any listed node makes
	/// FindChild return null and this method throw.
	/// </summary>
	void InitUI(){
		MainCtrl = MainCtrl = GameObject.Find ("MainLobbyController").GetComponent<MainLobbyController>();
		Transform mIngameUI = GameObject.Find ("UICamera").transform;
		
		shop = mIngameUI.FindChild ("ShopUI").GetComponent<ShopUI> ();
		PnGradation = transform.FindChild("Item_AnchorCenter/PN_Gradation").gameObject;
		// The gradation overlay stays hidden until a smelt runs; OnClickItemSmelt later reads its
		// active state to tell that a result is still on screen.
		PnGradation.SetActive(false);
		SpGradationBG = PnGradation.transform.FindChild("Sp_GradationBG").GetComponent<UISprite>();

		GameObject TargetItem = transform.FindChild("Item_AnchorCenter/RootItemSmelt/PN_SmeltBody/ItemSmeltTarget").gameObject;

		LbTargetName = TargetItem.transform.FindChild("LB_DestItemName").GetComponent<UILabel>();
		LbTargetEnchant = TargetItem.transform.FindChild("LB_Enchant").GetComponent<UILabel>();
		SpSmeltItemImage = TargetItem.transform.FindChild("SP_DestItem").GetComponent<UISprite>();
		SpSmeltItemGradeBG = TargetItem.transform.FindChild("SP_GradeBG").GetComponent<UISprite>();
		SpEnchantStar = TargetItem.transform.FindChild("SP_DestItemGrade").GetComponent<UISprite>();

		LbSmeltCostCount = transform.FindChild("Item_AnchorCenter/RootItemSmelt/PN_SmeltBody/BT_Smelt/LB_SmeltCost").GetComponent<UILabel>();
		LB_DiscountCost = transform.FindChild("Item_AnchorCenter/RootItemSmelt/PN_SmeltBody/BT_Smelt/LB_DiscountCost").GetComponent<UILabel>();
		LbSmeltMaterialCount = transform.FindChild("Item_AnchorCenter/RootItemSmelt/PN_SmeltDisplay/LB_HammerCount").GetComponent<UILabel>();

		GameObject CurItemStatus = transform.FindChild("Item_AnchorCenter/RootItemInfo/ItemInfoGroup").gameObject;

		PgProgressItemOptionValue[0] = CurItemStatus.transform.FindChild("OptionGroup/OptionGroupBG01/StatusGroup02/PG_StatusValue").GetComponent<UISlider>();
		LbProgressItemOptionGauage[0] = CurItemStatus.transform.FindChild("OptionGroup/OptionGroupBG01/StatusGroup02/PG_StatusValue/LB_GauageValue").GetComponent<UILabel>();
		SpProgressItemOptionValue[0] = PgProgressItemOptionValue[0].transform.FindChild("Foreground").GetComponent<UISprite>();

		PgProgressItemOptionValue[1] = CurItemStatus.transform.FindChild("OptionGroup/OptionGroupBG02/StatusGroup02/PG_StatusValue").GetComponent<UISlider>();
		LbProgressItemOptionGauage[1] = CurItemStatus.transform.FindChild("OptionGroup/OptionGroupBG02/StatusGroup02/PG_StatusValue/LB_GauageValue").GetComponent<UILabel>();
		SpProgressItemOptionValue[1] = PgProgressItemOptionValue[1].transform.FindChild("Foreground").GetComponent<UISprite>();

		SpProgressItemOptionFrameImage[0] = PgProgressItemOptionValue[0].transform.FindChild("Frameground").GetComponent<UISprite>();
		SpProgressItemOptionFrameImage[1] = PgProgressItemOptionValue[1].transform.FindChild("Frameground").GetComponent<UISprite>();

		LbCurItemStatus = CurItemStatus.transform.FindChild("OptionGroup").GetComponent<UIStatusLabel>();
		LbItemOptionInfo[0] = CurItemStatus.transform.FindChild("SP_LabelBG/LB_SmeltDesc1").GetComponent<UILabel>();
		LbItemOptionInfo[1] = CurItemStatus.transform.FindChild("SP_LabelBG/LB_SmeltDesc2").GetComponent<UILabel>();

		GmProgressUnknownMark[0] = LbCurItemStatus.transform.FindChild("OptionGroupBG01/ItemProgressBG").gameObject;
		GmProgressUnknownMark[1] = LbCurItemStatus.transform.FindChild("OptionGroupBG02/ItemProgressBG").gameObject;

		bInitUI = true;
	}

	public void OpenUI(){
		if (!bInitUI) {
			InitUI();
		}
		UIButton btnBuy = transform.FindChild("Item_AnchorCenter/RootItemSmelt/PN_SmeltBody/BT_Smelt").GetComponent<UIButton>();
		// Points the button's first click entry at this instance, so the list must already hold at
		// least one entry.
		btnBuy.onClick[0].target = this;


		// With no selected item, only the widget setup and button rebinding take place.
		if(SelectedItem != null) {
			InitTargetItemInfo();
			ResetSmeltUI();
			UpdateOwnSmeltCount();
			
			Hero3DViewer.instance.SetModel(DEFINE_SMITH_ID, 0);

			GameObject Slayer = Hero3DViewer.instance.GetModel();
			if (Slayer != null) {
				// Fixed local pose that frames the model for this screen.
				Slayer.transform.localPosition = new Vector3(0.07f, 4.2f, 9.37f);
				Slayer.transform.localRotation = Quaternion.Euler(7.8f, 19.28f, 1.31f);
				SmeltAnimNotify Notify = Slayer.transform.GetComponent<SmeltAnimNotify>();
				if (Notify != null) {
					Notify.SmeltUI = this;
				}
				// Spark effect found by bone path; it stays hidden until a hammer step turns it
				// on.
				GmHammerHitEffect = Slayer.transform.FindChild ("Bip001/Bip001 Prop3/7030_Blacksmith_spark").gameObject;
				GmHammerHitEffect.SetActive(false);
				
			}
		}
	}
	
	
	override public void OnCloseUI(){
		gameObject.SetActive(false);
	}
	
	public void SetSelectedItem(UIItemData InItem) {
		SelectedItem = InItem;
	}

	void ResetSmeltUI() {
		// InitSmeltUI hides and zeroes the gauges first, then UpdateSmeltUI fills in the stat
		// texts from fresh data.
		InitSmeltUI();
		UpdateSmeltUI();
	}

	void InitSmeltUI() {
		PnGradation.SetActive(false);

		// Builds the "0%" text once and gives it to both gauge labels; the builder is cleared
		// after the loop.
		sb.AppendFormat ("{0}%", 0);
		for (int i = 0; i<PgProgressItemOptionValue.Length; ++i) {
			PgProgressItemOptionValue[i].value = 0;
			LbProgressItemOptionGauage[i].text = sb.ToString();
			LbProgressItemOptionGauage[i].gameObject.SetActive(false);
			SpProgressItemOptionFrameImage[i].gameObject.SetActive(true);

			// The unknown marks cover each gauge until NotifyAnimSmeltProgress reveals that stat.
			GmProgressUnknownMark[i].SetActive(true);
		}
		sb.Length = 0;

		

	}

	void InitTargetItemInfo(){
		LbTargetName.text = SelectedItem.itemRes.ItemName;

		sb.AppendFormat ("+{0}", SelectedItem.Enchant);
		LbTargetEnchant.text = sb.ToString();
		sb.Length = 0;

		SpEnchantStar.spriteName = Utility.Game.GetSpNameByGradeInLobby (SelectedItem.Grade, false);

		SpSmeltItemImage.spriteName = SelectedItem.itemRes.ItemIconName;
		// Grade background sprite name, e.g. grade 3 gives "Hero_base03".
		sb.AppendFormat ("Hero_base0{0}", SelectedItem.Grade);
		SpSmeltItemGradeBG.spriteName = sb.ToString ();
		sb.Length = 0;

		int iSmeltCost = ResouceManager.instance.GetSmeltCostCount((int)SelectedItem.Grade);
		sb.AppendFormat ("{0}", iSmeltCost);
		LbSmeltCostCount.text = sb.ToString();
		sb.Length = 0;

		LB_DiscountCost.gameObject.SetActive (false);
		if (Singleton<AccountInfo>.instance.CheckUseEventBuff()) {
			ResGlobalBuff resBuff = ResouceManager.instance.GetResGlobalBuff(Singleton<AccountInfo>.instance.eventBuff.BuffIndex);
			if(resBuff != null) {
				if(resBuff.BuffType == ResGlobalBuff.EBuffType.EventProduct_Sell) {
					LB_DiscountCost.gameObject.SetActive (true);
					// Value3 is used as a percent and the discount rounds up, e.g. cost 50 with
					// Value3 15 gives ceil(7.5) = 8 and a price of 42.
					iSmeltCost -= (int)Mathf.Ceil (iSmeltCost * resBuff.Value3 * 0.01f);
					sb.AppendFormat ("{0:N0}", iSmeltCost);
					LB_DiscountCost.text = sb.ToString();
					sb.Length = 0;
				}
			}
		}
	}

	void UpdateOwnSmeltCount(){
		// The localized format string receives the account's hammer count as its first argument.
		sb.AppendFormat(Localization.Get ("SmeltMaterialCount"), Singleton<AccountInfo>.instance.Account.Hammer);
		LbSmeltMaterialCount.text = sb.ToString();
		sb.Length = 0;
	}

	void UpdateSmeltUI() {
		// Reads stats[0] and stats[1] directly, so the item must carry at least two stats.
		SelectedItem.RefreshStatData ();

		string[] keyName = {SelectedItem.stats[0].KeyName, SelectedItem.stats[1].KeyName};
		string[] statusValue = {SelectedItem.stats[0].StatusValue, SelectedItem.stats[1].StatusValue};
		float[] gauage = new float[2]{SelectedItem.stats[0].OptionGauage, SelectedItem.stats[1].OptionGauage};

		LbCurItemStatus.ChangeKey (keyName);
		LbCurItemStatus.SetValue (statusValue);
		LbCurItemStatus.SetOptionGauage (gauage);

		sb.Length = 0;
		// The gauge fraction becomes a whole percent, e.g. 0.734 shows as 73.
		sb.AppendFormat (Localization.Get ("SmeltInfo"), keyName[0], statusValue[0], Mathf.RoundToInt (gauage[0] * 100.0f), 
		                 SelectedItem.userItem.GetValueRangeText(0));
		LbItemOptionInfo [0].text = sb.ToString ();
		sb.Length = 0;

		sb.AppendFormat (Localization.Get ("SmeltInfo"), keyName[1], statusValue[1], Mathf.RoundToInt (gauage[1] * 100.0f), 
		                 SelectedItem.userItem.GetValueRangeText(1));
		LbItemOptionInfo [1].text = sb.ToString ();
		sb.Length = 0;
	}

	void UpdateResultSmeltUI() {
		// A filled center marks the result overlay, unlike the unfilled center used while the
		// request is pending.
		SpGradationBG.fillCenter = true;
		PnGradation.SetActive(true);
		SelectedItem.RefreshStatData ();

		Singleton_PrefabUI<PopupUI_ItemSmeltResult>.instance.OpenWindow (gameObject, SelectedItem.userItem, PopupMessageBox_ItemSmeltResult);
	}

	/// <summary>
	/// Neither answer from the result popup does anything here.
	/// </summary>
	void PopupMessageBox_ItemSmeltResult(bool bResult){
		if(bResult){
		}
	}

	public void OnClickItemSmelt(){
		// On a retry from the result screen, the gauges are reset and the result popup closed
		// before the cost check.
		if (PnGradation.activeSelf) {
			ResetSmeltUI();
			PnGradation.SetActive(false);
			Singleton_PrefabUI<PopupUI_ItemSmeltResult>.instance.CloseWindow();
		}

		if (!IsRunItemSmelt) {
			// Works out the same discounted cost as InitTargetItemInfo, so the check and the
			// confirmation use the price shown.
			int iEnchantCost = ResouceManager.instance.GetSmeltCostCount((int)SelectedItem.Grade);
			if (Singleton<AccountInfo>.instance.CheckUseEventBuff()) {
				ResGlobalBuff resBuff = ResouceManager.instance.GetResGlobalBuff(Singleton<AccountInfo>.instance.eventBuff.BuffIndex);
				if(resBuff != null) {
					if(resBuff.BuffType == ResGlobalBuff.EBuffType.EventProduct_Sell) {
						LB_DiscountCost.gameObject.SetActive (true);
						iEnchantCost -= (int)Mathf.Ceil (iEnchantCost * resBuff.Value3 * 0.01f);
					}
				}
			}
			// The hammer balance is stored as a string; int.Parse throws if it is not a plain
			// integer.
			if (iEnchantCost > int.Parse(Singleton<AccountInfo>.instance.Account.Hammer)) {

                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NoSmeltMaterial"));
                return;
            }

            sb.Length = 0;
            sb.AppendFormat(Localization.Get("NoticeSmelt"), iEnchantCost);

            // OnClickSmeltConfirm runs with the player's answer.
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, sb.ToString(), OnClickSmeltConfirm);
            sb.Length = 0;
		}
	}

	public void OnClickSmeltConfirm(bool bResult){
        WebProtocol_TutorialUpdate webProtocol = (WebProtocol_TutorialUpdate)Singleton<WebClientController>.instance.GetProtocol (typeof(WebProtocol_TutorialUpdate));
		if(bResult){
			// AckSuccessSmeltItem is passed as both callbacks and tells success from failure by
			// its error code.
			WebProtocol_ItemSmelt webProtocol1 = (WebProtocol_ItemSmelt)Singleton<WebClientController>.instance.GetProtocol (typeof(WebProtocol_ItemSmelt));
			if(webProtocol1 != null){
				webProtocol1.itemUID = SelectedItem.userItem.UID;
				webProtocol1.Request(AckSuccessSmeltItem, AckSuccessSmeltItem);
				// Locks all buttons and shows the overlay with an unfilled center while waiting
				// for the server.
				UIButton.DisableAll = true;
                IsRunItemSmelt = true;
                PnGradation.SetActive(true);
                SpGradationBG.fillCenter = false;
            }
		}
	}

	public void AckSuccessSmeltItem(int iErrorCode){
        if (iErrorCode == 0) {
            WebProtocol_ItemSmelt webProtocol1 = (WebProtocol_ItemSmelt)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_ItemSmelt));
            if (webProtocol1 != null) {
                // Steps = ceil(gauge * 100 / 20); e.g. 0.73 gives ceil(3.65) = 4: three steps of
                // +0.2 reach 0.6, then the last step snaps to 0.73.
                nStatProgressCount[0] = Mathf.CeilToInt(SelectedItem.userItem.GetOptionGauage(0) * 100.0f / 20.0f);
                nStatProgressCount[1] = Mathf.CeilToInt(SelectedItem.userItem.GetOptionGauage(1) * 100.0f / 20.0f);
                PgProgressItemOptionValue[0].value = 0;
                PgProgressItemOptionValue[1].value = 0;

                UpdateOwnSmeltCount();

                eSmeltStep = EEffectSmeltStep.Stat1_Begin;
                // Runs Stat1_Begin at once, which starts the Attack animation; the later steps
                // come from the following calls.
                NotifyAnimSmeltProgress();
            }
        } else {
            // On failure, undoes every lock set in OnClickSmeltConfirm.
            PnGradation.SetActive(false);
            SpGradationBG.fillCenter = true;
            UIButton.DisableAll = false;
            IsRunItemSmelt = false;
        }
	}

	public void AckSuccessRevertItem(int iErrorCode){
		if (iErrorCode == 0) {
			ResetSmeltUI();
			PnGradation.SetActive (false);
			Singleton_PrefabUI<PopupUI_ItemSmeltResult>.instance.CloseWindow();
		} else if(iErrorCode == 739){
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorNotExistItem"),ErrorMessageBoxCallback_Confirm);
        }
    }

	public void OnClickResultSmeltRetry(){
		OnClickItemSmelt ();
	}
	
	public void OnClickResultSmeltConfirm(){
        // Ignored while the tutorial flag is set.
        if (PopupUI_Tutorial2.bStartingNow) {
            return;
        }

        ResetSmeltUI();
		PnGradation.SetActive(false);
		Singleton_PrefabUI<PopupUI_ItemSmeltResult>.instance.CloseWindow();
        Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox(null);
	}

	public void OnClickResultSmeltRevert(){
		WebProtocol_ItemSmeltReqress webProtocol = (WebProtocol_ItemSmeltReqress)Singleton<WebClientController>.instance.GetProtocol (typeof(WebProtocol_ItemSmeltReqress));
		if (webProtocol != null) {
			webProtocol.itemUID = SelectedItem.userItem.UID;
			// The result screen stays open until AckSuccessRevertItem reports success.
			webProtocol.Request(AckSuccessRevertItem, AckSuccessRevertItem);


		}
	}

	public void OnClickSmeltMaterialBuy(){
		// Opens the shop on a preset tab only if the shop is not already on top of the screen
		// stack.
		if (ScreenChanger.StackFunc.Peek ().state != ScreenChanger.ECurrentUIState.Shop) {
			shop.SetInitTabNum(1,1);
			MainCtrl.OnClickShopUI ();
		}
	}

	/// <summary>
	/// Called after the final hammer effect, so buttons stay locked for the whole animation.
	/// </summary>
	void AckItemSmeltCompleted(){
		UIButton.DisableAll = false;
		IsRunItemSmelt = false;
		UpdateResultSmeltUI ();
	}
	/// <summary>
	/// Notifies the animation smelt progress.
	/// 애니메이션의 속도에 동기화되서 동작된다.
	/// </summary>
	int nCurProgressCount = 0;
	/// <summary>
	/// Each call does one step. A stat set to 0 steps still takes one progress call, because the
	/// count drops to -1 and the gauge snaps to its value.
	/// </summary>
	public void NotifyAnimSmeltProgress(){
		switch (eSmeltStep) {
		case EEffectSmeltStep.Stat1_Begin:
			nCurProgressCount = nStatProgressCount[0];
			LbProgressItemOptionGauage[0].gameObject.SetActive(true);
			SpProgressItemOptionFrameImage[0].gameObject.SetActive(false);
			GmProgressUnknownMark[0].SetActive(false);
			
			// Uses the legacy Animation component on the model.
			Hero3DViewer.instance.GetModel().animation.CrossFade("Attack");
			
			eSmeltStep = EEffectSmeltStep.Stat1_Progress;
			break;
		case EEffectSmeltStep.Stat1_Progress:
			nCurProgressCount--;
			if(nCurProgressCount <= 0){
				PgProgressItemOptionValue[0].value = SelectedItem.userItem.GetOptionGauage(0);
			}else{
				// +0.2 matches the 20 percent divisor used to count the steps.
				PgProgressItemOptionValue[0].value += 0.2f;
			}
			
			sb.AppendFormat ("{0}%", Mathf.RoundToInt ( PgProgressItemOptionValue[0].value * 100.0f));
			LbProgressItemOptionGauage[0].text = sb.ToString();
			sb.Length = 0;
			
			Singleton<SoundManager>.instance.Active (null, "Sound_Ui_lobby_normal_hammering");
			GmHammerHitEffect.SetActive(true);
			
			if(nCurProgressCount <= 0){
				eSmeltStep = EEffectSmeltStep.Stat2_Begin;
				// Falls straight into Stat2_Begin, so the second stat is revealed on the same call
				// and its first hammer comes on the next call.
				NotifyAnimSmeltProgress();
			}
			break;
		case EEffectSmeltStep.Stat2_Begin:
			LbProgressItemOptionGauage[1].gameObject.SetActive(true);
			SpProgressItemOptionFrameImage[1].gameObject.SetActive(false);
			GmProgressUnknownMark[1].SetActive(false);
			
			eSmeltStep = EEffectSmeltStep.Stat2_Progress;
			nCurProgressCount = nStatProgressCount[1];
			break;
		case EEffectSmeltStep.Stat2_Progress:
			nCurProgressCount--;
			if(nCurProgressCount <= 0){
				PgProgressItemOptionValue[1].value = SelectedItem.userItem.GetOptionGauage(1);
			}else{
				PgProgressItemOptionValue[1].value += 0.2f;
			}
			sb.AppendFormat ("{0}%", Mathf.RoundToInt ( PgProgressItemOptionValue[1].value * 100.0f));
			LbProgressItemOptionGauage[1].text = sb.ToString();
			sb.Length = 0;
			
			if(nCurProgressCount <= 0){
				// After Finish, further progress calls match no case and do nothing.
				eSmeltStep = EEffectSmeltStep.Finish;
                Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_end_hammering");
			}else{
                Singleton<SoundManager>.instance.Active(null, "Sound_Ui_lobby_normal_hammering");
            }
			
			// The spark is turned on at each hit and never turned off by this class.
			GmHammerHitEffect.SetActive(true);

			break;
		}
	}

	/// <summary>
	/// Notifies the animation smelt end.
	/// 강화 마지막 망치질 애니메이션이 끝났음을 알린다.
	/// </summary>
	public void NotifyAnimSmeltEnd(){
		// End notifications before the last step are ignored.
		if(eSmeltStep == EEffectSmeltStep.Finish){
			Hero3DViewer.instance.GetModel().animation.CrossFade("Idle");
			StartCoroutine(SmeltEffectFinished());
		}
	}

	public void ErrorMessageBoxCallback_Confirm(bool bResult)
	{
		// Restores the same state as the failure branch of AckSuccessSmeltItem.
		UIButton.DisableAll = false;
		IsRunItemSmelt = false;
		PnGradation.SetActive(false);
		SpGradationBG.fillCenter = true;
	}

    private IEnumerator SmeltEffectFinished(){
		// Holds the finished gauges on screen for one second before unlocking and opening the
		// result popup.
		yield return new WaitForSeconds(1.0f);
		AckItemSmeltCompleted();
	}
}
