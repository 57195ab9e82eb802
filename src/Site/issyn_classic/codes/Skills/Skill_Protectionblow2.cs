/*
 * Strikes one enemy, holds it in AIController.State.None for fForSeconds with a Sleep effect, and
 * deals damage to it every second. Action chooses TargetEnemy, or returns early when none is
 * found. Active fires a projectile or calls GC.Attack, then adds the enemy as a target. EnterUnit
 * applies the state and effect, and LeaveUnit turns the effect off. Tick deals one pulse per
 * second and removes a target when it dies or its time runs out. fTickDamageRate scales both the
 * first hit, through CalcSkillDamage, and every pulse.
 */
using UnityEngine;


public class Skill_Protectionblow2 : Skill
{
		CryptoFloat	encryptedfForSeconds = new CryptoFloat ( "Skill_Protectionblow2_ForSeconds" );
		CryptoFloat	encryptedfTickDamageRate = new CryptoFloat ( "Skill_Protectionblow2_TickDamageRate" );

		float	fForSeconds {
			get{ return encryptedfForSeconds.value; }
			set{ encryptedfForSeconds.value = value; }
		}
		float	fTickDamageRate {
			get{ return encryptedfTickDamageRate.value; }
			set{ encryptedfTickDamageRate.value = value; }
		}
	
	private	Unit		TargetEnemy = null;

	private Effect		BindingEff = null;


	public Skill_Protectionblow2()	{}

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );
		
		fForSeconds = rs.Param_1;
		// Param_2 = 40 gives 0.4, used for the first hit and for each pulse.
		fTickDamageRate = rs.Param_2 / 100.0f;
		
		if( Res_Skill.BulletResID > 0 )
			Singleton<ProjectilePool>.instance.ForcePrecacheProj( Res_Skill.BulletResID, 1 );
		
		Singleton<EffectPool>.instance.ForcePrecache( (int)ResEffect.eNormalEffectID.Sleep, 1 );
	}
	
	public override void Action()
	{
		// pick the visible enemy in sight range whose own target has the lowest HP
		TargetEnemy = null;
		// Starting at float.MaxValue lets the first qualifying enemy win. Later enemies replace it
		// only if their target's HP is strictly lower.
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
		
		// The fallback takes the first living enemy in unit order, skipping the creature,
		// visibility, range and target checks.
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
		// Active relies on Action having found a target; otherwise it does nothing.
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
		// On success, the Sleep effect plays and StartTime is moved back by fForSeconds minus
		// fActual, so Tick ends the target earlier. On failure, the unit is removed without an
		// effect.
		if( ut.SetDistemperature( AIController.State.None, Time.time, fForSeconds, out fActual ) )
		{
			BindingEff = Singleton<EffectPool>.instance.GetEffect( (int)ResEffect.eNormalEffectID.Sleep, ut.gameObject );
			if( BindingEff != null )	BindingEff.PlayEffect( ut.transform.localPosition );

			Skill.TargetElement te = FindTarget( ut );
			if( te != null )	te.StartTime -= fForSeconds - fActual;
		}
		else
		{
			RemoveTarget( ut );
		}
	}
	
	public override void LeaveUnit( Unit ut )
	{
		base.LeaveUnit( ut );

		// Only an effect that is still active is turned off.
		if( BindingEff != null && BindingEff.isActive )
			BindingEff.TurnOffEffect();
	}
	
	public override bool CalcSkillDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical )
	{
		fDamage = fDamage * fTickDamageRate;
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
			
			// Any teammate under an HP rate of 0.2 raises the chance from 500 to 800 out of 1000.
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
		for( int i=0; i<Targets.Count; ++i )
		{
			// A target gets at most one pulse per Tick, worth GetBasicD times fTickDamageRate;
			// with 100 and 0.4 that is 40 before TakeDamage. TickTime moves by exactly 1 second,
			// so missed pulses arrive on later Ticks.
			if( Targets[ i ].TickTime + 1.0f <= Time.time )
			{
				float fDamage = Utility.Game.GetBasicD( Owner, Targets[ i ].Target ) * fTickDamageRate;
				bool IsCritical = false;
				Targets[ i ].Target.TakeDamage( Owner, ref fDamage, ref IsCritical, this, false );
				
				Targets[ i ].TickTime += 1.0f;
			}
		}
		
		for( int i=0; i<Targets.Count; )
		{
			// A dead target is removed at once. Otherwise it leaves fForSeconds after its
			// StartTime, which EnterUnit may have moved back.
			if( ( Targets[ i ].Target.bIsDied || Targets[ i ].StartTime + fForSeconds < Time.time ) )
			{
				if( RemoveTarget( Targets[ i ].Target ) )
					continue;
			}

			++i;
		}
	}
}
