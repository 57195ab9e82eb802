/*
 * Describes an item's two stat slots, each with a plain status type and an encrypted minimum,
 * maximum, random and multiplier value, decrypted and parsed on every read.
 */
using UnityEngine;

[System.Serializable]
public class ResItemStataus
{
    public static string key = "ITEM_STATUS_KEY_PLACEHOLDER";

    public string encryptedIndex;
    public Utility.Game.EItemStatus Status01;
    public string encryptedValueMin01;
    public string encryptedValueMax01;
    public string encryptedRandom01;
    public string encryptedMulti01;
    public Utility.Game.EItemStatus Status02;
    public string encryptedValueMin02;
    public string encryptedValueMax02;
    public string encryptedRandom02;
    public string encryptedMulti02;

    /// <summary>
    /// Only Index uses the static key; every other value uses the encryptedIndex ciphertext as its
    /// key, so all eight value fields depend on that one string staying unchanged.
    /// </summary>
    public int Index       { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedIndex, key)); } }
    /// <summary>
    /// float.Parse follows the current culture, so the decimal separator in the decrypted text must
    /// match it.
    /// </summary>
    public float ValueMin01 { get { return float.Parse(Utility.AES.AESDecrypt128(encryptedValueMin01, encryptedIndex)); } }
    public float ValueMax01 { get { return float.Parse(Utility.AES.AESDecrypt128(encryptedValueMax01, encryptedIndex)); } }

    public float Random01  { get { return float.Parse(Utility.AES.AESDecrypt128(encryptedRandom01, encryptedIndex)); } }
    public float Multi01   { get { return float.Parse(Utility.AES.AESDecrypt128(encryptedMulti01, encryptedIndex)); } }
    public float ValueMin02 { get { return float.Parse(Utility.AES.AESDecrypt128(encryptedValueMin02, encryptedIndex)); } }
    public float ValueMax02 { get { return float.Parse(Utility.AES.AESDecrypt128(encryptedValueMax02, encryptedIndex)); } }

    public float Random02  { get { return float.Parse(Utility.AES.AESDecrypt128(encryptedRandom02, encryptedIndex)); } }
    public float Multi02   { get { return float.Parse(Utility.AES.AESDecrypt128(encryptedMulti02, encryptedIndex)); } }
}
