/*
 * Drives the result screen shown after a hero-versus battle. InitUI finds the labels, spawns a
 * separate unit-result panel beside this object, fills four hero slots from the controller's
 * units, and hides both. SetTakeBattlePoint must run before BattleEnd, because BattleEnd animates
 * the current-point label from the stored old point to the new one. BattleEnd then chooses
 * friend-match or ranked behaviour from the scene mode, and either hands EnterBattle to the
 * auto-start controller or clears that controller's lock. The lock is shared state: while it is
 * set, OK and restart clicks are ignored, and EnterBattle and AckHeroBattleStart set and clear it
 * around the start request.
 */
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIBattleMsg_BattleHero : MonoBehaviour, IUIBattleResult
{
	private GameController GC;
	/// <summary>
	/// One builder is shared by every formatting step in this class, including the coroutine, so
	/// each use resets it with Length = 0 to keep text from piling up.
	/// </summary>
	StringBuilder sb = new StringBuilder();

	/// <summary>
	/// The panel is a separate instantiated object parented to this object's parent, so it must be
	/// shown and hidden together with this one.
	/// </summary>
	UIBattleMsg_UnitResult UnitResult;

	// 영웅 대전
	GameObject HeroBattleResult;
	UILabel LbCurPoint, LbIncPoint, LbOldPoint, LbResultMsg;
	/// <summary>
	/// These are stored by SetTakeBattlePoint and read by BattleEnd for the score animation; they
	/// stay 0 if SetTakeBattlePoint never ran.
	/// </summary>
	int OldPoint, NewPoint;

	/// <summary>
	/// This is computed once in InitUI, so GC has to be assigned first.
	/// </summary>
	bool bIsKakaoVS;
	
	// 자동대전
	UISprite SpAutoStart;

	public void		InitUI( GameController InGC )
	{
		GC = InGC;

		HeroBattleResult = transform.FindChild( "HeroBattleResultInfo" ).gameObject;
		LbCurPoint = HeroBattleResult.transform.FindChild( "LB_CurPoint" ).GetComponent<UILabel>();
		LbIncPoint = HeroBattleResult.transform.FindChild( "LB_IncPoint" ).GetComponent<UILabel>();
		LbOldPoint = HeroBattleResult.transform.FindChild( "LB_OldPoint" ).GetComponent<UILabel>();
		LbResultMsg = HeroBattleResult.transform.FindChild( "LB_ResultMsg" ).GetComponent<UILabel>();

		HeroBattleResult.SetActive( false );

		bIsKakaoVS = IsKakaoFriend_VS();
		transform.FindChild( "FriendBattleResultInfo" ).gameObject.SetActive( false );
		transform.FindChild( "RightWindow/BT_SendMessage" ).gameObject.SetActive( false );

		GameObject loadObj = Instantiate( Resources.Load( "Prefabs/UI/PnBattleResulUnit" ) , Vector3.zero , Quaternion.identity ) as GameObject;
		loadObj.transform.parent = transform.parent;
		loadObj.transform.localPosition = Vector3.zero;
		loadObj.transform.localScale = Vector3.one;

		UnitResult = loadObj.GetComponent<UIBattleMsg_UnitResult>();
		UnitResult.InitUI();


		// In friend matches the retry, auto-start and remaining-count widgets are hidden and
		// SpAutoStart stays null, which is why BattleEnd checks it for null.
		if( SceneController.Mode == SceneController.EBattleMode.FriendVS )
		{
			transform.FindChild( "RightWindow/BT_Retry" ).gameObject.SetActive( false );
			transform.FindChild( "RightWindow/BT_AutoStart" ).gameObject.SetActive( false );
			transform.FindChild( "LbRemainedCount" ).gameObject.SetActive( false );
		}
		else
		{
			SpAutoStart = transform.FindChild( "RightWindow/BT_AutoStart/Background" ).GetComponent<UISprite>();
		}

		// 장착한 영웅 전체 초기화.. 
		int HeroIndex = 0;
		// HeroIndex lives outside the loops so the second loop continues where this one stops. For
		// example, with 3 units, slots 0 to 2 get heroes and slot 3 is set to null.
		for( ; HeroIndex < GC.MyUnits.Count ; HeroIndex++ )
		{
			Unit unit = GC.MyUnits[ HeroIndex ];
			UnitResult.SetHero( HeroIndex , unit.heroInfo );
		}

		for( ; HeroIndex < 4 ; HeroIndex++ )
			UnitResult.SetHero( HeroIndex , null );

		UnitResult.gameObject.SetActive( false );
		this.gameObject.SetActive( false );
	}

	/// <summary>
	/// Returns true only when GC exists, the opponent UID is in the friend list with type
	/// KakaoOrBand, and the handler returns an entry for its TypeUserID; a miss at any step returns
	/// false.
	/// </summary>
	bool IsKakaoFriend_VS()
	{
		if( GC == null )
			return false;

		FriendInfo Info = Singleton< AccountInfo >.instance.FindFriend( GC.GetVS_UID() );
		if( Info == null )
			return false;

		if( Info.Type != FriendInfo.FriendType.KakaoOrBand )
			return false;
		
		KakaoFriends.Friend friend = Singleton< KakaoHandler >.instance.GetKakaoFriend( Info.TypeUserID );
		if( friend == null )
			return false;

		return true;
	}

	/// <summary>
	/// The send button shows only when bIsKakaoVS is set, and only in that case is the description
	/// filled. On a loss the description label is also hidden, and the title gets a red color tag.
	/// </summary>
	void InitFriendBattleUI( bool bWin )
	{
		GameObject BT_SendMsg = transform.FindChild( "RightWindow/BT_SendMessage" ).gameObject;
		GameObject obj = transform.FindChild( "FriendBattleResultInfo" ).gameObject;
		UILabel LbDesc = obj.transform.FindChild( "LB_Desc" ).GetComponent<UILabel>();
		UILabel LbTitle = obj.transform.FindChild( "LB_Title" ).GetComponent<UILabel>();
		LbDesc.text = string.Empty;

		obj.SetActive( true );
		if( bIsKakaoVS )
		{
			BT_SendMsg.SetActive( true );
		}
		else
		{
			BT_SendMsg.SetActive( false );
		}
		
		if( bWin )
		{
			if( bIsKakaoVS )
			{
				string fmt = string.Format( Localization.Get( "FriendVSBodyText" ) , Localization.Get( "WinMsg" ) );
				LbDesc.text = fmt;
			}

			LbTitle.text = Localization.Get( "FriendModeWin" );
		}
		else
		{
			if( bIsKakaoVS )
			{
				string fmt = string.Format( Localization.Get( "FriendVSBodyText" ) , Localization.Get( "LoseMsg" ) );
				LbDesc.text = fmt;
				LbDesc.gameObject.SetActive( false );
			}

			LbTitle.text = string.Format( "[FF0000]{0}" , Localization.Get( "FriendModeFailed" ) );
		}
	}

	/// <summary>
	/// Example: old 1200 and new 1250 give an increase of 50 and a yellow win line built with 1250
	/// plus "!!!". An increase of 0 or less takes the red failure branch.
	/// </summary>
	public void		SetTakeBattlePoint( int InOldPoint , int InNewPoint )
	{
		OldPoint = InOldPoint;
		NewPoint = InNewPoint;

		HeroBattleResult.SetActive( true );

		sb.AppendFormat( Localization.Get( "HeroModeResultOldPoint" ) , OldPoint );
		LbOldPoint.text = sb.ToString();
		sb.Length = 0;

		int IncPoint = ( NewPoint - OldPoint );
		sb.AppendFormat( Localization.Get( "HeroModeResultIncPoint" ) , IncPoint );
		LbIncPoint.text = sb.ToString();
		sb.Length = 0;

		if( IncPoint > 0 )
		{
			sb.Append( "[FFFF00]" );
			sb.AppendFormat( Localization.Get( "HeroModeWin" ) , NewPoint );
		}
		else
		{
			sb.Append( "[FF0000]" );
			sb.AppendFormat( Localization.Get( "HeroModeFailed" ) , NewPoint );
		}

		sb.Append( "!!!" );

		LbResultMsg.text = sb.ToString();
		sb.Length = 0;
	}

	/// <summary>
	/// Redraws the label every 0.05 s with a value lerped linearly from From to To, truncated by
	/// the int cast. For example, 1000 to 1100 over 1.5 s shows 1050 at 0.75 s. Once the elapsed
	/// time passes IncMaxTime, it writes exactly To and stops. Time.time and WaitForSeconds both
	/// follow Time.timeScale.
	/// </summary>
	IEnumerator AnimateRaiseScore( UILabel lb , string format , int From , int To , float IncMaxTime )
	{
		float StartTime = Time.time;
		int	Score = From;

		while( true )
		{
			float t = Time.time - StartTime;
			if( IncMaxTime < t )
			{
				sb.AppendFormat( format , To );
				lb.text = sb.ToString();
				sb.Length = 0;
				break;
			}

			Score = (int)Mathf.Lerp( (float)From , (float)To , t / IncMaxTime );
			sb.AppendFormat( format , Score );
			lb.text = sb.ToString();
			sb.Length = 0;

			yield return new WaitForSeconds( 0.05f );
		}
	}

	// 대전 끝..
	public void		BattleEnd( bool bInWin , float GetGold = 0.0f , int OrigGold = 0 , int BuffGold = 0 , int CharGold = 0 )
	{
		// The lock is raised first so buttons ignore clicks while the screen is set up. It is
		// cleared near the end unless an auto restart takes over.
		Singleton< AutoStartBattleController >.instance.bLock = true;

		UnitResult.gameObject.SetActive( true );
		this.gameObject.SetActive( true );

		// 남은 횟수 설정..
		sb.AppendFormat( Localization.Get( "RemainedCount" ) , Singleton<AccountInfo>.instance.Account.HeroBattleCount , Singleton<AccountInfo>.instance.Account.HeroBattleMax );
		transform.FindChild( "LbRemainedCount" ).GetComponent<UILabel>().text = sb.ToString();
		sb.Length = 0;

		// Uses OldPoint and NewPoint, stored earlier by SetTakeBattlePoint.
		StartCoroutine( AnimateRaiseScore( LbCurPoint , Localization.Get( "HeroModeResultCurPoint" ) , OldPoint , NewPoint , 1.5f ) );

		if( SceneController.Mode == SceneController.EBattleMode.FriendVS )
		{
			// 다시하기 버튼 & 지도 진행 보이지 않게 하기..
			transform.FindChild( "RightWindow/BT_Retry" ).gameObject.SetActive( false );
			InitFriendBattleUI( bInWin );
		}
		else
		{
			Singleton< SoundManager >.instance.Active( null , "sound_Ui_combat_result_count" );
		}

		// Sets normal time scale, which the score animation's timing depends on.
		Time.timeScale = 1.0f;

		// 결과 화면 업데이트	
		UnitResult.UpdateResult( bInWin , bAnim: false );

		// 나머지 정보..
		CheckResultPopup();

		// Auto restart happens only outside friend matches, and only when the controller has an
		// auto battle and auto-start is on. In that case EnterBattle becomes the callback and the
		// lock stays set. Otherwise the lock is released so the buttons respond.
		if( SceneController.Mode != SceneController.EBattleMode.FriendVS && Singleton<AutoStartBattleController>.instance.CheckHasAutoBattle() && Singleton< AutoStartBattleController >.instance.bUseAutoStartBattle )
			Singleton< AutoStartBattleController >.instance.StartRestart( new ResultDelegate( EnterBattle ) );
		else Singleton< AutoStartBattleController >.instance.bLock = false;

		// 오토스타트 버튼 관련 설정..
		if( SpAutoStart != null )
		{
			if( Singleton<AutoStartBattleController>.instance.bUseAutoStartBattle )
			{
				SpAutoStart.spriteName = "AutoStart_button_on";
			}
			else
			{
				SpAutoStart.spriteName = "AutoStart_button_off";
			}
		}
	}

	/// <summary>
	/// When Level differs from PrevLevel, this triggers the marketing moment and the level-up
	/// popup, then copies Level into PrevLevel so the popup appears once per change. Level is a
	/// string parsed with int.Parse, which throws on non-numeric text.
	/// </summary>
	void CheckResultPopup()
	{
		if( Singleton< AccountInfo >.instance.Account.Level != Singleton< AccountInfo >.instance.Account.PrevLevel )
		{
			Singleton< AdFrescaHandler >.instance.LoadMarketingMoment( 16 );
			Singleton_PrefabUI<PopupUI_AccountLevelUP>.instance.OpenWindow(null);

			Singleton< AccountInfo >.instance.Account.PrevLevel = Singleton< AccountInfo >.instance.Account.Level;

			ResAccountInfo LevelInfo = ResouceManager.instance.GetAccountLevelInfo( int.Parse( Singleton< AccountInfo >.instance.Account.Level ) );
		}
	}

	public void		HideObject()
	{
		UnitResult.gameObject.SetActive( false );
		this.gameObject.SetActive( false );
	}

	// UI 이벤트 핸들러 함수..

	// 확인 버튼 눌렸을 때..
	public void		OnClickOK()
	{
		if( Singleton<AutoStartBattleController>.instance.bLock )
			return;
		if( GC != null )
			GC.ReturnLobby();

		MainLobbyController.iRetryMapIndex = 0;
	}

	public void		OnClick_SendKakaoMessage()
	{
	}

	void	MessageBoxCallback_SendMessage( bool bResult )
	{
		OnClickOK();
	}

	/// <summary>
	/// Both send callbacks close the waiting indicator. Success goes straight to OnClickOK, while
	/// an error first shows a confirm box whose callback also reaches OnClickOK.
	/// </summary>
	void	onSendMessageComplete()
	{
		Singleton_PrefabUI<WaitingIndicator>.instance.Close();
		MessageBoxCallback_SendMessage( true );
	}

	void	onSendMessageError( string status , string message )
	{
		Singleton_PrefabUI<WaitingIndicator>.instance.Close();

		// The error text is looked up by appending status to "KakaoError".
		string fmt = string.Format( Localization.Get( "NotSendKakaoMessage" ) , Localization.Get( "KakaoError" + status ) );

		Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm , fmt , MessageBoxCallback_SendMessage , null , null , null , TextAlignment.Center , "Sound_Ui_lobby_button_click" );
	}

	#region 관련 없는 함수들..
	/// <summary>
	/// These are interface members that this screen leaves empty.
	/// </summary>
	public void		SetTakeHero( HeroInfo hInfo )
	{}

	public void		SetTakeItem( EquipmentInfo item )
	{}
	public void		SetTowerTimeTitle( string time )
	{}

	public void SetTowerPointTitle( double point )
	{ }
	public void		SetTakeETC( string IconName , int amount )
	{}

	public void		SetArenaKillCount( int iIndex , int KillCount )
	{}
	#endregion 

	/// <summary>
	/// Ignored in friend matches and while locked; otherwise it takes the same path as an auto
	/// restart.
	/// </summary>
	public void OnClickRestart()
	{
		if( SceneController.Mode == SceneController.EBattleMode.FriendVS || Singleton<AutoStartBattleController>.instance.bLock )
			return;

		EnterBattle( true );
	}

	/// <summary>
	/// A false result does nothing. The lock is cleared first so the buttons work again if the
	/// count check below stops the flow. It is raised again just before the request, and
	/// AckHeroBattleStart clears it.
	/// </summary>
	void EnterBattle( bool bResult )
	{
		if( bResult )
		{
			Singleton<AutoStartBattleController>.instance.bLock = false;
			// 클라이언트에서 입장 횟수 체크..
			if( Singleton<AccountInfo>.instance.Account.HeroBattleCount <= 0 )
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm , Localization.Get( "ArenaLowCount" ) , null , null , null , null , TextAlignment.Center , "Sound_Ui_lobby_button_click" );
				return;
			}

			Singleton< AutoStartBattleController >.instance.bLock = true;

			WebProtocol_HeroBattleStart HeroBattle = Singleton< WebClientController >.instance.GetProtocol( typeof( WebProtocol_HeroBattleStart ) ) as WebProtocol_HeroBattleStart;
			if( HeroBattle != null )
			{
				HeroBattle.bIsFriendBattle = false;
				// This index must match the 1001 that AckHeroBattleStart looks up.
				HeroBattle.mapIndex = "1001";
				HeroBattle.Request( AckHeroBattleStart , AckHeroBattleStart );
			}
		}
	}

	/// <summary>
	/// Used as both the success and the error callback. Error code 0 loads the map, stops the
	/// current music if the target map names one, clears the pool, sets HeroVS mode and loads the
	/// "Loading" scene. A nonzero code only releases the lock.
	/// </summary>
	void AckHeroBattleStart( int iErrorCode )
	{
		if( iErrorCode == 0 )
		{
			ResMap tTarget = ResouceManager.instance.GetResMap( 1001 );
			if( tTarget == null ) return;

			WebProtocol_HeroBattleEnter HeroBattle = Singleton< WebClientController >.instance.GetProtocol( typeof( WebProtocol_HeroBattleEnter ) ) as WebProtocol_HeroBattleEnter;
			WebProtocol_HeroBattleEnd HeroBattleEnd = Singleton< WebClientController >.instance.GetProtocol( typeof( WebProtocol_HeroBattleEnd ) ) as WebProtocol_HeroBattleEnd;

			// Example: newPoint 1250 and battleInfo.Point 1200 give a WinPoint of 50.
			HeroBattle.WinPoint = HeroBattleEnd.newPoint - (int)HeroBattle.battleInfo.Point;
			
			// 음악 복원..
			if( string.IsNullOrEmpty( tTarget.MusicName ) == false )
				Singleton< MusicManager >.instance.StopMusic( SceneController.GetMapInfo().MusicName , 1.0f );

			Utility.Game.PoolClear();

			SceneController.SetMapInfo( tTarget, SceneController.EBattleMode.HeroVS );

			LoadingController.SetLoadSceneInfo( tTarget );
			Application.LoadLevel( "Loading" );
		}

		Singleton< AutoStartBattleController >.instance.bLock = false;
	}

	// 자동대전 시작 / 중지
	public void OnClickAutoStart()
	{
		// Switching auto-start off releases the lock and shows the off sprite. Switching it on
		// needs CheckHasAutoBattle to pass. Without it, the message depends on whether the account
		// level is below AutoRestartLevel; with it, a two-button confirm routes to
		// Callback_ActiveAutoStart.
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
				if( int.Parse( Singleton<AccountInfo>.instance.Account.Level ) < Utility.Game.AutoRestartLevel )
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm , string.Format( Localization.Get( "AutoBattleLowLevel" ) , Utility.Game.AutoRestartLevel ) , null , null , null , null , TextAlignment.Center , "Sound_Ui_lobby_button_click" );
				else
					Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm , Localization.Get( "HasNotAutoStart" ) , null , null , null , null , TextAlignment.Center , "Sound_Ui_lobby_button_click" );
			}
			else Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Both , Localization.Get( "AskAutoStart" ) , Callback_ActiveAutoStart , null , null , null , TextAlignment.Center , "Sound_Ui_lobby_button_click" );
		}
	}

	/// <summary>
	/// On confirm, this locks, activates auto-start, shows the on sprite, and starts the restart
	/// with EnterBattle immediately.
	/// </summary>
	void Callback_ActiveAutoStart( bool bResult )
	{
		if( bResult )
		{
			Singleton<AutoStartBattleController>.instance.bLock = true;
			Singleton<AutoStartBattleController>.instance.ActiveAutoStartBattle();
			SpAutoStart.spriteName = "AutoStart_button_on";
			Singleton<AutoStartBattleController>.instance.StartRestart( new ResultDelegate( EnterBattle ) );
		}
	}

	/// <summary>
	/// Returns false while inactive so the back key can be handled elsewhere. Otherwise it acts as
	/// OK and reports the key as handled, even if the lock made OK do nothing.
	/// </summary>
	public bool PressBackKey() 
	{ 
		if( this.gameObject.activeSelf	== false )
			return false;

		OnClickOK();

		return true; 
	}
}
