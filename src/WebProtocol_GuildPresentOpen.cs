/*
 * Requests a guild present from the server and applies whichever reward it returns to the locally
 * held account state. Request posts the packet and hands the reply to AckGuildPresentOpen, which
 * runs Ack first to turn the server's error code into a FailedReason and a normalised ErrorCode.
 * Only when that code is 0 does it update the present timer, guild hearts, the reward (a global
 * buff slot, gold, keys or crystals) and completed quests. Completed later reads the same Reason
 * field to choose a failure popup, so Reason is the state that ties Ack to Completed.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class WebProtocol_GuildPresentOpen : WebProtocol
{
    /// <summary>
    /// Ack picks one of these from the server code; Completed shows a popup for every value except
    /// None and Error.
    /// </summary>
    public enum FailedReason
    {
        None,
        NoTimeGuildPresent, // 내 계정에 시간이 남아서 사용할 수 없음.
        NotGuildMember, // 길드에 가입되어 있지 않음
        HaveNotGuildHeart, // 길드 하트가 없음
        LowGuildGrade, // 길드의 등급이 낮은 경우(2강)
        CoolTime, // 쿨타임. 하트 2배 상태로 들어온 경우
        Error,
    }

    // 실패 정보
    FailedReason Reason;

    /// <summary>
    /// Clearing Reason matters because Ack's case 0 never writes Reason, so without this a success
    /// could replay the previous request's failure popup.
    /// </summary>
    protected override void Reset()
    {
        base.Reset();
        Reason = FailedReason.None;
    }

    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);

        // None and Error fall through with no popup; Error has already been reported through
        // Failed in Ack.
        switch (Reason)
        {
            case FailedReason.NotGuildMember: // 길드에 가입되지 않았습니다
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, 
                    string.Format(Localization.Get("GlobalBuffErrorNotGuild"), new object[0]), null, null, null, null, UnityEngine.TextAlignment.Center, "Sound_Ui_lobby_button_click");
                break;
            case FailedReason.HaveNotGuildHeart:    // 길드하트가 없습니다
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, 
                    string.Format(Localization.Get("GlobalBuffErrorHeartCount"), new object[0]), null, null, null, null, UnityEngine.TextAlignment.Center, "Sound_Ui_lobby_button_click");
                break;
            case FailedReason.LowGuildGrade: // 2강 길드 이하(서버설정)
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                    string.Format(Localization.Get("ErrorGuildPresentGrade"), new object[0]), null, null, null, null, UnityEngine.TextAlignment.Center, "Sound_Ui_lobby_button_click");
                break;
            case FailedReason.NoTimeGuildPresent: // 시간이 남아 있다
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                    string.Format(Localization.Get("NotTimeGuildPresent"), new object[0]), null, null, null, null, UnityEngine.TextAlignment.Center, "Sound_Ui_lobby_button_click");
                break;
            case FailedReason.CoolTime: // 이 보상은 획득할 수 없습니다
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm,
                    string.Format(Localization.Get("ErrorGuildPresentCool"), new object[0]), null, null, null, null, UnityEngine.TextAlignment.Center, "Sound_Ui_lobby_button_click");
                break;
        }
    }

    protected override int Ack(bool bError, string result)
    {
        if (bError)
        {
            ErrorCode = ErrorCode_CannotConnect;
            Failed(result);

            return ErrorCode_CannotConnect;
        }

        // The returned code drives everything below, and JsonData_Ack is filled here for
        // AckGuildPresentOpen to read.
        ErrorCode = GetResultToJsonData(result, out JsonData_Ack);

        switch (ErrorCode)
        {
            case 0:
                break;
            case 1114:
                Reason = FailedReason.NotGuildMember;
                break;
            case 889:
                Reason = FailedReason.HaveNotGuildHeart;
                break;
            case 1115:
                Reason = FailedReason.LowGuildGrade;
                break;
            case 1116:
                Reason = FailedReason.CoolTime;
                break;
            case 893:
                Reason = FailedReason.NoTimeGuildPresent;
                break;
            // Any code not listed, such as 500, is treated as an unhandled error.
            default:
                Reason = FailedReason.Error;
                break;
        }

        // Unlisted codes go through Failed with the raw server code as text and leave ErrorCode
        // unchanged.
        if (Reason == FailedReason.Error)
        {
            Failed(ErrorCode.ToString());

            return ErrorCode;
        }

        // Listed failure codes (1114, 889, 1115, 1116, 893) are rewritten to
        // ErrorCode_HandledException, so callers see one generic code and the specific cause lives
        // only in Reason.
        if (ErrorCode != 0)
        {
            ErrorCode = ErrorCode_HandledException;
        }

        return ErrorCode;
    }

    // Request Open
    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (!base.Request(InOnSucceed, InOnFailed))
            return false;

        // 패킷 보낼 값을 리스트에 더한다.
        List <Parameter> send_data_list = new List<Parameter>();
        send_data_list.Add(new Parameter("packet_type", "83")); // GuildPresent

        // Http Post
        StartCoroutine(httpPost(send_data_list, this.AckGuildPresentOpen));

        return true;
    }

    void AckGuildPresentOpen(bool bError, string result)
    {
        Ack(bError, result);

        // Every nonzero ErrorCode, including the connection error and the handled codes, stops
        // here before any account data is touched.
        if (ErrorCode != 0)
        {
            Succeed(result);
            return;
        }

        // data가 없을 수도 있음
        DateTime dt;
        // A missing or unparsable value stores DateTime.MinValue rather than keeping the previous
        // time.
        if (DateTime.TryParse(JsonData_Ack["guild_present_valid_time"].Value, out dt))
            Singleton<AccountInfo>.instance.Account.GuildPresentValidTime = dt;
        else
            Singleton<AccountInfo>.instance.Account.GuildPresentValidTime = DateTime.MinValue;

        Singleton<AccountInfo>.instance.Guild.HeartCount = JsonData_Ack["guild_heart"].AsInt; // 남은 길드 하트

        // present_info - 보상에 대한 정보(그래도 아이템종류에 따라 다르다)
        SimpleJSON.JSONNode present_info = JsonData_Ack["present_info"];
        int editGoods; // 추가되는 재화 값(증가의 경우엔 현재 값을 올린다/하락의 경우엔 현재 값을 내린다)
        // Only these three reward types and global buffs change local state; any other type value
        // is ignored here.
        switch ((ItemRes.EItemType)present_info["type"].AsInt)
        {
            case ItemRes.EItemType.GlobalBuff: // 글로벌버프
                AckGlobalBuff(present_info);
                break;
            case ItemRes.EItemType.Gold: // 골드
                // The amount shown is the server total minus the local total, raised to at least
                // 1; for example, a server value of 1500 against a local "1200" gives 300, and the
                // local gold becomes "1500".
                editGoods = present_info["gold"].AsInt - int.Parse(Singleton<AccountInfo>.instance.Account.Gold);
                if (editGoods < 1)
                {
                    editGoods = 1;
                }
                Singleton<AccountInfo>.instance.Account.Gold = (int.Parse(Singleton<AccountInfo>.instance.Account.Gold) + editGoods).ToString();
                Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.AddETC(Localization.Get("Gold"), editGoods.ToString(), "MenuGold");
                Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.OpenMessageBox(null);
                break;
            case ItemRes.EItemType.Key: // 키
                // Same rule as gold: a server key total of 8 against a local "5" adds 3, and a
                // difference of 0 or less still adds 1.
                editGoods = present_info["game_key"].AsInt - int.Parse(Singleton<AccountInfo>.instance.Account.Key);
                if (editGoods < 1)
                {
                    editGoods = 1;
                }
                Singleton<AccountInfo>.instance.Account.Key = (int.Parse(Singleton<AccountInfo>.instance.Account.Key) + editGoods).ToString();
                Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.AddETC(Localization.Get("Key"), editGoods.ToString(), "MenuKey");
                Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.OpenMessageBox(null);
                break;
            case ItemRes.EItemType.Crystal:    // 크리스탈
                // Same rule again, comparing the server crystal total with the locally stored gem
                // count.
                editGoods = present_info["crystal"].AsInt - int.Parse(Singleton<AccountInfo>.instance.Account.Gem);
                if (editGoods < 1)
                {
                    editGoods = 1;
                }
                Singleton<AccountInfo>.instance.Account.Gem = (int.Parse(Singleton<AccountInfo>.instance.Account.Gem) + editGoods).ToString();
                Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.AddETC(Localization.Get("Crystal"), editGoods.ToString(), "MenuJewel");
                Singleton_PrefabUI<PopupMessageBox_TakeItem>.instance.OpenMessageBox(null);
                break;
        }

        // Each entry becomes one QuestInfo queued in the quest-complete popup; a missing or empty
        // list queues nothing.
        SimpleJSON.JSONNode _jdQuests = JsonData_Ack["user_quest"];

        for (int i = 0; i < _jdQuests.Count; i++)
        {
            SimpleJSON.JSONNode _quest = _jdQuests[i];

            PopupMessageBox_QuestComplete.QuestInfo _qInfo;
            _qInfo = new PopupMessageBox_QuestComplete.QuestInfo();
            _qInfo.QuestIdx = _quest["quest_index"].AsInt;
            _qInfo.Qualification = _quest["qualification"].AsInt;

            Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.AddQuest(_qInfo);
        }

        // The quest popup is opened even when no quest was queued above.
        Singleton_PrefabUI<PopupMessageBox_QuestComplete>.instance.OpenMessageBox(null);

        Succeed(result);
    }

    // 글로벌버프 정보 갱신
    void AckGlobalBuff(SimpleJSON.JSONNode data)
    {
        // 버프정보
        SimpleJSON.JSONNode buff_info = data["buff_info"];
        // The slot number from the server selects which entry of gBuffArray is overwritten.
        int slot = buff_info["slot"].AsInt;

        // A slot at or beyond the array length is skipped entirely, including the grant message.
        if (Singleton<AccountInfo>.instance.gBuffArray.Length > slot)
        {
            Singleton<AccountInfo>.instance.gBuffArray[slot].BuffIndex = buff_info["buff_index"].Value;
            Singleton<AccountInfo>.instance.gBuffArray[slot].consumeType = buff_info["consumetype"].AsInt;
            Singleton<AccountInfo>.instance.gBuffArray[slot].count = buff_info["count"].AsInt;
            Singleton<AccountInfo>.instance.gBuffArray[slot].expire = buff_info["expire"].Value;
            Singleton<AccountInfo>.instance.gBuffArray[slot].slot = slot;

            // 버프 지급 메시지
            ResGlobalBuff data_buff = ResouceManager.instance.GetResGlobalBuff(buff_info["buff_index"].AsInt);
            // The message appears only when the buff index resolves to a ResGlobalBuff resource;
            // the slot has been updated either way.
            if (data_buff != null)
            {
                Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, 
                    string.Format(Localization.Get("GlobalBuffTake"), data_buff.BuffName), null, null, null, null, UnityEngine.TextAlignment.Center, "Sound_Ui_lobby_button_click");
            }
        }
    }
}
