/*
 * Holds account level data and tutorial values as arrays, replacing each with a fresh copy of the
 * given list; GetNum reports how many account entries there are. Passing a null list throws on
 * Count.
 */
using UnityEngine;
using System.Collections.Generic;

public class AccountEXPStorage : MonoBehaviour
{
    public ResAccountInfo[] data;
    public int[] TutorialData;


    public void SetData(List<ResAccountInfo> inData)
    {
        data = null; // 기존 데이터 비우고 새로 할당
        data = new ResAccountInfo[inData.Count];

        for (int i = 0; i < inData.Count; i++)
        {
            data[i] = inData[i];
        }
    }

    public void SetTutorialData(List<int> inData)
    {
        TutorialData = null;
        TutorialData = new int[inData.Count];

        for (int i = 0; i < inData.Count; i++)
        {
            TutorialData[i] = inData[i];
        }
    }

    // 데이터 개수 반환
    public int GetNum()
    {
        return data.Length;
    }
}
