/*
 * Loads per-level account data and the tutorial value list from the "AccountEXP" asset. Levels are
 * numbered from 1 by row position, and the guide text comes from LanguagePack at the same
 * position.
 */
using UnityEngine;

public partial class ResouceManager : MonoBehaviour
{
    public void InitAccountExp()
    {
        AssetBundleContainer AssetContainer = AssetBundleManager.instance.GetAssetBundle("Gd_A");

        Object AssetObject = null;
        AssetObject = AssetContainer.GetAssetObject("AccountEXP");

        GameObject data = (GameObject)AssetObject;
        AccountEXPStorage AccountEXP = data.GetComponent<AccountEXPStorage>();

        for (int i = 0; i < AccountEXP.data.Length; ++i)
        {
            AccountEXP.data[i].StrGuide = LanguagePack.ResAccountInfo_StrGuide[i];

            // Row 0 becomes level 1, so the rows must be sorted by level with no gaps.
            DicAccountExp.Add(i + 1, AccountEXP.data[i]);
        }

        // TutorialData is a fresh copy filled element by element, so it does not share the array
        // held by the storage component.
        TutorialData = new int[AccountEXP.TutorialData.Length];
        for (int j = 0; j < TutorialData.Length; ++j)
        {
            TutorialData[j] = AccountEXP.TutorialData[j];
        }
    }

    public ResAccountInfo GetAccountLevelInfo(int Level)
    {
        if (DicAccountExp.ContainsKey(Level) == false)
        {
            return null;
        }

        return DicAccountExp[Level];
    }

    public int GetAccountExp(int Level)
    {
        if (DicAccountExp.ContainsKey(Level) == false)
        {
            return -1;
        }

        // Returns the Exp_Accrue value of the level, or -1 when the level has no row.
        return DicAccountExp[Level].Exp_Accrue;
    }
}
