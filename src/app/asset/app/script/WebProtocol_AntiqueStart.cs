using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// 광물채굴 시작
/// </summary>
public class WebProtocol_AntiqueStart : WebProtocol {
	public enum FailedReason {
		None = 0,			// 없음
		FriendCool,			// 친구 쿨타임
		CantOpen,			// 개방불가
		LowEnterCount,		// 입장권 부족
	}
	
	// 실패 이유.
	FailedReason Reason;

	public int OldMapStep = -1;

	/// <summary>
	/// 생성자
	/// </summary>
	public WebProtocol_AntiqueStart() {
	}

	/// <summary>
	/// 초기화
	/// </summary>
	protected override void Reset() {
		base.Reset();
		OldMapStep = -1;
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
		switch(Reason)
		{
		case FailedReason.FriendCool:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorFriendCool"), null, null,	null, null, UnityEngine.TextAlignment.Center, "Sound_Ui_lobby_button_click" );
			break;
		case FailedReason.LowEnterCount:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ArenaLowCount"), null, null,	null, null, UnityEngine.TextAlignment.Center, "Sound_Ui_lobby_button_click" );
			break;
		}
	}
	
	/// <summary>
	/// Ack 공용
	/// </summary>
	protected override int Ack( bool bError, string result )
	{
		if( bError == true ) {			
			ErrorCode = (int)ErrorCode_CannotConnect;
			Failed( result );
			return (int)ErrorCode_CannotConnect;
		}
		
		ErrorCode = WebProtocol.GetResultToJsonData( result, out JsonData_Ack, true );
		switch( ErrorCode ) {
		case 0:
			Reason = FailedReason.None;
			break;
		case 875:
		case 877:
		case 869:
			Reason = FailedReason.FriendCool;
			break;
		case 1153:
			Reason = FailedReason.LowEnterCount;
			break;
		case 1119:
			break;
		default:
			Failed( ErrorCode.ToString() );
			return ErrorCode;
		}
		
		// 에러 World 패킷 처리
		if( ErrorCode != 0 ) {
			ErrorCode = ErrorCode_HandledException;
		}
		
		return ErrorCode;
	}
	
	/// <summary>
	/// 데이터 요청
	/// </summary>
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if( base.Request( InOnSucceed, InOnFailed ) == false ) {
			return false;
		}

		ResMap mapRes = SceneController.GetMapInfo();
		OldMapStep = mapRes.Index - 5001;

		List<WebProtocol.Parameter> jsonDataList = new List<WebProtocol.Parameter>();
		jsonDataList.Add( new WebProtocol.Parameter ( "enter_stage",	mapRes.Index.ToString() ) );
		jsonDataList.Add( new WebProtocol.Parameter ( "hero_seq",		AccountInfo.instance.antiqueSelHeroUID) );
		for(int i=0; i<AccountInfo.instance.battleFriends.Count; i++)
		{
			FriendInfo finfo = AccountInfo.instance.FindFriend(AccountInfo.instance.battleFriends[i].FriendUID);
			if(finfo != null)
			{
				jsonDataList.Add( new WebProtocol.Parameter ( string.Format("friend_seq{0}",(i+1)),		finfo.UID ) );
				int a = (int)finfo.Type;
				jsonDataList.Add( new WebProtocol.Parameter ( string.Format("friend_type{0}",(i+1)),	a.ToString() ) );
				jsonDataList.Add( new WebProtocol.Parameter ( string.Format("friend_auth_seq{0}",(i+1)),finfo.TypeUserID ) );
			}
		}
		jsonDataList.Add( new WebProtocol.Parameter ( "skill_index1", Utility.AES.AESDecrypt128(PopupUI_AntiqueSelectParty.SelectedSkillIndex[0]) ) );
		jsonDataList.Add( new WebProtocol.Parameter ( "skill_index2", Utility.AES.AESDecrypt128(PopupUI_AntiqueSelectParty.SelectedSkillIndex[1]) ) );
		jsonDataList.Add( new WebProtocol.Parameter ( "packet_type", 	"123" ) );
		
		StartCoroutine( httpPost( jsonDataList, AncAntiqueStart ) );
		return true;
	}
	
	void AncAntiqueStart(bool bError, string result)
	{
		Ack(bError, result);
		
		if( ErrorCode != 0 ) {
			Succeed (result);
			return;
		}

		AccountInfo.instance.Account.Relic_TicketCount = JsonData_Ack["count"].AsInt;

		for(int i=0; i<AccountInfo.instance.battleFriends.Count; i++)
		{
			FriendInfo finfo = AccountInfo.instance.FindFriend(AccountInfo.instance.battleFriends[i].FriendUID);
			if(finfo != null)
			{
				finfo.LastRelicTakeTime = AccountInfo.instance.serverTime.ToString("yyyy-MM-dd HH:mm:ss");
			}
		}
		
		AccountInfo.instance.startedLocalTime = System.DateTime.Now;
		string timeStr = JsonData_Ack["time"].Value;
		AccountInfo.instance.SetServerTime(timeStr);
		HackChecker.HackChecker_Start_Speed(timeStr);
		
		Succeed (result);
	}
}
