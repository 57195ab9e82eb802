/*
 * Runs the start popup for an infinite tower stage. OpenWindow loads the stage's tower resource
 * first, because the key cost, reward item and monster info all read from it. Party tabs and
 * formation slots reflect AccountInfo.currentDeckIndex. Changing tabs writes that shared index, so
 * the chosen deck is kept outside this popup. Confirm closes with true only if the current deck is
 * valid and the account has at least the stage's key cost. Cancel and the back key close with
 * false.
 */
using System;
using UnityEngine;

public class PopupUI_InfiniteTowerStart : Singleton_PrefabUI<PopupUI_InfiniteTowerStart>
{
	public int CurrentStageIndex;
	
	ResInfinite tower = null;
	
	GameObject ItemInfo;
	
	UISprite SpEqItem;
	UILabel LbEqItemName;

	UISprite[] PartyTabs = new UISprite[4];
	FormationButton[] Formations = new FormationButton[4];
	GameObject[] HeroDeckEffect = new GameObject[4];

	UILabel LbInfiniteStartDesc;
	UILabel LbFriendTitle;
	
	UILabel LbKey;
	
	/// <summary>
	/// Set by UpdateNeedKey from the stage's map. If the map is not found, it keeps the value from
	/// an earlier opening.
	/// </summary>
	int NeedKey;
	public override void Init()
	{
		GameObject PnLeft = transform.FindChild("Anchor_Center/Panel_Root/Panel_Left").gameObject;
		GameObject PnRight = transform.FindChild("Anchor_Center/Panel_Root/Panel_Right").gameObject;

		LbKey				= PnRight.transform.FindChild("LbKey").GetComponent<UILabel>();
		
		for (int i=0; i<Formations.Length; ++i)
		{
			
			// Each formation slot also caches its HeroDeckEffect child, which UpdateFormation
			// shows when that slot has a party synergy.
			Formations[i] = transform.FindChild("Anchor_Center/Panel_Root/Panel_Left/Formation/Panel/Formation_" + (i + 1)).gameObject.GetComponent<FormationButton>();
			HeroDeckEffect[i] = Formations[i].transform.FindChild("Background/Background/HeroDeckMoveObj").gameObject;
		}

		for (int i = 0; i < PartyTabs.Length; ++i) {
			PartyTabs[i] = PnLeft.transform.FindChild("PartyTabs/Button_Party" + (i + 1) + "/Background").gameObject.GetComponent<UISprite>();
		}
		
		int iPlayerLv = int.Parse(Singleton<AccountInfo>.instance.Account.Level);
		// Tabs unlock by level. Below 20 only tabs 1 and 2 are shown, from 20 to 39 tab 4 is
		// hidden, and from 40 all four are shown. For example, at level 25 the fourth tab is
		// hidden.
		if (iPlayerLv < 20) {
			PartyTabs[2].transform.parent.gameObject.SetActive(false);
			PartyTabs[3].transform.parent.gameObject.SetActive(false);
		} else if (iPlayerLv < 40) {
			PartyTabs[3].transform.parent.gameObject.SetActive(false);
		}
		
		ItemInfo = PnRight.transform.FindChild("EqItem").gameObject;
		SpEqItem = ItemInfo.transform.FindChild("SP_EqItem").GetComponent<UISprite>();
		LbEqItemName = ItemInfo.transform.FindChild("LB_EqItemName").GetComponent<UILabel>();

		LbInfiniteStartDesc = PnRight.transform.FindChild("LbInfiniteStartDesc").GetComponent<UILabel>();
		LbFriendTitle = PnRight.transform.FindChild("Label_FriendTitle").GetComponent<UILabel>();
	}

	public override void PressBackKey() {
		OnClick_Cancel();
	}
	
	void UpdateNeedKey()
	{
		ResMap map = ResouceManager.instance.GetResMap(tower.MapIndex);
		if (map == null)
			return;
		
		NeedKey = (int)map.KeyDecline;
		// The cost is shown negated, so a KeyDecline of 5 displays as "-5".
		LbKey.text = string.Format("-{0}", NeedKey);
	}

	public void OpenWindow(int iStage, ResultDelegate result = null)
	{
		base.OpenWindow(result);
		CurrentStageIndex = iStage;
		// The tower must be loaded before the three update calls, because they all read it.
		tower = ResouceManager.instance.GetResInfinite(iStage);
		
		UpdateNeedKey();
		UpdateFormation();
		SetItemInfo();

		int selectedTab = Singleton<AccountInfo>.instance.currentDeckIndex;
		for (int i = 0; i < PartyTabs.Length; ++i) {
			if (i == selectedTab) {
				PartyTabs[i].spriteName = "HeroTabOn";
			} else {
				PartyTabs[i].spriteName = "HeroTabOff";
			}
		}
		
		LbInfiniteStartDesc.text = string.Format(Localization.Get("InfiniteTowerStartDesc"), iStage);
		LbFriendTitle.text= string.Format(Localization.Get("InfiniteTowerInfo"), iStage);
	}
	
	void SetItemInfo()
	{
		if (tower != null)
		{
			ItemInfo.SetActive(true);
			SpEqItem.spriteName = tower.IconName;
			LbEqItemName.text = tower.ItemName;
		}
		else
		{
			ItemInfo.SetActive(false);
		}
	}

	private void SelectedPartyTab(int Index) {
		Singleton<AccountInfo>.instance.currentDeckIndex = Index;
		UpdateFormation();
		
		for (int i = 0; i < PartyTabs.Length; ++i) {
			if (i == Index) {
				PartyTabs[i].spriteName = "HeroTabOn";
			} else {
				PartyTabs[i].spriteName = "HeroTabOff";
			}
		}
	}

	/// <summary>
	/// 	HeroInfo - 선택된 파티에 있는 캐릭터들따라 동적으로 파티슬롯을 변경시킨다
	/// </summary>
	private void UpdateFormation()
	{
		// Synergy is recomputed for the current deck before the per-slot synergy flags are read
		// below.
		Singleton<AccountInfo>.instance.UpdatePartySynergy(Singleton<AccountInfo>.instance.currentDeckIndex);
		DeckInfo Deck = Singleton<AccountInfo>.instance.GetDeckInfo(Singleton<AccountInfo>.instance.currentDeckIndex);

		for (int i = 0; i < Deck.Length; ++i)
		{
			HeroInfo HeroInfo = Singleton<AccountInfo>.instance.GetHero(Deck.GetSlot(i));
			Formations[i].SetHeroInfo(HeroInfo);
			
			// The effect is turned off only if it is currently active, and turned on whenever the
			// slot has synergy.
			if (Singleton<AccountInfo>.instance.GetHeroPartySynergy(Singleton<AccountInfo>.instance.currentDeckIndex, i))
				HeroDeckEffect[i].SetActive(true);
			else if (HeroDeckEffect[i].activeSelf)
				HeroDeckEffect[i].SetActive(false);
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
	public void OnClick_Party4()
	{
		SelectedPartyTab(3);
	}
	public void OnClick_Confirm()
	{
		DeckInfo Deck = Singleton<AccountInfo>.instance.GetDeckInfo(Singleton<AccountInfo>.instance.currentDeckIndex);
		if (!Deck.IsValid()) {
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NeedParty1"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}
		
		// The account's key count is a string parsed here. With "3" keys against a cost of 5, a
		// notice is shown and the popup stays open.
		if (int.Parse(Singleton<AccountInfo>.instance.Account.Key) < NeedKey) {
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("CantBattleNeedKey"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}
		
		Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_combat_entrance");
		
		// Closing with true is what tells the result delegate to start the stage. The entrance
		// sound plays just before.
		CloseWindow(true);
	}
	
	public void OnClick_Cancel()
	{
		CloseWindow(false);
	}

	public void OnClickMonsterInfo(){
		if (tower != null) {			
			// The title formats LayerCount with the stage index, and the monster list comes from
			// the tower's map.
			Singleton_PrefabUI<PopupUI_MonsterInfoView>.instance.OpenWindow(string.Format(Localization.Get("LayerCount"), CurrentStageIndex), tower.MapIndex, null);	
		}
	}
}
