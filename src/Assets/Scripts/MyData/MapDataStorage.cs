/*
 * Keeps map, chapter, map tip and map exp tables. Each setter copies a list into a new array of
 * the same length, replacing the old one.
 */
using UnityEngine;
using System.Collections.Generic;

public class MapDataStorage : MonoBehaviour
{
    public ResMap[] data;
    public ResChapter[] ChaptData;
    public ResMapTip[] MapTipData;
	public ResMapExp[] MapExpData;

    public MapDataStorage()
    {
    }

    public void SetData(List<ResMap> inData)
    {
        data = null;

        data = new ResMap[inData.Count];

        for (int i = 0; i < inData.Count; i++)
            data[i] = inData[i];
    }

    /// <summary>
    /// Counts of the map and chapter arrays; each needs its setter to have run first.
    /// </summary>
    public int GetNum()
    {
        return data.Length;
    }

    public void SetChapterData(List<ResChapter> inData)
    {
        ChaptData = null;

        ChaptData = new ResChapter[inData.Count];

        for (int i = 0; i < inData.Count; i++)
            ChaptData[i] = inData[i];
    }

    public int GetChapterNum()
    {
        return ChaptData.Length;
    }

    public void SetMapTipData(List<ResMapTip> inData)
    {
        MapTipData = null;

        MapTipData = new ResMapTip[inData.Count];

        for (int i = 0; i < inData.Count; i++)
            MapTipData[i] = inData[i];
    }
	
	public void SetMapExpData( List<ResMapExp> inData )
	{
		MapExpData = null;
		MapExpData = new ResMapExp[inData.Count];
		
		for ( int i = 0 ; i < inData.Count ; i++ )
			MapExpData[i] = inData[i];
	}
}
