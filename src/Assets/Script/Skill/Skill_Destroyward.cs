/*
 * A one-shot automatic skill that seals nearby enemies. Action calls Active, stamps StartTime and
 * sets bIsUsed; after that, IsUsable and IsUsableAI both return false. Active rebuilds the target
 * list from living enemies in the owner's sight range plus the owner itself. GetDefLevel gives
 * every unit except the owner a negative DEF level. Tick plays a seal effect on each living target
 * every three seconds and calls Owner.Died once any target has been held longer than fForSeconds;
 * if the owner is already dead, Tick only clears the targets.
 */
using Utility;
using UnityEngine;

/// <summary>
/// 스킬&버프 효과: 봉인 30초, Tick 3초, -DEF 10%
/// </summary>
public class Skill_Destroyward : Skill
{
    #region Variables

    // 스킬&버프 효과에 사용되는 변수들
    private CryptoFloat encrypted_fForSeconds = new CryptoFloat( "Skill_Destroyward_For" );
    private CryptoFloat encrypted_fDefRate = new CryptoFloat( "Skill_Destroyward_Def" );
    /// <summary>
    /// Fixed at 3 seconds in Init instead of being read from the resource data.
    /// </summary>
    private float fTickSeconds;

    private float fForSeconds { get { return encrypted_fForSeconds.value; } set { encrypted_fForSeconds.value = value; } }
    private float fDefRate { get { return encrypted_fDefRate.value; } set { encrypted_fDefRate.value = value; } }
    private bool bIsUsed;

    #endregion

    #region Methods
    // 초기 세팅
    public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
    {
        base.Init( rs, strAnim, InOwner, InGC );

        fForSeconds = rs.Param_1;
        // The sign is flipped so the value lowers DEF: a Param_2 of 10 gives -0.1.
        fDefRate = -1.0f * rs.Param_2 / 100f;
        fTickSeconds = 3.0f;
        bIsAutoSkill = true;                // 자동 스킬 등록

        // 파티클 사전 생성
        Singleton<EffectPool>.instance.ForcePrecache( 1105, 1 );
        Singleton<EffectPool>.instance.ForcePrecache( 1106, 4 );
    }

    // 데미지에 대응하여 추가 DEF 레벨
    public override float GetDefLevel( Unit ut )
    {
        // 본인 제외
        if ( Owner == ut )
            return 0.0f;

        return fDefRate;
    }

    // 실제 사용
    public override void Active()
    {
        base.Active();

        // 타인들 세팅
        RemoveAllTargets();
        // The target list was cleared just above, so each activation starts from an empty list.
        for ( int i = 0; i < GC.GetUnitNum(); ++i )
        {
            Unit unit = GC.GetUnit( i );
            if ( unit.GetTeamIndex() == Owner.GetTeamIndex() )      // 우리편이면 무시
                continue;

            if ( false == unit.bIsDied && Owner.IsInSiteRange( unit ) )
                AddTarget( unit );
        }

        Effect effect = Singleton<EffectPool>.instance.GetEffect( 1105, Owner.gameObject, false, 0.0f, false, true );
        effect.PlayEffect( Owner.transform.localPosition );
        // Only the owner's entry carries the effect object; enemies are added without one.
        AddTarget( Owner, effect );
    }

    // 자동 스킬 사용 가능상태인가?
    public override bool IsUsable()
    {
        return !bIsUsed;
    }

    // 자동 스킬 AI 사용 가능상태인가?
    public override bool IsUsableAI()
    {
        return !bIsUsed;
    }

    // 자동 스킬 액션
    public override void Action()
    {
        Active();
        StartTime = Time.time;
        bIsUsed = true;
    }

    // 봉인
    protected override void Tick()
    {
        if ( Owner.bIsDied )
        {
            RemoveAllTargets();
            return;
        }
        
        for ( int i = 0; i < Targets.Count; ++i )
        {
            // 시간짼 틱 이벤트
            if ( Targets[ i ].TickTime + fTickSeconds <= Time.time )
            {
                if ( !Targets[ i ].Target.bIsDied )
                {
                    // 봉인파트
                    Effect effect = Singleton<EffectPool>.instance.GetEffect( 1106, Targets[ i ].Target.gameObject, true, 0.0f, false, true );
                    effect.PlayEffect( Targets[ i ].Target.transform.localPosition );

                    // Advancing by the interval, not to the current time, keeps ticks on a
                    // 3-second grid from the start. Dead targets are skipped and their TickTime
                    // stops advancing.
                    Targets[ i ].TickTime += fTickSeconds;
                }
            }
        }

        // 30초 지나면 몬스터 본인 소멸
        for ( int i = 0; i < Targets.Count; ++i )
        {
            if( Targets[i].StartTime + fForSeconds < Time.time )
            {
                Owner.Died();
                // Break so Died is called at most once per Tick.
                break;
            }
        }
    }
    #endregion
}
