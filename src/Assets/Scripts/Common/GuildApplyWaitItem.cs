/*
 * Shows one applicant row in the guild's join-waiting list. It shows the applicant's name and
 * level, and lets the viewer visit that user, accept them or deny them through web requests. A
 * successful reply removes the row from PopupUI_MakeGuild.
 */
using UnityEngine;

public class GuildApplyWaitItem : MonoBehaviour 
{
	//Label
	UILabel		LbUserName;
	UILabel		LbUserLevel;

	string		UserUID;
	string		UserName;
	int 		UserLevel;

	/// <summary>
	/// Must run before SetData, which writes into the labels cached here. Clearing UserUID keeps
	/// the accept and deny actions inactive until SetData supplies an id.
	/// </summary>
	public void InitUI( GameObject InParent )
	{
		LbUserName	= transform.FindChild( "LbUserName"  ).GetComponent< UILabel >();
		LbUserLevel	= transform.FindChild( "LbUserLevel" ).GetComponent< UILabel >();
		
		UserUID = string.Empty;
	}

	public void SetData( string InUserUID, string InUserName, int InUserLevel )
	{
		UserUID		= InUserUID;
		UserName	= InUserName;
		UserLevel	= InUserLevel;
		
		LbUserName.text  = UserName;
		// Level 12 shows as "LV 12".
		LbUserLevel.text = string.Format("LV {0}", UserLevel);
	}

	public void OnClickVisitUser()
	{
		Singleton_PrefabUI< PopupUI_MakeGuild >.instance.OpenVisitUser( UserUID, UserName );
	}

	void AckApplyJoinGuild( int iErrorCode )
	{
		if( iErrorCode == 0 )
		{
			Singleton_PrefabUI< PopupUI_MakeGuild >.instance.RemoveWaitItem( gameObject );
		}
	}

	public void OnClickApplyJoinGuild()
	{
		// A full guild, where the member count has reached the maximum, shows a message box and
		// sends no request.
		if( Singleton< AccountInfo >.instance.Guild.GuildUserCount >= Singleton< AccountInfo >.instance.Guild.GuildMaxUserCount )
		{
			Singleton_PrefabUI< PopupMessageBox >.instance.MessageBox( MessageBoxType.MBT_Confirm, Localization.Get( "ErrorGuildUserMax" ), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click" );

			return;
		}

		// An empty UserUID means SetData has not supplied an applicant, so nothing is sent.
		if( UserUID != string.Empty  )
		{
			WebProtocol_GuildAcceptJoin protocol = Singleton<WebClientController>.instance.GetProtocol( typeof( WebProtocol_GuildAcceptJoin ) ) as WebProtocol_GuildAcceptJoin;

			if( null != protocol )
			{
				protocol.targetUserUID	= UserUID;

				// Success and failure both go to AckApplyJoinGuild; only error code 0 removes the
				// row.
				protocol.Request( AckApplyJoinGuild, AckApplyJoinGuild );
			}
		}
	}


	void AckApplyDenyGuild( int iErrorCode )
	{
		if( iErrorCode == 0 )
		{
			Singleton_PrefabUI< PopupUI_MakeGuild >.instance.RemoveWaitItem( gameObject );
		}
	}


	public void OnClickDenyGuild()
	{
		if( UserUID != string.Empty  )
		{
			WebProtocol_GuildJoinDeny protocol = Singleton<WebClientController>.instance.GetProtocol( typeof( WebProtocol_GuildJoinDeny ) ) as WebProtocol_GuildJoinDeny;
			
			if( null != protocol )
			{
				protocol.targetUserUID	= UserUID;
				
				// As with accepting, a nonzero error code leaves the row in place.
				protocol.Request( AckApplyDenyGuild, AckApplyDenyGuild );
			}
		}
	}
}
