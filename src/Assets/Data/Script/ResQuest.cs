/*
 * Holds one quest row: level, qualification, reward type and count, description, and completion
 * and new flags.
 */
using UnityEngine;

[System.Serializable]
public class ResQuest
{
    public float fVersionNum;
    public enum EQuestType { Normal, Day, Week, QEvent };

    public enum ERwardType
    {
        Jewel,
        Heart,
        Gold,
        Relic,
        MagicPowder,
    };

    public int Index;
    public int Level;
    public int Qualification;
    /// <summary>
    /// ERwardType values count from zero: Jewel is 0 and MagicPowder is 4.
    /// </summary>
    public ERwardType RewardType;
    public int RewardCount;
    public string Desc;
    public bool bComplete;
    public bool bIsNew;
}
