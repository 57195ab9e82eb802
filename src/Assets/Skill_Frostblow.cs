/*
 * Frostblow: a single-target attack that scales damage, freezes the victim and lowers its defence.
 * Active fires a projectile or attacks directly. The victim only becomes a target when
 * CalcSkillDamage runs, which leads to EnterUnit applying the Frozen state and showing a rock
 * effect. Tick ends the rock effect after the frozen time and removes the target after the
 * defence-down time. Both timers count from a StartTime that EnterUnit shifts back.
 */
using UnityEngine;

public class Skill_Frostblow : Skill
{
	private  CryptoFloat	encrypted_fAttackLevel = new CryptoFloat("Skill_Frostblow_Atk");
	private float fAttackLevel
	{
		get {
			return encrypted_fAttackLevel.value;
		}
		set {
			encrypted_fAttackLevel.value = value;
		}
	}

	private  CryptoFloat	encrypted_fFrozenTime = new CryptoFloat("Skill_Frostblow_Time");
	private float fFrozenTime
	{
		get {
			return encrypted_fFrozenTime.value;
		}
		set {
			encrypted_fFrozenTime.value = value;
		}
	}

	private  CryptoFloat	encrypted_fDefDownTime = new CryptoFloat("Skill_Frostblow_DDTime");
	private float fDefDownTime
	{
		get {
			return encrypted_fDefDownTime.value;
		}
		set {
			encrypted_fDefDownTime.value = value;
		}
	}
	
	private  CryptoFloat	encrypted_fDefDownRate = new CryptoFloat("Skill_Frostblow_DDRate");
	private float fDefDownRate
	{
		get {
			return encrypted_fDefDownRate.value;
		}
		set {
			encrypted_fDefDownRate.value = value;
		}
	}
	
	
	private Unit TargetEnemy;
	private Effect FrozenRock;
	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{	
		base.Init(rs, strAnim, InOwner, InGC);

		fAttackLevel = rs.Param_1 / 100.0f;
		fFrozenTime = rs.Param_2;
		fDefDownTime = rs.Param_3;
		// The parameter is negated so GetDefLevel lowers defence. For example, Param_4 = 30 gives
		// -0.3.
		fDefDownRate = -1 * rs.Param_4 / 100.0f;
		
		if(Res_Skill.BulletResID > 0)
			Singleton<ProjectilePool>.instance.ForcePrecacheProj( Res_Skill.BulletResID, 1 );
		Singleton<EffectPool>.instance.ForcePrecache( 1130, 1 );
		Singleton<EffectPool>.instance.ForcePrecache( 1129, 1 );
	}
	
	public override bool IsUsable() 
	{
		if(!base.IsUsable()) return false;
		
		Reason_CannotUse = Reason.NoTarget;
		// This reads the TargetUnit field directly. An allied target also fails here, with the
		// reason still NoTarget.
		TargetEnemy = Owner.TargetUnit;
		if(TargetEnemy == null)
		{
			return false;
		}
		
		if(TargetEnemy.GetTeamIndex() == Owner.GetTeamIndex()) return false;
		
		Reason_CannotUse = Reason.FarTarget;
		return Owner.IsInAttackRange(TargetEnemy);
	}
	
	public override bool IsUsableAI() 
	{
		if(!base.IsUsableAI()) return false;
		
		bool bUse = Utility.Math.IsInRandom(500);
		return bUse;
	}

	public override void Action()
	{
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
		if(Res_Skill.BulletResID > 0)
		{
			Projectile proj = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
			proj.SetTargetAndPlay(TargetEnemy, Owner, Owner.transform.localPosition, GC, this, 0, false, 1.0f);
		}
		else
		{
			// Unlike Fearwhirlwind, no AddTarget call is made here. The target is added during
			// damage calculation.
			GC.Attack(Owner, TargetEnemy, this);
		}
	}
	

	public override void EnterUnit(Unit ut)
	{
		base.EnterUnit(ut);

		// The owner can be a target here, and is skipped before any state or effect is applied.
		if(ut == Owner)
		{
			return;
		}
		
		float fPlusAdjust = 0.0f;
		if(ut.SetDistemperature(AIController.State.Frozen, Time.time, fFrozenTime, out fPlusAdjust) ==false)
		{
			RemoveTarget(ut);
			return;
		}

		// FrozenRock is one field, so a later target entering overwrites the effect kept from an
		// earlier one.
		FrozenRock = Singleton<EffectPool>.instance.GetEffect(1129, ut.gameObject);
		FrozenRock.PlayEffect(ut.transform.localPosition);
		
		TargetElement te = FindTarget(ut);
		if(te!=null)
		{
			// After this shift, with frozen time F, defence-down time D and adjust P, the rock
			// ends P seconds after entry and removal comes D - F + P seconds after entry. For
			// example, F = 2, D = 5, P = 1 and a start of 10 give a StartTime of 9, the rock
			// ending after 11 and removal after 14.
			te.StartTime -= fFrozenTime - fPlusAdjust;
		}
	}
	
	public override void LeaveUnit(Unit ut)
	{
		base.LeaveUnit(ut);
	}

	//데미지를 계산한다. 리턴값은 데미지 계산이 끝났는가? 이 경우 true로해야 최종데미지가 설정된다.
	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical)
	{
		fDamage = fDamage * fAttackLevel;
		// The target added is the cached TargetEnemy, not the Victim argument.
		AddTarget(TargetEnemy);
		return true;
	}
	
	public override float GetDefLevel(Unit ut)
	{
		return fDefDownRate;
	}
	
	protected override void Tick()
	{
		for(int i=0; i<Targets.Count;)
		{
			// Once the frozen time passes, the rock is turned off, a second effect plays on the
			// target, and FrozenRock is cleared so this runs once.
			if (FrozenRock != null && Targets[i].StartTime + fFrozenTime < Time.time)
			{
				FrozenRock.TurnOffEffect();
				
				Effect ef = Singleton<EffectPool>.instance.GetEffect(1130, Targets[i].Target.gameObject);
				ef.PlayEffect(Targets[i].Target.transform.localPosition);
				FrozenRock = null;
			}			
			
			// Removal uses the defence-down duration, so the defence penalty can outlast the
			// freeze.
			if(Targets[i].StartTime + fDefDownTime < Time.time)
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
