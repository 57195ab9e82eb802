using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

/// <summary>
/// 광물채굴 결과
/// </summary>
public class WebProtocol_AntiqueEnd : WebProtocol {
	private enum FailedReason {
		None = 0,		// 없음
		HackCheck,		// 핵방어검사실패
	}
	
	// 실패 이유.
	private FailedReason Reason;

	CryptoFloat encrypted_fClear = new CryptoFloat("AntiqueEndClear");
	int EndMapIndex;

	public int GetType;
	public string ItemName;		/// <"아이템 명">
	public string IconName;		/// <"아이콘 이름">
	public int Amount;
	string GainedHeroes;
	string GainedEquipments;
	public float IncMagicPowder;
	System.DateTime EndLocalTime;
	string EndTime;
	//=========================================================================
	public string gainedHeroes {
		get {
			return GainedHeroes;
		}
	}
	public string gainedEquipments {
		get {
			return GainedEquipments;
		}
	}

	//=========================================================================
	public float fClear
	{
		get
		{ 
			return encrypted_fClear.value; 
		}
		set
		{
			encrypted_fClear.value = value;
		}
	}

	public string endTime
	{
		get
		{ return EndTime; }
	}
	/// <summary>
	/// 초기화
	/// </summary>
	protected override void Reset() {
		base.Reset();
		GainedEquipments = string.Empty;
		GainedHeroes = string.Empty;
		GetType = 0;
		Amount = 0;
		ItemName = string.Empty;
		IconName = string.Empty;
		IncMagicPowder = 0;
	}

	protected override void Completed(bool bError, string result)
	{
		base.Completed(bError, result);
		switch(Reason)
		{
		case FailedReason.HackCheck:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorHackNormal"), HackCallback, null,	null, null, UnityEngine.TextAlignment.Center, "Sound_Ui_lobby_button_click" );
			break;
		}
	}

	void HackCallback(bool bResult)
	{
		Application.LoadLevel(0);
	}
	
	/// <summary>
	/// 데이터 요청
	/// </summary>
	public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
	{
		if( base.Request( InOnSucceed, InOnFailed ) == false ) {
			return false;
		}
		EndMapIndex = SceneController.GetMapInfo().Index;
		
		List<WebProtocol.Parameter> jsonDataList = new List<WebProtocol.Parameter>();
		jsonDataList.Add( new WebProtocol.Parameter ( "hero_seq",		AccountInfo.instance.antiqueSelHeroUID) );
		for(int i=0; i<AccountInfo.instance.battleFriends.Count; i++)
		{
			FriendInfo finfo = AccountInfo.instance.FindFriend(AccountInfo.instance.battleFriends[i].FriendUID);
			if(finfo != null)
				jsonDataList.Add( new WebProtocol.Parameter ( string.Format("friend_seq{0}",(i+1)),		finfo.UID ) );
		}
		jsonDataList.Add( new WebProtocol.Parameter ( "is_clear",		((int)fClear).ToString() ) );
		jsonDataList.Add( new WebProtocol.Parameter ( "max_our_damaged",((int)GameController.MaxDmgPoint).ToString() ) );
		jsonDataList.Add( new WebProtocol.Parameter ( "action_count",	GameController.TotAttackCount.ToString() ) );
		jsonDataList.Add( new WebProtocol.Parameter ( "heal_count",		GameController.TotHealCount.ToString() ) );
		jsonDataList.Add( new WebProtocol.Parameter ( "max_our_healed", ((int)GameController.MaxHealPoint).ToString() ) );
		jsonDataList.Add( new WebProtocol.Parameter ( "packet_type",	"124" ) );
		if(bIsRetry == false)
		{
			EndLocalTime = System.DateTime.Now;
		}
		
		StartCoroutine( httpPost( jsonDataList, AncAntiqueEnd ) );
		return true;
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
		case 750:
			Reason = FailedReason.HackCheck;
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

	void AncAntiqueEnd(bool bError, string result)
	{
		Ack(bError, result);
		
		if( ErrorCode != 0 ) {
			Succeed (result);
			return;
		}
		
		AccountInfo.instance.ClearTakeFriend();
		
		EndTime = JsonData_Ack["time"].Value;
		HackChecker.HackChecker_End_Speed(EndTime, EndLocalTime);
		AccountInfo.instance.SetServerTime(EndTime);
		
		// clear fail
		if(fClear == 0)
		{
			Succeed (result);
			return;
		}
		
		for(int i=0; i<21; ++i)
		{
			if(5001+i == EndMapIndex)
			{
				if(AccountInfo.instance.Account.Relic_CurrentStep == i)
				{
					AccountInfo.instance.Account.Relic_CurrentStep++;
				}
				break;
			}
		}

		AccountInfo.instance.Account.PrevLevel = AccountInfo.instance.Account.Level;
		AccountInfo.instance.Account.PrevExp = AccountInfo.instance.Account.Exp;
		AccountInfo.instance.Account.PrevKey_Max = AccountInfo.instance.Account.Key_Max;
		AccountInfo.instance.Account.PrevHeart_Max = AccountInfo.instance.Account.Heart_Max;
		
		AccountInfo.instance.Account.Exp = JsonData_Ack["user_exp"].Value;
		AccountInfo.instance.Account.Level = JsonData_Ack["user_level"].Value;
		AccountInfo.instance.Account.Key = JsonData_Ack["user_key"].Value;
		AccountInfo.instance.Account.Key_PassedTimeAfterUpdated = JsonData_Ack["key_time"].AsFloat;
		AccountInfo.instance.Account.Key_Max = JsonData_Ack["user_key_max"].Value;
		AccountInfo.instance.Account.Heart_Max = JsonData_Ack["user_heart_max"].Value;
		
		IncMagicPowder = JsonData_Ack["user_magic_pouder"].AsInt - AccountInfo.instance.Account.Relic_MagicMeal_Num;
		AccountInfo.instance.Account.Relic_MagicMeal_Num = JsonData_Ack["user_magic_pouder"].AsInt;

		// level up hero
		JSONNode heroNode = JsonData_Ack["user_update_heros"];
		if(heroNode.Count > 0)
		{
			JSONNode node = heroNode[0];
			HeroInfo info = AccountInfo.instance.GetHero(AccountInfo.instance.antiqueSelHeroUID);
			if(info != null)
			{
				info.Type = node["type"].Value;
				info.PrevLevel = info.Level;
				info.PrevExp = info.Exp;
				info.Level = node["level"].AsFloat;
				info.Grade = node["grade"].AsFloat;
				info.Enchant = node["enchant"].AsFloat;
				info.EnchantPoint = node["enchant_point"].AsFloat;
				info.Exp = node["exp"].AsFloat;
				info.Transcend = node["transcend"].AsFloat;
				info.MakeTime = node["make_time"].Value;
			}
		}
		
		// reward item
		JSONNode node1 = JsonData_Ack["reward_info"];
		if( node1.Count > 0 ) {
			JSONNode TempNode = node1[0];
			ItemRes.EItemType itemType = (ItemRes.EItemType)TempNode["type"].AsInt;
			
			switch (itemType)
			{
			case ItemRes.EItemType.Hero :
				TakeHero (TempNode);
				break;
			case ItemRes.EItemType.Weapon :
			case ItemRes.EItemType.Armor :
			case ItemRes.EItemType.Acces :
				TakeItem (TempNode);
				break;
			default :
				TakeNormal(itemType, TempNode);
				break;
			}
		}
		
		JSONNode questNode = JsonData_Ack["user_quest"];
		if(questNode != null)
		{
			for (var j=0; j<questNode.Count; j++)
			{
				JSONNode tempNode = questNode[j];
				
				PopupMessageBox_QuestComplete.QuestInfo questInfo = new PopupMessageBox_QuestComplete.QuestInfo();
				questInfo.QuestIdx = tempNode["quest_index"].AsInt;
				questInfo.Qualification = tempNode["qualification"].AsInt;
				
				Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(questInfo);
			}
		}
		
		Succeed (result);
	}

	void TakeNormal(ItemRes.EItemType GetType, JSONNode temp)
	{
		Amount = temp["add_amount"].AsInt;
		
		ItemName = string.Empty;
		IconName= string.Empty;
		switch (GetType){
		case ItemRes.EItemType.Crystal :
			ItemName = Localization.Get("Crystal");
			IconName= "MenuJewel";
			AccountInfo.instance.Account.Gem = (int.Parse(AccountInfo.instance.Account.Gem) + Amount).ToString();
			break;
		case ItemRes.EItemType.Gold :
			ItemName = Localization.Get("Gold");
			IconName= "MenuGold";
			AccountInfo.instance.Account.Gold = (int.Parse(AccountInfo.instance.Account.Gold) + Amount).ToString();
			break;
		case ItemRes.EItemType.Heart :
			ItemName = Localization.Get("Heart");
			IconName= "MenuHeart";
			AccountInfo.instance.Account.Heart = (int.Parse(AccountInfo.instance.Account.Heart) + Amount).ToString();
			break;
		case ItemRes.EItemType.Stamina :
			ItemName = Localization.Get("HP");
			IconName= "Health";
			break;
		case ItemRes.EItemType.Key :
			ItemName = Localization.Get("Key");
			IconName= "MenuKey";
			AccountInfo.instance.Account.Key = (int.Parse(AccountInfo.instance.Account.Key) + Amount).ToString();
			break;
		case ItemRes.EItemType.MessageboxAncientrelic:
			ItemName = Localization.Get("RelicObject");
			IconName= "relic_goldglass";
			AccountInfo.instance.Account.Relic_Ancient_Num += Amount;
			break;
		}
	}
	
	// 영웅을 만들고 가방에 넣어준다.
	void TakeHero(JSONNode temp)
	{
		HeroInfo heroInfo = new HeroInfo();
		
		heroInfo.UID = temp["hero_seq"].Value;
		heroInfo.ResID	= int.Parse(temp["hero_index"].Value);
		heroInfo.Type = temp["hero_type"].Value;
		heroInfo.Level = float.Parse(temp["level"].Value);
		heroInfo.Grade = float.Parse(temp["grade"].Value);
		heroInfo.Enchant = float.Parse(temp["enchant"].Value);
		heroInfo.MakeTime = temp["make_time"].Value;
		heroInfo.Transcend = temp["transcend"].AsFloat;
		
		heroInfo.bIsNew = true;
		
		AccountInfo.instance.AddHero( heroInfo );
		
		AccountInfo.instance.AddHeroBookItem(heroInfo.ResID, false);
		
		GainedHeroes = heroInfo.UID;
	}
	
	void TakeItem(JSONNode temp)
	{
		EquipmentInfo equipInfo = new EquipmentInfo();
		
		equipInfo.UID = temp["item_seq"].Value;
		equipInfo.ResID	= temp["item_index"].AsInt;
		equipInfo.Grade = temp["grade"].AsFloat;
		equipInfo.Enchant = temp["enchant"].AsFloat;
		equipInfo.Enchant_Point = 0.0f;
		equipInfo.EquipSlot = temp["slot"].Value;
		
		equipInfo.Stat1_Type = temp["stat1_type"].Value;
		equipInfo.Stat1_Value = temp["stat1_value"].AsFloat;
		equipInfo.Stat2_Type = temp["stat2_type"].Value;
		equipInfo.Stat2_Value = temp["stat2_value"].AsFloat;
		
		equipInfo.isEquip = 0;
		equipInfo.bIsNew = true;
		AccountInfo.instance.AddEquipment( equipInfo );
		
		GainedEquipments = equipInfo.UID;
	}
}
