/*
 * Strips active buffs from enemies near the owner. IsUsableAI counts Buff-type entries on living
 * enemies in sight range and turns that count into a rate out of 1000 for Math.IsInRandom. Active
 * walks the same enemies and tells each of their Buff-type skills to remove the unit from its
 * targets.
 */
using Utility;
using UnityEngine;

/// <summary>
/// 스킬&버프 효과: 최대 5명까지 기술 유지시간을 초기화시킨다
/// </summary>
public class Skill_Enemydisarm : Skill
{
    #region Methods
    // 초기 세팅
    public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
    {
        base.Init( rs, strAnim, InOwner, InGC );
    }

    // 사용 가능?
    public override bool IsUsableAI()
    {
        if ( false == base.IsUsableAI() )
            return false;

        // 버프가 있는 유닛수가 높을수록 사용할 확률이 높습니다.
        int iBuffUnit = 0;

        for ( int i = 0; i < GC.GetUnitNum(); ++i )
        {
            Unit unit = GC.GetUnit( i );
            if ( unit.GetTeamIndex() == Owner.GetTeamIndex() )      // 우리편이면 무시
                continue;

            if ( false == unit.bIsDied && Owner.IsInSiteRange( unit ) )
            {
                // This counts entries, not units: one enemy carrying two Buff-type skills adds 2.
                for ( int j = 0; j < unit.Buffer.Count; ++j )
                {
                    if ( unit.Buffer[ j ].Res_Skill.BuffType == ResSkill.eBuffType.Buff )
                        iBuffUnit++;
                }
            }
        }

        int iRandomRate = 0;

        // A count above 5 gives 800, 4 or 5 gives 600, 1 to 3 gives 300, and 0 leaves the rate at
        // 0.
        if ( iBuffUnit > 5 )
            iRandomRate = 800;
        else if ( iBuffUnit > 3 )
            iRandomRate = 600;
        else if ( iBuffUnit > 0 )
            iRandomRate = 300;

        bool bResult = Math.IsInRandom( iRandomRate, 1000 );

        return bResult;
    }

    // 실제 사용
    public override void Active()
    {
        base.Active();

        for ( int i = 0; i < GC.GetUnitNum(); ++i )
        {
            Unit unit = GC.GetUnit( i );
            if ( unit.GetTeamIndex() == Owner.GetTeamIndex() )      // 우리편이면 무시
                continue;

            if ( false == unit.bIsDied && Owner.IsInSiteRange( unit ) )
            {
                for ( int j = 0; j < unit.Buffer.Count; ++j )
                {
                    // RemoveTarget is called on the buff skill itself, which detaches this unit
                    // from that skill.
                    if ( unit.Buffer[ j ].Res_Skill.BuffType == ResSkill.eBuffType.Buff )
                        unit.Buffer[ j ].RemoveTarget( unit );
                }
            }
        }
    }
    #endregion
}
