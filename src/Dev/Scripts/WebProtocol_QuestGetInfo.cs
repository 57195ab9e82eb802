/*
 * Fetches the account's quest list and keeps only the quests the client can show. Request posts
 * packet type 60 with no other data. Ack_QuestInfo walks load_accountquest and appends each entry
 * whose quest resource exists and whose version is not newer than the launched ContentVersion to
 * QuestList, then calls Succeed. Reset empties QuestList.
 */
using UnityEngine;
using System.Collections.Generic;

public class WebProtocol_QuestGetInfo : WebProtocol
{
    public List<PopupMessageBox_QuestComplete.QuestInfo> QuestList = new List<PopupMessageBox_QuestComplete.QuestInfo>();

    public WebProtocol_QuestGetInfo()
    {
    }

    protected override void Reset()
    {
        base.Reset();
        QuestList.Clear();
    }

    protected override void Completed(bool bError, string result)
    {
        base.Completed(bError, result);
    }

    public override bool Request(OnAckDelegate InOnSucceed = null, OnAckDelegate InOnFailed = null)
    {
        if (!base.Request(InOnSucceed, InOnFailed))
        {
            return false;
        }

        List<Parameter> parameters = new List<Parameter>();
        parameters.Add(new Parameter("packet_type", "60"));

        StartCoroutine(httpPost(parameters, new OnResultDelegate(Ack_QuestInfo)));

        return true;
    }

    void Ack_QuestInfo(bool bError, string result)
    {
        Ack(bError, result);
        // On error it returns without calling Succeed and adds no entries to QuestList.
        if (ErrorCode != 0)
        {
            return;
        }

        SimpleJSON.JSONNode QuestJsonList = JsonData_Ack["load_accountquest"];
        for (int i = 0; i < QuestJsonList.Count; i++)
        {
            SimpleJSON.JSONNode item = QuestJsonList[i];
            int QuestIdx = item["quest_index"].AsInt;
            int Qualification = item["qualification"].AsInt;

            ResQuest ResInfo = ResouceManager.instance.GetResQuest(QuestIdx, Qualification);
            // Entries with no resource, or with a version above ContentVersion (for example 3
            // against 2), are skipped.
            if (ResInfo != null && ResInfo.fVersionNum <= Launch.LaunchConfig.ContentVersion)
            {
                // 찾았다. 리스트 갱신!
                PopupMessageBox_QuestComplete.QuestInfo _info = new PopupMessageBox_QuestComplete.QuestInfo();
                _info.QuestIdx = QuestIdx;
                _info.Qualification = Qualification;
                // The thousands digit gives the type, so 2015 / 1000 = 2 gives Day. Indices
                // outside 1000 to 4999 leave type at its default.
                switch(_info.QuestIdx / 1000)
                {
                    case 1: _info.type = ResQuest.EQuestType.Normal; break;
                    case 2: _info.type = ResQuest.EQuestType.Day; break;
                    case 3: _info.type = ResQuest.EQuestType.Week; break;
                    case 4: _info.type = ResQuest.EQuestType.QEvent; break;
                }
                QuestList.Add(_info);
            }
        }
        Succeed(result);
    }
}
