/*
 * Sets up a weekly dungeon boss run before entry: party tabs with four formation slots, the boss
 * monster list and the reward summon stone. OpenPopupWindow stores the map index, boss type and
 * difficulty that the entry steps read later. The party shown is AccountInfo's currentDeckIndex,
 * which the tabs overwrite. Enter checks the deck, shows a difficulty-specific confirm box and
 * sends a start request; on error code 0 it sets up spawn and map data and loads the "Loading"
 * scene. The change-hero and change-item buttons jump to lobby screens and leave DeckOption true
 * so the caller can tell the popup should come back.
 */
using System;
using UnityEngine;

public class PopupUI_SelectPartyAndBoss : Singleton_PrefabUI<PopupUI_SelectPartyAndBoss>
{
	private MainLobbyController	MainCtrl		= null;

	private GameObject	Panel_Root				= null;
	private GameObject	Panel_Left				= null;
	private GameObject	Panel_Right				= null;

	/// <summary>
	/// Both arrays hold four entries, filled in Init; index i matches tab i and formation slot i.
	/// </summary>
	private UIButton[]	PartyTabs				= new UIButton[4];
	private FormationButton[]	Formations		= new FormationButton[4];

	private UIMonsterListView BossDeckInfo		= null;
	private GameObject[]	HeroDeckEffect		= new GameObject[4];						// 영웅덱 고유 파티 효과
	private UISummonStoneItem RewardSummonStone;

	private UILabel	LbBossType					= null;
	private UILabel LbBossListTitle				= null;

	private int iSelectMapIndex;
	private ResWeeklyDungeonInfo.EBossType eBossType;
	private ResWeeklyDungeonInfo.EDifficulty eDungeonLevel;

	// Bss Info에서 파티변경하고 돌아오면 Boss Info 창을 다시 띄워 주어야한다.
	private bool bDeckOption;

	/// <summary>
	/// True only after OnClickChangeItem or OnClickChangeHero. OpenPopupWindow and OnClick_Close
	/// reset it.
	/// </summary>
	public bool DeckOption
	{
		get { return bDeckOption; }
	}

	/// <summary>
	/// Write-only; it just sets the label, so it needs Init to have run first.
	/// </summary>
	public string BossTypeInfo
	{
		set
		{
			LbBossType.text = value;
		}
	}

	// 초기 설정
	public override void Init()
	{
		// Parented under the camera tagged UICamera, and the lobby controller is looked up once
		// here for the change buttons.
		GameObject UICamera			= GameObject.FindGameObjectWithTag("UICamera");
		this.gameObject.transform.parent		= UICamera.transform;
		this.gameObject.transform.localPosition = Vector3.zero;
		this.gameObject.transform.localScale	= Vector3.one;

		MainCtrl		= GameObject.Find("MainLobbyController").GetComponent<MainLobbyController>();

		// 각종 컴퍼넌트 등록
		Panel_Root				= this.gameObject.transform.FindChild("Anchor_Center/Panel_Root").gameObject;
		Panel_Left				= Panel_Root.transform.FindChild("Panel_Left").gameObject;
		Panel_Right				= Panel_Root.transform.FindChild("Panel_Right").gameObject;

		for (int i = 0; i < Formations.Length; ++i)
		{
			Formations[i] = Panel_Left.transform.FindChild("Formation/Panel/Formation_" + (i + 1)).gameObject.GetComponent<FormationButton>();
			HeroDeckEffect[i] = Formations[i].transform.FindChild("Background/Background/HeroDeckMoveObj").gameObject;
		}

		for (int i = 0; i < PartyTabs.Length; ++i)
		{
			// The shared builder is emptied before and after each use, since other code in this
			// file writes to it too.
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat("PartyTabs/Button_Party{0}", i + 1);
			PartyTabs[i] = Panel_Left.transform.FindChild(Utility.Game.stringBuilder.ToString()).gameObject.GetComponent<UIButton>();
		}

		Utility.Game.stringBuilder.Length = 0;

		BossDeckInfo				= Panel_Right.transform.FindChild("MonsterViewGroup").GetComponent<UIMonsterListView>();
		RewardSummonStone			= Panel_Right.transform.FindChild("UISummonStoneItem").GetComponent<UISummonStoneItem>();
		LbBossType					= Panel_Right.transform.FindChild("Label_BossType").GetComponent<UILabel>();
		LbBossListTitle				= Panel_Right.transform.FindChild("Label_BossTitle").GetComponent<UILabel>();

		// Tab availability is fixed from the level when Init runs. Below 20, tabs 3 and 4 are
		// hidden; from 20 to 39 only tab 4 is hidden; from 40 all four show. For example, level 25
		// shows tabs 1 to 3.
		int playerLevel = int.Parse(Singleton<AccountInfo>.instance.Account.Level);
		if(playerLevel < 20)
		{
			PartyTabs[2].transform.parent.gameObject.SetActive(false);
			PartyTabs[3].transform.parent.gameObject.SetActive(false);
		}
		else if (playerLevel < 40)
		{
			PartyTabs[3].transform.parent.gameObject.SetActive(false);
		}

		gameObject.SetActive(false);
	}

	public override void PressBackKey()
	{
		OnClick_Close();
	}

	// 선택한 영웅 출력
	public void OpenPopupWindow(int iMapIndex, DayOfWeek InDayOfWeek, ResWeeklyDungeonInfo.EBossType InBossType, ResWeeklyDungeonInfo.EDifficulty InDugeonLevel, ResultDelegate rd)
	{
		iSelectMapIndex = iMapIndex;
		eBossType = InBossType;
		eDungeonLevel = InDugeonLevel;

		bDeckOption = false;

		SelectedPartyTab(Singleton<AccountInfo>.instance.currentDeckIndex);
		UpdateFormation();
		UpdateBossDeck();

		um = rd;

		if (gameObject.activeSelf == false)
		{
			gameObject.SetActive(true);
		}

		// When no reward resource is found, the summon stone widget keeps whatever data it had
		// before.
		ItemRes Res = ResouceManager.instance.GetWeeklyRewardItem((int)eBossType, (int)eDungeonLevel);
		if (Res != null)
		{ 
			RewardSummonStone.SetData(eBossType, Res.Amount);
		}

		Utility.Game.stringBuilder.Length = 0;
		// The localized title is used as a format string, with the day-of-week name as its
		// argument.
		Utility.Game.stringBuilder.AppendFormat(Localization.Get("BossMonsterListTitle"), Utility.Game.GetDayOfWeekString(InDayOfWeek));
		LbBossListTitle.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
	}

	public void OnClick_Enter()
	{
		// Entry is checked against the deck at currentDeckIndex, the one the tabs last selected.
		DeckInfo Info = Singleton<AccountInfo>.instance.GetDeckInfo(Singleton<AccountInfo>.instance.currentDeckIndex);

		if( !Info.IsValid() )
		{		
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NeedParty1"),
				null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
			return;
		}

		Utility.Game.stringBuilder.Length = 0;

		// Each difficulty plugs its own localized level name into the same start message; any
		// other value leaves the builder empty.
		switch (eDungeonLevel)
		{
			case ResWeeklyDungeonInfo.EDifficulty.Easy:
				{
					Utility.Game.stringBuilder.AppendFormat(Localization.Get("MessageWeeklyDungeonGameStart"),
						Localization.Get("BossLevel_Easy"));
				}
				break;

			case ResWeeklyDungeonInfo.EDifficulty.VeryEasy:
				{
					Utility.Game.stringBuilder.AppendFormat(Localization.Get("MessageWeeklyDungeonGameStart"),
						Localization.Get("BossLevel_VeryEasy"));
				}
				break;

			case ResWeeklyDungeonInfo.EDifficulty.Hard:
				{
					Utility.Game.stringBuilder.AppendFormat(Localization.Get("MessageWeeklyDungeonGameStart"),
						Localization.Get("BossLevel_Hard"));
				}
				break;

			case ResWeeklyDungeonInfo.EDifficulty.VeryHard:
				{
					Utility.Game.stringBuilder.AppendFormat(Localization.Get("MessageWeeklyDungeonGameStart"),
						Localization.Get("BossLevel_VeryHard"));
				}
				break;

			case ResWeeklyDungeonInfo.EDifficulty.Normal:
				{
					Utility.Game.stringBuilder.AppendFormat(Localization.Get("MessageWeeklyDungeonGameStart"),
						Localization.Get("BossLevel_Normal"));
				}
				break;
		}

		// A two-button box; its result goes to PopupMessageBox_Enter, and only true sends the
		// request.
		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Utility.Game.stringBuilder.ToString(),
			PopupMessageBox_Enter, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");

		Utility.Game.stringBuilder.Length = 0;
	}

	private void PopupMessageBox_Enter(bool bResult)
	{
		if (bResult == true)
		{
			WebProtocol_WeeklyDungeon webProtocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_WeeklyDungeon)) as WebProtocol_WeeklyDungeon;
			if (webProtocol != null)
			{
				webProtocol.reqType = WebProtocol_WeeklyDungeon.ReqType.DungeonStart;
				webProtocol.iDifficulty = (int)eDungeonLevel;
				// Boss types map to the request codes 0, 5, 10 and 15; any other type leaves
				// iBossType as it was.
				switch (eBossType)
				{
					case ResWeeklyDungeonInfo.EBossType.Defence:
						webProtocol.iBossType = 0;
						break;
					case ResWeeklyDungeonInfo.EBossType.Melee:
						webProtocol.iBossType = 5;
						break;
					case ResWeeklyDungeonInfo.EBossType.Ranged:
						webProtocol.iBossType = 10;
						break;
					case ResWeeklyDungeonInfo.EBossType.Heal:
						webProtocol.iBossType = 15;
						break;
				}
				
				// Both result callbacks go to AckWeeklyDungeonStart, which acts only when the
				// error code is 0.
				webProtocol.Request(AckWeeklyDungeonStart, AckWeeklyDungeonStart);
			}
		}
	}

	public void AckWeeklyDungeonStart(int iErrorCode)
	{
		if (iErrorCode == 0)
		{
			// 보스 입장 성공
			Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_combat_entrance");

			// The map index is read back from the protocol object after the request and stays 0 if
			// that object is not found.
			int iMapIndex = 0;
			WebProtocol_WeeklyDungeon webProtocol = Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_WeeklyDungeon)) as WebProtocol_WeeklyDungeon;
			if (webProtocol != null)
			{
				iMapIndex = webProtocol.iMapIndex;
			}

			// 입장하자.
			ResMap res = ResouceManager.instance.GetResMap(iMapIndex);
			// Without map data nothing is loaded and the popup stays as it is.
			if (res == null)
				return;

			// Spawn data, battle mode and loading info are all set before the "Loading" scene is
			// requested.
			Singleton<SpawnManager>.instance.SetSpawnData(res.SpawnIndex);

			SceneController.SetMapInfo(res, SceneController.EBattleMode.WeeklyDungeon);
			LoadingController.SetLoadSceneInfo(res);

			Application.LoadLevel("Loading");
		}
	}

	// 창 닫기
	public void OnClick_Close()
	{
		CloseWindow(false);
		bDeckOption = false;
	}

	/// <summary>
	/// OnClick_Close resets bDeckOption, so the flag must be set after it for the caller to see
	/// true.
	/// </summary>
	public void OnClickChangeItem()
	{
		if (MainCtrl != null)
		{
			MainCtrl.OnClickItemMng();
			OnClick_Close();

			bDeckOption = true;
		}
	}

	public void OnClickChangeHero()
	{
		if (MainCtrl != null)
		{
			MainCtrl.ButtonClick_Hero();
			OnClick_Close();

			bDeckOption = true;
		}
	}

	// 선택한 파티 탭
	private void SelectedPartyTab(int Index)
	{
		// Writes the shared deck index that UpdateFormation and OnClick_Enter read, then redraws
		// the slots and tab sprites.
		Singleton<AccountInfo>.instance.currentDeckIndex = Index;
		UpdateFormation();

		for (int i = 0; i < PartyTabs.Length; ++i)
		{
			if (i == Index)
			{
				PartyTabs[i].normalSprite = "HeroTabOn";
			}
			else
			{
				PartyTabs[i].normalSprite = "HeroTabOff";
			}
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

	private void UpdateFormation()
	{
		// Synergy is recomputed first, so the per-slot checks below read current values.
		Singleton<AccountInfo>.instance.UpdatePartySynergy(Singleton<AccountInfo>.instance.currentDeckIndex);

		for (int i = 0; i < 4; ++i )
		{
			HeroInfo Info	= Singleton<AccountInfo>.instance.GetHero(Singleton<AccountInfo>.instance.currentDeckIndex, i);

			Formations[i].SetHeroInfo(Info);	
			
			if (Singleton<AccountInfo>.instance.GetHeroPartySynergy(Singleton<AccountInfo>.instance.currentDeckIndex, i))
			{
				HeroDeckEffect[i].SetActive(true);
			}
			else if (HeroDeckEffect[i].activeSelf)
				HeroDeckEffect[i].SetActive(false);
		}		
	}

	private void UpdateBossDeck()
	{
		// The boss list is skipped when no boss type is set or the difficulty's underlying value
		// is 0.
		if (eBossType == ResWeeklyDungeonInfo.EBossType.None || (int)eDungeonLevel == 0)
			return;

		BossDeckInfo.SetMap(iSelectMapIndex);
	}
}
