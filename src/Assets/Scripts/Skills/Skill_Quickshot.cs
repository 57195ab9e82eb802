/*
 * Fires the skill's projectile at the owner's current target when that target is an enemy within
 * attack range. IsUsable caches the target in TargetEnemy, and Action refreshes it and turns the
 * owner to face it before base.Action. Active launches the projectile from the owner's position
 * only when the skill has a positive BulletResID.
 */
using UnityEngine;

public class Skill_Quickshot : Skill
{
	Unit TargetEnemy;

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init(rs, strAnim, InOwner, InGC);

		// 리소스 가져오기 미리 하기
		if (Res_Skill.BulletResID > 0)
		{
			ProjectilePool.instance.ForcePrecacheProj(Res_Skill.BulletResID, 1);
		}
	}

	public override bool IsUsable()
	{
		// 사용 가능한지 검토
		if (!base.IsUsable()) return false;

		// Reason_CannotUse is set before each check, so a false return carries the reason for the
		// check that failed. A null or same-team target gives NoTarget, and an out-of-range one
		// gives FarTarget.
		Reason_CannotUse = Skill.Reason.NoTarget;
		TargetEnemy = Owner.TargetUnit;
		if (TargetEnemy == null) return false;
		if (TargetEnemy.GetTeamIndex() == Owner.GetTeamIndex()) return false;

		Reason_CannotUse = Skill.Reason.FarTarget;
		
		return Owner.IsInAttackRange(TargetEnemy);
	}

	public override bool IsUsableAI()
	{
		if (base.IsUsableAI() == false)
			return false;

		bool IsUse = Utility.Math.IsInRandom(500, 1000);

		return IsUse;
	}

	public override void Action()
	{
		TargetEnemy = Owner.TargetUnit;

		// Without a target, Action returns before base.Action, so nothing is cast.
		if (TargetEnemy == null)
			return;

		// 시전 전에 적을 바라보도록 해줌
		Owner.transform.LookAt(TargetEnemy.transform.localPosition);

		base.Action();
	}

	public override void Active()
	{
		base.Active();

		if (Res_Skill.BulletResID > 0)
		{
			Projectile tmpProj = ProjectilePool.instance.GetProjectile(Res_Skill.BulletResID);
			tmpProj.SetTargetAndPlay(TargetEnemy, Owner, Owner.transform.localPosition, GC, this);
		}
	}

	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical)
	{
		return true;
	}
}
