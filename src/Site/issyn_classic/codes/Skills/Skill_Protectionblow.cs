/*
 * Strikes one enemy with a scaled hit and puts it into the Freezing state for a set time. Action
 * picks TargetEnemy and turns the owner toward it; if none is found it returns before base.Action.
 * Active then fires a projectile or calls GC.Attack and adds the enemy as a target. EnterUnit
 * applies the state, and Tick removes the target after fForSeconds. CalcSkillDamage multiplies
 * this skill's damage by fAttackLevelIncrease.
 */
using UnityEngine;


public class Skill_Protectionblow : Skill
{
		CryptoFloat	encrypted_fAttackLevelIncrease = new CryptoFloat ( "Skill_Protectionblow_Atk" );
		CryptoFloat	encrypted_fForSeconds = new CryptoFloat ( "Skill_Protectionblow_For" );
	
	private	Unit		TargetEnemy = null;

	float	fAttackLevelIncrease {
		get{ return encrypted_fAttackLevelIncrease.value; }
		set{ encrypted_fAttackLevelIncrease.value = value; }
	}
	float	fForSeconds {
		get{ return encrypted_fForSeconds.value; }
		set{ encrypted_fForSeconds.value = value; }
	}
		
	
	public Skill_Protectionblow()	{}

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );
		
		// Param_1 = 150 gives a factor of 1.5 on this skill's damage.
		fAttackLevelIncrease = (float)(rs.Param_1 / 100.0f);
		fForSeconds = rs.Param_2;
		
		if( Res_Skill.BulletResID > 0 )
			Singleton<ProjectilePool>.instance.ForcePrecacheProj( Res_Skill.BulletResID, 1 );
	}
	
	public override void Action()
	{
		// pick the visible enemy in sight range whose own target has the lowest HP
		TargetEnemy = null;
		// Starting at float.MaxValue lets the first qualifying enemy win. Later enemies replace it
		// only if their target's HP is strictly lower, so ties keep the earlier unit.
		double	fNearTarget = float.MaxValue;
		
		for( int i=0; i<GC.GetUnitNum(); ++i )
		{
			Unit ut = GC.GetUnit( i );
			if( !ut.bIsDied && ut.bCreature && ut.GetTeamIndex() != Owner.GetTeamIndex() )
			{
				if( ut.bIsDetected || !ut.bIsHidden )
				{
					if( Owner.IsInSiteRange( ut ) && ut.TargetUnit != null )
					{
						if( fNearTarget > ut.TargetUnit.fHP )
						{
							fNearTarget = ut.TargetUnit.fHP;
							TargetEnemy = ut;
						}
					}
				}
			}
		}
		
		// The fallback takes the first living enemy in unit order, without the creature,
		// visibility, range or target checks.
		if( TargetEnemy == null )
		{
			for( int i=0; i<GC.GetUnitNum(); ++i )
			{
				Unit ut = GC.GetUnit( i );
				if( !ut.bIsDied && ut.GetTeamIndex() != Owner.GetTeamIndex() )
				{
					TargetEnemy = ut;
					break;
				}
			}
		}
			
		if( TargetEnemy == null )
			return;

		Owner.transform.LookAt( TargetEnemy.transform.localPosition );

		base.Action();
	}

	public override void Active()
	{
		// Without a target chosen by Action, nothing fires and no target is added.
		if( TargetEnemy == null )
			return;

		base.Active();
	
		if( Res_Skill.BulletResID > 0 )
		{
			Projectile Proj = Singleton<ProjectilePool>.instance.GetProjectile( Res_Skill.BulletResID );
			Proj.SetTargetAndPlay( TargetEnemy, Owner, Owner.transform.localPosition, GC, this, 0, false );
		}
		else
		{
			GC.Attack( Owner, TargetEnemy, this );
		}

		AddTarget( TargetEnemy );
	}

	public override bool IsUsable()
	{
		if( !base.IsUsable() )
			return false;

		// Set before the scan, so a false result reports NoTarget.
		Reason_CannotUse = Skill.Reason.NoTarget;

		for( int i=0; i<GC.GetUnitNum(); ++i )
		{
			Unit ut = GC.GetUnit( i );
			if( !ut.bIsDied && ut.bCreature && ut.GetTeamIndex() != Owner.GetTeamIndex() )
			{
				if( ut.bIsDetected || !ut.bIsHidden )
				{
					return true;
				}
			}
		}
		
		return false;
	}

	public override void EnterUnit( Unit ut )
	{
		base.EnterUnit( ut );

		float fActual = 0.0f;
		// If the state cannot be applied, the unit is dropped at once. If fActual comes back below
		// fForSeconds, StartTime is moved back by the difference so Tick removes the target
		// sooner; for example, 5 and 3 shift it back by 2 seconds.
		if( !ut.SetDistemperature( AIController.State.Freezing, Time.time, fForSeconds, out fActual ) )
		{
			RemoveTarget( ut );
		}
		else
		{
			Skill.TargetElement te = FindTarget( ut );
			if( te != null )	te.StartTime -= fForSeconds - fActual;
		}
	}
	
	public override void LeaveUnit( Unit ut )
	{
		base.LeaveUnit( ut );
	}
	
	public override bool CalcSkillDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical )
	{
		fDamage = fDamage * fAttackLevelIncrease;
		return true;
	}

	public override bool IsUsableAI()
	{
		if( !base.IsUsableAI() )
			return false;
		
		int perIndex = 500;
		
		for( int i=0; i<GC.GetUnitNum(); ++i )
		{
			Unit ut = GC.GetUnit( i );
			if( ut.GetTeamIndex() != Owner.GetTeamIndex() )
				continue;
				
			float fRate = ut.GetHPRate();
			
			// Any teammate, the owner included, under an HP rate of 0.2 raises the chance from 500
			// to 800 out of 1000.
			if( fRate < 0.2f )
			{
				perIndex = 800;
				break;
			}
		}
		
		bool bUsable = Utility.Math.IsInRandom( perIndex, 1000 );
		
		return bUsable;
	}



	protected override void Tick( )
	{
		for( int i=0; i<Targets.Count; )
		{
			if( Targets[ i ].StartTime + fForSeconds < Time.time )
			{
				if( RemoveTarget( Targets[ i ].Target ) )
					continue;
			}

			++i;
		}
	}
}
