/*
 * Loads chapters, maps, map tips and map experience steps from the "MapData" asset and answers
 * lookups over them. Chapter, map and tip texts come from LanguagePack by row position, so
 * InitMaps runs after InitLanguagePack. GetMapRank turns an accumulated experience value into a
 * rank by walking ListMapExps in order.
 */
using System.Collections.Generic;
using UnityEngine;

////////////////////////////////////////////////////////////////
/// InitMaps
////////////////////////////////////////////////////////////////
public partial class ResouceManager : MonoBehaviour
{
    public void InitMaps()
    {
        AssetBundleContainer AssetContainer = AssetBundleManager.instance.GetAssetBundle("Gd_A");

        Object AssetObject = null;
        AssetObject = AssetContainer.GetAssetObject("MapData");

        MapData = (GameObject)AssetObject;

        MapDataStorage MapStorage = MapData.GetComponent<MapDataStorage>();

        for (int i = 0; i < MapStorage.ChaptData.Length; ++i)
        {
            ResChapter tmpChapter = MapStorage.ChaptData[i];

            // Text is attached before the iStartAct filter, because LanguagePack is indexed by
            // storage position and not by position in ListChaps.
            tmpChapter.strTitle = LanguagePack.ResChapter_Title[i];
            tmpChapter.strDesc  = LanguagePack.ResChapter_Desc[i];

            // Chapters with iStartAct 0 or less are left out, so the positions GetResChapter uses
            // count only the kept chapters.
            if (tmpChapter.iStartAct > 0)
            {
                ListChaps.Add(tmpChapter);
            }
        }

        for (int i = 0; i < MapStorage.data.Length; ++i)
        {
            ResMap tmpMap = MapStorage.data[i];
            tmpMap.MapName = LanguagePack.ResMap_MapName[i];

            DicMaps.Add(tmpMap.Index, tmpMap);
        }

        for (int i = 0; i < MapStorage.MapTipData.Length; ++i)
        {
            ResMapTip tmpTip = MapStorage.MapTipData[i];

            // Tips sharing a TipID are collected into one list in storage order.
            if (DicMapTip.ContainsKey(tmpTip.TipID) == false)
            {
                DicMapTip.Add(tmpTip.TipID, new List<ResMapTip>());
            }

            tmpTip.Description = LanguagePack.ResMapTip_Description[i];

            DicMapTip[tmpTip.TipID].Add(tmpTip);
        }

        for (int i = 0; i < MapStorage.MapExpData.Length; ++i)
        {
            ListMapExps.Add(MapStorage.MapExpData[i]);
        }
    }
    public ResMap GetResMap(int iIndex)
    {
        if (DicMaps.ContainsKey(iIndex) == false)
        {
            return null;
        }

        return DicMaps[iIndex];
    }

    public bool GetResMapInAct(int iAct, ref List<ResMap> RefMapList)
    {
        foreach (KeyValuePair<int, ResMap> pair in DicMaps)
        {
            if (pair.Value.ActIdx == iAct)
            {
                RefMapList.Add(pair.Value);
            }

            // The count includes entries the list already held on entry, so pass an empty list to
            // get up to three maps of the act.
            if (RefMapList.Count >= 3)
            {
                break;
            }
        }

        // true only means the list is non-empty after the scan, which also holds when the caller
        // passed a list that already had entries.
        if (RefMapList.Count > 0)
        {
            return true;
        }

        return false;
    }

    public ResChapter GetResChapter(int ChapterNum)
    {
        // ChapterNum is a zero-based position in ListChaps; values at or past the count give null,
        // while a negative value still reaches the indexer, which throws.
        if (ListChaps.Count <= ChapterNum)
        {
            return null;
        }

        return ListChaps[ChapterNum];
    }

    public int GetChapterCount()
    {
        return ListChaps.Count;
    }

    public List<ResMapTip> GetMapTip(int TipID)
    {
        if (DicMapTip.ContainsKey(TipID) == false)
        {
            return null;
        }

        return DicMapTip[TipID];
    }

    public int GetMapRank(int EXP)
    {
        int accuStageExp = 0;

        // Steps are summed until the running total exceeds EXP. With NeedExp 100 then 200, EXP 150
        // gives rank 2, and EXP 100 also gives rank 2 because the comparison is strict.
        for (int i = 0; i < ListMapExps.Count; ++i)
        {
            accuStageExp += ListMapExps[i].NeedExp;

            if (accuStageExp > EXP)
            {
                return (i + 1);
            }
        }

        // Experience at or beyond the sum of all steps gives rank 6.
        return 6;
    }
}
