/*
 * Runs the story-mode battle result window. InitUI caches child widgets, spawns a unit-result
 * panel filled from the current deck, and hides both. SetTakeHero or SetTakeItem may stage one
 * reward; BattleEnd then records the outcome, queues that reward and opens any pending level-up or
 * reward popups. The window and gold line appear only after the last popup closes through
 * OnClickResultWindow. From there, buttons or the auto-restart controller lead to another map, the
 * lobby, or a retry that checks keys, deck and inventory before a server start request; the
 * controller's bLock flag makes button handlers ignore clicks meanwhile.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using Utility;

public class UIBattleMsg_Normal : MonoBehaviour, IUIBattleResult
{
	private bool bWin;

	private GameController GC;

	private float BattleGoldSum = 0f;

	/// <summary>
	/// Base gold shown first in the result label; BuffGoldSum and CharGoldSum are appended as
	/// separate bonuses.
	/// </summary>
	private int OrigGlodSum = 0;

	private int BuffGoldSum = 0;

	private int CharGoldSum = 0;

	private UILabel LbGoldSum;

	private GameObject HeroGetInfo;
	private UISprite SpHeroIcon;
	private UISprite SpItemIcon;
	private UISprite SpGradeBG;
	private UISprite SpGrade;
	private UILabel LbHeroName, LbHeroTitle;
	private HeroInfo GetHeroInfo;
	private EquipmentInfo GetItemInfo;

	private GameObject FailedGuide;

	UIBattleMsg_UnitResult UnitResult;

	private UIButton BtNextMission;
	private UILabel LbNextMission;
	private UISprite SpAutoStart;

	/// <summary>
	/// Number of result popups still open; the window is revealed only when closing them brings
	/// this back to zero or below.
	/// </summary>
	private int PopupCount = 0;
	private UISprite WithFriendCheck;
	/// <summary>
	/// Whether retries go through the friend-selection popup first; loaded from and saved to
	/// PlayerPrefs.
	/// </summary>
	private bool WithFriend = true;

	/// <summary>
	/// Shared builder reused for every label string; each use resets Length to 0 so text from one
	/// label never leaks into the next.
	/// </summary>
	private StringBuilder sb = new StringBuilder();

	// Use this for initialization
	public void InitUI( GameController InGC )
	{
		GC = InGC;
		
		// Child paths must match the prefab hierarchy exactly; any renamed child makes FindChild
		// return null and this method throws.
		FailedGuide = transform.FindChild("FailedGuide").gameObject;
		LbGoldSum = transform.FindChild("GoldSumInfo/LB_GoldSum").GetComponent<UILabel>();

		HeroGetInfo = transform.FindChild("HeroGetInfo").gameObject;
		SpHeroIcon = HeroGetInfo.transform.FindChild("SP_HeroIcon").GetComponent<UISprite>();
		SpItemIcon = HeroGetInfo.transform.FindChild("SP_ItemIcon").GetComponent<UISprite>();
		LbHeroName = HeroGetInfo.transform.FindChild("LB_HeroName").GetComponent<UILabel>();
		LbHeroTitle = HeroGetInfo.transform.FindChild("LB_HeroTitle").GetComponent<UILabel>();
		SpGrade = HeroGetInfo.transform.FindChild("SP_HeroItemGrade").GetComponent<UISprite>();
		SpGradeBG = HeroGetInfo.transform.FindChild("SpGradeBG").GetComponent<UISprite>();
		HeroGetInfo.SetActive(false);

		SpAutoStart = transform.FindChild("BT_AutoStart/Background").GetComponent<UISprite>();

		BtNextMission = transform.FindChild( "RightWindow/BT_NextMission" ).GetComponent<UIButton>();
		LbNextMission = BtNextMission.transform.FindChild("Label").GetComponent<UILabel>();

		// During the tutorial, hide the key counter and every retry, auto-start and next-mission
		// control, so the player can only leave through OK.
		if(PopupUI_Tutorial.IsTutorial() == true)
		{
			transform.FindChild("LbRemainedKey").GetComponent<UILabel>().gameObject.SetActive(false);
			transform.FindChild("BT_AutoStart").gameObject.SetActive(false);
			transform.FindChild("RightWindow/BT_Retry").gameObject.SetActive(false);
			transform.FindChild("CheckRetryWithFriend").gameObject.SetActive(false);
			BtNextMission.gameObject.SetActive(false);
		}

		WithFriendCheck = transform.FindChild("CheckRetryWithFriend/SpCheck").GetComponent<UISprite>();
		// The value is stored as 1 or 0 by OnClickForceRetryWithFriend; a missing key counts as 0,
		// so the friend option starts off.
		WithFriend = (PlayerPrefs.HasKey("RetryWithFriend") ? PlayerPrefs.GetInt ("RetryWithFriend") : 0) > 0;
		WithFriendCheck.spriteName = WithFriend ? "check" : "checkpanel";

		GameObject go = Instantiate( Resources.Load("Prefabs/UI/PnBattleResulUnit")
									, Vector3.zero, Quaternion.identity ) as GameObject;
		// Parented to this window's parent rather than to this window, so the panel stays a
		// sibling and has to be shown and hidden separately.
		go.transform.parent = transform.parent;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		UnitResult = go.GetComponent<UIBattleMsg_UnitResult>();
		UnitResult.InitUI();

		//유닛정보 UI에 초기화
		DeckInfo xDeckInfo = Singleton<AccountInfo>.instance.GetDeckInfo(Singleton<AccountInfo>.instance.currentDeckIndex);
		// Slot x of the deck fills slot x of the unit panel, so it reflects the deck selected when
		// the window is built.
		for (int x=0;x<xDeckInfo.Length;++x)
		{
			string xCharIndex = xDeckInfo.GetSlot(x);
			HeroInfo xHInfo = Singleton<AccountInfo>.instance.GetHero(xCharIndex);
			UnitResult.SetHero(x, xHInfo);
		}

		UnitResult.gameObject.SetActive( false );
		// Both objects stay hidden until OnClickResultWindow runs after the battle.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Stages a hero reward in the shared reward panel, showing the hero icon and hiding the item
	/// icon; BattleEnd later hands it to the hero take popup.
	/// </summary>
	public void SetTakeHero( HeroInfo hInfo )
	{
		GetHeroInfo = hInfo;

		LbHeroTitle.text = Localization.Get("MissionResultHeroInfo");
		HeroGetInfo.SetActive(true);

		ResCreature hRes = ResouceManager.instance.GetRes(hInfo.ResID);

		SpHeroIcon.gameObject.SetActive(true);
		SpHeroIcon.spriteName = hRes.IconName;
		SpItemIcon.gameObject.SetActive(false);

		LbHeroName.text = hRes.GetHeroName(0.0f);
        // The background sprite name is built from the grade, e.g. grade 3 gives "Hero_base03".
        sb.AppendFormat("Hero_base0{0}", hInfo.Grade);
        SpGradeBG.spriteName = sb.ToString();
        sb.Length = 0;
        SpGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby(hInfo.Grade, hInfo.Is2ndTranscend);
	}

	/// <summary>
	/// Same as SetTakeHero but for equipment: it shows the item icon in the same panel, and the
	/// grade enum is cast to int for the sprite names.
	/// </summary>
	public void SetTakeItem( EquipmentInfo item )
	{
		GetItemInfo = item;

		LbHeroTitle.text = Localization.Get( "MissionResultItemInfo" );
		HeroGetInfo.SetActive(true);

		ItemRes itemRes = ResouceManager.instance.GetResItem( item.ResID );

		SpItemIcon.gameObject.SetActive(true);
		SpItemIcon.spriteName = itemRes.ItemIconName;
		SpHeroIcon.gameObject.SetActive(false);

		LbHeroName.text = itemRes.ItemName;
        sb.AppendFormat("Hero_base0{0}", (int)item.Grade);
        SpGradeBG.spriteName = sb.ToString();
        sb.Length = 0;
        SpGrade.spriteName = Game.GetSpNameByGradeInLobby( (int)item.Grade, false );
	}
	
	/// <summary>
	/// Called once per battle end with the result and gold figures; it sets up the window for win
	/// or loss, then either opens result popups or shows the window directly, and finally decides
	/// whether auto-restart takes over.
	/// </summary>
	public void BattleEnd( bool bInWin, float GetGold = 0.0f, int OrigGold = 0, int BuffGold = 0, int CharGold = 0 )
	{
		bWin = bInWin;

		// Shows current and maximum keys, e.g. "5 / 30".
		sb.AppendFormat("{0} / {1}", Singleton<AccountInfo>.instance.Account.Key.ToString(), Singleton<AccountInfo>.instance.Account.Key_Max.ToString());
		transform.FindChild("LbRemainedKey").GetComponent<UILabel>().text = sb.ToString();
		sb.Length = 0;

		// A win resets the failure counter and reports 0 only when it was nonzero; a loss
		// increments it and reports it once it passes 1.
		if(bWin)
		{
			//StoryMode 실패카운트 리셋
			if (Singleton<AdFrescaHandler>.instance.StoryFailedCount > 0)
			{
				Singleton<AdFrescaHandler>.instance.StoryFailedCount = 0;
				Singleton<AdFrescaHandler>.instance.SetCustomParameter(8, 0L);
			}

			FailedGuide.SetActive(false);
			
			// Clear before Add, or repeated battles would stack handlers. EventDelegate binds by
			// method name, so renaming OnClickNextMap or OnClickPrevMap breaks the button
			// silently.
			BtNextMission.onClick.Clear();
			BtNextMission.onClick.Add( new EventDelegate( this, "OnClickNextMap"));
			LbNextMission.text = Localization.Get("MissionNext");
			
			if( Singleton<AutoStartBattleController>.instance.bUseAutoStartBattle == false )
			{
				Singleton<AdFrescaHandler>.instance.LoadMarketingMoment(12);
				Singleton<AdFrescaHandler>.instance.ShowMarketingMoment();
			}
		}
		else
		{
			FailedGuide.SetActive(true);
			
			BtNextMission.onClick.Clear();
			BtNextMission.onClick.Add( new EventDelegate( this, "OnClickPrevMap"));
			LbNextMission.text = Localization.Get("MissionPrev");
			
			//StoryMode 실패카운트 설정
			Singleton<AdFrescaHandler>.instance.StoryFailedCount += 1;
			if (Singleton<AdFrescaHandler>.instance.StoryFailedCount > 1)
			{
				Singleton<AdFrescaHandler>.instance.SetCustomParameter(8, (long)Singleton<AdFrescaHandler>.instance.StoryFailedCount);
			}
            // A loss also lowers the auto-start controller's counter through DecreaseDiecCount.
            Singleton<AutoStartBattleController>.instance.DecreaseDiecCount();
			
			if( Singleton<AutoStartBattleController>.instance.bUseAutoStartBattle == false )
			{
				Singleton<AdFrescaHandler>.instance.LoadMarketingMoment(13);
				Singleton<AdFrescaHandler>.instance.ShowMarketingMoment();
			}
		}

		BattleGoldSum = GetGold;
		OrigGlodSum = OrigGold;
		BuffGoldSum = BuffGold;
		CharGoldSum = CharGold;
		// Only one reward is queued: a staged hero wins over a staged item. Each field is cleared
		// afterwards, so the reward is not queued again after the next battle.
		if( GetHeroInfo != null )
		{
			Singleton_PrefabUI<PopupMessageBox_Take>.instance.hInfos.Add( GetHeroInfo );
			GetHeroInfo = null;
		}
		else if( GetItemInfo != null )
		{
			Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.items.Add(ResouceManager.instance.GetResItem(GetItemInfo.ResID));
			GetItemInfo = null;
		}

		// 밑에 retry / restart 들어가기전에 이거 켜줘야됨.
		Singleton<AutoStartBattleController>.instance.bLock = true;
		
		// With no popup opened, OnClickResultWindow is called directly; the count drops to -1,
		// which still passes its check and shows the window.
		PopupCount = 0;
		if (CheckResultPopup() == false)
		{
			OnClickResultWindow(true);
		}

		// Auto-restart starts only outside both tutorials, when auto battle is available and
		// switched on; it then leaves bLock set until EnterBattle or a start failure clears it.
		if( PopupUI_Tutorial2.CheckTutorial() == false &&
			PopupUI_Tutorial.IsTutorial() == false &&
			Singleton<AutoStartBattleController>.instance.CheckHasAutoBattle() &&
			Singleton<AutoStartBattleController>.instance.bUseAutoStartBattle == true  )
		{
			if (WithFriend)
				Singleton<AutoStartBattleController>.instance.StartRestart(OpenSelectFriendPopup);
			else
				Singleton<AutoStartBattleController>.instance.StartRestart(EnterBattle);
		}
		else
		{
			SpAutoStart.spriteName = "AutoStart_button_off";

			Singleton<AutoStartBattleController>.instance.bLock = false;
		}
	}

	/// <summary>
	/// Opens each pending popup and returns whether any opened. Every popup shares
	/// OnClickResultWindow as its close callback. For example, a level-up plus a hero reward makes
	/// PopupCount 2, so the first close returns early and the second shows the window.
	/// </summary>
	private bool CheckResultPopup()
	{
		bool result = false;

		if(Singleton<AccountInfo>.instance.Account.Level != Singleton<AccountInfo>.instance.Account.PrevLevel)
		{
			Singleton<AdFrescaHandler>.instance.LoadMarketingMoment(16);
			Singleton_PrefabUI<PopupUI_AccountLevelUP>.instance.OpenWindow(OnClickResultWindow);
			// PrevLevel is synced at once, so the level-up popup opens only once per level gained.
			Singleton<AccountInfo>.instance.Account.PrevLevel = Singleton<AccountInfo>.instance.Account.Level;

			ResAccountInfo accountInfo = ResouceManager.instance.GetAccountLevelInfo(int.Parse(Singleton<AccountInfo>.instance.Account.Level));
			if(accountInfo != null)
			{

			}

			result = true;
			PopupCount += 1;
		}

		if( Singleton_PrefabUI<PopupMessageBox_Take>.instance.ExistData() == true )
		{
			Singleton_PrefabUI<PopupMessageBox_Take>.instance.OpenMessageBox( OnClickResultWindow, UITextListChat.EMsgSystem.Story, false );
			result = true;
			PopupCount += 1;
		}
		if( Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.ExistData() == true )
		{
			Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.OpenMessageBox( OnClickResultWindow, UITextListChat.EMsgSystem.Story, false, false );
			result = true;
			PopupCount += 1;
		}

		return result;
	}

	

	/// <summary>
	/// Close callback for the result popups, also called directly by BattleEnd; the final call
	/// advances either tutorial, syncs the auto-start sprite, reveals both panels and writes the
	/// gold line.
	/// </summary>
	private void OnClickResultWindow(bool bResult)
	{
		PopupCount -= 1;
		if (PopupCount > 0)
			return;

		if (PopupUI_Tutorial.IsTutorial())
		{
			Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
		}

		if( PopupUI_Tutorial2.CheckTutorial() )
		{
			Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
		}

		if( Singleton<AutoStartBattleController>.instance.bUseAutoStartBattle == true )
			 SpAutoStart.spriteName = "AutoStart_button_on";
		else SpAutoStart.spriteName = "AutoStart_button_off";

	
		UnitResult.gameObject.SetActive(true);
		gameObject.SetActive(true);

		UnitResult.UpdateResult( bWin, true );

		// Only positive bonuses are listed, e.g. base 100, buff 20, char 0 gives "100 ( +20 )";
		// with no bonuses only "100" appears.
		List<int> sepGold = new List<int>();
		sb.Append(OrigGlodSum.ToString());
		if( BuffGoldSum > 0 )
			sepGold.Add( BuffGoldSum );
		if( CharGoldSum > 0 )
			sepGold.Add( CharGoldSum );

        if (sepGold.Count > 0)
        {
            sb.Append(" (");
            for (int i = 0; i < sepGold.Count; i++)
            {
                sb.AppendFormat(" +{0}", sepGold[i]);
            }
            sb.Append(" )");
        }
        LbGoldSum.text = sb.ToString();
        sb.Length = 0;
	}

	public void OnClickRetryMap()
	{
	}

    /// <summary>
    /// Moves the retry index to the next map and returns to the lobby, unless that map does not
    /// exist or its act lies outside 1 through the last chapter's iEndAct.
    /// </summary>
    public void OnClickNextMap()
    {
        if (Singleton<AutoStartBattleController>.instance.bLock == true)
            return;

        if (GC != null)
        {
            int nowIndex = MainLobbyController.iRetryMapIndex + 1;
            ResMap resMap = ResouceManager.instance.GetResMap(nowIndex);
            bool bActIndexError = false;

            if (resMap == null)
            {
                bActIndexError = true;
            }
            else
            {
                // Last chapter index, floored at 0; e.g. 3 chapters gives index 2, and with
                // iEndAct 15 a map in act 16 is refused.
                int max_chapterIndex = Mathf.Max(0, ResouceManager.instance.GetChapterCount() - 1);
                ResChapter resChapter = ResouceManager.instance.GetResChapter(max_chapterIndex);
                if (resChapter != null)
                {
                    if (1 <= resMap.ActIdx &&
                        resMap.ActIdx <= resChapter.iEndAct)
                    {
                        bActIndexError = false;
                    }
                    else
                    {
                        bActIndexError = true;
                    }
                }
                else
                {
                    bActIndexError = true;
                }
            }

            if (bActIndexError)
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NoEnterMaxStoryMode"));
            }
            else
            {
                MainLobbyController.iRetryMapIndex += 1;
                GC.ReturnLobby();
            }

        }
    }

	/// <summary>
	/// After a loss, steps the retry index back one map and returns to the lobby; this does no
	/// bounds check.
	/// </summary>
	public void OnClickPrevMap()
	{
		if (Singleton<AutoStartBattleController>.instance.bLock == true)
			return;
		
		if( GC != null )
		{
			MainLobbyController.iRetryMapIndex -= 1;
			GC.ReturnLobby();
		}
	}

	public void OnClickOK()
	{
		if (Singleton<AutoStartBattleController>.instance.bLock == true)
			return;
		
		if (PopupUI_Tutorial.IsTutorial())
		{
			Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
		}
		if( GC != null )
		{
			GC.ReturnLobby();
		}

		// 로비로 돌아갔으면 재도전 중이었는지 표시도 꺼줍니다.
		MainLobbyController.iRetryMapIndex = 0;
	}

	/// <summary>
	/// Hides both the window and its sibling unit panel, which are always shown and hidden
	/// together.
	/// </summary>
	public void HideObject()
	{
		UnitResult.gameObject.SetActive(false);
		gameObject.SetActive(false);
	}

	public void OnClickForceRetry()
	{
		if (Singleton<AutoStartBattleController>.instance.bLock == true)
			return;

		if (WithFriend)
			OpenSelectFriendPopup(true);
		else
			EnterBattle(true);
	}

	public void OnClickForceRetryWithFriend()
	{
		WithFriend = !WithFriend;
		// bool.GetHashCode returns 1 for true and 0 for false, matching the "> 0" read in InitUI.
		PlayerPrefs.SetInt ("RetryWithFriend", WithFriend.GetHashCode ());
		WithFriendCheck.spriteName = WithFriend ? "check" : "checkpanel";
	}
	
	/// <summary>
	/// Restart path that first lets the player pick a friend party; the popup receives the key cost
	/// for display and calls EnterBattle when it completes.
	/// </summary>
	private void OpenSelectFriendPopup(bool bResult)
	{
		if (bResult)
		{
			int neededKey = GetNeedKey();
			Singleton_PrefabUI<PopupUI_RetrySelectParty>.instance.OpenPopupWindow(neededKey, EnterBattle);
		}
	}

	/// <summary>
	/// Retry gate: checks keys (only when the web client is usable), then deck validity, then hero
	/// inventory, then item inventory. Each failure shows a message and stops. A full inventory
	/// only warns, and confirming still starts through MessageBoxCallBack_Full.
	/// </summary>
	private void EnterBattle(bool bResult)
	{
		if (bResult)
		{
			// Unlocked first, so that after any refusal below the result buttons respond again.
			Singleton<AutoStartBattleController>.instance.bLock = false;

			int key = GetNeedKey();

			// 열쇠 부족시 진행 불가
			if (Singleton<WebClientController>.instance.IsUsable && int.Parse(Singleton<AccountInfo>.instance.Account.Key) < key)
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("CantBattleNeedKey"));
				return;
			}

			// 스토리 진행 불가능
			DeckInfo xDeckInfo = Singleton<AccountInfo>.instance.GetDeckInfo(Singleton<AccountInfo>.instance.currentDeckIndex);
			if (xDeckInfo.IsValid() == false)
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("NeedParty1"));
				return;
			}

			if (Singleton<AccountInfo>.instance.HeroCount >= Singleton<AccountInfo>.instance.Account.MaxHeroInvenCount)
			{
				// 인벤이 꽉 찰 수 있음을 알림.
				string Msg = Localization.Get("FullHeroInventory");
				string Title = Localization.Get("WarningTitle");
				string btYes = Localization.Get("Enter");
				string btNo = Localization.Get("Cancel");
				
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Msg
																			,MessageBoxCallBack_Full
																			,Title,null,null,TextAlignment.Center);
				return;	
			}
			else
			{
				int itemCount = Singleton<AccountInfo>.instance.EquipmentCount_InInventory;
				if (itemCount >= Singleton<AccountInfo>.instance.Account.MaxItemInvenCount)
				{
					// 인벤이 꽉 찰 수 있음을 알림.
					string Msg = Localization.Get("FullEquipmentInventory");
					string Title = Localization.Get("WarningTitle");
					string btYes = Localization.Get("Enter");
					string btNo = Localization.Get("Cancel");
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both, Msg
																				,MessageBoxCallBack_Full
																				,Title,null,null,TextAlignment.Center);
					return;
				}
			}

			RequestStoryModeStart( );	
		}
	}

	private void MessageBoxCallBack_Full( bool bResult )
	{
		if( bResult == true )
		{
			RequestStoryModeStart( );	
		}
	}

	/// <summary>
	/// Locks the buttons, plays the entrance sound and sends the start request. The same callback
	/// handles success and failure. When no protocol object exists, the callback runs with code 0
	/// and the battle starts without a server round trip.
	/// </summary>
	private void RequestStoryModeStart()
	{
        Singleton<AutoStartBattleController>.instance.bLock = true;

		Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_combat_entrance");

		WebProtocol_StoryMode_Start xProtocol = (WebProtocol_StoryMode_Start)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_StoryMode_Start));
		if (xProtocol != null)
		{
			xProtocol.friendUID = Singleton_PrefabUI<PopupUI_RetrySelectParty>.instance.SelectedFriendUID;
			xProtocol.Request(NetworkCallBack_StartStoryMode, NetworkCallBack_StartStoryMode);
		}
		else
		{
			NetworkCallBack_StartStoryMode( 0 );
		}
	}
	
    /// <summary>
    /// On success, stops the current map's music, resets pools and spawn data for the map from
    /// SceneController, records it, and loads the "Loading" scene.
    /// </summary>
    private void NetworkCallBack_StartStoryMode(int iErrorCode)
    {
        if (iErrorCode != 0)
        {
            Singleton<AutoStartBattleController>.instance.bLock = false;
            return;
        }

        ResMap resMap = SceneController.GetMapInfo();
        if (resMap == null)
        {
            return;
        }

        // BG bg Music
        if (string.IsNullOrEmpty(resMap.MusicName) == false)
        {
            Singleton<MusicManager>.instance.StopMusic(SceneController.GetMapInfo().MusicName, 1.0f);
        }

        // 스폰 인덱스 설정
        Utility.Game.PoolClear();
        Singleton<SpawnManager>.instance.SetSpawnData(resMap.SpawnIndex);

        SceneController.SetMapInfo(resMap, SceneController.EBattleMode.Normal);

        // 로딩 설정
        LoadingController.SetLoadSceneInfo(resMap);

        // 마지막으로 들어간 맵 인덱스 기록.
        int lastEnterMapIdx = PlayerPrefs.HasKey("LastEnterMapIdx") ? PlayerPrefs.GetInt("LastEnterMapIdx") : 0;
        // Keeps the highest map index entered; e.g. stored 12, entering map 9 leaves 12, entering
        // 14 stores 14.
        if (resMap.Index > lastEnterMapIdx)
        {
            PlayerPrefs.SetInt("LastEnterMapIdx", resMap.Index);
        }

        Application.LoadLevel("Loading");

        Singleton<AutoStartBattleController>.instance.bLock = false;
    }

	/// <summary>
	/// Turning auto-start off takes effect immediately and unlocks the buttons. Turning it on needs
	/// CheckHasAutoBattle to pass, and the player must confirm in a dialog.
	/// </summary>
	public void OnClickAutoStart()
	{
		if( Singleton<AutoStartBattleController>.instance.bUseAutoStartBattle )
		{
            Singleton<AutoStartBattleController>.instance.bLock = false;
			Singleton<AutoStartBattleController>.instance.DeactiveAutoStartBattle();
            SpAutoStart.spriteName = "AutoStart_button_off";
		}
		else
		{
			if( Singleton<AutoStartBattleController>.instance.CheckHasAutoBattle() == false )
			{
				//열쇠 정보를 가져오지 못했거나 클리어한 스테이지가 모자랄 때
				if(int.Parse(Singleton<AccountInfo>.instance.Account.Level) < Game.AutoRestartLevel )
				{
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm
								, string.Format(Localization.Get("AutoBattleLowLevel"), Game.AutoRestartLevel ) );
				}
				else
				{
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm
								, Localization.Get("HasNotAutoStart") );
				}
			}
			else
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Both
																	,Localization.Get("AskAutoStart")
																	,Callback_ActiveAutoStart );
			}
		}
	}

	/// <summary>
	/// Confirmation callback: locks the buttons, switches auto-start on and begins a restart right
	/// away through the same friend or direct path as BattleEnd.
	/// </summary>
	private void Callback_ActiveAutoStart( bool bResult )
	{
		if( bResult == true )
		{
			Singleton<AutoStartBattleController>.instance.bLock = true;
			Singleton<AutoStartBattleController>.instance.ActiveAutoStartBattle();
            SpAutoStart.spriteName = "AutoStart_button_on";

			if (WithFriend)
				Singleton<AutoStartBattleController>.instance.StartRestart(OpenSelectFriendPopup);
			else
				Singleton<AutoStartBattleController>.instance.StartRestart(EnterBattle);
		}
	}

	/// <summary>
	/// Left empty; this window shows none of these values.
	/// </summary>
	public void SetTakeBattlePoint( int OldPoint, int NewPoint ) {}
	public void SetTowerTimeTitle( string time ) {}
	public void SetTowerPointTitle( double point ) {}
	public void SetTakeETC( string IconName, int amount ) {}
	public void SetArenaKillCount( int iIndex, int KillCount ) {}

	// 재도전에서 사용할 열쇠량 가져오기
	private int GetNeedKey()
	{
		// 맵 정보 가져오기
		ResMap resMap = SceneController.GetMapInfo();
        if (resMap == null)
            return 0;

		// 맵에 설정된 기본 필요 열쇠 수치 가져오기
		int keyDecline = (int)resMap.KeyDecline;
		int needKey = keyDecline;

		// Without a usable web client, the map's base cost is returned unreduced.
		if (Singleton<WebClientController>.instance.IsUsable)
		{
			// 패닉사용시 열쇠차감 계산 - 소비 버프만 더해줍니다.
			int decline = 0;
			// Only consumable buffs of the key-decrease type that pass CheckGlobalBuffCool count.
			// The event buff adds its value too when usable. E.g. base 6, buff 2, event 1 gives 3;
			// reductions totalling 8 give 0.
			for(int i=0; i<Singleton<AccountInfo>.instance.gBuffArray.Length; ++i)
			{
				// 소비 타입만 더해줍니다.
				if(Singleton<AccountInfo>.instance.gBuffArray[i].consumeType == 0)
					continue;
				// 소비 버프의 열쇠감소만 계산합니다.
				ResGlobalBuff buffRes = ResouceManager.instance.GetResGlobalBuff(int.Parse(Singleton<AccountInfo>.instance.gBuffArray[i].BuffIndex));
				if(buffRes.BuffType == ResGlobalBuff.EBuffType.KeyDescrease
					&& Singleton<AccountInfo>.instance.CheckGlobalBuffCool(i) == true)
					decline += (int)buffRes.Value1;
			}

			// 이벤트 버프는 사용가능하면 더해줍니다.
			if(Singleton<AccountInfo>.instance.CheckUseEventBuff())
			{
				ResGlobalBuff buffRes = ResouceManager.instance.GetResGlobalBuff(Singleton<AccountInfo>.instance.eventBuff.BuffIndex);
				if(buffRes != null && buffRes.BuffType == ResGlobalBuff.EBuffType.KeyDescrease)
					decline += (int)buffRes.Value1;
			}

			needKey = Mathf.Max(0, keyDecline - decline);
		}

		return needKey;
	}
	
    // 시스템 처리 이벤트 처리 부분
    public bool PressBackKey()
    {
        if (gameObject.activeSelf == false)
            return false;

        OnClickOK();
        return true;
    }
}
