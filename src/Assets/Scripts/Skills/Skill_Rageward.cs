/*
 * A one-time automatic ward gives allies near the owner, including the owner, an attack speed rate
 * and plays a pulse effect on each living target every three seconds. It makes the owner die when
 * the duration ends. Init sets the interval and marks the skill automatic. Action calls Active
 * directly, records StartTime and sets bIsUsed, after which IsUsable and IsUsableAI both return
 * false.
 */
using UnityEngine;

// 증오의 가호 스킬
// 시전자를 수호하여 초당 공격속도 증가

public class Skill_Rageward : Skill
{
	float fTickSeconds = 0;
	bool bIsUsed;

	CryptoFloat encrypted_fAttackSpeedRate = new CryptoFloat("Skill_Rageward_Speed");
	CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Rageward_For");

	private float fAttackSpeedRate
    {
        get { return encrypted_fAttackSpeedRate.value; }
        set { encrypted_fAttackSpeedRate.value = value; }
    }
	private float fForSeconds
    {
        get { return encrypted_fForSeconds.value; }
        set { encrypted_fForSeconds.value = value; }
    }

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init(rs, strAnim, InOwner, InGC);

		fTickSeconds = 3.0f;

		fForSeconds = rs.Param_1;
        // Param_2 of 40 gives 0.4, and Param_1 is the duration in seconds.
        fAttackSpeedRate = rs.Param_2 / 100.0f;

		bIsAutoSkill = true;

		// 이펙트 프리캐시 붙이기
		EffectPool.instance.ForcePrecache(1039, 1);
		EffectPool.instance.ForcePrecache(1069, 4);
	}

	public override float GetAttackSpeed(Unit ut)
	{
		return fAttackSpeedRate;
	}
	public override void Active()
	{
		base.Active();

        // Targets are cleared before the ally scan, so only units found in this activation remain.
        RemoveAllTargets();

		// 스킬 발동 시작
		int tCnt = GC.GetUnitNum();
		for (int i = 0; i < tCnt; ++i)
		{
			Unit unit = GC.GetUnit(i);
			if (unit.GetTeamIndex() != Owner.GetTeamIndex()) continue;
			if (unit.bIsDied) continue;
			if (!Owner.IsInSiteRange(unit)) continue;
            
            AddTarget(unit, null);
		}

		Effect proEffect = EffectPool.instance.GetEffect(1039, Owner.gameObject, false);
		proEffect.PlayEffect(new Vector3(Owner.transform.localPosition.x, Owner.transform.localPosition.y, Owner.transform.localPosition.z));

		// 효과 넣었으면 Targets에도 넣는다.
		AddTarget(Owner, proEffect);
	}

	public override bool IsUsable()
	{
		// 자동 스킬 이므로
		return (bIsUsed == false) ? true : false;
	}

	public override bool IsUsableAI()
	{
		// 자동 스킬 이므로
		return (bIsUsed == false) ? true : false;
	}

	public override void Action()
	{
		Active();
		StartTime = Time.time;
		bIsUsed = true;
	}

	protected override void Tick()
	{
		// 시전자가 죽으면 타겟을 모두 삭제시킨다.
		if (Owner.bIsDied)
		{
			RemoveAllTargets();
			return;
		}

		// 발동중인 용도 품에 대한 관리 방식
		for (int i = 0; i < Targets.Count; ++i)
        {
			// A pulse plays when TickTime + 3 is reached. With TickTime 6, it plays at 9 or later
			// and TickTime becomes 9.
			if (Targets[i].TickTime + fTickSeconds > Time.time) continue;
			if (Targets[i].Target.bIsDied) continue;

			Effect tmpEff = EffectPool.instance.GetEffect(1069, Targets[i].Target.gameObject, true);
			tmpEff.PlayEffect(new Vector3(Targets[i].Target.transform.localPosition.x, Targets[i].Target.transform.localPosition.y, Targets[i].Target.transform.localPosition.z));

			Targets[i].TickTime += fTickSeconds;
		}

		for (int i = 0; i < Targets.Count; ++i)
        {
			// Any one expired target is enough to call Owner.Died(), and the loop stops after the
			// first.
			if (Targets[i].StartTime + fForSeconds >= Time.time) continue;
			
			Owner.Died();
			break;
		}
	}
}
