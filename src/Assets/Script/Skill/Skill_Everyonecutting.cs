/*
 * A delayed area strike on every living enemy in the owner's sight range. When a bullet resource
 * is set, Active launches a rain of six projectiles as a visual. It then starts DelayAttack, which
 * waits fDelayTime seconds and calls GC.Attack on each enemy still alive and in range.
 * CalcSkillDamage scales that damage by fSkillDamage. IsUsable requires at least one such enemy,
 * and IsUsableAI turns the enemy count into a random chance.
 */
using Utility;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 스킬&버프 효과: 적은 모두 45%의 피해를 입는다
/// </summary>
public class Skill_Everyonecutting : Skill
{
    #region Variables

    // 스킬&버프 효과에 사용되는 변수들
    private CryptoFloat encrypted_fSkillDamage = new CryptoFloat( "Skill_Everyonecutting_Damage" );
    private CryptoFloat encrypted_fDelayTime = new CryptoFloat( "Skill_Everyonecutting_Delay" );

    private float fSkillDamage { get { return encrypted_fSkillDamage.value; } set { encrypted_fSkillDamage.value = value; } }
    private float fDelayTime { get { return encrypted_fDelayTime.value; } set { encrypted_fDelayTime.value = value; } }

    #endregion

    #region Methods
    // 초기 세팅
    public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
    {
        base.Init( rs, strAnim, InOwner, InGC );

        // Converts percent to a fraction: a Param_1 of 45 gives 0.45.
        fSkillDamage = rs.Param_1 / 100f;
        // Used as is, in seconds, by WaitForSeconds.
        fDelayTime = rs.Param_2;

        // 파티클
        if ( Res_Skill.BulletResID > 0 )
        {
            // Six projectiles are pooled to match the count passed to PlayRain in Active.
            Singleton<ProjectilePool>.instance.ForcePrecacheProj( rs.BulletResID, 6 );
            Singleton<ProjectilePool>.instance.PrecachRainMaker( 1 );
        }
    }

    // 실제 사용
    public override void Active()
    {
        base.Active();

        if ( Res_Skill.BulletResID > 0 )
        {
            ProjRainMaker projRainManager = Singleton<ProjectilePool>.instance.GetRainMaker( );
            projRainManager.PlayRain( GC, Owner, Res_Skill.BulletResID, 6, 200f, 0.1f);
        }

        // Unity cannot start a coroutine on an inactive GameObject. When inactive, only the rain
        // plays and no damage is dealt.
        if (gameObject.activeSelf)
            StartCoroutine( DelayAttack( fDelayTime ) );
    }

    // 딜레이후 동시에 히트
    private IEnumerator DelayAttack( float t )
    {
        yield return new WaitForSeconds( t );               // delay time

        Unit ut;
        // Targets are chosen after the delay, so enemies that died or left range in the meantime
        // are skipped, and new arrivals in range are hit.
        for ( int i = 0; i < GC.GetUnitNum(); ++i )
        {
            ut = GC.GetUnit( i );

            if ( ut.GetTeamIndex() != Owner.GetTeamIndex() &&
                !ut.bIsDied &&
                Owner.IsInSiteRange( ut ) )
            {
                GC.Attack( Owner, ut, this );
            }
        }
    }

    // 스킬 데미지 추가
    public override bool CalcSkillDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical )
    {
        // A base 200 becomes 90 at 0.45.
        fDamage = fDamage * fSkillDamage;
        return true;
    }

    // 자동 스킬 사용 가능상태인가?
    public override bool IsUsable()
    {
        if ( false == base.IsUsable() )
            return false;

        // Set before the scan so that a false return reports NoTarget; it stays set even when true
        // is returned.
        Reason_CannotUse = Reason.NoTarget;

        // 타겟이 반경내라도 근접기술이 적중하기에 사용가능상태에 설정합니다.
        for ( int i = 0; i < GC.GetUnitNum(); ++i )
        {
            Unit ut = GC.GetUnit( i );
            if ( ut.bIsDied || ut.TeamIndex == Owner.TeamIndex || false == Owner.IsInSiteRange( ut ) )
                continue;

            return true;
        }

        return false;
    }

    // 자동 스킬 AI 사용 가능상태인가?
    public override bool IsUsableAI()
    {
        if ( false == base.IsUsableAI() )
            return false;

        // 반경내 타겟이 많을수록 발동률이 높습니다. 1명 (20), 2명 이상 (60), 4명 이상 (80)
        int iEnemyCount = 0;

        for ( int i = 0; i < GC.GetUnitNum(); ++i )
        {
            Unit ut = GC.GetUnit( i );
            if ( ut.GetTeamIndex() == Owner.GetTeamIndex() ||
                    false == Owner.IsInSiteRange( ut ) ||
                    ut.bIsDied )
                continue;

            iEnemyCount++;
        }

        int iRandomRate = 0;

        // With no enemies in range, the rate stays at 0.
        if ( iEnemyCount > 3 )
            iRandomRate = 800;
        else if ( iEnemyCount > 1 )
            iRandomRate = 600;
        else if ( iEnemyCount > 0 )
            iRandomRate = 200;

        bool bResult = Math.IsInRandom( iRandomRate, 1000 );

        return bResult;
    }
    #endregion
}
