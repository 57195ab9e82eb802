using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 패치서버에서 받은 에셋번들을 이름("Gd_A" ...)으로 들고 있는다.
/// LoadBundlesScene 이 받아서 넣고, ResouceManager 등은 GetAssetBundle 로 꺼내 쓴다.
/// 타이틀로 돌아오면 Clear 로 모두 내려놓고 다시 받는다.
/// </summary>
public class AssetBundleManager
{
    private static AssetBundleManager s_Instance = null;

    private Dictionary<string, AssetBundleContainer> DicAssetBundles = new Dictionary<string, AssetBundleContainer>();

    public static AssetBundleManager instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new AssetBundleManager();
            }

            return s_Instance;
        }
    }

    public void AddAssetBundle(string strName, AssetBundle bundle)
    {
        AssetBundleContainer oldContainer = null;
        if (DicAssetBundles.TryGetValue(strName, out oldContainer))
        {
            oldContainer.Unload();
        }

        DicAssetBundles[strName] = new AssetBundleContainer(bundle);
    }

    // 받지 않은 번들은 null
    public AssetBundleContainer GetAssetBundle(string strName)
    {
        AssetBundleContainer container = null;
        DicAssetBundles.TryGetValue(strName, out container);

        return container;
    }

    public void Clear()
    {
        foreach (KeyValuePair<string, AssetBundleContainer> pair in DicAssetBundles)
        {
            pair.Value.Unload();
        }

        DicAssetBundles.Clear();
    }
}
