/*
 * Loads shop rows with localized names and descriptions from the "ShopData" asset, keyed by Index,
 * and copies the lottery gauge maxima into LotteryGuage.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class ResouceManager : MonoBehaviour
{
    public void InitShopData()
    {
        AssetBundleContainer AssetContainer = AssetBundleManager.instance.GetAssetBundle("Gd_A");

        Object AssetObject = null;
        AssetObject = AssetContainer.GetAssetObject("ShopData");

        GameObject data = (GameObject)AssetObject;

        ShopDataStorage ShopStorage = data.GetComponent<ShopDataStorage>();

        for (int i = 0; i < ShopStorage.data.Length; ++i)
        {
            ShopStorage.data[i].Name = LanguagePack.ResShop_Name[i];
            ShopStorage.data[i].ItemDesc = LanguagePack.ResShop_ItemDesc[i];

            DicShop.Add(ShopStorage.data[i].Index, ShopStorage.data[i]);
        }

        for (int i = 0; i < ShopStorage.LotteryGuageMaxData.Length; ++i)
        {
            // LotteryGuage has a fixed length, so extra maxima in the storage are ignored, and
            // slots beyond the stored count keep their previous values.
            if (LotteryGuage.Length <= i)
            {
                break;
            }
            LotteryGuage[i] = ShopStorage.LotteryGuageMaxData[i];
        }
    }

    public Dictionary<int, ResShop> GetResShopDic() 
    {
        // The live cache is returned, so changes by the caller affect every later lookup.
        return DicShop;
    }

	public ResShop GetResShop(int InIndex)
    {
        if(DicShop.ContainsKey(InIndex))
        {
            return DicShop[InIndex];
        }

        return null;
    }
}
