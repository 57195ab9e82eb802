/*
 * Keeps the item-related data tables on a component. Each List setter replaces its array with a
 * new one of the same length holding the list's elements in order. The single-object setters store
 * the reference they are given.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemDataStorage : MonoBehaviour
{
	public ItemRes[] data;
	public ResItemStataus[] StatData;
	public ResFriendReward[] FriendEventData;
	public ResItemDivInfo ItemDivData;
	public ResItemSmeltInfo ItemSmeltData;
	public ResSummonStoneNeeds SummonStoneNeedsData;
	
	public ItemDataStorage()
	{
	}
	
	/// <summary>
	/// The array is sized once from the list, so later adds or removes on the list don't change it.
	/// </summary>
	public void SetData( List<ItemRes> inData )
	{
		data = null;
		
		data = new ItemRes[inData.Count];
		
		for ( int i = 0 ; i < inData.Count ; i++ )
			data[i] = inData[i];
	}
	
	/// <summary>
	/// Reads data.Length, so it depends on data having been set.
	/// </summary>
	public int GetNum()
	{
		return data.Length;
	}
	
	public void SetFriendEventData( List<ResFriendReward> inData )
	{
		FriendEventData = null;
		
		FriendEventData = new ResFriendReward[inData.Count];
		
		for ( int i = 0 ; i < inData.Count ; i++ )
			FriendEventData[i] = inData[i];
	}
	
	public void SetItemStatusData( List<ResItemStataus> inData )
	{
		StatData = null;
		
		StatData = new ResItemStataus[inData.Count];
		
		for ( int i = 0 ; i < inData.Count ; i++ )
			StatData[i] = inData[i];
	}
	
	/// <summary>
	/// Stores the reference as given, without a copy; the next two setters work the same way.
	/// </summary>
	public void SetItemDivData( ResItemDivInfo inData )
	{
		ItemDivData = inData;
	}
	
	public void SetItemSmeltData( ResItemSmeltInfo inData )
	{
		ItemSmeltData = inData;
	}
	
	public void SetSummonStoneNeedsData( ResSummonStoneNeeds inData )
	{
		SummonStoneNeedsData = inData;
	}
}
