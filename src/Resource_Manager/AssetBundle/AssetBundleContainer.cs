using UnityEngine;

/// <summary>
/// 받은 에셋번들 하나. 번들 안의 오브젝트를 이름으로 꺼내준다.
/// </summary>
public class AssetBundleContainer
{
    private AssetBundle Bundle;

    public AssetBundleContainer(AssetBundle bundle)
    {
        Bundle = bundle;
    }

    // 번들에 없는 이름이면 null
    public Object GetAssetObject(string strObjectName)
    {
        return Bundle.LoadAsset(strObjectName);
    }

    public void Unload()
    {
        Bundle.Unload(false);
    }
}
