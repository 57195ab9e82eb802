using UnityEngine;

// 피해감소 스킬
// 지정한 퍼센트만큼 피격 전 전체 데미지가 감소한다.

public class Skill_Reducedamage : Skill
{
	CryptoFloat encrypted_fReduceRate = new CryptoFloat("Skill_Reducedamage_rate");

	private float fReduceRate
    {
        get { return encrypted_fReduceRate.value; }
        set { encrypted_fReduceRate.value = value; }
    }

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init(rs, strAnim, InOwner, InGC);

		// The rate is stored negative. Param_1 20 gives -0.2, so damage 100 becomes 100 + 100 ×
		// -0.2 = 80. Values above 100 push damage below zero.
		fReduceRate = -1.0f * rs.Param_1 / 100.0f;
	}

	protected override void StartSkill()
    {
        AddTarget(Owner, null);
    }

    public override void Action(){}

	// 피격 전 데미지 계산 함수
	public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
	{
		// return false: 데미지 계산 처리 더이상 카운링없음 ,  true: 다음데미지 계산 처리
		fDamage = fDamage + (fDamage * fReduceRate);
		// Returning true lets later damage handlers still run.
		return true;
	}
}
