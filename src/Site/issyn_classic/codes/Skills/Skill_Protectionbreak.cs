/*
 * Gives each victim a negative defense level for the span of a single attack. PreAttack adds the
 * victim as a target and refreshes its buffers, and PostAttack removes it and refreshes them
 * again, so the reduction only counts during that hit. The owner stays a target from StartSkill
 * and always gets 0 from GetDefLevel.
 */
using UnityEngine;


public class Skill_Protectionbreak : Skill
{
		CryptoFloat	encrypted_fDefRate = new CryptoFloat ( "Skill_Protectionbreak_Def" );

	float	fDefRate {
		get{ return encrypted_fDefRate.value; }
		set{ encrypted_fDefRate.value = value; }
	}
		

	private	Unit		PrevTarget;

	public Skill_Protectionbreak()	{}

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );
		
		// Param_1 = 25 gives a defense level of -0.25.
		fDefRate = -1 * rs.Param_1 / 100.0f;
	}

	public override void Action()
	{
	}
	
	protected override void StartSkill()
	{
		AddTarget( Owner );
	}

	public override void PreAttack( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk )
	{
		AddTarget( Victim );
		
		Victim.UpdateBuffer();
	}
	
	public override void PostAttack( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk )
	{
		RemoveTarget( Victim );

		Victim.UpdateBuffer();
	}
	
	public override float GetDefLevel( Unit ut )
	{
		if( ut == Owner )
			return 0.0f;
	
		return fDefRate;
	}
}
