/*
 * Gives living allies within the owner's site range a critical rate for a set time. Active plays
 * one effect on the owner and another on each ally it adds as a target. Tick releases each target
 * once its time is up. The AI's chance rises with the number of living allies in site range.
 */
using UnityEngine;

// 습격의 기회 스킬
// 지정한 시간동안 치명타 기대치가 오르고,
// 시전자는 처음 범위에 들어온 아군 유닛들의 치명타 기대치를 증가 시킨다.

public class Skill_Raidchance : Skill
{
	CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Raidchance_For");
	CryptoFloat encrypted_fCriticalRate = new CryptoFloat("Skill_Raidchance_Critical");

	private float fForSeconds
    {
        get { return encrypted_fForSeconds.value; }
        set { encrypted_fForSeconds.value = value; }
    }
	private float fCriticalRate
	{
		get { return encrypted_fCriticalRate.value; }
		set { encrypted_fCriticalRate.value = value; }
	}

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init(rs, strAnim, InOwner, InGC);

		fForSeconds = rs.Param_1;
		// Param_2 of 15 becomes 0.15, which GetCriticalRate returns for any unit passed in.
		fCriticalRate = rs.Param_2 / 100.0f;

		// 이펙트 프리캐시 붙이기
		EffectPool.instance.ForcePrecache(1007, 1);
		EffectPool.instance.ForcePrecache(1008, 1);
	}

	public override float GetCriticalRate(Unit ut)
	{
		return fCriticalRate;
	}

	public override void Active()
	{
		base.Active();

		// 스킬 발동 시작
		Effect pro1Effect = EffectPool.instance.GetEffect(1007, Owner.gameObject, true);
		pro1Effect.PlayEffect(new Vector3(Owner.transform.localPosition.x, Owner.transform.localPosition.y, Owner.transform.localPosition.z));

		// 인접한 사람들에게 적용
		int tCnt = GC.GetUnitNum();
		// Only living teammates in site range get the ally effect and become targets.
		for (int i = 0; i < tCnt; ++i)
		{
			Unit unit = GC.GetUnit(i);
			if (unit.GetTeamIndex() != Owner.GetTeamIndex()) continue;
			if (unit.bIsDied) continue;
			if (!Owner.IsInSiteRange(unit)) continue;

			Effect pro2Effect = EffectPool.instance.GetEffect(1008, unit.gameObject, true);
			pro2Effect.PlayEffect(new Vector3(unit.transform.localPosition.x, unit.transform.localPosition.y, unit.transform.localPosition.z));

			AddTarget(unit, null);
		}
	}

	public override bool IsUsableAI()
	{
		if (base.IsUsableAI() == false)
			return false;

		// 근처에 아군 있으면 확률을 올린다.
		int tProbability = 0;
		int tNeighborAlliedCnt = 0;
		int tCnt = GC.GetUnitNum();
		for (int i = 0; i < tCnt; ++i)
		{
			Unit u = GC.GetUnit(i);
			if (u.GetTeamIndex() != Owner.GetTeamIndex()) continue;
			if (!Owner.IsInSiteRange(u)) continue;
			if (u.bIsDied) continue;

			++tNeighborAlliedCnt;
		}

		if (tNeighborAlliedCnt > 3)
		{
			tProbability = 800;
		}
		else if (tNeighborAlliedCnt > 1)
		{
			tProbability = 600;
		}
		else if (tNeighborAlliedCnt > 0)
		{
			tProbability = 200;
		}

		bool IsUse = Utility.Math.IsInRandom(tProbability, 1000);

		return IsUse;
	}

	protected override void Tick()
	{
		// 시간 설정한거 다 되면 풀어준다.
		for (int i = 0; i < Targets.Count; )
		{
			// A target is kept while StartTime + fForSeconds >= now. After a successful removal, i
			// is not advanced.
			if (Targets[i].StartTime + fForSeconds >= Time.time) { ++i; continue; }
			if (RemoveTarget(Targets[i].Target))
			{
				continue;
			}
			else
			{
				++i;
			}
		}
	}
}
