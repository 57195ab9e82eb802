/*
 * Revives one dead ally near the owner, or, if none qualifies, gives living allies in site range a
 * defense rate for a set time. A dead ally qualifies when it shares the owner's team and area, has
 * no Owner, and is within site range. IsUsableAI counts such allies to pick its chance, and Active
 * revives the first one found. Active does nothing unless the battle state is BattleBegin, and
 * Tick removes buff targets once their time runs out.
 */
using UnityEngine;

// 부활의 일격 스킬
// 범위 내 죽은 아군 하나를 부활시키고,
// 부활할 아군이 없으면 지정한 시간동안 범위 내 아군의 방어력이 오른다.

public class Skill_Resurrectionlight : Skill
{
	float fDefRate;

	CryptoFloat encrypted_fHealAmountRate = new CryptoFloat("Skill_Resurrectionlight_Amount");
	CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Resurrectionlight_For");
	CryptoFloat encrypted_fResSkillDefRate = new CryptoFloat("Skill_Resurrectionlight_Def");

	private float fHealAmountRate
	{
		get { return encrypted_fHealAmountRate.value; }
		set { encrypted_fHealAmountRate.value = value; }
	}
	private float fForSeconds
	{
		get { return encrypted_fForSeconds.value; }
		set { encrypted_fForSeconds.value = value; }
	}
	private float fResSkillDefRate
	{
		get { return encrypted_fResSkillDefRate.value; }
		set { encrypted_fResSkillDefRate.value = value; }
	}

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init(rs, strAnim, InOwner, InGC);

		fHealAmountRate = rs.Param_1 / 100.0f;
		// All three parameters are divided by 100, the duration included, so a Param_2 of 500
		// gives 5 seconds.
		fForSeconds = rs.Param_2 / 100.0f;
		fResSkillDefRate = rs.Param_3 / 100.0f;

		// 이펙트 프리캐시 붙이기
		EffectPool.instance.ForcePrecache(1074, 1);
		EffectPool.instance.ForcePrecache(1075, 1);
		EffectPool.instance.ForcePrecache(1076, 1);
		EffectPool.instance.ForcePrecache(1002, 1);
	}

	public override void Active()
	{
		// Returning here also skips base.Active.
		if (GC.battleState != GameController.BattleState.BattleBegin) return;

		base.Active();

		// 시전자 이펙트 출력
		Effect proEffect = EffectPool.instance.GetEffect(1074, Owner.gameObject, true);
		proEffect.PlayEffect(new Vector3(Owner.transform.localPosition.x, Owner.transform.localPosition.y, Owner.transform.localPosition.z));

		// 죽은 아군 찾기
		bool bRevive = false;
		int tCnt = GC.GetUnitNum();
		for (int i = 0; i < tCnt; ++i)
		{
			Unit unit = GC.GetUnit(i);
			if (unit.GetTeamIndex() != Owner.GetTeamIndex()) continue;
			if (unit.bIsDied == false) continue;
			if (Owner.AreaIndex != unit.AreaIndex) continue;
			if (unit.Owner != null) continue;
			if (!Owner.IsInSiteRange(unit)) continue;

			// The ally is revived with a share of max HP, so Param_1 of 50 and max HP 1000 give
			// 500. Only the first qualifying ally is revived.
			unit.Revive(unit.GetMaxHP() * fHealAmountRate, null);
			bRevive = true;
			break;
		}

		// 부활할 자가 없으면 덤으로 방어력 버프
		if (bRevive == false)
		{
			// The buff uses a wider filter than the revive search: any living ally in site range,
			// with no area or Owner check.
			for (int i = 0; i < tCnt; ++i)
			{
				Unit unit = GC.GetUnit(i);
				if (unit.GetTeamIndex() != Owner.GetTeamIndex()) continue;
				if (unit.bIsDied == true) continue;
				if (!Owner.IsInSiteRange(unit)) continue;

				AddTarget(unit, null);

				// 원하는 이펙트 붙이기는 여기서 해주면 된다.
				Effect proResurrection = EffectPool.instance.GetEffect(1002, unit.gameObject, true);
				proResurrection.PlayEffect(new Vector3(unit.transform.localPosition.x, unit.transform.localPosition.y, unit.transform.localPosition.z));
			}
		}
	}

	public override float GetDefLevel(Unit ut)
	{
		return fResSkillDefRate;
	}

	public override bool IsUsableAI_CheckExistEnemy()
	{
		///// 피아 판정시 부활관련 스킬일 경우 빈공간도 지정할 수 있으므로 모든 스킬에 대해 AI사용시 타겟 체크를 하지 않도록 함
	    return true;
	}

	public override bool IsUsableAI()
	{
		if (base.IsUsableAI() == false)
			return false;

		// 근처에 죽은 아군이 있으면 확률을 올린다.
		int tProbability = 0;
		int tNeighborAlliedCnt = 0;
		int tCnt = GC.GetUnitNum();
		for (int i = 0; i < tCnt; ++i)
		{
			Unit u = GC.GetUnit(i);
			if (u.GetTeamIndex() != Owner.GetTeamIndex()) continue;
			if (u.bIsDied == false) continue;
			if (Owner.AreaIndex != u.AreaIndex) continue;
			if (u.Owner != null) continue;
			if (!Owner.IsInSiteRange(u)) continue;

			++tNeighborAlliedCnt;
		}

		// The value is out of 1000. Three or more dead allies give 800, 2 give 600, 1 gives 200,
		// and none leaves 0.
		if (tNeighborAlliedCnt > 2)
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
			// A target is kept while StartTime + fForSeconds >= now. A successful removal leaves i
			// unchanged.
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
