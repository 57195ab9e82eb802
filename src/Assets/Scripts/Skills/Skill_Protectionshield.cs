/*
 * Raises the owner's defense for a set time once its HP rate falls to a threshold. Init turns the
 * three table parameters into a fraction threshold, a duration in seconds and a defense rate, and
 * keeps them in CryptoFloat wrappers behind private properties. IsUsableAI compares the owner's HP
 * rate with the threshold. Active plays two effects and adds the owner as a target. Tick drops
 * targets whose time has run out.
 */
using UnityEngine;

// 방어막 스킬
// 지정한 체력 이하로 떨어질 시 지정한 시간만큼 방어가 오른다.

public class Skill_Protectionshield : Skill
{
	CryptoFloat encrypted_fUnderHP = new CryptoFloat("Skill_Protectionshield_Under");
	CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Protectionshield_For");
	CryptoFloat encrypted_fDefIncrease = new CryptoFloat("Skill_Protectionshield_def");

	private float fUnderHP
	{
		get { return encrypted_fUnderHP.value; }
		set { encrypted_fUnderHP.value = value; }
	}
	private float fForSeconds
    {
        get { return encrypted_fForSeconds.value; }
        set { encrypted_fForSeconds.value = value; }
    }
	private float fDefIncrease
    {
        get { return encrypted_fDefIncrease.value; }
        set { encrypted_fDefIncrease.value = value; }
    }

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init(rs, strAnim, InOwner, InGC);

		// Param_1 and Param_3 are percentages, so a Param_1 of 30 gives 0.3 and the AI casts at or
		// below a 0.3 HP rate. Param_2 is used unchanged as seconds.
		fUnderHP = rs.Param_1 / 100.0f;
        fForSeconds = rs.Param_2;
        fDefIncrease = rs.Param_3 / 100.0f;

		// 이펙트 프리캐시 붙이기
		EffectPool.instance.ForcePrecache(1001, 1);
		EffectPool.instance.ForcePrecache(1002, 1);
	}

	public override void EnterUnit(Unit ut)
	{
		base.EnterUnit(ut);
	}
	public override void LeaveUnit(Unit ut)
	{
		base.LeaveUnit(ut);
	}

	public override float GetDefLevel(Unit ut)
	{
		// ut: 체크 되는 Unit
		return fDefIncrease;
	}
	public override bool IsUsableAI()
	{
		// 현재 Owner 의 체력이 fUnderHP 이하로 떨어질때 스킬 사용
		float HPRate = Owner.GetHPRate();
		return (HPRate <= fUnderHP) ? true : false;
	}
	public override void Active()
	{
		base.Active();

		// 스킬 발동 시작
		Effect effect1 = EffectPool.instance.GetEffect(1001, Owner.gameObject, true);
		effect1.PlayEffect(new Vector3(Owner.transform.localPosition.x, Owner.transform.localPosition.y, Owner.transform.localPosition.z));
        Effect effect2 = EffectPool.instance.GetEffect(1002, Owner.gameObject, true);
		effect2.PlayEffect(new Vector3(Owner.transform.localPosition.x, Owner.transform.localPosition.y, Owner.transform.localPosition.z));

		AddTarget(Owner, null);
	}

	protected override void Tick()
	{
		// 시간 설정한거 다 되면 풀어준다.
		for (int i = 0; i < Targets.Count; )
		{
			// A target stays while StartTime + fForSeconds >= now, so one started at 10 with 5
			// seconds is kept through 15. After a successful RemoveTarget, i is left unchanged so
			// slot i is checked again.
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
