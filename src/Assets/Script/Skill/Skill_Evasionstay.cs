using Utility;
using UnityEngine;

/// <summary>
/// 스킬&버프 효과: 구속 (적접근 시 30% 확률로 회피)
/// </summary>
public class Skill_Evasionstay : Skill
{
    #region Variables

    // 스킬&버프 효과에 사용되는 변수들
    private CryptoFloat encrypted_iEvasionRate = new CryptoFloat( "Skill_Evasionstay_Rate" );
    /// <summary>
    /// Returned as is by GetDodgeRate for any unit asked.
    /// </summary>
    private int iEvasionRate { get { return (int)encrypted_iEvasionRate.value; } set { encrypted_iEvasionRate.value = value; } }

    #endregion

    #region Methods
    // 초기 세팅
    public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
    {
        base.Init( rs, strAnim, InOwner, InGC );

        // Param_1 is scaled by 10: Param_1 30 gives 300.
        iEvasionRate = (int)( rs.Param_1 * 10 );
    }

    // 실제 사용
    public override void Action()
    {
    }

    // 시스템 액션
    protected override void StartSkill()
    {
        // The owner is registered at start. This class has no Tick, so nothing here expires it.
        AddTarget( Owner );             // 본인 시작
    }

    // Dodge
    public override int GetDodgeRate( Unit ut )
    {
        return iEvasionRate;
    }
    #endregion
}
