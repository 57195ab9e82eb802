/*
 * Picks the language entry for the current Utility.Game.LanguageConfig from the "LanguagePack"
 * asset and keeps it in LanguagePack, which the other Init methods read by row position. Init
 * calls this first and sets LanguagePack back to null once all tables are loaded.
 */
using UnityEngine;

////////////////////////////////////////////////////////////////
// LanguagePack
////////////////////////////////////////////////////////////////
public partial class ResouceManager : MonoBehaviour
{
    private void InitLanguagePack()
    {
        AssetBundleContainer AssetContainer = AssetBundleManager.instance.GetAssetBundle("Gd_A");

        Object AssetObject = null;
        AssetObject = AssetContainer.GetAssetObject("LanguagePack");

        GameObject data = (GameObject)AssetObject;

        LanguageDataStorage langDataStorage = data.GetComponent<LanguageDataStorage>();

        // The enum's integer value is used directly as the position in langDataStorage.data.
        int currentLang = (int)Utility.Game.LanguageConfig;
        this.LanguagePack = langDataStorage.data[currentLang];
    }   
}
