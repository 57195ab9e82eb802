/*
 * Loads price and enchant tables from the "PriceData" asset into keyed caches, then answers price
 * queries by rebuilding the same keys from grade, enchant and level. Flat price arrays are stored
 * by position, so each getter turns its arguments into that position using a fixed row width per
 * grade. A missing key gives -1 for prices, 0 for enchant rates and plus-open values, and null for
 * skill prices.
 */
using UnityEngine;


////////////////////////////////////////////////////////////////
// PriceData
////////////////////////////////////////////////////////////////
public partial class ResouceManager : MonoBehaviour
{
    public void InitPriceData()
    {
        AssetBundleContainer AssetContainer = AssetBundleManager.instance.GetAssetBundle("Gd_A");

        Object AssetObject = null;
        AssetObject = AssetContainer.GetAssetObject("PriceData");

        PriceData = (GameObject)AssetObject;

        PriceDataStorage PriceStorage = PriceData.GetComponent<PriceDataStorage>();

        for (int i = 0; i < PriceStorage.HeroPriceData.Length; ++i)
        {
            int price = PriceStorage.HeroPriceData[i];
            // Hero prices are keyed from 1, so HeroPriceData[0] is key 1; the other price tables
            // below are keyed from 0.
            DicHeroPrice.Add((i + 1), price);
        }

        for (int i = 0; i < PriceStorage.ItemPriceData.Length; ++i)
        {
            int price = PriceStorage.ItemPriceData[i];
            DicItemPrice.Add(i, price);
        }

        for (int i = 0; i < PriceStorage.HeroEnchantPriceData.Length; ++i)
        {
            int price = PriceStorage.HeroEnchantPriceData[i];
            DicHeroEnchantPrice.Add(i, price);
        }

        for (int i = 0; i < PriceStorage.ItemEnchantPriceData.Length; ++i)
        {
            int price = PriceStorage.ItemEnchantPriceData[i];
            DicItemEnchantPrice.Add(i, price);
        }

        for (int i = 0; i < PriceStorage.SkillPriceData.Length; ++i)
        {
            ListSkillEnchantPrice.Add(PriceStorage.SkillPriceData[i]);
        }

        for (int i = 0; i < PriceStorage.EnchantRuleData.Length; ++i)
        {
            // The rule key packs three digits: TargetGrade 5, MaterialGrade 4 and MaterialType 1
            // give 500 + 40 + 1 = 541. MaterialGrade and MaterialType must stay between 0 and 9 to
            // keep keys apart, and a repeated key makes Add throw.
            int targetGrade = PriceStorage.EnchantRuleData[i].TargetGrade * 100;
            int materialGrade = PriceStorage.EnchantRuleData[i].MaterialGrade * 10;
            int materialType = PriceStorage.EnchantRuleData[i].MaterialType;

            int key = targetGrade + materialGrade + materialType;
            DicEnchantRule.Add(key, PriceStorage.EnchantRuleData[i]);
        }

        for (int i = 0; i < PriceStorage.HeroPlusOpenData.Length; ++i)
        {
            int CombineGrade = PriceStorage.HeroPlusOpenData[i].CombineGrade;   // Key
            int NeedsGemID = PriceStorage.HeroPlusOpenData[i].NeedsGem;         // Value

            // Each CombineGrade maps to its NeedsGem value, and a repeated grade makes Add throw.
            DicHeroPlusOpen.Add(CombineGrade, NeedsGemID);
        }
    }
}

////////////////////////////////////////////////////////////////
// HeroPrice
////////////////////////////////////////////////////////////////
public partial class ResouceManager : MonoBehaviour
{
    public int GetHeroPrice(int iGrade, int iEnchant, int iLevel)
    {
        // With no enchant and no level, the price is computed rather than looked up: grade 3 gives
        // 300.
        if (iEnchant == 0 && iLevel == 0)
        {
            return (iGrade * 100);
        }

        // Each grade spans 9 enchant steps of 33 levels, which is 297 keys. Grade 2, enchant 1,
        // level 5 gives 297 + 33 + 5 = 335, which is HeroPriceData[334] because that table is
        // keyed from 1.
        int iKey = ((iGrade - 1) * 9 * 33 + (iEnchant * 33) + iLevel);
        if (DicHeroPrice.ContainsKey(iKey) == false)
        {
            return -1;
        }

        return DicHeroPrice[iKey];
    }
}

////////////////////////////////////////////////////////////////
// ItemPrice
////////////////////////////////////////////////////////////////
public partial class ResouceManager : MonoBehaviour
{
    public int GetItemPrice(int iGrade, int iEnchant)
    {
        int iKey = 0;
        // Eight enchant values per grade: grade 3, enchant 2 gives 16 + 2 = 18, the nineteenth
        // ItemPriceData entry.
        iKey = ((iGrade - 1) * 8 + iEnchant);
        if (DicItemPrice.ContainsKey(iKey) == false)
        {
            return -1;
        }

        return DicItemPrice[iKey];
    }

}

////////////////////////////////////////////////////////////////
// Hero/ItemEnchantPrice
////////////////////////////////////////////////////////////////
public partial class ResouceManager : MonoBehaviour
{
    public int GetHeroEnchantPrice(int iGrade, int CurEnchant)
    {
        int iKey = 0;
        // Same layout as item prices, 8 entries per grade, read from HeroEnchantPriceData.
        iKey = ((iGrade - 1) * 8 + CurEnchant);
        if (DicHeroEnchantPrice.ContainsKey(iKey) == false)
        {
            return -1;
        }

        return DicHeroEnchantPrice[iKey];
    }

    public int GetItemEnchantPrice(int iGrade, int CurEnchant)
    {
        int iKey = 0;
        // Item enchant rows are 7 wide per grade, so grade 2 with CurEnchant 3 reads key 10.
        iKey = ((iGrade - 1) * 7 + CurEnchant);
        if (DicItemEnchantPrice.ContainsKey(iKey) == false)
        {
            return -1;
        }

        return DicItemEnchantPrice[iKey];
    }

    public ResSkillPrice GetSkillEnchantPrice(int HeroGrade, int TargetLevel)
    {
        // Skill levels run from 1 to 5, and higher targets have no price row.
        if (TargetLevel > 5)
        {
            return null;
        }

        // Rows begin at hero grade 4, with five levels each: grade 5, level 3 gives 5 + 2 = 7. A
        // hero grade below 4 or a level below 1 yields a negative key, which passes the count
        // check and makes the list indexer throw.
        int iKey = (HeroGrade - 4) * 5 + (TargetLevel - 1);
        if (ListSkillEnchantPrice.Count <= iKey)
        {
            return null;
        }

        return ListSkillEnchantPrice[iKey];
    }
}


////////////////////////////////////////////////////////////////
// HeroEnchantRule
////////////////////////////////////////////////////////////////
public partial class ResouceManager : MonoBehaviour
{
    public int GetEnchantRate(int TargetGrade, int MaterialGrade, int MaterialType)
    {
        int key = TargetGrade * 100 + MaterialGrade * 10 + MaterialType;
        if (DicEnchantRule.ContainsKey(key) == false)
        {
            // Unknown combinations report 0, the same value as a rule whose Rate is 0.
            return 0;
        }

        return DicEnchantRule[key].Rate;
    }
}


////////////////////////////////////////////////////////////////
// HeroPlusOpenPrice
////////////////////////////////////////////////////////////////
public partial class ResouceManager : MonoBehaviour
{
    public int GetHeroPlusOpenPrice(int iCombineGrade)
    {
        int iKey = iCombineGrade;
        if (DicHeroPlusOpen.ContainsKey(iKey) == false)
        {
            // 0 is returned when the grade has no row.
            return 0;
        }

        int iValue = DicHeroPlusOpen[iKey];
        return iValue;
    }
}
