/*
 * Summons a ward for the owner. StartSkill spawns it once, far above the field, and kills it at
 * once so it waits dead. Each Active revives it and adds it as the target, first clearing a ward
 * still alive from the previous cast. EnterUnit and LeaveUnit tell the owner the servant appeared
 * or died, and LeaveUnit kills the ward if it is still alive. Tick removes a dead ward, or clears
 * all targets if the owner dies.
 */
using UnityEngine;

public class Skill_Wardsummon : Skill
{
	int iResIndex;
	Unit ward;
	
	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );
		
		iResIndex = (int)rs.Param_1;

		Singleton<EffectPool>.instance.ForcePrecache( 1060, 1 );
		Singleton<EffectPool>.instance.ForcePrecache( 1067, 1 );
	}
	
	public override bool IsUsableAI()
    {
		if( base.IsUsableAI() == false )
			return false;
		
		// 주변에 내 편 숫자 세기 (워드는 제외하고)
		int iFriendNum = 0;
		
		for( int i=0; i<GC.GetUnitNum(); i++ )
		{
			Unit ut = GC.GetUnit( i );
		
			// The owner counts itself and wards are skipped. Four or more give 800 of 1000, two or
			// three give 600, otherwise 200.
			if( Owner.GetTeamIndex() != ut.GetTeamIndex() || ut.bIsDied == true || ut.Res_Creature.CharType == ResCreature.eCharacterType.Ward )
				continue;
			
			iFriendNum++;
		}
		
		int iPercentage = 200;
		
		if( iFriendNum >= 4 )
			iPercentage = 800;
		else if( iFriendNum >= 2 )
			iPercentage = 600;
		
		return Utility.Math.IsInRandom( iPercentage, 1000 );
    }
	
	public override void EnterUnit( Unit ut )
	{
		base.EnterUnit( ut );
		
		Effect ef = Singleton<EffectPool>.instance.GetEffect( 1060, ut.gameObject, false, 0.0f, false, true );
		ef.PlayEffect( ut.transform.position );
		
		Owner.NotifyCalledServant( ut, this );
	}
	
	public override void LeaveUnit( Unit ut )
	{		
		base.LeaveUnit( ut );
		
		if( ut.bIsDied == false )
			ut.Died();
		
		// The effect is attached to the owner but played at the ward's position.
		Effect ef = Singleton<EffectPool>.instance.GetEffect( 1067, Owner.gameObject, false, 0.0f, false, true );
		ef.PlayEffect( ut.transform.position );
		
		Owner.NotifyDiedServant( ut, this );
	}

	protected override void StartSkill()
	{
		ward = GC.Spawn( iResIndex, Owner.GetTeamIndex(), new Vector3( 0, 10000, 0 ), Quaternion.identity, Owner );
		
		ward.DisableSecond = 0;
		ward.Died();
	}
	
	public override void Active()
	{
		base.Active();
		
		if( ward.bIsDied == false )
		{
			RemoveAllTargets();
		}
		
		ward.DisableSecond = 1;
		ward.Revive( 0, null );
		
		AddTarget( ward );
	}
	
	protected override void Tick()
	{		
		if( Owner.bIsDied )
		{
			RemoveAllTargets();
			return;	
		}
		
		for( int i=0; i<this.Targets.Count; )
		{
			if( Targets[i].Target.bIsDied == true )
			{
				if( RemoveTarget( Targets[i].Target ) )
					continue;
			}
			
			i++;
		}
	}
}
