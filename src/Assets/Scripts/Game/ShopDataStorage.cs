/*
 * Holds shop, lottery gauge maximum, VIP experience and VIP reward tables as public arrays. Each
 * setter replaces its array with a new one copied from the given list, so adding or removing list
 * items later leaves the array unchanged. A null list throws, and an empty one leaves an empty
 * array.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopDataStorage : MonoBehaviour 
{
	public int[] LotteryGuageMaxData;
	public ResShop[] data;
    public ResVipExp[] VipExpData;
    public ResVipReward[] VipRewardData;

	public void SetData( List<ResShop> inData )
	{
		data = null;
		data = new ResShop[inData.Count];

		for( int i = 0; i < inData.Count; ++i )
		{
			data[i] = inData[i];
		}
	}

	public void SetLotteryGuageMaxData( List<int> inData )
	{
		LotteryGuageMaxData = null;
		LotteryGuageMaxData = new int[inData.Count];

		for( int i = 0; i < inData.Count; ++i )
		{
			LotteryGuageMaxData[i] = inData[i];
		}
	}

    public void SetVipExp(List<ResVipExp> inData)
    {
        VipExpData = null;
        VipExpData = new ResVipExp[inData.Count];

        for (int i = 0; i < inData.Count; ++i)
        {
            VipExpData[i] = inData[i];
        }
    }

    public void SetVipBenefit(List<ResVipReward> inData)
    {
        VipRewardData = null;
        VipRewardData = new ResVipReward[inData.Count];

        for (int i = 0; i < inData.Count; ++i)
        {
            VipRewardData[i] = inData[i];
        }
    }
}
