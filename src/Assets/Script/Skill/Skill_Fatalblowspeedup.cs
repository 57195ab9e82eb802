using Utility;
using UnityEngine;

/// <summary>
/// 스킬&버프 효과: 치명타 발동 시, 5초간 연속 일반공격에 50% 속도 증가
/// </summary>
public class Skill_Fatalblowspeedup : Skill
{
    #region Variables

    private bool bActiveSpeed;
    /// <summary>
    /// Holds the timestamp of the last crit, despite the b prefix.
    /// </summary>
    private float bActiveTime;

    // 스킬&버프 효과에 사용되는 변수들
    private CryptoFloat encrypted_fForSeconds = new CryptoFloat( "Skill_Fatalblowspeedup_For" );
    private CryptoFloat encrypted_fAtkSpeedRate = new CryptoFloat( "Skill_Fatalblowspeedup_Speed" );
    private float fForSeconds { get { return encrypted_fForSeconds.value; } set { encrypted_fForSeconds.value = value; } }
    private float fAtkSpeedRate { get { return encrypted_fAtkSpeedRate.value; } set { encrypted_fAtkSpeedRate.value = value; } }
    #endregion

    #region Methods
    // 초기 세팅
    public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
    {
        base.Init( rs, strAnim, InOwner, InGC );

        fForSeconds = rs.Param_1;
        // Param_2 is a percent: 50 gives 0.5.
        fAtkSpeedRate = rs.Param_2 / 100f;
    }

    // 시스템 액션
    protected override void StartSkill()
    {
        AddTarget( Owner );             // 본인 시작
    }

    // 실제 사용
    public override void Action()
    {
    }

    // 공격후 실행
    public override void PostAttack( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk )
    {
        if ( IsCritical )
        {
            // Each crit restarts the window: a crit at time 10 with fForSeconds 5 keeps the bonus
            // until just after 15.
            bActiveSpeed = true;
            bActiveTime = Time.time;
        }
    }

    // 공격 스피드: return % number
    public override float GetAttackSpeed( Unit ut )
    {
        // Returns the bonus only while the window is open, and 0 otherwise.
        if ( bActiveSpeed )
            return fAtkSpeedRate;

        return 0.0f;
    }

    // 틱이벤트
    protected override void Tick()
    {
        if ( false == bActiveSpeed )
            return;

        // 시간초 도달시 제거
        if ( bActiveTime + fForSeconds < Time.time )
        {
            bActiveSpeed = false;
        }
    }
    #endregion
}
