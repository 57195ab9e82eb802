/*
 * Reports the end of a hero battle to the server and applies the result locally. Request sends the
 * opponent, the win flag and combat statistics gathered in GameController, and on first attempts
 * it records the local end time. Ack_HeroBattleEnd runs Ack, then on code 0 checks speed against
 * server time, stores the new arena point, spends one battle, queues completed quests and updates
 * level and experience.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class WebProtocol_HeroBattleEnd : WebProtocol
{
    /// <summary>
    /// NewPoint is filled from the response; IsWin and MatchUserSeq must be set by the caller
    /// before Request, because both are sent as-is.
    /// </summary>
    int NewPoint;
    string IsWin;   // True or False
    public string MatchUserSeq; // 상대방 UserSeq
    DateTime EndLocalTime;

    public int newPoint
    {
        get { return NewPoint; }
        set { NewPoint = value; }
    }

    public string isWin
    {
        get { return IsWin; }
        set { IsWin = value; }
    }

    protected override void Reset()
    {
        base.Reset();
    }

    // Request EndBattle
    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (!base.Request(InOnSucceed, InOnFailed))
            return false;

        // 패킷 보낼 값을 리스트에 더한다.
        List<Parameter> send_data_list = new List<Parameter>();

        send_data_list.Add(new Parameter("match_user_seq", MatchUserSeq));
        send_data_list.Add(new Parameter("b_is_win", IsWin.ToString()));
        // The damage and heal maxima are cast to int before sending, so any fractional part is
        // dropped.
        send_data_list.Add(new Parameter("max_our_damaged", ((int)GameController.MaxDmgPoint).ToString()));
        send_data_list.Add(new Parameter("action_count", GameController.TotAttackCount.ToString()));
        send_data_list.Add(new Parameter("heal_count", GameController.TotHealCount.ToString()));
        send_data_list.Add(new Parameter("max_our_healed", ((int)GameController.MaxHealPoint).ToString()));

        send_data_list.Add(new Parameter("packet_type", "48"));

        // A retry keeps the end time of the first attempt, so the speed check compares against
        // when the battle really ended rather than when it was resent.
        if (!bIsRetry)
            EndLocalTime = System.DateTime.Now;

        // Http Post
        StartCoroutine(httpPost(send_data_list, this.Ack_HeroBattleEnd));

        return true;
    }

    void Ack_HeroBattleEnd(bool bError, string result)
    {
        Ack(bError, result);

        // The tolerated codes 1087, 763 and 1040 also land here, so they reach the success
        // callback without any account update below.
        if (ErrorCode != 0)
        {
            Succeed(result);
            return;
        }

        string ServerTime = JsonData_Ack["time"].Value;
        // The speed check runs before SetServerTime replaces the stored server time with this
        // response's value.
        HackChecker.HackChecker_End_Speed(ServerTime, EndLocalTime);
        Singleton<AccountInfo>.instance.SetServerTime(ServerTime);

        // 클라이언트에 지연이 일어날 수 있으니 최신 받은 목록 리스트는 지워버리자.
        Singleton<AccountInfo>.instance.ClearTakeFriend();

        // 아레나 포인트(승리,패배에 따라 패킷에서 받아서 갱신)
        NewPoint = JsonData_Ack["arena_point"].AsInt;
        Singleton<AccountInfo>.instance.Account.HeroMatchPoint = NewPoint.ToString();

        // The battle count is spent locally rather than read from the response.
        Singleton<AccountInfo>.instance.Account.HeroBattleCount -= 1;

        // Quests are only queued here; this method does not open the quest popup.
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


        // The old level and experience are kept in the Prev fields before being overwritten, and
        // the level-up test below depends on that order.
        Singleton<AccountInfo>.instance.Account.PrevLevel = Singleton<AccountInfo>.instance.Account.Level;
        Singleton<AccountInfo>.instance.Account.PrevExp = Singleton<AccountInfo>.instance.Account.Exp;
        Singleton<AccountInfo>.instance.Account.Exp = JsonData_Ack["accountexp"].Value;
        Singleton<AccountInfo>.instance.Account.Level = JsonData_Ack["accountlevel"].Value;

        if (int.Parse(Singleton<AccountInfo>.instance.Account.PrevLevel) < int.Parse(Singleton<AccountInfo>.instance.Account.Level))
        {
            // On a level-up, keys at or below the maximum are refilled to it and their timer is
            // reset; for example, Key 3 with Key_Max 5 becomes 5, while Key 7 with Key_Max 5 is
            // left as it is.
            if (int.Parse(Singleton<AccountInfo>.instance.Account.Key) <= int.Parse(Singleton<AccountInfo>.instance.Account.Key_Max))
            {
                Singleton<AccountInfo>.instance.Account.Key = Singleton<AccountInfo>.instance.Account.Key_Max;
                Singleton<AccountInfo>.instance.Account.Key_PassedTimeAfterUpdated = 0;
            }
        }

        Succeed(result);
    }

    protected override int Ack(bool bError, string result)
    {
        if (bError)
        {
            ErrorCode = ErrorCode_CannotConnect;
            Failed(result);

            return ErrorCode_CannotConnect;
        }

        ErrorCode = GetResultToJsonData(result, out JsonData_Ack);

        // Codes 0, 1087, 763 and 1040 return without Failed; any other code is reported through
        // Failed and then returned.
        switch (ErrorCode)
        {
            case 0:
                break;
            case 1087: // 히어로모드 미개방 상태에서 전투종료 시도
                break;
            case 763: // 인챈트 상점에 물건이 모자라 마력을 저장할 수 없습니다.
                break;
            case 1040: // 일부 장비의 인챈트 최대치에 도달하여 마력을 저장할 수 없습니다.
                break;
            default:
                Failed(ErrorCode.ToString());

                return ErrorCode;
        }

        return ErrorCode;
    }
}
