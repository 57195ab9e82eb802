/*
 * Holds EffectResData records in an array that SetData fills by copying a list element by element.
 * GetNum returns the array length, so the array must have been filled or assigned first.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectDataStorage : MonoBehaviour
{
	public EffectResData[]	data = null;

	public void SetData( List<EffectResData> inData )
	{
		data = null;
		data = new EffectResData[inData.Count];
		for( int i = 0; i < inData.Count; ++i )
		{
			data[i] = inData[i];
		}
	}
	public int GetNum()
	{
		return data.Length;
	}
}
