using UnityEngine;

// 재편성 스킬
// 재소환 대기시간을 초기화 시켜 바로 재소환 한다.
// 휘하병력 주검 시간을 통해 발동 판단 시킨다.

public class Skill_Reorganization : Skill
{
	/// <summary>
	/// This holds the servant death time seen at the last use.
	/// </summary>
	private float fServantDiedTime = 0.0f;
	public override bool IsUsableAI()
	{
		if (base.IsUsableAI() == false)
			return false;

		// 휘하병력 주검을 한적이 없으면 취소 처리
		if (Owner.fServantDiedTime <= 0.01f) return false;

		// 마지막 사용 이후 휘하병력 주검이 없으면 사용안함 처리
		if (Owner.fServantDiedTime <= fServantDiedTime) return false;
		
		// 아닐 경우 사용 가능 표시
		return true;
	}

	public override void Active()
	{
		base.Active();
		// It is recorded before the reset, so the next use needs a newer servant death.
		fServantDiedTime = Owner.fServantDiedTime;

		// 소환 쿨타임 초기화 시켜 즉시 재소환 되도록 처리
		if (Owner.CalledSkill != null) Owner.CalledSkill.ResetCoolTime(1.0f);
	}
}
