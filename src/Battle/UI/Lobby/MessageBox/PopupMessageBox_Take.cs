/*
 * Shows a queue of obtained heroes one at a time in a 3D view panel, from the last entry of hInfos
 * back to the first. OpenMessageBox opens the window and either plays an effect whose callback is
 * EffectResultFirst or calls EffectResultFirst directly, and that shows the first hero. Each
 * OnClose, also reached through the back key, moves HeroSkipCount down through EffectResult and
 * shows the next hero. When the count is zero, the next close clears hInfos and closes the window.
 * hInfos is read when the first hero is shown, so it is filled before OpenMessageBox.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopupMessageBox_Take : Singleton_PrefabUI<PopupMessageBox_Take>
{
	/// <summary>
	/// Heroes to show, cleared only after the last one has been closed.
	/// </summary>
	public List<HeroInfo>		hInfos = new List<HeroInfo>();

	/// <summary>
	/// True while an effect plays, so OnClose returns early and a press cannot skip a hero
	/// mid-effect.
	/// </summary>
	bool						bIsEffecting = false;
	bool						bUseEffect = false;
	UITextListChat.EMsgSystem	GetLocate;

	/// <summary>
	/// Index into hInfos of the hero on screen; it counts down, and zero means the next close ends
	/// the window.
	/// </summary>
	int							HeroSkipCount = 0;

	Transform					ResultGet			= null;
	GameObject					PnHero3dView		= null;
	UILabel						LbGetHeroName		= null;
	UISprite					SP_HeroGrade		= null;
	GameObject					TextureHero			= null;
	UISprite					SP_OnlyEnchant		= null;
	/// <summary>
	/// True when the player turned the shop animation off; reloaded from the NoneShopAnimation
	/// preference only on openings that use the effect.
	/// </summary>
	bool						bNoneAnimation		= false;
	GameObject					BtTurnOff			= null;
	public override void Init ()
	{
		ResultGet		= transform.FindChild( "Anchor_Center/ResultGet" );
		PnHero3dView	= ResultGet.FindChild( "PN_Hero3DView" ).gameObject;
		TextureHero		= PnHero3dView.transform.FindChild( "RenderTexture" ).gameObject;
		LbGetHeroName	= PnHero3dView.transform.FindChild( "LB_HeroName" ).GetComponent<UILabel>();
		SP_HeroGrade	= PnHero3dView.transform.FindChild( "SP_HeroGrade" ).GetComponent<UISprite>();
		SP_OnlyEnchant	= PnHero3dView.transform.FindChild( "SP_OnlyEnchant" ).GetComponent<UISprite>();
		BtTurnOff		= ResultGet.transform.FindChild( "Bt_TurnOff" ).gameObject;

		PnHero3dView.gameObject.SetActive( false );
		gameObject.SetActive( false );
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	public void Dummy() {}

	public bool ExistData()
	{
		if( hInfos.Count > 0 ) return true;

		return false;
	}


	public void OpenMessageBox( ResultDelegate result = null, UITextListChat.EMsgSystem InGetLocate = default(UITextListChat.EMsgSystem), bool bInUseEffect = false )
	{
		base.OpenWindow( result );

		// The animation toggle is shown only on effect openings. A missing preference is created
		// as 1, so animation starts out off.
		if( bInUseEffect )
		{
			BtTurnOff.SetActive( true );

			if( false == PlayerPrefs.HasKey( "NoneShopAnimation" ) )
				PlayerPrefs.SetInt( "NoneShopAnimation", 1 );

			bNoneAnimation = 0 < PlayerPrefs.GetInt( "NoneShopAnimation" );

			UISprite sp_Back = BtTurnOff.transform.FindChild( "Background" ).GetComponent<UISprite>();

			if( false == sp_Back.transform.parent.gameObject.activeSelf )
				sp_Back.transform.parent.gameObject.SetActive( true );

			if( bNoneAnimation ) sp_Back.spriteName = "check";
			else				sp_Back.spriteName = "checkpanel";
		}
		else
		{
			if( BtTurnOff.activeSelf )
				BtTurnOff.SetActive(false);
		}

		bUseEffect		= bInUseEffect;
		GetLocate		= InGetLocate;
		HeroSkipCount	= 0;

		if( bUseEffect )
		{
			if( false == bNoneAnimation ) 
			{
				bIsEffecting = true;

				Singleton<UIEffectManager>.instance.PlayParentCallBack( 7021, transform, 2, EffectResultFirst );

				Singleton<SoundManager>.instance.Active( null, "Sound_Ui_lobby_shop_heroprocess" );
			}
			else
			{
				EffectResultFirst( true );
			}
		}
		else
		{
			EffectResultFirst( true );
		}
	}

	void EffectResultFirst( bool bResult )
	{
		if( false == bResult ) return;

		Singleton<SoundManager>.instance.Active( null, "Sound_Ui_combat_heroget" );
		Singleton<UIEffectManager>.instance.PlayLight();
		// Starts at the last hero: with 3 heroes this shows index 2 and sets the count to 2, so
		// closes show indices 1 and 0 and a third close ends the window.
		if( 0 < hInfos.Count )
		{
			HeroSkipCount = hInfos.Count - 1;

			PnHero3dView.gameObject.SetActive( true );
			SetHero( hInfos[ HeroSkipCount ] );
		}

		bIsEffecting = false;
	}

	void SetHero( HeroInfo hInfo )
	{
		// Enchant-only entries show the creature icon sprite and hide the rendered model texture.
		if( hInfo.IsOnlyEnchant )
		{
			ResCreature crRes = ResouceManager.instance.GetRes( hInfo.ResID );
			if( null != crRes )
			{
				SP_OnlyEnchant.spriteName = crRes.IconName;
			}
			TextureHero.SetActive(false);
		}
		else
		{
			TextureHero.SetActive(true);
		}

		Hero3DViewer.instance.SetModel( hInfo.ResID, 7009, hInfo.Is2ndTranscend );

		ResCreature res = ResouceManager.instance.GetRes( hInfo.ResID );
		LbGetHeroName.text = res.GetHeroName( hInfo.Transcend );

		SP_HeroGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby( (int)hInfo.Grade, hInfo.Is2ndTranscend );

		// Announcements happen only when a location was passed in: grade above 4 opens the share
		// request popup, above 5 also sends a system chat message, so grade 5 gets the popup and
		// grade 6 gets both.
		if( default(UITextListChat.EMsgSystem) != GetLocate )
		{
			if( 4.0f < hInfo.Grade )
			{
				PopupMessageBox_FBRequest.EFBRequestType eType = PopupMessageBox_FBRequest.EFBRequestType.HeroGet;

				Singleton_PrefabUI<PopupMessageBox_FBRequest>.instance.OpenWindow( eType, new int[]{ hInfo.ResID } );

				if( 5.0f < hInfo.Grade )
				{
					Singleton_PrefabUI<PopupUI_Chat>.instance.SendSystemMsg( GetLocate, hInfo.ResID.ToString() );
				}
			}
		}

	}

	public void OnClose()
	{
		if( bIsEffecting ) return;

		// Plays the transition effect before the next hero only when heroes remain and animation
		// is on; otherwise the next step runs at once.
		if( bUseEffect && 0 < HeroSkipCount && false == bNoneAnimation ) 
		{
			PnHero3dView.gameObject.SetActive( false );

			bIsEffecting = true;

			Singleton<UIEffectManager>.instance.PlayParentCallBack( 7021, transform, 2, EffectResult );

			Singleton<SoundManager>.instance.Active( null, "Sound_Ui_lobby_shop_heroprocess" );
		}
		else
		{
			EffectResult( true );
		}
	}

	void EffectResult( bool bResult )
	{
		if( false == bResult ) return;

		if( 0 < HeroSkipCount ) 
		{
			Singleton<SoundManager>.instance.Active( null, "Sound_Ui_combat_heroget" );
			Singleton<UIEffectManager>.instance.PlayLight();

			PnHero3dView.gameObject.SetActive( true );

			HeroSkipCount--;

			SetHero( hInfos[ HeroSkipCount ] );

			bIsEffecting = false;
			return;
		}

		hInfos.Clear();

		PnHero3dView.gameObject.SetActive( false );
		CloseWindow( true );

		bIsEffecting = false;
	}

	public void OnClickAnimation()
	{
		// bool.GetHashCode gives 1 for true and 0 for false, matching the 0 < value check in
		// OpenMessageBox.
		bNoneAnimation = !bNoneAnimation;

		PlayerPrefs.SetInt( "NoneShopAnimation", bNoneAnimation.GetHashCode() );

		UISprite sp_Back = ResultGet.transform.FindChild( "Bt_TurnOff/Background" ).GetComponent<UISprite>();
		if( bNoneAnimation ) sp_Back.spriteName = "check";
		else				 sp_Back.spriteName = "checkpanel";

	}
}
