/*
 * Uses the same taunt as the healing variant, but while the owner is its target the skill reports
 * a dodge rate instead of healing. Tick only handles expiry after the duration, and clears all
 * targets if the owner has died.
 */
using UnityEngine;

public class Skill_ThreatencryEv : Skill
{
	CryptoFloat encrypted_fForSeconds = new CryptoFloat( "Skill_ThreatencryEv_For" );

	/// <summary>
	/// Holds an integer rate inside a float; the getter truncates it with a cast.
	/// </summary>
	CryptoFloat encrypted_iEvasionRate = new CryptoFloat( "Skill_ThreatencryEv_Rate" );
	
	private float fForSeconds
	{
		get
		{
			return encrypted_fForSeconds.value;
		}
		set
		{
			encrypted_fForSeconds.value = value;
		}
	}
	
	private int iEvasionRate
	{
		get
		{
			return (int)encrypted_iEvasionRate.value;
		}
		set
		{
			encrypted_iEvasionRate.value = value;
		}
	}
	
	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		// Param_2 is scaled by ten and truncated, e.g. 2.5 gives 25.
		base.Init( rs, strAnim, InOwner, InGC );

		// 지속시간
		fForSeconds = rs.Param_1;
		
		// 확률
		iEvasionRate = (int)(rs.Param_2 * 10.0f);
		
		Singleton<EffectPool>.instance.ForcePrecache( 1136, 1 );
		Singleton<EffectPool>.instance.ForcePrecache( 1137, 4 );
	}
	
	public override void Active()
	{
		base.Active();
		
		Effect ef = Singleton<EffectPool>.instance.GetEffect( 1136, Owner.gameObject );
		ef.PlayEffect( Owner.transform.localPosition );
		
		// 타겟을 변경해준다.
		for( int i=0; i<GC.GetUnitNum(); i++ )
		{
			Unit ut = GC.GetUnit( i );
			
			if( ut.GetTeamIndex() != Owner.GetTeamIndex() && ut.bIsDied == false && ut.bCreature == true )
			{
				if( Owner.IsInSiteRange( ut ) == true )
				{
					// 우선순위 재지정
					ut.UnLockTarget();
					ut.SetTarget( Owner.gameObject );
					
					if( ut.AICtrl.IsUsingSkillState() == false )
					{
						ut.AICtrl.ChangeState( AIController.State.ChaseAndAttackTarget );
					}
					
					// 이펙트 출력
					Effect ef2 = Singleton<EffectPool>.instance.GetEffect( 1137, ut.gameObject, true, ut.GetHeight() + 1.0f, false, true );
					ef2.PlayEffect( ut.transform.localPosition );
				}
			}
		}
		
		AddTarget( Owner );
	}
	
	public override bool IsUsableAI()
    {
		if( base.IsUsableAI() == false )
			return false;
		
		int iFriendUnit = 0;
		
		// 유닛이 두명이상은 되는지..
		for( int i=0; i<GC.GetUnitNum(); i++ )
		{
			Unit ut = GC.GetUnit( i );
		
			// Allies must be alive, in sight range and not already targeting the owner. Two or
			// more give 800 of 1000, one gives 500, none gives 0.
			if( ut.GetTeamIndex() == Owner.GetTeamIndex() && ut.bIsDied == false && ut.GetTargetUnit() != Owner )
			{
				if( Owner.IsInSiteRange( ut ) == true )
					iFriendUnit++;
			}
		}
		
		int iPercentage = 0;
		
		if( iFriendUnit > 1 )
			iPercentage = 800;
		else if( iFriendUnit > 0 )
			iPercentage = 500;
		
		return Utility.Math.IsInRandom( iPercentage, 1000 );
    }
	
	/// <summary>
	/// Returns the same rate whatever unit is passed in.
	/// </summary>
	public override int GetDodgeRate( Unit ut )
	{
		return iEvasionRate;
	}	
	
	
	protected override void Tick()
	{		
		if( Owner.bIsDied )
		{
			RemoveAllTargets();
			return;	
		}
		
		// Expiry uses strict less-than against Time.time. A successful removal keeps the index so
		// the shifted entry is checked next.
		for( int i=0; i<Targets.Count; )
		{
			if( Targets[i].StartTime+fForSeconds < Time.time )
			{
				if( RemoveTarget( Targets[i].Target ) )
					continue;
			}
			
			i++;
		}
	}
}
