/*
 * Performs a targeted strike on an enemy with a damage multiplier, and for a set time gives the
 * caster a negative attack-speed rate. IsUsable and Action cache the owner's current enemy in
 * TargetEnemy. Active delivers the hit and registers the owner as a timed target. Tick drops that
 * entry once the duration has passed.
 */
using System;
using UnityEngine;

public class Skill_Assassinationdown : Skill
{
	public Skill_Assassinationdown()
	{
	}

	private Unit TargetEnemy;

	private CryptoFloat encryptedAttackLevel = new CryptoFloat("Skill_Assassinationdown_AttackLevel");

	private float fAttackLevel
	{
		get
		{
			return this.encryptedAttackLevel.value;
		}
		set
		{
			this.encryptedAttackLevel.value = value;
		}
	}

	private CryptoFloat encryptedForSeconds = new CryptoFloat("Skill_Assassinationdown_ForSeconds");

	private float fForSeconds
	{
		get
		{
			return this.encryptedForSeconds.value;
		}
		set
		{
			this.encryptedForSeconds.value = value;
		}
	}

	private CryptoFloat encryptedAtkSpeedRate = new CryptoFloat("Skill_Assassinationdown_AtkSpeedRate");

	private float fAtkSpeedRate
	{
		get
		{
			return this.encryptedAtkSpeedRate.value;
		}
		set
		{
			this.encryptedAtkSpeedRate.value = value;
		}
	}

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init(rs, strAnim, InOwner, InGC);
		// Param_1 is a percent, so 150 gives the 1.5 multiplier that CalcSkillDamage applies.
		this.fAttackLevel = rs.Param_1 / 100f;
		this.fForSeconds = rs.Param_2;
		// Param_3 is negated, so 20 becomes -0.2. GetAttackSpeed returns this value whatever unit
		// is asked about.
		this.fAtkSpeedRate = -1f * rs.Param_3 / 100f;
		if (this.Res_Skill.BulletResID > 0)
		{
			ProjectilePool.instance.ForcePrecacheProj(this.Res_Skill.BulletResID, 1);
		}
		EffectPool.instance.ForcePrecache(1133, 1);
	}

	public override float GetAttackSpeed(Unit ut)
	{
		return this.fAtkSpeedRate;
	}

	public override bool IsUsable()
	{
		if (!base.IsUsable())
		{
			return false;
		}
		// The reason is set before each check so a false return reports why. A missing or friendly
		// target gives NoTarget, and once only range is left it becomes FarTarget.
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
		int num = 400;
		// Uses the TargetEnemy cached by IsUsable or Action. The roll passes 400 times in 1000, or
		// 800 when the enemy has under 30% of its max HP.
		if ((double)(this.TargetEnemy.fHP / this.TargetEnemy.GetMaxHP()) < 0.3)
		{
			num = 800;
		}
		bool result = Utility.Math.IsInRandom(num, 1000);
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
		Effect effect = EffectPool.instance.GetEffect(1133, this.Owner.gameObject, true, 0f, false, true);
		effect.PlayEffect(this.Owner.transform.localPosition);
		// The owner becomes the target entry, not the enemy, so the timed effect sits on the
		// caster until Tick expires it.
		base.AddTarget(this.Owner, null);
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical)
	{
		fDamage *= this.fAttackLevel;
		return true;
	}

	protected override void Tick()
	{
		int i = 0;
		while (i < this.Targets.Count)
		{
			// i advances only when the entry stays. A successful RemoveTarget is taken to shorten
			// the list, so the next entry is now at index i.
			if (!(this.Targets[i].StartTime + this.fForSeconds < Time.time && base.RemoveTarget(this.Targets[i].Target)))
			{
				i++;
			}
		}
	}
}
