/*
 * Self buff adding critical damage for a number of seconds. Active plays two effects and adds the
 * owner, GetCriticalDamageRate reports the value from Init, and Tick removes the owner once the
 * duration has passed. EnterUnit, LeaveUnit and IsUsable add nothing to the base behaviour.
 */
using UnityEngine;

public class Skill_Vitalpoint : Skill
{
	CryptoFloat encrypted_fForSeconds = new CryptoFloat( "Skill_Vitalpoint_For" );
	CryptoFloat encrypted_fCriticalDamageRate = new CryptoFloat( "Skill_Vitalpoint_Damage" );
	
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
	
	private float fCriticalDamageRate
	{
		get
		{
			return encrypted_fCriticalDamageRate.value;
		}
		set
		{
			encrypted_fCriticalDamageRate.value = value;
		}
	}
	
	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		// Param_2 is a percentage divided by 100, e.g. 50 gives 0.5.
		base.Init( rs, strAnim, InOwner, InGC );
		
		// 지속시간 (초)
		fForSeconds = rs.Param_1;
		
		// 치명타 발생시 데미지 추가치 (%/100)
		fCriticalDamageRate = rs.Param_2 / 100.0f;

		Singleton<EffectPool>.instance.ForcePrecache( 1005, 1 );
		Singleton<EffectPool>.instance.ForcePrecache( 1006, 1 );
	}
	
	public override void EnterUnit( Unit ut )
	{
		base.EnterUnit( ut );
	}
	
	public override void LeaveUnit( Unit ut )
	{
		base.LeaveUnit( ut );
	}
	
	public override bool IsUsable()
	{
		if( base.IsUsable() == false )
			return false;
		
		return true;
	}
	
	public override void Active()
	{
		base.Active();
		
		Effect ef = Singleton<EffectPool>.instance.GetEffect( 1005, Owner.gameObject );
		ef.PlayEffect( Owner.transform.localPosition );
		
		Effect ef1 = Singleton<EffectPool>.instance.GetEffect( 1006, Owner.gameObject );
		ef1.PlayEffect( Owner.transform.localPosition );
		
		AddTarget( Owner );
	}
	
	public override float GetCriticalDamageRate( Unit ut )
	{
		return fCriticalDamageRate;
	}
	
	public override bool IsUsableAI()
    {
		if( base.IsUsableAI() == false )
			return false;
		
		// 타겟 있음?
		Unit target = GC.FindBestTarget( Owner );
		// The weight rises to 600 of 1000 when GC.FindBestTarget finds a target for the owner and
		// stays 300 when it returns null.
		int iPercentage = 300;
		
		if( target != null )
		{
			iPercentage = 600;
		}
		
		return Utility.Math.IsInRandom( iPercentage, 1000 );
    }
	
	protected override void Tick()
	{
		for( int i=0; i<this.Targets.Count; )
		{
			// The target is removed on the first Tick after the duration. A successful removal
			// keeps i.
			if( Targets[i].StartTime+fForSeconds < Time.time )
			{
				if( RemoveTarget( Targets[i].Target ) )
					continue;
			}
			
			i++;
		}
	}
}
