/*
 * Groups lottery item indices by box and loads the newbie rewards from the "LotteryData" asset.
 * The first newbie reward of level type sets NewbieStartLevel.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class ResouceManager : MonoBehaviour
{
    public void InitLotteryData()
    {
        AssetBundleContainer AssetContainer = AssetBundleManager.instance.GetAssetBundle("Gd_A");

        Object AssetObject = null;
        AssetObject = AssetContainer.GetAssetObject("LotteryData");

        GameObject data  = (GameObject)AssetObject;

        LotteryDataStorage LotteryDataStorage = data.GetComponent<LotteryDataStorage>();

        for (int i = 0; i < LotteryDataStorage.lotteryData.Length; ++i)
        {
            // Rows of one box need not be adjacent: the first row of a BoxID creates its list and
            // later rows append to it. A repeated item index within a box is kept twice.
            if (DicLottery.ContainsKey(LotteryDataStorage.lotteryData[i].BoxID) == false)
            {
                DicLottery.Add(LotteryDataStorage.lotteryData[i].BoxID, new List<int>());
            }
            
            DicLottery[LotteryDataStorage.lotteryData[i].BoxID].Add(LotteryDataStorage.lotteryData[i].ItemIndex);
        }

        for (int i = 0; i < LotteryDataStorage.NewbieData.Length; ++i)
        {
            ListNewbieReward.Add(LotteryDataStorage.NewbieData[i]);
        }

        // Only the first ELevel reward counts; with none, NewbieStartLevel keeps its current
        // value, which is 0 after construction.
        for (int i = 0; i < ListNewbieReward.Count; ++i)
        {
            if (ListNewbieReward[i].RewardType == ResNewbieReward.ERewardType.ELevel)
            {
                NewbieStartLevel = ListNewbieReward[i].Value;
                break;
            }
        }
    }

    public List<int> GetLotteryListOfBox(int BoxID)
    {
        // The cached list itself is returned, and an unknown BoxID throws KeyNotFoundException
        // instead of returning null.
        return DicLottery[BoxID];
    }
}
