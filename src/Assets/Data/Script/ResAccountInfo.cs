using UnityEngine;

// 유저의 계정에 대한 설정값은 이곳에서 정의한다.
[System.Serializable]
public class ResAccountInfo
{
    public int        Exp_Accrue;
    public int        KeyMax;        // 열쇠하우스 최대 갯수
    public int        HeartMax;      // 하트 하우스 갯수
    public string     StrGuide;      // 튜토리얼 시나리오 파일
    /// <summary>
    /// Inventory caps are plain ints, not encrypted strings.
    /// </summary>
    public int MaxHeroInvenCount;

    public int MaxItemInvenCount;
}
