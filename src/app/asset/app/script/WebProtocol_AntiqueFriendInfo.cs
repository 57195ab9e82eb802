using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// 광물채굴 요청 - 친구정보
/// </summary>
public class WebProtocol_AntiqueFriendInfo : WebProtocol {
	public enum FailedReason {
		None = 0,			// 없음
		FailedEnterMap,		// 진입불가
	}
	
	// 실패 이유.
	FailedReason Reason;

	public string[] FriendUID = new string[]{string.Empty, string.Empty};

	/// <summary>
	/// 생성자
	/// </summary>
	public WebProtocol_AntiqueFriendInfo() {
	}
	
	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
		switch(Reason)
		{
		case FailedReason.FailedEnterMap:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorAntiqueFailedMap"), null, null,	null, null, UnityEngine.TextAlignment.Center, "Sound_Ui_lobby_button_click" );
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
		case 1119:
			Reason = FailedReason.FailedEnterMap;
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
		
		List<WebProtocol.Parameter> jsonDataList = new List<WebProtocol.Parameter>();
		jsonDataList.Add( new WebProtocol.Parameter ( "packet_type", "122" ) );
		jsonDataList.Add( new WebProtocol.Parameter ( "friend_seq1", FriendUID[0]) );
		jsonDataList.Add( new WebProtocol.Parameter ( "friend_seq2", FriendUID[1]) );
		
		StartCoroutine( httpPost( jsonDataList, AckAntiqueFriendInfo ) );
		return true;
	}

	void AckAntiqueFriendInfo(bool bError, string result)
	{
		Ack(bError, result);
		
		if (ErrorCode != 0) return;

		AccountInfo.instance.battleFriends.Clear();
		
		JSONNode heroList = JsonData_Ack["friend_hero_list"];
		
		int j = 0;
		string[] tempFUID = new string[]{string.Empty, string.Empty};
		for(int i=0; i<FriendUID.Length; ++i)
		{
			if( string.IsNullOrEmpty(FriendUID[i]) == false )
				tempFUID[j++] = FriendUID[i];
		}
		
		for(int i=0; i<heroList.Count; ++i)
		{
			if( string.IsNullOrEmpty(tempFUID[i]) == true ) continue;
			
			FriendBattleInfo bInfo = new FriendBattleInfo(tempFUID[i]);
			
			if(bInfo.heroInfo == null)
			   bInfo.heroInfo = new HeroInfo();
			
			JSONNode heroNode = heroList[i];
			bInfo.heroInfo.UID = heroNode["hero_seq"].Value;
			bInfo.heroInfo.ResID = heroNode["hero_index"].AsInt;
			bInfo.heroInfo.Type = heroNode["type"].Value;
			bInfo.heroInfo.Level = heroNode["level"].AsFloat;
			bInfo.heroInfo.Enchant = heroNode["enchant"].AsFloat;
			bInfo.heroInfo.Transcend = heroNode["transcend"].AsFloat;
			
			bInfo.heroInfo.WeaponID = heroNode["weapon_seq"].Value;
			bInfo.heroInfo.ArmorID = heroNode["armor_seq"].Value;
			bInfo.heroInfo.AccessoryID = heroNode["accessory_seq"].Value;
			bInfo.heroInfo.MakeTime = heroNode["make_time"].Value;
			
			bInfo.heroInfo.Grade = heroNode["grade"].AsFloat;

			bInfo.heroInfo.TreeSkillIndex = heroNode["skill_index"].AsFloat;
			
			// 보유 장비 - JSON 객체 배열동적 생성
			JSONNode itemsNode = heroNode["items"];
			for( int j2 = 0; j2 < itemsNode.Count; j2 ++ ) {
				JSONNode TempNode = itemsNode[ j2 ];
				
				// 장비 초기화
				EquipmentInfo equipInfo = new EquipmentInfo();
				equipInfo.UID	= TempNode["item_seq"].Value;
				equipInfo.ResID	= TempNode["item_index"].AsInt;
				equipInfo.Grade = TempNode["grade"].AsFloat;
				equipInfo.Enchant = TempNode["enchant"].AsFloat;
				equipInfo.Stat1_Type = TempNode["stat1_type"].Value;
				equipInfo.Stat1_Value = TempNode["stat1_value"].AsFloat;
				equipInfo.Stat2_Type = TempNode["stat2_type"].Value;
				equipInfo.Stat2_Value = TempNode["stat2_value"].AsFloat;
				
				if(bInfo.heroInfo.WeaponID == equipInfo.UID)
					bInfo.WeaponInfo = equipInfo;
				else if(bInfo.heroInfo.ArmorID == equipInfo.UID)
					bInfo.ArmorInfo = equipInfo;
				else if(bInfo.heroInfo.AccessoryID == equipInfo.UID)
					bInfo.AccessoryInfo = equipInfo;
			}
			
			AccountInfo.instance.battleFriends.Add( bInfo );
		}
		
		Succeed(result);
	}
}
