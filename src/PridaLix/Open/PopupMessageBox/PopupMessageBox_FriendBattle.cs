/*
 * Popup that offers a friendly match against a chosen friend, in either a 4vs4 or a 7vs7 form.
 * OpenMessageBox stores the friend and shows a localized line with the friend's nickname. Each
 * button fills the matching web protocol with that friend and sends it. On success, its
 * acknowledgement handler stamps the friend's LastHeartGiveTime with server time and loads the
 * Loading scene for a fixed map. Content versions up to 1.0999 hide the 7vs7 option and ignore its
 * handler.
 */
using UnityEngine;
//-------------------------------------------------------------------------------
public class PopupMessageBox_FriendBattle : Singleton_PrefabUI<PopupMessageBox_FriendBattle>
{
	/// <summary>
	/// Set by OpenMessageBox and read by both button handlers and both acknowledgements, so the
	/// popup must be opened before any button is used.
	/// </summary>
	private FriendInfo fInfo = null;
	private UILabel LbDesc;

	#region ____________ MB Event ____________	-------------------------------
	public override void Init()
	{
		LbDesc = transform.FindChild("Anchor_Center/Panel/Label_Title").GetComponent<UILabel>();

		// The threshold is written as 1.0999f so that version 1.1 and later show the 7vs7 button;
		// OnClick_FriendBattle7vs7 applies the same check.
		if(Launch.LaunchConfig.ContentVersion <= 1.0999f)
		{
			transform.FindChild("Anchor_Center/Panel/Button_FriedBattle7").gameObject.SetActive(false);
			
			// 4vs4 버튼을 가운데로 오게 수정.
			Transform go = transform.FindChild("Anchor_Center/Panel/Button_FriedBattle4");
			if(go != null)
			{
				Vector3 pos = go.localPosition;
				// With only one button left, it is moved to x = -6 while its y and z stay
				// unchanged.
				go.localPosition = new Vector3(-6f, pos.y, pos.z);
			}
		}
		
		gameObject.SetActive( false );
	}
	public void OpenMessageBox(FriendInfo InfInfo, ResultDelegate result = null)	
	{
		fInfo = InfInfo;
		
		Utility.Game.stringBuilder.Length = 0;
		Utility.Game.stringBuilder.AppendFormat( Localization.Get("FriendBattleDesc"), fInfo.NickName );
		
		LbDesc.text = Utility.Game.stringBuilder.ToString();
		Utility.Game.stringBuilder.Length = 0;
		
		base.OpenWindow( result );
	}
	public void OnClose()
	{
		CloseWindow(true);
	}
	public void OnClick_FriendBattle7vs7()
	{
		if(Launch.LaunchConfig.ContentVersion <= 1.0999f)
		{
			return;
		}
		
		// All seven slots of hero set 4 must be filled; the first empty slot shows an error and
		// stops before any request is sent.
		for( int i = 0; i < 7; ++i )
		{
			HeroInfo info = Singleton<AccountInfo>.instance.GetHero( 4, i );	// 아레나
			if( info == null )
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
				                                                        Localization.Get("ErrorArenaHeroNum"), null, null, null, null,
				                                                        TextAlignment.Center,
				                                                        "Sound_Ui_lobby_button_click");
				return;
			}
		}
		
		WebProtocol_ArenaStart ArenaStart = (WebProtocol_ArenaStart)Singleton<WebClientController>.instance.GetProtocol( typeof(WebProtocol_ArenaStart) );
		if( ArenaStart != null )
		{
			ArenaStart.fInfo = fInfo;
			ArenaStart.bIsFriendBattle = true;
			// The same handler is given for both callbacks, so it branches on the error code
			// itself; any nonzero code leaves the popup as it is.
			ArenaStart.Request(new OnAckDelegate(AckFriendBattleStart7vs7), new OnAckDelegate(AckFriendBattleStart7vs7));
		}
	}
	private void AckFriendBattleStart7vs7(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			Singleton<SoundManager>.instance.Active( null, "sound_Ui_lobby_combat_entrance" );
				
			// Stored as text in "yyyy-MM-dd HH:mm:ss" form, taken from server time rather than the
			// device clock.
			fInfo.LastHeartGiveTime = Singleton<AccountInfo>.instance.serverTime.ToString("yyyy-MM-dd HH:mm:ss");
				
			// 7vs7 always uses map 1002 and 4vs4 uses map 1001; a missing map resource stops
			// before the scene switch.
			ResMap map = ResouceManager.instance.GetResMap(1002);
			if(map == null)
			{
				return;
			}
			SceneController.SetMapInfo( map, SceneController.EBattleMode.Friend7vs7);
			LoadingController.SetLoadSceneInfo( map );
			Application.LoadLevel( "Loading" );
		}
	}

	public void OnClick_FriendBattle4vs4()
	{
		WebProtocol_HeroBattleStart Req = (WebProtocol_HeroBattleStart)Singleton<WebClientController>.instance.GetProtocol( typeof(WebProtocol_HeroBattleStart) );
		if( Req != null )
		{
			// Unlike 7vs7, the entrance sound plays when the request is sent, before the server
			// answers.
			Singleton<SoundManager>.instance.Active( null, "sound_Ui_lobby_combat_entrance" );
			
			Req.fInfo = fInfo;
			Req.bIsFriendBattle = true;
			Req.Request(new OnAckDelegate(AckFriendBattle4vs4Start), new OnAckDelegate(AckFriendBattle4vs4Start));
		}
	}
	private void AckFriendBattle4vs4Start(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			fInfo.LastHeartGiveTime = Singleton<AccountInfo>.instance.serverTime.ToString("yyyy-MM-dd HH:mm:ss");
			ResMap map = ResouceManager.instance.GetResMap(1001);
			if(map == null)
			{
				return;
			}
			
			SceneController.SetMapInfo( map, SceneController.EBattleMode.FriendVS);
			LoadingController.SetLoadSceneInfo( map );
			Application.LoadLevel( "Loading" );
		}
	}
	#endregion
}
