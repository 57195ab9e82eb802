using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using eMarketingMomentType = AdFrescaInfo.eMarketingMomentType;

public class PopupUI_Tutorial : Singleton_PrefabUI<PopupUI_Tutorial>
{
	// 새롭게 튜토리얼 작업하면 여기에 추가해 주세요~!
	public enum eTutorialStep
	{
		Summon = -1,                // -1 새 계정 (기본 전투 전)
		BasicBattle ,               // 0
		JoinParty,                  // 1
		Battle,                     // 2
		HeroEnchant,                // 3
		Battle2,                    // 4
		JoinParty2,                 // 5
		ItemTake,                   // 6
		ItemEquipEnchant,           // 7
		Shop,                       // 8
		Completed,                  // 9
		HeroEvolution,              // 10
		ItemEvolution,              // 11
		HeroDivide,                 // 12
		InfiniteTower,              // 13
		HeroChangeExp,              // 14
		BattleHero,                 // 15
		TakeItem,                   // 16
		Weekly,                     // 17
		Champions,                  // 18
		ItemSmelt,                  // 19
		HeroTranscend,              // 20
		Antique,                    // 21
		MAX,
	}

	public enum eTutorialVersionStep
	{
		None ,
		Champions,
		Antique,
	}

	static public bool bStartTutorial = false;
	TutorialStep	CurrentTutorial;

	GameObject Blocker_EmptyBlock;

	GameObject Blocker_InBattle_Root;				// 메인 버튼, 셋팅버튼
	GameObject Blocker_InBattleExit;					// 나가기 버튼
	GameObject Blocker_InBattle_Skill_Root;			// 메인/서브 스킬버튼
	GameObject Blocker_InDeckMgr_Root;				// 캐릭터 장착 & 해제 버튼
	GameObject Blocker_InHeroEnchant_Root;			// 캐릭터 강화 전체
	GameObject Blocker_InLobby_Root;					// 로비 전체
	GameObject Blocker_InLobby_Hero_Root;			// 로비 캐릭터 전체
	GameObject Blocker_InStoryMode_Root;				// 스토리모드 팝업 전체
	GameObject Guide_Anchor_Bottom_Root;				// NPC물어봇 전체
	GameObject DragMove_Root;						// UITutorialDragMove
	GameObject Blocker_ReturnLobby;					// 로비복귀
	GameObject Blocker_InDeckMgr_Formation1;				// 편성 1번
	GameObject Blocker_InDeckMgr_HeroListTouch;			// 가타리나 터치하면 디테일 보이기
	GameObject Blocker_InDeckMgr_HeroWindow_Party;		// 영웅 창 장착 버튼
	GameObject Blocker_InLobby_StoryMode;				// 스토리 모드
	GameObject Blocker_InStoryMode_Enter;				// 스토리모드 입장 버튼
	GameObject Blocker_InStoryMode_Map01;				// 스토리 맵 1
	GameObject Blocker_InStoryMode_Map02;				// 스토리 맵 2
	GameObject Blocker_InStoryMode_Map03;				// 스토리 맵 3
	GameObject Blocker_InStoryMode_Friend;				// 스토리 모드 진입 UI에서 친구선택 버튼
	
	GameObject Blocker_InBattle_2nd;					// 가타리나 쓰러짐
	GameObject Blocker_InDeckMgr_HeroListTouch1;		// 캐릭터강화 체크박스 넣기
	GameObject Blocker_InDeckMgr_HeroWindow_Enchant;	// 캐릭터강화 버튼
	GameObject Blocker_InHeroEnchant_HeroListTouch;	// 캐릭터강화창에서 캐릭터 빨강으로 바꾸기
	GameObject Blocker_InHeroEnchant_EnchantButton;	// 강화 시작하기
	GameObject Blocker_InHeroEnchant_MessageBox;		// 강화 시작하겠냐 메시지항목
	GameObject Blocker_InHeroEnchant_Success;		// 강화 완료 팝업 틱!
	GameObject ConfirmBlock;							// 화면 막기

	GameObject Tooltip_Anchor_Bottom;
	UISprite Tooltip_Background;
	UILabel	Tooltip_Text;
	 
	GameObject Blocker_InShowTopInfo;				// 운영자 메시지 설명
	GameObject Blocker_InShowBottomInfo;				// 파워랭킹 설명
	GameObject Blocker_InStoryMode_Enter2;			// 시간 클릭하면 리필 설명
	GameObject Blocker_InBattle_3nd_1;				// 쿨타임이 다 차버렸다
	GameObject Blocker_InBattle_3nd_1_Ing;			// 스킬시전중.... 
	GameObject Blocker_InBattle_3nd_2;				// 발전기... 전기장판
	GameObject Blocker_InBattle_3nd_3;				// 봏은계약의 힘이 주어졌습니다
	GameObject Blocker_InShowBattleInfo;				// 계약 설명
	GameObject Blocker_InShowClassInfo;				// 크라라님 말풍선에서 적당한곳 누르기 
	GameObject Blocker_InDeckMgr_HeroListTouchThrow;	// 약자님 클릭하면 상세보기 보이기
	GameObject Blocker_InDeckMgr_FormationThrow;		// 포메이션1의 파훼하기 버튼
	GameObject Blocker_InLobby_MenuMessage;			// 메뉴 접기 버튼
	GameObject Blocker_InMessageBox;					// 메시지함 버튼
	GameObject Blocker_InTakeItem;					// 아이템 받기
	GameObject Blocker_InMessageBoxClose;			// 메시지함 닫기
	GameObject Blocker_InLobby_Item;					// 아이템 버튼
	GameObject Blocker_InLobby_ItemSelect;			// 아리엘의 촉수 검
	GameObject Blocker_InLobby_ItemSelect2;			// 아리엘의 촉수 검 2
	GameObject Blocker_InLobby_ItemEquip;			// 아이템 장착 버튼
	GameObject Blocker_InLobby_ItemSelectHero;		// 베놈 클릭
	GameObject Blocker_InStoryModeInfo;				// 스토리모드 종료 않습니까
	GameObject Blocker_Item_EnchantClick;			// 강화 버튼
	GameObject Blocker_Item_EnchantStart;			// 강화 시작!
	GameObject Blocker_Item_EnchantConfirm;			// 줄게 빛줄기
	GameObject Blocker_Item_EnchantResultConfirm;	// 결과 창
	GameObject Blocker_InLobby_Shop;					// 상점 버튼
	GameObject Blocker_ShopBuyTouch;					// 상점 물품 구매
	GameObject Blocker_ShopPopupClose;				// 상점 물품 보관함
	GameObject Blocker_ShopMessageConfirm;			// 결제 않합니까
	GameObject Blocker_InStoryMode_Enter3;


	/// <summary>
	/// 튜토리얼 스크립트를 입력하는 부분 획기적으로 개선했지만.. 아... 이 구리구리함.
	/// </summary>
	Queue<TutorialStep> TutorialSteps = new Queue<TutorialStep>();

	static public bool	IsTutorial() 
	{
		if(!bStartTutorial && (int)Singleton<AccountInfo>.instance.Account.tutorialStep >= (int)eTutorialStep.Completed)
			return false;
		return true;
	}

	static public void SetGameController(GameController InGC) { TutorialStep.GC = InGC; }
	static public void SetPlayerController(PlayerController InPC) { TutorialStep.PC = InPC; }

	public void ShowIndicator(bool bShow)
	{
		if(CurrentTutorial != null)
			CurrentTutorial.ShowIndicator(bShow);
	}

	public void ProcessStep()
	{
		OpenWindow();

		// 화면 진행중인 창
		if(CurrentTutorial != null)
		{ 
			if(CurrentTutorial.NpcMessages.Count > 0)
			{
				CurrentTutorial.Active();
				return;
			}
			else
			{
				CurrentTutorial.DeActive();
				CurrentTutorial = null;
			}
		}

		// 창 다돌았으면 새롭게 창 올여주세요
		if(TutorialSteps.Count > 0)
		{
			CurrentTutorial = TutorialSteps.Dequeue();
			CurrentTutorial.Active();
			if (TutorialSteps.Count <= 0)
			{
				CurrentTutorial.DeActive();
				bStartTutorial = false;
				Singleton<AdFrescaHandler>.instance.LoadMarketingMoment(AdFrescaInfo.eMarketingMomentType.DetailView);
				NGUITools.Destroy(gameObject);
			}
		}
	}

	void SetTutorialStep()
	{
		int existIndex = 0;
		foreach (var step in TutorialSteps.ToArray())
		{
			if (step.StepNum >= (int)Singleton<AccountInfo>.instance.Account.tutorialStep)
				break;
			existIndex += 1;
		}

		for (int i = 0; i < existIndex; i++)
		{
			TutorialSteps.Dequeue();
		}
	}

	public override void Init()
	{
		#region 검증 코드
		Blocker_InBattle_Root				= transform.FindChild("Panel/Blocker_InBattle").gameObject;    					
		Blocker_InBattleExit				= transform.FindChild("Panel/Blocker_InBattleExit").gameObject;				   			
		Blocker_InBattle_Skill_Root			= transform.FindChild("Panel/Blocker_InBattle_Skill").gameObject;			    		
		Blocker_InDeckMgr_Root				= transform.FindChild("Panel/Blocker_InDeckMgr").gameObject;					
		Blocker_InHeroEnchant_Root			= transform.FindChild("Panel/Blocker_InHeroEnchant").gameObject;			    		
		Blocker_InLobby_Root				= transform.FindChild("Panel/Blocker_InLobby").gameObject;					
		Blocker_InLobby_Hero_Root			= transform.FindChild("Panel/Blocker_InLobby_Hero").gameObject;			    		
		Blocker_InStoryMode_Root			= transform.FindChild("Panel/Blocker_InStoryMode").gameObject;				    		
		Guide_Anchor_Bottom_Root			= transform.FindChild("Panel/Guide_Anchor_Bottom").gameObject;				    		
		DragMove_Root						= transform.FindChild("Panel/DragMove").gameObject;									
		Blocker_EmptyBlock					= transform.FindChild("Panel/Blocker_EmptyBlock").gameObject;						
		Blocker_ReturnLobby					= transform.FindChild("Panel/Blocker_ReturnLobby").gameObject;	
		Blocker_InDeckMgr_Formation1		= transform.FindChild("Panel/Blocker_InDeckMgr_Formation1").gameObject;			
		Blocker_InDeckMgr_HeroListTouch		= transform.FindChild("Panel/Blocker_InDeckMgr_HeroListTouch").gameObject;		
		Blocker_InDeckMgr_HeroWindow_Party	= transform.FindChild("Panel/Blocker_InDeckMgr_HeroWindow_Party").gameObject;	
		Blocker_InLobby_StoryMode			= transform.FindChild("Panel/Blocker_InLobby_StoryMode").gameObject;			
		Blocker_InStoryMode_Map01			= transform.FindChild("Panel/Blocker_InStoryMode_Map01").gameObject;			
		Blocker_InStoryMode_Map02			= transform.FindChild("Panel/Blocker_InStoryMode_Map02").gameObject;			
		Blocker_InStoryMode_Map03			= transform.FindChild("Panel/Blocker_InStoryMode_Map03").gameObject;
        Blocker_InStoryMode_Enter = transform.FindChild("Panel/Blocker_InStoryMode_Enter").gameObject;
        Blocker_InStoryMode_Friend = transform.FindChild("Panel/Blocker_InStoryMode_Friend").gameObject;
        Blocker_InBattle_2nd				= transform.FindChild("Panel/Blocker_InBattle_2nd").gameObject;					
		Blocker_InDeckMgr_HeroListTouch1	= transform.FindChild("Panel/Blocker_InDeckMgr_HeroListTouch1").gameObject;		
		Blocker_InDeckMgr_HeroWindow_Enchant= transform.FindChild("Panel/Blocker_InDeckMgr_HeroWindow_Enchant").gameObject;	
		Blocker_InHeroEnchant_HeroListTouch	= transform.FindChild("Panel/Blocker_InHeroEnchant_HeroListTouch").gameObject;	
		Blocker_InHeroEnchant_EnchantButton	= transform.FindChild("Panel/Blocker_InHeroEnchant_EnchantButton").gameObject;	
		Blocker_InHeroEnchant_MessageBox	= transform.FindChild("Panel/Blocker_InHeroEnchant_MessageBox").gameObject;		
		Blocker_InHeroEnchant_Success		= transform.FindChild("Panel/Blocker_InHeroEnchant_Success").gameObject;			
		Blocker_InShowTopInfo				= transform.FindChild("Panel/Blocker_InShowTopInfo").gameObject;					
			   Blocker_InShowTopInfo.SetActive(false);

		Blocker_InShowBottomInfo			= transform.FindChild("Panel/Blocker_InShowBottomInfo").gameObject;				
			   Blocker_InShowBottomInfo.SetActive(false);

		Blocker_InStoryMode_Enter2			= transform.FindChild("Panel/Blocker_InStoryMode_Enter2").gameObject;				
			   Blocker_InStoryMode_Enter2.SetActive(false);

		Blocker_InBattle_3nd_1				= transform.FindChild("Panel/Blocker_InBattle_3nd_1").gameObject;					
			   Blocker_InBattle_3nd_1.SetActive(false);

		Blocker_InBattle_3nd_1_Ing			= transform.FindChild("Panel/Blocker_InBattle_3nd_1_Ing").gameObject;				
			   Blocker_InBattle_3nd_1_Ing.SetActive(false);

		Blocker_InBattle_3nd_2				= transform.FindChild("Panel/Blocker_InBattle_3nd_2").gameObject;				
			   Blocker_InBattle_3nd_2.SetActive(false);

		Blocker_InBattle_3nd_3				= transform.FindChild("Panel/Blocker_InBattle_3nd_3").gameObject;				
			   Blocker_InBattle_3nd_3.SetActive(false);
		
		Blocker_InShowBattleInfo			= transform.FindChild("Panel/Blocker_InShowBattleInfo").gameObject;				
			   Blocker_InShowBattleInfo.SetActive(false);
		
		Blocker_InShowClassInfo				= transform.FindChild("Panel/Blocker_InShowClassInfo").gameObject;				
			   Blocker_InShowClassInfo.SetActive(false);
		
		Blocker_InDeckMgr_HeroListTouchThrow= transform.FindChild("Panel/Blocker_InDeckMgr_HeroListTouchThrow").gameObject;	
			   Blocker_InDeckMgr_HeroListTouchThrow.SetActive(false);

		Blocker_InDeckMgr_FormationThrow	= transform.FindChild("Panel/Blocker_InDeckMgr_FormationThrow").gameObject;		
			   Blocker_InDeckMgr_FormationThrow.SetActive(false);

		Blocker_InLobby_MenuMessage			= transform.FindChild("Panel/Blocker_InLobby_MenuMessage").gameObject;			
			   Blocker_InLobby_MenuMessage.SetActive(false);

		Blocker_InMessageBox				= transform.FindChild("Panel/Blocker_InMessageBox").gameObject;					
			   Blocker_InMessageBox.SetActive(false);

		Blocker_InMessageBoxClose			= transform.FindChild("Panel/Blocker_InMessageBoxClose").gameObject;			
			   Blocker_InMessageBoxClose.SetActive(false);

		Blocker_InTakeItem					= transform.FindChild("Panel/Blocker_InTakeItem").gameObject;					
			   Blocker_InTakeItem.SetActive(false);

		Blocker_InLobby_Item				= transform.FindChild("Panel/Blocker_InLobby_Item").gameObject;					
			   Blocker_InLobby_Item.SetActive(false);

		Blocker_InLobby_ItemSelect			= transform.FindChild("Panel/Blocker_InLobby_ItemSelect").gameObject;			
			   Blocker_InLobby_ItemSelect.SetActive(false);

		Blocker_InLobby_ItemSelect2			= transform.FindChild("Panel/Blocker_InLobby_ItemSelect2").gameObject;			
			   Blocker_InLobby_ItemSelect2.SetActive(false);

		Blocker_InLobby_ItemEquip			= transform.FindChild("Panel/Blocker_InLobby_ItemEquip").gameObject;			
			   Blocker_InLobby_ItemEquip.SetActive(false);

		Blocker_InLobby_ItemSelectHero		= transform.FindChild("Panel/Blocker_InLobby_ItemSelectHero").gameObject;		
			   Blocker_InLobby_ItemSelectHero.SetActive(false);

		Blocker_InStoryModeInfo				= transform.FindChild("Panel/Blocker_InStoryModeInfo").gameObject;				
			   Blocker_InStoryModeInfo.SetActive(false);

		Blocker_Item_EnchantClick			= transform.FindChild("Panel/Blocker_Item_EnchantClick").gameObject;			
			   Blocker_Item_EnchantClick.SetActive(false);

		Blocker_Item_EnchantStart			= transform.FindChild("Panel/Blocker_Item_EnchantStart").gameObject;			
			   Blocker_Item_EnchantStart.SetActive(false);

		Blocker_Item_EnchantConfirm			= transform.FindChild("Panel/Blocker_Item_EnchantConfirm").gameObject;			
			   Blocker_Item_EnchantConfirm.SetActive(false);

		Blocker_Item_EnchantResultConfirm	= transform.FindChild("Panel/Blocker_Item_EnchantResultConfirm").gameObject;	
			   Blocker_Item_EnchantResultConfirm.SetActive(false);

		Blocker_InLobby_Shop				= transform.FindChild("Panel/Blocker_InLobby_Shop").gameObject;					
			   Blocker_InLobby_Shop.SetActive(false);

		Blocker_ShopBuyTouch				= transform.FindChild("Panel/Blocker_ShopBuyTouch").gameObject;					
			   Blocker_ShopBuyTouch.SetActive(false);

		Blocker_ShopPopupClose				= transform.FindChild("Panel/Blocker_ShopPopupClose").gameObject;				
			   Blocker_ShopPopupClose.SetActive(false);

		Blocker_ShopMessageConfirm			= transform.FindChild("Panel/Blocker_ShopMessageConfirm").gameObject;			
			   Blocker_ShopMessageConfirm.SetActive(false);

        Blocker_InStoryMode_Enter3 = transform.FindChild("Panel/Blocker_InStoryMode_Enter3").gameObject;
        Blocker_InStoryMode_Enter3.SetActive(false);

		// 컨펌 BLOCK
		ConfirmBlock = base.gameObject.transform.FindChild("Panel/ConfirmBlock").gameObject;
		ConfirmBlock.SetActive(false);
		
		// 팁매니져
		Tooltip_Anchor_Bottom = base.gameObject.transform.FindChild("Panel/Tooltip_Anchor_Bottom").gameObject;
		Tooltip_Background = Tooltip_Anchor_Bottom.transform.FindChild("Panel/Tooltip/Background").gameObject.GetComponent<UISprite>();
		Tooltip_Text = Tooltip_Anchor_Bottom.transform.FindChild("Panel/Tooltip/Label").gameObject.GetComponent<UILabel>();


		UIButtonMessage[] AllButtons = base.gameObject.GetComponentsInChildren<UIButtonMessage>();
		foreach(UIButtonMessage Button in AllButtons)
		{
			Button.target = base.gameObject;
		}
		#endregion

		#region 다들어가 있습니다.


		Blocker_InBattle_Root			.SetActive(false);
		Blocker_InBattleExit			.SetActive(false);
		Blocker_InBattle_Skill_Root		.SetActive(false);
		Blocker_InDeckMgr_Root			.SetActive(false);
		Blocker_InHeroEnchant_Root		.SetActive(false);
		Blocker_InLobby_Root			.SetActive(false);
		Blocker_InLobby_Hero_Root		.SetActive(false);
		Blocker_InStoryMode_Root		.SetActive(false);

		Guide_Anchor_Bottom_Root		.SetActive(false);
		DragMove_Root					.SetActive(false);
		Blocker_ReturnLobby				.SetActive(false);
		Blocker_InDeckMgr_Formation1	.SetActive(false);
		Blocker_InDeckMgr_HeroListTouch	.SetActive(false);
		Blocker_InDeckMgr_HeroWindow_Party.SetActive(false);
		Blocker_InLobby_StoryMode		.SetActive(false);
        Blocker_InStoryMode_Map01 .SetActive(false);
        Blocker_InStoryMode_Map02		.SetActive(false);
        Blocker_InStoryMode_Map03		.SetActive(false);
        Blocker_InStoryMode_Enter .SetActive(false);
        Blocker_InStoryMode_Friend .SetActive(false);
        Blocker_InBattle_2nd			.SetActive(false);

		Blocker_InDeckMgr_HeroListTouch1.SetActive(false);

		Blocker_InDeckMgr_HeroWindow_Enchant.SetActive(false);
		Blocker_InHeroEnchant_HeroListTouch	.SetActive(false);
		Blocker_InHeroEnchant_EnchantButton	.SetActive(false);
		Blocker_InHeroEnchant_MessageBox	.SetActive(false);
		Blocker_InHeroEnchant_Success		.SetActive(false);

		
		Tooltip_Anchor_Bottom				.SetActive(false);

		TutorialStep.Tooltip_Background = Tooltip_Background;
		TutorialStep.Tooltip_Text = Tooltip_Text;

		TutorialStep.Label_Guide	= Guide_Anchor_Bottom_Root.transform.FindChild("Panel_Guide/Label_GuideText").GetComponent<UILabel>();
		TutorialStep.SpLeftIcon		= Guide_Anchor_Bottom_Root.transform.FindChild("Panel_Guide/IconLeft").GetComponent<UISprite>();
		TutorialStep.SpRightIcon	= Guide_Anchor_Bottom_Root.transform.FindChild("Panel_Guide/IconRight").GetComponent<UISprite>();
		TutorialStep.LbNPCName		= Guide_Anchor_Bottom_Root.transform.FindChild("Panel_Guide/Label_GuideName").GetComponent<UILabel>();

		bStartTutorial = true;


		InitSteps();
		SetTutorialStep();


		if(base.gameObject.activeSelf == false)
			base.gameObject.SetActive(true);


		StartCoroutine(Tick());
		#endregion
	}

	public override void PressBackKey()
	{
	}

	public void InitSteps()
	{
		#region 전투 기본 처리
		TutorialStep NewStep = new TutorialStep((int)eTutorialStep.BasicBattle); // 조이 등장
		NewStep.ActiveGameObject.Add(Blocker_InBattle_Root);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		TutorialStep_FirstBattle NewStep2 = new TutorialStep_FirstBattle((int)eTutorialStep.BasicBattle);
		NewStep2.ActiveGameObject.Add(Blocker_InBattle_Root);
		NewStep2.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep2);

		NewStep = new TutorialStep((int)eTutorialStep.BasicBattle);
		NewStep.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
		NewStep.MakeNpcMessage(12205, true, "TutorialMessage1", false);
		NewStep.MakeNpcMessage(11706, false, "TutorialMessage1_2", false);
		NewStep.MakeNpcMessage(11706, false, "TutorialMessage1_3", false);
		NewStep.NeedStopTime = true;
		TutorialSteps.Enqueue(NewStep);

		TutorialStep_DragMove NewStep3 = new TutorialStep_DragMove((int)eTutorialStep.BasicBattle);
		NewStep3.ActiveGameObject.Add(Blocker_InBattle_Root);
		NewStep3.ActiveGameObject.Add(DragMove_Root);
		NewStep3.ActiveGameObject.Add(Tooltip_Anchor_Bottom);
		NewStep3.Indicator_Root = DragMove_Root;
		NewStep3.LocalizeText_Tooltip = "TutorialMessage2";
		NewStep3.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep3);

		TutorialStep_TouchMove NewStep11 = new TutorialStep_TouchMove((int)eTutorialStep.BasicBattle);
		NewStep11.ActiveGameObject.Add(Blocker_InBattle_Root);
		NewStep11.ActiveGameObject.Add(DragMove_Root);
		NewStep11.ActiveGameObject.Add(Tooltip_Anchor_Bottom);
		NewStep11.Indicator_Root = DragMove_Root;
		NewStep11.LocalizeText_Tooltip = "TutorialMessage3";
		NewStep11.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep11);

		NewStep = new TutorialStep((int)eTutorialStep.BasicBattle);
		NewStep.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
		NewStep.MakeNpcMessage(12205, true, "TutorialMessage4");
		NewStep.MakeNpcMessage(11706, false, "TutorialMessage4_2");
		NewStep.MakeNpcMessage(12403, false, "TutorialMessage4_3");
		NewStep.MakeNpcMessage(12205, true, "TutorialMessage4_4");
		NewStep.NeedStopTime = true;
		TutorialSteps.Enqueue(NewStep);

		TutorialStep_DragTargetAttack NewStep4 = new TutorialStep_DragTargetAttack((int)eTutorialStep.BasicBattle);
		NewStep4.ActiveGameObject.Add(Blocker_InBattle_Root);
		NewStep4.ActiveGameObject.Add(Tooltip_Anchor_Bottom);
		NewStep4.Indicator_Root = DragMove_Root;
		NewStep4.LocalizeText_Tooltip = "TutorialMessage5";
		NewStep4.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep4);

		TutorialStep_TouchTargetAttack NewStep14 = new TutorialStep_TouchTargetAttack((int)eTutorialStep.BasicBattle);
		NewStep14.ActiveGameObject.Add(Blocker_InBattle_Root);
		NewStep14.ActiveGameObject.Add(Tooltip_Anchor_Bottom);
		NewStep14.Indicator_Root = DragMove_Root;
		NewStep14.LocalizeText_Tooltip = "TutorialMessage6";
		NewStep14.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep14);

		NewStep = new TutorialStep((int)eTutorialStep.BasicBattle);
		NewStep.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
		NewStep.MakeNpcMessage(12403, false, "TutorialMessage7");
		NewStep.MakeNpcMessage(12205, true, "TutorialMessage7_2");
		NewStep.MakeNpcMessage(12205, true, "TutorialMessage7_3");
		NewStep.MakeNpcMessage(11706, false, "TutorialMessage7_4");
		NewStep.NeedStopTime = true;
		TutorialSteps.Enqueue(NewStep);

		TutorialStep_TouchHealer NewStep12 = new TutorialStep_TouchHealer((int)eTutorialStep.BasicBattle);
		NewStep12.ActiveGameObject.Add(Blocker_InBattle_Root);
		NewStep12.ActiveGameObject.Add(Tooltip_Anchor_Bottom);
		NewStep12.Indicator_Root = DragMove_Root;
		NewStep12.LocalizeText_Tooltip = "TutorialMessage8";
		NewStep12.NeedStopTime = true;
		TutorialSteps.Enqueue(NewStep12);


		TutorialStep_DragTargetHeal NewStep13 = new TutorialStep_DragTargetHeal((int)eTutorialStep.BasicBattle);
		NewStep13.ActiveGameObject.Add(Blocker_InBattle_Root);
		NewStep13.ActiveGameObject.Add(Tooltip_Anchor_Bottom);
		NewStep13.Indicator_Root = DragMove_Root;
		NewStep13.LocalizeText_Tooltip = "TutorialMessage9";
		NewStep13.NeedStopTime = true;
		TutorialSteps.Enqueue(NewStep13);

		NewStep = new TutorialStep((int)eTutorialStep.BasicBattle);
		NewStep.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
		NewStep.MakeNpcMessage(12205, true, "TutorialMessage10");
		NewStep.MakeNpcMessage(11706, false, "TutorialMessage10_2");
		NewStep.NeedStopTime = true;
		TutorialSteps.Enqueue(NewStep);

		TutorialStep_DragSelfHeal NewStep15 = new TutorialStep_DragSelfHeal((int)eTutorialStep.BasicBattle);
		NewStep15.ActiveGameObject.Add(Blocker_InBattle_Root);
		NewStep15.ActiveGameObject.Add(Tooltip_Anchor_Bottom);
		NewStep15.Indicator_Root = DragMove_Root;
		NewStep15.LocalizeText_Tooltip = "TutorialMessage11";
		NewStep15.NeedStopTime = true;
		TutorialSteps.Enqueue(NewStep15);

		NewStep = new TutorialStep((int)eTutorialStep.BasicBattle);
		NewStep.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
		NewStep.MakeNpcMessage(12205, true, "TutorialMessage12");
		NewStep.NeedStopTime = true;
		TutorialSteps.Enqueue(NewStep);

		TutorialStep_SpawnEnemyForSkill NewStep16 = new TutorialStep_SpawnEnemyForSkill((int)eTutorialStep.BasicBattle);
		NewStep16.ActiveGameObject.Add(Blocker_InBattle_Root);
		NewStep16.Indicator_Root = DragMove_Root;
		NewStep16.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep16);

		// 스킬 사용
		TutorialStep_UseSkill NewStep5 = new TutorialStep_UseSkill((int)eTutorialStep.BasicBattle);
		NewStep5.ActiveGameObject.Add(Blocker_InBattle_Skill_Root);
		NewStep5.ActiveGameObject.Add(Tooltip_Anchor_Bottom);
		NewStep5.LocalizeText_Tooltip = "TutorialMessage13";
		NewStep5.NeedStopTime = true;
		TutorialSteps.Enqueue(NewStep5);

		// 라라님 죽으면 결과화면 나오는 시간까지 대기
		NewStep = new TutorialStep((int)eTutorialStep.BasicBattle);
		NewStep.ActiveGameObject.Add(Blocker_InBattle_Root);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.BasicBattle);
		NewStep.ActiveGameObject.Add(Blocker_InBattleExit);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.BasicBattle);
		NewStep.ActiveGameObject.Add(Blocker_InBattle_Root);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);
		#endregion

		#region 편성하기
		NewStep = new TutorialStep((int)eTutorialStep.JoinParty); // 편성해볼까? 이미 들어가 있는 상태
		NewStep.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
		NewStep.MakeNpcMessage(12205, true, "TutorialMessage14");
		NewStep.MakeNpcMessage(11103, false, "TutorialMessage14_2");// 오..
		NewStep.MakeNpcMessage(11706, false, "TutorialMessage14_3");// 악마대장 15세.. 마법소녀 20세...
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.JoinParty); // 캐릭터 클릭하면 디테일 보일 수 있게
		NewStep.ActiveGameObject.Add(Blocker_InLobby_Hero_Root);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.JoinParty);// 편성 진입 버튼
		NewStep.ActiveGameObject.Add(Blocker_InLobby_Root);
		NewStep.ActiveGameObject.Add(Blocker_InDeckMgr_Root);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.JoinParty);// 악마대장 클릭하면 디테일 보일 수 있게
		NewStep.ActiveGameObject.Add(Blocker_InDeckMgr_HeroListTouch);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.JoinParty);// 악마대장 장착 버튼
		NewStep.ActiveGameObject.Add(Blocker_InDeckMgr_HeroWindow_Party);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.JoinParty);
		NewStep.ActiveGameObject.Add(Blocker_InDeckMgr_Formation1);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.JoinParty);// 슬롯에 장착됨
		NewStep.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
		NewStep.MakeNpcMessage(11103, false, "TutorialMessage15");// 개... 개인정보보보ㅗㄱ
		NewStep.MakeNpcMessage(11706, false, "TutorialMessage15_2");
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.JoinParty); // 로비 복귀 버튼이 되라!
		NewStep.ActiveGameObject.Add(Blocker_ReturnLobby);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.JoinParty); // 로비 복귀 버튼이 되라!
		NewStep.ActiveGameObject.Add(Blocker_ReturnLobby);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		#endregion
		#region 보석광산
		if(Application.loadedLevel == (int)e_SceneType.Lobby)
        {
			// 보석광산입니다
			NewStep = new TutorialStep((int)eTutorialStep.Battle);
			NewStep.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
			NewStep.MakeNpcMessage(12205, true, "TutorialMessage16");
			NewStep.MakeNpcMessage(11706, false, "TutorialMessage16_2");
			NewStep.NeedStopTime = false;
			TutorialSteps.Enqueue(NewStep);

			NewStep = new TutorialStep((int)eTutorialStep.Battle);// 보석광산 클릭버튼 활성화!
			NewStep.ActiveGameObject.Add(Blocker_InLobby_StoryMode);
			NewStep.NeedStopTime = false;
			TutorialSteps.Enqueue(NewStep);

			NewStep = new TutorialStep((int)eTutorialStep.Battle);
			NewStep.ActiveGameObject.Add(Blocker_InLobby_StoryMode);
			NewStep.ActiveGameObject.Add(Blocker_InStoryMode_Root);
			NewStep.NeedStopTime = false;
			TutorialSteps.Enqueue(NewStep);

			NewStep = new TutorialStep((int)eTutorialStep.Battle);// 보석광산 1단지 클릭해
			NewStep.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
			NewStep.MakeNpcMessage(12205, true, "TutorialMessage17");
			NewStep.MakeNpcMessage(11706, false, "TutorialMessage17_2");
			NewStep.NeedStopTime = false;
			TutorialSteps.Enqueue(NewStep);

			NewStep = new TutorialStep((int)eTutorialStep.Battle);// 1단지 거리 클릭 활성화!
			NewStep.ActiveGameObject.Add(Blocker_InStoryMode_Map01);
			NewStep.NeedStopTime = false;
			TutorialSteps.Enqueue(NewStep);

			NewStep = new TutorialStep((int)eTutorialStep.Battle);// 1단지 진입버튼 클릭 활성화! 누르면?
			NewStep.ActiveGameObject.Add(Blocker_InStoryMode_Friend);
			NewStep.NeedStopTime = false;
			TutorialSteps.Enqueue(NewStep);
		}

		NewStep = new TutorialStep((int)eTutorialStep.Battle);// inBattle 전투
		NewStep.ActiveGameObject.Add(Blocker_InBattle_2nd);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.Battle);// 몹이 라라님 공격하고 있으니 문무을 파괴해보자
		NewStep.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
		NewStep.MakeNpcMessage(11103, false, "TutorialMessage18");
		NewStep.MakeNpcMessage(11706, false, "TutorialMessage18_2");
		NewStep.NeedStopTime = true;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.Battle);// inBattle 전투
		NewStep.ActiveGameObject.Add(Blocker_InBattle_2nd);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.Battle);// 라라님 죽으면 결과화면 나오는 시간까지 대기
		NewStep.ActiveGameObject.Add(Blocker_InBattleExit);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.Battle);// 1스테이지 클리어 되면 다시 클릭이 되라!
		NewStep.ActiveGameObject.Add(Blocker_InBattle_Root);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);
		#endregion

		#region 강화하기
		if(Application.loadedLevel == (int)e_SceneType.Lobby)
		{
			if(ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.BattleMode)
			{
				NewStep = new TutorialStep((int)eTutorialStep.HeroEnchant);
				NewStep.ActiveGameObject.Add(Blocker_ReturnLobby);
				NewStep.NeedStopTime = false;
				for(int i = 0; i < 2; ++i) {
					TutorialSteps.Enqueue(NewStep);
				}
			}
		}

		NewStep = new TutorialStep((int)eTutorialStep.HeroEnchant); // 편성해볼까? 이미 들어가 있는 상태
		NewStep.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
		NewStep.MakeNpcMessage(12205, true, "TutorialMessage19");
		NewStep.MakeNpcMessage(11706, false, "TutorialMessage19_2");
		NewStep.MakeNpcMessage(11103, false, "TutorialMessage19_3");
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.HeroEnchant);// 캐릭터 클릭활성화
		NewStep.ActiveGameObject.Add(Blocker_InLobby_Hero_Root);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.HeroEnchant);// 편성 버튼 진입 가능!
		NewStep.ActiveGameObject.Add(Blocker_InLobby_Root);
		NewStep.ActiveGameObject.Add(Blocker_InDeckMgr_Root);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.HeroEnchant);// 디테일 보일 수 있게 ㅋ
		NewStep.ActiveGameObject.Add(Blocker_InDeckMgr_HeroListTouch1);
		NewStep.ActiveGameObject.Add(Tooltip_Anchor_Bottom);
		NewStep.LocalizeText_Tooltip = "TutorialMessage20";
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.HeroEnchant);// 캐릭터 강화 버튼
		NewStep.ActiveGameObject.Add(Blocker_InDeckMgr_HeroWindow_Enchant);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.HeroEnchant);// 캐릭터 강화 버튼
		NewStep.ActiveGameObject.Add(Blocker_InDeckMgr_HeroWindow_Enchant);
		NewStep.ActiveGameObject.Add(Blocker_InHeroEnchant_Root);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.HeroEnchant);// 편성해볼까? 이미 들어가 있는 상태
		NewStep.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
		NewStep.MakeNpcMessage(12205, true, "TutorialMessage21");
		NewStep.MakeNpcMessage(11706, false, "TutorialMessage21_2");
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.HeroEnchant);// 캐릭터 클릭지점
		NewStep.ActiveGameObject.Add(Blocker_InHeroEnchant_HeroListTouch);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.HeroEnchant);// 강화 시작 버튼 활성화
		NewStep.ActiveGameObject.Add(Blocker_InHeroEnchant_EnchantButton);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.HeroEnchant);// 강화 클릭 했을 때 뜨는 메시지에서 클릭 버튼 활성화
		NewStep.ActiveGameObject.Add(Blocker_InHeroEnchant_MessageBox);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.HeroEnchant);
		NewStep.ActiveGameObject.Add(Blocker_InHeroEnchant_Success);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.HeroEnchant);// 로비 복귀 버튼이 되라!
		NewStep.ActiveGameObject.Add(Blocker_ReturnLobby);
		NewStep.NeedStopTime = false;
		for(int i = 0; i < 4; ++i)
		{
			TutorialSteps.Enqueue(NewStep);
		}	
		#endregion
		#region 업적, 메뉴
		if(Application.loadedLevel == (int)e_SceneType.Lobby)
		{
			NewStep = new TutorialStep((int)eTutorialStep.Battle2);// 이제 알려줄 사항은 끝! 강화도 알려줬고, 몹도 쓰러뜨렸으니
			NewStep.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
			NewStep.MakeNpcMessage(12205, true, "TutorialMessage22");
			NewStep.MakeNpcMessage(11706, false, "TutorialMessage22_2");
			NewStep.NeedStopTime = false;
			TutorialSteps.Enqueue(NewStep);

			NewStep = new TutorialStep((int)eTutorialStep.Battle2);// 툴팁 설명포인트 1
			NewStep.ActiveGameObject.Add(Blocker_InShowTopInfo);
			NewStep.NeedStopTime = false;
			TutorialSteps.Enqueue(NewStep);

			NewStep = new TutorialStep((int)eTutorialStep.Battle2);// 툴팁 설명포인트 2
			NewStep.ActiveGameObject.Add(Blocker_InShowBottomInfo);
			NewStep.NeedStopTime = false;
			TutorialSteps.Enqueue(NewStep);

			NewStep = new TutorialStep((int)eTutorialStep.Battle2); // 편성해볼까? 이미 들어가 있는 상태
			NewStep.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
			NewStep.MakeNpcMessage(12205, true, "TutorialMessage23");
			NewStep.NeedStopTime = false;
			TutorialSteps.Enqueue(NewStep);

			NewStep = new TutorialStep((int)eTutorialStep.Battle2);// 보석광산 클릭버튼 활성화!
			NewStep.ActiveGameObject.Add(Blocker_InLobby_StoryMode);
			NewStep.NeedStopTime = false;
			TutorialSteps.Enqueue(NewStep);

			NewStep = new TutorialStep((int)eTutorialStep.Battle2);// 이 클릭은 업적 때문에 설명하기 때문에 없음, 시간을 주자
			NewStep.NeedStopTime = false;
			TutorialSteps.Enqueue(NewStep);

			NewStep = new TutorialStep((int)eTutorialStep.Battle);// 가타리나 2단지 클릭해 !
			NewStep.ActiveGameObject.Add(Blocker_InStoryMode_Map02);
			NewStep.NeedStopTime = false;
			TutorialSteps.Enqueue(NewStep);

			NewStep = new TutorialStep((int)eTutorialStep.Battle2);// 1단지 진입버튼 클릭 활성화!
			NewStep.ActiveGameObject.Add(Blocker_InStoryMode_Friend);
			NewStep.NeedStopTime = false;
			TutorialSteps.Enqueue(NewStep);
		}

		NewStep = new TutorialStep((int)eTutorialStep.Battle2);// inBattle 전투 1타임
		NewStep.ActiveGameObject.Add(Blocker_InBattle_2nd);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		#region 전투메뉴 - 애니매이션 컨트롤
		TutorialStep_WaitTimeActive NewStepWait = new TutorialStep_WaitTimeActive((int)eTutorialStep.Battle2);
		NewStepWait.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
        NewStepWait.ActiveGameObject.Add(Blocker_InLobby_Root);
		NewStepWait.WaitTime = 5.00f;
		NewStepWait.MakeNpcMessage(11706, false, "TutorialMessage24");
		NewStepWait.NeedStopTime = true;
		TutorialSteps.Enqueue(NewStepWait);
		#endregion

		NewStep = new TutorialStep((int)eTutorialStep.Battle2);// 툴팁 설명포인트 3
		NewStep.ActiveGameObject.Add(Blocker_InShowBattleInfo);
		NewStep.NeedStopTime = true;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.Battle2);
		NewStep.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
		NewStep.MakeNpcMessage(12205, true, "TutorialMessage25");
		NewStep.MakeNpcMessage(11706, false, "TutorialMessage25_2");
		NewStep.NeedStopTime = true;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.Battle2);// 스킬쿨이 빨리차서..
		NewStep.ActiveGameObject.Add(Blocker_InBattle_3nd_1);
		NewStep.NeedTimeScale = 1.4f;
		NewStep.NeedStopTime = true;
		TutorialSteps.Enqueue(NewStep);

		NewStepWait = new TutorialStep_WaitTimeActive((int)eTutorialStep.Battle2);
		NewStepWait.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
		NewStepWait.ActiveGameObject.Add(Blocker_InBattle_3nd_1_Ing);
		NewStepWait.WaitTime = 4.00f;
		NewStepWait.MakeNpcMessage(12205, true, "TutorialMessage26");
		NewStepWait.MakeNpcMessage(11706, false, "TutorialMessage26_2");
		NewStepWait.NeedTimeScale = 1.4f;
		NewStepWait.NeedStopTime = true;
		TutorialSteps.Enqueue(NewStepWait);

		NewStep = new TutorialStep((int)eTutorialStep.Battle2);// 발전기는 누가 꽂았는가 누가, 두근 두근, 스킬 쏘았삼
		NewStep.ActiveGameObject.Add(Blocker_InBattle_3nd_2);
		NewStep.NeedTimeScale = 1.4f;
		NewStep.NeedStopTime = true;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.Battle2);// 라라님의 계약의 힘
		NewStep.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
		NewStep.MakeNpcMessage(12205, true, "TutorialMessage27");
		NewStep.NeedTimeScale = 1.4f;
		NewStep.NeedStopTime = true;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.Battle2);// 라라님의 계약의 힘 보여드리기
		NewStep.ActiveGameObject.Add(Blocker_InBattle_3nd_3);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.Battle2);// 가하하! 으하하 가니갸니!
		NewStep.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);
		#endregion

		NewStep = new TutorialStep((int)eTutorialStep.Battle2);// 라라님 죽으면 결과화면 나오는 시간까지 대기
		NewStep.ActiveGameObject.Add(Blocker_InBattleExit);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.Battle2);// 라라님 죽으면 결과화면 나오는 시간까지 대기
		NewStep.ActiveGameObject.Add(Blocker_InBattle_Root);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		// 업적, 강화하기 야..
		if(Application.loadedLevel == (int)e_SceneType.Lobby)
		{
			if(ScreenChanger.StackFunc.Peek().state == ScreenChanger.ECurrentUIState.BattleMode)
			{
				NewStep = new TutorialStep((int)eTutorialStep.JoinParty2);
				NewStep.ActiveGameObject.Add(Blocker_ReturnLobby);
				NewStep.NeedStopTime = false;
				for(int i = 0; i < 2; ++i) {
					TutorialSteps.Enqueue(NewStep);
				}
			}
		}

		NewStep = new TutorialStep((int)eTutorialStep.JoinParty2); // 이어서 라라님 진화에 대해 알려드리겠슴돠
		NewStep.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
		NewStep.MakeNpcMessage(12205, true, "TutorialMessage28");
		NewStep.MakeNpcMessage(12502, false, "TutorialMessage28_2");
		NewStep.MakeNpcMessage(12502, false, "TutorialMessage28_3");
		NewStep.NeedStopTime = true;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.JoinParty2);// 캐릭터 클릭활성화
		NewStep.ActiveGameObject.Add(Blocker_InLobby_Hero_Root);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.JoinParty2);// 편성 버튼 진입 가능!
		NewStep.ActiveGameObject.Add(Blocker_InLobby_Root);
		NewStep.ActiveGameObject.Add(Blocker_InDeckMgr_Root);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

        NewStep = new TutorialStep((int)eTutorialStep.JoinParty2);
        NewStep.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
        NewStep.MakeNpcMessage(11706, false, "TutorialMessage29");
        NewStep.NeedStopTime = false;
        TutorialSteps.Enqueue(NewStep);

        NewStep = new TutorialStep((int)eTutorialStep.JoinParty2);
        NewStep.ActiveGameObject.Add(Blocker_InShowClassInfo);
        NewStep.NeedStopTime = false;
        TutorialSteps.Enqueue(NewStep);
		
		NewStep = new TutorialStep((int)eTutorialStep.JoinParty2);
		NewStep.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
		NewStep.MakeNpcMessage(11706, false, "TutorialMessage30");
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.JoinParty2);// 악마대장 클릭하면 디테일 보일 수 있게
		NewStep.ActiveGameObject.Add(Blocker_InDeckMgr_HeroListTouchThrow);
		NewStep.ActiveGameObject.Add(Tooltip_Anchor_Bottom);
		NewStep.LocalizeText_Tooltip = "TutorialMessage31";
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.JoinParty2);// 악마대장 장착 버튼
		NewStep.ActiveGameObject.Add(Blocker_InDeckMgr_HeroWindow_Party);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.JoinParty2);
		NewStep.ActiveGameObject.Add(Blocker_InDeckMgr_FormationThrow);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.JoinParty2);// 슬롯에 장착됨
		NewStep.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
		NewStep.MakeNpcMessage(12205, true, "TutorialMessage32");
		NewStep.MakeNpcMessage(11706, false, "TutorialMessage32_2"); 
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.JoinParty2); // 로비 복귀 버튼이 되라!
		NewStep.ActiveGameObject.Add(Blocker_ReturnLobby);
		NewStep.NeedStopTime = false;
		for(int i = 0; i < 2; ++i)
		{
			TutorialSteps.Enqueue(NewStep);
		}	

		NewStep = new TutorialStep((int)eTutorialStep.ItemTake);// 개... 개인정보보보ㅗㄱ
		NewStep.ActiveGameObject.Add(Blocker_InLobby_MenuMessage);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.ItemTake);// 메시지함 열기.. 이미지 만들어줘~~
		NewStep.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
		NewStep.MakeNpcMessage(12205, true, "TutorialMessage33");
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		int AwardCount = 2;
		for(int i = 0; i < AwardCount; ++i)
		{
			NewStep = new TutorialStep((int)eTutorialStep.ItemTake);//아이템 메시지함함
			NewStep.ActiveGameObject.Add(Blocker_InMessageBox);
			NewStep.ActiveGameObject.Add(Tooltip_Anchor_Bottom);
			NewStep.LocalizeText_Tooltip = "TutorialMessage34";
			NewStep.NeedStopTime = false;
			TutorialSteps.Enqueue(NewStep);

			NewStep = new TutorialStep((int)eTutorialStep.ItemTake);//창 다 닫아오
			NewStep.ActiveGameObject.Add(Blocker_InLobby_Root);
			NewStep.NeedStopTime = false;
			TutorialSteps.Enqueue(NewStep);

			NewStep = new TutorialStep((int)eTutorialStep.ItemTake);//아이템 받기!
			NewStep.ActiveGameObject.Add(Blocker_InTakeItem);
			NewStep.NeedStopTime = false;
			TutorialSteps.Enqueue(NewStep);
		}

		NewStep = new TutorialStep((int)eTutorialStep.ItemTake);//빨리 닫어!
		NewStep.ActiveGameObject.Add(Blocker_InMessageBoxClose);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.ItemEquipEnchant);//장착 설명
		NewStep.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
		NewStep.MakeNpcMessage(12205, true, "TutorialMessage35");
		NewStep.MakeNpcMessage(11706, false, "TutorialMessage35_2");
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.ItemEquipEnchant);//캐릭터 선택
		NewStep.ActiveGameObject.Add(Blocker_InLobby_Item);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.ItemEquipEnchant);//아이템 클릭바로인
		NewStep.ActiveGameObject.Add(Blocker_InLobby_ItemSelect);
		NewStep.ActiveGameObject.Add(Tooltip_Anchor_Bottom);
		NewStep.LocalizeText_Tooltip = "TutorialMessage36";
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.ItemEquipEnchant);//희망의빛
		NewStep.ActiveGameObject.Add(Blocker_InLobby_ItemEquip);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.ItemEquipEnchant);
		NewStep.ActiveGameObject.Add(Blocker_InLobby_ItemSelectHero);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.ItemEquipEnchant);
		NewStep.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
		NewStep.MakeNpcMessage(11103, true, "TutorialMessage37");
		NewStep.MakeNpcMessage(11706, false, "TutorialMessage37_2");
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.ItemEquipEnchant);//아이템 클릭
		NewStep.ActiveGameObject.Add(Blocker_InLobby_ItemSelectHero);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.ItemEquipEnchant);//인벤토니지 버튼 활성
		NewStep.ActiveGameObject.Add(Blocker_Item_EnchantClick);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.ItemEquipEnchant);
		NewStep.ActiveGameObject.Add(Blocker_InLobby_ItemSelect2);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.ItemEquipEnchant);//강화 시작하자..
		NewStep.ActiveGameObject.Add(Blocker_Item_EnchantStart);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.ItemEquipEnchant);
		NewStep.ActiveGameObject.Add(Blocker_Item_EnchantConfirm);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.ItemEquipEnchant);
		NewStep.ActiveGameObject.Add(Blocker_EmptyBlock);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.ItemEquipEnchant);
		NewStep.ActiveGameObject.Add(Blocker_Item_EnchantResultConfirm);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.ItemEquipEnchant); // 로비 복귀 버튼이 되라!
		NewStep.ActiveGameObject.Add(Blocker_ReturnLobby);
		NewStep.NeedStopTime = false;
		for(int i = 0; i < 2; ++i)
		{
			TutorialSteps.Enqueue(NewStep);
		}

		NewStep = new TutorialStep((int)eTutorialStep.ItemEquipEnchant);
		NewStep.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
		NewStep.MakeNpcMessage(12205, true, "TutorialMessage38");
		NewStep.MakeNpcMessage(11706, false, "TutorialMessage38_2");
		NewStep.MakeNpcMessage(12205, true, "TutorialMessage38_3");
		NewStep.MakeNpcMessage(11706, false, "TutorialMessage38_4");
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.ItemEquipEnchant); // 로비 복귀 버튼이 되라!
		NewStep.ActiveGameObject.Add(Blocker_ReturnLobby);
		NewStep.NeedStopTime = false;
		for (int i = 0; i < 2; ++i)
		{
			TutorialSteps.Enqueue(NewStep);
		}

		#region 상점
		NewStep = new TutorialStep((int)eTutorialStep.Shop);// 상점 버튼
		NewStep.ActiveGameObject.Add(Blocker_InLobby_Shop);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.Shop);//잘하기
		NewStep.ActiveGameObject.Add(Blocker_ShopBuyTouch);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.Shop);//잘하기
		NewStep.ActiveGameObject.Add(Blocker_ShopMessageConfirm);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.Shop);//잘하기
		NewStep.ActiveGameObject.Add(Blocker_EmptyBlock);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.Shop);//잘하기
		NewStep.ActiveGameObject.Add(Blocker_ShopPopupClose);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.Shop);//잘하기
		NewStep.ActiveGameObject.Add(Blocker_EmptyBlock);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.Shop);//잘하기
		NewStep.ActiveGameObject.Add(Blocker_ShopPopupClose);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.Shop);//강화 물품 충전해
		NewStep.ActiveGameObject.Add(Guide_Anchor_Bottom_Root);
		NewStep.MakeNpcMessage(12205, true, "TutorialMessage38_2");
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.Shop); // 로비 복공버튼 되라!
		NewStep.ActiveGameObject.Add(Blocker_ReturnLobby);
		NewStep.NeedStopTime = false;
		for(int i = 0; i < 2; ++i)
		{
			TutorialSteps.Enqueue(NewStep);
		}
		#endregion
		#region 끝
		NewStep = new TutorialStep((int)eTutorialStep.Shop);// 보석광산 클릭버튼 활성화!
		NewStep.ActiveGameObject.Add(Blocker_InLobby_StoryMode);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.Shop);// 보석광산 1단지 클릭해
		NewStep.ActiveGameObject.Add(Blocker_InLobby_StoryMode);
		NewStep.ActiveGameObject.Add(Blocker_InStoryMode_Root);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.Shop);// 1단지 거리 클릭 활성화!
		NewStep.ActiveGameObject.Add(Blocker_InStoryMode_Map03);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.Shop);// 1단지 진입버튼 클릭 활성화! 누르면?
		NewStep.ActiveGameObject.Add(Blocker_InStoryMode_Friend);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);

		NewStep = new TutorialStep((int)eTutorialStep.Shop);// 1단지 거리 클릭 활성화!
		NewStep.ActiveGameObject.Add(Blocker_EmptyBlock);
		NewStep.NeedStopTime = false;
		TutorialSteps.Enqueue(NewStep);
		#endregion
	}

	#region 공용함수
	public void OnClick_Confirm()
	{
		ProcessStep();
	}

	public void OnClick_BattleSpeed()
	{
		TutorialStep.PC.OnClickGameSpeedUp();
		ProcessStep();
	}

	public void OnClick_AutoSkill()
	{
		TutorialStep.PC.OnClickAuto();
		ProcessStep();
	}

	public void OnClick_LobbyMenu()
	{
		GameObject LobbyMenu = GameObject.Find("Button_FoldMenu");
		if(LobbyMenu != null)
		{
			UIButton_FoldMenu Foldmenu = LobbyMenu.GetComponent<UIButton_FoldMenu>();
			if(Foldmenu != null)
			{
				Foldmenu.ForceClick();
				ProcessStep();
			}
		}
	}

	public void OnClick_LobbyMessageBox()
	{
		GameObject LobbyMenu = GameObject.Find("MainLobbyController");
		if(LobbyMenu != null)
		{
			MainLobbyController Foldmenu = LobbyMenu.GetComponent<MainLobbyController>();
			if(Foldmenu != null)
			{
				Foldmenu.OnClickMessageBox();
				ProcessStep();
			}
		}
	}

	public void OnClick_MessageTake()
	{
		if (Singleton_PrefabUI<PopupUI_MessageBox>.instance.bTaking == true)
			return;

		Singleton_PrefabUI<PopupUI_MessageBox>.instance.OnClickTakeMessageIdx(0);
		ProcessStep();
	}

	public void OnClick_TakeItemClose()
	{
		Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.OnClose();
		ProcessStep();
	}

	public void OnClick_MessageBoxClose()
	{
		Singleton_PrefabUI<PopupUI_MessageBox>.instance.OnClickCancel();
		ProcessStep();
	}

	public void OnClick_ShopTakeClose()
	{
		Singleton_PrefabUI<PopupMessageBox_TakeShop>.instance.OnClose();
		ProcessStep();
	}

	public void OnClickShopMessageConfirm()
	{
		Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_TutorialUpdate), null, null);
		Singleton_PrefabUI<PopupMessageBox_WithImage>.instance.OnClick_Confirm();
		ProcessStep();
	}
	#endregion

	#region Shader Tick
	IEnumerator Tick()
	{
		for (; ; )
		{
			if(TutorialSteps.Count > 0)
			{
				if(CurrentTutorial != null)
				{
					CurrentTutorial.Tick();
				}
			};
			yield return null;
		}
	}
	#endregion

	#region Tutorial Skip 
	public void OnClickTutorialSkip()
	{
		Singleton<AccountInfo>.instance.Account.tutorialStep = eTutorialStep.Completed;
		
		int NewStep = (int)Singleton<AccountInfo>.instance.Account.tutorialStep;
		NewStep--;
		Singleton<AccountInfo>.instance.Account.tutorialStep = (eTutorialStep)NewStep;

		Singleton<WebClientController>.instance.RequestProtocol(typeof(WebProtocol_TutorialUpdate), CallbackTutorialSkip, CallbackTutorialSkip);
	}

	private void CallbackTutorialSkip(int iErrorCode)
	{
		if (iErrorCode != WebProtocol.ERROR_OK) return;

		bStartTutorial = false;

		if(Application.loadedLevel == (int)e_SceneType.Startup || Application.loadedLevel == (int)e_SceneType.TitleLobby || Application.loadedLevel == (int)e_SceneType.Lobby)
		{
            Singleton<AdFrescaHandler>.instance.LoadMarketingMoment(eMarketingMomentType.DetailView);
		}
		else
		{
			GameObject gameController = GameObject.FindGameObjectWithTag("GameController");
			if (gameController != null)
			{
				gameController.SendMessage("ReturnLobby");
			}
			else
			{
				ResMap info = SceneController.GetMapInfo();

				if (info != null && info.MusicName != string.Empty)
					Singleton<MusicManager>.instance.StopMusic(SceneController.GetMapInfo().MusicName, 1.0f);

				Singleton<AccountInfo>.instance.battleFriends.Clear();
				Time.timeScale = 1f;
				Utility.Game.PoolClear();
				LoadingController.SetLoadSceneInfo(null);
				Application.LoadLevel("Loading");
			}
		}

		NGUITools.Destroy(gameObject);
	}
	#endregion

	#region 귀찮으니까 긁음

	public override void OnEnable() {	}
	public override void OnDisable() { }

	#endregion
}
