/*
 * Hits an enemy with a damage multiplier and then puts it into the Freezing state for a set time.
 * Action caches the target, and Active attacks and registers the target. EnterUnit applies the
 * state and lines up the entry's expiry with the duration the unit reports. Tick removes entries
 * whose time has run out.
 */
using System;
using UnityEngine;

public class Skill_Atkandbasipodite : Skill
{
	public Skill_Atkandbasipodite()
	{
	}

	private Unit TargetEnemy;

	private CryptoFloat encryptedfForSeconds = new CryptoFloat("Skill_Atkandbasipodite_ForSeconds");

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

	private CryptoFloat encryptedfDamageRate = new CryptoFloat("Skill_Atkandbasipodite_DamageRate");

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

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init(rs, strAnim, InOwner, InGC);
		// Param_1 percent becomes the damage multiplier, and Param_2 is the freeze length in
		// seconds.
		this.fDamageRate = rs.Param_1 / 100f;
		this.fForSeconds = rs.Param_2;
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
		if (!base.IsUsableAI())
		{
			return false;
		}
		// The AI fires half the time, 500 in 1000, once the base checks pass.
		bool result = Utility.Math.IsInRandom(500, 1000);
		return result;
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
		// Active can run without a target being cached, so it stops here rather than attack
		// nothing.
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
		// The target is registered right after the attack call, whether the hit is a projectile or
		// direct.
		base.AddTarget(this.TargetEnemy, null);
	}

	public override void EnterUnit(Unit ut)
	{
		base.EnterUnit(ut);
		float num = 0f;
		// If the state cannot be applied, the target entry is dropped, so no timer runs for it.
		if (!ut.SetDistemperature(AIController.State.Freezing, Time.time, this.fForSeconds, out num))
		{
			base.RemoveTarget(ut);
		}
		else
		{
			Skill.TargetElement targetElement = base.FindTarget(ut);
			if (targetElement != null)
			{
				// The StartTime shift makes Tick expire the entry after the returned duration
				// rather than the full one. With fForSeconds 5 and num 3, StartTime moves back 2
				// s, so removal comes 3 s after entry.
				targetElement.StartTime -= this.fForSeconds - num;
			}
		}
	}

	public override void LeaveUnit(Unit ut)
	{
		base.LeaveUnit(ut);
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical)
	{
		fDamage *= this.fDamageRate;
		return true;
	}

	protected override void Tick()
	{
		int i = 0;
		while (i < this.Targets.Count)
		{
			if (!(this.Targets[i].StartTime + this.fForSeconds < Time.time && base.RemoveTarget(this.Targets[i].Target)))
			{
				i++;
			}
		}
	}
}
