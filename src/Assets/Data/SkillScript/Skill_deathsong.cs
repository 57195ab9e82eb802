/*
 * Puts the owner's current target to sleep and makes its next hit stronger. IsUsable accepts
 * Owner.TargetUnit only if it is a living enemy in attack range. Active tags it with an effect,
 * adds it to Targets and switches the owner to another enemy. EnterUnit applies the sleep,
 * TakeDamage wakes the unit and boosts the damage, and Tick drops targets whose sleep ran out or
 * that died.
 */
using UnityEngine;

public class Skill_deathsong : Skill
{
    private float fSleepSeconds { get { return encryptedSleepSeconds.value; } set { encryptedSleepSeconds.value = value; } }
    CryptoFloat encryptedSleepSeconds = new CryptoFloat("Skill_deathsong_SleepSeconds");

    private float fAttackRate { get { return encryptedfAttackRate.value; } set { encryptedfAttackRate.value = value; } }
    CryptoFloat encryptedfAttackRate = new CryptoFloat("Skill_deathsong_AttackRate");

    /// <summary>
    /// Refreshed from Owner.TargetUnit in both IsUsable and Action, so Active uses the unit that
    /// was current when the action began.
    /// </summary>
    private Unit TargetEnemy;

    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        fSleepSeconds = rs.Param_1;
        // Param_2 is a percent, so 50 gives 0.5 extra damage.
        fAttackRate = rs.Param_2 / 100f;

        Singleton<EffectPool>.instance.ForcePrecache(1145, 1);
    }

    public override bool IsUsable()
    {
        if(!base.IsUsable())
            return false;

        // The reason is set in stages: NoTarget covers a missing, allied or dead target, and
        // FarTarget covers a failed range check.
        Reason_CannotUse = Reason.NoTarget;
        
        TargetEnemy = Owner.TargetUnit;

        if (TargetEnemy == null)
            return false;

        if (TargetEnemy.GetTeamIndex() == Owner.GetTeamIndex() || TargetEnemy.bIsDied)
            return false;

        Reason_CannotUse = Reason.FarTarget;

        return Owner.IsInAttackRange(TargetEnemy);
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        // No target test is made here; Action returns early if TargetUnit is null.
        return Utility.Math.IsInRandom(900, 1000);
    }

    public override void Action()
    {
        TargetEnemy = Owner.TargetUnit;

        if (TargetEnemy == null) return;

        Owner.transform.LookAt(TargetEnemy.transform.localPosition);

        base.Action();
    }

    public override void Active()
    {
        base.Active();

        Effect eff = Singleton<EffectPool>.instance.GetEffect(1145, TargetEnemy.gameObject, true);
        // A null effect still lets the target be added below, with no effect attached.
        if (eff != null)
        {
            eff.PlayEffect(TargetEnemy.transform.localPosition);
        }
        AddTarget(TargetEnemy, eff);

        //스킬 사용하고 targeting 재실행
        for (int i = 0; i < GC.GetUnitNum(); i++)
        {
            Unit ut2 = GC.GetUnit(i);

            // The sleeping target is excluded and sight range is used, not attack range. The first
            // match in GC order becomes the new target.
            if (ut2.GetTeamIndex() != Owner.GetTeamIndex() &&
                !ut2.bIsDied &&
                ut2.bCreature &&
                ut2 != TargetEnemy &&
                Owner.IsInSiteRange(ut2))
            {
                Owner.UnLockTarget();
                Owner.SetTarget(ut2.gameObject);
                Owner.AICtrl.ChangeState(AIController.State.ChaseAndAttackTarget);
                break;
            }
        }       
    }

    public override void EnterUnit(Unit ut)
    {
        base.EnterUnit(ut);

        float fOriginalSec = 0f;
        // If the Sleeping state is refused, the unit is dropped at once so Tick never tracks it.
        if (!ut.SetDistemperature(AIController.State.Sleeping, Time.time, fSleepSeconds, out fOriginalSec))
        {
            RemoveTarget(ut);
        }
        else
        {
            TargetElement ts = FindTarget(ut);
            // StartTime moves back by fSleepSeconds - fOriginalSec, so Tick expires the entry
            // fOriginalSec after it was added. With a sleep of 5, an original of 3 and an add at t
            // = 10, StartTime becomes 8 and expiry falls at 13.
            if (ts != null)
                ts.StartTime -= fSleepSeconds - fOriginalSec;
        }   
    }

    public override void LeaveUnit(Unit ut)
    {
        base.LeaveUnit(ut);
    }

    /// <summary>
    /// Sleep is ended immediately and damage becomes fDamage × (1 + rate): 100 at rate 0.5 gives
    /// 150. The victim is then removed, so the bonus belongs to the hit that wakes it.
    /// </summary>
    public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
    {
        Victim.EndTime_Sleep = Time.time;
        fDamage = fDamage + (fDamage * fAttackRate);
        RemoveTarget(Victim);

        return true;
    }

    protected override void Tick()
    {
        int i = 0;
        while (i < Targets.Count)
        {
            // An entry goes when the unit has died or StartTime + fSleepSeconds has passed. The
            // index stays put after a removal because the list shifted.
            if ((Targets[i].Target.bIsDied || Targets[i].StartTime + fSleepSeconds < Time.time) && RemoveTarget(Targets[i].Target))
            {
                continue;
            }
            i++;
        }
    }
}
