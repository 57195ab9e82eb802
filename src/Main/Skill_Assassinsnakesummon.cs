/*
 * Summons a timed minion for the owner. StartSkill spawns one minion far off the field and kills
 * it at once. Each Active revives that same unit and tracks it as a target. Tick kills it when its
 * time runs out or when the owner dies. LeaveUnit ensures it is dead, plays the vanish effect and
 * notifies the owner.
 */
using System;
using UnityEngine;

public class Skill_Assassinsnakesummon : Skill
{
	public Skill_Assassinsnakesummon()
	{
	}

	private int iResIndex;

	private CryptoFloat encryptedfForSeconds = new CryptoFloat("Skill_Assassinsnakesummon_ForSeconds");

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

	private Unit minion;

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init(rs, strAnim, InOwner, InGC);
		// Param_1 is the spawn resource index, and Param_2 is the lifetime in seconds.
		this.iResIndex = (int)rs.Param_1;
		this.fForSeconds = rs.Param_2;
		EffectPool.instance.ForcePrecache(1060, 1);
		EffectPool.instance.ForcePrecache(1067, 1);
	}

	public override bool IsUsableAI()
	{
		if (!base.IsUsableAI())
		{
			return false;
		}
		// The roll passes 300 times in 1000, or 600 if any living enemy has PriorityType
		// FLYINGRANGE.
		int num = 300;
		for (int i = 0; i < this.GC.GetUnitNum(); i++)
		{
			Unit unit = this.GC.GetUnit(i);
			if (this.Owner.GetTeamIndex() != unit.GetTeamIndex())
			{
				if (!unit.bIsDied)
				{
					if (unit.PriorityType == Unit.PriorityTarget.FLYINGRANGE)
					{
						num = 600;
					}
				}
			}
		}
		bool result = Utility.Math.IsInRandom(num, 1000);
		return result;
	}

	public override void EnterUnit(Unit ut)
	{
		base.EnterUnit(ut);
		Effect effect = EffectPool.instance.GetEffect(1060, this.Owner.gameObject, false, 0f, false, true);
		effect.PlayEffect(ut.transform.position);
		this.Owner.NotifyCalledServant(ut, this);
	}

	public override void LeaveUnit(Unit ut)
	{
		base.LeaveUnit(ut);
		if (!ut.bIsDied)
		{
			ut.Died();
		}
		Effect effect = EffectPool.instance.GetEffect(1067, this.Owner.gameObject, false, 0f, false, true);
		effect.PlayEffect(ut.transform.position);
		this.Owner.NotifyDiedServant(ut, this);
	}

	protected override void StartSkill()
	{
		// Spawned at y 10000 and killed at once, so a single unit exists from the start and Active
		// only revives it.
		this.minion = this.GC.Spawn(this.iResIndex, this.Owner.GetTeamIndex(), new Vector3(0f, 10000f, 0f), Quaternion.identity, this.Owner);
		this.minion.Priority_Search = Unit.PriorityTarget.FLYINGRANGE;
		this.minion.DisableSecond = 0f;
		this.minion.Died();
	}

	public override void Active()
	{
		base.Active();
		// If the minion is still alive from an earlier cast, all targets are removed first.
		// LeaveUnit then kills it before the revive resets it.
		if (!this.minion.bIsDied)
		{
			base.RemoveAllTargets();
		}
		this.minion.DisableSecond = 2f;
		this.minion.Revive(0.0, this.Owner, false);
		base.AddTarget(this.minion, null);
	}

	protected override void Tick()
	{
		for (int i = 0; i < this.Targets.Count; i++)
		{
			// Expired minions are killed here, and the dead-target sweep below removes them in the
			// same Tick.
			if (this.Targets[i].StartTime + this.fForSeconds < Time.time)
			{
				this.Targets[i].Target.Died();
			}
		}
		// If the owner dies, every summon is dropped at once, whatever time it has left.
		if (this.Owner.bIsDied)
		{
			base.RemoveAllTargets();
			return;
		}
		int j = 0;
		while (j < this.Targets.Count)
		{
			// j stays put after a successful removal, since the next entry moves into index j.
			if (!(this.Targets[j].Target.bIsDied && base.RemoveTarget(this.Targets[j].Target)))
			{
				j++;
			}
		}
	}
}
