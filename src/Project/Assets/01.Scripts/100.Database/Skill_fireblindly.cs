/*
 * Fires a burst of hits at the owner's current enemy target, one roughly every 0.1 seconds, each
 * scaled by a configured multiplier. Init reads the multiplier and hit count from the resource
 * record. IsUsable gates on a living enemy in attack range. Active arms the counter and Tick
 * spends it. Each hit goes either through a pooled projectile or a direct GC.Attack call, and
 * CalcSkillDamage is the hook that scales the damage by fAttackLevel.
 */
using UnityEngine;

public class Skill_fireblindly : Skill
{
    /// <summary>
    /// Hits still to fire in the current burst: set by Active, decremented by Tick, and cleared if
    /// the owner dies.
    /// </summary>
    int AttackCount = 0;
	/// <summary>
	/// Game time after which Tick may fire the next hit.
	/// </summary>
	float AttackTime;

    private CryptoFloat encrypted_fAttackLevel = new CryptoFloat("Skill_fireblindly_Atk");
    private float fAttackLevel
	{
		get { return encrypted_fAttackLevel.value;} 
		set {encrypted_fAttackLevel.value = value;}
	}
    private CryptoFloat encrypted_fCount = new CryptoFloat("Skill_fireblindly_Count");
    private float fCount
	{
		get { return encrypted_fCount.value;} 
		set {encrypted_fCount.value = value;}
	}
	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC ) 
	{
		base.Init( rs, strAnim, InOwner,  InGC );
        // Param_1 is a percentage, so 150 becomes a 1.5x damage multiplier.
        fAttackLevel = rs.Param_1 / 100.0f;
		// Active truncates this to an int, so 3.7 gives three hits.
		fCount = (float)rs.Param_2;
		AttackCount = 0;
        // The projectile pool is only warmed when the skill uses a projectile; an ID of zero or
        // below means hits go through GC.Attack instead.
        if (Res_Skill.BulletResID > 0)
        {
            Singleton<ProjectilePool>.instance.ForcePrecacheProj(Res_Skill.BulletResID);
        }
	}

    public override bool IsUsable()
    {
        
        if (base.IsUsable() == false)
        {
            return false;
        }
		// The reason is set before each check, so a false return reports NoTarget for a missing,
		// friendly or dead target, and FarTarget only when the range test fails.
		Reason_CannotUse = Skill.Reason.NoTarget;
		Unit TargetUnit = Owner.TargetUnit;
		if(TargetUnit == null)
		{
			return false;
		}
	    if(TargetUnit.GetTeamIndex() == Owner.GetTeamIndex() || TargetUnit.bIsDied == true)
		{
			return false;
		}
		Reason_CannotUse = Skill.Reason.FarTarget;
		return Owner.IsInAttackRange(TargetUnit);
    }

	public override bool IsUsableAI()
	{
		if (base.IsUsableAI() == false)
		{
			return false;
		}
		
		int iUsingHelthChance = 400;
		float fHpRate = Owner.TargetUnit.GetHPRate();
		// Lower target HP gives a higher chance out of 1000: below 0.3 it is certain, below 0.7 it
		// is 800, otherwise 400. For example, an HP rate of 0.5 gives an 80% roll.
		if (fHpRate < 0.3f)
		{
			iUsingHelthChance = 1000;
		}
		else if (fHpRate < 0.7f)
		{
			iUsingHelthChance = 800;
		}
		
		bool bInSkill = Utility.Math.IsInRandom(iUsingHelthChance, 1000);

        return bInSkill;
	}

	public override void Action()
	{
		if(Owner.TargetUnit == null)
		{
			return;		
		}
		if(Owner.TargetUnit.bIsDied == true)
		{
			return;
		}
        Owner.transform.LookAt(Owner.TargetUnit.transform.localPosition);
		
		
		base.Action();
	}

    public override void Active()
    {
        base.Active();
		
		// Arms the burst. The first hit fires on the first Tick after 0.1 seconds have passed.
		AttackCount = (int)fCount;
		AttackTime = Time.time + 0.1f;
    }

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical)
	{
        fDamage = fDamage * fAttackLevel;
		return true;
	}
	
    protected override void Tick()
    {
        if (Owner.bIsDied == true)
        {
            // Dropping the counter discards any remaining hits, so the burst does not resume
            // later.
            AttackCount = 0;
            return;
        }

        // With fCount 3 and Active at time t, hits fire on the first ticks after t+0.1, t+0.2 and
        // t+0.3. Gaps can be longer, because they depend on when Tick runs.
        if (AttackCount > 0 && AttackTime < Time.time)
        {
            AttackTime = Time.time + 0.1f;
            if (Owner.TargetUnit != null)
            {
                if (Res_Skill.BulletResID > 0)
                {
                    Projectile proj = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
                    proj.SetTargetAndPlay(Owner.TargetUnit, Owner, Owner.transform.localPosition, GC, this, 0);
                }
                else
                {
                    GC.Attack(Owner, Owner.TargetUnit, this);
                }
            }
			// The counter drops even when there is no target, so a hit is spent rather than
			// postponed while the target is missing.
			AttackCount--;
        }
    }
	
	

}
