/*
 * Keeps the owner as a lasting target and adds each victim passed to PostAttack whose defense
 * level exceeds the attacker's attack level. GetDefLevel gives those victims a negative defense
 * level, while the owner always gets 0. Tick expires every target except the owner once
 * fForSeconds have passed since it was added.
 */
using UnityEngine;


public class Skill_Overspec : Skill
{
		CryptoFloat	encrypted_fForSeconds = new CryptoFloat ( "Skill_Overspec_For" );
		CryptoFloat	encrypted_fDefRate = new CryptoFloat ( "Skill_Overspec_Def" );

	float	fForSeconds {
		get{ return encrypted_fForSeconds.value; }
		set{ encrypted_fForSeconds.value = value; }
	}
	float	fDefRate {
		get{ return encrypted_fDefRate.value; }
		set{ encrypted_fDefRate.value = value; }
	}
		

	public Skill_Overspec()	{}

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );
		
		fForSeconds = rs.Param_1;
		// Param_2 = 15 gives a defense level of -0.15 for victims.
		fDefRate = -1 * rs.Param_2 / 100.0f;
	}
	
	protected override void StartSkill( )
	{
		AddTarget( Owner );
	}

	public override void Action()
	{
	}
	
	public override void PostAttack( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk )
	{
		if( Attacker.GetAttackLevel() < Victim.GetDefLevel() )
		{
			AddTarget( Victim );
		}
	}
	
	public override float GetDefLevel( Unit ut )
	{
		if( ut == Owner )
			return 0.0f;
	
		return fDefRate;
	}
	
	protected override void Tick( )
	{
		for( int i=0; i<Targets.Count; )
		{
			// The owner entry is stepped over so it never expires.
			if( Targets[ i ].Target == Owner )
			{
				++i;
				continue;
			}
			
			if( Targets[ i ].StartTime + fForSeconds < Time.time )
			{
				if( RemoveTarget( Targets[ i ].Target ) )
					continue;
			}
			
			++i;
		}
	}
}
