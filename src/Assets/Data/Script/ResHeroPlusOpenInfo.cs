/*
 * Maps a hero combine grade to its gem cost; a loop from CombineGradeMin to CombineGradeMax
 * inclusive covers grades 2 through 6, five in all.
 */
using UnityEngine;

[System.Serializable]
public class ResHeroPlusOpenInfo
{
    public enum ECombineGrade
    {
        CombineGrade2nd  = 2,
        CombineGrade3rd  = 3,
        CombineGrade4th  = 4,
        CombineGrade5th  = 5,
        CombineGrade6th  = 6,

        CombineGradeMin = CombineGrade2nd,
        CombineGradeMax = CombineGrade6th,
    };

    public int CombineGrade;
    public int NeedsGem;
}
