/*
 * Single strong hit on the owner's current target, with skill damage multiplied by Param_1
 * percent. IsUsable requires a target not on the owner's team and within attack range, setting
 * Reason_CannotUse for a refusal; Action faces the target before running base Action; Active fires
 * a projectile when the resource defines one, or attacks directly. CalcSkillDamage applies the
 * multiplier.
 */
using UnityEngine;

public class Skill_Mightyblow : Skill
{
	private Unit	TargetEnemy;
	private CryptoFloat	encrypted_fAttackLevel		= new CryptoFloat( "Skill_Mightyblow_Atk" );
	private float	fAttackLevel	{ get { return encrypted_fAttackLevel.value; } set { encrypted_fAttackLevel.value = value; } }

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );

		fAttackLevel = rs.Param_1 / 100.0f;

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
		// Reason_CannotUse is set before each check so a false return reports the check that
		// failed; passing all checks leaves it at FarTarget.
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
		// Fixed 500 out of 1000 once base conditions pass.
		bool	bUse	= Utility.Math.IsInRandom( 500, 1000 );
		return bUse;
		#endregion
	}

	public override void Action()
	{
		// The target is re-read so the hit goes to whoever the owner targets now; with no target
		// base Action is skipped.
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
			// Both the projectile path and the direct path pass this skill along with the attack.
			proj.SetTargetAndPlay( TargetEnemy, Owner, Owner.transform.localPosition, GC, this );
		}
		else
		{
			GC.Attack( Owner, TargetEnemy, this );
		}
	}

	public override bool CalcSkillDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical )
	{
		fDamage = fDamage * fAttackLevel;

		return true;
	}
}
