/*
 * A timed move-speed buff for the owner's team. IsUsableAI counts living teammates in the owner's
 * sight range and turns that count into a random chance. Active plays an owner effect, then adds
 * each of those teammates as a target with its own effect. GetMoveSpeed returns fMoveSpeedRate for
 * any unit. Tick removes each target once its StartTime plus fForSeconds is in the past.
 */
using Utility;
using UnityEngine;

/// <summary>
/// 스킬&버프 효과: 파티원에게 지속 5초 이동속도 30% 증가 시키며 5초 지속
/// </summary>
public class Skill_Fastmovingall : Skill
{
    #region Variables

    // 스킬&버프 효과에 사용되는 변수들
    private CryptoFloat encrypted_fForSeconds = new CryptoFloat( "Skill_Fastmovingall_For" );
    private CryptoFloat encrypted_fMoveSpeedRate = new CryptoFloat( "Skill_Fastmovingall_Move" );
    private float fForSeconds { get { return encrypted_fForSeconds.value; } set { encrypted_fForSeconds.value = value; } }
    private float fMoveSpeedRate { get { return encrypted_fMoveSpeedRate.value; } set { encrypted_fMoveSpeedRate.value = value; } }

    #endregion

    #region Methods
    // 초기 세팅
    public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
    {
        base.Init( rs, strAnim, InOwner, InGC );

        fForSeconds = rs.Param_1;
        // A Param_2 of 30 gives 0.3.
        fMoveSpeedRate = rs.Param_2 / 100f;

        // 파티클
        Singleton<EffectPool>.instance.ForcePrecache( 1085, 1 );
        // Four copies of the per-ally effect are pooled; the owner effect needs only one.
        Singleton<EffectPool>.instance.ForcePrecache( 1086, 4 );
    }

    // 사용 가능?
    public override bool IsUsableAI()
    {
        if ( false == base.IsUsableAI() )
            return false;

        // 동료가 많을수록 발동률이 높습니다. (기본 20%) , 2명 이상 (60), 4명 이상 (80)
        int iFriends = 0;

        for ( int i = 0; i < GC.GetUnitNum(); ++i )
        {
            Unit unit = GC.GetUnit( i );
            // Unlike the enemy-targeting skills, this keeps same-team units and skips all others.
            if ( unit.GetTeamIndex() != Owner.GetTeamIndex() )
                continue;

            if ( false == unit.bIsDied &&
                    Owner.IsInSiteRange( unit ) )
            {
                iFriends++;
            }
        }

        // The rate starts at 200 instead of 0, so with zero or one teammate in range the chance is
        // still 200 out of 1000. Two or three teammates give 600, and more than three give 800.
        int iRandomRate = 200;

        if ( iFriends > 3 )
            iRandomRate = 800;
        else if ( iFriends > 1 )
            iRandomRate = 600;

        bool bResult = Math.IsInRandom( iRandomRate, 1000 );

        return bResult;
    }

    // 이동속도랑뎜: return % number
    public override float GetMoveSpeed( Unit ut )
    {
        return fMoveSpeedRate;
    }

    // 실제 사용
    public override void Active()
    {
        base.Active();

        Effect owner_effect = Singleton<EffectPool>.instance.GetEffect( 1085, Owner.gameObject, true, 0.0f, false, true );
        owner_effect.PlayEffect( Owner.transform.localPosition );

        for ( int i = 0; i < GC.GetUnitNum(); ++i )
        {
            Unit unit = GC.GetUnit( i );
            if ( unit.GetTeamIndex() != Owner.GetTeamIndex() )
                continue;

            if ( false == unit.bIsDied &&
                    Owner.IsInSiteRange( unit ) )
            {
                Effect effect = Singleton<EffectPool>.instance.GetEffect( 1086, unit.gameObject, true, 0.0f, false, true );
                effect.PlayEffect( unit.transform.localPosition );

                // The effect is passed with the target, so each ally's entry carries its own
                // effect.
                AddTarget( unit, effect );
            }
        }
    }

    // 틱이벤트
    protected override void Tick()
    {
        // 시간초 도달시 제거
        int i = 0;
        while ( i < Targets.Count )
        {
            // After a successful removal the same index is checked again; otherwise i moves on.
            if ( Targets[ i ].StartTime + fForSeconds < Time.time && RemoveTarget( Targets[ i ].Target ) )
            {
            }
            else
                ++i;
        }
    }
    #endregion
}
