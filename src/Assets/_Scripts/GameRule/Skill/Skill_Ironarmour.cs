/*
 * Gives the owner a defense bonus that starts at Param_1 percent and falls by Param_3/100 every
 * Param_2 seconds. Active resets the current value to the full rate and adds the owner as target;
 * GetDefLevel reports the current value for any unit; Tick lowers it each elapsed period and
 * removes all targets once it is about zero. AdjustDefRate is one value shared by all targets.
 */
using UnityEngine;

public class Skill_Ironarmour : Skill
{
	/// <summary>
	/// Current, decaying bonus; a plain float unlike the configured rates, restored from fDefRate
	/// in Init and on each Active.
	/// </summary>
	private float	AdjustDefRate;
	private CryptoFloat	encryptedDefRate			= new CryptoFloat( "Skill_Ironarmour_DefRate" );
	private CryptoFloat	encrypted_fTickSeconds		= new CryptoFloat( "Skill_Ironarmour_Tick" );
	private CryptoFloat	encryptedDecDefRate			= new CryptoFloat( "Skill_Ironarmour_DecDef" );
	
	private float	fDefRate	{ get { return encryptedDefRate.value; } set { encryptedDefRate.value = value; } }
	private float	fTickSeconds	{ get { return encrypted_fTickSeconds.value; } set { encrypted_fTickSeconds.value = value; } }
	private float	fDecDefRate	{ get { return encryptedDecDefRate.value; } set { encryptedDecDefRate.value = value; } }

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );

		fDefRate	= rs.Param_1 / 100.0f;
		fTickSeconds	= rs.Param_2;
		// Stored negative so Tick can add it; Param_3 10 gives -0.1 per period.
		fDecDefRate	= -1 * rs.Param_3 / 100.0f;

		AdjustDefRate	= fDefRate;

		Singleton<EffectPool>.instance.ForcePrecache( 1001, 1 ); // _FX_Spell_IronArmour_Start
		Singleton<EffectPool>.instance.ForcePrecache( 1002, 1 ); // _FX_Spell_IronArmour_Loop
	}

	public override bool IsUsableAI()
	{
		if( !base.IsUsableAI() )
			return false;

		#region AI 구현
		// Chance out of 1000: HP under 40% gives 400, from 40% up to under 80% gives 800,
		// otherwise 500.
		int	Chance	= 500;

		float	fHPRate	= Owner.GetHPRate();
		if( fHPRate < 0.4f )
		{
			Chance	= 400;
		}
		else if( fHPRate < 0.8f )
		{
			Chance	= 800;
		}

		bool	bUse	= Utility.Math.IsInRandom( Chance, 1000 );
		return bUse;
		#endregion
	}

	public override void Active()
	{
		base.Active();

		Effect	BeginEffect	= Singleton<EffectPool>.instance.GetEffect( 1001, Owner.gameObject, true );	//Effect_InstantArmour_Begin
		BeginEffect.PlayEffect( Owner.transform.localPosition );

		Effect	LoopEffect	= Singleton<EffectPool>.instance.GetEffect( 1002, Owner.gameObject, true );	//Effect_InstantArmour_Loop	
		LoopEffect.PlayEffect( Owner.transform.localPosition );

		AdjustDefRate	= fDefRate;

		AddTarget( Owner, null );
	}
	public override float GetDefLevel( Unit ut )
	{
		return AdjustDefRate;
	}
	protected override void Tick()
	{
		// The small threshold absorbs float error; the Max below clamps at 0. Example: start 0.3,
		// step -0.1 reaches about 0 after three periods, and the targets are removed at the start
		// of the next Tick.
		if( AdjustDefRate <= 0.001f )
		{
			RemoveAllTargets();
		}

		for( int i = 0; i < Targets.Count; i++ )
		{
			// Dead targets skip the decay step and their TickTime does not advance.
			if( Targets[i].Target.bIsDied )
			{
				continue;
			}

			if( Targets[i].TickTime + fTickSeconds <= Time.time )
			{
				// Each target whose period has elapsed lowers the shared value; Active adds only
				// the owner.
				AdjustDefRate	= Mathf.Max( 0.0f, AdjustDefRate + fDecDefRate );

				Targets[i].TickTime	+= fTickSeconds;
			}
		}
	}
}
