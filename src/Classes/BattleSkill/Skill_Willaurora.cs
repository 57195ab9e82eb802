/*
 * Gives the owner alone a flat attack-level rate: StartSkill registers the owner as the only
 * target, and GetAttackLevel reports the configured fraction.
 */
using UnityEngine;

public class Skill_Willaurora : Skill
{
    CryptoFloat encrypted_fAttackLevelRate = new CryptoFloat("Skill_Willaurora_Atk");       // 공격력 증가율

    private float fAttackLevelRate
    {
        get
        {
            return encrypted_fAttackLevelRate.value;
        }
        set
        {
            encrypted_fAttackLevelRate.value = value;
        }
    }
    
    #region 상속관계 함수들
    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        // Percentage to fraction, e.g. Param_1 = 25 gives 0.25.
        fAttackLevelRate = rs.Param_1/100.0f;
    }   

    public override void Action()
    {
    }
#endregion

    protected override void StartSkill()
    {
        AddTarget(Owner, null);
    }

    public override float GetAttackLevel(Unit ut)
    {
        // Returns the same rate for any unit passed in; ut is not checked here.
        return fAttackLevelRate;
    }
}
