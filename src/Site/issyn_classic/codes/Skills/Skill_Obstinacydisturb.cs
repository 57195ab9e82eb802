/*
 * Applies a negative defense level to one weakened enemy for a fixed time. Init reads a health
 * threshold, a duration and a defense change from rs. IsUsableAI stores the first visible, living
 * enemy below that health fraction in TargetUnit. Active plays effects on the owner and on that
 * unit, then adds the unit as a target. GetDefLevel returns the same rate for any unit asked
 * about, and Tick removes targets whose time has passed.
 */
using UnityEngine;


public class Skill_Obstinacydisturb : Skill
{
		CryptoFloat	encrypted_fEnemyHealthRate = new CryptoFloat ( "Skill_Obstinacydisturb_Health" );
		CryptoFloat	encrypted_fForSeconds = new CryptoFloat ( "Skill_Obstinacydisturb_For" );
		CryptoFloat	encrypted_fDefRate = new CryptoFloat ( "Skill_Obstinacydisturb_Def" );

	float	fEnemyHealthRate {
		get{ return encrypted_fEnemyHealthRate.value; }
		set{ encrypted_fEnemyHealthRate.value = value; }
	}
	float	fForSeconds {
		get{ return encrypted_fForSeconds.value; }
		set{ encrypted_fForSeconds.value = value; }
	}
	float	fDefRate {
		get{ return encrypted_fDefRate.value; }
		set{ encrypted_fDefRate.value = value; }
	}
		
	
	
	private	Unit		TargetUnit;

	public Skill_Obstinacydisturb()	{}

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );
		
		// The parameters are percentages: Param_1 = 30 gives a threshold of 0.3, and Param_3 = 20
		// gives a defense level of -0.2.
		fEnemyHealthRate = rs.Param_1 / 100.0f;
		fForSeconds = rs.Param_2;
		fDefRate = -1 * rs.Param_3 / 100.0f;
		
		Singleton<EffectPool>.instance.ForcePrecache( (int)ResEffect.eNormalEffectID.Exclude_Self, 1);
		Singleton<EffectPool>.instance.ForcePrecache( (int)ResEffect.eNormalEffectID.Exclude_Target, 1);
	}


	public override void Active()
	{
		base.Active();

		{
			Effect eff_s = Singleton<EffectPool>.instance.GetEffect( (int)ResEffect.eNormalEffectID.Exclude_Self, Owner.gameObject );
			eff_s.PlayEffect( Owner.transform.localPosition );
		}

		
		// TargetUnit is only assigned in IsUsableAI, so without an earlier successful AI check no
		// enemy is targeted, though the owner's effect still plays.
		if( TargetUnit != null && !TargetUnit.bIsDied )
		{
			{
				Effect eff_t = Singleton<EffectPool>.instance.GetEffect( (int)ResEffect.eNormalEffectID.Exclude_Target, TargetUnit.gameObject );
				eff_t.PlayEffect( TargetUnit.transform.localPosition );
			}

			AddTarget( TargetUnit );
		}
	}
	
	public override float GetDefLevel( Unit ut )
	{
		return fDefRate;
	}

	public override bool IsUsableAI()
	{
		if( !base.IsUsableAI() )
			return false;

		for( int i=0; i<GC.GetUnitNum(); ++i )
		{
			Unit ut = GC.GetUnit( i );
			if( ut.GetTeamIndex() != Owner.GetTeamIndex() && !ut.bIsDied )
			{
				if( ut.bIsDetected || !ut.bIsHidden )
				{
					// The HP fraction is compared with the threshold; 200 of 1000 HP gives 0.2,
					// which passes a 0.3 threshold. The first match in unit order is taken, not
					// the weakest.
					if( ut.fHP/ut.GetMaxHP() < fEnemyHealthRate )
					{
						TargetUnit = ut;
						return true;
					}
				}
			}
		}
		
		return false;
	}

	protected override void Tick( )
	{
		// After a successful RemoveTarget the loop re-checks slot i instead of advancing; the
		// index moves on only when the entry stays.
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
