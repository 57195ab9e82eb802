/*
 * A passive bleed triggered by critical hits. StartSkill adds the owner as a permanent target, and
 * PostAttack adds each victim of a critical hit. Every fTickSeconds, Tick deals Game.GetBasicD
 * times fDamageRate to each non-owner target, and removes that target after fForSeconds; the
 * owner's entry is never removed. CalcSkillDamage applies the same rate to damage computed for
 * this skill.
 */
using Utility;
using UnityEngine;

/// <summary>
/// 스킬&버프 효과: 치명타 대미지 1/2.5 나누기 추가 출혈 대미지 (5초 유지, 1초 간격)
/// </summary>
public class Skill_Fatalblowbleeding : Skill
{
    #region Variables

    // 스킬&버프 효과에 사용되는 변수들
    private CryptoFloat encrypted_fForSeconds = new CryptoFloat( "Skill_Fatalblowbleeding_For" );
    private CryptoFloat encrypted_fTickSeconds = new CryptoFloat( "Skill_Fatalblowbleeding_Tick" );
    private CryptoFloat encrypted_fDamageRate = new CryptoFloat( "Skill_Fatalblowbleeding_Damage" );

    private float fForSeconds { get { return encrypted_fForSeconds.value; } set { encrypted_fForSeconds.value = value; } }
    private float fTickSeconds { get { return encrypted_fTickSeconds.value; } set { encrypted_fTickSeconds.value = value; } }
    private float fDamageRate { get { return encrypted_fDamageRate.value; } set { encrypted_fDamageRate.value = value; } }
    #endregion

    #region Methods
    // 초기 세팅
    public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
    {
        base.Init( rs, strAnim, InOwner, InGC );

        fForSeconds = rs.Param_1;
        fTickSeconds = rs.Param_2;
        // A Param_3 of 40 gives 0.4, which is used both for bleed ticks and for CalcSkillDamage.
        fDamageRate = rs.Param_3 / 100f;
    }

    // 시스템 액션
    protected override void StartSkill()
    {
        AddTarget( Owner );             // 본인 시작
    }

    // 실제 사용
    public override void Action()
    {
    }

    // 공격후 실행
    public override void PostAttack( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk )
    {
        // Only critical hits start a bleed.
        if ( IsCritical )
        {
            AddTarget( Victim );
        }
    }

    // 스킬 데미지
    public override bool CalcSkillDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical )
    {
        // 스킬 데미지
        fDamage = fDamage * fDamageRate;

        return true;
    }

    // 틱이벤트
    protected override void Tick()
    {
        for ( int i = 0; i < Targets.Count; ++i )
        {
            if ( Targets[ i ].Target == Owner )                        // 스킬 사용 주인공은 제외
                continue;

            // 시간짼 틱 이벤트
            if ( Targets[ i ].TickTime + fTickSeconds <= Time.time )
            {
                // 실제 출혈 데미지
                float fDamage = Game.GetBasicD( Owner, Targets[ i ].Target ) * fDamageRate;
                bool bIsPVP = false;
                // The bleed damage is passed by reference, together with a false PVP flag and this
                // skill.
                Targets[ i ].Target.TakeDamage( Owner, ref fDamage, ref bIsPVP, this, false );

                // With fTickSeconds 1 and fForSeconds 5, a target added at time 0 bleeds at about
                // 1, 2, 3, 4 and 5 before it is removed.
                Targets[ i ].TickTime += fTickSeconds;
            }
        }

        // 시간초 도달시 제거
        int j = 0;
        while ( j < Targets.Count )
        {
            // The owner is skipped here so its permanent entry never expires.
            if ( Targets[ j ].Target == Owner )
            {
                ++j;
                continue;
            }

            if ( Targets[ j ].StartTime + fForSeconds < Time.time && RemoveTarget( Targets[ j ].Target ) )
            {
            }
            else
                ++j;
        }
    }
    #endregion
}
