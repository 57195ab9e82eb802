/*
 * Drains souls from enemies killed during the skill. Active tracks every living enemy creature in
 * sight range. When a tracked victim takes lethal damage, PostTakeDamage removes it, sends a
 * projectile from above the victim to the owner, and heals the owner after fDrainTime seconds.
 * Tick drops targets that expired or died, or all of them if the owner is dead.
 */
using UnityEngine;
using System.Collections;

public class Skill_exptanker5 : Skill 
{
    private float fForSeconds { get { return encrypted_fForSeconds.value; } set { encrypted_fForSeconds.value = value; } }
    CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_exptanker5_For");

    private float fTakeHpRate { get { return encrypted_fTakeHpRate.value; } set { encrypted_fTakeHpRate.value = value; } }
    CryptoFloat encrypted_fTakeHpRate = new CryptoFloat("Skill_exptanker5_Heal");

    private Vector3 SoulSpawnPos;
    /// <summary>
    /// Fixed at 1 in Init; used both as the projectile's extra argument and as the coroutine delay
    /// in seconds.
    /// </summary>
    private int fDrainTime;
    
    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);
        
        fForSeconds = rs.Param_1;
        // Param_2 is a percent of the owner's max HP, so 10 gives 0.1.
        fTakeHpRate = rs.Param_2 / 100f;

        fDrainTime = 1;

        if (Res_Skill.BulletResID > 0)
        {
            Singleton<ProjectilePool>.instance.ForcePrecacheProj(Res_Skill.BulletResID, 1);
        }
    }

    public override void Active()
    {
        // base.Active is not called here; the cast only registers the enemies in sight range.
        for (int i = 0; i < GC.GetUnitNum(); i++)
        {
            Unit ut2 = GC.GetUnit(i);

            if (ut2.GetTeamIndex() != Owner.GetTeamIndex() &&
                !ut2.bIsDied &&
                ut2.bCreature &&
                Owner.IsInSiteRange(ut2))
            {
                AddTarget(ut2, null);
            }
        }
    }

    /// <summary>
    /// The override is empty, so the base StartSkill does nothing for this skill.
    /// </summary>
    protected override void StartSkill()
    { }

    public override void PostTakeDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
    {
        if (Victim.bIsDied)
        {
            RemoveTarget(Victim);
            SoulSpawnPos = Victim.transform.position;
            // The soul starts at the victim's height: a victim at y 0 with height 2 gives y 2.
            SoulSpawnPos.y += (Victim.GetHeight());

            Projectile ActualProjectile2 = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
            ActualProjectile2.SetTargetAndPlay(Owner, Victim, SoulSpawnPos, GC, this, fDrainTime, true);

            // StartCoroutine needs an active GameObject; when it is inactive, the projectile still
            // flies but no heal happens.
            if (gameObject.activeSelf)
                StartCoroutine(DelayHeal(Owner));
        }
    }

    IEnumerator DelayHeal(Unit Target)
    {
        yield return new WaitForSeconds(fDrainTime);

        // The owner is checked again because it may have been destroyed during the wait.
        if(Target != null)
        {
            Effect TickEff = Singleton<EffectPool>.instance.GetEffect(1066, Target.gameObject, true);
            TickEff.PlayEffect(Target.transform.localPosition);

            Target.HealHP(Target, Target.GetMaxHP() * fTakeHpRate, false, this);
        }
    }

    protected override void Tick()
    {
        if (Owner.bIsDied)
        {
            RemoveAllTargets();
            return;
        }
        int i = 0;
        while (i < Targets.Count)
        {
            // Entries go when StartTime + fForSeconds has passed or the unit died, and i stays put
            // after a removal.
            if ((Targets[i].StartTime + fForSeconds < Time.time || Targets[i].Target.bIsDied) && RemoveTarget(Targets[i].Target))
            {
                continue;
            }
            i++;
        }
    }
}
