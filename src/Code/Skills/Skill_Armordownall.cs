/*
 * Timed armour-down debuff. Casting adds each living enemy in the owner's sight range as a target,
 * and while a unit is held, GetDefLevel reports a negative defence modifier. Tick drops each
 * target once its duration has passed.
 */
using UnityEngine;

public class Skill_Armordownall : Skill
{
	/// <summary>
	/// Duration and modifier sit in CryptoFloat wrappers and are read through the properties next
	/// to them.
	/// </summary>
	private CryptoFloat encryptedForSeconds = new CryptoFloat("Skill_Armordownall_ForSeconds");  // 지속시간
	private float fForSeconds { get { return encryptedForSeconds.value; } set { encryptedForSeconds.value = value; } }
	private CryptoFloat encryptedDefRate = new CryptoFloat("Skill_Armordownall_DefRate");       // 방어감소력
	private float fDefRate    { get { return encryptedDefRate.value;    } set { encryptedDefRate.value    = value; } }

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init(rs, strAnim, InOwner, InGC);

		// Param_1 : 지속시간
		// Param_2 : 방어감소력
		fForSeconds = rs.Param_1;
		// Param_2 is a percentage turned into a negative fraction, so 30 gives -0.3.
		fDefRate = (-1) * rs.Param_2 / 100f;

		// 이펙트 풀에 미리 업로드
		EffectPool.instance.ForcePrecache((int) 1003, 1);
		EffectPool.instance.ForcePrecache((int) 1004, 4);
	}

	public override float GetDefLevel(Unit ut)
	{
		return fDefRate;
	}

	public override void Active()
	{
		base.Active();

		Effect e = EffectPool.instance.GetEffect((int) 1003, Owner.gameObject, true);
		e.PlayEffect(Owner.transform.localPosition);

		for (int i = 0; i < GC.GetUnitNum(); i++)
		{
			Unit ut = GC.GetUnit(i);

			if (ut.GetTeamIndex() == Owner.GetTeamIndex() || ut.bIsDied || Owner.IsInSiteRange(ut) == false)
			{
				continue;
			}

			Effect e0 = EffectPool.instance.GetEffect(1004, ut.gameObject, true);
			e0.PlayEffect(ut.transform.localPosition);

			// An enemy that is already debuffed gets its duration restarted by AddTarget.
			AddTarget(ut);
		}
	}

	public override bool IsUsableAI()
	{
		if (base.IsUsableAI() == false)
		{
			return false;
		}

		// 상황에 따라 시전 확률을 다르게 가진다.
		int nEnemyCheckCount = 0;
		// Base chance is 200 in thousandths. More than 3 living enemies, counted with no range
		// check, gives 800, and 2 to 3 gives 600.
		int nRate = 200;

		for (int i = 0; i < GC.GetUnitNum(); i++)
		{
			Unit ut = GC.GetUnit(i);

			if (ut.GetTeamIndex() == Owner.GetTeamIndex() || ut.bIsDied)
			{
				continue;
			}

			nEnemyCheckCount++;
		}

		if (nEnemyCheckCount > 3)
		{
			nRate = 800;
		}
		else if (nEnemyCheckCount > 1)
		{
			nRate = 600;
		}

		bool result = Utility.Math.IsInRandom(nRate, 1000);

		return result;
	}

	protected override void Tick()
	{
		// The index advances only when nothing was removed, because RemoveTarget shrinks the list.
		// With a 5 s duration, a target added at 10 leaves at the first Tick after 15.
		for (int i = 0; i < Targets.Count;)
		{
			if (Targets[i].StartTime + fForSeconds < Time.time && RemoveTarget(Targets[i].Target) == true)
			{
				continue;
			}

			i++;
		}
	}
}
