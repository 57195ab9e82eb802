/*
 * The owner casts this skill on itself to raise attack speed and critical rate for a set time.
 * Init converts Param_2 and Param_3 from percentages and precaches two effects. Active plays them
 * on the owner and adds it as a target, and Tick releases it when the duration has passed. The AI
 * decides by chance, with a higher value when a living enemy is within the owner's attack range.
 */
using UnityEngine;

// 일격난타 스킬
// 지정한 시간동안 초당공격속도, 치명타 기대치가 오른다.

public class Skill_Quickblow : Skill
{
	CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Quickblow_For");
	CryptoFloat encrypted_fAttackSpeedRate = new CryptoFloat("Skill_Quickblow_Speed");
	CryptoFloat encrypted_fCriticalRate = new CryptoFloat("Skill_Quickblow_Critical");

	private float fForSeconds
	{
		get { return encrypted_fForSeconds.value; }
		set { encrypted_fForSeconds.value = value; }
	}
	private float fAttackSpeedRate
    {
        get { return encrypted_fAttackSpeedRate.value; }
        set { encrypted_fAttackSpeedRate.value = value; }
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
        // Param_2 of 30 becomes 0.3. GetCriticalRate and GetAttackSpeed return these rates
        // unchanged for any unit passed in.
        fAttackSpeedRate = rs.Param_2 / 100.0f;
        fCriticalRate = rs.Param_3 / 100.0f;

		// 이펙트 프리캐시 붙이기
		EffectPool.instance.ForcePrecache(1030, 1);
		EffectPool.instance.ForcePrecache(1031, 1);
	}

	public override bool IsUsableAI()
	{
		if (base.IsUsableAI() == false)
			return false;

		// 근처에 적이 있으면 확률을 올린다.
		int tProbability = 300;
		int tCnt = GC.GetUnitNum();
		for (int i = 0; i < tCnt; ++i)
		{
			Unit u = GC.GetUnit(i);
			if (u.GetTeamIndex() == Owner.GetTeamIndex()) continue;
			if (u.bIsDied) continue;
			if (Owner.IsInAttackRange(u))
			{
				tProbability = 600;
				break;
			}
		}

		bool IsUse = Utility.Math.IsInRandom(tProbability, 1000);

		return IsUse;
	}

	public override float GetCriticalRate(Unit ut)
	{
		return fCriticalRate;
	}
	public override float GetAttackSpeed(Unit ut)
	{
		return fAttackSpeedRate;
	}
	public override void Active()
	{
		base.Active();

		// 스킬 발동 시작
		Effect proEffect = EffectPool.instance.GetEffect(1030, Owner.gameObject, true);
		proEffect.PlayEffect(new Vector3(Owner.transform.localPosition.x, Owner.transform.localPosition.y, Owner.transform.localPosition.z));
		Effect magEffect = EffectPool.instance.GetEffect(1031, Owner.gameObject, true);
		magEffect.PlayEffect(new Vector3(Owner.transform.localPosition.x, Owner.transform.localPosition.y, Owner.transform.localPosition.z));

		AddTarget(Owner, null);
	}

	protected override void Tick()
	{
		// 시간 설정한거 다 되면 풀어준다.
		for (int i = 0; i < Targets.Count; )
		{
			// A target is kept while StartTime + fForSeconds >= now. After a successful removal, i
			// stays put so the entry now at i is checked.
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
