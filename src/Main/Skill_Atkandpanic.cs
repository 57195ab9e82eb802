/*
 * Hits an enemy with a damage multiplier and then, for a set time, gives that enemy a negative
 * attack level. Action caches the target. Active attacks and registers the target. GetAttackLevel
 * supplies the penalty while the entry exists, and Tick removes the entry when its time is up.
 */
using System;
using UnityEngine;

public class Skill_Atkandpanic : Skill
{
	public Skill_Atkandpanic()
	{
	}

	private Unit TargetEnemy;

	private CryptoFloat encryptedfDamageRate = new CryptoFloat("Skill_Atkandpanic_DamageRate");

	private float fDamageRate
	{
		get
		{
			return this.encryptedfDamageRate.value;
		}
		set
		{
			this.encryptedfDamageRate.value = value;
		}
	}

	private CryptoFloat encryptedfForSeconds = new CryptoFloat("Skill_Atkandpanic_ForSeconds");

	private float fForSeconds
	{
		get
		{
			return this.encryptedfForSeconds.value;
		}
		set
		{
			this.encryptedfForSeconds.value = value;
		}
	}

	private CryptoFloat encryptedfAtkLevel = new CryptoFloat("Skill_Atkandpanic_AtkLevel");

	private float fAtkLevel
	{
		get
		{
			return this.encryptedfAtkLevel.value;
		}
		set
		{
			this.encryptedfAtkLevel.value = value;
		}
	}

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init(rs, strAnim, InOwner, InGC);
		// Param_1 percent is the damage multiplier, for example 120 gives 1.2.
		this.fDamageRate = rs.Param_1 / 100f;
		this.fForSeconds = rs.Param_2;
		// Param_3 is negated, so 25 gives an attack level of -0.25 for the debuffed unit.
		this.fAtkLevel = -1f * rs.Param_3 / 100f;
		if (this.Res_Skill.BulletResID > 0)
		{
			ProjectilePool.instance.ForcePrecacheProj(this.Res_Skill.BulletResID, 1);
		}
	}

	public override bool IsUsable()
	{
		if (!base.IsUsable())
		{
			return false;
		}
		// NoTarget covers both a missing and a friendly target. The reason changes to FarTarget
		// only when the range test is the one that decides.
		this.Reason_CannotUse = Skill.Reason.NoTarget;
		this.TargetEnemy = this.Owner.TargetUnit;
		if (this.TargetEnemy == null)
		{
			return false;
		}
		if (this.TargetEnemy.GetTeamIndex() == this.Owner.GetTeamIndex())
		{
			return false;
		}
		this.Reason_CannotUse = Skill.Reason.FarTarget;
		return this.Owner.IsInAttackRange(this.TargetEnemy);
	}

	public override bool IsUsableAI()
	{
		// The AI fires half the time once the base checks pass.
		return base.IsUsableAI() && Utility.Math.IsInRandom(500, 1000);
	}

	public override void Action()
	{
		this.TargetEnemy = this.Owner.TargetUnit;
		if (this.TargetEnemy == null)
		{
			return;
		}
		this.Owner.transform.LookAt(this.TargetEnemy.transform.localPosition);
		base.Action();
	}

	public override void Active()
	{
		// Relies on the TargetEnemy cached by Action or IsUsable. With none, nothing is fired and
		// no debuff starts.
		if (this.TargetEnemy == null)
		{
			return;
		}
		base.Active();
		if (this.Res_Skill.BulletResID > 0)
		{
			Projectile projectile = ProjectilePool.instance.GetProjectile(this.Res_Skill.BulletResID);
			projectile.SetTargetAndPlay(this.TargetEnemy, this.Owner, this.Owner.transform.localPosition, this.GC, this, 0, false, 1f);
		}
		else
		{
			this.GC.Attack(this.Owner, this.TargetEnemy, this, 1f);
		}
		// The debuff entry is added as soon as the attack is launched, not when a projectile
		// lands.
		base.AddTarget(this.TargetEnemy, null);
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical)
	{
		fDamage *= this.fDamageRate;
		return true;
	}

	public override float GetAttackLevel(Unit ut)
	{
		// Returns the penalty whatever unit is passed in.
		return this.fAtkLevel;
	}

	protected override void Tick()
	{
		int i = 0;
		while (i < this.Targets.Count)
		{
			// i stays put after a successful removal so the entry that moves into index i is
			// checked next.
			if (!(this.Targets[i].StartTime + this.fForSeconds < Time.time && base.RemoveTarget(this.Targets[i].Target)))
			{
				i++;
			}
		}
	}
}
