/*
 * Drives the result screen of an antique-mode battle. InitUI must run first: it caches the
 * widgets, sums the gold bonus rate from active buffs, spawns the unit result panel and hides both
 * panels. SetTakeHero, SetTakeItem or SetTakeETC fill the reward block. BattleEnd then queues the
 * hero or item into the take popups, opens the level-up and reward popups, and shows the screen
 * only after every popup has called back. Retrying checks tickets and inventory space, asks the
 * server to start and loads the loading scene. The shared AutoStartBattleController's bLock flag
 * blocks OK and retry while a restart or request is in progress.
 */
using UnityEngine;
using System.Text;

public class UIBattleMsg_Antique : MonoBehaviour, IUIBattleResult
{
	bool bWin;

	GameController GC;
	
	/// <summary>
	/// Bonus percent summed in InitUI. OnClickResultWindow uses it to split the gold total into a
	/// base part and a bonus part.
	/// </summary>
	float GoldUpRate = 0.0f;
	float BattleGoldSum;
	UILabel LbGoldSum;

	GameObject HeroGetInfo;
	UISprite SpHeroIcon;
	UISprite SpItemIcon;
	UISprite SpETCIcon;
	UISprite SpGradeBG;
	UISprite SpGrade;
	UILabel LbHeroName;
	UILabel LbHeroTitle;

	// 겟헤어로 정보
	HeroInfo	GetHeroInfo;
	EquipmentInfo GetItemInfo;
	UIBattleMsg_UnitResult_Antique UnitResult;

	/// <summary>
	/// Counts the result popups still open. Each closing popup lowers it, and the screen appears
	/// once it is no longer above zero.
	/// </summary>
	int PopupCount = 0;
	UISprite SpAutoStart;

	UISprite WithFriendCheck;
	/// <summary>
	/// Saved under the PlayerPrefs key RetryWithFriend as 1 or 0. It picks whether a retry opens
	/// party selection first.
	/// </summary>
	bool WithFriend;
	StringBuilder sb = new StringBuilder();
	
	public void InitUI( GameController InGC )
	{
		GC = InGC;

		LbGoldSum = transform.FindChild("PowderSumInfo/LB_GoldSum").GetComponent<UILabel>();

		HeroGetInfo = transform.FindChild( "HeroGetInfo" ).gameObject;
		SpHeroIcon = HeroGetInfo.transform.FindChild("SP_HeroIcon").GetComponent<UISprite>();
		SpHeroIcon.gameObject.SetActive( false );
		SpETCIcon = HeroGetInfo.transform.FindChild("SP_ETCIcon").GetComponent<UISprite>();
		SpETCIcon.gameObject.SetActive( false );
		SpItemIcon = HeroGetInfo.transform.FindChild( "SP_ItemIcon" ).GetComponent<UISprite>();
		SpItemIcon.gameObject.SetActive( false );
		LbHeroName = HeroGetInfo.transform.FindChild( "LB_HeroName" ).GetComponent<UILabel>();
		LbHeroTitle = HeroGetInfo.transform.FindChild( "LB_HeroTitle" ).GetComponent<UILabel>();
		SpGrade	= HeroGetInfo.transform.FindChild("SP_HeroItemGrade").GetComponent<UISprite>();
		SpGradeBG = HeroGetInfo.transform.FindChild("SpGradeBG").GetComponent<UISprite>();
		HeroGetInfo.SetActive(false);

		//CoinSumInfo
		if ( Singleton<WebClientController>.instance.IsUsable )
		{
			// Skips buffs whose consumeType is 0. A remaining buff adds its Value1 only if it is a
			// gold or relic boost and CheckGlobalBuffCool passes for its index.
			for( int i = 0; i < Singleton<AccountInfo>.instance.gBuffArray.Length; i++ )
			{
				if( Singleton<AccountInfo>.instance.gBuffArray[i].consumeType == 0 )
					continue;
	
				ResGlobalBuff resBuff = ResouceManager.instance.GetResGlobalBuff(int.Parse(Singleton<AccountInfo>.instance.gBuffArray[i].BuffIndex));
				if( resBuff.BuffType == ResGlobalBuff.EBuffType.GoldGetUp
				    || resBuff.BuffType == ResGlobalBuff.EBuffType.RelicUp )
				{
					if( Singleton<AccountInfo>.instance.CheckGlobalBuffCool( i ) )
					{
						GoldUpRate += resBuff.Value1;
					}
				}
			}

			// The event buff adds its Value1 under the same type rule, but only if its resource
			// entry exists.
			if( Singleton<AccountInfo>.instance.CheckUseEventBuff() )
			{
				ResGlobalBuff ev = ResouceManager.instance.GetResGlobalBuff(Singleton<AccountInfo>.instance.eventBuff.BuffIndex);
				if( ev != null )
				{
					if( ev.BuffType == ResGlobalBuff.EBuffType.GoldGetUp
					    || ev.BuffType == ResGlobalBuff.EBuffType.RelicUp )
					{
						GoldUpRate += ev.Value1;
					}
				}
			}
		}

		SpAutoStart = transform.FindChild("RightWindow/BT_AutoStart/Background").GetComponent<UISprite>();

		WithFriendCheck	= transform.FindChild("CheckRetryWithFriend/SpCheck").GetComponent<UISprite>();
		// A missing key counts as off.
		WithFriend = ( PlayerPrefs.HasKey( "RetryWithFriend" ) ? PlayerPrefs.GetInt( "RetryWithFriend" ) : 0 ) > 0;
		WithFriendCheck.spriteName = ( WithFriend ? "check" : "checkpanel" );

		// Creates the unit result panel as a sibling of this screen at local origin and unit
		// scale. It is then bound to the hero chosen for the antique run.
		GameObject UnitPrefab	= Instantiate( Resources.Load("Prefabs/UI/PnBattleResulUnit_Antique" ), Vector3.zero, Quaternion.identity ) as GameObject;
		UnitPrefab.transform.parent = transform.parent;
		UnitPrefab.transform.localPosition = Vector3.zero;
		UnitPrefab.transform.localScale = Vector3.one;

		UnitResult = UnitPrefab.GetComponent<UIBattleMsg_UnitResult_Antique>();
		UnitResult.InitUI();

		HeroInfo heroInfo	= Singleton<AccountInfo>.instance.GetHero( Singleton<AccountInfo>.instance.antiqueSelHeroUID );
		UnitResult.SetHero( heroInfo );

		// sb is shared by every text builder in the class, so it is emptied after each use.
		sb.AppendFormat( Localization.Get( "RemainedCount" ), Singleton<AccountInfo>.instance.Account.Relic_TicketCount, Singleton<AccountInfo>.instance.Account.Relic_TicketMax );
		transform.FindChild("LbRemainedCount").GetComponent<UILabel>().text = sb.ToString();
		sb.Length = 0;

		UnitResult.gameObject.SetActive(false);
		// Both panels stay hidden until OnClickResultWindow shows them.
		this.gameObject.SetActive(false);
	}

	public void SetTakeHero( HeroInfo hInfo )
	{
		HeroGetInfo.SetActive(true);
		GetHeroInfo = hInfo;
		LbHeroTitle.text = Localization.Get( "MissionResultHeroInfo" );

		ResCreature	res = ResouceManager.instance.GetRes( hInfo.ResID );

		SpHeroIcon.gameObject.SetActive(true);
		SpHeroIcon.spriteName = res.IconName;
		LbHeroName.text = res.GetHeroName(0);

        // Grade 3, for example, yields the background sprite Hero_base03.
        sb.AppendFormat("Hero_base0{0}", hInfo.Grade);
        SpGradeBG.spriteName = sb.ToString();
        sb.Length = 0;
		SpGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby((int)hInfo.Grade, hInfo.Is2ndTranscend );
	}
	
	public void SetTakeItem( EquipmentInfo item )
	{
		HeroGetInfo.SetActive(true);
		GetItemInfo = item;
		LbHeroTitle.text = Localization.Get( "MissionResultItemInfo" );

		ItemRes res = ResouceManager.instance.GetResItem( item.ResID );
		SpItemIcon.gameObject.SetActive(true);
		SpItemIcon.spriteName = res.ItemIconName;
		LbHeroName.text = res.ItemName;
		sb.AppendFormat( "Hero_base0{0}", (int)item.Grade );
		SpGradeBG.spriteName = sb.ToString();
		sb.Length = 0;
		SpGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby( (int)item.Grade, false );
	}

	public void SetTakeETC( string IconName, int amount )
	{
		HeroGetInfo.SetActive(true);

		// Non-equipment rewards have no grade, so both grade sprites are hidden. SetTakeHero and
		// SetTakeItem do not turn them back on.
		SpGradeBG.gameObject.SetActive( false );
		SpGrade.gameObject.SetActive( false );

		SpETCIcon.gameObject.SetActive(true);
		LbHeroTitle.text = Localization.Get( "MissionResultItemInfo" );
		sb.AppendFormat( "+{0}", amount );
		LbHeroName.text = sb.ToString();
		sb.Length = 0;
		SpETCIcon.spriteName = IconName;
	}

	/// <summary>
	/// A loss lowers the auto-battle controller's count. The gold total is kept for display once
	/// the popups are closed.
	/// </summary>
	public void BattleEnd( bool bInWin, float GetGold = 0.0f, int OrigGold = 0,  int BuffGold = 0, int CharGold = 0 )
	{
		bWin = bInWin;
		BattleGoldSum = GetGold;

		if( !bWin )
			Singleton<AutoStartBattleController>.instance.DecreaseDiecCount();

		// A hero takes precedence over an item. The field is cleared after queuing, so a later
		// BattleEnd does not add it again.
		if( GetHeroInfo != null )
		{
			Singleton_PrefabUI<PopupMessageBox_Take>.instance.hInfos.Add( GetHeroInfo );
			GetHeroInfo = null;
		}
		else if( GetItemInfo != null )
		{
			Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.items.Add( ResouceManager.instance.GetResItem(GetItemInfo.ResID) );
			GetItemInfo = null;
		}

		// Locks OK and retry while the popups and any automatic restart run.
		Singleton<AutoStartBattleController>.instance.bLock = true;

		// When no popup opens, the callback runs at once: the count goes from 0 to -1, which is
		// not above zero, so the screen appears right away.
		PopupCount = 0;
		if( CheckResultPopup() == false )
			OnClickResultWindow( true );

		// With auto battle available and switched on, the restart goes through party selection or
		// straight to EnterBattle, depending on WithFriend. Otherwise the lock is released and the
		// button shows off.
		if( Singleton<AutoStartBattleController>.instance.CheckHasAutoBattle() && Singleton<AutoStartBattleController>.instance.bUseAutoStartBattle )
		{
			if( WithFriend )
				Singleton<AutoStartBattleController>.instance.StartRestart( OpenSelectFriendPopup );
			else
				Singleton<AutoStartBattleController>.instance.StartRestart( EnterBattle );
		}
		else
		{
			Singleton<AutoStartBattleController>.instance.bLock = false;
			SpAutoStart.spriteName = "AutoStart_button_off";
		}
	}

	// 결과창에 띄울 윈도우 검사
	bool CheckResultPopup()
	{
		// Each popup opened here adds to PopupCount and calls OnClickResultWindow when it closes.
		// The level-up popup appears only once per level change, because PrevLevel is set to the
		// new level.
		bool bPopup = false;

        if (Singleton<AccountInfo>.instance.Account.Level != Singleton<AccountInfo>.instance.Account.PrevLevel)
        {
            Singleton<AdFrescaHandler>.instance.LoadMarketingMoment(16);

            Singleton_PrefabUI<PopupUI_AccountLevelUP>.instance.OpenWindow(OnClickResultWindow);
            Singleton<AccountInfo>.instance.Account.PrevLevel = Singleton<AccountInfo>.instance.Account.Level;

            ResAccountInfo rAinfo = ResouceManager.instance.GetAccountLevelInfo(int.Parse(Singleton<AccountInfo>.instance.Account.Level));
            if (rAinfo != null)
            {
            }
            bPopup = true;
            ++PopupCount;
        }

		if( Singleton_PrefabUI<PopupMessageBox_Take>.instance.ExistData() )
		{
			Singleton_PrefabUI<PopupMessageBox_Take>.instance.OpenMessageBox( OnClickResultWindow, UITextListChat.EMsgSystem.Antique );
			bPopup = true;
			++PopupCount;
		}

		if( Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.ExistData() )
		{
			Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.OpenMessageBox( OnClickResultWindow, UITextListChat.EMsgSystem.Antique, false, false );
			bPopup = true;
			++PopupCount;
		}

		return bPopup;
	}

	void OnClickResultWindow( bool bResult )
	{
		// With two popups, the first close leaves 1 and returns. The second leaves 0 and shows the
		// result.
		PopupCount--;
		if( PopupCount > 0 )
			return;

		UnitResult.gameObject.SetActive(true);
		this.gameObject.SetActive(true);
		UnitResult.UpdateResult( bWin );

		if ( Singleton<AutoStartBattleController>.instance.bUseAutoStartBattle )
			SpAutoStart.spriteName = "AutoStart_button_on";
		else
			SpAutoStart.spriteName = "AutoStart_button_off";

		if( GoldUpRate > 0.0f )
		{
			// Reverses the bonus to get the base gold. A total of 150 at a 50 percent rate gives
			// 150 / 1.5 = 100, shown as "100 (+50)".
			float orfGold = BattleGoldSum / (1.0f + GoldUpRate / 100.0f );	
			sb.AppendFormat( "{0} (+{1})", (int)orfGold, (int)(BattleGoldSum - orfGold) );
			LbGoldSum.text = sb.ToString();
			sb.Length = 0;
		}
		else
		{
			// With no bonus, the total is rounded up.
			LbGoldSum.text = Mathf.CeilToInt(BattleGoldSum).ToString();
		}
	}

	public void HideObject()
	{
		UnitResult.gameObject.SetActive(false);
		this.gameObject.SetActive(false);
	}
	
	public void OnClickOK()
	{
		// Ignored while locked, so the player cannot leave during a restart or request.
		if ( Singleton<AutoStartBattleController>.instance.bLock == true )
			return;

		if ( GC != null )
			GC.ReturnLobby();

		// Resets the lobby's retry map index when going back to the lobby.
		MainLobbyController.iRetryMapIndex = 0;	
	}

	public void OnClickForceRetry()
	{
		if( Singleton<AutoStartBattleController>.instance.bLock == true )
			return;

		if( WithFriend )
			OpenSelectFriendPopup( true );
		else
			EnterBattle( true );
	}

	public void OnClickForceRetryWithFriend()
	{
		WithFriend = !WithFriend;
		// bool.GetHashCode returns 1 for true and 0 for false, which matches the > 0 test in
		// InitUI.
		PlayerPrefs.SetInt( "RetryWithFriend", WithFriend.GetHashCode() );
		WithFriendCheck.spriteName = ( WithFriend ? "check" : "checkpanel" );
	}

	void OpenSelectFriendPopup( bool bResult )
	{
		// Only a true result opens party selection, and the selection popup hands its result on to
		// EnterBattle.
		if ( bResult == true )
			Singleton_PrefabUI<PopupUI_RetryAntiqueSelectParty>.instance.OpenPopupWindow( EnterBattle );
	}

	void EnterBattle( bool bResult )
	{
		if ( bResult == false )
			return;

		// Releases the lock first, so the message boxes below can be answered.
		Singleton<AutoStartBattleController>.instance.bLock = false;

		// With no relic tickets left, only a notice is shown and nothing starts.
		if ( Singleton<AccountInfo>.instance.Account.Relic_TicketCount <= 0 )
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get( "ArenaLowCount" ), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
		}
		else if ( Singleton<AccountInfo>.instance.HeroCount >= (int)Singleton<AccountInfo>.instance.Account.MaxHeroInvenCount )
		{
			// A full hero or equipment inventory only warns. Confirming goes on to RequestStart
			// through MessageBoxCallBack_Full.
			string		strTitle = Localization.Get( "FullHeroInventory" );
			string		strCaption = Localization.Get( "WarningTitle" );
			string		strYes = Localization.Get( "Enter" );
			string		strNo = Localization.Get( "Cancel" );

			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Both, strTitle, MessageBoxCallBack_Full, strCaption, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
		}
		else 
		{
			int	iEquiptCount = Singleton<AccountInfo>.instance.EquipmentCount_InInventory;

			if ( iEquiptCount >= (int)Singleton<AccountInfo>.instance.Account.MaxItemInvenCount )
			{
				string		strTitle = Localization.Get( "FullEquipmentInventory" );
				string		strCaption = Localization.Get( "WarningTitle" );
				string		strYes = Localization.Get( "Enter" );
				string		strNo = Localization.Get( "Cancel" );
				
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Both, strTitle, MessageBoxCallBack_Full, strCaption, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
			}
			else
				RequestStart(); 
		}
	}

	void MessageBoxCallBack_Full( bool bResult )
	{
		if ( bResult == true )
			RequestStart();
	}

	void RequestStart()
	{
		// Locks OK and retry until the server answers.
		Singleton<AutoStartBattleController>.instance.bLock = true;

		Singleton<SoundManager>.instance.Active(null, "sound_Ui_lobby_combat_entrance");

		// 네트워크
		WebProtocol_AntiqueStart webProtocol	= (WebProtocol_AntiqueStart)Singleton<WebClientController>.instance.GetProtocol( typeof( WebProtocol_AntiqueStart ) );

		// The same callback handles success and failure, and the error code decides. Without a
		// protocol object, the start goes ahead as a success.
		if( webProtocol != null ) 
            webProtocol.Request(NetworkCallBack_StartMode, NetworkCallBack_StartMode);
		else
		{
			NetworkCallBack_StartMode( (int)WebServerErrorCode.ERRORCODE_SUCCESS );
		}
	}

	void NetworkCallBack_StartMode( int iErrorCode )
	{
		if( iErrorCode == (int)WebServerErrorCode.ERRORCODE_SUCCESS )
		{
			// On success it stops the map music, clears the pool, loads the map's spawn data and
			// marks the mode as Antique before the loading scene loads.
			ResMap mapInfo = SceneController.GetMapInfo();

			if( mapInfo == null )
				return;

			if( !string.IsNullOrEmpty( mapInfo.MusicName ) )
			{
				Singleton<MusicManager>.instance.StopMusic( SceneController.GetMapInfo().MusicName, 1.0f );
			}

			Utility.Game.PoolClear();

			// 새로운 웨이브 파일 설정
			Singleton<SpawnManager>.instance.SetSpawnData( mapInfo.SpawnIndex );
			
			// 게임 내용
			SceneController.SetMapInfo( mapInfo, SceneController.EBattleMode.Antique );
			
			LoadingController.SetLoadSceneInfo( mapInfo );
			Application.LoadLevel( "Loading" );
		}

		// Releases the lock for both success and error codes.
		Singleton<AutoStartBattleController>.instance.bLock = false;
	}

	/// <summary>
	/// Interface members that this result screen does not use, left empty.
	/// </summary>
	public void SetArenaKillCount( int iIndex, int KillCount )
	{ }

	public void SetTakeBattlePoint( int OldPoint, int NewPoint )
	{}

	public void SetTowerTimeTitle( string time )
	{}

	public void SetTowerPointTitle( double point )
	{}
	
	/// <summary>
	/// Turning auto start off needs no check. Turning it on needs a usable auto-battle item, a
	/// level of at least AutoRestartLevel, and a confirmation.
	/// </summary>
	public void OnClickAutoStart()
	{
		if( Singleton<AutoStartBattleController>.instance.bUseAutoStartBattle == true )
		{
			Singleton<AutoStartBattleController>.instance.bLock = false;
			Singleton<AutoStartBattleController>.instance.DeactiveAutoStartBattle();
			SpAutoStart.spriteName = "AutoStart_button_off";
		}
		else
		{
			if ( Singleton<AutoStartBattleController>.instance.CheckHasAutoBattle() == false )
			{
				if ( int.Parse(Singleton<AccountInfo>.instance.Account.Level) < Utility.Game.AutoRestartLevel )
				{
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, string.Format( Localization.Get("AutoBattleLowLevel"), Utility.Game.AutoRestartLevel ), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
				}
				else
				{
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get("HasNotAutoStart"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
				}
			}
			else
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Both, Localization.Get("AskAutoStart") , Callback_ActiveAutoStart, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );
			}
		}
	}

	void Callback_ActiveAutoStart( bool bResult )
	{
		if ( bResult == true )
		{
			// After confirmation it locks, switches auto battle on and starts the first restart by
			// the same WithFriend rule that BattleEnd uses.
			Singleton<AutoStartBattleController>.instance.bLock = true;

			Singleton<AutoStartBattleController>.instance.ActiveAutoStartBattle();

			SpAutoStart.spriteName = "AutoStart_button_on";

			if( WithFriend )
				Singleton<AutoStartBattleController>.instance.StartRestart( OpenSelectFriendPopup );
			else
				Singleton<AutoStartBattleController>.instance.StartRestart( EnterBattle );
		}
	}

	public bool PressBackKey()
	{
		// Returns false while hidden so the back key goes to other handlers. Otherwise it acts
		// like OK and reports the key as handled.
		if ( gameObject.activeSelf == false )
			return false;

		OnClickOK();
		return true;
	}

}
