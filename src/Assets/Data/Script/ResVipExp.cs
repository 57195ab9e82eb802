using UnityEngine;

[System.Serializable]
public class ResVipExp
{
    /// <summary>
    /// Static and not const, so an assignment anywhere changes it for every reader.
    /// </summary>
    public static string key = "VIP_EXP_KEY_PLACEHOLDER";

    public int vipLevel;
    public int vipExpMax;    // This level needs exps for level up to next
    public int dayKeyBuy;    // Maximum buy count for key per day.
    public int dayRelicBuy;
    public int arenaMax;
    public int champsMax;
    public int relicMax;
    public int heroInvenMax;
    public int itemInvenMax;
}
