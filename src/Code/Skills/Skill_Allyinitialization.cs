/*
 * Cooldown-reset skill for allied creature units. Casting makes the other skills of living allied
 * creatures ready at once, while every copy of this skill on those units starts its cooldown
 * together. The AI's chance to cast grows with how many skills on allied creatures in sight range
 * are still cooling down. Action stamps the shared cooldown, and Active plays the effects and
 * resets the other skills.
 */
using UnityEngine;

public class Skill_Allyinitialization : Skill
{
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init(rs, strAnim, InOwner, InGC);

		EffectPool.instance.ForcePrecache(1021, 1);
		EffectPool.instance.ForcePrecache(1084, 4);
	}

	public override bool IsUsableAI()
	{
		if (base.IsUsableAI() == false)
		{
			return false;
		}

		int nBuffCheckCount = 0;
		int nRate = 0;

		for (int i = 0; i < GC.GetUnitNum(); i++)
		{
			Unit ut = GC.GetUnit(i);

			if (ut.GetTeamIndex() != Owner.GetTeamIndex() || ut.bIsDied || ut.bCreature == false || Owner.IsInSiteRange(ut) == false)
			{
				continue;
			}

			// 아직 쿨타임 중인 스킬 개수 구함.
			for (int j = 0; j < ut.ActiveSkills.Count; j++)
			{
				if (ut.ActiveSkills[j].GetSkillRemainTime() > 0)
				{
					nBuffCheckCount++;
				}
			}

			// 아직 쿨타임 중인 스킬 개수 구함.
			for (int j = 0; j < ut.AutoSkills.Count; j++)
			{
				if (ut.AutoSkills[j].GetSkillRemainTime() > 0)
				{
					nBuffCheckCount++;
				}
			}
		}

		// 최대 사용 확률은 80%
		if (nBuffCheckCount > 5)
		{
			// Counts both skill lists: more than 5 cooling skills gives 800 in thousandths, 4 to 5
			// gives 600, 1 to 3 gives 300, and none gives 0.
			nRate = 800;
		}
		else if (nBuffCheckCount > 3)
		{
			nRate = 600;
		}
		else if (nBuffCheckCount > 0)
		{
			nRate = 300;
		}

		bool result = Utility.Math.IsInRandom(nRate, 1000);

		return result;
	}

	public override void Action()
	{
		base.Action();

		// After the base cast, each copy of this skill on a living allied creature gets StartTime
		// set to now, with no range check, so all copies must wait out the full cooldown.
		for (int i = 0; i < GC.GetUnitNum(); i++)
		{
			Unit ut = GC.GetUnit(i);

			if (ut.GetTeamIndex() != Owner.GetTeamIndex() || ut.bIsDied || ut.bCreature == false)
			{
				continue;
			}

			for (int j = 0; j < ut.ActiveSkills.Count; j++)
			{
				if (ut.ActiveSkills[j].GetType() == typeof(Skill_Allyinitialization))
				{
					ut.ActiveSkills[j].StartTime = Time.time;
				}
			}

			for (int j = 0; j < ut.AutoSkills.Count; j++)
			{
				if (ut.AutoSkills[j].GetType() == typeof(Skill_Allyinitialization))
				{
					ut.AutoSkills[j].StartTime = Time.time;
				}
			}
		}
	}

	public override void Active()
	{
		base.Active();

		Effect e = EffectPool.instance.GetEffect(1001, Owner.gameObject, true);
		e.PlayEffect(Owner.transform.localPosition);

		for (int i = 0; i < GC.GetUnitNum(); i++)
		{
			Unit ut = GC.GetUnit(i);

			if (ut.GetTeamIndex() != Owner.GetTeamIndex() || ut.bIsDied || ut.bCreature == false)
			{
				continue;
			}

			Effect e0 = EffectPool.instance.GetEffect(1084, ut.gameObject, true);
			e0.PlayEffect(ut.transform.localPosition);

			for (int j = 0; j < ut.ActiveSkills.Count; j++)
			{
				if (ut.ActiveSkills[j].GetType() != typeof(Skill_Allyinitialization))
				{
					// Rate 1 removes the whole remaining time, so 6 s left becomes 0. Copies of
					// this skill are skipped so the cooldown stamped in Action stays.
					ut.ActiveSkills[j].ResetCoolTime(1.0f);
				}
			}

			for (int j = 0; j < ut.AutoSkills.Count; j++)
			{
				if (ut.AutoSkills[j].GetType() != typeof(Skill_Allyinitialization))
				{
					ut.AutoSkills[j].ResetCoolTime(1.0f);
				}
			}
		}
	}
}
