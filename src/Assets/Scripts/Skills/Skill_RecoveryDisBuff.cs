/*
 * A passive skill keeps its owner as a target from StartSkill. Whenever a Buff-type skill from the
 * owner's team is removed, it heals the owner by a share of its max HP.
 */
using UnityEngine;

public class Skill_RecoveryDisBuff : Skill
{
	CryptoFloat encrypted_fHealAmount = new CryptoFloat("Skill_RecoveryDisBuff_HP");

	private float fHealAmount
	{
		get { return encrypted_fHealAmount.value; }
		set { encrypted_fHealAmount.value = value; }
	}

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init(rs, strAnim, InOwner, InGC);

		fHealAmount = rs.Param_1 / 100.0f;
	}

	public override void Action()
	{
	}

	protected override void StartSkill()
	{
		AddTarget(Owner, null);
	}

	public override void PostRemoveBuffer(Unit ut, Skill sk)
	{
		// 아군이 호출한 것이 아니다
		if (sk.owner.GetTeamIndex() != Owner.GetTeamIndex()) return;

		if (sk.buffType == ResSkill.eBuffType.Buff)
		{
			// Param_1 of 10 gives 0.1, so a max HP of 2000 heals 200.
			Owner.HealHP(Owner, Owner.GetMaxHP() * fHealAmount, false);
		}
	}
}
