/*
 * Reads the VIP experience and reward tables from the same "ShopData" asset that InitShopData
 * uses. It caches experience rows by vipLevel and groups localized benefit strings by vipLevel.
 * The highest vipLevel seen becomes iVIPMaxLevel.
 */
using UnityEngine;
using System.Collections.Generic;

////////////////////////////////////////////////////////////////
/// InitVIPInfo
////////////////////////////////////////////////////////////////
partial class ResouceManager : MonoBehaviour
{
    public void InitVIPInfo()
    {
        AssetBundleContainer AssetContainer = AssetBundleManager.instance.GetAssetBundle("Gd_A");

        Object AssetObject = null;
        AssetObject = AssetContainer.GetAssetObject("ShopData");

        VIPData = (GameObject)AssetObject;

        ShopDataStorage VIPStorage = VIPData.GetComponent<ShopDataStorage>();

        for (int i = 0; i < VIPStorage.VipExpData.Length; ++i)
        {
            // A repeated vipLevel makes Add throw.
            DicVIPExp.Add(VIPStorage.VipExpData[i].vipLevel, VIPStorage.VipExpData[i]);

            //임시로 max 레벨을 정함
            if (iVIPMaxLevel < VIPStorage.VipExpData[i].vipLevel)
                iVIPMaxLevel = VIPStorage.VipExpData[i].vipLevel;
        }
        
        for (int i = 0; i < VIPStorage.VipRewardData.Length; ++i)
        {
            // Benefit text comes from LanguagePack by row position and is written back into the
            // row before grouping.
            VIPStorage.VipRewardData[i].vipBenefit = LanguagePack.ResVipReward_vipBenefit[i];

            bool isSameLevel1 = false;
            // Scans the groups for one with this row's vipLevel. A match appends the benefit;
            // otherwise a new list is started below. Either way, the benefits of a level keep
            // storage order even when their rows are not adjacent.
            foreach (KeyValuePair<int, List<string>> pairVIP in DicVIPReward)
            {
                if (pairVIP.Key == VIPStorage.VipRewardData[i].vipLevel)
                {
                    pairVIP.Value.Add(VIPStorage.VipRewardData[i].vipBenefit);
                    isSameLevel1 = true;
                    break;
                }
            }

            if (isSameLevel1)
            {
                continue;
            }

            List<string> listReward1 = new List<string>();
            listReward1.Add(VIPStorage.VipRewardData[i].vipBenefit);

            DicVIPReward.Add(VIPStorage.VipRewardData[i].vipLevel, listReward1);
        }
    }
    public ResVipExp GetVIPExp(int iLevel) 
    {
        if (DicVIPExp.ContainsKey(iLevel) == false)
        {
            return null;
        }

        ResVipExp ResTemp = DicVIPExp[iLevel];
        if (ResTemp == null)
        {
            return null;
        }

        return ResTemp;
    }
    public Dictionary<int, List<string>> GetVIPReward() 
    {
        // Returns the live map from level to benefit list.
        return DicVIPReward;
    }
    public int GetVIPMaxLevel()
    {
        return iVIPMaxLevel;
    }
    /// <summary>
    /// Returns null for a level with no benefits, otherwise the cached list itself.
    /// </summary>
    public List<string> GetVIPReward(int iLevel) 
    {
        if (DicVIPReward.ContainsKey(iLevel) == false)
        {
            return null;
        }

        List<string> ResTemp = DicVIPReward[iLevel];
        if (ResTemp == null)
        {
            return null;
        }

        return ResTemp;
    }
}
