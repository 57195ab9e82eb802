/*
 * Keeps language pack records in an array, replaced on each SetData by a copy of the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguageDataStorage : MonoBehaviour
{
	public ResLangpack[] data;

	public void SetData( List<ResLangpack> inData )
	{
		data = null;
		
		data = new ResLangpack[inData.Count];
		
		for ( int i = 0 ; i < inData.Count ; i++ )
			data[i] = inData[i];
	}
}
