/*
 * Holds one event buff row: buff index, time window, description and image.
 */
using UnityEngine;

[System.Serializable]
public class ResEventBuff
{
    public int Index;
    public int BuffIndex;
    public int StartTime;
    public int EndTime;
    public string TimeDesc;
    public string ImageSource;
}
