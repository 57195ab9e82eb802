/*
 * Boss curse that deals repeated damage scaled to max HP. Active plays a cast effect and adds
 * every living enemy as a target, with no range check. Every fTickSeconds, Tick deals fDecHPRate
 * of each living target's max HP through TakeDamage and then removes dead targets. CalcSkillDamage
 * yields the same max-HP share. Tick does nothing while the owner is dead.
 */
using UnityEngine;
using System;

public class Skill_Bosscurse : Skill
{
    private CryptoFloat encrypted_fTickSeconds = new CryptoFloat("Skill_Bosscurse_Tick");
    private float fTickSeconds
    {
        get
        {
            return encrypted_fTickSeconds.value;
        }
        set
        {
            encrypted_fTickSeconds.value = value;
        }
    }

    private CryptoFloat encrypted_fDecHPRate = new CryptoFloat("Skill_Bosscurse_HP");
    private float fDecHPRate
    {
        get
        {
            return encrypted_fDecHPRate.value;
        }
        set
        {
            encrypted_fDecHPRate.value = value;
        }
    }

    private bool bActiveSpeed = false;

    override public void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        fTickSeconds = rs.Param_1;
        fDecHPRate = rs.Param_2 / 100.0f;
        Singleton<EffectPool>.instance.ForcePrecache(1135, 1);
    }

    protected override void StartSkill()
    {
        StartTime = Time.time;
    }

    override public bool IsUsableAI()
    {
        // The AI does not recast while any cursed target remains, and targets leave only by dying.
        if (Targets.Count > 0)
            return false;

        if (!IsUsableAI_CheckExistEnemy())
            return false;

        return true;
    }

    override public void Active()
    {
        base.Active();


        Effect effect = Singleton<EffectPool>.instance.GetEffect(1135, Owner.gameObject, true, 0, false, true);
        effect.PlayEffect(Owner.transform.localPosition);

        for (int i = 0; i < GC.GetUnitNum(); ++i)
        {
            Unit AddTargetUnit = GC.GetUnit(i);
            if (AddTargetUnit.GetTeamIndex() == Owner.GetTeamIndex() || AddTargetUnit.bIsDied)
                continue;

            AddTarget(AddTargetUnit, (Effect)null);
        }
    }

    override public bool CalcSkillDamage(Unit Attacker, Unit Victim,
                                ref float fDamage, ref bool IsCritical)
    {
        // For example, max HP 5000 at fDecHPRate 0.02 gives 100.
        fDamage = (float)(Victim.GetMaxHP() * fDecHPRate);
        return true;
    }

    protected override void Tick()
    {
        if (Owner.bIsDied) return;

        for (int i = 0; i < Targets.Count; ++i)
        {
            // Dead targets are skipped here and removed by the loop below.
            if (Targets[i].Target.bIsDied) continue;
            if ((Targets[i].TickTime + fTickSeconds <= Time.time))
            {
                float fDamage = (float)Targets[i].Target.GetMaxHP() * fDecHPRate;
                bool bCritical = false;
                // Each tick is always applied as a non-critical hit.
                Targets[i].Target.TakeDamage(Owner, ref fDamage, ref bCritical, this, false);
                Targets[i].TickTime += fTickSeconds;
            }
        }

        int index = 0;
        // The index advances only when nothing was removed, so the same slot is checked again
        // after a successful RemoveTarget.
        while (index < Targets.Count)
        {
            if ((Targets[index].Target.bIsDied) &&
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
