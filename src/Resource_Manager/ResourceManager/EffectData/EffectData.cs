/*
 * Caches effect rows from the "EffectData" asset of the "Gd_A" bundle by their Index and returns
 * them on request.
 */
using UnityEngine;

public partial class ResouceManager : MonoBehaviour
{
    public void InitResEffect()
    {
        AssetBundleContainer AssetContainer = AssetBundleManager.instance.GetAssetBundle("Gd_A");

        Object AssetObject = null;
        AssetObject = AssetContainer.GetAssetObject("EffectData");

        EffectData = (GameObject)AssetObject;

        EffectDataStorage EffectStorage = EffectData.GetComponent<EffectDataStorage>();

        for (int i = 0; i < EffectStorage.data.Length; ++i)
        {
            EffectResData tmpData = EffectStorage.data[i];

            DicEffects.Add(tmpData.Index, tmpData);
        }
    }
    public EffectResData GetResEffect(int iIndex)
    {
        // Unlike most getters here, this one uses the indexer directly, so an index without a row
        // throws KeyNotFoundException instead of returning null.
        return DicEffects[iIndex];
    }
}
