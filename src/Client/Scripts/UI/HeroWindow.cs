/*
 * Shows one hero's details in a lobby window and offers the actions that can be taken on that
 * hero. The window shows stats worked out from the creature resource plus equipment bonuses, skill
 * icons, an experience gauge, equipped items and a 3D model. The caller opens it with OpenWindow,
 * which stores the deck manager, locks tutorial-gated buttons, then runs SetHeroInfo to refresh
 * data, model and party buttons before showing the window. Divide and sell check the hero with
 * popups and then send a web protocol request. Transcend, combine, enchant, item management and
 * exp change forward the hero to the "MainLobbyController" object by SendMessage and close this
 * window. One static StringBuilder is reused for formatting and emptied by setting its Length to
 * zero, and one shared tooltip object is moved under whichever icon or button was clicked.
 */
using UnityEngine;
using Launch;

/// <summary>
/// Singleton prefab window whose Init sets up widget references once, and OpenWindow fills it for a
/// given hero.
/// </summary>
public class HeroWindow : Singleton_PrefabUI<HeroWindow>
{
	// ---------------------------------------------------------------------------
	//	Panel
	// ---------------------------------------------------------------------------
	private Transform	Panel_Transform;

	// DeckMgr Class를 가지고 있는다.

	private DeckManager	DeckMgr;
	/// <summary>
	/// Set by OpenWindow. The party, close and divide/sell handlers call back into it, and the
	/// party handlers return early when it is null.
	/// </summary>
	public DeckManager	deckManager { get { return DeckMgr; } set { DeckMgr = value; } }

	// ---------------------------------------------------------------------------
	//	Hero
	private HeroInfo				heroInfo;
	public HeroInfo					HeroInfo { get { return heroInfo; } set { heroInfo = value; } }

	/// <summary>
	/// Filled from the current hero in SetHeroInfo. UpdateData reads its AtkLevel, DefLevel, HP,
	/// Critical, CriticalRate and AtkSpeed bonuses to decide between the plain and the "base +
	/// bonus" stat text.
	/// </summary>
	private Equipments				equipments = new Equipments();

	// UI
	private UISprite				SP_HeroItemGrade;		// 등급

	private UILabel 				uiEnchant;				// 초월단계
	private UILabel					uiType;					// 종족
	private UILabel 				uiAttack;				// 공격력
	private UILabel					uiDefence;				// 방어력
	private UILabel 				uiHP;					// 생명력
	private UILabel					uiCritical;				// 크리티컬
	private UILabel					uiCriticalRate;			// 치명타 확률
	private UILabel					uiAttackSpeed;			// 공격 속도

	private UISprite				uiRaceSkill;
	private UISprite				uiPassiveSkill;
	private GameObject				PassiveEffect;
	
	/// <summary>
	/// Index 0 and 1 show the skills from creature skill slots 2 and 3.
	/// </summary>
	private UISprite[]				uiActiveSkill = new UISprite[2];
	private UILabel					uiLevel;				// 레벨
	private UILabel					uiHeroName;				// 이름
	private UISprite				uiExpGauge;				// 경험치
	/// <summary>
	/// Shown only when the account's heroBooks has a true entry for this creature index.
	/// </summary>
	private GameObject				SpMaster;
	
	private UILabel					uiExpPercent;			// 경험치 상태 텍스트

	private UISprite				uiEquipItemWeapon;		// 무기	아이콘
	private UISprite				WeaponGrade;			// 무기 등급
	private UISprite				uiEquipItemArmor;		// 방어구	아이콘
	private UISprite				ArmorGrade;				// 방어구 등급
	private UISprite				uiEquipItemAccessory;	// 악세사리	아이콘
	private UISprite				AccessoryGrade;			// 악세사리 등급

	private TooltipWithTitle		ToolTip;				// 툴팁

	private GameObject				Button_LeftParty;		// 파티에서 탈퇴
	private GameObject				Button_LeftAllParty;	// 모든 파티에서 탈퇴	
	private GameObject				Button_Formation;		// 진을 변경함
	private UILabel					Label_Button_Formation;	// 진을 변경할 때 문자열
	private UILabel					Label_Button_LeftParty;	// Left 버튼에 있는 문자열을 변경한다.

	/// <summary>
	/// Label on the transcend button. UpdateData picks its text from the content version, transcend
	/// state and grade.
	/// </summary>
	private UILabel					LbTranscend;

	private UIButton				BtCombine;
	private UIButton				BtDivide;
	private UIButton				BtTranscend;
	private UIButton				BtResurrect;
	private UIButton 				BtChangeExp;

	/// <summary>
	/// Lock overlays drawn over the right-side buttons. SetBlock keeps each one active exactly
	/// while its button is disabled by the tutorial gate.
	/// </summary>
	private GameObject				BlCombine;
	private GameObject				BlDivide;
	private GameObject				BlTranscend;
	private GameObject				BlResurrect;
	private GameObject				BlChangeExp;
	
	
	// ---------------------------------------------------------------------------
	//	Member Functions
	// ---------------------------------------------------------------------------

	private static System.Text.StringBuilder sb = new System.Text.StringBuilder();	

	// 창을 초기화합니다.
	private void InitUI()
	{
		// ---------------------------------------------------------------------------
		//	Top
		// ---------------------------------------------------------------------------
		Panel_Transform = transform.FindChild("Anchor_Center/Panel");

		// Every lookup uses a fixed child path under Anchor_Center/Panel. If a prefab node is
		// renamed, FindChild returns null and the chained GetComponent throws, so paths here must
		// match the prefab.
		SP_HeroItemGrade = Panel_Transform.FindChild("Left/HeroStat_Value/SP_HeroItemGrade").GetComponent<UISprite>();
		uiEnchant = Panel_Transform.FindChild("Left/HeroStat_Value/Label_Value_2").GetComponent<UILabel>();	// 초월단계
		uiType = Panel_Transform.FindChild("Left/HeroStat_Value/Label_Value_3").GetComponent<UILabel>();	 // 종족
		uiAttack = Panel_Transform.FindChild("Left/HeroStat_Value/Label_Value_4").GetComponent<UILabel>(); // 공격력
		uiDefence = Panel_Transform.FindChild("Left/HeroStat_Value/Label_Value_5").GetComponent<UILabel>(); // 방어력
		uiHP = Panel_Transform.FindChild("Left/HeroStat_Value/Label_Value_6").GetComponent<UILabel>();// 생명력
		uiCritical = Panel_Transform.FindChild("Left/HeroStat_Value/Label_Value_7").GetComponent<UILabel>();	// 치명타
		uiCriticalRate = Panel_Transform.FindChild("Left/HeroStat_Value/Label_Value_8").GetComponent<UILabel>();	// 치명타 확률
		uiAttackSpeed = Panel_Transform.FindChild("Left/HeroStat_Value/Label_Value_9").GetComponent<UILabel>();	// 공격 속도
		
		uiRaceSkill = Panel_Transform.FindChild("Left/Skill/RaceSkill").GetComponent<UISprite>();
		// Default icon names. SetHeroInfo later replaces the passive icon's sprite with
		// "Hero_Skill_LevelUP" or "Hero_Skill".
		uiRaceSkill.spriteName = Utility.Game.DefaultRacialSkillIconName;
		uiPassiveSkill = Panel_Transform.FindChild("Left/Skill/PassiveSkill").GetComponent<UISprite>();
		uiPassiveSkill.spriteName = Utility.Game.DefaultHeroSkillIconName;
		uiActiveSkill[0] = Panel_Transform.FindChild("Left/Skill/ActiveSkill1").GetComponent<UISprite>();
		uiActiveSkill[1] = Panel_Transform.FindChild("Left/Skill/ActiveSkill2").GetComponent<UISprite>();

		// The effect object lives under the passive icon, so hiding that icon in UpdateData also
		// hides the effect.
		PassiveEffect = uiPassiveSkill.transform.FindChild("PassiveEffect").gameObject;

		// ---------------------------------------------------------------------------
		//	Center
		// ---------------------------------------------------------------------------
		uiLevel = Panel_Transform.FindChild("Panel_Center/Label_Level").GetComponent<UILabel>();
		uiHeroName = Panel_Transform.FindChild("Panel_Center/Label_HeroName").GetComponent<UILabel>();
		uiExpGauge = Panel_Transform.FindChild("Panel_Center/ExpGauge").GetComponent<UISprite>();
		SpMaster = Panel_Transform.FindChild("Panel_Center/SpMaster").gameObject;
		// Hidden until UpdateData finds a true heroBooks entry for the hero's creature.
		SpMaster.SetActive(false);
		uiExpPercent = Panel_Transform.FindChild("Panel_Center/ExpGauge/Label_Percent").GetComponent<UILabel>();
		
		uiEquipItemWeapon = Panel_Transform.FindChild("Panel_Center/Icon_Weapon/Icon").GetComponent<UISprite>(); // 무기 아이콘
		WeaponGrade = uiEquipItemWeapon.transform.FindChild("IconGrade").GetComponent<UISprite>();
		uiEquipItemArmor = Panel_Transform.FindChild("Panel_Center/Icon_Armor/Icon").GetComponent<UISprite>(); // 방어구 아이콘
		ArmorGrade = uiEquipItemArmor.transform.FindChild("IconGrade").GetComponent<UISprite>();
		uiEquipItemAccessory = Panel_Transform.FindChild("Panel_Center/Icon_Accessory/Icon").GetComponent<UISprite>(); // 악세서리 아이콘
		AccessoryGrade = uiEquipItemAccessory.transform.FindChild("IconGrade").GetComponent<UISprite>();
		
		ToolTip = Panel_Transform.FindChild("Panel_ToolTip").GetComponent<TooltipWithTitle>();

		// ---------------------------------------------------------------------------
		//	Bottom
		// ---------------------------------------------------------------------------
		Button_LeftParty = Panel_Transform.FindChild("Bottom/Button_LeftParty").gameObject; // 파티 왼쪽 버튼
		Button_LeftAllParty = Panel_Transform.FindChild("Bottom/Button_LeftAllParty").gameObject; // 모든 파티 왼쪽 버튼
		Button_Formation = Panel_Transform.FindChild("Bottom/Button_ChangeFormation").gameObject; // 포메이션 버튼

		// GetComponentInChildren returns the first UILabel under each button, which is the caption
		// changed by UpdateButtons.
		Label_Button_LeftParty = Button_LeftParty.GetComponentInChildren<UILabel>();
		Label_Button_Formation = Button_Formation.GetComponentInChildren<UILabel>();

		// Initial caption. UpdateButtons overwrites it with "PartyLeft" or "PartyAllLeft" each
		// time a hero is set.
		Label_Button_LeftParty.text = Localization.Get("PartyLeft");
		
		// ---------------------------------------------------------------------------
		//	Right
		// ---------------------------------------------------------------------------
		BtTranscend = Panel_Transform.FindChild("Right/Button_HeroTranscend").GetComponent<UIButton>();
		BtCombine = Panel_Transform.FindChild("Right/Button_HeroCombine").GetComponent<UIButton>();
		BtDivide = Panel_Transform.FindChild("Right/Button_HeroDivide").GetComponent<UIButton>();
		BtChangeExp = Panel_Transform.FindChild("Panel_Center/Button_ChangeEXP").GetComponent<UIButton>();

		// The suffixes 00, 01, 02 and 04 follow the same numbering as the TabIndex cases in
		// OnClickBlock.
		BlCombine = Panel_Transform.FindChild("RightBlock/SpLock00").gameObject;
		BlDivide = Panel_Transform.FindChild("RightBlock/SpLock01").gameObject;
		BlTranscend = Panel_Transform.FindChild("RightBlock/SpLock02").gameObject;
		BlChangeExp = Panel_Transform.FindChild("RightBlock/SpLock04").gameObject;
	
		// Caption of the transcend button, looked up by the child name "Label".
		LbTranscend = BtTranscend.transform.FindChild("Label").GetComponent<UILabel>();
	}

	// 초기화 합니다 - 최초 한번만 실행됩니다.
	public override void Init()
	{
		// Must come first, because every other method here dereferences the fields that InitUI
		// fills.
		InitUI();

		// Points every UIButtonMessage under the window at this object, so button clicks reach the
		// OnClick_ handlers of this class.
		UIButtonMessage[] btnMsgs = gameObject.GetComponentsInChildren<UIButtonMessage>();
		for (int i = 0; i < btnMsgs.Length; ++i)
			btnMsgs[i].target = gameObject;

		// The window starts hidden. OpenWindow makes it visible through ShowWindow(true).
		gameObject.SetActive(false);
	}	

	public override void PressBackKey()
	{
		// The back key behaves exactly like the close button, including its tutorial branch.
		OnClick_CloseWindow();
	}

	// 영웅 정보를 바탕으로 모든 것을 Update합니다.
	public void SetHeroInfo(HeroInfo hInfo)
	{
		heroInfo = hInfo;
		// Equipment bonuses must be refreshed before UpdateData, which reads them to build the
		// stat labels.
		equipments.SetHeroInfo(heroInfo);
		
		// Data, model and party buttons are refreshed in that order. Each of them returns early
		// when heroInfo is null.
		UpdateData();
		UpdateModel();
		UpdateButtons();

		if (PassiveEffect != null)
		{
			// Driven by the hero's TreeSkillIndex. When the resource manager yields a skill for
			// it, the passive icon shows the level-up sprite and its effect; otherwise the plain
			// sprite is shown and the effect is hidden.
			ResSkill passiveSkill = ResouceManager.instance.GetResSkill((int)heroInfo.TreeSkillIndex);
			
			if (passiveSkill != null)
			{
				uiPassiveSkill.spriteName = "Hero_Skill_LevelUP";
				PassiveEffect.SetActive(true);
			}
			else
			{
				uiPassiveSkill.spriteName = "Hero_Skill";
				PassiveEffect.SetActive(false);
			}
		}
	}

	public override void CloseWindow(bool bConfirm = true)
	{
		// Passes false to the base class whatever bConfirm holds.
		base.CloseWindow(false);
	}

	// 호출자가 직접 열는다
	public void OpenWindow( DeckManager dm, HeroInfo hInfo )
	{
		// DeckMgr is stored before SetHeroInfo because UpdateButtons reads it to find the selected
		// deck.
		base.OpenWindow();

		DeckMgr = dm;
		// Tutorial locks are re-evaluated on every open, so buttons unlock as soon as the step is
		// reached.
		SetBlock();

		SetHeroInfo(hInfo);		

		// Shown last, after all labels, icons and the model are filled.
		ShowWindow(true);
	}

	private void SetBlock()
	{
		// CheckOpen returning 0 means the tutorial step is open. For example, a zero result for
		// HeroEvolution enables the combine button and hides its lock. A nonzero result is also
		// what OnClickBlock turns into a story stage.
		bool bTransEvo = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.HeroEvolution) == 0;
		bool bTransDivide = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.HeroDivide) == 0;
		bool bTransTrans = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.HeroTranscend) == 0;
		bool bTransChangeExp = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.HeroChangeExp) == 0;
		
		BtCombine.isEnabled = bTransEvo;
		BtDivide.isEnabled = bTransDivide;
		BtTranscend.isEnabled = bTransTrans;
		BtChangeExp.isEnabled = bTransChangeExp;

		// Each lock is toggled only when its active state equals the open flag, so afterwards the
		// lock is active exactly when the button is disabled.
		if (BlCombine.activeSelf == bTransEvo)
			BlCombine.SetActive(!bTransEvo);
		if (BlDivide.activeSelf == bTransDivide)
			BlDivide.SetActive(!bTransDivide);
		if (BlTranscend.activeSelf == bTransTrans)
			BlTranscend.SetActive(!bTransTrans);
		if (BlChangeExp.activeSelf == bTransChangeExp)
			BlChangeExp.SetActive(!bTransChangeExp);
	}

	public void ShowWindow(bool b)
	{
		// Calls SetActive only when the state actually changes.
		if (gameObject.activeSelf != b)
		{
			gameObject.SetActive(b);
		}
	}

	// 상태에 맞게 버튼들의 활성화 상태를 설정합니다.
	private void UpdateButtons()
	{
		// Nothing is changed for a null hero, so the buttons keep the state of the previous hero.
		if (heroInfo == null)
			return;

		// 진행중인 덱에 영웅이 있는지를 검사
		bool bInDeck = false;
		if (DeckMgr != null)
		{
			// IsExistHeroInDeck returns a non-negative index when the hero is found. This overload
			// checks only the deck currently selected in the deck manager.
			bInDeck = Singleton<AccountInfo>.instance.IsExistHeroInDeck(DeckMgr.selectedDeckIndex, heroInfo.UID) >= 0;
		}

		// 목표
		// 다른 덱에 영웅이 포함되어 있으면 모든 파티 탈퇴 버튼 활성화
		// 다른덱에 영웅이 파티 하나에만 있으면, 자기파티에 있으면 모든 파티 탈퇴 버튼 비활성화
		// 다른덱에 영웅이 파티 하나에만 있으면, 현재파티에 없으면 모든 파티 탈퇴 버튼 활성화

		// Formation Button
		Label_Button_Formation.text = Localization.Get("PartyJoin");

		//Player's Hero party check
		bool bAnyDeck = Singleton<AccountInfo>.instance.IsExistHeroInDeck(heroInfo.UID) >= 0;

		// Set when the hero is in some deck but not the current one. The single leave button then
		// carries the "PartyAllLeft" caption, and the separate all-party button is suppressed.
		bool bAllParty = false;
		// Left Party Button
		if (bInDeck)
		{
			// Three cases: hero in the current deck shows "PartyLeft"; hero in no deck hides the
			// button; hero only in other decks shows "PartyAllLeft".
			if (Button_LeftParty.activeSelf != true)
			{
				Button_LeftParty.SetActive(true);
			}
			Label_Button_LeftParty.text = Localization.Get("PartyLeft");
		}
		else if (!bAnyDeck)
		{
			if (Button_LeftParty.activeSelf != false)
			{
				Button_LeftParty.SetActive(false);
			}
		}
		else
		{
			if (Button_LeftParty.activeSelf != true)
			{
				Button_LeftParty.SetActive(true);
			}
			Label_Button_LeftParty.text = Localization.Get("PartyAllLeft");
			bAllParty = true;
		}

		// Left All Party Button
		int iCntInheroDeck = 0;
		// Counts how many of decks 0 to 3 contain the hero.
		for (int iDeckIndex = 0; iDeckIndex < 4; ++iDeckIndex)
		{
			if (Singleton<AccountInfo>.instance.IsExistHeroInDeck(iDeckIndex, heroInfo.UID) >= 0)
				iCntInheroDeck++;
		}

		bool bAllPartyLeft = false;
		// Examples: hero only in the current deck gives a count of 1 with bInDeck, so the
		// all-party button is hidden. Current deck plus one other gives a count of 2, so it is
		// shown. Hero only in other decks sets bAllParty, so it stays hidden because the leave
		// button already does that job.
		if (iCntInheroDeck > 0 && !bAllParty)
		{
			if (iCntInheroDeck == 1 && bInDeck)
			{
				bAllPartyLeft = false;
			}
			else
			{
				bAllPartyLeft = true;
			}
		}
		
		if (bAllPartyLeft)
		{
			if (Button_LeftAllParty.activeSelf != true)
				Button_LeftAllParty.SetActive(true);
		}
		else
		{
			if (Button_LeftAllParty.activeSelf != false)
				Button_LeftAllParty.SetActive(false);
		}
	}
	
	// 3D Viewer에 모델 셋팅
	private void UpdateModel()
	{
		if (heroInfo == null)
			return;

		// Transcend at 1 or above loads the model with 7019 and the second-transcend flag, and 2
		// or above also attaches bone effect 7031. Below 1, the model loads with 0 and false.
		if (heroInfo.Transcend >= 1f)
		{
			Hero3DViewer.instance.SetModel(heroInfo.ResID, 7019, heroInfo.Is2ndTranscend);
			if (heroInfo.Transcend >= 2f)
			{
				Hero3DViewer.instance.AttachBoneEffect(7031);
			}
		}
		else
		{
			Hero3DViewer.instance.SetModel(heroInfo.ResID, 0, false);
		}
	}
	
	// 현재 영웅 상태를 바탕으로 데이터 셋팅
	private void UpdateData()
	{
		if (heroInfo == null) 
			return;
		
		// Without a creature resource the method stops here, so the labels keep the previous
		// hero's values.
		ResCreature Herojob = ResouceManager.instance.GetRes(heroInfo.ResID);
		
		if (Herojob == null) 
			return;

		// 마스터 스프라이트
		if (Singleton<AccountInfo>.instance.heroBooks.ContainsKey(Herojob.Index) && Singleton<AccountInfo>.instance.heroBooks[Herojob.Index])
		{
			// The heroBooks key must exist and map to true. A missing key counts as false.
			SpMaster.SetActive(true);
		}
		else
		{
			SpMaster.SetActive(false);
		}

		// 등급과 초월 반영
		SP_HeroItemGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby((int)heroInfo.Grade, heroInfo.Is2ndTranscend);

		// 초월에 관해서는....
		sb.Length = 0;
		// The localized "Enchant" format takes the enchant count as its only argument.
		sb.AppendFormat( Localization.Get("Enchant"), heroInfo.Enchant );
		uiEnchant.text = sb.ToString();

		// 종족
		sb.Length = 0;
		uiType.text = Herojob.ClassName;
		
		// 공격력
		// Add Math
		float fAtk = 0;
		// The base stat comes from GetCalcStat with level, enchant and second-transcend flag. With
		// an equipment bonus above 0, both values are rounded up into AddItemStatText; for
		// example, 120.2 with a bonus of 14.5 passes 121 and 15. Without a bonus, only 121 is
		// shown.
		fAtk = Utility.Math.GetCalcStat(Herojob.Atk, heroInfo.Level, heroInfo.Enchant, heroInfo.Is2ndTranscend);
		string statFormat = Localization.Get("AddItemStatText");
		if (equipments.AtkLevel > 0)
		{
			// The builder is emptied only in this branch, because the else branch never writes to
			// it.
			sb.AppendFormat(statFormat, Mathf.CeilToInt(fAtk), Mathf.CeilToInt(equipments.AtkLevel));
			uiAttack.text = sb.ToString();
			sb.Length = 0;
		}
		else
			uiAttack.text = Mathf.CeilToInt(fAtk).ToString();
		
		// 방어력
		fAtk = Utility.Math.GetCalcStat(Herojob.Def, heroInfo.Level, heroInfo.Enchant, heroInfo.Is2ndTranscend);
		// Same pattern as attack: GetCalcStat result plus DefLevel bonus, both rounded up.
		if (equipments.DefLevel > 0)
		{
			sb.AppendFormat(statFormat, Mathf.CeilToInt(fAtk), Mathf.CeilToInt(equipments.DefLevel));
			uiDefence.text = sb.ToString();
			sb.Length = 0;
		}
		else
			uiDefence.text = Mathf.CeilToInt(fAtk).ToString();
		
		// 생명력
		fAtk = Utility.Math.GetCalcStat(Herojob.HP, heroInfo.Level, heroInfo.Enchant, heroInfo.Is2ndTranscend);
		// Same pattern again for HP, using the HP bonus from the equipment.
		if (equipments.HP > 0)
		{
			sb.AppendFormat(statFormat, Mathf.CeilToInt(fAtk), Mathf.CeilToInt(equipments.HP));
			uiHP.text = sb.ToString();
			sb.Length = 0;
		}
		else
			uiHP.text = Mathf.CeilToInt(fAtk).ToString();
		
		// 치명타
		// Hack, UI에서 보여주는건 Multiple값인데 스크립트에서는 추가치값을 갖고 있음
		fAtk = Herojob.CritcalMultiple * 100.0f;
		// The creature's CritcalMultiple and the equipment Critical are both scaled by 100 and
		// rounded up. For example, 1.5 shows as 150.
		if ( equipments.Critical > 0.0f )
		{
			sb.AppendFormat(statFormat, Mathf.CeilToInt(fAtk), Mathf.CeilToInt(equipments.Critical * 100.0f));
			uiCritical.text = sb.ToString();
			sb.Length = 0;
		}
		else
			uiCritical.text = Mathf.CeilToInt(fAtk).ToString();
		
		// 치명타 확률
		fAtk = Herojob.CriticalRate;

		// hack eStatType.MaxWeapon 의 종류가 eStatType2.CriticalRate 과 같음
		if (equipments.CriticalRate > 0.0f)
		{
			// The equipment CriticalRate is divided by 10 before formatting, so a bonus of 50 is
			// passed as 5.
			sb.AppendFormat(Localization.Get("PercentAddItemStatText"), fAtk, equipments.CriticalRate / 10.0f);
			uiCriticalRate.text = sb.ToString();
			sb.Length = 0;
		}
		else
		{
			// P1 multiplies by 100 and keeps one decimal, so 0.125 shows as 12.5 with the
			// culture's percent sign.
			sb.AppendFormat("{0:P1}", fAtk);
			uiCriticalRate.text = sb.ToString();
			sb.Length = 0;
		}

		// 공격 속도
		fAtk = Herojob.AtkSpd;
		
		if (equipments.AtkSpeed > 0)
		{
			// Base attack speed and equipment AtkSpeed are passed raw to FloatAddItemStatText.
			sb.AppendFormat(Localization.Get("FloatAddItemStatText"), fAtk, equipments.AtkSpeed);
			uiAttackSpeed.text = sb.ToString();
			sb.Length = 0;
		}
		else
		{
			// One decimal place, so 0.8 shows as "0.8" and 1 shows as "1.0".
			sb.AppendFormat("{0:0.0}", fAtk);
			uiAttackSpeed.text = sb.ToString();
			sb.Length = 0;
		}
		
		// 스킬 Image
		ResSkill resSkill = null;
		resSkill = null;
		
		// Creature skill slot 0 is the passive, 1 is the race skill, and 2 and 3 are the two
		// actives. An index of 0 or below means the slot is empty and its icon is hidden.
		int iSkillIndex = Herojob.GetSkill(0);
		if (iSkillIndex > 0)
		{
			resSkill = ResouceManager.instance.GetResSkill(iSkillIndex);
		}
		
		if (resSkill != null)
		{
			if (uiPassiveSkill.gameObject.activeSelf != true)
				uiPassiveSkill.gameObject.SetActive(true);
		}
		else
		{
			if (uiPassiveSkill.gameObject.activeSelf != false)
				uiPassiveSkill.gameObject.SetActive(false);
		}
		
		resSkill = null;
		iSkillIndex = Herojob.GetSkill(1);
		if (iSkillIndex > 0)
		{
			resSkill = ResouceManager.instance.GetResSkill(iSkillIndex);
		}
		
		if (resSkill != null)
		{
			if (uiRaceSkill.gameObject.activeSelf != true)
				uiRaceSkill.gameObject.SetActive(true);
		}
		else
		{
			if (uiRaceSkill.gameObject.activeSelf != false)
				uiRaceSkill.gameObject.SetActive(false);
		}
		
		for (int iSlot = 0; iSlot < 2; iSlot++)
		{
			resSkill = null;
			iSkillIndex = Herojob.GetSkill(iSlot + 2);
			
			if (iSkillIndex > 0)
			{
				resSkill = ResouceManager.instance.GetResSkill(iSkillIndex);
			}
			
			if (resSkill != null)
			{
				// Only the active icons take their sprite from the skill resource. The passive and
				// race icons keep the sprites set in InitUI and SetHeroInfo.
				uiActiveSkill[iSlot].spriteName	= resSkill.IconName;
				
				if (uiActiveSkill[iSlot].gameObject.activeSelf != true)
					uiActiveSkill[iSlot].gameObject.SetActive(true);
			}
			else
			{
				if (uiActiveSkill[iSlot].gameObject.activeSelf != false)
					uiActiveSkill[iSlot].gameObject.SetActive(false);
			}
		}
		
		// 레벨
		sb.AppendFormat(Localization.Get("Level"), (int)heroInfo.Level);
		uiLevel.text = sb.ToString();
		sb.Length = 0;

		// 이름
		uiHeroName.text = Herojob.GetHeroName(heroInfo.Transcend);		
		
		// Exp
		float fPrevLevelExp		= 0;
		float fNextLevelExp		= 0;
		float fResultGauge		= 0;

		// Fill is the experience gained since the current level's threshold divided by the span up
		// to the next level. For example, a threshold of 100, a next threshold of 250 and exp 160
		// give a span of 150, a gain of 60 and a fill of 0.4, shown as "40%". Level 1 uses 0 as
		// its threshold.
		if (heroInfo.Level > 1)
		{
			fPrevLevelExp = ResouceManager.instance.GetExp(( int )heroInfo.Level);
		}
		else
		{
			fPrevLevelExp = 0;
		}

		fNextLevelExp = ResouceManager.instance.GetExp( ( int )heroInfo.Level + 1 );
		fNextLevelExp -= fPrevLevelExp;
		
		// Mathf.Max keeps the gauge from going negative when Exp is below the level threshold.
		fResultGauge = Mathf.Max(0, heroInfo.Exp - fPrevLevelExp);		
		uiExpGauge.fillAmount = fResultGauge / fNextLevelExp;

		bool bExpMax = false;

		// "MAX" appears only at level 33 with a gauge at or above 1. At any other level a full
		// gauge shows a percentage.
		if ( ( int )heroInfo.Level == 33 )
		{
			bExpMax = true;
		}

		if ( uiExpGauge.fillAmount >= 1f && bExpMax == true )
		{
			// fillingAmount 가 맥스값일 경우 MAX
			uiExpPercent.text = "MAX";
		}
		else
		{
			// Rounds down, so a fill of 0.999 shows "99%".
			sb.AppendFormat("{0}%", Mathf.FloorToInt(uiExpGauge.fillAmount * 100));
			uiExpPercent.text = sb.ToString();
			sb.Length = 0;
		}
		
		// 아이템 셋팅
		if (heroInfo.WeaponID != null && heroInfo.WeaponID != string.Empty)
		{
			if (uiEquipItemWeapon.gameObject.activeSelf != true)
				uiEquipItemWeapon.gameObject.SetActive(true);
			
			EquipmentInfo item = Singleton<AccountInfo>.instance.GetEquipment(heroInfo.WeaponID);
			
			if (item != null)
			{
				ItemRes itemRes = ResouceManager.instance.GetResItem(item.ResID);
				
				uiEquipItemWeapon.spriteName = itemRes.ItemIconName;
				
				// The grade sprite name is built from the integer grade, so grade 3 gives
				// "Hero_base03".
				string strGrade	= "Hero_base0" + (int)item.Grade;
				WeaponGrade.spriteName = strGrade;
			}
		}
		else
		{
			if (uiEquipItemWeapon.gameObject.activeSelf != false)
				uiEquipItemWeapon.gameObject.SetActive(false);
		}
		
		if (heroInfo.ArmorID != null && heroInfo.ArmorID != string.Empty)
		{
			if (uiEquipItemArmor.gameObject.activeSelf != true)
				uiEquipItemArmor.gameObject.SetActive(true);
			
			EquipmentInfo item = Singleton<AccountInfo>.instance.GetEquipment(heroInfo.ArmorID);
			
			if (item != null)
			{
				ItemRes itemRes = ResouceManager.instance.GetResItem(item.ResID);
				
				uiEquipItemArmor.spriteName = itemRes.ItemIconName;
				
				string strGrade = "Hero_base0" + (int)item.Grade;
				ArmorGrade.spriteName = strGrade;
			}
		}
		else
		{
			if (uiEquipItemArmor.gameObject.activeSelf != false)
				uiEquipItemArmor.gameObject.SetActive(false);
		}
		
		if (heroInfo.AccessoryID != null && heroInfo.AccessoryID != string.Empty)
		{
			if (uiEquipItemAccessory.gameObject.activeSelf != true)
				uiEquipItemAccessory.gameObject.SetActive(true);
			
			EquipmentInfo item = Singleton<AccountInfo>.instance.GetEquipment(heroInfo.AccessoryID);
			
			if (item != null)
			{
				ItemRes itemRes = ResouceManager.instance.GetResItem(item.ResID);
				
				uiEquipItemAccessory.spriteName = itemRes.ItemIconName;
				
				string strGrade	= "Hero_base0" + (int)item.Grade;
				AccessoryGrade.spriteName = strGrade;
			}
		}
		else
		{
			if (uiEquipItemAccessory.gameObject.activeSelf != false)
				uiEquipItemAccessory.gameObject.SetActive(false);
		}

		// At content version 1.2999 or below the caption is always NormalTranscend. Above it, a
		// transcended hero of grade 6 or more gets NormalTranscend2nd.
		if(Launch.LaunchConfig.ContentVersion <= 1.2999f)
		{
			LbTranscend.text = Localization.Get("NormalTranscend");
		}
		else
		{
			if(heroInfo.Transcend <= 0f)
			{
				LbTranscend.text = Localization.Get("NormalTranscend");
			}
			else
			{
				// 6성일때 2차 각성이라는 변수추가
				if (heroInfo.Grade >= 6f)
				{
					LbTranscend.text = Localization.Get("NormalTranscend2nd");
				}
				else
				{
					LbTranscend.text = Localization.Get("NormalTranscend");
				}
			}
		}
	}
	
	// 스킬 툴팁 표시
	private void ShowSkillTooltip(int SkillSlot)
	{
		// SkillSlot uses the same numbering as GetSkill and UpdateData: 0 passive, 1 race, 2 and 3
		// active.
		if (heroInfo == null) 
			return;
		
		ResCreature Herojob = ResouceManager.instance.GetRes(heroInfo.ResID);
		
		int iSkillIndex = Herojob.GetSkill(SkillSlot);
		// Empty slots show no tooltip.
		if (iSkillIndex <= 0)
			return;
		
		ResSkill resSkill = ResouceManager.instance.GetResSkill(iSkillIndex);
		// The title is the localized skill title format filled with name and cooldown. The body is
		// the skill description.
		sb.AppendFormat(Localization.Get("TooltipTitleSkill"), resSkill.Name, resSkill.CoolTime);
		string Title = sb.ToString();
		sb.Length = 0;
		
		string Body = resSkill.Desc;

		// 패시브 스킬의 경우 bonus.
////////////////////////////////////////////
		// 패시브 
		string strBonusTitle = string.Empty;
		string strBonusMsg = string.Empty;
////////////////////////////////////////////
		Vector3 tempVec = Vector3.zero;
		UISprite obj = null;
		switch (SkillSlot)
		{
			case 0:
				{
					// Only the passive slot adds a bonus section, taken from the hero's
					// TreeSkillIndex skill. The bonus strings stay empty when no such skill
					// exists.
					ResSkill passiveSkill = ResouceManager.instance.GetResSkill( ( int )heroInfo.TreeSkillIndex );

					if ( passiveSkill != null )
					{
						sb.AppendFormat( Localization.Get( "TooltipTitleSkill" ), passiveSkill.Name, passiveSkill.CoolTime );
						strBonusTitle = sb.ToString();
						sb.Length = 0;
						strBonusMsg = passiveSkill.Desc;						
					}				
			
					obj = uiPassiveSkill;
				}
				break;
			case 1:
				obj = uiRaceSkill;
				break;
			case 2:
				obj = uiActiveSkill[0];
				break;
			case 3:
				obj = uiActiveSkill[1];
				break;
		}
		
		// Any slot outside 0 to 3 leaves obj null and nothing is shown.
		if (obj == null)
			return;
		
		// The tooltip is reparented under the clicked icon and raised by half its height. Rotation
		// and scale are reset so it takes the icon's local space.
		tempVec.y = obj.height/2;
		
		ToolTip.gameObject.transform.parent = obj.gameObject.transform;
		ToolTip.gameObject.transform.localPosition = tempVec;
		ToolTip.gameObject.transform.localRotation = Quaternion.identity;
		ToolTip.gameObject.transform.localScale	= Vector3.one;
		// The bonus title and message are passed even when empty, as happens for slots 1 to 3.
		ToolTip.ShowTooltip2(Title, Body, strBonusTitle, strBonusMsg, 3.0f, 4.0f);
	}
	
	// 종족 스킬 툴팁 출력	
	public void OnClick_RaceSkill()
	{
		// Race skill sits in creature skill slot 1.
		ShowSkillTooltip(1);
	}
	
	// 특성 스킬 툴팁 출력
	public void OnClick_PassiveSkill()
	{
		// Passive skill sits in slot 0, the only slot whose tooltip includes the tree-skill bonus.
		ShowSkillTooltip(0);
	}
	
	// 액티브 스킬 1 툴팁 출력
	public void OnClick_ActiveSkill1()
	{
		ShowSkillTooltip(2);
	}
	
	// 액티브 스킬 2 툴팁 출력
	public void OnClick_ActiveSkill2()
	{
		ShowSkillTooltip(3);
	}
	
	// 아이템 툴팁 표시
	private void ShowItemTooltip(int iSlot)
	{
		if (heroInfo == null) 
			return;
		
		Vector3 tempVec = Vector3.zero;
		
		UISprite obj = null;
		EquipmentInfo item = null;
		switch (iSlot)
		{
		case 0:
			obj = uiEquipItemWeapon;
			item = Singleton<AccountInfo>.instance.GetEquipment(heroInfo.WeaponID);
			break;
		case 1:
			obj = uiEquipItemArmor;
			item = Singleton<AccountInfo>.instance.GetEquipment(heroInfo.ArmorID);
			break;
		case 2:
			obj = uiEquipItemAccessory;
			item = Singleton<AccountInfo>.instance.GetEquipment(heroInfo.AccessoryID);
			break;
		}
		
		// Returns when the slot number is unknown or the hero has no owned equipment in that slot.
		if (obj == null || item == null)
			return;
		
		ItemRes itemRes = ResouceManager.instance.GetResItem(item.ResID);
		
		// The title format takes the item grade as an integer and the item name.
		sb.AppendFormat(Localization.Get("TooltipEquipmentItem"), (int)item.Grade, itemRes.ItemName);
		string Title = sb.ToString();
		sb.Length = 0;
		
		// Stat type ids are stored as strings and parsed to int for the status name. int.Parse
		// throws on non-numeric text.
		string strType = Utility.Game.GetStatusName(int.Parse(item.Stat1_Type));
		string strValue = item.GetValueText(0);
		
		int iLenth = strType.Length;
		
		sb.Append(strType);
		
		// Pads the stat name to 15 characters so the values line up. A 6-character name gets 9
		// spaces; names of 15 or more characters get none.
		for (int i = 0; i < 15 - iLenth; ++i)
		{
			sb.Append(" ");
		}
		
		sb.Append(strValue);
		sb.Append("\n");
		
		strType = Utility.Game.GetStatusName(int.Parse(item.Stat2_Type));
		strValue = item.GetValueText(1);
		
		sb.Append(strType);
		
		iLenth = strType.Length;
		
		for (int i = 0; i < 15 - iLenth; ++i)
		{
			sb.Append(" ");
		}
		
		sb.Append(strValue);
		
		string Body = sb.ToString();
		
		tempVec.y = obj.height/2;
		
		ToolTip.gameObject.transform.parent = obj.gameObject.transform;
		ToolTip.gameObject.transform.localPosition = tempVec;
		ToolTip.gameObject.transform.localRotation = Quaternion.identity;
		ToolTip.gameObject.transform.localScale = Vector3.one;
		ToolTip.ShowTooltip(Title, Body, 3.0f, 4.0f);
		// Emptied after building the body so the shared builder is clear for the next use.
		sb.Length = 0;
	}
	
	// 영혼 분해 완료
	private void Ack_HeroDivide(int iErrorCode)
	{
		// Error code 0 means success. The deck manager is reinitialized so its hero list reflects
		// the divided hero.
		if (iErrorCode == 0)
		{
			deckManager.Init();
			
			// Result 정보를 표시
			WebProtocol_HeroDivide Protocol = ( WebProtocol_HeroDivide ) Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroDivide));
			
			if (Protocol != null)
			{
				// 이제 빈 영혼이 아니라 진화하기 전 영웅들을 보여줌
				
				HeroInfo[] heroInfos = new HeroInfo[Protocol.gainedHeroUID.Length];
				// The gained UIDs from the response are resolved to owned heroes and shown in the
				// result popup.
				for (int i = 0; i < heroInfos.Length; ++i)
					heroInfos[i] = Singleton<AccountInfo>.instance.GetHero(Protocol.gainedHeroUID[i]);
				
				string msg2 = Localization.Get("HeroDivideSuccessTip");
				string title = Localization.Get("HeroDivideSuccess");
				Singleton_PrefabUI<PopupMessageBox_WithHero>.instance.MessageBox(MessageBoxType.MBT_Confirm, msg2, null, heroInfos, false, false, title, null, null, TextAlignment.Left, 0, "Sound_Ui_lobby_button_click", string.Empty);
			}
		}
		else
		{
			//Player Info Sync Error!!!
		}
	}
	
	// 영혼 분해
	private void ClickedMessageBox_Divide(bool bResult)
	{
		if (bResult)
		{	
			// The same callback handles both outcomes of the request.
			WebProtocol_HeroDivide Protocol = ( WebProtocol_HeroDivide ) Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroDivide));
			
			if (Protocol != null)
			{
				Protocol.heroUID = HeroInfo.UID;
				
				Protocol.Request(Ack_HeroDivide, Ack_HeroDivide);
			}
			// The hero window is closed right after the request is sent, without waiting for
			// Ack_HeroDivide.
			deckManager.CloseHeroWindow();
		}
	}
	
	// 옆 영웅 강화창 들어가 있지 않은지 체크
	private bool CheckHeroInDeckOrShared(string msgInDeck, string msgShared)
	{
		// 덱에 들어가있을 때
		if(Singleton<AccountInfo>.instance.IsExistHeroInDeck(HeroInfo.UID) > -1)
		{
			// Checked in order: any deck first, then the shared support hero. Returns true and
			// shows the given message when either blocks the action.
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, msgInDeck);
			return true;
		}
		// 지원영웅으로 등록되있을 경우
		if(Singleton<AccountInfo>.instance.Account.SharedHeroUID == HeroInfo.UID)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, msgShared);
			return true;
		}
		return false;
	}
	
	// 영혼 분해 체크
	public void OnClick_Divide()
	{
		// While the tutorial is running, the click goes to the tutorial deck manager found under
		// the object tagged "UICamera".
		if (PopupUI_Tutorial2.bStartingNow)
		{
			GameObject obj = GameObject.FindGameObjectWithTag("UICamera");
			DeckManager_Tut Manager_Tut = obj.transform.FindChild("DeckMgrUI").GetComponent<DeckManager_Tut>();
			Manager_Tut.OnClick_Divide();

			return;
		}
		// 2차 각성 일때는 분해 불가 메세지
		if (HeroInfo.Transcend >= 2f)
		{
			// Divide checks run in order: second transcend, deck or shared, grade below 2,
			// equipped items, inventory room. The first failing check shows its popup and stops.
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotifyCantDivideHero"));
			return;
		}

		// 영웅이 덱에 장착되어 있거나 지원영웅일때 메세지 출력
		if(CheckHeroInDeckOrShared(Localization.Get("NotifyCantDivideInParty"), Localization.Get("NotifyCantDivideShared")))
			return;

		// 1등급은 분해 불가
		if ((int)HeroInfo.Grade < 2)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotifyCantDivide1Grade"));
			return;
		}
		
		// 장비 붙어있는 영웅도 분해할 수 없음
		if (!string.IsNullOrEmpty(HeroInfo.WeaponID) ||
		    !string.IsNullOrEmpty(HeroInfo.ArmorID) ||
		    !string.IsNullOrEmpty(HeroInfo.AccessoryID))
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("DestroyTargetHaveItem"));
			return;
		}
		
		// Proceeds only when the hero count is at most the maximum minus 2. For example, with a
		// maximum of 50, 48 heroes pass and 49 are refused.
		if (Singleton<AccountInfo>.instance.heroes.Count > Singleton<AccountInfo>.instance.Account.MaxHeroInvenCount - 2)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorHeroFull"));
			return;
		}
		
		string msg = Localization.Get("NotifyReallyDivideHero");
		string title = Localization.Get("HeroDivide");
		string titleConfirm = Localization.Get("DivideConfirm");				
		HeroInfo[] heroInfo = new HeroInfo[] { HeroInfo };
		// Confirmation popup with the hero shown. A positive answer reaches
		// ClickedMessageBox_Divide, which sends the request.
		Singleton_PrefabUI<PopupMessageBox_WithHero>.instance.MessageBox(MessageBoxType.MBT_Both, msg, ClickedMessageBox_Divide, heroInfo, false, false, title, titleConfirm, null, TextAlignment.Center, 7016, "Sound_Ui_lobby_button_click", "Sound_Ui_lobby_hero_disassemble");		// 영웅 분해
	}
	
	// 영웅 판매 성공
	private void Ack_HeroSell(int iErrorCode)
	{
		// 왼쪽 HeroWindow를 닫아준다.
		deckManager.CloseHeroWindow();
		
		// Runs for any error code, since the same callback serves both outcomes: the window is
		// closed and the deck manager reinitialized.
		deckManager.Init();
	}
	
	// 영웅 판매
	private void ClickedMessageBox_Sell(bool bResult)
	{
		if (bResult == true)
		{
			WebProtocol_HeroSell Protocol = ( WebProtocol_HeroSell ) Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_HeroSell));
			
			if (Protocol != null)
			{
				Protocol.heroUID = HeroInfo.UID;
				
				// The window stays open here and is closed by Ack_HeroSell.
				Protocol.Request(Ack_HeroSell, Ack_HeroSell);
			}
			// 바뀌었지만 여기서 창을 닫지 않고 자외선에서 닫아줍니다
		}
		else
		{
		}
	}
	
	// 영웅 판매하기 윈도우
	public void OnClick_Sell()
	{
		// 2차 각성 일때는 판매 불가 메세지
		if (HeroInfo.Transcend >= 2f)
		{
			// Sell checks: second transcend, deck or shared, equipped items. The popup text then
			// depends on grade.
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotifyCantSellHero"));
			return;
		}
		
		// 영웅이 덱에 장착되어 있거나 지원영웅일때 메세지 출력
		if(CheckHeroInDeckOrShared(Localization.Get("NotifyCantSellInParty"), Localization.Get("NotifyCantSellShared")))
			return;

		if (!string.IsNullOrEmpty(HeroInfo.WeaponID) ||
		    !string.IsNullOrEmpty(HeroInfo.ArmorID) ||
		    !string.IsNullOrEmpty(HeroInfo.AccessoryID))
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("DestroyTargetHaveItem"));
			return;
		}

		string msg;
		string title;
		
		// Grades below 3 get a plain sell prompt. Higher grades get a warning title with the NGUI
		// color tag "[FF0000]".
		if (HeroInfo.Grade < 3f)
		{
			msg = Localization.Get("HeroSellUnder3Grade");
			title = Localization.Get("HeroSell");
		}
		else
		{
			msg = Localization.Get("HeroSellAbove3Grade");
			title = "[FF0000]" + Localization.Get("Warning");
		}

		string titleConfirm;

		// The price depends on grade, enchant and level. The message format takes grade as {0},
		// hero name as {1} and gold as {2}.
		int iGetGold = ResouceManager.instance.GetHeroPrice((int)HeroInfo.Grade, (int)HeroInfo.Enchant, (int)HeroInfo.Level);
		
		sb.AppendFormat(msg, 
		                (int)HeroInfo.Grade, 
						ResouceManager.instance.GetRes(HeroInfo.ResID).GetHeroName(HeroInfo.Transcend),
		                iGetGold);
		msg = sb.ToString();
		sb.Length = 0;
		
		titleConfirm = Localization.Get("SellConfirm");				
		HeroInfo[] heroInfo = new HeroInfo[] { HeroInfo };
		Singleton_PrefabUI<PopupMessageBox_WithHero>.instance.MessageBox(MessageBoxType.MBT_Both, msg, ClickedMessageBox_Sell, heroInfo, false, false, title, titleConfirm, null, TextAlignment.Left, 0, "sound_Ui_lobby_hero_sell", string.Empty);
		// Set after MessageBox, so the popup holds this hero as its selection.
		Singleton_PrefabUI<PopupMessageBox_WithHero>.instance.selectedHeroInfo = HeroInfo;
	}

	// 영웅 초월
	public void OnClick_Transcend()
	{
		// 2차 각성 일때는 초월 불가 메세지
		if (HeroInfo.Transcend >= 2f)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("HeroTranscend2ndState"));
			return;
		}
		
		// 영웅이 덱에 장착되어 있거나 지원영웅일때 메세지 출력
		if (Launch.LaunchConfig.ContentVersion <= 1.2999f)
		{
			if (CheckHeroInDeckOrShared(Localization.Get("NotifyCantTranscendInParty"), Localization.Get("NotifyCantTranscendShared")))
				return;
		}
		else
		{
			if (HeroInfo.Transcend >= 1f)
			{
				if (CheckHeroInDeckOrShared(Localization.Get("NotifyCantTranscend2ndInParty"), Localization.Get("NotifyCantTranscend2ndShared")))
					return;
			}
			else
			{
				if (CheckHeroInDeckOrShared(Localization.Get("NotifyCantTranscendInParty"), Localization.Get("NotifyCantTranscendShared")))
					return;
			}
		}		

		int iLevel = (int)HeroInfo.Level;
		int iEnchant = (int)HeroInfo.Enchant;

		// Old content allows a single transcend at level 30 or more and enchant 5 or more. Newer
		// content uses the same rule for the first transcend, while the second needs grade above 5
		// and enchant 8 or more.
		if (Launch.LaunchConfig.ContentVersion <= 1.2999f)
		{
			if (HeroInfo.Transcend > 0)
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("HeroTranscendState"));
				return;
			}
			
			// 초월 가능조건 체크
			if (iLevel < 30 || iEnchant < 5)
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotifyCanTranscendCondition"));
				return;
			}
		}
		else
		{
			if (HeroInfo.Transcend >= 1f)
			{
				if (HeroInfo.Grade <= 5f)
				{
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("HeroTranscendState"));
					return;
				}

				// 초월 가능조건 체크
				if (iLevel < 30 || iEnchant < 8)
				{
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotifyCanTranscend2ndCondition"));
					return;
				}
			}
			else
			{
				// 초월 가능조건 체크
				if (iLevel < 30 || iEnchant < 5)
				{
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotifyCanTranscendCondition"));
					return;
				}
			}
		}

		// 초월 시퀀스 들어간다

		// 초월단계 관련하여 고민한 결과 onclick까지는 이곳에서 처리하며
		// 초월과 확인창은 자외선에서 처리하도록 한다.
		GameObject.Find("MainLobbyController").SendMessage("OnClick_HeroTranscend", HeroInfo);

		// 왼쪽 HeroWindow를 닫아준다.
		CloseWindow();
	}
	
	// 영웅 합성
	public void OnClick_Combine()
	{
		// 2차 각성 일때는 합성 불가 메세지
		if (HeroInfo.Transcend >= 2f)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotifyCantCombineHero"));
			return;
		}

		// 영웅이 덱에 장착되어 있거나 지원영웅일때 메세지 출력
		if(CheckHeroInDeckOrShared(Localization.Get("NotifyCantCombineInParty"), Localization.Get("NotifyCantCombineShared")))
			return;

		// Combine needs level 30 or more, enchant 5 or more and grade 5 or less, checked after the
		// second-transcend and deck/shared checks.
		int iLevel = (int)HeroInfo.Level;
		int iEnchant = (int)HeroInfo.Enchant;

		// 강화 가능조건 체크
		if (iLevel < 30 || iEnchant < 5)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotifyCanCombineCondition"));
			return;
		}

		if ((int)HeroInfo.Grade > 5)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotifyCantCombine6Grade"));
			return;
		}		

		GameObject.Find("MainLobbyController").SendMessage("OnClick_HeroCombine", HeroInfo);
		// 왼쪽 HeroWindow를 닫아준다.
		CloseWindow();
	}
	
	// 영웅 강화
	public void OnClick_Enchant()
	{
		// Enchant caps by transcend state: 5 when not transcended, 8 after the first transcend, 5
		// again after the second. For example, Transcend 1 with Enchant 7 may still enchant.
		bool bMaxEnchant = false;
		if (HeroInfo.Transcend >= 2f)
		{
			if (HeroInfo.Enchant >= 5f)
				bMaxEnchant = true;
		}
		else if (HeroInfo.Transcend >= 1f)
		{
			if (HeroInfo.Enchant >= 8f)
				bMaxEnchant = true;
		}
		else
		{
			if (HeroInfo.Enchant >= 5f)
				bMaxEnchant = true;
		}

		if (bMaxEnchant)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NotifyCantEnchantMaxLevel"));
			return;
		}

		// The lobby controller handles the enchant screen. This window only forwards the hero and
		// closes.
		GameObject.Find("MainLobbyController").SendMessage("OnClick_HeroEnchant", HeroInfo);
		
		if (PopupUI_Tutorial.IsTutorial())
		{
			// During the tutorial, the deck manager's selected hero is cleared.
			deckManager.selectedHeroInfo = null;
		}

		// 왼쪽 HeroWindow를 닫아준다.
		CloseWindow();
	}

	
	// 영혼에 들어있는 영웅 부활 - 미구현
	public void OnClick_Resurrect()
	{

	}
	
	// 장비 장착 창으로 이동
	public void OnClick_EquipItem()
	{
		// Main 에서 Invoke한다.
		GameObject.Find("MainLobbyController").SendMessage("OnClickItemMng");
		// 왼쪽 HeroWindow를 닫아준다.
		CloseWindow();
	}
	
	// 경험치 변환
	public void OnClick_ChangeExp()
	{
		// Exp change is allowed only up to level 30 and before any transcend. Otherwise the click
		// does nothing, with no popup.
		if (heroInfo.Level > 30f || heroInfo.Transcend > 0f)
			return;
		
		GameObject.Find("MainLobbyController").SendMessage( "OnClick_HeroChangeExp" , heroInfo );
		
		// 왼쪽 HeroWindow를 닫아준다.
		CloseWindow();
	}
	
	// 툴팁
	public void OnClick_EquippedWeapon()
	{
		ShowItemTooltip(0);
	}
	
	public void OnClick_EquippedArmor()
	{
		ShowItemTooltip(1);
	}
	
	public void OnClick_EquippedAccessory()
	{
		ShowItemTooltip(2);
	}
	
	public void OnPress_Hero3DView()
	{
		// Press and release are forwarded so the 3D viewer can track a drag on the model.
		Hero3DViewer.instance.Pressed();
	}
	
	public void OnRelease_Hero3DView()
	{
		Hero3DViewer.instance.Released();
	}
	
	//윈도우 닫기
	public void OnClick_CloseWindow()
	{		
		// During the tutorial the window closes itself and asks the lobby to refresh. Otherwise
		// closing goes through the deck manager.
		if (PopupUI_Tutorial2.bStartingNow)
		{
			CloseWindow();
			GameObject.Find("MainLobbyController").SendMessage("RefreshCurrentUI");

			return;
		}

		if (deckManager != null)
			deckManager.CloseHeroWindow();
	}
	
	// 파티에서 탈퇴
	// 현재 슬롯에 뭔가가 빠진다.
	public void OnClick_LeftParty()
	{
		if (deckManager == null)
			return;
		
		// Without a hero, the button closes the window instead of leaving a party.
		if (heroInfo == null)
		{
			deckManager.CloseHeroWindow();
			return;
		}
		
		// false asks the deck manager to remove the hero from the current party only.
		deckManager.LeftParty(heroInfo.UID, false);
	}

	public void OnClick_ChangeFormation()
	{
		if (deckManager == null)
			return;
		
		deckManager.WaitForSelectFormation();
	}
	
	// 모든 파티에서 탈퇴
	// 내려간 슬롯에 Default Hero가 있다.
	public void OnClick_LeftAllParty()
	{
		if (deckManager == null)
			return;
		
		// The window is closed before the hero check, so it closes even when no hero is set.
		deckManager.CloseHeroWindow();
		
		if (heroInfo == null)
			return;
		
		// true asks the deck manager to remove the hero from every party.
		deckManager.LeftParty(heroInfo.UID, true);
	}
	
	// blocked buttons
	public void OnClickBlock(GameObject go)
	{
		// A local builder, separate from the static one used by the other methods.
		System.Text.StringBuilder sb = new System.Text.StringBuilder();

		int idx = 0;
		Transform objTr = null;

		// The tab index on the lock object picks which tutorial step and button the tooltip
		// describes. The values 0, 1, 2 and 4 match the SpLock suffixes.
		switch(go.GetComponent<UIButtonTabIndex>().TabIndex)
		{
			case 0:
				idx = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.HeroEvolution);
				objTr = BtCombine.transform;
				break;
			case 1:
				idx = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.HeroDivide);
				objTr = BtDivide.transform;
				break;
			case 2:
				idx = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.HeroTranscend);
				objTr = BtTranscend.transform;
				break;
			case 4:
				idx = PopupUI_Tutorial2.CheckOpen(PopupUI_Tutorial.eTutorialStep.HeroChangeExp);
				objTr = BtChangeExp.transform;
				break;
		}
		
		// The CheckOpen result minus 2 is split into groups of three to name the story stage. For
		// example, 7 becomes 5, shown as " 2-3", and 2 becomes 0, shown as " 1-1".
		idx -= 2;
		sb.Append( Localization.Get( "UITopInfoStoryTitle" ));
		sb.AppendFormat(" {0}-{1}", idx / 3 + 1, idx % 3 + 1);		// idx가 2이어야 인트로를 넘어간다.
		string str1 = sb.ToString();

		sb.Length = 0;
		// The stage text is wrapped in the localized "AfterComplete" format to become the tooltip
		// title.
		sb.AppendFormat(Localization.Get("AfterComplete"), str1);
		str1 = sb.ToString();
		sb.Length = 0;

		ToolTip.gameObject.transform.parent = objTr;
		// Placed 150 units left of the locked button, with rotation and scale reset to the
		// button's space.
		ToolTip.gameObject.transform.localPosition = new Vector3(-150f, 0, 0);
		ToolTip.gameObject.transform.localRotation = Quaternion.identity;
		ToolTip.gameObject.transform.localScale = Vector3.one;
		ToolTip.ShowTooltip(str1, Localization.Get("CanUse"), 3f, 4f);
	}

	/// <summary>
	/// The lobby controller handles the community screen. This window stays open.
	/// </summary>
	public void OnClickHeroCommuniy()
	{
		// Main 에서 Invoke한다.
		GameObject.Find("MainLobbyController").SendMessage("OnClickHeroCommunity");
	}
}
