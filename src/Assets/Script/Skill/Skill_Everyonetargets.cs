/*
 * An instant area strike. Active plays the BulletResID effect on each living enemy within the
 * owner's sight range and calls GC.Attack against it. CalcSkillDamage multiplies that damage by
 * fSkillDamage. IsUsable returns true only when at least one such enemy exists.
 */
using Utility;
using UnityEngine;

/// <summary>
/// 스킬&버프 효과: 적은 모두 45%의 피해를 입는다
/// </summary>
public class Skill_Everyonetargets : Skill
{
    #region Variables

    // 스킬&버프 효과에 사용되는 변수들
    private CryptoFloat encrypted_fSkillDamage = new CryptoFloat( "Skill_Everyonetargets_Damage" );

    private float fSkillDamage { get { return encrypted_fSkillDamage.value; } set { encrypted_fSkillDamage.value = value; } }

    #endregion

    #region Methods
    // 초기 세팅
    public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
    {
        base.Init( rs, strAnim, InOwner, InGC );

        // A Param_1 of 45 gives 0.45, so a base 200 hit deals 90.
        fSkillDamage = rs.Param_1 / 100f;

        // 파티클
        if ( Res_Skill.BulletResID > 0 )
            Singleton<EffectPool>.instance.ForcePrecache( Res_Skill.BulletResID, 4 );
    }

    // 실제 사용
    public override void Active()
    {
        base.Active();

        for ( int i = 0; i < GC.GetUnitNum(); ++i )
        {
            Unit ut = GC.GetUnit( i );
            if ( ut.GetTeamIndex() != Owner.GetTeamIndex() &&
                !ut.bIsDied &&
                Owner.IsInSiteRange( ut ) )
            {
                Effect effect = Singleton<EffectPool>.instance.GetEffect( Res_Skill.BulletResID, ut.gameObject, true, 0.0f, false, true );
                effect.PlayEffect( ut.transform.position );

                // Every enemy is hit within this single loop, with no delay.
                GC.Attack( Owner, ut, this );
            }
        }
    }

    // 스킬 데미지 추가
    public override bool CalcSkillDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical )
    {
        fDamage = fDamage * fSkillDamage;
        return true;
    }

    // 자동 스킬 사용 가능상태인가?
    public override bool IsUsable()
    {
        if ( false == base.IsUsable() )
            return false;

        // Set up front so that a false return reports NoTarget; a true return leaves it set as
        // well.
        Reason_CannotUse = Reason.NoTarget;

        // 타겟이 반경내라도 근접기술이 적중하기에 사용가능상태에 설정합니다.
        for ( int i = 0; i < GC.GetUnitNum(); ++i )
        {
            Unit ut = GC.GetUnit( i );
            // Dead units, allies and units outside sight range are skipped; the first remaining
            // enemy ends the scan.
            if ( ut.bIsDied || ut.TeamIndex == Owner.TeamIndex || false == Owner.IsInSiteRange( ut ) )
                continue;

            return true;
        }

        return false;
    }
    #endregion
}
