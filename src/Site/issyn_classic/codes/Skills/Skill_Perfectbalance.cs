/*
 * Gives living allies in the owner's sight range a timed aura, and plays a pulse effect on each
 * one every two seconds. When Owner.IsFriend is 0, Action first sets StartTime to now on every
 * Skill_Perfectbalance held by qualifying living creature teammates. Active plays the field
 * effects and adds the allies as targets. The TakeDamage hook zeroes any damage that arrives with
 * a skill, and Tick removes each target after fForSeconds.
 */
using UnityEngine;


public class Skill_Perfectbalance : Skill
{
		CryptoFloat	encrypted_fForSeconds = new CryptoFloat ( "Skill_Perfectbalance_For" );

	float	fForSeconds {
		get{ return encrypted_fForSeconds.value; }
		set{ encrypted_fForSeconds.value = value; }
	}
		

	public Skill_Perfectbalance()	{}

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );
		
		fForSeconds = rs.Param_1;

		Singleton<EffectPool>.instance.ForcePrecache( (int)ResEffect.eNormalEffectID.FieldAura1, 1 );
		Singleton<EffectPool>.instance.ForcePrecache( (int)ResEffect.eNormalEffectID.FieldAura3, 1 );
		Singleton<EffectPool>.instance.ForcePrecache( (int)ResEffect.eNormalEffectID.PerfectBalance_Tick, 4 );
	}

	public override void Action()
	{
		base.Action();
		
		if( Owner.IsFriend == 0 )
		{
			for( int i=0; i<GC.GetUnitNum(); ++i )
			{
				Unit ut = GC.GetUnit( i );
				if( ut.GetTeamIndex() == Owner.GetTeamIndex() && !ut.bIsDied && ut.bCreature && ut.IsFriend == 0 )
				{
					// The exact runtime type is matched in both ActiveSkills and AutoSkills. This
					// copy is included too when the owner itself passes the team checks.
					for( int j=0; j<ut.ActiveSkills.Count; ++j )
					{
						if( ut.ActiveSkills[ j ].GetType() == typeof( Skill_Perfectbalance ) )
							ut.ActiveSkills[ j ].StartTime = Time.time;
					}
					
					for( int j=0; j<ut.AutoSkills.Count; ++j )
					{
						if( ut.AutoSkills[ j ].GetType() == typeof( Skill_Perfectbalance ) )
							ut.AutoSkills[ j ].StartTime = Time.time;
					}
				}
			}
		}
	}

	public override void Active()
	{
		base.Active();

		Effect eff = Singleton<EffectPool>.instance.GetEffect( (int)ResEffect.eNormalEffectID.FieldAura1, Owner.gameObject );
		eff.PlayEffect( Owner.transform.localPosition );
		
		for( int i=0; i<GC.GetUnitNum(); ++i )
		{
			Unit ut = GC.GetUnit( i );
			if( ut.GetTeamIndex() == Owner.GetTeamIndex() && !ut.bIsDied && Owner.IsInSiteRange( ut ) )
			{
				Effect eff_aura = Singleton<EffectPool>.instance.GetEffect( (int)ResEffect.eNormalEffectID.FieldAura3, ut.gameObject );
				eff_aura.PlayEffect( ut.transform.localPosition );

				AddTarget( ut );
			}
		}
	}

	public override bool TakeDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk )
	{
		if( sk != null )
		{
			// Damage that comes with a skill is zeroed, while damage with sk null keeps its value;
			// true is returned in both cases.
			fDamage = 0;
		}

		return true;
	}

	public override bool IsUsableAI()
	{
		if( !base.IsUsableAI() )
			return false;
		
		int iTeamCount = 0;
		int perIndex = 0;
		
		for( int i=0; i<GC.GetUnitNum(); ++i )
		{
			Unit ut = GC.GetUnit( i );
			if( ut.GetTeamIndex() == Owner.GetTeamIndex() && !ut.bIsDied )
				++iTeamCount;
		}
		
		// The chance out of 1000 grows with the number of living teammates, the owner included
		// while alive: 4 or more give 800, 2 or 3 give 600, 1 gives 200, and 0 leaves perIndex at
		// 0.
		if( iTeamCount > 3 )
			perIndex = 800;
		else if ( iTeamCount > 1 )
			perIndex = 600;
		else if ( iTeamCount > 0 )
			perIndex = 200;
		
		bool bUsable = Utility.Math.IsInRandom( perIndex, 1000 );
		return bUsable;
	}

	protected override void Tick( )
	{
		for( int i=0; i<Targets.Count; ++i )
		{
			// TickTime moves forward by exactly 2 seconds per pulse, so after a long gap one pulse
			// fires per Tick until it catches up. Dead targets get no pulse and their TickTime
			// stays put.
			if( Targets[ i ].TickTime + 2.0f <= Time.time && !Targets[ i ].Target.bIsDied )
			{
				Effect eff_tick = Singleton<EffectPool>.instance.GetEffect( (int)ResEffect.eNormalEffectID.PerfectBalance_Tick, Targets[ i ].Target.gameObject );
				eff_tick.PlayEffect( Targets[ i ].Target.transform.localPosition );

				Targets[ i ].TickTime += 2.0f;
			}
		}
		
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
