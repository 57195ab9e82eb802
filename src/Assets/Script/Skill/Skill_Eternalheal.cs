/*
 * A timed damage-reduction buff for the owner. IsUsableAI fires once at least fEnemyCount living
 * enemies have the owner as their target. Active plays two effects and adds the owner as a target.
 * GetDefLevel returns fDefRate for any unit it is asked about. Tick removes each target whose
 * fForSeconds have passed.
 */
using Utility;
using UnityEngine;

/// <summary>
/// 스킬&버프 효과: 냉정 (최대 3명이 자신을 타겟으로 있을 때, 10초간 데미지 -30%)
/// </summary>
public class Skill_Eternalheal : Skill
{
    #region Variables

    // 스킬&버프 효과에 사용되는 변수들
    private CryptoFloat encrypted_fEnemyCount = new CryptoFloat( "Skill_Eternalheal_Count" );
    private CryptoFloat encrypted_fForSeconds = new CryptoFloat( "Skill_Eternalheal_For" );
    private CryptoFloat encrypted_fDefRate = new CryptoFloat( "Skill_Eternalheal_DefRate" );

    /// <summary>
    /// The count is stored as a float and truncated to int when read.
    /// </summary>
    private int fEnemyCount { get { return (int)encrypted_fEnemyCount.value; } set { encrypted_fEnemyCount.value = value; } }
    private float fForSeconds { get { return encrypted_fForSeconds.value; } set { encrypted_fForSeconds.value = value; } }
    private float fDefRate { get { return encrypted_fDefRate.value; } set { encrypted_fDefRate.value = value; } }

    #endregion

    #region Methods
    // 초기 세팅
    public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
    {
        base.Init( rs, strAnim, InOwner, InGC );

        fEnemyCount = (int)rs.Param_1;
        fForSeconds = rs.Param_2;
        // Unlike the skills that lower DEF, this keeps the sign: a Param_3 of 30 gives +0.3.
        fDefRate = rs.Param_3 / 100f;

        // 파티클
        Singleton<EffectPool>.instance.ForcePrecache( 1001, 1 );
        Singleton<EffectPool>.instance.ForcePrecache( 1002, 1 );
    }

    // 사용 가능?
    public override bool IsUsableAI()
    {
        if ( false == base.IsUsableAI() )
            return false;

        // 최대 3마리의 타겟이 되어있을때 사용
        bool bResult = false;

        int iFindCount = 0;

        // 최대 3명을 가져온다.
        for ( int i = 0; i < GC.GetUnitNum(); ++i )
        {
            Unit unit = GC.GetUnit( i );
            if ( unit.GetTeamIndex() == Owner.GetTeamIndex() )
                continue;

            if ( false == unit.bIsDied &&
                    unit.GetTargetUnit() == Owner )
            {
                iFindCount++;
                // With fEnemyCount 3, the third enemy targeting the owner ends the scan with true;
                // fewer than three leaves false.
                if ( iFindCount >= fEnemyCount )
                {
                    bResult = true;
                    break;
                }
            }
        }

        return bResult;
    }

    // 데미지에 대응하여 추가 DEF 레벨
    public override float GetDefLevel( Unit ut )
    {
        // There is no unit filter here, so the same rate is returned for whichever unit is passed
        // in.
        return fDefRate;
    }

    // 실제 사용
    public override void Active()
    {
        base.Active();

        Effect owner_effect = Singleton<EffectPool>.instance.GetEffect( 1001, Owner.gameObject, true, 0.0f, false, true );
        owner_effect.PlayEffect( Owner.transform.localPosition );

        Effect owner_effect2 = Singleton<EffectPool>.instance.GetEffect( 1002, Owner.gameObject, true, 0.0f, false, true );
        owner_effect2.PlayEffect( Owner.transform.localPosition );

        AddTarget( Owner );
    }

    // 틱이벤트
    protected override void Tick()
    {
        // 시간초 도달시 제거
        int i = 0;
        while ( i < Targets.Count )
        {
            // i advances only when nothing was removed, so after a successful RemoveTarget the
            // same index is checked again. When RemoveTarget returns false the loop moves on, so
            // it cannot stall on that entry.
            if ( Targets[ i ].StartTime + fForSeconds < Time.time && RemoveTarget( Targets[ i ].Target ) )
            {
            }
            else
                ++i;
        }
    }
    #endregion
}
