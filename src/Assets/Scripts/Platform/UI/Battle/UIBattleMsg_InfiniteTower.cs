/*
 * Drives the result screen after an infinite-tower battle. InitUI finds the reward-box widgets and
 * hides them, spawns the unit-result panel beside this object, and fills it from the current
 * deck's slots. Before BattleEnd, callers may set the stage through SetTowerPointTitle and a
 * reward through SetTakeHero, SetTakeItem or SetTakeETC. BattleEnd updates the failure counter and
 * the stage label, and queues a held hero or item into the matching take popup. It then either
 * opens that popup with OnClickResultWindow as the callback or calls it directly; that callback is
 * what finally shows the panels.
 */
using System;
using System.Xml.Serialization;
using System.Text;
using UnityEngine;

public class UIBattleMsg_InfiniteTower : MonoBehaviour , IUIBattleResult
{
	bool bWin;
	GameController GC;
	StringBuilder sb = new StringBuilder();

	// 상자 관련..
	GameObject	HeroGetInfo;
	UISprite	SpHeroIcon;
	UISprite	SpETCIcon;
	UISprite	SpItemIcon;
	UISprite		SpGradeBG;
	UISprite	SpGrade;
	UILabel		LbHeroName;
	UILabel		LbHeroTitle;
	/// <summary>
	/// These hold a reward between SetTake and BattleEnd. BattleEnd queues only one of them,
	/// preferring the hero, then clears it.
	/// </summary>
	HeroInfo	GetHeroInfo;
	EquipmentInfo GetItemInfo;

	// 대전 정보 보드..
	UILabel		LbInfiniteTowerInfo;

	UIBattleMsg_UnitResult UnitResult;
	/// <summary>
	/// The double is truncated by the cast, so 12.7 becomes 12.
	/// </summary>
	int CurrentStage;

	public void InitUI( GameController InGC )
	{
		GC = InGC;
		LbInfiniteTowerInfo = transform.FindChild( "LbInfiniteTowerInfo" ).GetComponent<UILabel>();

		HeroGetInfo = transform.FindChild( "HeroGetInfo" ).gameObject;
		SpHeroIcon = HeroGetInfo.transform.FindChild( "SP_HeroIcon" ).GetComponent<UISprite>();
		SpHeroIcon.gameObject.SetActive( false );
		SpETCIcon = HeroGetInfo.transform.FindChild( "SP_ETCIcon" ).GetComponent<UISprite>();
		SpETCIcon.gameObject.SetActive( false );
		SpItemIcon = HeroGetInfo.transform.FindChild( "SP_ItemIcon" ).GetComponent<UISprite>();
		SpItemIcon.gameObject.SetActive( false );
		LbHeroName = HeroGetInfo.transform.FindChild( "LB_HeroName" ).GetComponent<UILabel>();
		LbHeroTitle = HeroGetInfo.transform.FindChild( "LB_HeroTitle" ).GetComponent<UILabel>();
		SpGrade = HeroGetInfo.transform.FindChild( "SP_HeroItemGrade" ).GetComponent<UISprite>();
		SpGradeBG = HeroGetInfo.transform.FindChild( "SpGradeBG" ).GetComponent<UISprite>();
		HeroGetInfo.SetActive( false );

		// 유닛 정보 붙이기..
		GameObject loadObj = Instantiate( Resources.Load( "Prefabs/UI/PnBattleResulUnit" ) , Vector3.zero , Quaternion.identity ) as GameObject;
		loadObj.transform.parent = transform.parent;
		loadObj.transform.localPosition = Vector3.zero;
		loadObj.transform.localScale = Vector3.one;

		UnitResult = loadObj.GetComponent<UIBattleMsg_UnitResult>();
		UnitResult.InitUI();

		DeckInfo CurrentDeck = Singleton<AccountInfo>.instance.GetDeckInfo( Singleton<AccountInfo>.instance.currentDeckIndex );

		// 장착한 영웅 전체 초기화.. 
		for( int HeroIndex = 0 ; HeroIndex < CurrentDeck.Length ; HeroIndex++ )
		{
			string strHeroUID = CurrentDeck.GetSlot( HeroIndex );
			HeroInfo hInfo = Singleton<AccountInfo>.instance.GetHero( strHeroUID );
			UnitResult.SetHero( HeroIndex , hInfo );
		}

		UnitResult.gameObject.SetActive( false );
		this.gameObject.SetActive( false );
	}

	public void		SetTowerPointTitle( double point )
	{
		CurrentStage = (int)point;
	}

	public void		SetTakeHero( HeroInfo hInfo )
	{
		HeroGetInfo.SetActive( true );
		GetHeroInfo = hInfo;

		LbHeroTitle.text = Localization.Get( "MissionResultHeroInfo" );

		ResCreature tCharacter = ResouceManager.instance.GetRes( hInfo.ResID );
		SpHeroIcon.gameObject.SetActive( true );
		SpHeroIcon.spriteName = tCharacter.IconName;
		LbHeroName.text = tCharacter.GetHeroName();

		// Builds the same grade-background name pattern as SetTakeItem.
		sb.AppendFormat( "Hero_base0{0}" , hInfo.Grade );
		SpGradeBG.spriteName = sb.ToString();
		sb.Length = 0;

		SpGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby( (int)hInfo.Grade , hInfo.Is2ndTranscend );
	}

	public void		SetTakeItem( EquipmentInfo item )
	{
		HeroGetInfo.SetActive( true );
		GetItemInfo = item;

		LbHeroTitle.text = Localization.Get( "MissionResultItemInfo" );

		ItemRes tItem = ResouceManager.instance.GetResItem( item.ResID );
		SpItemIcon.gameObject.SetActive( true );
		SpItemIcon.spriteName = tItem.ItemIconName;
		LbHeroName.text = tItem.ItemName;

		// Example: grade 3 gives "Hero_base03".
		sb.AppendFormat( "Hero_base0{0}" , (int)item.Grade );
		SpGradeBG.spriteName = sb.ToString();
		sb.Length = 0;

		SpGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby( (int)item.Grade );
	}

	// ETC 아이템 획득..
	public void	SetTakeETC( string IconName , int amount )
	{
		// Hides both grade sprites and shows the amount with a plus sign, so 50 becomes "+50". It
		// sets no held reward, so BattleEnd queues nothing for it.
		HeroGetInfo.SetActive( true );
		SpGradeBG.gameObject.SetActive( false );
		SpGrade.gameObject.SetActive( false );
		SpETCIcon.gameObject.SetActive( true );

		LbHeroTitle.text = Localization.Get( "MissionResultItemInfo" );
		sb.AppendFormat( "+{0}" , amount );
		LbHeroName.text = sb.ToString();
		sb.Length = 0;

		SpETCIcon.spriteName = IconName;
	}

	// 대전 끝..
	public void BattleEnd( bool bInWin, float GetGold = 0.0f , int OrigGold = 0 , int BuffGold = 0 , int CharGold = 0 )
	{
		bWin = bInWin;

		// A win resets the failure counter and its custom parameter only when the counter was
		// above 0, then shows a yellow stage line. A loss increments the counter but sends the
		// parameter only once it exceeds 1, for example with a value of 2 after the second loss in
		// a row.
		if( bWin )
		{
			if( Singleton<AdFrescaHandler>.instance.InfiniteFailedCount > 0 )
			{
				Singleton< AdFrescaHandler >.instance.InfiniteFailedCount = 0;
				Singleton<AdFrescaHandler>.instance.SetCustomParameter( 9, 0L );	// 무한도전 실패 횟수..
			}

			Singleton<AdFrescaHandler>.instance.LoadMarketingMoment( 14 );
			Singleton<AdFrescaHandler>.instance.ShowMarketingMoment();

			LbInfiniteTowerInfo.color = Color.yellow;

			sb.AppendFormat( Localization.Get( "InfiniteBattleEnd" ) , CurrentStage );
			LbInfiniteTowerInfo.text = sb.ToString();
			sb.Length = 0;
		}
		else
		{
			Singleton< AdFrescaHandler >.instance.InfiniteFailedCount++;
			if( Singleton< AdFrescaHandler >.instance.InfiniteFailedCount > 1 )
			{
				Singleton< AdFrescaHandler >.instance.SetCustomParameter( 9 , Singleton< AdFrescaHandler >.instance.InfiniteFailedCount );// 무한도전 실패 횟수..
			}

			Singleton< AdFrescaHandler >.instance.LoadMarketingMoment( 15 );
			Singleton< AdFrescaHandler >.instance.ShowMarketingMoment();

			LbInfiniteTowerInfo.color = Color.red;

			sb.AppendFormat( Localization.Get( "InfiniteBattleFail" ) , CurrentStage );
			LbInfiniteTowerInfo.text = sb.ToString();
			sb.Length = 0;
		}

		// 획득한 유닛이 있다면 상자 이펙트 보여준 후 결과창..
		if( GetHeroInfo != null )
		{
			Singleton_PrefabUI<PopupMessageBox_Take>.instance.hInfos.Add( GetHeroInfo );
			GetHeroInfo = null;
		}
		else if( GetItemInfo != null )
		{
			Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.items.Add( ResouceManager.instance.GetResItem( GetItemInfo.ResID ) );
			GetItemInfo = null;
		}		

		// Checks the popups' own data rather than the local fields, so entries queued by other
		// code also open a popup. The hero popup takes precedence over the item popup.
		if( Singleton_PrefabUI<PopupMessageBox_Take>.instance.ExistData() )
		{
			Singleton_PrefabUI<PopupMessageBox_Take>.instance.OpenMessageBox( OnClickResultWindow , UITextListChat.EMsgSystem.Infinite , false );
		}
		else if( Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.ExistData() )
		{
			Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.OpenMessageBox( OnClickResultWindow , UITextListChat.EMsgSystem.Infinite , false , false );
		}
		else
		{
			OnClickResultWindow( true );
		}
	}

	/// <summary>
	/// Ignores bResult. It shows both panels and fills the unit results without animation, using
	/// the bWin stored by BattleEnd.
	/// </summary>
	void OnClickResultWindow( bool bResult )
	{
		UnitResult.gameObject.SetActive( true );
		this.gameObject.SetActive( true );
		UnitResult.UpdateResult( bWin , bAnim : false );
	}

	public void HideObject()
	{
		UnitResult.gameObject.SetActive( false );
		this.gameObject.SetActive( false );
	}

	// UI 이벤트 핸들러 함수..

	// 확인 버튼 눌렸을 때..
	public void		OnClickOK()
	{
		// Unlike the hero-battle screen, there is no lock check here.
		if( GC != null )
			GC.ReturnLobby();

		MainLobbyController.iRetryMapIndex = 0;
	}
	
	#region 관련 없는 함수들..
	public void		SetTakeBattlePoint( int OldPoint, int NewPoint )
	{}

	public void SetTowerTimeTitle( string time )
	{ }


	public void SetArenaKillCount( int iIndex, int KillCount )
	{ }

	#endregion

	/// <summary>
	/// Returns false while inactive; otherwise it acts as OK and reports the key as handled.
	/// </summary>
	public bool PressBackKey()
	{
		if( this.gameObject.activeSelf == false )
			return false;

		OnClickOK();

		return true;
	}
}
