/*
 * Makes the owner invincible for Param_1 seconds when activated, playing a start and a loop effect
 * on the owner. It adds no targets and has no Tick override, so nothing further happens after
 * Active.
 */
using UnityEngine;

public class Skill_Invinciblehand : Skill
{
	/// <summary>
	/// Plain float, read once from Param_1 in Init.
	/// </summary>
	private float	fForSeconds;

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );

		fForSeconds	= rs.Param_1;

		Singleton<EffectPool>.instance.ForcePrecache( 1021, 1 ); // _FX_Spell_Invincible_Start
		Singleton<EffectPool>.instance.ForcePrecache( 1022, 1 ); // _FX_Spell_Invincible_Loop
	}

	public override void Active()
	{
		base.Active();

		Effect	BeginEffect	= Singleton<EffectPool>.instance.GetEffect( 1021, Owner.gameObject, true );	//Effect_InstantInvincible_Begin
		BeginEffect.PlayEffect( Owner.transform.localPosition );

		Effect	LoopEffect	= Singleton<EffectPool>.instance.GetEffect( 1022, Owner.gameObject, true );	//Effect_InstantInvincible_Loop	
		LoopEffect.PlayEffect( Owner.transform.localPosition );

		Owner.SetInvincible( fForSeconds );
	}
}
