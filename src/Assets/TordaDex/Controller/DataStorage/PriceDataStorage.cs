/*
 * Holds hero and item prices, enchant prices, enchant rules, skill prices and hero-plus-open
 * records as public arrays on a MonoBehaviour. Each setter builds a new array the length of the
 * given list and copies it element by element, so later changes to the list never resize or
 * reorder the stored array. An empty list leaves a zero-length array, and a null list throws on
 * Count.
 */
using UnityEngine;
using System.Collections.Generic;

public class PriceDataStorage : MonoBehaviour {
	//영웅의 가격
	public int[]	HeroPriceData;
	//아이템의 가격
	public int[]	ItemPriceData;

	public int[] HeroEnchantPriceData;
	public int[] ItemEnchantPriceData;
	/// <summary>
	/// Filled by SetEnchantRule; the other record arrays follow the same pattern with their own
	/// setters.
	/// </summary>
	public ResHeroEnchantRule[]	EnchantRuleData;

	public ResSkillPrice[]			SkillPriceData;

	public ResHeroPlusOpenInfo[]	HeroPlusOpenData;
	
	/// <summary>
	/// 영웅의 가격
	/// </summary>

	public void SetHeroPriceData(List<int> inData)
	{
		HeroPriceData = null;

		// The array is sized from the list before copying, so each array index matches the same
		// list index.
		HeroPriceData = new int[inData.Count];
		for(int i = 0; i < inData.Count; i++)
		{
			HeroPriceData[i] = inData[i];
		}
	}

	public void SetItemPriceData(List<int> inData)
	{
		ItemPriceData = null;

		ItemPriceData = new int[inData.Count];
		for(int i = 0; i < inData.Count; i++)
		{
			ItemPriceData[i] = inData[i];
		}
	}

	public void SetHeroEnchantPriceData(List<int> inData)
	{
		HeroEnchantPriceData = null;

		HeroEnchantPriceData = new int[inData.Count];
		for(int i = 0; i < inData.Count; i++)
		{
			HeroEnchantPriceData[i] = inData[i];
		}
	}

	public void SetItemEnchantPriceData(List<int> inData)
	{
		ItemEnchantPriceData = null;

		ItemEnchantPriceData = new int[inData.Count];
		for(int i = 0; i < inData.Count; i++)
		{
			ItemEnchantPriceData[i] = inData[i];
		}
	}

	public void SetSkillPrice(List<ResSkillPrice> inData)
	{
		SkillPriceData = null;

		SkillPriceData = new ResSkillPrice[inData.Count];
		for(int i = 0; i < inData.Count; i++)
		{
			SkillPriceData[i] = inData[i];
		}
	}

	public void SetEnchantRule(List<ResHeroEnchantRule> inData)
	{
		EnchantRuleData = null;

		EnchantRuleData = new ResHeroEnchantRule[inData.Count];
		for(int i = 0; i < inData.Count; i++)
		{
			EnchantRuleData[i] = inData[i];
		}
	}

	public void SetHeroPlusOpen(List<ResHeroPlusOpenInfo> inData)
	{
		HeroPlusOpenData = null;
		
		HeroPlusOpenData = new ResHeroPlusOpenInfo[ inData.Count ];
		for ( int i=0; i<inData.Count; ++i )
		{
			HeroPlusOpenData[ i ] = inData[ i ];
		}
	}

}
