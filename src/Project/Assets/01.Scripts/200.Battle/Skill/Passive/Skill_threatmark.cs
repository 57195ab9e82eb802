/*
 * Hits the owner's current enemy target through a pooled projectile or a direct GC.Attack call,
 * with damage scaled by fAttackLevel. Each time CalcSkillDamage runs, it also plays an effect on
 * the victim and adds the victim as a target. While a unit is targeted, TakeDamage turns any
 * non-critical hit from another source into a critical one. TargetEnemy is captured in IsUsable
 * and again in Action, and Active fires at it. Tick removes marks after fForSeconds.
 */
using UnityEngine;

public class Skill_threatmark : Skill
{

    private CryptoFloat encrypted_fAttackLevel = new CryptoFloat("Skill_threatmark_Atk");
    float fAttackLevel
    {
        get { return encrypted_fAttackLevel.value; }
        set { encrypted_fAttackLevel.value = value; }
    }
    private CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_threatmark_For");
    float fForSeconds
    {
        get { return encrypted_fForSeconds.value; }
        set { encrypted_fForSeconds.value = value; }
    }
    /// <summary>
    /// Set by IsUsable and refreshed by Action. Active fires at whatever it holds at that moment.
    /// </summary>
    Unit TargetEnemy;
    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        // Param_1 is a percentage, so 120 gives a 1.2x multiplier.
        fAttackLevel = rs.Param_1 / 100.0f;
		fForSeconds = rs.Param_2;
        if (Res_Skill.BulletResID > 0)
        {
            Singleton<ProjectilePool>.instance.ForcePrecacheProj(Res_Skill.BulletResID);
        }
		Singleton<EffectPool>.instance.ForcePrecache(1153);
    }
    public override bool IsUsable()
    {
        
        if (base.IsUsable() == false)
        {
            return false;
        }
		Reason_CannotUse = Skill.Reason.NoTarget;
		TargetEnemy = Owner.TargetUnit;
		if(TargetEnemy == null)
		{
			return false;
		}
	    if(TargetEnemy.GetTeamIndex() == Owner.GetTeamIndex())
		{
			return false;
		}
		// The reason becomes FarTarget only after the team check passes, so failing the range test
		// reports distance.
		Reason_CannotUse = Skill.Reason.FarTarget;
		return Owner.IsInAttackRange(TargetEnemy);
		
    }
	public override bool IsUsableAI()
	{
		if (base.IsUsableAI() == false)
		{
			return false;
		}
		
		int iUsingHelthChance = 400;
		// Chance out of 1000: below 0.3 HP it is certain, below 0.7 it is 800, otherwise 400.
		float fHpRate = Owner.TargetUnit.GetHPRate();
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
		// The target is re-read so that Active uses the unit current at action time rather than
		// the one from the usability check.
		TargetEnemy = Owner.TargetUnit;
		if(TargetEnemy == null)
		{
			return;
		}
        Owner.transform.LookAt(TargetEnemy.transform.localPosition);
		
		base.Action();
	}

    public override void Active()
    {
        base.Active();
		
        if (Res_Skill.BulletResID > 0)
        {
            Projectile proj = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
            proj.SetTargetAndPlay(TargetEnemy, Owner, Owner.transform.localPosition, GC, this, 0);
        }
        else
        {
            GC.Attack(Owner, TargetEnemy, this);
        }
    }
	

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical)
	{
        fDamage = fDamage * fAttackLevel;
		
		// Each damage calculation plays the effect again and calls AddTarget again, so every hit
		// on the same victim passes through AddTarget.
		Effect eff = Singleton<EffectPool>.instance.GetEffect( 1153, Victim.gameObject, true );
		eff.PlayEffect(Victim.transform.localPosition);
          AddTarget( Victim, eff );
		
		return true;
	}
	
	
	public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
	{
		// Hits from this skill are excluded, and a hit that is already critical is left alone so
		// the multiplier is not applied twice. For example, 100 damage from another source with a
		// rate of 1.5 becomes a 150 critical.
		if(sk != this )
		{
			if(IsCritical == false)
			{
				IsCritical = true;
				fDamage = fDamage * Attacker.GetCriticalDamageRate();
			}
		}
		return true;
	}
	
    protected override void Tick()
    {
        // Expires marks older than fForSeconds. The index only advances when no removal shifted
        // the list.
        for (int i = 0; i < Targets.Count; )
        {
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                if (RemoveTarget(Targets[i].Target) == true)
                {
                    continue;
                }
            }
            ++i;

        }
    }
}
