/*
 * Caches weekly dungeon rows, taken from the WeeklyDungeonData of the "QuestData" asset, under a
 * key packed from boss type and difficulty. It resolves a dungeon's reward item through the item
 * cache, so GetWeeklyRewardItem depends on InitItem having filled DicItems.
 */
using UnityEngine;

public partial class ResouceManager : MonoBehaviour
{
    public int MakeKeyDicWeeklyDungeon(int iBossType, int iDifficulty)
    {
        // Example: boss type 2, difficulty 3 gives 2003. Difficulty must stay below 1000 to keep
        // boss types apart.
        return (iBossType * 1000) + iDifficulty;
    }

    public void InitWeeklyDungeon()
    {
        AssetBundleContainer AssetContainer = AssetBundleManager.instance.GetAssetBundle("Gd_A");

        Object AssetObject = null;
        AssetObject = AssetContainer.GetAssetObject("QuestData");

        WeeklyDungeonData = (GameObject)AssetObject;

        QuestDataStorage WeeklyDungeonStorage = WeeklyDungeonData.GetComponent<QuestDataStorage>();

        for (int i = 0; i < WeeklyDungeonStorage.WeeklyDungeonData.Length; ++i)
        {
            // A repeated pair of boss type and difficulty makes Add throw.
            DicWeeklyDungeon.Add(MakeKeyDicWeeklyDungeon(WeeklyDungeonStorage.WeeklyDungeonData[i].BossType, WeeklyDungeonStorage.WeeklyDungeonData[i].Difficulty), WeeklyDungeonStorage.WeeklyDungeonData[i]);     // key - BossType + difficulty
        }
    }

    public ItemRes GetWeeklyRewardItem(int iBossType, int iDifficulty)		
    {
        int iKey = MakeKeyDicWeeklyDungeon(iBossType, iDifficulty);
        if (DicWeeklyDungeon.ContainsKey(iKey) == false)
        {
            return null;
        }

        ResWeeklyDungeonInfo weeklyInfo = DicWeeklyDungeon[iKey];
        if (weeklyInfo == null)
        {
            return null;
        }

        int iItemIndex = weeklyInfo.RewardItem;                            // 아이템 인덱스
        // Returns null when the item index has no ItemRes, as it does when the dungeon row is
        // missing.
        return GetResItem(weeklyInfo.RewardItem);                          // ItemRes리턴
    }

    public ResWeeklyDungeonInfo GetWeeklyDoungeonInfo(int iBossType, int iDifficulty)
    {
        // Returns the cached row for the pair, or null when there is none.
        int iKey = MakeKeyDicWeeklyDungeon(iBossType, iDifficulty);
        if (DicWeeklyDungeon.ContainsKey(iKey) == false)
        {
            return null;
        }

        ResWeeklyDungeonInfo weeklyInfo = DicWeeklyDungeon[iKey];
        if (weeklyInfo == null)
        {
            return null;
        }

        return weeklyInfo;
    }
}
