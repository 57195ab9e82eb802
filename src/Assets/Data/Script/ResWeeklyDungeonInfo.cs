/*
 * Holds one weekly dungeon row whose six fields are stored as ciphertext and decrypted with the
 * shared static key into ints on every property read, throwing if the decrypted text is not an
 * integer.
 */
using UnityEngine;

[System.Serializable]
public class ResWeeklyDungeonInfo
{
    public enum EBossType
    {
        None = -1,
        Defence = 0,    // 방어형
        Melee = 1,      // 근공형
        Ranged = 2,     // 원공형
        Heal = 3,       // 회복형
        /// <summary>
        /// Max equals the count of real boss types, 0 through 3.
        /// </summary>
        Max = 4,

    }


    public enum EDifficulty
    {
        None = 0,       
        VeryHard,
        Hard,
        Normal,
        Easy,
        VeryEasy,
        /// <summary>
        /// Max is set to 5, the same value as VeryEasy.
        /// </summary>
        Max = 5,
    }

    public static string key = "WEEKLY_DUNGEON_KEY_PLACEHOLDER";
    public string encryptedDay;
    public string encryptedBossType;
    public string encryptedDifficulty;
    public string encryptedRewardItem;
    public string encryptedMapIndex;
    public string encryptedReviveCost;

    /// <summary>
    /// Int forms of the boss types, for comparison with the int BossType property.
    /// </summary>
    public static int Defence { get { return (int)EBossType.Defence; } }
    public static int Melee { get { return (int)EBossType.Melee; } }
    public static int Ranged { get { return (int)EBossType.Ranged; } }
    public static int Heal { get { return (int)EBossType.Heal; } }

    public int Day
    {
        get
        {
            return int.Parse(Utility.AES.AESDecrypt128(encryptedDay, key));
        }
        // The setter is empty, so assignments are ignored and Day always comes from encryptedDay;
        // the other properties below behave the same way.
        set { }
    }

    public int BossType
    {
        get
        {
            return int.Parse(Utility.AES.AESDecrypt128(encryptedBossType, key));
        }
        set { }
    }

    public int Difficulty
    {
        get
        {
            return int.Parse(Utility.AES.AESDecrypt128(encryptedDifficulty, key));
        }
        set { }
    }

    public int RewardItem
    {
        get
        {
            return int.Parse(Utility.AES.AESDecrypt128(encryptedRewardItem, key));
        }
        set { }
    }

    public int MapIndex
    {
        get
        {
            return int.Parse(Utility.AES.AESDecrypt128(encryptedMapIndex, key));
        }
        set { }
    }

    public int ReviveCost
    {
        get
        {
            return int.Parse(Utility.AES.AESDecrypt128(encryptedReviveCost, key));
        }
        set { }
    }
}
