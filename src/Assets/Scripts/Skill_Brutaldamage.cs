/*
 * Passive execution bonus. StartSkill registers the owner, and PreAttack raises damage by
 * fDamageRate whenever the victim's HP fraction is below fHPRate.
 */
using UnityEngine;

public class Skill_Brutaldamage : Skill
{
    private CryptoFloat encrypted_fHPRate = new CryptoFloat("Skill_Brutaldamage_HP");
    private float fHPRate
    {
        get
        {
            return encrypted_fHPRate.value;
        }
        set
        {
            encrypted_fHPRate.value = value;
        }
    }

    private CryptoFloat encrypted_fDamageRate = new CryptoFloat("Skill_Brutaldamage_Damage");
    private float fDamageRate
    {
        get
        {
            return encrypted_fDamageRate.value;
        }
        set
        {
            encrypted_fDamageRate.value = value;
        }
    }

    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        fHPRate = rs.Param_1 / 100.0f;
        fDamageRate = rs.Param_2 / 100.0f;
    }

    override public void Action()
    {

    }

    protected override void StartSkill()
    {
        AddTarget(Owner, null);
    }

    override public void PreAttack(Unit Attacker, Unit Victim,
                          ref float fDamage, ref bool IsCritical, Skill sk)
    {
        // With a victim at 200 of 1000 HP (0.2) and fHPRate 0.3, damage 100 at fDamageRate 0.5
        // becomes 150.
        if ((Victim.fHP / Victim.GetMaxHP()) < fHPRate)
        {
            fDamage += fDamage * fDamageRate;
        }
    }
}
