/*
 * Loads item rows, item stat rows, friend event gifts and three single-record settings from the
 * "ItemData" asset and exposes lookups for them. Item rows are keyed by ItemID with names from
 * LanguagePack by row position, and stat rows are keyed by Index. The gifts are kept as a list
 * that GetFriendReward filters by type.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class ResouceManager : MonoBehaviour
{
    /// <summary>
    /// These three records are taken from ItemDataStorage by InitItem; GetSmeltCostCount and the
    /// summon stone and resummon gem getters read them.
    /// </summary>
    public ResItemDivInfo ItemDivInfo;
    public ResItemSmeltInfo ItemSmeltInfo;
    public ResSummonStoneNeeds SummonStoneNeeds;

    public void InitItem()
    {
        AssetBundleContainer AssetContainer = AssetBundleManager.instance.GetAssetBundle("Gd_A");

        Object AssetObject = null;
        AssetObject = AssetContainer.GetAssetObject("ItemData");
        ItemData = (GameObject)AssetObject;

        ItemDataStorage ItemStorage = ItemData.GetComponent<ItemDataStorage>();

        for (int i = 0; i < ItemStorage.data.Length; ++i)
        {
            ItemRes tmpItem = ItemStorage.data[i];

            // ItemName comes from the LanguagePack array parallel to ItemStorage.data, so both
            // must keep the same row order.
            tmpItem.ItemName = LanguagePack.ItemRes_ItemName[i];

            DicItems.Add(tmpItem.ItemID, tmpItem);
        }

        for (int i = 0; i < ItemStorage.StatData.Length; ++i)
        {
            DicItemsStat.Add(ItemStorage.StatData[i].Index, ItemStorage.StatData[i]);
        }

        for (int i = 0; i < ItemStorage.FriendEventData.Length; ++i)
        {
            ListFriendEventGift.Add(ItemStorage.FriendEventData[i]);
        }

        ItemDivInfo = ItemStorage.ItemDivData;
        ItemSmeltInfo = ItemStorage.ItemSmeltData;
        SummonStoneNeeds = ItemStorage.SummonStoneNeedsData;
    }
    public ItemRes GetResItem(int iIndex)
    {
        if (DicItems.ContainsKey(iIndex) == false)
        {
            return null;
        }

        return DicItems[iIndex];
    }

    public List<ResFriendReward> GetFriendReward(int type)
    {
        // A new list is built on each call, in storage order; a type with no gifts yields an empty
        // list, not null.
        List<ResFriendReward> tempList = new List<ResFriendReward>();
        for (int i = 0; i < ListFriendEventGift.Count; ++i)
        {
            if (ListFriendEventGift[i].Type == type)
            {
                tempList.Add(ListFriendEventGift[i]);
            }
        }
        return tempList;

    }

    public ResItemStataus GetResItemStatus(int iIndex)
    {
        if (DicItemsStat.ContainsKey(iIndex) == false)
        {
            return null;
        }

        return DicItemsStat[iIndex];
    }
}
