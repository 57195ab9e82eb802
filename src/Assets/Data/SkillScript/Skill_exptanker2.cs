/*
 * Gives a timed lifesteal buff: Active plays two effects and adds the owner to Targets for
 * fForSeconds. During that time, GetAttackLevel reports fAtkRate and each owner attack heals the
 * owner by a share of the damage dealt. The AI casts more often as the owner's HP drops.
 */
using UnityEngine;

public class Skill_exptanker2 : Skill 
{
    private float fForSeconds { get { return encrypted_fForSeconds.value; } set { encrypted_fForSeconds.value = value; } }
    CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_exptanker2_Seconds");

    private float fAtkRate { get { return encrypted_fAttackRate.value; } set { encrypted_fAttackRate.value = value; } }
    CryptoFloat encrypted_fAttackRate = new CryptoFloat("Skill_exptanker2_Atk");

    private float fHealHPDamage { get { return encrypted_fHealHPDamage.value; } set { encrypted_fHealHPDamage.value = value; } }
    CryptoFloat encrypted_fHealHPDamage = new CryptoFloat("Skill_exptanker2_HP");

    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        fForSeconds = rs.Param_1;
        fAtkRate = rs.Param_2 / 100f;
        // Param_3 is a percent of dealt damage, so 20 gives 0.2.
        fHealHPDamage = rs.Param_3 / 100f;

        Singleton<EffectPool>.instance.ForcePrecache(1024, 1);
        Singleton<EffectPool>.instance.ForcePrecache(1025, 1);
        Singleton<EffectPool>.instance.ForcePrecache(1066, 1);
    }

    public override void Active()
    {
        base.Active();

        Effect eff = Singleton<EffectPool>.instance.GetEffect(1024, Owner.gameObject, true);
        eff.PlayEffect(Owner.transform.localPosition);

        Effect eff2 = Singleton<EffectPool>.instance.GetEffect(1025, Owner.gameObject, true);
        eff2.PlayEffect(Owner.transform.localPosition);

        AddTarget(Owner, null);
    }

    public override void PostAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
    {
        if (Attacker == Owner)
        {
            Effect eff = Singleton<EffectPool>.instance.GetEffect(1066, Owner.gameObject, true);
            eff.PlayEffect(Owner.transform.localPosition);

            // Uses fDamage as it arrives after the attack: 300 damage at 0.2 heals 60.
            float fMyDam = fDamage * fHealHPDamage;

            Attacker.HealHP(Attacker, fMyDam, false, this);
        }
    }

    public override float GetAttackLevel(Unit ut)
    {
        return fAtkRate;
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        // Default for HP below 0.3. HP of 0.9 or more uses 100, and 0.3 up to 0.9 uses 500, out of
        // 1000.
        int MixPercent = 800;

        float iPercentHpRate = Owner.GetHPRate();

        if (iPercentHpRate >= 0.9f)
            MixPercent = 100;
        else if (iPercentHpRate >= 0.3f)
            MixPercent = 500;

        bool bResult = Utility.Math.IsInRandom(MixPercent, 1000);
        return bResult;
    }

    protected override void Tick()
    {
        int i = 0;
        while (i < Targets.Count)
        {
            // Expired entries are removed without advancing i, because removal shifts the list.
            if (Targets[i].StartTime + fForSeconds < Time.time && RemoveTarget(Targets[i].Target))
            {
                continue;
            }
            i++;
        }
    }
}
