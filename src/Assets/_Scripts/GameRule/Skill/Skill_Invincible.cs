/*
 * Makes the owner invincible for a duration and heals it on a fixed period while the effect lasts.
 * Init reads the HP threshold and heal amount as percentages and the duration and period in
 * seconds. IsUsableAI fires only when the owner's HP rate is at or below the threshold. Active
 * plays start and loop effects, calls SetInvincible and adds the owner as target; Tick then heals
 * each target every fTickSeconds and removes it once fForSeconds have passed since its StartTime.
 */
using UnityEngine;

public class Skill_Invincible : Skill
{
	private CryptoFloat	encrypted_fUnderHP			= new CryptoFloat( "Skill_Invincible_UnderHP" );
	private CryptoFloat	encrypted_fForSeconds		= new CryptoFloat( "Skill_Invincible_For" );
	private CryptoFloat	encrypted_fTickSeconds		= new CryptoFloat( "Skill_Invincible_Tick" );
	private CryptoFloat	encrypted_fHPAmount			= new CryptoFloat( "Skill_Invincible_HP" );

	private float	fUnderHP		{ get { return encrypted_fUnderHP.value; } set { encrypted_fUnderHP.value = value; } }
	private float	fForSeconds		{ get { return encrypted_fForSeconds.value; } set { encrypted_fForSeconds.value = value; } }
	private float	fTickSeconds	{ get { return encrypted_fTickSeconds.value; } set { encrypted_fTickSeconds.value = value; } }
	private float	fHPAmount		{ get { return encrypted_fHPAmount.value; } set { encrypted_fHPAmount.value = value; } }

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );

		fUnderHP		= rs.Param_1 / 100.0f;
		fForSeconds		= rs.Param_2;
		fTickSeconds	= rs.Param_3;
		fHPAmount		= rs.Param_4 / 100.0f;

		// TickInterval is a base-class setting; heal timing still follows fTickSeconds, checked
		// against each target's TickTime.
		TickInterval				= 0.2f;

		Singleton<EffectPool>.instance.ForcePrecache( 1021, 1 ); // _FX_Spell_Invincible_Start
		Singleton<EffectPool>.instance.ForcePrecache( 1022, 1 ); // _FX_Spell_Invincible_Loop
		Singleton<EffectPool>.instance.ForcePrecache( 1066, 1 ); // _FX_Spell_Invincible_Heal	
	}

	/// <summary>
	/// Does not call base.IsUsableAI, so the HP threshold alone decides.
	/// </summary>
	public override bool IsUsableAI()
	{
		float	fHPRate	= Owner.GetHPRate();

		if( fHPRate <= fUnderHP )
			return true;
		return false;
	}

	public override void Active()
	{
		base.Active();

		Effect	BeginEffect	= Singleton<EffectPool>.instance.GetEffect( 1021, Owner.gameObject, true );	//Effect_InstantMassHeal_Begin
		BeginEffect.PlayEffect( Owner.transform.localPosition );

		Effect	LoopEffect	= Singleton<EffectPool>.instance.GetEffect( 1022, Owner.gameObject, true );	//Effect_InstantMassHeal_Loop	
		LoopEffect.PlayEffect( Owner.transform.localPosition );

		Owner.SetInvincible( fForSeconds );

		AddTarget( Owner, null );
	}
	protected override void Tick()
	{
		for( int i = 0; i < Targets.Count; i++ )
		{
			// TickTime advances by fTickSeconds rather than jumping to Time.time, keeping heals on
			// a fixed schedule; after a long gap one heal fires per Tick and later calls catch up.
			if( Targets[i].TickTime + fTickSeconds <= Time.time )
			{
				Effect	TickEffect	= Singleton<EffectPool>.instance.GetEffect( 1066, Targets[i].Target.gameObject, true );	//Effect_InstantMassHeal_Tick
				TickEffect.PlayEffect( Targets[i].Target.transform.localPosition );

				// Heal is based on the owner's max HP, not the target's; for example max HP 2000
				// with Param_4 5 gives 100 per period.
				double	fHealAmount	= Owner.GetMaxHP() * fHPAmount;
				Targets[i].Target.HealHP( Owner, fHealAmount, false, this );

				Targets[i].TickTime	+= fTickSeconds;
			}
		}

		// i is kept after a successful RemoveTarget so the entry that moves into slot i is checked
		// next; otherwise it advances.
		for( int i = 0; i < Targets.Count; )
		{
			if( Targets[i].StartTime + fForSeconds < Time.time )
			{
				if( RemoveTarget( Targets[i].Target ) )
					continue;
			}
			i++;
		}
	}
}
