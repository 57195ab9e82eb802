/*
 * Gives a defence rate to every living unit on the owner's team whose creature Class is 0. The
 * owner counts too if its Class is 0. The units are collected once in StartSkill, and GetDefLevel
 * supplies Param_1 as a fraction, so 30 gives 0.3.
 */
using System;
using UnityEngine;

public class Skill_Assassinbonus : Skill
{
	public Skill_Assassinbonus()
	{
	}

	private CryptoFloat encryptedfDefRate = new CryptoFloat("Skill_Assassinbonus_DefRate");

	private float fDefRate
	{
		get
		{
			return this.encryptedfDefRate.value;
		}
		set
		{
			this.encryptedfDefRate.value = value;
		}
	}

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init(rs, strAnim, InOwner, InGC);
		this.fDefRate = rs.Param_1 / 100f;
	}

	protected override void StartSkill()
	{
		for (int i = 0; i < this.GC.GetUnitNum(); i++)
		{
			Unit unit = this.GC.GetUnit(i);
			// Units that die or join the team later are not added, because this scan runs only at
			// skill start.
			if (unit.GetTeamIndex() == this.Owner.GetTeamIndex() && !unit.bIsDied && unit.Res_Creature.Class == 0)
			{
				base.AddTarget(unit, null);
			}
		}
	}

	public override float GetDefLevel(Unit ut)
	{
		return this.fDefRate;
	}

	public override void Action()
	{
	}
}
