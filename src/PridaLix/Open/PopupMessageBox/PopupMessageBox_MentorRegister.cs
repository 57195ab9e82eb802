/*
 * Popup for entering a mentor's nickname and registering it with the server. OnClick_Register
 * rejects an empty entry, the placeholder text and the player's own nickname, then asks for
 * confirmation. Only a yes answer sends WebProtocol_MentorRegister, and the popup closes only when
 * the server answers with error code 0.
 */
using UnityEngine;
//-------------------------------------------------------------------------------
public class PopupMessageBox_MentorRegister : Singleton_PrefabUI<PopupMessageBox_MentorRegister>
{
	/// <summary>
	/// The label inside the input widget; its text is either what the player typed or the
	/// placeholder, which is why registration compares it with the localized hint.
	/// </summary>
	UILabel LbMentorNickName;
	bool bEditInputBox = false;

	#region ____________ MB Event ____________
	public override void Init()
	{
		LbMentorNickName = transform.FindChild("Anchor_Center/Panel/Input/Label").gameObject.GetComponent<UILabel>();
		gameObject.SetActive( false );
	}

	public override void PressBackKey()
	{
		OnClick_Close();
	}
	
	/// <summary>
	/// The hint is set as both the label text and the input's default text, so an untouched field
	/// reads as the hint and OnClick_Register refuses it.
	/// </summary>
	public override void OpenWindow(ResultDelegate resultDele = null)	
	{
		base.OpenWindow( resultDele);
		
		LbMentorNickName.text = Localization.Get("NotifyMentorNickName");
		
		transform.FindChild("Anchor_Center/Panel/Input").GetComponent<UIInput>().defaultText = LbMentorNickName.text;
	}
	#endregion
	public void OnClick_Register()
	{
		// These checks and the self check use string.Compare, which is case-sensitive, so a name
		// that differs from the hint or the player's own nickname only in letter case passes.
		if(!string.IsNullOrEmpty( LbMentorNickName.text) && string.Compare(Localization.Get("NotifyMentorNickName"), LbMentorNickName.text ) != 0)
		{
			// 본인인지
			if(string.Compare(LbMentorNickName.text, Singleton<AccountInfo>.instance.Account.NickName) == 0)
			{
				Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
				                                                        Localization.Get("ErrorNoRegisterMentorMyself"), null, null, null, null,
				                                                        TextAlignment.Center,
				                                                        "Sound_Ui_lobby_button_click");
				return;
			}
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat(Localization.Get("ReallyMentorRegisterMsg"), LbMentorNickName.text);
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Both,
			                                                        Utility.Game.stringBuilder.ToString(),
			                                                        OnMessageBox_ReallyRegisterMentor, null, null, null,
			                                                        TextAlignment.Center,
			                                                        "Sound_Ui_lobby_button_click");
			Utility.Game.stringBuilder.Length = 0;
		}
	}
	
	public void OnClick_Close()
	{
		CloseWindow( true );
	}
	
	private void OnMessageBox_ReallyRegisterMentor(bool bResult)
	{
		if( bResult )
		{
			WebProtocol_MentorRegister Req = (WebProtocol_MentorRegister)Singleton<WebClientController>.instance.GetProtocol( typeof(WebProtocol_MentorRegister) );
			if( Req != null )
			{
				Req.MentorName = LbMentorNickName.text;
				// One handler serves both success and failure and closes the popup only on code 0,
				// so after a failure the entered name stays for another try.
				Req.Request( new OnAckDelegate(AckMentorRegister), new OnAckDelegate(AckMentorRegister) );
			}
		}
	}
	
	private void AckMentorRegister(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			CloseWindow(true);
		}
	}	
}
