/*
 * Loads skills, per-hero skill tree levels and antique skills from the "SkillData" asset. Skill
 * tree rows are keyed by HeroIndex * 10 + SkillLevel. GetResSkillTree rebuilds that key, and
 * GetSkillTreeLevel walks it level by level to find where a skill sits.
 */
using UnityEngine;

public partial class ResouceManager : MonoBehaviour
{
    public void InitSkills()
    {
        AssetBundleContainer AssetContainer = AssetBundleManager.instance.GetAssetBundle("Gd_A");

        Object AssetObject = null;
        AssetObject = AssetContainer.GetAssetObject("SkillData");

        SkillData = (GameObject)AssetObject;

        SkillDataStorage SkillDataStorage = SkillData.GetComponent<SkillDataStorage>();

        for (int i = 0; i < SkillDataStorage.data.Length; ++i)
        {
            // Name and Desc come from LanguagePack arrays parallel to the skill rows.
            SkillDataStorage.data[i].Name = LanguagePack.ResSkill_Name[i];
            SkillDataStorage.data[i].Desc = LanguagePack.ResSkill_Desc[i];

            DicSkills.Add(SkillDataStorage.data[i].Index, SkillDataStorage.data[i]);
        }

        for (int i = 0; i < SkillDataStorage.treeData.Length; ++i)
        {
            // Key example: hero 12, level 3 gives 123. SkillLevel must stay between 0 and 9, or
            // keys of neighbouring heroes collide.
            DicSkillTrees.Add(
                SkillDataStorage.treeData[i].HeroIndex * 10 + SkillDataStorage.treeData[i].SkillLevel,
                SkillDataStorage.treeData[i]);
        }

        for (int i = 0; i < SkillDataStorage.antiqueSkillData.Length; ++i)
        {
            ListAntiqueSkills.Add(SkillDataStorage.antiqueSkillData[i]);
        }
    }

    public ResSkill GetResSkill(int iIndex)
    {
        if (DicSkills.ContainsKey(iIndex) == false)
        {
            return null;
        }

        return DicSkills[iIndex];
    }

    public ResSkillTree GetResSkillTree(int HeroIndex, int Level)
    {
        int Key = HeroIndex * 10 + Level;

        if (DicSkillTrees.ContainsKey(Key) == false)
        {
            return null;
        }

        return DicSkillTrees[Key];
    }

    public int GetSkillTreeLevel(int HeroIndex, int SkillIndex)
    {
        int currLevel = 1;
        int key = HeroIndex * 10 + currLevel;

        // Levels are tried from 1 upward, and the walk stops at the first missing level, so a gap
        // hides every level above it. 0 means the skill is in none of the five slots of any level
        // reached.
        while (DicSkillTrees.ContainsKey(key) == true)
        {
            if (SkillIndex == DicSkillTrees[key].SkillIndex01 ||
                SkillIndex == DicSkillTrees[key].SkillIndex02 ||
                SkillIndex == DicSkillTrees[key].SkillIndex03 ||
                SkillIndex == DicSkillTrees[key].SkillIndex04 ||
                SkillIndex == DicSkillTrees[key].SkillIndex05
                )
            {
                return currLevel;
            }
            currLevel++;
            key = HeroIndex * 10 + currLevel;
        }
        return 0;
    }

    public ResAntiqueSkill GetResAntiqueSkill(ResCreature.eClassType type)
    {
        // The first antique skill with the given class type wins, and null is returned when none
        // matches.
        for (int i = 0; i < ListAntiqueSkills.Count; ++i)
        {
            if (ListAntiqueSkills[i].type == type)
            {
                return ListAntiqueSkills[i];
            }
        }

        return null;
    }
};
