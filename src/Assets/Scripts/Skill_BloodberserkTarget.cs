/*
 * Passive skill that raises the owner's attack speed in whole steps according to the HP missing
 * from the owner's current target, not from the owner. StartSkill registers the owner as the
 * skill's target. GetAttackSpeed reads the target each call and returns 0 when there is none.
 */
using UnityEngine;

public class Skill_BloodberserkTarget : Skill
{
    private CryptoFloat encrypted_fLoseHPRate = new CryptoFloat("Skill_BloodberserkTarget_HP");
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

    private CryptoFloat encrypted_fAttackSpeedRate = new CryptoFloat("Skill_BloodberserkTarget_Speed");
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

    int MulSpeed = 0;

    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        fLoseHPRate = rs.Param_1 / 100.0f;
        fAttackSpeedRate = rs.Param_2 / 100.0f;
    }

    override public void Action()
    {

    }

    protected override void StartSkill()
    {
        AddTarget(Owner, null);
    }

    override public float GetAttackSpeed(Unit ut)
    {
        double hp_loss;

        // Reset on every call so that having no target yields a zero bonus instead of the last
        // computed step count.
        MulSpeed = 0;
        Unit Target = Owner.GetTargetUnit();
        if(Target != null)
        {
            hp_loss = Target.GetMaxHP() - Target.fHP;
            // With target max HP 2000, fLoseHPRate 0.2 and 900 HP missing, 900 / 400 truncates to
            // 2 steps.
            MulSpeed = (int)(hp_loss / (Target.GetMaxHP() * fLoseHPRate));
        }

        return fAttackSpeedRate * MulSpeed;
    }

}
