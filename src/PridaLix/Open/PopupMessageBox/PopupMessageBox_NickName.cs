/*
 * Nickname entry popup that checks the name locally as the player types, then submits it through
 * WebProtocol_AccountAuth. ChangeInputText and the auto-name reply both run CheckNickName, which
 * only updates the description. OnClick_Confirm checks again, locks all buttons, stores the name
 * and sends the request. The reply handler closes the popup when the server reports no failure
 * reason, otherwise it shows that reason; in every case it unlocks the buttons.
 */
using System; //..String
using UnityEngine;
//-------------------------------------------------------------------------------
public class PopupMessageBox_NickName : Singleton_PrefabUI<PopupMessageBox_NickName>
{
	private UILabel Label_NickName;
	
	private UILabel Label_Desc;	
	private UIInput uiInput;	

	/// <summary>
	/// Localized "enter a nickname" hint; OnClick_Confirm treats a label still equal to this text
	/// as no entry.
	/// </summary>
	private string NickNameDefaultText;
	private string DefaultDescText;
	
	private string NickName;
	/// <summary>
	/// Holds the last name sent for authentication; it is set only just before the request is made.
	/// </summary>
	public string nickName { get { return NickName; } }

	#region ____________ MB Event ____________	-------------------------------
	public override void Init()
	{
		Label_NickName = transform.FindChild("Anchor_Center/Panel/Input/Label").gameObject.GetComponent<UILabel>();
		uiInput = transform.FindChild("Anchor_Center/Panel/Input").gameObject.GetComponent<UIInput>();
		Label_NickName.text = Localization.Get("InputNickText");
		uiInput.defaultText = Localization.Get("InputNickText");
		
		Label_Desc = transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").gameObject.GetComponent<UILabel>();
		NickNameDefaultText = Localization.Get("EnterNickName");
		
		UIButtonMessage[] Btns = gameObject.GetComponentsInChildren<UIButtonMessage>();
		for(int i = 0; i < Btns.Length; ++i){
			Btns[i].target = gameObject;
		}
		
		gameObject.SetActive( false );
	}
	
	/// <summary>
	/// Left empty so the back key cannot dismiss the popup before a nickname is accepted.
	/// </summary>
	public override void PressBackKey()
	{
	}
	
	private void SetDescText(WebProtocol_AccountAuth.FailedReason reason)
	{
		string Desc;
		
		switch(reason)
		{
		case WebProtocol_AccountAuth.FailedReason.None:					Desc = Localization.Get("EnterNickName");				break; // 닉네임을 입력해주세요
		case WebProtocol_AccountAuth.FailedReason.ExistNickName:		Desc = Localization.Get("ExistNickName");				break;	// 존재하는 닉네임
		case WebProtocol_AccountAuth.FailedReason.InvaildNickName:		Desc = Localization.Get("InvaildNickName");				break;	// 잘못된 닉네임..닉네임은 숫자로만,숫자로시작하는..
		case WebProtocol_AccountAuth.FailedReason.ShortNickName:		Desc = Localization.Get("ShortNickName");				break; //.닉네임을 2계 이상
		case WebProtocol_AccountAuth.FailedReason.UseSpecialCharacter:	Desc = Localization.Get("DontUseSpecialCharacterNickName");		break; //.특수문자 불가능..
		case WebProtocol_AccountAuth.FailedReason.UsableNickName:	Desc = Localization.Get("UsableNickName");		break; //서버 리젝은 없다. UI에서 처리
		default: Desc = String.Empty; break;
		}
		
		// Every message, including the empty default one, gets two line breaks and the shared tip
		// appended.
		Desc += "\n\n";
		Desc += Localization.Get("NickNameTip");
		
		Label_Desc.text =  Desc;
	}

	public override void OpenWindow(ResultDelegate resultDele = null)	
	{
		base.OpenWindow( resultDele );

		SetDescText(WebProtocol_AccountAuth.FailedReason.None);
	}
	private void NetCallback_AccountAuth( int iErrorCode )
	{
		if( iErrorCode == 0 )
		{
			WebProtocol_AccountAuth Req = 
				(WebProtocol_AccountAuth)Singleton<WebClientController>.instance.GetProtocol( typeof(WebProtocol_AccountAuth));
			
			// A zero error code still carries a reason; only None counts as accepted, and any
			// other reason is shown while the popup stays open.
			if( Req.reason == WebProtocol_AccountAuth.FailedReason.None )
			{
				CloseWindow( true );
			}
			else
			{
				SetDescText( Req.reason );
			}
		}
		
		// Runs for every code, undoing the lock set in OnClick_Confirm; a nonzero code leaves the
		// description unchanged.
		UIButton.DisableAll = false;
	}
	
	private void RequestAccountAuth()
	{
		WebProtocol_AccountAuth ReqAccountAuth = (WebProtocol_AccountAuth)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AccountAuth));
		
		if(ReqAccountAuth != null)
		{
			ReqAccountAuth.uniqueID		= AccountInfo.UniqueIdentifier;
			ReqAccountAuth.nickName		= NickName;
			ReqAccountAuth.Request(new OnAckDelegate(NetCallback_AccountAuth),
			                       new OnAckDelegate(NetCallback_AccountAuth));
		}
		else
		{
			// Without a protocol object no callback would arrive, so the lock is released here
			// instead.
			UIButton.DisableAll = false;
		}
	}
	
	
	public void ChangeInputText()
	{
		CheckNickName( uiInput.value);
	}
	
	/// <summary>
	/// Checks run in order and the first failure wins: fewer than 2 characters, characters outside
	/// the allowed filter, a blocked word, or the literal placeholder text. "a" reports a short
	/// name; a name that passes every check gets UsableNickName.
	/// </summary>
	private bool CheckNickName(string str)
	{
		if(str.Length < 2)
		{
			SetDescText( WebProtocol_AccountAuth.FailedReason.ShortNickName ); 	// 닉네임은 2계 이상
			return false;
		}
		
		if(Utility.Game.FilterCharacter_EnKrNumber(str) == false)
		{
			SetDescText( WebProtocol_AccountAuth.FailedReason.InvaildNickName ); //--- 잘못된 닉네임
			return false;
		}
		if(Utility.Game.CheckFilterNickWord(str) == false || string.Compare(Localization.Get("InputNickText"), str) == 0 )
		{
			SetDescText( WebProtocol_AccountAuth.FailedReason.InvaildNickName ); //--- 사용할 수 없는 닉네임
			return false;
		}

		SetDescText( WebProtocol_AccountAuth.FailedReason.UsableNickName );

		return true;
	}

	public void OnClick_Confirm()
	{
		// Reads the label rather than uiInput.value; the auto-name reply writes both, so they
		// agree.
		if(Label_NickName.text == NickNameDefaultText)
		{
			return;
		}
		if(!CheckNickName(Label_NickName.text))
		{
			return;
		}
		
		// Locks all buttons until NetCallback_AccountAuth or the missing-protocol branch releases
		// them.
		UIButton.DisableAll = true;
		NickName = Label_NickName.text;
		RequestAccountAuth();
	}
	public void OnClickAutoNickname()
	{
		Singleton<WebClientController>.instance.RequestProtocol( typeof(WebProtocol_NicknameAuto), new OnAckDelegate(AckAutoNickname), new OnAckDelegate(AckAutoNickname) );
	}
	
	private void AckAutoNickname(int iErrorCode)
	{
		if(iErrorCode == 0)
		{
			WebProtocol_NicknameAuto res = (WebProtocol_NicknameAuto)Singleton<WebClientController>.instance.GetProtocol( typeof(WebProtocol_NicknameAuto) );
			Label_NickName.text = res.Nickname;
			Label_NickName.transform.parent.GetComponent<UIInput>().value = res.Nickname;
			res.Nickname = String.Empty;
			// Validation only updates the description; the player still has to press confirm to
			// submit the name.
			CheckNickName(Label_NickName.text);
		}
	}
	
	#endregion
}
