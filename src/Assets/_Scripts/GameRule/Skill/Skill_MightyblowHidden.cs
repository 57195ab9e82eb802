/*
 * Strike on the owner's current target whose damage multiplier depends on whether the owner is
 * hidden: Param_2 percent when hidden, Param_1 percent otherwise. IsUsable, Action and Active pick
 * the target, face it and fire a projectile or attack directly, and CalcSkillDamage chooses the
 * multiplier.
 */
using UnityEngine;

public class Skill_MightyblowHidden : Skill
{
	private Unit	TargetEnemy;

	private CryptoFloat	encrypted_fAttackRate			= new CryptoFloat( "Skill_MightyblowHidden_Atk" );
	private CryptoFloat	encrypted_fAttackRateWhenHidden	= new CryptoFloat( "Skill_MightyblowHidden_Atk" );

	private float	fAttackRate			{ get { return encrypted_fAttackRate.value; } set { encrypted_fAttackRate.value = value; } }
	private float	fAttackRateWhenHidden	{ get { return encrypted_fAttackRateWhenHidden.value; } set { encrypted_fAttackRateWhenHidden.value = value; } }

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );

		fAttackRate			= rs.Param_1 / 100.0f;
		fAttackRateWhenHidden	= rs.Param_2 / 100.0f;

		// A projectile is precached only when the resource defines one; Active uses the same test
		// to choose projectile or direct attack.
		if( Res_Skill.BulletResID > 0 )
		{
			Singleton<ProjectilePool>.instance.ForcePrecacheProj( Res_Skill.BulletResID, 1 );
		}
	}

	public override bool IsUsable()
	{
		if( !base.IsUsable() )
		{
			return false;
		}

		// target
		Reason_CannotUse	= Reason.NoTarget;
		// Target must be set, not on the owner's team and within attack range; Reason_CannotUse
		// names the failing check.
		TargetEnemy			= Owner.TargetUnit;
		if( TargetEnemy == null )
		{
			return false;
		}

		if( TargetEnemy.GetTeamIndex() == Owner.GetTeamIndex() )
		{
			return false;
		}

		// neart the target
		Reason_CannotUse	= Reason.FarTarget;
		return Owner.IsInAttackRange( TargetEnemy );
	}

	public override bool IsUsableAI()
	{
		if( !base.IsUsableAI() )
			return false;

		#region AI 구현
		bool	bUse	= Utility.Math.IsInRandom( 500, 1000 );
		return bUse;
		#endregion
	}

	public override void Action()
	{
		// Re-reads the target so Active hits whoever the owner targets now; with no target base
		// Action is skipped.
		TargetEnemy	= Owner.TargetUnit;
		if( TargetEnemy == null )
		{
			return;
		}

		Owner.transform.LookAt( TargetEnemy.transform.localPosition );

		base.Action();
	}

	public override void Active()
	{
		base.Active();

		// stabbing
		if( Res_Skill.BulletResID > 0 )
		{
			Projectile	proj	= Singleton<ProjectilePool>.instance.GetProjectile( Res_Skill.BulletResID );
			proj.SetTargetAndPlay( TargetEnemy, Owner, Owner.transform.localPosition, GC, this );
		}
		else
		{
			GC.Attack( Owner, TargetEnemy, this );
		}
	}

	public override bool CalcSkillDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical )
	{
		// Hidden state is read when CalcSkillDamage runs, not when the skill is cast. Example:
		// Param_1 150 and Param_2 300 turn 20 damage into 30 unhidden or 60 hidden.
		if( Owner.bIsHidden )
		{
			fDamage = fDamage * fAttackRateWhenHidden;
		}
		else
		{
		fDamage = fDamage * fAttackRate;
	}

		return true;
	}
}
