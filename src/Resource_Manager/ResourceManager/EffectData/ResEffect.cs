using UnityEngine;

// 이펙트 테이블(EffectData)의 공용 이펙트 번호 (ResouceManager.GetResEffect, EffectPool 에 넘기는 Index)
public class ResEffect
{
    public enum eNormalEffectID
    {
        InDeception				= 6,		// 은신 유닛 탐지 표시 (Skill_Shineward, Skill_Shadowtreading 과 같은 이펙트)
        DetectHidden			= 7,
        StatueLight				= 8,
        RenewalTick				= 9,
        RenewalTick2			= 10,
        FieldAura1				= 11,
        FieldAura3				= 13,
        PerfectBalance_Tick		= 14,
        Exclude_Self			= 15,
        Exclude_Target			= 16,
        Sleep					= 1145,		// 수면 (Skill_deathsong 과 같은 이펙트)
    }
}
