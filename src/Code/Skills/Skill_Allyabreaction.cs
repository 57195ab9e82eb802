/*
 * Cleansing skill. On cast it strips debuffs from living allies within the owner's sight range,
 * playing an effect on the owner and one on each ally where a debuff was removed. The AI's chance
 * to cast grows with the number of debuffs carried by those allies. It adds no targets of its own;
 * each removal goes through the debuff skill's RemoveTarget.
 */
using UnityEngine;

public class Skill_Allyabreaction : Skill
{

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init(rs, strAnim, InOwner, InGC);

		// Warms the effect pool for the two effect ids that Active requests.
		EffectPool.instance.ForcePrecache(1001, 1);
		EffectPool.instance.ForcePrecache(1083, 4);
	}

	public override bool IsUsableAI()
	{
		if (base.IsUsableAI() == false)
		{
			return false;
		}

		int nDebuffCount = 0;
		int nRate = 0;

		for (int i = 0; i < GC.GetUnitNum(); i++)
		{
			Unit ut = GC.GetUnit(i);

			if (ut.GetTeamIndex() != Owner.GetTeamIndex() || ut.bIsDied || Owner.IsInSiteRange(ut) == false)
			{
				continue;
			}

			// 디버프 개수 구함.
			for (int j = 0; j < ut.Buffer.Count; j++)
			{
				if (ut.Buffer[j].Res_Skill.BuffType == ResSkill.eBuffType.Debuff)
				{
					nDebuffCount++;
				}
			}
		}

		// 최대 사용 확률은 80%
		if (nDebuffCount > 5)
		{
			// Chance in thousandths: more than 5 debuffs gives 800, 4 to 5 gives 600, 1 to 3 gives
			// 300, and none gives 0.
			nRate = 800;
		}
		else if (nDebuffCount > 3)
		{
			nRate = 600;
		}
		else if (nDebuffCount > 0)
		{
			nRate = 300;
		}

		bool result = Utility.Math.IsInRandom(nRate, 1000);

		return result;
	}

	public override void Active()
	{
		base.Active();

		Effect e = EffectPool.instance.GetEffect(1001, Owner.gameObject, true);
		e.PlayEffect(Owner.transform.localPosition);

		for (int i = 0; i < GC.GetUnitNum(); i++)
		{
			Unit ut = GC.GetUnit(i);

			if (ut.GetTeamIndex() != Owner.GetTeamIndex() || ut.bIsDied || Owner.IsInSiteRange(ut) == false)
			{
				continue;
			}

			// An ally is revisited from the same index until no removable debuff remains at that
			// position.
			for (int j = 0; j < ut.Buffer.Count; )
			{
				if (ut.Buffer[j].Res_Skill.BuffType == ResSkill.eBuffType.Debuff && ut.Buffer[j].RemoveTarget(ut) == true)	// Buffer의 Skill 객체의 RemoveTarget을 호출하면 ut.Buffer에 변동이 생김.
				{
					Effect e0 = EffectPool.instance.GetEffect(1083, ut.gameObject, true);
					e0.PlayEffect(ut.transform.localPosition);
				}
				else
				{
					j++;
				}
			}
		}
	}
}
