/*
 * Increases heals passed to PreHeal by Param_1 percent, with melee creature teammates as the
 * skill's targets. StartSkill adds each living creature teammate of class Melee_Raid or
 * Melee_Deal, and Action does nothing.
 */
using UnityEngine;

public class Skill_Meleepowerheal : Skill
{
	private CryptoFloat	encrypted_fHealRate	= new CryptoFloat( "Skill_Meleepowerheal_HealRate" );
	private float	fHealRate	{ get { return encrypted_fHealRate.value; } set { encrypted_fHealRate.value = value; } }

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );

		fHealRate	= rs.Param_1 / 100.0f;
	}

	public override void Action()
	{
	}
	protected override void StartSkill()
	{
		// bCreature is checked before Res_Creature is read.
		for( int i = 0; i < GC.GetUnitNum(); i++ )
		{
			Unit	ut	= GC.GetUnit( i );

			if( ut.GetTeamIndex() != Owner.GetTeamIndex() )
			{
				continue;
			}

			if( ut.bIsDied )
			{
				continue;
			}

			if( !ut.bCreature )
			{
				continue;
			}

			if( ut.Res_Creature.Class != ResCreature.eClassType.Melee_Raid &&
				ut.Res_Creature.Class != ResCreature.eClassType.Melee_Deal )
			{
				continue;
			}

			AddTarget( ut, null );
		}
	}

	public override void PreHeal( Unit InHelper, Unit InTarget, ref double fHealAmount, bool IsCritical, Skill sk )
	{
		// Example: Param_1 25 gives 0.25, so a heal of 200 becomes 250; helper, target and the
		// critical flag are not consulted.
		fHealAmount	= fHealAmount + fHealAmount * fHealRate;
	}
}
