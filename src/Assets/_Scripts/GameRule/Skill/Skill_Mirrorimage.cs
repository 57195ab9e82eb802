/*
 * Creates a clone of the owner that reappears near it on each use, may swap places with it, and is
 * killed after Param_1 seconds. StartSkill spawns the clone once with stats scaled by Param_2 to
 * Param_4 percent and kills it at once so it waits dead. Active revives and places it, adds it as
 * target and sends enemies targeting the owner back to FindTarget. Tick kills it when time runs
 * out, drops all targets if the owner dies and removes dead targets; LeaveUnit plays an effect and
 * kills a clone still alive.
 */
using UnityEngine;

public class Skill_Mirrorimage : Skill
{
	/// <summary>
	/// Created once in StartSkill and reused by every Active; Active needs StartSkill to have run
	/// first.
	/// </summary>
	private	Illusion	illusion;

	private CryptoFloat	encrypted_fForSeconds		= new CryptoFloat( "Skill_Mirrorimage_For" );
	private CryptoFloat	encrypted_fAttackRate			= new CryptoFloat( "Skill_Mirrorimage_Atk" );
	private CryptoFloat	encrypted_fDefRate			= new CryptoFloat( "Skill_Mirrorimage_Def" );
	private CryptoFloat	encrypted_fHPRate			= new CryptoFloat( "Skill_Mirrorimage_HP" );

	private float	fForSeconds		{ get { return encrypted_fForSeconds.value; } set { encrypted_fForSeconds.value = value; } }
	private float	fAttackRate			{ get { return encrypted_fAttackRate.value; } set { encrypted_fAttackRate.value = value; } }
	private float	fDefRate			{ get { return encrypted_fDefRate.value; } set { encrypted_fDefRate.value = value; } }
	private float	fHPRate			{ get { return encrypted_fHPRate.value; } set { encrypted_fHPRate.value = value; } }

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );

		fForSeconds = rs.Param_1;
		fAttackRate = rs.Param_2 / 100.0f;
		fDefRate = rs.Param_3 / 100.0f;
		fHPRate = rs.Param_4 / 100.0f;

		Singleton<EffectPool>.instance.ForcePrecache( 1093, 1 ); // _FX_Spell_Mirrorimage_Begin
		Singleton<EffectPool>.instance.ForcePrecache( 1094, 1 ); // _FX_Spell_Mirrorimage_Death
	}

	public override bool IsUsableAI()
	{
		if( !base.IsUsableAI() )
			return false;

		#region AI 구현
		int	Chance	= 600;
		if( Owner.fHP / Owner.GetMaxHP() < 0.3f )
		{
			Chance	= 800;
		}

		bool	bUse	= Utility.Math.IsInRandom( Chance, 1000 );
		return bUse;
		#endregion
	}

	protected override void StartSkill()
	{
		illusion	= GC.SpawnIllusion( Owner.Res_Creature.Index, Owner.GetTeamIndex(), Vector3.zero, Quaternion.identity, Owner );
		illusion.IllusionStats( Owner.Level, fAttackRate, fDefRate, fHPRate );
		// DisableSecond is 0 for this initial Died and is set to 4 before each Revive in Active.
		illusion.DisableSecond	= 0.0f;
		illusion.Died();
	}
	public override void EnterUnit( Unit ut )
	{
		base.EnterUnit( ut );

		// Effect
		Effect	EndEffect	= Singleton<EffectPool>.instance.GetEffect( 1094, Owner.gameObject, false );	//Effect_InstantGuard_End
		EndEffect.PlayEffect( ut.transform.position );
	}
	public override void LeaveUnit( Unit ut )
	{
		base.LeaveUnit( ut );

		// Skips Died when the clone is already dead, for example after the timeout in Tick.
		if( !ut.bIsDied )
		{
			ut.Died();
		}

		// Effect
		Effect	EndEffect	= Singleton<EffectPool>.instance.GetEffect( 1094, Owner.gameObject, false );	//Effect_InstantGuard_End
		EndEffect.PlayEffect( ut.transform.position );
	}

	public override void Active()
	{
		base.Active();

		Effect	BeginEffect	= Singleton<EffectPool>.instance.GetEffect( 1093, Owner.gameObject, true );	//Effect_InstantGuard_Begin
		BeginEffect.PlayEffect( Owner.transform.localPosition );


		// Only a dead clone is revived and repositioned; a live one keeps its place.
		if( illusion.bIsDied )
		{
			illusion.DisableSecond	= 4.0f;
			illusion.Revive( 0.0f, null, false );
			Vector3	pos	= Vector3.zero;
			Vector3 feetPos = Owner.GetFeetPosition();
			illusion.SetPosition( feetPos );
			// Tries a point within 50 units first, raised by 5 on y, then one within 100 units
			// unraised; if neither is found the clone stays at the owner's feet.
			if( illusion.GetNearestPositionTarget( feetPos, ref pos, 50.0f ) )
			{
				pos.y	+= 5.0f;
				illusion.SetPosition( pos );
			}
			else if( illusion.GetNearestPositionTarget( feetPos, ref pos, 100.0f ) )
			{
				illusion.SetPosition( pos );
			}
		}

		// change position
		if( Random.Range( 0, 2 ) > 0 )
		{
			// Random.Range with int bounds excludes the upper one, so owner and clone swap
			// positions with a 50% chance.
			Vector3	posTemp	= illusion.transform.position;
			illusion.transform.position	= Owner.transform.position;
			Owner.transform.position	= posTemp;
		}

		AddTarget( illusion, null );

		if( GC != null )
		{
			for( int i = 0; i < GC.GetUnitNum(); i++ )
			{
				Unit	ut	= GC.GetUnit( i );

				if( ut.bIsDied )
					continue;

				if( ut.GetTeamIndex() == Owner.GetTeamIndex() )
					continue;

				// Enemies locked on the owner are sent back to the FindTarget state.
				if( ut.GetTargetUnit() == Owner )
				{
					ut.AICtrl.ChangeState( AIController.State.FindTarget );
				}
			}
		}
	}

	protected override void Tick()
	{
		for( int i = 0; i < Targets.Count; i++ )
		{
			// Expired clones are killed here but stay in Targets until the dead-target pass below
			// removes them in the same Tick.
			if( Targets[i].StartTime + fForSeconds < Time.time )
			{
				Targets[i].Target.Died();
			}
		}

		// With the owner dead every target is dropped and the rest of Tick is skipped.
		if( Owner.bIsDied )
		{
			RemoveAllTargets();
			return;
		}

		// i stays put after a successful RemoveTarget so the entry that moves into slot i is
		// checked next.
		for( int i = 0; i < Targets.Count; )
		{
			if( Targets[i].Target.bIsDied )
			{
				if( RemoveTarget( Targets[i].Target ) )
					continue;
			}
			i++;
		}
	}
}
