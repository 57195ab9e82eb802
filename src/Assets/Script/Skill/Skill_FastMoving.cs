using Utility;
using UnityEngine;

/// <summary>
/// 스킬&버프 효과: 탄력성 지속 유지 유닛 이동속도 20% 증가
/// </summary>
public class Skill_FastMoving : Skill
{
    #region Variables

    // 스킬&버프 효과에 사용되는 변수들
    private CryptoFloat encrypted_fMoveSpeedRate = new CryptoFloat( "Skill_FastMoving_MS" );
    private float fMoveSpeedRate { get { return encrypted_fMoveSpeedRate.value; } set { encrypted_fMoveSpeedRate.value = value; } }

    #endregion

    #region Methods
    // 초기 세팅
    public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
    {
        base.Init( rs, strAnim, InOwner, InGC );

        // Both intervals are fixed at 5 seconds.
        TickInterval = 5.0f;
        TickTime_AutoAI = 5.0f;
        // Param_1 is a percent: 20 gives 0.2.
        fMoveSpeedRate = rs.Param_1 / 100f;
    }

    // 실제 사용
    public override void Action()
    {
    }

    // 시스템 액션
    protected override void StartSkill()
    {
        // The owner is registered at start. No Tick here removes it, so the speed bonus persists.
        AddTarget( Owner );             // 본인 시작
    }

    // 이동속도랑뎜: return % number
    public override float GetMoveSpeed( Unit ut )
    {
        // Returns the same rate for every unit asked.
        return fMoveSpeedRate;
    }
    #endregion
}
