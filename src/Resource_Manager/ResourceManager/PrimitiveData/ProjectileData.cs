/*
 * Caches projectile rows from the "ProjectileData" asset by iIndex and returns them on request,
 * with null for an unknown index.
 */
using UnityEngine;

public partial class ResouceManager : MonoBehaviour
{
    public void InitProjs()
    {
        AssetBundleContainer AssetContainer = AssetBundleManager.instance.GetAssetBundle("Gd_A");

        Object AssetObject = null;
        AssetObject = AssetContainer.GetAssetObject("ProjectileData");

        ProjData = (GameObject)AssetObject;

        ProjectileDataStorage ProjectileStorage = ProjData.GetComponent<ProjectileDataStorage>();

        for (int i = 0; i < ProjectileStorage.data.Length; ++i)
        {
            ResProj tmpData = ProjectileStorage.data[i];
            
            // Rows with iIndex 0 are skipped, so GetResProj(0) returns null.
            if (tmpData.iIndex != 0)
            {
                DicProjs.Add(tmpData.iIndex, tmpData);
            }
        }
    }
    public ResProj GetResProj(int iIndex)
    {
        if (DicProjs.ContainsKey(iIndex) == false)
        {
            return null;
        }

        return DicProjs[iIndex];
    }
}
