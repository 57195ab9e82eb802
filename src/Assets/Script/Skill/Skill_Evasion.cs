/*
 * A timed dodge buff. IsUsableAI allows use only when the owner's HP ratio is at or below
 * fUnderHP, without consulting the base check. Active plays two owner effects and adds the owner
 * as a target. GetDodgeRate returns iEvasionRate for any unit, and Tick drops targets once
 * fForSeconds have passed.
 */
using Utility;
using UnityEngine;

/// <summary>
/// 스킬&버프 효과: 90% 확률의 Dodge 상태 유지 5초지속
/// </summary>
public class Skill_Evasion : Skill
{
    #region Variables

    /// <summary>
    /// The HP-ratio threshold is fixed at 0.8 in Init: a unit at 800 of 1000 HP qualifies, one at
    /// 801 does not.
    /// </summary>
    private float fUnderHP;                             // HP control

    // 스킬&버프 효과에 사용되는 변수들
    private CryptoFloat encrypted_fForSeconds = new CryptoFloat( "Skill_Evasion_For" );
    private CryptoFloat encrypted_iEvasionRate = new CryptoFloat( "Skill_Evasion_Rate" );
    private float fForSeconds { get { return encrypted_fForSeconds.value; } set { encrypted_fForSeconds.value = value; } }
    private int iEvasionRate { get { return (int)encrypted_iEvasionRate.value; } set { encrypted_iEvasionRate.value = value; } }

    #endregion

    #region Methods

    // 초기 세팅
    public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
    {
        base.Init( rs, strAnim, InOwner, InGC );

        fUnderHP = 0.8f;
        fForSeconds = rs.Param_1;
        // Param_2 is scaled by 10 and truncated: 9.5 becomes 95 and 90 becomes 900.
        iEvasionRate = (int)( rs.Param_2 * 10 );

        // 파티클
        Singleton<EffectPool>.instance.ForcePrecache( 1138, 1 );
        Singleton<EffectPool>.instance.ForcePrecache( 1139, 1 );
    }

    // 사용 가능?
    public override bool IsUsableAI()
    {
        // 캐릭터의 HP가 일정량 이하일때만 사용한다.
        return ( Owner.fHP / Owner.GetMaxHP() <= fUnderHP );
    }

    // Dodge
    public override int GetDodgeRate( Unit ut )
    {
        return iEvasionRate;
    }

    // 실제 사용
    public override void Active()
    {
        base.Active();

        Effect owner_effect = Singleton<EffectPool>.instance.GetEffect( 1138, Owner.gameObject, true, 0.0f, false, true );
        owner_effect.PlayEffect( Owner.transform.localPosition );

        Effect effect = Singleton<EffectPool>.instance.GetEffect( 1139, Owner.gameObject, true, 0.0f, false, true );
        effect.PlayEffect( Owner.transform.localPosition );

        AddTarget( Owner );
    }

    // 틱이벤트
    protected override void Tick()
    {
        // 시간초 도달시 제거
        int i = 0;
        while ( i < Targets.Count )
        {
            // This is the same removal loop as the other timed buffs: the index stays put after a
            // successful removal.
            if ( Targets[ i ].StartTime + fForSeconds < Time.time && RemoveTarget( Targets[ i ].Target ) )
            {
            }
            else
                ++i;
        }
    }
    #endregion
}
