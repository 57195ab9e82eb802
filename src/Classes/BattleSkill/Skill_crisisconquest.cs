/*
 * Softens critical hits on its owner: StartSkill registers the owner, and TakeDamage scales only
 * critical damage by a negative rate.
 */
using UnityEngine;

public class Skill_crisisconquest : Skill
{
    CryptoFloat encrypted_fDecCriRate = new CryptoFloat("Skill_crisisconquest_DecCriRate");    // 치명타 감소율

    private float fDecCriRate
    {
        get
        {
            return encrypted_fDecCriRate.value;
        }
        set
        {
            encrypted_fDecCriRate.value = value;
        }
    }

    #region 상속관계 함수들
    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {        
        base.Init(rs, strAnim, InOwner, InGC);

        // Param_1 = 30 gives -0.3, so a critical 100 becomes 70.
        fDecCriRate = rs.Param_1*(-1.0f)/100.0f;
    }
        
    protected override void StartSkill()
    {
        AddTarget(Owner, null);
    }

    public override void Action()
    {
    }

    public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
    {
        // Non-critical damage passes through unchanged, and true is returned either way.
        if ( IsCritical)
            fDamage = fDamage + fDamage * fDecCriRate;

        return true;
    }
    #endregion

}
