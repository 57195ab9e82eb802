/*
 * Holds minimum and maximum values for six item grades as twelve ciphertext strings, each exposed
 * through a property that decrypts with the static key and parses an int on every read, with no
 * caching.
 */
using UnityEngine;

[System.Serializable]
public class ResItemDivInfo
{
    /// <summary>
    /// A mutable static, so assigning it changes decryption for every instance; decrypted text that
    /// is not an integer makes int.Parse throw a FormatException.
    /// </summary>
    public static string key = "ITEM_DIV_KEY_PLACEHOLDER";

    public string encryptedMinValueGrade01;
    public string encryptedMinValueGrade02;
    public string encryptedMinValueGrade03;
    public string encryptedMinValueGrade04;
    public string encryptedMinValueGrade05;
    public string encryptedMinValueGrade06;

    public string encryptedMaxValueGrade01;
    public string encryptedMaxValueGrade02;
    public string encryptedMaxValueGrade03;
    public string encryptedMaxValueGrade04;
    public string encryptedMaxValueGrade05;
    public string encryptedMaxValueGrade06;

    /// <summary>
    /// Grade numbers match field suffixes one to one, so MinItemDivGrade03 reads
    /// encryptedMinValueGrade03; adding a seventh grade needs a new field and property for both the
    /// minimum and the maximum.
    /// </summary>
    public int MinItemDivGrade01 { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedMinValueGrade01, key)); } }
    public int MinItemDivGrade02 { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedMinValueGrade02, key)); } }
    public int MinItemDivGrade03 { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedMinValueGrade03, key)); } }
    public int MinItemDivGrade04 { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedMinValueGrade04, key)); } }
    public int MinItemDivGrade05 { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedMinValueGrade05, key)); } }
    public int MinItemDivGrade06 { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedMinValueGrade06, key)); } }

    public int MaxItemDivGrade01 { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedMaxValueGrade01, key)); } }
    public int MaxItemDivGrade02 { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedMaxValueGrade02, key)); } }
    public int MaxItemDivGrade03 { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedMaxValueGrade03, key)); } }
    public int MaxItemDivGrade04 { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedMaxValueGrade04, key)); } }
    public int MaxItemDivGrade05 { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedMaxValueGrade05, key)); } }
    public int MaxItemDivGrade06 { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedMaxValueGrade06, key)); } }
}
