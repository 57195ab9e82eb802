/*
 * Timed armour buff on the owner alone. Casting puts the owner in Targets, and GetDefLevel then
 * reports a positive defence fraction. Tick removes the owner once the duration passes.
 */
using UnityEngine;

public class Skill_Armorup : Skill
{
	private CryptoFloat encryptedForSeconds = new CryptoFloat("Skill_Armorup_ForSeconds");	// 지속시간
	private float fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
	private CryptoFloat encryptedDefIncrease = new CryptoFloat("Skill_Armorup_DefIncrease");	// 방어증진력
	private float fDefIncrease    { get { return encryptedDefIncrease.value;    } set { encryptedDefIncrease.value    = value; } }

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init(rs, strAnim, InOwner, InGC);

		// Param_1 : 지속시간
		// Param_2 : 방어증진력
		fForSeconds = rs.Param_1;
		// Param_2 is a percentage turned into a fraction, so 25 gives 0.25.
		fDefIncrease = rs.Param_2 / 100f;

		// 이펙트 풀에 미리 업로드
		EffectPool.instance.ForcePrecache((int)1001, 1);
		EffectPool.instance.ForcePrecache((int)1002, 1);
	}

	public override bool IsUsableAI()
	{
		if (base.IsUsableAI() == false)
		{
			return false;
		}

		// 상황에 따라 시전 확률을 다르게 가진다.
		int nTargetCheckCount = 0;
		// Counts living enemies whose current target is the owner: two or more give 800 in
		// thousandths, one gives 500, and none leaves the chance at 0.
		int nRate = 0;

		for (int i = 0; i < GC.GetUnitNum(); i++)
		{
			Unit ut = GC.GetUnit(i);

			if (ut.GetTeamIndex() == Owner.GetTeamIndex() || ut.bIsDied || ut.GetTargetUnit() != Owner)
			{
				continue;
			}

			nTargetCheckCount++;
		}

		if (nTargetCheckCount > 1)
		{
			nRate = 800;
		}
		else if (nTargetCheckCount > 0)
		{
			nRate = 500;
		}

		bool result = Utility.Math.IsInRandom(nRate, 1000);

		return result;
	}

	public override float GetDefLevel(Unit ut)
	{
		return fDefIncrease;
	}

	public override void Active()
	{
		base.Active();

		Effect e = EffectPool.instance.GetEffect(1001, Owner.gameObject, true);
		e.PlayEffect(Owner.transform.localPosition);
		Effect e0 = EffectPool.instance.GetEffect(1002, Owner.gameObject, true);
		e0.PlayEffect(Owner.transform.localPosition);

		// Recasting while still buffed restarts the duration, because AddTarget re-adds the owner.
		AddTarget(Owner);
	}

	protected override void Tick()
	{
		for (int i = 0; i < Targets.Count; )
		{
			// Same expiry loop as the other timed buffs: after a removal, the same index is read
			// again.
			if (Targets[i].StartTime + fForSeconds < Time.time && RemoveTarget(Targets[i].Target) == true)
			{
				continue;
			}

			i++;
		}
	}
}
