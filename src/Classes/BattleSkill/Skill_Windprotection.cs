/*
 * Gives its owner an attack-speed rate. StartSkill adds the owner as the only target,
 * GetAttackSpeed reports the configured fraction, and Tick drops the owner once it has died.
 */
using UnityEngine;

public class Skill_Windprotection : Skill
{
    CryptoFloat encrypted_fAttackSpeedRate = new CryptoFloat("Skill_Windprotection_Speed");       // 공격 속도 증가율

    private float fAttackSpeedRate
    {
        get
        {
            return encrypted_fAttackSpeedRate.value;
        }
        set
        {
            encrypted_fAttackSpeedRate.value = value;
        }
    }
    
    #region 상속관계 함수들
    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {                
        base.Init(rs, strAnim, InOwner, InGC);

        // Percentage to fraction, e.g. Param_1 = 15 gives 0.15.
        fAttackSpeedRate = rs.Param_1/100.0f;
    }

    protected override void StartSkill()
    {
        AddTarget(Owner, null);
    }

    public override void Action()
    {
    }
    #endregion

    public override float GetAttackSpeed(Unit ut)
    {
        return fAttackSpeedRate;
    }

    /// <summary>
    /// RemoveTarget is called on every Tick while the owner stays dead, with no flag to stop
    /// repeats.
    /// </summary>
    protected override void Tick()
    {
        // 타겟이 죽으면 타겟에서 제외
        if (Owner.bIsDied == true)
            RemoveTarget(Owner);
    }
}
