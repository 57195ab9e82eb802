/*
 * Cuts the damage the owner takes in steps as its HP falls. StartSkill registers the owner.
 * TakeDamage counts how many whole fLoseHPRate slices of max HP are missing and applies
 * fDamageDecRate once per slice.
 */
using UnityEngine;

public class Skill_battlefieldruler : Skill
{
    CryptoFloat encrypted_fLoseHPRate = new CryptoFloat("Skill_battlefieldruler_HP");        // 체력 감소율
    CryptoFloat encrypted_fDamageDecRate = new CryptoFloat("Skill_battlefieldruler_DamageDecRate");  // 공격력 감소율

    private float fLoseHPRate
    {
        get
        {
            return encrypted_fLoseHPRate.value;
        }
        set
        {
            encrypted_fLoseHPRate.value = value;
        }
    }

    private float fDamageDecRate
    {
        get
        {
            return encrypted_fDamageDecRate.value;
        }
        set
        {
            encrypted_fDamageDecRate.value = value;
        }
    }

    int MulDecRate;

    #region 상속관계 함수들
    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {        
        base.Init(rs, strAnim, InOwner, InGC);

        fLoseHPRate = rs.Param_1/100.0f;
        fDamageDecRate = rs.Param_2*(-1.0f)/100.0f;
    }   

    public override void Action()
    {
    }
#endregion

    protected override void StartSkill()
    {
        AddTarget(Owner, null);
    }

    public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
    {
        double diffHP = Owner.GetMaxHP() - Owner.fHP;

        // The slice count is truncated to an int. For example, max 1000, HP 700 and Param_1 = 10
        // give 300 / 100 = 3 slices. With Param_2 = 5 (rate -0.05), a 100 hit becomes 100 + 100 *
        // -0.05 * 3 = 85.
        MulDecRate = (int)(diffHP / (Owner.GetMaxHP() * fLoseHPRate));
        
        fDamage = fDamage + fDamage * fDamageDecRate * MulDecRate;
        
        return true;
    }

}
