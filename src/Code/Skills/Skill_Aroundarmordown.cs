/*
 * Passive aura that lowers the defence of living enemies within a radius around the owner. Action
 * and StartSkill are empty, so no cast or cooldown is recorded. The 1 s Tick alone adds enemies
 * that enter the radius and drops those that die or leave it, and it releases every target once
 * the owner is dead.
 */
using UnityEngine;

public class Skill_Aroundarmordown : Skill
{
	private float fActiveRadius;
	private CryptoFloat encryptedDefRate = new CryptoFloat("Skill_Armorupall_DefRate");		// 방어율
	private float fDefRate { get { return encryptedDefRate.value; } set { encryptedDefRate.value = value; } }

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init(rs, strAnim, InOwner, InGC);

		// Param_1 : 대상 유닛을 찾는 범위
		// Param_2 : 대상 유닛들이 받을 방어감소율
		fActiveRadius = rs.Param_1 * 10f;
		// Param_1 of 5 gives a radius of 50, and Param_2 of 20 gives a modifier of -0.2.
		fDefRate = (-1) * rs.Param_2 / 100f;

		TickInterval = 1;
	}

	public override void Action()
	{
	}

	protected override void StartSkill()
	{
	}

	public override float GetDefLevel(Unit ut)
	{
		return fDefRate;
	}

	protected override void Tick()
	{
		if (Owner.bIsDied)
		{
			RemoveAllTargets();
			return;
		}

		for (int i = 0; i < GC.GetUnitNum(); i++)
		{
			Unit ut = GC.GetUnit(i);

			if (ut.GetTeamIndex() == Owner.GetTeamIndex() || ut.bIsDied || Vector3.Distance(ut.transform.position, Owner.transform.position) > fActiveRadius)
			{
				continue;
			}

			// Units already held are skipped, because AddTarget would remove and re-add them.
			bool bNew = true;
			for (int j = 0; j < Targets.Count; j++)
			{
				if (ut == Targets[j].Target)
				{
					bNew = false;
					break;
				}
			}

			if (bNew == true)
			{
				AddTarget(ut);
			}
		}

		for (int i = 0; i < Targets.Count;)
		{
			if ((Targets[i].Target.bIsDied || Vector3.Distance(Targets[i].Target.transform.position, Owner.transform.position) > fActiveRadius) && RemoveTarget(Targets[i].Target))
			{
				continue;
			}

			i++;
		}
	}
}
