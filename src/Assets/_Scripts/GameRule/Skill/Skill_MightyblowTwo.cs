/*
 * Two-hit strike on the owner's current target: Active hits once at once and, if the skill's
 * GameObject is active, starts a coroutine that hits again after Param_2 seconds. Both hits are
 * multiplied by Param_1 percent in CalcSkillDamage. TargetEnemy is shared by IsUsable, Action,
 * Active and the coroutine, so the delayed hit goes to whatever it holds when the wait ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Skill_MightyblowTwo : Skill
{
	private Unit	TargetEnemy;

	private CryptoFloat	encrypted_fAttackLevel		= new CryptoFloat( "Skill_MightyblowTwo_Atk" );
	private CryptoFloat	encrypted_DelaySeconds	= new CryptoFloat( "Skill_MightyblowTwo_Seconds" );

	private float	fAttackLevel		{ get { return encrypted_fAttackLevel.value; } set { encrypted_fAttackLevel.value = value; } }
	private float	DelaySeconds	{ get { return encrypted_DelaySeconds.value; } set { encrypted_DelaySeconds.value = value; } }

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );

		fAttackLevel = rs.Param_1 / 100.0f;
		DelaySeconds		= rs.Param_2;

		if( Res_Skill.BulletResID > 0 )
		{
			// Two projectiles are precached, one per hit.
			Singleton<ProjectilePool>.instance.ForcePrecacheProj( Res_Skill.BulletResID, 2 );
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

		// Unity cannot start a coroutine on an inactive GameObject, so in that case the second hit
		// does not happen.
		if( base.gameObject.activeSelf )
		{
			StartCoroutine( DelayAttack() );
		}
	}

	private IEnumerator DelayAttack()
	{
        // WaitForSeconds counts scaled game time.
        yield return new WaitForSeconds(DelaySeconds);

		// The second hit requires only a non-null TargetEnemy.
		if( TargetEnemy != null )
		{
			// With DelaySeconds 0 the second hit uses GC.Attack even when a projectile resource
			// exists.
			if( Res_Skill.BulletResID > 0 && DelaySeconds > 0 )
			{
				Projectile	proj	= Singleton<ProjectilePool>.instance.GetProjectile( Res_Skill.BulletResID );
				proj.SetTargetAndPlay( TargetEnemy, Owner, Owner.transform.localPosition, GC, this );
			}
			else
			{
				GC.Attack( Owner, TargetEnemy, this );
			}
		}
	}

	public override bool CalcSkillDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical )
	{
		// Example: Param_1 120 gives 1.2 for each hit, so two hits of 50 become 60 each.
		fDamage = fDamage * fAttackLevel;

		return true;
	}
}
