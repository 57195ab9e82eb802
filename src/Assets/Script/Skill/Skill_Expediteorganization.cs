using Utility;
using UnityEngine;

/// <summary>
/// 스킬&버프 효과: (소환 몬스터가 죽을 때마다 최대카운트 0.45% 씩 쿨타임 초기화, 20% 이니셜값 재설정)
/// </summary>
public class Skill_Expediteorganization : Skill
{
    #region Variables

    /// <summary>
    /// The owner's servant death time as recorded at the last activation. The AI fires only when a
    /// newer death is recorded.
    /// </summary>
    private float fServantDiedTime;

    // 스킬&버프 효과에 사용되는 변수들
    private CryptoFloat encrypted_fDecCoolTimeRate = new CryptoFloat( "Skill_Expediteorganization_Cool" );

    private float fDecCoolTimeRate { get { return encrypted_fDecCoolTimeRate.value; } set { encrypted_fDecCoolTimeRate.value = value; } }

    #endregion

    #region Methods
    // 초기 세팅
    public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
    {
        base.Init( rs, strAnim, InOwner, InGC );

        // Param_1 is a percent: 20 gives 0.2, passed to ResetCoolTime.
        fDecCoolTimeRate = rs.Param_1 / 100f;
    }

    // 자동 스킬 AI 사용 가능상태인가?
    public override bool IsUsableAI()
    {
        if ( false == base.IsUsableAI() )
            return false;

        // A value at or below 0.01 means no servant death has been recorded yet.
        if ( Owner.fServantDiedTime <= 0.01 )
            return false;

        // 한창 호출을 하고 있는 스킬일 경우만 발동합니다.
        if ( fServantDiedTime >= Owner.fServantDiedTime )
            return false;

        return true;
    }

    // 실제 사용
    public override void Active()
    {
        base.Active();

        // Recorded first, so this activation is not triggered again for the same death.
        fServantDiedTime = Owner.fServantDiedTime;

        // Owner.CalledSkill may be null; then only the timestamp is updated.
        if ( null != Owner.CalledSkill )
            Owner.CalledSkill.ResetCoolTime( fDecCoolTimeRate );
    }
    #endregion
}
