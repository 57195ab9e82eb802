/*
 * Shows obtained equipment items and then other rewards, one per close, each list from its last
 * entry back to its first. OpenMessageBox sets the title and animation toggle, then reaches
 * EffectResultFirst through an effect callback or directly. EffectResultFirst shows the first
 * entry. Each OnClose or back key goes through EffectResult, which walks ItemSkipCount down to
 * zero, then clears items and walks ETCSkipCount down. Once both are exhausted, it clears ETCs,
 * advances the tutorial if one is running and closes the window. bIsEffecting blocks OnClose while
 * an item effect plays.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class PopupMessageBox_TakeItem : Singleton_PrefabUI<PopupMessageBox_TakeItem>
{
	/// <summary>
	/// A non-item reward, held as display strings ready to put into the labels and icon.
	/// </summary>
	public struct STakeETC
	{
		public string	Name;
		public string	Amount;
		public string	IconName;
	};

	public List<ItemRes>		items = new List<ItemRes>();
	public List<STakeETC>		ETCs = new List<STakeETC>();

	/// <summary>
	/// Reused to build grade background sprite names; SetItem empties it after each use.
	/// </summary>
	StringBuilder				sb = new StringBuilder();

	bool						bIsEffecting = false;
	bool						bUseEffect = false;
	/// <summary>
	/// When set, the first entry is shown without the get sound and light.
	/// </summary>
	bool						bViewItemInfo = false;
	UITextListChat.EMsgSystem	GetLocate;

	/// <summary>
	/// Index of the item on screen; the next close shows the item below it until this reaches zero.
	/// </summary>
	int							ItemSkipCount = 0;
	/// <summary>
	/// Number of ETC entries still to show after the items, or the index of the one on screen when
	/// there are no items.
	/// </summary>
	int							ETCSkipCount = 0;

	Transform					ResultGet = null;
	UILabel						LbTitle		= null;
	GameObject					LbGetMessage= null;

	GameObject					GetETC = null;
	UILabel						LbAmount = null;
	UILabel						LbName = null;
	UISprite					SpIconETC = null;

	GameObject					GetItem = null;
	UISprite					SpGrade = null;
	UISprite					SpItemIcon = null;
	UISprite					SpItemType = null;
	UISprite					SP_GradeBG = null;
	UILabel						LbItemName = null;
	/// <summary>
	/// Loaded from the NoneShopAnimation preference, which defaults to 1, so animation starts out
	/// off.
	/// </summary>
	bool						bNoneAnimation = false;
	GameObject					BtTurnOff = null;

	public override void Init ()
	{
		ResultGet		= transform.FindChild( "Anchor_Center/ResultGet" );
		LbTitle			= ResultGet.FindChild( "LB_GetTitle" ).GetComponent<UILabel>();
		LbGetMessage	= ResultGet.FindChild( "LB_GetMessage" ).gameObject;
		GetItem			= ResultGet.FindChild( "EqItem" ).gameObject;
		SpGrade			= GetItem.transform.FindChild( "ItemStar" ).GetComponent<UISprite>();
		SpItemIcon		= GetItem.transform.FindChild( "SP_EqItem" ).GetComponent<UISprite>();
		SpItemType		= GetItem.transform.FindChild( "SP_ItemType" ).GetComponent<UISprite>();
		LbItemName		= GetItem.transform.FindChild( "LB_EqItemName" ).GetComponent<UILabel>();
		SP_GradeBG		= GetItem.transform.FindChild( "SP_GradeBG" ).GetComponent<UISprite>();
		GetETC			= base.transform.FindChild("Anchor_Center/ResultGet/GetETC").gameObject;
		LbAmount		= GetETC.transform.FindChild("LbAmount").GetComponent<UILabel>();
		LbName			= GetETC.transform.FindChild("LbName").GetComponent<UILabel>();
		SpIconETC		= GetETC.transform.FindChild("SpIconETC").GetComponent<UISprite>();
		BtTurnOff		= ResultGet.transform.FindChild( "Bt_TurnOff" ).gameObject;

		GetETC.SetActive( false );
		GetItem.SetActive( false );
		gameObject.SetActive( false );
	}

	public override void PressBackKey()
	{
		OnClose();
	}

	public void AddETC( string Name, string Amount, string IconName )
	{
		STakeETC tempSTakeETC = new STakeETC();

		tempSTakeETC.Name		= Name;
		tempSTakeETC.Amount		= Amount;
		tempSTakeETC.IconName	= IconName;

		ETCs.Add( tempSTakeETC );
	}

	public bool ExistData()
	{
		if( 0 < items.Count || 0 < ETCs.Count ) return true;

		return false;
	}

	public void OpenMessageBox( ResultDelegate result = null, UITextListChat.EMsgSystem InGetLocate = default(UITextListChat.EMsgSystem), bool bInUseEffect = false, bool bInViewItemInfo = false )
	{
		base.OpenWindow( result );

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
			else				 sp_Back.spriteName = "checkpanel";
		}
		else
		{
			if( BtTurnOff.activeSelf )
				BtTurnOff.SetActive( false );
		}

		bViewItemInfo	= bInViewItemInfo;
		bUseEffect		= bInUseEffect;
		GetLocate		= InGetLocate;
		ItemSkipCount	= 0;
		ETCSkipCount	= 0;

		// The tutorial is advanced here and again when the window finally closes.
		if( PopupUI_Tutorial.IsTutorial() ) Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();

		// Effect openings are titled as a reward; other openings are titled as item info and hide
		// the get message.
		if( bUseEffect )
		{
			LbTitle.text = Localization.Get( "MissionResultGetItemTitle" );
			LbGetMessage.SetActive( true );
			if( false == bNoneAnimation ) 
			{
				Singleton<UIEffectManager>.instance.PlayParentCallBack( 7021, transform, 2, EffectResultFirst );

				Singleton<SoundManager>.instance.Active( null, "Sound_Ui_lobby_shop_heroprocess" );

				bIsEffecting = true;
			}
			else
			{
				EffectResultFirst( true );
			}
		}
		else
		{
			LbTitle.text = Localization.Get( "ItemInfoTitle" );

			EffectResultFirst( true );

			LbGetMessage.SetActive( false );
		}
	}

	void EffectResultFirst( bool bResult )
	{
		if( false == bResult ) return;

		if( false == bViewItemInfo )
		{
			Singleton<SoundManager>.instance.Active( null, "Sound_Ui_combat_heroget" );
			Singleton<UIEffectManager>.instance.PlayLight();
		}

		if( 0 < items.Count )
		{
			ItemSkipCount = items.Count - 1;
			SetItem( items[ ItemSkipCount ] );

			GetItem.SetActive( true );
		}

		// With items present, ETCSkipCount is the full count because EffectResult decrements
		// before showing. With 2 items and 2 ETCs, item 1 shows first, then item 0, ETC 1 and ETC
		// 0, and the fifth close ends the window. With no items, the last ETC shows at once.
		if( 0 < ETCs.Count )
		{
			if( 0 < items.Count )
			{
				ETCSkipCount = ETCs.Count;
			}
			else
			{
				ETCSkipCount = ETCs.Count - 1;
				GetETC.SetActive( true );

				LbName.text = ETCs[ETCSkipCount].Name;
				LbAmount.text = ETCs[ETCSkipCount].Amount;
				SpIconETC.spriteName = ETCs[ETCSkipCount].IconName;
			}
		}

		bIsEffecting = false;
	}

	void SetItem( ItemRes res )
	{
		SpItemIcon.spriteName = res.ItemIconName;
		LbItemName.text = res.ItemName;

		// Types other than these three keep the previous type sprite.
		switch( res.ItemType )
		{
		case ItemRes.EItemType.Weapon:
			SpItemType.spriteName = "Icon_Item_Weapon";
			break;
		case ItemRes.EItemType.Armor:
			SpItemType.spriteName = "Icon_Item_Armor";
			break;
		case ItemRes.EItemType.Acces:
			SpItemType.spriteName = "Icon_Item_Access";
			break;
		}

		// Grade 3 gives the background sprite name Hero_base03.
		sb.AppendFormat( "Hero_base0{0}", (int)res.ItemGrade );
		SP_GradeBG.spriteName = sb.ToString();
		SpGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby( (int)res.ItemGrade, false );
		sb.Length = 0;

		// Grade above 4 opens the share request popup for the item; above 5 also sends a system
		// chat message.
		if( default(UITextListChat.EMsgSystem) != GetLocate )
		{
			if( 4.0f < res.ItemGrade )
			{
				PopupMessageBox_FBRequest.EFBRequestType eType = PopupMessageBox_FBRequest.EFBRequestType.ItemGet;

				Singleton_PrefabUI<PopupMessageBox_FBRequest>.instance.OpenWindow( eType, new int[]{ res.ItemID } );

				if( 5.0f < res.ItemGrade )
				{
					Singleton_PrefabUI<PopupUI_Chat>.instance.SendSystemMsg( GetLocate, res.ItemID.ToString() );
				}
			}
		}
	}

	public void OnClose()
	{
		if( bIsEffecting ) return;

		// Only steps between items play the transition effect; steps among ETC entries never do,
		// since only ItemSkipCount is checked.
		if( bUseEffect && 0 < ItemSkipCount && false == bNoneAnimation ) 
		{
			bIsEffecting = true;

			GetItem.SetActive( false );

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

		if( 0 < ItemSkipCount ) 
		{
			Singleton<SoundManager>.instance.Active( null, "Sound_Ui_combat_heroget" );
			Singleton<UIEffectManager>.instance.PlayLight();

			ItemSkipCount--;
			SetItem( items[ ItemSkipCount ] );

			GetItem.SetActive( true );

			bIsEffecting = false;
			return;
		}
		// Reached only when every item has been shown, so the item list is emptied before the ETC
		// entries begin.
		items.Clear();
		GetItem.SetActive( false );

		// Decrements before indexing, so the value EffectResultFirst set when items exist lands on
		// the last ETC here.
		if( 0 < ETCSkipCount ) 
		{
			Singleton<SoundManager>.instance.Active( null, "Sound_Ui_combat_heroget" );
			Singleton<UIEffectManager>.instance.PlayLight();

			ETCSkipCount--;
			GetETC.SetActive( true );

			LbName.text = ETCs[ETCSkipCount].Name;
			LbAmount.text = ETCs[ETCSkipCount].Amount;
			SpIconETC.spriteName = ETCs[ETCSkipCount].IconName;

			return;
		}
		ETCs.Clear();
		GetETC.SetActive( false );
		if( PopupUI_Tutorial.IsTutorial() ) Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();

		CloseWindow( true );
		bIsEffecting = false;
	}

	public void OnClickAnimation()
	{
		bNoneAnimation = !bNoneAnimation;

		// bool.GetHashCode stores 1 for true and 0 for false, matching the 0 < value check in
		// OpenMessageBox.
		PlayerPrefs.SetInt( "NoneShopAnimation", bNoneAnimation.GetHashCode() );

		UISprite sp_Back = ResultGet.transform.FindChild( "Bt_TurnOff/Background" ).GetComponent<UISprite>();
		if( bNoneAnimation ) sp_Back.spriteName = "check";
		else				 sp_Back.spriteName = "checkpanel";
	}
}
