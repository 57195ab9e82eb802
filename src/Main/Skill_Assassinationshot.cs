/*
 * Makes a targeted shot whose damage multiplier applies only to the hit started by this skill's
 * own action. Action raises bAction, and Active clears it after firing. When a projectile is used,
 * bProjectileAction carries the flag over to the later impact. CalcSkillDamage consumes that flag
 * on the first hit. TakeDamage forces the owner back to Idle if a hit arrives while bAction is
 * still set.
 */
using System;
using UnityEngine;

public class Skill_Assassinationshot : Skill
{
	public Skill_Assassinationshot()
	{
	}

	private Unit TargetEnemy;

	private bool bAction;

	private bool bProjectileAction;

	private CryptoFloat encryptedDamageRate = new CryptoFloat("Skill_Assassinationshot_DamageRate");

	private float fDamageRate
	{
		get
		{
			return this.encryptedDamageRate.value;
		}
		set
		{
			this.encryptedDamageRate.value = value;
		}
	}

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init(rs, strAnim, InOwner, InGC);
		// Param_1 percent becomes the multiplier, for example 200 gives 2.0.
		this.fDamageRate = rs.Param_1 / 100f;
		if (this.Res_Skill.BulletResID > 0)
		{
			ProjectilePool.instance.ForcePrecacheProj(this.Res_Skill.BulletResID, 1);
		}
	}

	public override bool IsShowBuffIcon(Unit ut)
	{
		return false;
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
		int num = 400;
		if ((double)(this.TargetEnemy.fHP / this.TargetEnemy.GetMaxHP()) < 0.3)
		{
			num = 800;
		}
		bool result = Utility.Math.IsInRandom(num, 1000);
		return result;
	}

	protected override void StartSkill()
	{
		// The owner is registered as the skill's target when the skill starts. IsShowBuffIcon
		// keeps it from showing as a buff.
		base.AddTarget(this.Owner, null);
	}

	public override void Action()
	{
		this.bAction = true;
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
		// Reaching Active without a preceding Action leaves bAction false. In that case the owner
		// is forced back to Idle.
		if (!this.bAction)
		{
			this.Owner.ForcePlayAnimation("Idle");
		}
		base.Active();
		if (this.Res_Skill.BulletResID > 0)
		{
			Projectile projectile = ProjectilePool.instance.GetProjectile(this.Res_Skill.BulletResID);
			// The projectile hits after bAction is cleared below, so this copy keeps the
			// multiplier for its impact.
			this.bProjectileAction = this.bAction;
			projectile.SetTargetAndPlay(this.TargetEnemy, this.Owner, this.Owner.transform.localPosition, this.GC, this, 0, false, 1f);
		}
		else
		{
			this.GC.Attack(this.Owner, this.TargetEnemy, this, 1f);
		}
		this.bAction = false;
	}

	public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
	{
		if (this.bAction)
		{
			this.Owner.ForcePlayAnimation("Idle");
			this.bAction = false;
		}
		return true;
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical)
	{
		// A direct GC.Attack runs while bAction is still true. A projectile impact relies on
		// bProjectileAction, which is reset here so only one hit is boosted.
		if (this.bAction || this.bProjectileAction)
		{
			fDamage *= this.fDamageRate;
			this.bProjectileAction = false;
		}
		return true;
	}
}
