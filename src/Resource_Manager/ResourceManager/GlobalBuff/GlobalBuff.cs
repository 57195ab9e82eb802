/*
 * Loads global buff rows and dated event buff rows from the "GlobalBuffData" asset and answers
 * which event buff applies at a given time. Event rows are keyed by the packed number Year*1000000
 * + Month*10000 + Day*100 + Order. GetEventResData and GetCurrentEventData rebuild that key from
 * calendar fields instead of searching. InitGlobalBuffData reads LanguagePack by row position, so
 * it runs after InitLanguagePack.
 */
using UnityEngine;

public partial class ResouceManager : MonoBehaviour
{
    public void InitGlobalBuffData()
    {

        AssetBundleContainer AssetContainer = AssetBundleManager.instance.GetAssetBundle("Gd_A");

        Object AssetObject = null;
        AssetObject = AssetContainer.GetAssetObject("GlobalBuffData");

        GlobalBuffData = (GameObject)AssetObject;

        GlobalBuffDataStorage BuffStorage = GlobalBuffData.GetComponent<GlobalBuffDataStorage>();

        for (int i = 0; i < BuffStorage.data.Length; ++i)
        {
            // BuffName and BuffDesc come from LanguagePack arrays parallel to BuffStorage.data, so
            // row i takes text i.
            BuffStorage.data[i].BuffName = LanguagePack.ResGlobalBuff_BuffName[i];
            BuffStorage.data[i].BuffDesc = LanguagePack.ResGlobalBuff_BuffDesc[i];

            DicGlobalBuff.Add(BuffStorage.data[i].Index, BuffStorage.data[i]);
        }

        for (int i = 0; i < BuffStorage.EventData.Length; ++i)
        {
            // EventData rows carry the packed date key as their Index, and a repeated key makes
            // Add throw.
            DicEventBuff.Add(BuffStorage.EventData[i].Index, BuffStorage.EventData[i]);
        }
    }
    public ResGlobalBuff GetResGlobalBuff(int InIndex)
    {
        if(DicGlobalBuff.ContainsKey(InIndex) == false)
        {
            return null;
        }

        return DicGlobalBuff[InIndex];
    }

    public ResEventBuff GetEventResData(int Year, int Month, int Day, int Order)
    {
        // Example: month 7, day 15 and order 2 add 70000 + 1500 + 2 = 71502 to Year*1000000. Order
        // must stay between 1 and 99 or it runs into the day digits.
        int CalIndex = (Year * 1000000) + (Month * 10000) + (Day * 100) + Order;
        if (DicEventBuff.ContainsKey(CalIndex) == false)
        {
            return null;
        }

        return DicEventBuff[CalIndex];
    }

    public EventBuff GetCurrentEventData(System.DateTime CurTime)
    {
        EventBuff temp = new EventBuff();

        // 현재시간의 하루 중 10개까지만 커버된다
        for (int i = 0; i < 10; ++i)
        {
            // Orders 1 through 10 of today's date are tried in turn, so an earlier order wins when
            // several have not ended.
            int Index = (CurTime.Year * 1000000) + (CurTime.Month * 10000) + (CurTime.Day * 100) + (i + 1);
            if(DicEventBuff.ContainsKey(Index) == false)
            {
                continue;
            }

            // Hours are whole hours on CurTime's date, and a StartTime or EndTime of 24 or more
            // means 23:59:59 of that day. For example, StartTime 10 and EndTime 24 give 10:00:00
            // to 23:59:59.
            System.DateTime Start = (DicEventBuff[Index].StartTime < 24) ? new System.DateTime(CurTime.Year, CurTime.Month, CurTime.Day, DicEventBuff[Index].StartTime, 0, 0) : new System.DateTime(CurTime.Year, CurTime.Month, CurTime.Day, 23, 59, 59);
            System.DateTime End = (DicEventBuff[Index].EndTime < 24) ? new System.DateTime(CurTime.Year, CurTime.Month, CurTime.Day, DicEventBuff[Index].EndTime, 0, 0) : new System.DateTime(CurTime.Year, CurTime.Month, CurTime.Day, 23, 59, 59);

            // Only the end is compared, so a slot that has not started yet is still returned;
            // callers compare StartTime to tell an upcoming slot from a running one.
            if (CurTime < End)
            {
                temp.BuffIndex = DicEventBuff[Index].BuffIndex;
                temp.StartTime = Start;
                temp.EndTime = End;
                return temp;
            }
        }
        // When no slot of today is still open, tomorrow's first slot is reported. AddDays handles
        // month and year rollover, and reassigning CurTime does not affect the caller since
        // DateTime is a value type.
        CurTime = CurTime.AddDays(1);
        int NextIndex = (CurTime.Year * 1000000) + (CurTime.Month * 10000) + (CurTime.Day * 100) + 1;
        if (DicEventBuff.ContainsKey(NextIndex) == true)
        {
            temp.BuffIndex = DicEventBuff[NextIndex].BuffIndex;
            temp.StartTime = (DicEventBuff[NextIndex].StartTime < 24) ? new System.DateTime(CurTime.Year, CurTime.Month, CurTime.Day, DicEventBuff[NextIndex].StartTime, 0, 0) : new System.DateTime(CurTime.Year, CurTime.Month, CurTime.Day, 23, 59, 59);
            temp.EndTime = (DicEventBuff[NextIndex].EndTime < 24) ? new System.DateTime(CurTime.Year, CurTime.Month, CurTime.Day, DicEventBuff[NextIndex].EndTime, 0, 0) : new System.DateTime(CurTime.Year, CurTime.Month, CurTime.Day, 23, 59, 59);
        }

        // If tomorrow has no first slot either, the EventBuff keeps the values its constructor
        // gave it.
        return temp;
    }
}
