/*
 * Self buff: Active plays two effects and adds the owner. GetAttackLevel reports Param_2 / 100
 * while the owner is held, and Tick removes it once Param_1 seconds have passed since StartTime.
 */
using UnityEngine;

public class Skill_Victoyprepare : Skill
{
	CryptoFloat encrypted_fForSeconds = new CryptoFloat( "Skill_Victoyprepare_For" );
	CryptoFloat encrypted_fAttackLevelRate = new CryptoFloat( "Skill_Victoyprepare_Atk" );
	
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
	
	private float fAttackLevelRate
	{
		get
		{
			return encrypted_fAttackLevelRate.value;
		}
		set
		{
			encrypted_fAttackLevelRate.value = value;
		}
	}
	
	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		// e.g. Param_2 = 25 gives an attack level of 0.25.
		base.Init( rs, strAnim, InOwner, InGC );
		
		// 지속시간
		fForSeconds = rs.Param_1;
		
		// 레이팅 증가율
		fAttackLevelRate = rs.Param_2 / 100.0f;

		Singleton<EffectPool>.instance.ForcePrecache( 1009, 1 );
		Singleton<EffectPool>.instance.ForcePrecache( 1010, 1 );
	}
	
	public override float GetAttackLevel( Unit ut )
	{
		return fAttackLevelRate;
	}
	
	public override void Active()
	{
		base.Active();
		
		Effect ef = Singleton<EffectPool>.instance.GetEffect( 1009, Owner.gameObject );
		ef.PlayEffect( Owner.transform.localPosition );
		
		Effect ef1 = Singleton<EffectPool>.instance.GetEffect( 1010, Owner.gameObject );
		ef1.PlayEffect( Owner.transform.localPosition );
		
		AddTarget( Owner );
	}
	
	public override bool IsUsableAI()
    {
		if( base.IsUsableAI() == false )
			return false;
		
		// Base weight is 300 of 1000, raised to 600 as soon as one living enemy is within the
		// owner's attack range.
		int iPercentage = 300;
		
		for( int i=0; i<GC.GetUnitNum(); i++ )
		{
			Unit ut = GC.GetUnit( i );
			
			if( ut.GetTeamIndex() != Owner.GetTeamIndex() && ut.bIsDied == false )
			{
				if( Owner.IsInAttackRange( ut ) == true )
				{
					iPercentage = 600;
					break;
				}
			}
		}
		
		return Utility.Math.IsInRandom( iPercentage, 1000 );
    }
	
	protected override void Tick()
	{
		for( int i=0; i<this.Targets.Count; )
		{
			// The target is removed strictly after StartTime plus the duration. A successful
			// removal keeps i so the shifted entry is checked.
			if( Targets[i].StartTime+fForSeconds < Time.time )
			{
				if( RemoveTarget( Targets[i].Target ) )
					continue;
			}
			
			i++;
		}
	}
}
