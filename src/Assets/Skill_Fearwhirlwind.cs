/*
 * Fearwhirlwind: a single-target strike that scales damage and freezes the victim. IsUsable and
 * Action both refresh TargetEnemy from the owner's target unit. Active then either fires the
 * configured projectile or attacks directly, and adds the enemy as a target. EnterUnit applies the
 * Freezing state and backdates the entry's start time, so that Tick, which expires entries after
 * fStunSeconds, releases the target on a schedule set by the adjustment that SetDistemperature
 * returns.
 */
using UnityEngine;

public class Skill_Fearwhirlwind : Skill
{
	private  CryptoFloat	encrypted_fSkillDamageRate = new CryptoFloat("Skill_Fearwhirlwind_Damage");
	private float fSkillDamageRate
	{
		get {
			return encrypted_fSkillDamageRate.value;
		}
		set {
			encrypted_fSkillDamageRate.value = value;
		}
	}
	
	private  CryptoFloat	encrypted_fStunSeconds = new CryptoFloat("Skill_Fearwhirlwind_Stun");
	private float fStunSeconds
	{
		get {
			return encrypted_fStunSeconds.value;
		}
		set {
			encrypted_fStunSeconds.value = value;
		}
	}
	
	private Unit TargetEnemy;
	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{	
		base.Init(rs, strAnim, InOwner, InGC);
		
		fSkillDamageRate = rs.Param_1 / 100.0f;
		fStunSeconds = rs.Param_2;

		// A projectile is only precached when the resource names one. Otherwise Active attacks
		// directly.
		if(Res_Skill.BulletResID > 0)
			Singleton<ProjectilePool>.instance.ForcePrecacheProj( Res_Skill.BulletResID, 1 );
	}
	
	
	public override bool IsUsable() 
	{
		if(!base.IsUsable()) {
			return false;
		}

		TargetEnemy = Owner.GetTargetUnit();
		// The reason is set before each check, so a false return leaves the reason for the check
		// that failed.
		Reason_CannotUse = Reason.NoTarget;
		if(TargetEnemy == null)
		{
			return false;
		}
		
		Reason_CannotUse = Reason.FarTarget;
		return Owner.IsInAttackRange(TargetEnemy);
	}
	
	public override void Action()
	{
		TargetEnemy = Owner.GetTargetUnit();
		// With no target, Action returns before base.Action, so the skill does not proceed.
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
		if(Res_Skill.BulletResID > 0)
		{
			Projectile proj = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
			proj.SetTargetAndPlay(TargetEnemy, Owner, Owner.transform.localPosition, GC, this, 0, false, 1.0f);
		}
		else
		{
			GC.Attack(Owner, TargetEnemy, this);
		}
		
		AddTarget(TargetEnemy);
	}
	
	//데미지를 계산한다. 리턴값은 데미지 계산이 끝났는가? 이 경우 true로해야 최종데미지가 설정된다.
	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical)
	{
		// Param_1 = 150 gives a rate of 1.5, so 200 incoming damage becomes 300. Returning true
		// makes this the final damage.
		fDamage = fDamage * fSkillDamageRate;
		
		return true;
	}

	public override void EnterUnit(Unit ut)
	{
		base.EnterUnit(ut);
		
		float fPlusAdjust = 0.0f;
		if(ut.SetDistemperature(AIController.State.Freezing, Time.time, fStunSeconds, out fPlusAdjust)==false)
		{
			// If the state could not be applied, the unit is removed again at once.
			RemoveTarget(ut);
			return;
		}
		
		TargetElement te = FindTarget(ut);
		if(te!=null)
		{
			// Shifting StartTime back by (fStunSeconds - fPlusAdjust) makes Tick expire the entry
			// fPlusAdjust seconds after it was added. For example, with a stun of 3, an adjust of
			// 1 and a start of 10, StartTime becomes 8 and the entry is removed once the time is
			// past 11.
			te.StartTime -= fStunSeconds - fPlusAdjust;
		}
	}
	
	public override void LeaveUnit(Unit ut)
	{
		base.LeaveUnit(ut);
	}
	
	// AI에서 스킬을 사용할 수 있는지(1vs1)
	public override bool IsUsableAI() 
	{
		if(!base.IsUsableAI()) return false;
		
		// Apart from the base checks, this is a fixed roll with no conditions on range or health.
		return Utility.Math.IsInRandom(500);
	}
	
	protected override void Tick()
	{
		for(int i=0; i<Targets.Count;)
		{
			if(Targets[i].StartTime + fStunSeconds < Time.time)
			{
				if(RemoveTarget(Targets[i].Target))
				{
					continue;
				}
			}
			i++;
		}
	}
}
