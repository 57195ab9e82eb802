/*
 * Turns up to a configured number of nearby enemy creatures onto the skill's owner, making each
 * one lock on and chase it. IsUsableAI scans every unit in GC and stores living enemy creatures
 * inside fActiveRadius in the units array. It returns true only when that array is full. Active
 * then reads those stored entries, so IsUsableAI must fill all iMaxTargetNum slots before Active
 * runs. Init must run before either, because it sets both limits and sizes the array.
 */
using Utility;
using UnityEngine;

/// <summary>
/// 스킬&버프 효과: 10m 이내에 최대5마리 탐색하여 CHASE
/// </summary>
public class Skill_Defensiveposture : Skill
{
    #region Variables

    /// <summary>
    /// Sized in Init to iMaxTargetNum; IsUsableAI writes it from index 0 and Active reads it back.
    /// </summary>
    private Unit[] units;

    // 스킬&버프 효과에 사용되는 변수들
    private CryptoFloat encrypted_fActiveRadius = new CryptoFloat( "Skill_Defensiveposture_Radius" );
    private CryptoFloat encrypted_iMaxTargetNum = new CryptoFloat( "Skill_Defensiveposture_Num" );
    private float fActiveRadius { get { return encrypted_fActiveRadius.value; } set { encrypted_fActiveRadius.value = value; } }
    /// <summary>
    /// The count is kept as a float in a CryptoFloat and truncated to int when read.
    /// </summary>
    private int iMaxTargetNum { get { return (int)encrypted_iMaxTargetNum.value; } set { encrypted_iMaxTargetNum.value = value; } }
    #endregion

    #region Methods

    // 초기 세팅
    public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
    {
        base.Init( rs, strAnim, InOwner, InGC );

        // Param_1 is scaled by 10, so a Param_1 of 1.5 gives a radius of 15 world units.
        fActiveRadius = rs.Param_1 * 10;
        iMaxTargetNum = (int)rs.Param_2;
        units = new Unit[ iMaxTargetNum ];

        // 파티클 사전 생성
        Singleton<EffectPool>.instance.ForcePrecache( 1136, 1 );
        Singleton<EffectPool>.instance.ForcePrecache( 1137, 4 );
    }

    // 사용 가능?
    public override bool IsUsableAI()
    {
        if ( false == base.IsUsableAI() )
            return false;

        bool bResult = false;

        // 탐색하여 5마리가 있으면 써볼만 하다!
        int iFindCount = 0;
        for ( int i = 0; i < GC.GetUnitNum(); ++i )
        {
            Unit unit = GC.GetUnit( i );
            if ( unit.GetTeamIndex() == Owner.GetTeamIndex() )
                continue;                   // 우리편이면 무시

            if ( false == unit.bIsDied &&
                    unit.bCreature &&
                    fActiveRadius > Vector3.Distance( Owner.transform.position, unit.transform.position ) )
            {
                units[ iFindCount++ ] = unit;
                // The scan stops as soon as the array is full, so the post-increment above never
                // writes past its end. With fewer matches the method returns false.
                if ( iFindCount >= iMaxTargetNum )
                {
                    bResult = true;
                    break;
                }
            }
        }

        return bResult;
    }

    // 실제 사용
    public override void Active()
    {
        base.Active();

        // Owner 이펙트
        Effect owner_effect = Singleton<EffectPool>.instance.GetEffect( 1136, Owner.gameObject, true, 0.0f, false, true );
        owner_effect.PlayEffect( Owner.transform.localPosition );

        // maxTarget만큼 공격 변경
        for ( int i = 0; i < iMaxTargetNum; ++i )
        {
            units[ i ].UnLockTarget();
            units[ i ].LockTarget( Owner.gameObject );
            // Units already in a skill state keep that state, but they stay locked onto the owner.
            if ( false == units[ i ].AICtrl.IsUsingSkillState() )
                units[ i ].AICtrl.ChangeState( AIController.State.ChaseAndAttackTarget );

            // 상대편 이펙트
            Effect effect = Singleton<EffectPool>.instance.GetEffect( 1137, units[ i ].gameObject, true, units[ i ].GetHeight() + 1.0f, false, true );
            effect.PlayEffect( units[ i ].transform.localPosition );
        }
    }
    #endregion
}
