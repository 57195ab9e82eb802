using UnityEngine;

// 글로벌 버프 테이블과 날짜별 이벤트 버프 테이블 (Gd_A 번들의 "GlobalBuffData")
public class GlobalBuffDataStorage : MonoBehaviour
{
    public ResGlobalBuff[] data;
    public ResEventBuff[] EventData;
}
