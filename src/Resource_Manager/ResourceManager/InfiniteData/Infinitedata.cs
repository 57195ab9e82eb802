/*
 * Loads layer rows from the "InfiniteData" asset and caches them by Index with localized item
 * names. It keeps the highest Index as InfiniteMaxLayer, which GetInfiniteMaxLayer caps by content
 * version.
 */
using UnityEngine;

public partial class ResouceManager : MonoBehaviour
{   
    public void InitInfiniteData()
    {
        AssetBundleContainer AssetContainer = AssetBundleManager.instance.GetAssetBundle("Gd_A");

        Object AssetObject = null;
        AssetObject = AssetContainer.GetAssetObject("InfiniteData");

        InfiniteData = (GameObject)AssetObject;

        InfiniteDataStorage ItemStorage = InfiniteData.GetComponent<InfiniteDataStorage>();

        for (int i = 0; i < ItemStorage.data.Length; ++i)
        {
            int Index = ItemStorage.data[i].Index;
            ItemStorage.data[i].ItemName = LanguagePack.ResInfinite_ItemName[i];

            DicInfinite.Add(Index, ItemStorage.data[i]);

            // InfiniteMaxLayer starts at 0 and only grows here, ending at the largest Index among
            // the rows.
            if (InfiniteMaxLayer < Index)
            {
                InfiniteMaxLayer = Index;
            }
        }
    }
    public ResInfinite GetResInfinite(int InIndex)
    {
        if (DicInfinite.ContainsKey(InIndex) == false)
        {
            return null;
        }

        return DicInfinite[InIndex];
    }

    //최대가 예를 들어 120이면 거기서 (1.0) - 1을 리턴해준다
    public int GetInfiniteMaxLayer()
    {
        // From 100 upward the field itself is capped by content version, so the cap stays for
        // later calls. With rows up to 120, version 1.1 stores 100 and returns 99, and version
        // 1.25 stores 115 and returns 114. A version above 1.2999 keeps 120 and returns 119.
        if (InfiniteMaxLayer >= 100)
        {
            if (Launch.LaunchConfig.ContentVersion <= 1.1999f)
            {
                InfiniteMaxLayer = 100;
            }
            else if (Launch.LaunchConfig.ContentVersion <= 1.2999f)
            {
                InfiniteMaxLayer = 115;
            }
        }

        return InfiniteMaxLayer - 1;
    }
}
