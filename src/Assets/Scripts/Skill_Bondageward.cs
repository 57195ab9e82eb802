/*
 * One-shot auto skill. Action activates it, stamps StartTime and sets bIsUsed so that IsUsable and
 * IsUsableAI return false afterwards. Active clears the targets and adds each living enemy in
 * sight range, then adds the owner carrying the cast effect. GetMoveSpeed gives targets a negative
 * speed rate and the owner zero. Tick adds newly sighted enemies, plays a pulse effect on
 * non-owner targets every fTickSeconds, and kills the owner once any target has been held longer
 * than fForSeconds.
 */
using UnityEngine;

public class Skill_Bondageward : Skill
{
    private CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Bondageward_Seconds");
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

    private CryptoFloat encrypted_fMoveSpeedRate = new CryptoFloat("Skill_Bondageward_Speed");
    private float fMoveSpeedRate
    {
        get
        {
            return encrypted_fMoveSpeedRate.value;
        }
        set
        {
            encrypted_fMoveSpeedRate.value = value;
        }
    }

    float fTickSeconds;
    bool bIsUsed;

    override public void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        fForSeconds = rs.Param_1;
        // Stored negative as a slow; Param_2 30 becomes -0.3.
        fMoveSpeedRate = -1.0f * rs.Param_2 / 100.0f;
        // The pulse interval is fixed at 3 seconds rather than read from the resource.
        fTickSeconds = 3.0f;
        bIsAutoSkill = true;
        Singleton<EffectPool>.instance.ForcePrecache(1101, 1);
        Singleton<EffectPool>.instance.ForcePrecache(1102, 4);
    }

    public override float GetMoveSpeed(Unit ut)
    {
        // The owner carries this skill as a target too, so it is excluded from the slow.
        if (Owner == ut)
            return 0.0f;

        return fMoveSpeedRate;
    }

    public override void Active()
    {
        base.Active();

        RemoveAllTargets();

        for (int i = 0; i < GC.GetUnitNum(); ++i)
        {
            Unit AddTargetUnit = GC.GetUnit(i);
            if (AddTargetUnit.GetTeamIndex() == Owner.GetTeamIndex() || AddTargetUnit.bIsDied)
                continue;

            if (!Owner.IsInSiteRange(AddTargetUnit)) continue;

            AddTarget(AddTargetUnit, (Effect)null);
        }

        Effect effect = Singleton<EffectPool>.instance.GetEffect(1101, Owner.gameObject, false, 0, false, true);
        effect.PlayEffect(Owner.transform.localPosition);

        // The owner is added last and holds the cast effect handle.
        AddTarget(Owner, effect);
    }

    override public bool IsUsable()
    {
        if (!bIsUsed)
            return true;

        return false;
    }

    override public bool IsUsableAI()
    {
        if (!bIsUsed)
            return true;

        return false;
    }

    override public void Action()
    {
        Active();

        StartTime = Time.time;
        bIsUsed = true;
    }

    protected override void Tick()
    {
        // A dead owner drops every target, which ends the slow on all of them.
        if (Owner.bIsDied)
        {
            RemoveAllTargets();
            return;
        }

        for (int i = 0; i < GC.GetUnitNum(); ++i)
        {
            Unit AddTargetUnit = GC.GetUnit(i);
            if (AddTargetUnit.GetTeamIndex() == Owner.GetTeamIndex() || AddTargetUnit.bIsDied)
                continue;

            if (!Owner.IsInSiteRange(AddTargetUnit)) continue;

            // This is a linear search so that a unit already held is not added twice; new units go
            // straight into Targets through the pool, and EnterUnit is then called on them.
            bool bExist = false;
            for (int j = 0; j < Targets.Count; ++j)
            {
                if (Targets[j].Target == AddTargetUnit)
                {
                    bExist = true;
                    break;
                }
            }

            if (bExist)
                continue;

            Targets.Add(Skill.TargetElementPool.Get(this, AddTargetUnit, (Effect)null, Time.time));
            EnterUnit(AddTargetUnit);
        }

        for (int i = 0; i < Targets.Count; ++i)
        {
            // TickTime advances by one interval per Tick, so a late frame is caught up one pulse
            // per frame. Dead targets do not advance.
            if ((Targets[i].TickTime + fTickSeconds <= Time.time) && (!Targets[i].Target.bIsDied))
            {
                if (Targets[i].Target != Owner)
                {
                    Effect effect = Singleton<EffectPool>.instance.GetEffect(1102, Targets[i].Target.gameObject, true, 0, false, true);
                    effect.PlayEffect(Targets[i].Target.transform.localPosition);
                }
                Targets[i].TickTime += fTickSeconds;
            }
        }

        for (int i = 0; i < Targets.Count; ++i)
        {
            // Any single target held past fForSeconds ends the ward through Owner.Died; break
            // stops after the first such target.
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                Owner.Died();
                break;
            }
        }
    }
}
