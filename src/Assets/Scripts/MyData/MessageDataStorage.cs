/*
 * Keeps message records in an array that SetData rebuilds from a list.
 */
using System.Collections.Generic;
using UnityEngine;

public class MessageDataStorage : MonoBehaviour
{
    public ResMessage[] MsgData;

    public void SetData(List<ResMessage> inData)
    {
        MsgData = null;

        MsgData = new ResMessage[inData.Count];

        for (int i = 0; i < inData.Count; i++)
            MsgData[i] = inData[i];
    }
}
