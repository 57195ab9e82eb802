/*
 * Defines two serializable reward records and a component holding arrays of each.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Serializable lets Unity store this record in the arrays of the component below.
/// </summary>
[Serializable]
public class ResNewbieReward
{
	public enum ERewardType
	{
		ETime,
		ELevel,
	}

	public ERewardType	RewardType;
	public Int32		Value;
	public Int32		ItemIndex;
	public Int32		GrowEventIndex;
}

[Serializable]
public class ResLottery
{
	public Int32		BoxID;
	public Int32		ItemIndex;
}

public class LotteryDataStorage : MonoBehaviour
{
	public ResLottery[] lotteryData;
	public ResNewbieReward[] NewbieData;

	/// <summary>
	/// Each setter builds a new array from the list, dropping the previous array.
	/// </summary>
	public void SetLotteryData( List<ResLottery> inData )
	{
		lotteryData = null;
		lotteryData = new ResLottery[inData.Count];
		
		for ( int i = 0 ; i < inData.Count ; i++ )
			lotteryData[i] = inData[i];
	}

	public void SetNewbieData( List<ResNewbieReward> inData )
	{
		NewbieData = null;
		NewbieData = new ResNewbieReward[inData.Count];

		for( int i = 0 ; i < inData.Count ; i++ )
			NewbieData[i] = inData[i];
	}
}
