/*
 * Describes one gift row with an index, names and gift type; only the map index is stored as
 * ciphertext, decrypted with Key into an int on each read.
 */
using UnityEngine;

[System.Serializable]
public class ResInfinite
{
    public const string Key = "INFINITE_KEY_PLACEHOLDER";

    public enum EGiftType
    {
        Hero,
        Item,       // 장비 or 소모품
        Gold,
        Crystal,
    };

    public string encryptedMapIndex;
    public int Index;
    public string ItemName;
    public string IconName;
    public EGiftType GiftType;

    public int MapIndex { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedMapIndex, Key)); } }
}
