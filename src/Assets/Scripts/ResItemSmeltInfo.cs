/*
 * Holds one smelt value for each of six item grades, stored as ciphertext, decrypted with the
 * static key and parsed to int on every property read.
 */
using UnityEngine;

[System.Serializable]
public class ResItemSmeltInfo
{
    public static string key = "ITEM_SMELT_KEY_PLACEHOLDER";

    public string encryptedValueGrade01;
    public string encryptedValueGrade02;
    public string encryptedValueGrade03;
    public string encryptedValueGrade04;
    public string encryptedValueGrade05;
    public string encryptedValueGrade06;

    /// <summary>
    /// SmeltGrade01 reads encryptedValueGrade01, and so on through grade 06; decrypted text that is
    /// not an integer throws from int.Parse.
    /// </summary>
    public int SmeltGrade01 { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedValueGrade01, key)); } }
    public int SmeltGrade02 { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedValueGrade02, key)); } }
    public int SmeltGrade03 { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedValueGrade03, key)); } }
    public int SmeltGrade04 { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedValueGrade04, key)); } }
    public int SmeltGrade05 { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedValueGrade05, key)); } }
    public int SmeltGrade06 { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedValueGrade06, key)); } }
}
