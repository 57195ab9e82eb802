/*
 * Hits an enemy with a damage multiplier and then freezes it in the Frozen state, shown with an
 * ice-rock effect that breaks when the freeze ends. The target is registered from CalcSkillDamage,
 * that is on impact, not in Active. EnterUnit applies the state and remembers the unit in StunUnit
 * and the effect in FrozenRock. Tick removes frozen units that die or run out of time. Both
 * coroutine overrides end in the same cleanup, guarded by bIsDisable. That cleanup returns
 * StunUnit to FindTarget, resets its tint, breaks the ice and deactivates the skill object.
 */
using System;
using System.Collections;
using UnityEngine;

public class Skill_Atkandfreeze : Skill
{
	public Skill_Atkandfreeze()
	{
	}

	private Unit TargetEnemy;

	private CryptoFloat encryptedfAttackLevel = new CryptoFloat("Skill_Atkandfreeze_AttackLevel");

	private float fAttackLevel
	{
		get
		{
			return this.encryptedfAttackLevel.value;
		}
		set
		{
			this.encryptedfAttackLevel.value = value;
		}
	}

	private Unit StunUnit;

	private CryptoFloat encryptedFlozenSeconds = new CryptoFloat("Skill_Atkandfreeze_FlozenSeconds");

	private float FlozenSeconds
	{
		get
		{
			return this.encryptedFlozenSeconds.value;
		}
		set
		{
			this.encryptedFlozenSeconds.value = value;
		}
	}

	private Color TintColor;

	private Effect FrozenRock;

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init(rs, strAnim, InOwner, InGC);
		// Param_1 percent becomes the damage multiplier, and Param_2 is the freeze length in
		// seconds.
		this.fAttackLevel = rs.Param_1 / 100f;
		this.FlozenSeconds = rs.Param_2;
		if (this.Res_Skill.BulletResID > 0)
		{
			ProjectilePool.instance.ForcePrecacheProj(this.Res_Skill.BulletResID, 1);
		}
		EffectPool.instance.ForcePrecache(1130, 1);
		EffectPool.instance.ForcePrecache(1129, 1);
		this.TintColor = Color.blue;
		// Starting from blue (0,0,1,1), setting red and green to 0.5 gives (0.5,0.5,1,1).
		this.TintColor.g = (this.TintColor.r = 0.5f);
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
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical)
	{
		fDamage *= this.fAttackLevel;
		// Each damage calculation adds the cached TargetEnemy, so the freeze starts only when the
		// hit lands.
		base.AddTarget(this.TargetEnemy, null);
		return true;
	}

	public override void EnterUnit(Unit ut)
	{
		base.EnterUnit(ut);
		float num = 0f;
		if (ut.SetDistemperature(AIController.State.Frozen, Time.time, this.FlozenSeconds, out num))
		{
			// StunUnit and FrozenRock hold just one unit and one effect. A second frozen unit
			// replaces the references to the first.
			this.FrozenRock = EffectPool.instance.GetEffect(1129, ut.gameObject, false, 0f, false, true);
			if (this.FrozenRock != null)
			{
				this.FrozenRock.PlayEffect(ut.transform.localPosition);
			}
			this.StunUnit = ut;
			Skill.TargetElement targetElement = base.FindTarget(ut);
			if (targetElement != null)
			{
				// Moves StartTime back by FlozenSeconds minus the returned duration. This makes
				// Tick end the freeze when the unit's state says it should.
				targetElement.StartTime -= this.FlozenSeconds - num;
			}
		}
		else
		{
			// A unit that refuses the Frozen state is dropped at once, with no ice effect.
			base.RemoveTarget(ut);
		}
	}

	public override void LeaveUnit(Unit ut)
	{
		base.LeaveUnit(ut);
		if (this.FrozenRock != null)
		{
			this.FrozenRock.TurnOffEffect();
		}
		Effect effect = EffectPool.instance.GetEffect(1130, ut.gameObject, false, 0f, false, true);
		effect.PlayEffect(ut.transform.localPosition);
		// Clearing StunUnit keeps the coroutine cleanup from replaying the break on a unit already
		// released here.
		this.StunUnit = null;
	}

	protected override void Tick()
	{
		int i = 0;
		while (i < this.Targets.Count)
		{
			// An entry is removed early if its unit dies, not only when its time runs out.
			if (!((this.Targets[i].Target.bIsDied || this.Targets[i].StartTime + this.FlozenSeconds < Time.time) && base.RemoveTarget(this.Targets[i].Target)))
			{
				i++;
			}
		}
	}

	protected override IEnumerator AutoAITickCoroutine()
	{
		// A random 0.1 to 0.3 s start delay spreads out the first tick.
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.3f));
		while (this.IsContinue())
		{
			this.TickAutoAI();
			yield return new WaitForSeconds(this.TickTime_AutoAI);
		}
		// The bIsDisable check lets only the first coroutine to finish run the cleanup.
		if (!this.bIsDisable)
		{
			this.bIsDisable = true;
			if (this.StunUnit != null)
			{
				if (!this.StunUnit.bIsDied)
				{
					// Only a living unit is sent back to searching for a target, but the tint and
					// effects below are reset either way.
					this.StunUnit.AICtrl.ChangeState(AIController.State.FindTarget, true);
				}
				this.StunUnit.GetSkin().SetColor("_TintColor", Color.white);
				if (this.FrozenRock != null)
				{
					this.FrozenRock.TurnOffEffect();
				}
				Effect FrozenBreak = EffectPool.instance.GetEffect(1130, this.StunUnit.gameObject, false, 0f, false, true);
				if (FrozenBreak != null)
				{
					FrozenBreak.PlayEffect(this.StunUnit.transform.localPosition);
				}
			}
			base.gameObject.SetActive(false);
		}
		yield break;
	}

	protected override IEnumerator TickCoroutine()
	{
		yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.3f));
		while (this.IsContinue())
		{
			this.Tick();
			yield return new WaitForSeconds(base.TickInterval);
		}
		// Repeats the shutdown from AutoAITickCoroutine, so the freeze is undone whichever loop
		// ends first.
		if (!this.bIsDisable)
		{
			this.bIsDisable = true;
			if (this.StunUnit != null)
			{
				if (!this.StunUnit.bIsDied)
				{
					this.StunUnit.AICtrl.ChangeState(AIController.State.FindTarget, true);
				}
				this.StunUnit.GetSkin().SetColor("_TintColor", Color.white);
				if (this.FrozenRock != null)
				{
					this.FrozenRock.TurnOffEffect();
				}
				Effect FrozenBreak = EffectPool.instance.GetEffect(1130, this.StunUnit.gameObject, false, 0f, false, true);
				if (FrozenBreak != null)
				{
					FrozenBreak.PlayEffect(this.StunUnit.transform.localPosition);
				}
			}
			base.gameObject.SetActive(false);
		}
		yield break;
	}
}
