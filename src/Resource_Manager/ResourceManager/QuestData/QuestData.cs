/*
 * Caches quest rows from the "QuestData" asset under Index * 100 + Level. For a quest index, it
 * finds which level a qualification value has reached by walking levels 1, 2, 3 and so on until
 * one is missing. Descriptions come from LanguagePack by row position.
 */
using UnityEngine;

public partial class ResouceManager : MonoBehaviour
{
    public void InitQuest()
    {
        AssetBundleContainer AssetContainer = AssetBundleManager.instance.GetAssetBundle("Gd_A");

        Object AssetObject = null;
        AssetObject = AssetContainer.GetAssetObject("QuestData");

        QuestData = (GameObject)AssetObject;

        QuestDataStorage QuestStorage = QuestData.GetComponent<QuestDataStorage>();

        for (int i = 0; i < QuestStorage.QuestData.Length; ++i)
        {
            QuestStorage.QuestData[i].Desc = LanguagePack.ResQuest_Desc[i];

            // Levels must run from 1 without gaps and stay below 100, since both getters stop at
            // the first missing key.
            DicQuest.Add(QuestStorage.QuestData[i].Index * 100 + QuestStorage.QuestData[i].Level, QuestStorage.QuestData[i]);
        }
    }

    public ResQuest GetPrevResQuest(int InIndex, int Qualification)
    {
        int key = InIndex * 100 + 1;
        ResQuest ResultQuest = null;
        while (true)
        {
            if (DicQuest.ContainsKey(key) == false)
            {
                break;
            }
            // Keeps the last level whose Qualification is within the value. With Qualifications
            // 10, 20 and 30, a value of 25 returns the level-2 quest, and a value of 5 returns
            // null.
            if (DicQuest[key].Qualification <= Qualification)
            {
                ResultQuest = DicQuest[key];
            }
            else
            {
                return ResultQuest;
            }
            ++key;
        }
        return ResultQuest;
    }

    public ResQuest GetResQuest(int InIndex, int Qualification)
    {
        ResQuest ResultQuest = null;
        for (int key = InIndex * 100 + 1; ; ++key)
        {
            if (DicQuest.ContainsKey(key) == false)
            {
                break;
            }

            // Returns the first level not yet reached, marked incomplete. With Qualifications 10,
            // 20 and 30, a value of 25 returns level 3 with bComplete false, and 40 returns level
            // 3 with bComplete true.
            ResultQuest = DicQuest[key];

            if (DicQuest[key].Qualification > Qualification)
            {
                // bComplete is written on the cached row, so every holder of that ResQuest sees
                // the result of the most recent call.
                ResultQuest.bComplete = false;
                return ResultQuest;
            }

            ResultQuest.bComplete = true;
        }

        if (ResultQuest != null)
        {
            ResultQuest.bComplete = true;
        }

        return ResultQuest;
    }

    public int GetQuestNum()
    {
        // Counts quest-level rows, not distinct quest indices.
        return DicQuest.Count;
    }
}
