/*
 * Claims a newbie event reward. Request posts packet 158 with the start day count and the
 * completion index, and AckRewardInfo checks the reply through Ack. On success it advances
 * NewbieRewardIndex, applies the first entry of insert_items to AccountInfo and the reward popups,
 * and opens the popups. Completed shows a message when the reward was already taken or cannot be
 * claimed now, and otherwise zeroes both request fields. A StartTimeCount of 1 is answered with
 * Succeed without touching the account.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public class WebProtocol_NewbieRewardTake : WebProtocol
{
	/// <summary>
	/// HasTakeReward comes from code 1148; LowTime covers both 1147 and 1201.
	/// </summary>
	private enum FailedReason
	{
		None,

		HasTakeReward,
		LowTime,
	}

	private FailedReason		Reason				= FailedReason.None;

	public int StartTimeCount = 0;		//시작일 기준 몇일 째 열리는 이벤트 인지
	public int iCompleteIndex = 0;		//시작일 기준 몇 회 도전하는지


	// method

	protected override void Reset()
	{
		base.Reset();
	}    

	override protected int Ack(bool bError, string result)
	{
		if( bError )
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed( result );

			return ErrorCode_CannotConnect;
		}        

		// Unlisted codes go to Failed and are returned unchanged. Listed failure codes keep their
		// raw value in ErrorCode and only set Reason.
		ErrorCode = GetResultToJsonData( result , out JsonData_Ack );

        switch( ErrorCode )
		{
		case 0:
			Reason = FailedReason.None;
			break;
		case 1148:	//실패 - 이미 완료한 이벤트입니다.
			Reason = FailedReason.HasTakeReward;
			break;
		case 1147:	//실패 - 받을 수 있는 보상이 아닙니다.
		case 1201:	//실패 - 종료된 이벤트입니다.
			{
				Reason = FailedReason.LowTime;
				break;
			}
		default:
			Failed( ErrorCode.ToString() );
			return ErrorCode;
		}

		return ErrorCode;
	}

	protected override void Completed( bool bError , string result )
	{
		base.Completed( bError , result );

		switch( Reason )
		{
		case FailedReason.HasTakeReward:	// 뉴비보상 이벤트에서 모든 보상을 획득하셨습니다.
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm , Localization.Get( "FailedNewbieReward1" ) , null , null , null , null , TextAlignment.Center , "Sound_Ui_lobby_button_click" );
			break;
		case FailedReason.LowTime:	// 현재 시간에서 보상을 수령하실수 없습니다.
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm , Localization.Get( "FailedNewbieReward0" ) , null , null , null , null , TextAlignment.Center , "Sound_Ui_lobby_button_click" );
			break;
		// A successful claim clears both values, so the next Request sends 0 unless the caller
		// sets them again.
		default:
			StartTimeCount = 0;
			iCompleteIndex = 0;
			break;
		}
	}


    //보상 수령 관련 함수.

	public override bool Request( OnAckDelegate InOnSucceed=null , OnAckDelegate InOnFailed=null   )
	{
		if( !base.Request( InOnSucceed , InOnFailed ) )
			return false;

		List<Parameter> parameters = new List<Parameter>();
		parameters.Add(new Parameter("packet_type", "158"));

		// Both counts are sent as decimal strings.
		parameters.Add(new Parameter("start", StartTimeCount.ToString()));
		parameters.Add(new Parameter("complete", iCompleteIndex.ToString()));   
		StartCoroutine(httpPost(parameters, AckRewardInfo));
		return true;
	}

	void AckRewardInfo( bool bError , string result )
	{
		Ack( bError , result );

		// Any nonzero code, including handled ones, ends with Succeed and no reward applied.
		if( ErrorCode != 0 )
		{
			Succeed( result );
			return;
		}

		// With a start count of 1, the reply is accepted without changing NewbieRewardIndex or
		// applying any item.
		if( StartTimeCount == 1 )
		{
			Succeed( result );
			return;
		}

		// The index advances before the items are read, even if insert_items turns out to be
		// empty.
		Singleton<AccountInfo>.instance.Account.NewbieRewardIndex += 1;
		SimpleJSON.JSONNode temp = JsonData_Ack[ "insert_items" ];
		if( temp.Count > 0 )
		{
			// Only the first entry is applied; any later entries in insert_items are ignored.
			temp = temp[ 0 ];
			ItemRes.EItemType GetType = (ItemRes.EItemType)(temp[ "type" ].AsInt);
			switch( GetType )
			{
			case ItemRes.EItemType.Hero:
				TakeHero( temp );
				break;
			case ItemRes.EItemType.Weapon:
			case ItemRes.EItemType.Armor:
			case ItemRes.EItemType.Acces:
				TakeItem( temp );
				break;
			default:
				TakeNormal( GetType , temp );
				break;
			}
		}

		// Each popup is opened with the NewbieReward system message type, and only when it holds
		// data.
		if( Singleton_PrefabUI<PopupMessageBox_Take>.instance.ExistData() )
			Singleton_PrefabUI<PopupMessageBox_Take>.instance.OpenMessageBox(null, UITextListChat.EMsgSystem.NewbieReward, false);
		if( Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.ExistData() )
			Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.OpenMessageBox(null, UITextListChat.EMsgSystem.NewbieReward, false);

		Succeed( result );
	}

	private void TakeHero( JSONNode temp )
	{
		// Unlike single-message taking, the hero goes straight into the hero popup list instead of
		// waiting for Completed.
		HeroInfo info				= new HeroInfo();
		info.UID					= temp[ "hero_seq" ].Value;
		info.ResID					= int.Parse( temp[ "hero_index" ].Value );
		info.Type					= temp[ "hero_type" ].Value;
		info.Level					= float.Parse( temp[ "level" ].Value );
		info.Grade					= float.Parse( temp[ "grade" ].Value );
		info.Enchant				= float.Parse( temp[ "enchant" ].Value );
		info.MakeTime				= temp[ "make_time" ].Value;
		info.Transcend = temp["transcend"].AsFloat;
		info.bIsNew					= true;
		Singleton<AccountInfo>.instance.AddHero( info );
		Singleton<AccountInfo>.instance.AddHeroBookItem( info.ResID , false );
		Singleton_PrefabUI<PopupMessageBox_Take>.instance.hInfos.Add( info );
	}

	private void TakeItem( JSONNode temp )
	{
		EquipmentInfo info			= new EquipmentInfo();
		info.UID					= temp[ "item_seq" ].Value;
		// These fields are read with SimpleJSON's AsInt and AsFloat instead of int.Parse and
		// float.Parse.
		info.ResID					= temp[ "item_index" ].AsInt;
		info.Grade					= temp[ "grade" ].AsFloat;
		info.Enchant				= temp[ "enchant" ].AsFloat;;
		info.Enchant_Point			= 0;
		info.EquipSlot				= temp[ "slot" ].Value;
		info.Stat1_Type				= temp[ "stat1_type" ].Value;
		info.Stat1_Value			= temp[ "stat1_value" ].AsFloat;
		info.Stat2_Type				= temp[ "stat2_type" ].Value;
		info.Stat2_Value			= temp[ "stat2_value" ].AsFloat;
		info.isEquip				= 0;
		info.bIsNew					= true;
		Singleton<AccountInfo>.instance.AddEquipment( info );
		// The item popup receives the resource entry looked up by ResID.
		Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.items.Add( ResouceManager.instance.GetResItem( info.ResID ) );
	}

	private void TakeNormal( ItemRes.EItemType GetType , JSONNode temp )
	{
		// amount comes from AsInt. Each currency string is parsed, increased and written back; for
		// example, Gold "1000" plus 250 becomes "1250".
		int amount = temp[ "add_amount" ].AsInt;
		string name = string.Empty;
		string iconName = string.Empty;
		switch( GetType )
		{
		case ItemRes.EItemType.Crystal:
			name = Localization.Get( "Crystal" );
			iconName = "MenuJewel";
			Singleton<AccountInfo>.instance.Account.Gem = ( int.Parse( Singleton<AccountInfo>.instance.Account.Gem ) + amount ).ToString();
			break;
		case ItemRes.EItemType.Gold:
			name = Localization.Get( "Gold" );
			iconName = "MenuGold";
			Singleton<AccountInfo>.instance.Account.Gold = ( int.Parse( Singleton<AccountInfo>.instance.Account.Gold ) + amount ).ToString();
			break;
		case ItemRes.EItemType.Heart:
			name = Localization.Get( "Heart" );
			iconName = "MenuHeart";
			Singleton<AccountInfo>.instance.Account.Heart = ( int.Parse( Singleton<AccountInfo>.instance.Account.Heart ) + amount ).ToString();
			break;
		// Stamina gets a popup line but no change to the account.
		case ItemRes.EItemType.Stamina:
			name = Localization.Get( "HP" );
			iconName = "Health";
			break;
		case ItemRes.EItemType.Key:
			name = Localization.Get( "Key" );
			iconName = "MenuKey";
			Singleton<AccountInfo>.instance.Account.Key = ( int.Parse( Singleton<AccountInfo>.instance.Account.Key ) + amount ).ToString();
			break;
		case ItemRes.EItemType.MessageboxAncientrelic:
			name = Localization.Get( "RelicObject" );
			iconName = "relic_goldglass";
			Singleton<AccountInfo>.instance.Account.Relic_Ancient_Num = ( Singleton<AccountInfo>.instance.Account.Relic_Ancient_Num + amount );
			break;
		}
		// Every type adds a popup line, so a type with no case adds one with an empty name and
		// icon. The popup is opened later by AckRewardInfo.
		Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.AddETC(name,amount.ToString(),iconName);
	}
}
