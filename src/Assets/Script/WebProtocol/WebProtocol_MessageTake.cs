/*
 * Claims the reward attached to one mailbox message. Request posts the message id as packet 71,
 * and Ack_MessageTake receives the reply. It classifies the reply through Ack, applies the reward
 * to the shared AccountInfo singleton by reward type, queues any completed quests and calls
 * Succeed. Handled failure codes set Reason, which Completed turns into a localized popup.
 * Completed also hands any hero or equipment kept in hInfo or eInfo to the reward popups and opens
 * them. Callers set messageUID and category before Request; category only selects the system
 * message type passed to those popups.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public class WebProtocol_MessageTake : WebProtocol
{
	/// <summary>
	/// Client-side classification of the server error codes that Ack treats as expected; Completed
	/// picks its popup from this value.
	/// </summary>
	private enum FailedReason
	{
		None,
		MaxHero,
		MaxItem,
        MaxBadge,
		MaxHeroNItem,
        TodayHeartMax,
        GlobalBuffEXP50,
        GlobalBuffEXP30,
        MaxHasRelicTicket,
        MaxHasCombinePoint
	}

	/// <summary>
	/// Set by Ack for handled error codes, cleared by Reset and read by Completed.
	/// </summary>
	private FailedReason		Reason				= FailedReason.None;
	/// <summary>
	/// Hero built by TakeHero, held until Completed adds it to the hero popup list and sets it back
	/// to null.
	/// </summary>
	private HeroInfo			hInfo				= null;
	/// <summary>
	/// Equipment built by TakeItem, held until Completed adds its resource entry to the item popup
	/// and sets it back to null.
	/// </summary>
	private EquipmentInfo		eInfo				= null;

	private string				MessageUID			= null;
	/// <summary>
	/// Mailbox category number; Completed maps 2, 3 and 11 to a chat system message type and any
	/// other value to None.
	/// </summary>
	public int category = 0;


	// property

	public string messageUID { 
		get { return MessageUID; }
		set { MessageUID = value; }
	}



	// method

	protected override void Reset()
	{
		// Base state is reset first, then the reason and pending hero and equipment are cleared so
		// nothing from a previous reply carries over.
		base.Reset();
		Reason = FailedReason.None;

		hInfo = null;
		eInfo = null;
	}

	public override bool Request( OnAckDelegate InOnSucceed=null , OnAckDelegate InOnFailed=null )
	{
        // The base class can refuse the request; in that case nothing is posted and false is
        // returned.
        if (!base.Request(InOnSucceed, InOnFailed))
            return false;

		List<Parameter> parameters = new List<Parameter> ();
		parameters.Add(new Parameter("message_id", MessageUID));
		// The packet type selects the server handler and is sent as a string next to the message
		// id.
		parameters.Add(new Parameter("packet_type", "71"));

        // Posting runs as a coroutine, so Request returns before the reply arrives;
        // Ack_MessageTake handles it later.
        StartCoroutine(httpPost(parameters, Ack_MessageTake));
        return true;
    }

	override protected int Ack( bool bError , string result )
	{
		// A transport error skips JSON parsing: ErrorCode becomes ErrorCode_CannotConnect and
		// Failed gets the raw result.
		if( bError )
		{
			ErrorCode = ErrorCode_CannotConnect;
			Failed( result );

            return ErrorCode_CannotConnect;
		}

		// GetResultToJsonData fills JsonData_Ack and returns the server code, where 0 means
		// success.
		ErrorCode = GetResultToJsonData( result , out JsonData_Ack );
		switch( ErrorCode )
		{
		case 0:
			break;
		// Both codes map to MaxHero, so one popup covers an owned hero and a full hero storage.
		case 919:	// 실패 - 이미 보유중인 영웅
		case 920:	// 실패 - 영웅 보관창에 공간이 부족해 영웅을 획득하지 못했습니다.
			{
				Reason = FailedReason.MaxHero;
				break;
			}
		case 921:	// 실패 - 아이템 보관창에 공간이 부족해 아이템을 획득하지 못했습니다.
			{
				Reason = FailedReason.MaxItem;
				break;
			}
        case 707:
            {
                Reason = FailedReason.MaxBadge;
                break;
            }
		case 1092:	// 오늘 하트 지급 횟수 초과!
			{
				Reason = FailedReason.TodayHeartMax;
				break;
			}
        case 1103:  // 일괄 보상의 이전 경험치 지급 버프가 50%가 남아 있어 획득할 수 없습니다
            {
                Reason = FailedReason.GlobalBuffEXP50;
                break;
            }
        case 1104:  // 일괄 보상의 이전 경험치 지급 버프가 30%가 남아 있어 획득할 수 없습니다
            {
                Reason = FailedReason.GlobalBuffEXP30;
                break;
            }
        case 1176:  // 유물 입장권 보관함이 가득차 획득하지 못했습니다.
            Reason = FailedReason.MaxHasRelicTicket;
            break;
        case 1278:  // 유물 수리환 보관함이 가득차 획득하지 못했습니다.
            Reason = FailedReason.MaxHasCombinePoint;
            break;
        // Codes with no case go to Failed with the code as text and are returned unchanged, and
        // Reason keeps its previous value.
        default:
			Failed( ErrorCode.ToString() );
			return ErrorCode;
		}

		// Every handled failure collapses into ErrorCode_HandledException. For example, 921 sets
		// Reason to MaxItem and the method returns ErrorCode_HandledException.
		if (ErrorCode != 0)
			ErrorCode = ErrorCode_HandledException;

        return ErrorCode;
	}

    void Ack_MessageTake(bool bError, string result)
	{
		// Ack's return value is ignored; the ErrorCode field it sets decides which path follows.
		Ack( bError , result );

		// Any nonzero code, handled or not, ends here with Succeed and no reward applied; the
		// message for handled codes comes from Reason in Completed.
		if( ErrorCode != 0 )
		{
			Succeed( result );
			return;
		}

		// reward_info describes a single reward. Its type field picks the Take method, and an
		// empty node means there is nothing to apply.
		JSONNode temp = JsonData_Ack["reward_info"];
		if( temp.Count > 0 )
		{
			// The type is stored in the GetType field because TakeNormal switches on it again.
			GetType = (ItemRes.EItemType) (temp["type"].AsInt);
            switch (GetType)
            {
                case ItemRes.EItemType.Hero:
                    TakeHero(temp);
                    break;
                case ItemRes.EItemType.Weapon:
                case ItemRes.EItemType.Armor:
                case ItemRes.EItemType.Acces:
                    TakeItem(temp);
                    break;
                case ItemRes.EItemType.Badge:
                    TakeBadge(temp);
                    break;
                case ItemRes.EItemType.GlobalBuff:
                    TakeGlobalBuff(temp);
                    break;
                // Currencies and other counted rewards go to TakeNormal, which ignores any type it
                // has no case for.
                default:
                    TakeNormal(temp);
                    break;
            }
		}

        // Each quest completed by taking the message is queued on the quest popup, which is opened
        // once after all entries are added.
        JSONNode quest = JsonData_Ack["user_quest"];
        if (quest != null)
        {
            for (int i = 0; i < quest.Count; ++i)
            {
                temp = quest[i];

                PopupMessageBox_QuestComplete.QuestInfo info = new PopupMessageBox_QuestComplete.QuestInfo();
                info.QuestIdx = temp["quest_index"].AsInt;
                info.Qualification = temp ["qualification"].AsInt; 

                Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(info);
            }

            Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox(null);
        }
        Succeed( result );
	}

	/// <summary>
	/// Reward type from the last reply, read by TakeNormal; it starts as Crystal.
	/// </summary>
	private ItemRes.EItemType GetType = ItemRes.EItemType.Crystal;

	protected override void Completed( bool bError , string result )
	{
		// Base completion runs first, then Reason selects at most one error popup.
		base.Completed( bError , result );

		// The first six cases return after their message. MaxHasRelicTicket breaks after its
		// message, and None or a reason without a case also falls through, so these reach the
		// reward popups below.
		switch( Reason )
		{
		case FailedReason.TodayHeartMax:	// 오늘 하트 지급 횟수 초과!
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm , Localization.Get( "ErrorTodayHeartCount" ) , null , null , null , null , TextAlignment.Center , "Sound_Ui_lobby_button_click" );
			return;
		case FailedReason.MaxHero:
		case FailedReason.MaxHeroNItem:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm , Localization.Get( "ErrorHeroFull" ) , null , null , null , null , TextAlignment.Center , "Sound_Ui_lobby_button_click" );
			return;
		case FailedReason.MaxItem:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm , Localization.Get( "ErrorItemFull" ) , null , null , null , null , TextAlignment.Center , "Sound_Ui_lobby_button_click" );
			return;
        case FailedReason.MaxBadge:
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox( MessageBoxType.MBT_Confirm , Localization.Get( "ErrorBadgeFull" ) , null , null , null , null , TextAlignment.Center , "Sound_Ui_lobby_button_click" );
			return;
        case FailedReason.GlobalBuffEXP50:
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGlobalBuffEXP50"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        case FailedReason.GlobalBuffEXP30:
            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGlobalBuffEXP20"), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
            return;
        case FailedReason.MaxHasRelicTicket:    //유물 입장권이 최대 개수
            {
                // The string builder shared through Utility.Game is emptied before and after use.
                // The localized text is a format string whose first placeholder receives
                // Relic_TicketMax; for example, a maximum of 5 puts 5 into the message.
                Utility.Game.stringBuilder.Length = 0;                
                Utility.Game.stringBuilder.AppendFormat(Localization.Get("ErrorMaxHasRelicTicket"), Singleton<AccountInfo>.instance.Account.Relic_TicketMax);
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Utility.Game.stringBuilder.ToString(), null, null, null, null, TextAlignment.Center, "Sound_Ui_lobby_button_click");
                Utility.Game.stringBuilder.Length = 0;
            }
            break;
        }

		// The pending hero and equipment move into the popups' lists and are nulled, so a later
		// Completed does not add them twice. Equipment is added as the resource entry looked up by
		// its ResID.
		if( hInfo != null )	Singleton_PrefabUI<PopupMessageBox_Take>.instance.hInfos.Add( hInfo );
		hInfo = null;
		if( eInfo != null )	Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.items.Add( ResouceManager.instance.GetResItem( eInfo.ResID ) );
		eInfo = null;

        UITextListChat.EMsgSystem sysMsgType = UITextListChat.EMsgSystem.None;
        if (category == 2) // 거성
            sysMsgType = UITextListChat.EMsgSystem.BossDef;
        else if (category == 3) // 레이드
            sysMsgType = UITextListChat.EMsgSystem.Raid;
        else if (category == 11) // 출석
            sysMsgType = UITextListChat.EMsgSystem.DailyCheck;

        // Each popup opens only when ExistData reports queued entries, and both receive the system
        // message type chosen from category.
        if (Singleton_PrefabUI<PopupMessageBox_Take>.instance.ExistData())
			Singleton_PrefabUI<PopupMessageBox_Take>.instance.OpenMessageBox(null, sysMsgType, false);
        if (Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.ExistData())
			Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.OpenMessageBox(null, sysMsgType, false);
	}

	private void TakeNormal( JSONNode temp )
	{
		// add_amount is cast to string and parsed with int.Parse, so a non-numeric value throws.
		// String balances are parsed, increased and written back; for example, Gem "120" plus 30
		// becomes "150".
		int amount = int.Parse( (string) temp[ "add_amount" ] );
		string name = string.Empty;
		string iconName = string.Empty;
		// Only types given a name below produce a popup line. Heart updates the count but gets no
		// name, and Stamina changes nothing.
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
			Singleton<AccountInfo>.instance.Account.Heart = ( int.Parse( Singleton<AccountInfo>.instance.Account.Heart ) + amount ).ToString();
			break;
		case ItemRes.EItemType.Stamina:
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
		case ItemRes.EItemType.Magicpowder:
			name = Localization.Get( "MagicPowder" );
			iconName = "relic_magicsand";
			Singleton<AccountInfo>.instance.Account.Relic_MagicMeal_Num = ( Singleton<AccountInfo>.instance.Account.Relic_MagicMeal_Num + amount );
			break;
		case ItemRes.EItemType.DefStone:
			name = Localization.Get( "SummonStone_Defence" );
			iconName = "summons_stone_yellow";
			// Summoning stones take the server's remain_amount as the new total instead of adding
			// add_amount, while the popup still shows add_amount.
			Singleton<AccountInfo>.instance.Account.defStone = (string)temp[ "remain_amount" ];
			break;
		case ItemRes.EItemType.MeleeStone:
			name = Localization.Get( "SummonStone_Melee" );
			iconName = "summons_stone_red";
			Singleton<AccountInfo>.instance.Account.meleeStone = (string)temp[ "remain_amount" ];
			break;
		case ItemRes.EItemType.RangedStone:
			name = Localization.Get( "SummonStone_Range" );
			iconName = "summons_stone_blue";
			Singleton<AccountInfo>.instance.Account.rangeStone = (string)temp[ "remain_amount" ];
			break;
		case ItemRes.EItemType.HealStone:
			name = Localization.Get( "SummonStone_Heal" );
			iconName = "summons_stone_green";
			Singleton<AccountInfo>.instance.Account.healStone = (string)temp[ "remain_amount" ];
			break;
        case ItemRes.EItemType.RelicTicket: // 유물 입장권
            name = Localization.Get("RelicTicket");
            iconName = "relic_ticket";
            // The relic ticket count is likewise replaced by remain_amount, read through AsInt.
            Singleton<AccountInfo>.instance.Account.Relic_TicketCount = temp["remain_amount"].AsInt;
            break;
		}
		// Types left without a name show nothing. Every other type adds one extra line and opens
		// the item popup immediately, separately from Completed.
		if( !string.IsNullOrEmpty( name ) )
		{
			Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.AddETC(name,amount.ToString(),iconName);
			Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.OpenMessageBox(null);
		}
	}

	private void TakeHero( JSONNode temp )
	{
		// The hero is built from the reply fields, added to the account and the hero book, and
		// kept in hInfo for Completed to show. int.Parse and float.Parse throw on missing or
		// malformed values.
		hInfo = new HeroInfo();
		hInfo.UID						= temp[ "hero_seq" ].Value;
		hInfo.ResID						= int.Parse( temp[ "hero_index" ].Value );
		hInfo.Type						= temp[ "hero_type" ].Value;
		hInfo.Transcend					= temp[ "transcend" ].AsFloat;
		hInfo.Level						= float.Parse( temp[ "level" ].Value );
		hInfo.Grade						= float.Parse( temp[ "grade" ].Value );
		hInfo.Enchant					= float.Parse( temp[ "enchant" ].Value );
		hInfo.MakeTime					= temp[ "make_time" ].Value;
		hInfo.bIsNew					= true;
		Singleton<AccountInfo>.instance.AddHero(hInfo);
		Singleton<AccountInfo>.instance.AddHeroBookItem(hInfo.ResID, false);
	}

	private void TakeItem( JSONNode temp )
	{
		EquipmentInfo info				= new EquipmentInfo();
		info.UID						= temp[ "item_seq" ].Value;
		info.ResID						= int.Parse( temp[ "item_index" ].Value );
		info.Grade						= float.Parse( temp[ "grade" ].Value );
		info.Enchant					= float.Parse( temp[ "enchant" ].Value );
		info.Enchant_Point				= 0;
		info.EquipSlot					= temp[ "slot" ].Value;
		info.Stat1_Type					= temp[ "stat1_type" ].Value;
		// Stat values are parsed with the invariant culture, so a decimal point is read the same
		// way under any device locale.
		info.Stat1_Value				= float.Parse( temp[ "stat1_value" ].Value, System.Globalization.CultureInfo.InvariantCulture );
		info.Stat2_Type					= temp[ "stat2_type" ].Value;
		info.Stat2_Value				= float.Parse( temp[ "stat2_value" ].Value, System.Globalization.CultureInfo.InvariantCulture );
		info.isEquip					= 0;
		info.bIsNew						= true;
		Singleton<AccountInfo>.instance.AddEquipment(info);
		// Kept for Completed, which adds its resource entry to the item popup.
		eInfo = info;
	}

	private void TakeBadge( JSONNode temp )
	{
	}

	/// <summary>
	/// Overwrites the global buff slots listed in load_userbuff, then reads the event buff from the
	/// top level of the reply instead of from reward_info.
	/// </summary>
	private void TakeGlobalBuff(JSONNode temp)
	{
        JSONNode buffData = temp["load_userbuff"];
        for (int i = 0; i < buffData.Count; ++i)
        {
            JSONNode sticker = buffData[i];

            int slot = sticker["slot"].AsInt;

            // Slot numbers at or beyond the array length are skipped; for example, with 3 slots an
            // entry for slot 3 is ignored.
            if (Singleton<AccountInfo>.instance.gBuffArray.Length > slot)
            {
                Singleton<AccountInfo>.instance.gBuffArray[slot].BuffIndex = sticker["buff_index"].Value;
                Singleton<AccountInfo>.instance.gBuffArray[slot].consumeType = sticker["consumetype"].AsInt;
                Singleton<AccountInfo>.instance.gBuffArray[slot].count = sticker["count"].AsInt;
                Singleton<AccountInfo>.instance.gBuffArray[slot].expire = sticker["expire"].Value;
                Singleton<AccountInfo>.instance.gBuffArray[slot].slot = slot;
            }
        }
        Singleton<AccountInfo>.instance.eventBuff.BuffIndex = JsonData_Ack["event_buff_id"].AsInt;
        // If the date text does not parse, TryParse writes DateTime.MinValue into the start or end
        // time.
        System.DateTime.TryParse(JsonData_Ack["start_date"].Value, out Singleton<AccountInfo>.instance.eventBuff.StartTime);
        System.DateTime.TryParse(JsonData_Ack["end_date"].Value, out Singleton<AccountInfo>.instance.eventBuff.EndTime);

        // The buff display is refreshed only if a GameObject named UIStickerManager exists. Its
        // GlobalBuffController is stopped first and then updated from the new data.
        GameObject buffController = GameObject.Find("UIStickerManager");
        if (buffController != null)
        {
            GlobalBuffController controller = buffController.GetComponent<GlobalBuffController>();
            controller.StopGlobalBuff();
            controller.UpdateGlobalBuff();
        }
	}
}
