/*
 * Lists summon stone counts and resummon gem costs for hero grades 3 through 6, as plain ints.
 */
using UnityEngine;
[System.Serializable]
public class ResSummonStoneNeeds
{
    public int SummonStoneHeroGrade3;
    public int SummonStoneHeroGrade4;
    public int SummonStoneHeroGrade5;
    public int SummonStoneHeroGrade6;
    public int ResummonGemHeroGrade3;
    public int ResummonGemHeroGrade4;
    public int ResummonGemHeroGrade5;
    public int ResummonGemHeroGrade6;
}
