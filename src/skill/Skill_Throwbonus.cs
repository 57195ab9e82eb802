/*
 * Gives every living ranged ally, of piercing or explosion class, a defence level of Param_1 / 100
 * by adding them as targets when the skill starts; Action does nothing.
 */
using UnityEngine;

public class Skill_Throwbonus : Skill
{
	CryptoFloat encrypted_fDefRate = new CryptoFloat( "Skill_Throwbonus_Def" );
	
	private float fDefRate
	{
		get
		{
			return encrypted_fDefRate.value;
		}
		set
		{
			encrypted_fDefRate.value = value;
		}
	}
	
	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );
		
		// e.g. Param_1 = 20 gives 0.2.
		fDefRate = rs.Param_1 / 100.0f;
	}
	
	protected override void StartSkill()
	{
		for( int i=0; i<GC.GetUnitNum(); i++ )
		{
			Unit ut = GC.GetUnit( i );
			
			if( ut.GetTeamIndex() == Owner.GetTeamIndex() && !ut.bIsDied )
			{
				if( ut.Res_Creature.Class == ResCreature.eClassType.Ranged_Piercing ||
					ut.Res_Creature.Class == ResCreature.eClassType.Ranged_Explosion )
				{
					AddTarget( ut );
				}
			}
		}
	}
	
	public override float GetDefLevel( Unit ut )
	{
		return fDefRate;
	}
	
	public override void Action()
	{
	}	
}
