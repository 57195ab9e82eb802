/*
 * Timed lifesteal buff. Active plays two effects on the owner and adds the owner as a target.
 * PostAttack heals the owner by a share of the damage it deals. Tick drops targets once
 * fForSeconds have passed since they were added. IsUsableAI picks a use chance from the owner's HP
 * rate. Init precaches all three effect ids that the skill plays.
 */
using UnityEngine;
using System;

public class Skill_Bloodsuck : Skill
{
    private CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Bloodsuck_Seconds");
    private float fForSeconds
    {
        get
        {
            return encrypted_fForSeconds.value;
        }
        set
        {
            encrypted_fForSeconds.value = value;
        }
    }

    private CryptoFloat encrypted_fHealHPDamage = new CryptoFloat("Skill_Bloodsuck_HP");
    private float fHealHPDamage
    {
        get
        {
            return encrypted_fHealHPDamage.value;
        }
        set
        {
            encrypted_fHealHPDamage.value = value;
        }
    }

    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        fForSeconds = rs.Param_1;
        // Param_2 is a percentage; 25 becomes 0.25 of dealt damage.
        fHealHPDamage = rs.Param_2 / 100.0f;

        Singleton<EffectPool>.instance.ForcePrecache(1024, 1);
        Singleton<EffectPool>.instance.ForcePrecache(1025, 1);
        Singleton<EffectPool>.instance.ForcePrecache(1066, 2);
    }

    override public void Active()
    {
        base.Active();

        Effect effect = Singleton<EffectPool>.instance.GetEffect(1024, Owner.gameObject, true, 0, false, true);
        effect.PlayEffect(Owner.transform.localPosition);

        Effect effect1 = Singleton<EffectPool>.instance.GetEffect(1025, Owner.gameObject, true, 0, false, true);
        effect1.PlayEffect(Owner.transform.localPosition);

        AddTarget(Owner, null);
    }

    override public void PostAttack(Unit Attacker, Unit Victim,
                           ref float fDamage, ref bool IsCritical, Skill sk)
    {
        // Only hits dealt by the owner heal; hits in which the owner is the victim are ignored.
        if (Attacker == Owner)
        {
            Effect effect = Singleton<EffectPool>.instance.GetEffect(1066, Owner.gameObject, true, 0, false, true);
            effect.PlayEffect(Owner.transform.localPosition);

            // For example, 200 damage at fHealHPDamage 0.25 heals 50.
            float heal = fDamage * fHealHPDamage;
            Attacker.HealHP(Attacker, heal, false, this);
        }
    }

    override public bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        // Chance out of 1000: 10% at 90% HP or more, 50% from 30% up to 90%, and 80% below 30%.
        int fProbability = 800;
        float fHPRate = Owner.GetHPRate();
        if (fHPRate >= 0.9f)
        {
            fProbability = 100;
        }
        else if (fHPRate >= 0.3f)
        {
            fProbability = 500;
        }

        bool bUse = Utility.Math.IsInRandom(fProbability, 1000);
        return bUse;
    }

    protected override void Tick()
    {
        int index = 0;
        // The index advances only when the entry was not removed, so after a successful
        // RemoveTarget the same index is examined again.
        while (index < Targets.Count)
        {
            if ((Targets[index].StartTime + fForSeconds < Time.time) &&
                (RemoveTarget(Targets[index].Target)))
            {
            }
            else
            {
                ++index;
            }
        }
    }
}
