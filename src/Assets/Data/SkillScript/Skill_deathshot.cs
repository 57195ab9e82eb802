/*
 * Runs a finishing shot that can raise a minion from the kill. IsUsable and IsUsableAI store the
 * lowest-HP visible enemy creature in attack range in TargetEnemy. Action turns the owner toward
 * it, and Active fires the configured projectile or attacks directly, after adding the owner to
 * Targets. CalcSkillDamage scales the owner's damage; PostAttack revives the pre-spawned minion at
 * a killed victim's feet. Tick kills the minion once its lifetime ends and removes dead targets,
 * or removes every non-owner target when the owner dies.
 */
using UnityEngine;

public class Skill_deathshot : Skill
{
    /// <summary>
    /// Param_1 is a percent, so 250 gives a damage multiplier of 2.5.
    /// </summary>
    private float fDamageRate { get { return encryptedfDamageRate.value; } set { encryptedfDamageRate.value = value; } }
    CryptoFloat encryptedfDamageRate = new CryptoFloat("Skill_deathshot_fDamageRate");

    private float fForSeconds { get { return encrypted_fForSeconds.value; } set { encrypted_fForSeconds.value = value; } }
    CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_deathshot_For");

    /// <summary>
    /// Spawn resource index of the minion, taken from Param_2 by a truncating cast.
    /// </summary>
    private int iResIndex;
    /// <summary>
    /// One minion is created in StartSkill and reused by every kill through Revive instead of being
    /// spawned again.
    /// </summary>
    private Unit minion;
    /// <summary>
    /// Written by IsUsable or IsUsableAI and read by Action and Active; while it is null, both
    /// return without doing anything.
    /// </summary>
    private Unit TargetEnemy;

    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);
        
        fDamageRate = rs.Param_1 / 100f;
        iResIndex = (int)rs.Param_2;
        fForSeconds = rs.Param_3;

        // Only a positive BulletResID is precached, and Active uses the same test to choose
        // between a projectile and a direct GC.Attack.
        if (Res_Skill.BulletResID > 0)
        {
            Singleton<ProjectilePool>.instance.ForcePrecacheProj(Res_Skill.BulletResID, 1);
        }
        Singleton<EffectPool>.instance.ForcePrecache(1060, 1);
        Singleton<EffectPool>.instance.ForcePrecache(1067, 1);
    }

    public override bool IsUsable()
    {
        if(!base.IsUsable())
            return false;

        // The reason is set before the search, so a false return from the loop below reports
        // NoTarget.
        Reason_CannotUse = Reason.NoTarget;
        Unit ut = null;

        for (int i = 0; i < GC.GetUnitNum(); i++)
        {
            Unit ut2 = GC.GetUnit(i);

            // A candidate must be on another team, alive, a creature, visible (detected or not
            // hidden) and inside the owner's attack range.
            if (ut2.GetTeamIndex() != Owner.GetTeamIndex() &&
                !ut2.bIsDied &&
                ut2.bCreature &&
                (ut2.bIsDetected || !ut2.bIsHidden) &&
                Owner.IsInAttackRange(ut2))
            {
                if (ut == null)
                {
                    ut = ut2;
                }
                else
                {
                    // The comparison is strict, so ties keep the earlier unit in GC order: HP
                    // values 30, 20, 20 select the first unit with 20.
                    if (ut2.fHP < ut.fHP)
                    {
                        ut = ut2;
                    }
                }
            }
        }

        TargetEnemy = ut;

        if (TargetEnemy == null)
            return false;

        return true;
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        Unit ut = null;

        for (int i = 0; i < GC.GetUnitNum(); i++)
        {
            Unit ut2 = GC.GetUnit(i);

            if (ut2.GetTeamIndex() != Owner.GetTeamIndex() &&
                !ut2.bIsDied &&
                ut2.bCreature &&
                (ut2.bIsDetected || !ut2.bIsHidden) &&
                Owner.IsInAttackRange(ut2))
            {
                if (ut == null)
                {
                    ut = ut2;
                }
                else
                {
                    if (ut2.fHP < ut.fHP)
                    {
                        ut = ut2;
                    }
                }
            }
        }

        TargetEnemy = ut;

        // The random roll only happens when a target was found; without one the AI check fails
        // outright.
        if (TargetEnemy != null)
            return Utility.Math.IsInRandom(500, 1000);

        return false;
    }

    public override void Action()
    {
        if (TargetEnemy == null) return;

        Owner.transform.LookAt(TargetEnemy.transform.localPosition);

        base.Action();
    }

    public override void EnterUnit(Unit ut)
    {
        base.EnterUnit(ut);

        // The owner also passes through EnterUnit, because Active adds it, so only other units
        // (the minion) get the summon effect and the servant notification.
        if (ut == Owner) return;

        Effect tickingSpacingEff = Singleton<EffectPool>.instance.GetEffect(1060, Owner.gameObject, false);
        tickingSpacingEff.PlayEffect(ut.transform.position);

        Owner.NotifyCalledServant(ut, this);
    }

    public override void LeaveUnit(Unit ut)
    {
        base.LeaveUnit(ut);

        if (ut == Owner) return;

        // Tick may already have killed the unit, so Died is called only if it is still alive.
        if(!ut.bIsDied)
            ut.Died();

        Effect tickingSpacingEff2 = Singleton<EffectPool>.instance.GetEffect(1067, Owner.gameObject, false);
        tickingSpacingEff2.PlayEffect(ut.transform.position);

        Owner.NotifyDiedServant(ut, this);
    }

    protected override void StartSkill()
    {
        // The minion is spawned at y 10000, then killed at once with no disable delay, so it
        // exists dead and ready for BornMinion to revive.
        minion = GC.Spawn(iResIndex, Owner.GetTeamIndex(), new Vector3(0f, 10000f, 0f), Quaternion.identity, Owner);
        minion.DisableSecond = 0f;
        minion.Died();
    }

    public override void Active()
    {
        if (TargetEnemy == null) return;

        base.Active();

        // Adding the owner keeps it in Targets until PostAttack removes it after the owner's next
        // attack.
        AddTarget(Owner, null);

        if (Res_Skill.BulletResID > 0)
        {
            Projectile ActualProjectile2 = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
            ActualProjectile2.SetTargetAndPlay(TargetEnemy, Owner, Owner.transform.localPosition, GC, this);
        }
        else
        {
            GC.Attack(Owner, TargetEnemy, this);
        }
    }

    /// <summary>
    /// Only the owner's hits are scaled: 100 damage at rate 2.5 becomes 250. Other attackers pass
    /// through unchanged, and the method returns true in both cases.
    /// </summary>
    public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical)
    {
        if (Attacker == Owner)
        {
            fDamage = fDamage * fDamageRate;
        }

        return true;
    }

    public override void PostAttack(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
    {
        if (Attacker == Owner)
        {
            if(Victim.bIsDied)
                BornMinion(Victim);
            // The owner leaves Targets after every attack, lethal or not, so each cast affects one
            // attack.
            RemoveTarget(Owner);
        }
    }

    private void BornMinion(Unit NearTarget)
    {
        // If the minion from an earlier kill is still alive, all targets are cleared first, so
        // LeaveUnit kills it before it is revived.
        if (!minion.bIsDied)
        {
            RemoveAllTargets();
        }

        minion.DisableSecond = 2f;
        minion.Revive(0, null, false);
        
        Vector3 position;
        position = new Vector3();
        
        Vector3 pos = NearTarget.GetFeetPosition();
        minion.SetPosition(pos);
        
        // The minion moves to the nearest valid position within 50 of the victim's feet, raised by
        // 5. Failing that, it tries within 100 with no lift; if both fail, it stays at the feet.
        if (minion.GetNearestPositionTarget(pos, ref position, 50f))
        {
            position.y += 5f;
            minion.SetPosition(position);
        }
        else
        {
            if (minion.GetNearestPositionTarget(pos, ref position, 100f))
            {
                minion.SetPosition(position);
            }
        }
        
        // Adding the minion sets the StartTime that Tick measures its lifetime from.
        AddTarget(minion, null);        
    }

    protected override void Tick()
    {
        for (int i = 0; i < Targets.Count; i++)
        {
            // With fForSeconds 10 and a minion added at t = 50, the first Tick after t = 60 kills
            // it; the loops below then remove it.
            if (Targets[i].Target != Owner && Targets[i].StartTime + fForSeconds < Time.time)
            {
                Targets[i].Target.Died();
            }
        }

        if (Owner.bIsDied)
        {
            int j = 0;
            // RemoveTarget shrinks the list, so j advances only when nothing was removed at that
            // index.
            while (j < Targets.Count)
            {
                // The owner entry is skipped here and stays in Targets.
                if (Targets[j].Target != Owner && RemoveTarget(Targets[j].Target))
                {
                    continue;
                }
                j++;
            }
            return;
        }
        int k = 0;
        while (k < Targets.Count)
        {
            if (Targets[k].Target != Owner && Targets[k].Target.bIsDied && RemoveTarget(Targets[k].Target))
            {
                continue;
            }
            k++;
        }
    }
}
