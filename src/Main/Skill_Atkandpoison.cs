/*
 * Applies poison: one hit with its own damage multiplier, then periodic damage for a set time.
 * Active arms bFirstDamage. The first CalcSkillDamage after that boosts the hit, plays the tick
 * effect on the enemy and registers it as a target. Later calls use the tick multiplier. Tick
 * deals the periodic damage on each entry's own schedule and then removes expired entries.
 */
using System;
using UnityEngine;

public class Skill_Atkandpoison : Skill
{
	public Skill_Atkandpoison()
	{
	}

	private Unit TargetEnemy;

	private CryptoFloat encryptedfForSeconds = new CryptoFloat("Skill_Atkandpoison_ForSeconds");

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

	private CryptoFloat encryptedfDamageRate = new CryptoFloat("Skill_Atkandpoison_DamageRate");

	private bool bFirstDamage;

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

	private ResProj res;

	private CryptoFloat encryptedfTickSeconds = new CryptoFloat("Skill_Atkandpoison_TickSeconds");

	private float fTickSeconds
	{
		get
		{
			return this.encryptedfTickSeconds.value;
		}
		set
		{
			this.encryptedfTickSeconds.value = value;
		}
	}

	private CryptoFloat encryptedfTickDamageRate = new CryptoFloat("Skill_Atkandpoison_TickDamageRate");

	private float fTickDamageRate
	{
		get
		{
			return this.encryptedfTickDamageRate.value;
		}
		set
		{
			this.encryptedfTickDamageRate.value = value;
		}
	}

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init(rs, strAnim, InOwner, InGC);
		// Param_1 and Param_4 are percents for the first hit and the tick damage. Param_2 is the
		// total duration and Param_3 the seconds between ticks.
		this.fDamageRate = rs.Param_1 / 100f;
		this.fForSeconds = rs.Param_2;
		this.fTickSeconds = rs.Param_3;
		this.fTickDamageRate = rs.Param_4 / 100f;
		if (this.Res_Skill.BulletResID > 0)
		{
			ProjectilePool.instance.ForcePrecacheProj(this.Res_Skill.BulletResID, 1);
			// The projectile resource supplies the tick effect id to pre-cache. It is kept in res
			// for CalcSkillDamage to use.
			this.res = ResouceManager.instance.GetResProj(this.Res_Skill.BulletResID);
			if (this.res.iResTickID > 0)
			{
				EffectPool.instance.ForcePrecache(this.res.iResTickID, 1);
			}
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
		base.Active();
		// Armed before the attack so that the coming hit is treated as the first one.
		this.bFirstDamage = true;
		if (this.Res_Skill.BulletResID > 0)
		{
			Projectile projectile = ProjectilePool.instance.GetProjectile(this.Res_Skill.BulletResID);
			projectile.SetTargetAndPlay(this.TargetEnemy, this.Owner, this.Owner.transform.localPosition, this.GC, this, 0, false, 1f);
		}
		else
		{
			this.GC.Attack(this.Owner, this.TargetEnemy, this, 1f);
		}
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical)
	{
		if (this.bFirstDamage)
		{
			fDamage *= this.fDamageRate;
			Effect effect;
			// Falls back to effect 1112 when there is no projectile resource or it has no tick
			// effect.
			if (this.res != null && this.res.iResTickID > 0)
			{
				effect = EffectPool.instance.GetEffect(this.res.iResTickID, this.TargetEnemy.gameObject, true, 0f, false, true);
				effect.PlayEffect(this.TargetEnemy.transform.position);
			}
			else
			{
				effect = EffectPool.instance.GetEffect(1112, this.TargetEnemy.gameObject, true, 0f, false, true);
				effect.PlayEffect(this.TargetEnemy.transform.position);
			}
			// The effect is stored with the target entry, which ties the visual to the poison's
			// lifetime.
			base.AddTarget(this.TargetEnemy, effect);
			this.bFirstDamage = false;
		}
		else
		{
			// Any damage after the first hit, until Active arms the flag again, uses the tick
			// rate.
			fDamage *= this.fTickDamageRate;
		}
		return true;
	}

	protected override void Tick()
	{
		for (int i = 0; i < this.Targets.Count; i++)
		{
			// Each entry has its own TickTime, so units poisoned at different moments tick
			// independently.
			if (this.Targets[i].TickTime + this.fTickSeconds <= Time.time)
			{
				// Tick damage is the owner's basic damage against the target times the tick rate.
				// For example, 100 at Param_4 20 gives 20.
				float fDamage = Utility.Game.GetBasicD(this.Owner, this.Targets[i].Target) * this.fTickDamageRate;
				bool flag = false;
				this.Targets[i].Target.TakeDamage(this.Owner, ref fDamage, ref flag, this, false);
				Skill.TargetElement targetElement = this.Targets[i];
				// FindTarget can return null, so TargetElement is a reference type and this write
				// updates the stored entry. Advancing by fTickSeconds, rather than setting it to
				// now, keeps the tick spacing fixed. Each Tick call applies at most one tick per
				// entry.
				targetElement.TickTime += this.fTickSeconds;
			}
		}
		int j = 0;
		while (j < this.Targets.Count)
		{
			// Expiry is checked only after damage, so an entry can still tick in the pass where it
			// times out.
			if (!(this.Targets[j].StartTime + this.fForSeconds < Time.time && base.RemoveTarget(this.Targets[j].Target)))
			{
				j++;
			}
		}
	}
}
