/*
 * After summoning the ward, strips every debuff from each living ally in the owner's sight range
 * and plays effect 1083 once per removed debuff.
 */
using UnityEngine;

public class Skill_Wardsummon_Dispel : Skill_Wardsummon
{
	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );
		
		Singleton<EffectPool>.instance.ForcePrecache( 1083, 4 );
	}
	
	public override void Active()
	{
		base.Active();
		
		for( int i=0; i<GC.GetUnitNum(); i++ )
		{
			Unit ut = GC.GetUnit( i );
			
			if( ut.GetTeamIndex() == Owner.GetTeamIndex() && ut.bIsDied == false )
			{
				if( Owner.IsInSiteRange( ut ) == true )
				{
					// j advances only when nothing was removed, so the entry moved into slot j is
					// checked next.
					for( int j=0; j<ut.Buffer.Count; )
					{
						if( ut.Buffer[j].Res_Skill.BuffType == ResSkill.eBuffType.Debuff && ut.Buffer[j].RemoveTarget( ut ) )
						{
							Effect ef = Singleton<EffectPool>.instance.GetEffect( 1083, ut.gameObject );
							ef.PlayEffect( ut.transform.localPosition );
						}
						else
							j++;
					}
				}
			}
		}
	}
}
