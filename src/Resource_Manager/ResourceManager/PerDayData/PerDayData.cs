/*
 * Answers grade-based cost and rule questions from tables loaded elsewhere. Smelt costs come from
 * ItemSmeltInfo, summon stone and resummon gem needs from SummonStoneNeeds, and group matching of
 * two creatures from DicCreatures. These getters need InitItem and InitResCreatures to have run.
 */
using UnityEngine;

public partial class ResouceManager : MonoBehaviour
{
    public int GetSmeltCostCount(int InGrade)
    {
        switch(InGrade)
        {
            case 1: return ItemSmeltInfo.SmeltGrade01;
            case 2: return ItemSmeltInfo.SmeltGrade02;
            case 3: return ItemSmeltInfo.SmeltGrade03;
            case 4: return ItemSmeltInfo.SmeltGrade04;
            case 5: return ItemSmeltInfo.SmeltGrade05;
            // Every grade other than 1 to 5, including 0 and negative values, takes the grade 6
            // cost.
            default: return ItemSmeltInfo.SmeltGrade06;
        }
    }

    public bool IsCanUseConsumeHero(int ResTargetId, int ResMaterialId)
    {
        if (DicCreatures.ContainsKey(ResTargetId) == true && DicCreatures.ContainsKey(ResMaterialId) == true)
        { 
            // Both creatures must exist, and consuming is allowed only when their GroudID values
            // match.
            return DicCreatures[ResTargetId].GroudID == DicCreatures[ResMaterialId].GroudID;
        }
        return false;
    }

    public int GetSummonStoneNeeds(int InGrade)
    {
        switch(InGrade)
        {
            case 3: return SummonStoneNeeds.SummonStoneHeroGrade3;
            case 4: return SummonStoneNeeds.SummonStoneHeroGrade4;
            case 5: return SummonStoneNeeds.SummonStoneHeroGrade5;
            case 6: return SummonStoneNeeds.SummonStoneHeroGrade6;
            // Only grades 3 to 6 have a value; -1 marks any other grade.
            default: return -1;
        }
    }

    public int GetResummonGemNeeds(int InGrade)
    {
        switch (InGrade)
        {
            case 3: return SummonStoneNeeds.ResummonGemHeroGrade3;
            case 4: return SummonStoneNeeds.ResummonGemHeroGrade4;
            case 5: return SummonStoneNeeds.ResummonGemHeroGrade5;
            case 6: return SummonStoneNeeds.ResummonGemHeroGrade6;
            // The same -1 rule as GetSummonStoneNeeds applies to grades outside 3 to 6.
            default: return -1;
        }
    }
}
