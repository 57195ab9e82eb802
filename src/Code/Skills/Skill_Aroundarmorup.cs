/*
 * Passive team aura that raises defence for each living ally, with no range limit. StartSkill
 * takes in the living allies on start and on each re-enable, and the 2 s Tick adds any living ally
 * not yet held. Action is empty, so casting does nothing, and this code removes no targets.
 */
using UnityEngine;

public class Skill_Aroundarmorup : Skill
{
	private CryptoFloat encryptedDefRate = new CryptoFloat("Skill_Aroundarmorup_DefRate");		// 방어율
	private float fDefRate { get { return encryptedDefRate.value; } set { encryptedDefRate.value = value; } }

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init(rs, strAnim, InOwner, InGC);

		// Param_1 : 대상 유닛들이 받을 방어증가율
		fDefRate = rs.Param_1 / 100f;

		// Tick runs every 2 s, and Param_1 of 15 gives a modifier of 0.15.
		TickInterval = 2;
	}

	protected override void StartSkill()
	{
		for (int i = 0; i < GC.GetUnitNum(); i++)
		{
			Unit ut = GC.GetUnit(i);

			if (ut.GetTeamIndex() != Owner.GetTeamIndex() || ut.bIsDied)
			{
				continue;
			}

			AddTarget(ut);
		}
	}

	public override void Action()
	{
	}

	public override float GetDefLevel(Unit ut)
	{
		return fDefRate;
	}

	protected override void Tick()
	{
		for (int i = 0; i < GC.GetUnitNum(); i++)
		{
			Unit ut = GC.GetUnit(i);

			if (ut.GetTeamIndex() != Owner.GetTeamIndex() || ut.bIsDied)
			{
				continue;
			}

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
	}
}
