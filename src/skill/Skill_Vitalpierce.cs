/*
 * Self buff raising attack speed and critical rate for a set time, which the AI uses only to
 * finish a weakened target. Active plays two effects and adds the owner. GetAttackSpeed and
 * GetCriticalRate report the values from Init while the owner is held, and Tick drops the owner
 * after the duration.
 */
using UnityEngine;

public class Skill_Vitalpierce : Skill
{
	CryptoFloat encrypted_fTargetHealthRate = new CryptoFloat( "Skill_Vitalpierce_Target" );
	CryptoFloat encrypted_fForSeconds = new CryptoFloat( "Skill_Vitalpierce_For" );
	CryptoFloat encrypted_fAttackSpeedRate = new CryptoFloat( "Skill_Vitalpierce_Speed" );
	CryptoFloat encrypted_fCriticalRate = new CryptoFloat( "Skill_Vitalpierce_Critical" );
	
	private float fTargetHealthRate
	{
		get
		{
			return encrypted_fTargetHealthRate.value;
		}
		set
		{
			encrypted_fTargetHealthRate.value = value;
		}
	}
	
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
	
	private float fAttackSpeedRate
	{
		get
		{
			return encrypted_fAttackSpeedRate.value;
		}
		set
		{
			encrypted_fAttackSpeedRate.value = value;
		}
	}
	
	private float fCriticalRate
	{
		get
		{
			return encrypted_fCriticalRate.value;
		}
		set
		{
			encrypted_fCriticalRate.value = value;
		}
	}
	
	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );

		// 급소포착 대상의 체력이 (%/100) 이하일 때
		fTargetHealthRate = rs.Param_1 / 100.0f;

		// 지속되는 시간
		fForSeconds = rs.Param_2;
		
		// 공격속도 증가 (%/100)
		fAttackSpeedRate = rs.Param_3 / 100.0f;
		
		// 치명타 발동률 증가
		fCriticalRate = rs.Param_4 / 100.0f;

		Singleton<EffectPool>.instance.ForcePrecache( 1030, 1 );
		Singleton<EffectPool>.instance.ForcePrecache( 1031, 1 );
	}
			
	public override bool IsUsableAI()
    {
		if( base.IsUsableAI() == false )
			return false;
		
		// No random roll: the AI uses the skill exactly when the owner's current target is below
		// the health fraction.
		Unit target = Owner.GetTargetUnit();
		
		if( target == null )
			return false;
		
		// e.g. Param_1 = 30 gives 0.3, so a target at 250 of 1000 HP (0.25) qualifies and one at
		// exactly 0.3 does not.
		if( (target.fHP / target.GetMaxHP()) < fTargetHealthRate )
			return true;
		
		return false;
    }
	
	public override float GetCriticalRate( Unit ut )
	{
		return fCriticalRate;
	}
	
	public override float GetAttackSpeed( Unit ut )
	{
		return fAttackSpeedRate;
	}
	
	public override void Active()
	{
		base.Active();
		
		Effect ef = Singleton<EffectPool>.instance.GetEffect( 1030, Owner.gameObject );
		ef.PlayEffect( Owner.transform.localPosition );
		
		Effect ef1 = Singleton<EffectPool>.instance.GetEffect( 1031, Owner.gameObject );
		ef1.PlayEffect( Owner.transform.localPosition );
		
		AddTarget( Owner );
	}
	
	protected override void Tick()
	{
		for( int i=0; i<this.Targets.Count; )
		{
			// Strict comparison, so the buff lasts until the first Tick after the duration. A
			// successful removal keeps i.
			if( Targets[i].StartTime+fForSeconds < Time.time )
			{
				if( RemoveTarget( Targets[i].Target ) )
					continue;
			}
			
			i++;
		}
	}
}
