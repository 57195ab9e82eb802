/*
 * Pairs a VIP level with the text describing its benefit.
 */
using UnityEngine;

[System.Serializable]
public class ResVipReward {
    public int vipLevel;
    public string vipBenefit;   // Prize description
}
