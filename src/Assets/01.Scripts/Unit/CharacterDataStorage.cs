/*
 * Holds ResCreature records and an array of int experience values, each filled by copying a list
 * element by element. GetNum and GetExpNum return array lengths and need the matching array to be
 * set first.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterDataStorage : MonoBehaviour
{
	public ResCreature[]	data = null;
	public int[]			ExpData = null;	

	public void SetExpData( List<int> inData )
	{
		ExpData = null;
		ExpData = new int[inData.Count];
		for( int i = 0; i < inData.Count; ++i )
		{
			ExpData[i] = inData[i];
		}
	}
	public int GetExpNum()
	{
		return ExpData.Length;
	}

	public void SetData( List<ResCreature> inData )
	{
		data = null;
		data = new ResCreature[inData.Count];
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
