/*
 * Describes one global buff with a plain name, description and type, plus an index, three numeric
 * values and an image name kept as ciphertext strings that are decrypted by AES on every property
 * read.
 */
using UnityEngine;

[System.Serializable]
public class ResGlobalBuff
{
    public enum EBuffType
    {
        BattleSpeedUp, HeroExpUp, AtkUp, AtkSpeedUp, ArmorUp, HpUp, CriticalUp, CrirateUp,
        ItemGetUp, GoldGetUp, RelicUp, StoryModeUp,
        KeyDescrease, Megaphone, GoldSale, Hero1Sale, Hero10Sale, Hero1n10Sale, Item1Sale, Item10Sale,
        Item1n10Sale,
        HeroEnchantSale, ItemEnchantSale,
        EventProduct_Sell,
        Heroitem_EnchantSale, 
        AutoBattle,
    };

    public const string Key = "GLOBAL_BUFF_KEY_PLACEHOLDER"; 
    
    public string encryptedIndex;
    public string BuffName;
    public string BuffDesc;
    public EBuffType BuffType;

    public string encryptedValue1;
    public string encryptedValue2;
    public string encryptedValue3;
    public string encryptedBuffImage;

    /// <summary>
    /// Only Index decrypts with Key; Value1 to Value3 and BuffImage use the encryptedIndex
    /// ciphertext string itself as their key, so re-encrypting the index means re-encrypting those
    /// four fields too.
    /// </summary>
    public int Index { get { return int.Parse(Utility.AES.AESDecrypt128(encryptedIndex, Key)); } }
    public float Value1 { get { return float.Parse(Utility.AES.AESDecrypt128(encryptedValue1, encryptedIndex)); } }
    public float Value2 { get { return float.Parse(Utility.AES.AESDecrypt128(encryptedValue2, encryptedIndex)); } }
    public float Value3 { get { return float.Parse(Utility.AES.AESDecrypt128(encryptedValue3, encryptedIndex)); } }
    public string BuffImage { get { return Utility.AES.AESDecrypt128(encryptedBuffImage, encryptedIndex); } }
}
