/*
 * Holds quest and weekly dungeon records as arrays on a scene component. Each setter replaces its
 * array with a new one filled from the given list, so adding or removing list entries later leaves
 * the array unchanged. A null list throws when Count is read.
 */
using UnityEngine;
using System.Collections.Generic;

public class QuestDataStorage : MonoBehaviour {
    public ResQuest[] QuestData;
    public ResWeeklyDungeonInfo[] WeeklyDungeonData;
    

    public void SetQuestData(List<ResQuest> inData)
    {
        QuestData = null;
        QuestData = new ResQuest[inData.Count];
        for (int i = 0; i < inData.Count; ++i)
            QuestData[i] = inData[i];
    }

    public void SetDataWeeklyDungeon(List<ResWeeklyDungeonInfo> inData)
    {
        WeeklyDungeonData = null;
        WeeklyDungeonData = new ResWeeklyDungeonInfo[inData.Count];
        for (int i = 0; i < inData.Count; ++i)
            WeeklyDungeonData[i] = inData[i];
    }
}
