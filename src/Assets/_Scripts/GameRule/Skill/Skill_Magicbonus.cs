/*
 * Grants a fixed defense level of Param_1 percent to living teammates of magic, healing,
 * mixed-support or summon class. StartSkill adds each matching unit as target when the skill
 * starts, GetDefLevel returns the rate for whichever unit asks, and Action is empty so no base
 * action runs.
 */
using UnityEngine;

public class Skill_Magicbonus : Skill
{
	private CryptoFloat	encrypted_fDefRate			= new CryptoFloat( "Skill_Magicbonus_Def" );
	private float	fDefRate			{ get { return encrypted_fDefRate.value; } set { encrypted_fDefRate.value = value; } }

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );

		fDefRate					= rs.Param_1 / 100.0f;
	}

	protected override void StartSkill()
	{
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

			// A unit is kept if its class is any one of these four.
			if( ut.Res_Creature.Class != ResCreature.eClassType.Ranged_Magic
				&& ut.Res_Creature.Class != ResCreature.eClassType.Support_Heal
				&& ut.Res_Creature.Class != ResCreature.eClassType.Support_Mix
				&& ut.Res_Creature.Class != ResCreature.eClassType.Summon
				)
			{
				continue;
			}

			AddTarget( ut, null );
		}
	}
	public override float GetDefLevel( Unit ut )
	{
		return fDefRate;
	}
	public override void Action()
	{}
}
