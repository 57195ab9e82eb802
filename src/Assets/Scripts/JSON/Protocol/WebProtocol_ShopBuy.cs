/*
 * Buys a shop product by index and applies the server's reply to the local account and the UI.
 * Callers set ShopIndex before Request, plus ChangeName and StrName for rename products. AckBuy
 * refreshes the currency fields, then dispatches on the returned product type to a handler that
 * adds heroes, items, buffs or counts and opens the matching popup. It then queues any completed
 * quests and calls Succeed. The Ack override turns known purchase error codes into message boxes
 * and a handled error code, so AckBuy skips the update for them.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SimpleJSON;


public class WebProtocol_ShopBuy : WebProtocol
{
    //--------------------------------------------------//
    const byte PRODUCT_TYPE_HERO = 0;		// 상품 타입 : 용병,		product_resource : hero_index
    const byte PRODUCT_TYPE_ITEM = 1;		// 상품 타입 : 아이템,		product_resource : item_index
    const byte PRODUCT_TYPE_GOLD = 2;		// 상품 타입 : 골드,		product_resource : none
    const byte PRODUCT_TYPE_BATTLE = 3;		// 상품 타입 : 전장의 기운,	product_resource : none
    const byte PRODUCT_TYPE_EXP20 = 4;		// 상품 타입 : 경험치 20배,	product_resource : none
    const byte PRODUCT_TYPE_EXP50 = 5;		// 상품 타입 : 경험치 50배,	product_resource : none
    const byte PRODUCT_TYPE_SHOUT = 6;		// 상품 타입 : 외치기,		product_resource : nnne
    const byte PRODUCT_TYPE_NICKNAME = 7;	// 상품 타입 : 닉네임 변경, 	product_resource : none
    const byte PRODUCT_TYPE_GUILDNAME = 8;	// 상품 타입 : 길드명 변경,	product_resource : none
    const byte PRODUCT_TYPE_GUILDHEART = 9;	// 상품 타입 : 길드 하트 구매,	product_resource : none
    const byte PRODUCT_TYPE_KEY = 10;		// 상품 타입 : 열쇠,		product_resource : none
    const byte PRODUCT_TYPE_CRYSTAL = 11;		// 보석
    const byte PRODUCT_TYPE_MAGICPOWDER = 12;		// 마법가루
    /// <summary>
    /// Type 13, and any number not listed here, matches no case in AckBuy, so only the currencies,
    /// gauge and quests are updated for it.
    /// </summary>
    const byte PRODUCT_TYPE_PACKAGE = 13;		// 패키지
    const byte PRODUCT_TYPE_HAMMER = 14;        //망치
    const byte PRODUCT_TYPE_AUTOBATTLE = 15;    //자동전투
    const byte PRODUCT_TYPE_RELICTICKET = 16;   //유물 뽑기권
    //--------------------------------------------------//
    public int ShopIndex = 0;
    /// <summary>
    /// A value of 1 sends StrName as nickname, 2 sends it as guildname, and any other value sends
    /// no name.
    /// </summary>
    public int ChangeName = 0;
    public string StrName = string.Empty;
    /// <summary>
    /// Filled from the reply's gauge field after a successful purchase and set to 0 by Reset, so it
    /// keeps its value until the instance is reset.
    /// </summary>
    public int CurrentGuage = 0;

    public WebProtocol_ShopBuy()
    {

    }

    protected override void Reset()
    {
        CurrentGuage = 0;
        base.Reset();
    }

    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);
    }

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (!base.Request(InOnSucceed, InOnFailed))
            return false;

        List<Parameter> parameterList = new List<Parameter>();

        parameterList.Add(new Parameter("product_index", ShopIndex.ToString()));

        switch(ChangeName)
        {
            case 1:
                parameterList.Add(new Parameter("nickname", StrName));
                break;
            case 2:
                parameterList.Add(new Parameter("guildname", StrName));
                break;
        }

        parameterList.Add(new Parameter("packet_type", ((int)eWeb_PACKET.BUY_SHOP_PRODUCT).ToString()));

        StartCoroutine(httpPost(parameterList, AckBuy));
        return true;
    }

    void AckBuy(bool bError, string result)
    {
        Ack(bError, result);

        // A reply with one field or fewer is treated like an error: nothing is applied, but
        // Succeed is still called. The same happens for codes the Ack override converted to its
        // handled code.
        if (ErrorCode != 0 || JsonData_Ack.Count <= 1)
        {
            // 에러 처리.

            Succeed(result);
            return;
        }

        {
            // 보유 하트 및 골드 갱신
            Singleton<AccountInfo>.instance.Account.Gold = JsonData_Ack["gold"].Value;
            Singleton<AccountInfo>.instance.Account.Heart = JsonData_Ack["heart"].Value;
            Singleton<AccountInfo>.instance.Account.Gem = JsonData_Ack["crystal"].Value;
            // Gold, heart and crystal above keep the reply's raw text, while magic powder is
            // parsed as an int.
            Singleton<AccountInfo>.instance.Account.Relic_MagicMeal_Num = JsonData_Ack["magic_powder"].AsInt;
            CurrentGuage = JsonData_Ack["gauge"].AsInt;
        }
        
        // insert_info holds the product-specific payload for the branches below. It is read as an
        // array for heroes and items, and by field name for the other handlers.
        JSONNode Condition = JsonData_Ack["insert_info"];

        byte ProductType = (byte)JsonData_Ack["type"].AsInt;

        switch (ProductType)
        {
            case PRODUCT_TYPE_HERO:
                // 탭해서 받은 용병을 따로 리스트에 보관하도록 변경.
                AckHero(Condition);
                break;
            case PRODUCT_TYPE_ITEM:
                AckItem(Condition);
                break;
            case PRODUCT_TYPE_NICKNAME:
                AckChangeNickName(Condition);
                break;
            case PRODUCT_TYPE_GUILDNAME:
                AckChangeGuildName(Condition);
                break;
            case PRODUCT_TYPE_GUILDHEART:
                AckGuildHeart(Condition);
                break;
            // All five of these types share one handler because the reply names the buff slot that
            // changed.
            case PRODUCT_TYPE_BATTLE:
            case PRODUCT_TYPE_EXP20:
            case PRODUCT_TYPE_EXP50:
            case PRODUCT_TYPE_SHOUT:
            case PRODUCT_TYPE_AUTOBATTLE:
                AckGlobalBuff(Condition);
                break;
            // Gold, crystal and magic powder only show a popup with the amount from the shop and
            // item tables; their balances already came from the reply fields read above.
            case PRODUCT_TYPE_GOLD:
                {
                    ResShop resSH = ResouceManager.instance.GetResShop(ShopIndex);
                    ItemRes resI = ResouceManager.instance.GetResItem(resSH.ItemIndex);
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("BuyGold"), resI.Amount), null, null, null, null);
                }
                break;
            case PRODUCT_TYPE_KEY:
                {
                    ResShop resSH = ResouceManager.instance.GetResShop(ShopIndex);
                    ItemRes resI = ResouceManager.instance.GetResItem(resSH.ItemIndex);
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("BuyKey"), resI.Amount), null, null, null, null);
                    // Key is kept as a string, so it is parsed, increased and written back; with
                    // Key 5 and an item amount of 10 it becomes 15.
                    Singleton<AccountInfo>.instance.Account.Key = (int.Parse(Singleton<AccountInfo>.instance.Account.Key) + resI.Amount).ToString();
                }
                break;
            case PRODUCT_TYPE_CRYSTAL:
                {
                    ResShop resSH = ResouceManager.instance.GetResShop(ShopIndex);
                    ItemRes resI = ResouceManager.instance.GetResItem(resSH.ItemIndex);
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("BuyJewel"), resI.Amount), null, null, null, null);
                }
                break;
            case PRODUCT_TYPE_MAGICPOWDER:
                {
                    ResShop resSH = ResouceManager.instance.GetResShop(ShopIndex);
                    ItemRes resI = ResouceManager.instance.GetResItem(resSH.ItemIndex);
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("BuyPowder"), resI.Amount), null, null, null, null);
                }
                break;
            case PRODUCT_TYPE_HAMMER:
                {
                    // The hammer count comes from insert_info rather than from the top-level
                    // reply.
                    Singleton<AccountInfo>.instance.Account.Hammer = Condition["hammer"].Value;
                    ResShop resSH = ResouceManager.instance.GetResShop(ShopIndex);
                    ItemRes resI = ResouceManager.instance.GetResItem(resSH.ItemIndex);
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("BuyHammer"), resI.Amount), null, null, null, null);
                }
                break;
            case PRODUCT_TYPE_RELICTICKET:
                {
                    ResShop resSH = ResouceManager.instance.GetResShop(ShopIndex);
                    ItemRes resI = ResouceManager.instance.GetResItem(resSH.ItemIndex);
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("BuyAntiqueTicket"), resI.Amount), null, null, null, null);
                    // The ticket count is raised locally by the table amount, because the reply is
                    // not read for it.
                    Singleton<AccountInfo>.instance.Account.Relic_TicketCount += resI.Amount;
                }
                break;
        }

        // Every quest the purchase completed is queued, and the quest popup is opened after the
        // loop even when none were added.
        Condition = JsonData_Ack["user_quest"];
        for (int index = 0; index < Condition.Count; ++index)
        {
            JSONNode unit = Condition[index];

            PopupMessageBox_QuestComplete.QuestInfo qInfo = new PopupMessageBox_QuestComplete.QuestInfo();
            qInfo.QuestIdx = unit["quest_index"].AsInt;
            qInfo.Qualification = unit["qualification"].AsInt;
            Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(qInfo);
        }

        Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox();

        Succeed(result);
    }

    /// <summary>
    /// Adds each returned hero to the account and the hero book, then routes it to one of two
    /// popups. Heart or gold purchases, and ETime purchases with an odd shop index, go to
    /// PopupMessageBox_Take. Everything else, including a missing shop row, goes to
    /// PopupMessageBox_TakeShop. For an ETime row, index 7 gives 7 % 2 = 1 and uses the Take popup,
    /// while index 8 uses TakeShop.
    /// </summary>
    void AckHero(JSONNode data)
    {
        ResShop resShop = ResouceManager.instance.GetResShop(ShopIndex);
        for (int i = 0; i < data.Count; ++i)
        {
            JSONNode q = data[i];

            HeroInfo hInfo = new HeroInfo();
            hInfo.UID = q["hero_seq"].Value;
            hInfo.ResID = q["hero_index"].AsInt;
            hInfo.Level = q["level"].AsFloat;
            hInfo.Grade = q["grade"].AsFloat;
            hInfo.Enchant = q["enchant"].AsFloat;
            hInfo.Type = q["type"].Value;
            hInfo.Transcend = q["transcend"].AsFloat;
            // New heroes start with no equipment ids.
            hInfo.WeaponID = string.Empty;
            hInfo.ArmorID = string.Empty;
            hInfo.AccessoryID = string.Empty;
            hInfo.MakeTime = q["make_time"].Value;
            hInfo.bIsNew = true;

            Singleton<AccountInfo>.instance.AddHero(hInfo);
            Singleton<AccountInfo>.instance.AddHeroBookItem(hInfo.ResID, false);

            if (resShop != null)
            {
                if (resShop.CashType == ResShop.ECashType.Heart || resShop.CashType == ResShop.ECashType.Gold || (resShop.CashType == ResShop.ECashType.ETime && resShop.Index % 2 > 0))
                {
                    Singleton_PrefabUI<PopupMessageBox_Take>.instance.hInfos.Add(hInfo);
                    continue;
                }
            }

            Singleton_PrefabUI<PopupMessageBox_TakeShop>.instance.hInfos.Add(hInfo);
        }

        // Only one popup opens: TakeShop when its list holds any hero, otherwise Take. The lists
        // live on the popup singletons, so entries already there count too.
        if (Singleton_PrefabUI<PopupMessageBox_TakeShop>.instance.hInfos.Count > 0)
        {
            // The last argument is true only for a jewel-priced shop row.
            Singleton_PrefabUI<PopupMessageBox_TakeShop>.instance.OpenMessageBox(null, UITextListChat.EMsgSystem.Store, resShop != null && resShop.CashType == ResShop.ECashType.Jewel);
        }
        else if (Singleton_PrefabUI<PopupMessageBox_Take>.instance.hInfos.Count > 0)
        {
            Singleton_PrefabUI<PopupMessageBox_Take>.instance.OpenMessageBox(null, UITextListChat.EMsgSystem.Store, true);
        }
    }

    /// <summary>
    /// Mirrors AckHero for equipment. Each item is added to the account, given an equip slot from
    /// its item table type, and routed to PopupMessageBox_TakeItem or PopupMessageBox_TakeShop by
    /// the same price rule.
    /// </summary>
    void AckItem(JSONNode data)
    {
        ResShop resShop = ResouceManager.instance.GetResShop(ShopIndex);
        for (int i = 0; i < data.Count; ++i)
        {
            JSONNode q = data[i];

            EquipmentInfo eInfo = new EquipmentInfo();

            eInfo.UID = q["item_seq"].Value; ;
            eInfo.ResID = q["item_index"].AsInt;

            ItemRes resItem = ResouceManager.instance.GetResItem(eInfo.ResID);

            // Items missing from the table, or of a type other than weapon, armor or accessory,
            // keep EquipSlot unset.
            if (resItem != null)
            {
                switch (resItem.ItemType)
                {
                    case ItemRes.EItemType.Weapon:
                        eInfo.EquipSlot = ((int)UIHero.EItemPosIndex.Weapon).ToString();
                        break;
                    case ItemRes.EItemType.Armor:
                        eInfo.EquipSlot = ((int)UIHero.EItemPosIndex.Amor).ToString();
                        break;
                    case ItemRes.EItemType.Acces:
                        eInfo.EquipSlot = ((int)UIHero.EItemPosIndex.Accessories).ToString();
                        break;
                }
            }
            eInfo.Enchant = q["enchant"].AsFloat;
            eInfo.Grade = q["grade"].AsFloat;
            eInfo.Stat1_Type = q["stat1_type"].Value;
            eInfo.Stat1_Value = q["stat1_value"].AsFloat;
            eInfo.Stat2_Type = q["stat2_type"].Value;
            eInfo.Stat2_Value = q["stat2_value"].AsFloat;
            // Enchant points are not in the reply and start at 0.
            eInfo.Enchant_Point = 0;
            eInfo.bIsNew = true;
            Singleton<AccountInfo>.instance.AddEquipment(eInfo);

            if (resShop != null)
            {
                if (resShop.CashType == ResShop.ECashType.Heart || resShop.CashType == ResShop.ECashType.Gold || (resShop.CashType == ResShop.ECashType.ETime && resShop.Index % 2 > 0))
                {
                    // Both popups receive the item table row, not the EquipmentInfo built above.
                    Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.items.Add(ResouceManager.instance.GetResItem(eInfo.ResID));
                    continue;
                }
            }

            Singleton_PrefabUI<PopupMessageBox_TakeShop>.instance.items.Add(ResouceManager.instance.GetResItem(eInfo.ResID));
        }

        if (Singleton_PrefabUI<PopupMessageBox_TakeShop>.instance.items.Count > 0)
        {
            Singleton_PrefabUI<PopupMessageBox_TakeShop>.instance.OpenMessageBox(null, UITextListChat.EMsgSystem.Store, resShop != null && resShop.CashType == ResShop.ECashType.Jewel);
        }
        else if (Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.items.Count > 0)
        {
            Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.OpenMessageBox(null, UITextListChat.EMsgSystem.Store, true, false);
        }
    }

    /// <summary>
    /// Writes the bought buff into the account buff slot named by the reply and announces it. It
    /// then refreshes custom parameters 5, 6 and 7 on the AdFrescaHandler singleton from
    /// CheckGlobalBuffCool with arguments 1, 2 and 4, whether or not the reply had data.
    /// </summary>
    void AckGlobalBuff(JSONNode data)
    {
        if (data.Count > 0)
        {
            int slot = data["slot"].AsInt;

            // A slot at or past the array length is ignored, so nothing is written and no popup
            // appears.
            if (Singleton<AccountInfo>.instance.gBuffArray.Length > slot)
            {
                Singleton<AccountInfo>.instance.gBuffArray[slot].BuffIndex = data["buff_index"].Value;
                Singleton<AccountInfo>.instance.gBuffArray[slot].consumeType = data["consumetype"].AsInt;
                Singleton<AccountInfo>.instance.gBuffArray[slot].count = data["count"].AsInt;

                Singleton<AccountInfo>.instance.gBuffArray[slot].expire = data["expire"].Value;

                Singleton<AccountInfo>.instance.gBuffArray[slot].slot = slot;

                // 구매하였다고 msgbox를 띄워줌.
                ResGlobalBuff gBuff = ResouceManager.instance.GetResGlobalBuff(data["buff_index"].AsInt);

                // The popup is skipped when the buff index is not in the table, though the slot
                // has already been updated.
                if(gBuff != null)
                {
                    Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("GlobalBuffTake"), gBuff.BuffName), null, null, null, null);
                }
            }
        }

        Singleton<AdFrescaHandler>.instance.SetCustomParameter(5, ((Singleton<AccountInfo>.instance.CheckGlobalBuffCool(1)) ? 1 : 0));
        Singleton<AdFrescaHandler>.instance.SetCustomParameter(6, ((Singleton<AccountInfo>.instance.CheckGlobalBuffCool(2)) ? 1 : 0));
        Singleton<AdFrescaHandler>.instance.SetCustomParameter(7, ((Singleton<AccountInfo>.instance.CheckGlobalBuffCool(4)) ? 1 : 0));
    }
    
    /// <summary>
    /// Adds add_guild_heart to the local guild heart count and shows the same amount in the popup;
    /// an empty payload changes nothing.
    /// </summary>
    void AckGuildHeart(JSONNode data)
    {
        if (data.Count > 0)
        {
            Singleton<AccountInfo>.instance.Guild.HeartCount += data["add_guild_heart"].AsInt;

            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, string.Format(Localization.Get("BuyGuildHeart"), data["add_guild_heart"].AsInt), null, null, null, null);
        }
    }
    /// <summary>
    /// Stores the new guild name locally and disconnects the game client before announcing success;
    /// an empty payload does nothing.
    /// </summary>
    void AckChangeGuildName(JSONNode data)
    {
        if (data.Count > 0)
        {
            Singleton<AccountInfo>.instance.Guild.Name = data["change_guild_name"].Value;

            Singleton<GameClient>.instance.Disconnect();

            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("SuccessGuildName"), null, null, null, null);
        }
    }

    /// <summary>
    /// Same steps as the guild rename, applied to the account nickname from change_user_name.
    /// </summary>
    void AckChangeNickName(JSONNode data)
    {
        if (data.Count > 0)
        {            
            Singleton<AccountInfo>.instance.Account.NickName = data["change_user_name"].Value;

            Singleton<GameClient>.instance.Disconnect();

            Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("SuccessNickName"), null, null, null, null);
        }
    }

    /// <summary>
    /// Sorts reply codes into three outcomes. Code 0 passes. Listed purchase errors show a
    /// localized message and become ErrorCode_HandledException. Any other code calls Failed and is
    /// returned unchanged. For example, 1175 and 1205 both show the excess purchase message, and
    /// AckBuy then sees a nonzero code and stops before applying anything.
    /// </summary>
    protected override int Ack(bool bError, string result)
    {
        if (bError == true)
        {
            // A transport error fails at once, without parsing the result.
            ErrorCode = ErrorCode_CannotConnect;
            Failed(result);
            return ErrorCode_CannotConnect;
        }
        ErrorCode = GetResultToJsonData(result, out JsonData_Ack);

        switch (ErrorCode)
        {
            case 0:
                break;
            case 1107:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorShopNickName"), null, null, null, null);
                break;
            case 1108:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorShopGuildName"), null, null, null, null);
                break;
            case 1105:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorShopGuildNameGrade"), null, null, null, null);
                break;
            case 1103:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGlobalBuffEXP50"), null, null, null, null);
                break;
            case 1104:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorGlobalBuffEXP20"), null, null, null, null);
                break;
            case 1175:
            case 1205:
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ErrorExcessPurchaseCount"), null, null, null, null);
                break;
            default:    // 알수없는 에러 코드임.
                Failed(ErrorCode.ToString());
                return ErrorCode;
        }

        if (ErrorCode != 0)
        {
            // 사용자 정의 에러코드를 넣어줄 필요가 있을 지 모르니 웹에서 발생한 에러와는 다르게 처리.
            ErrorCode = ErrorCode_HandledException;
        }

        return ErrorCode;
    }
}
