/*
 * Strikes every living enemy within a radius of the owner, scales the hit's damage and stuns each
 * one. Active attacks and adds each enemy in range. EnterUnit darkens the unit and applies
 * Freezing, dropping it if the stun does not land. When the stun does land, it backdates StartTime
 * so Tick's expiry matches the stun actually applied. LeaveUnit restores the colour scale.
 */
using UnityEngine;

public class Skill_Thunderblow : Skill
{
	CryptoFloat encrypted_fActiveRadius = new CryptoFloat( "Skill_Thunderblow_Radius" );
	CryptoFloat encrypted_fSkillDamageRate = new CryptoFloat( "Skill_Thunderblow_Skill" );
	CryptoFloat encrypted_fStunSeconds = new CryptoFloat( "Skill_Thunderblow_Stun" );
	
	private float fActiveRadius
	{
		get
		{
			return encrypted_fActiveRadius.value;
		}
		set
		{
			encrypted_fActiveRadius.value = value;
		}
	}
	
	private float fSkillDamageRate
	{
		get
		{
			return encrypted_fSkillDamageRate.value;
		}
		set
		{
			encrypted_fSkillDamageRate.value = value;
		}
	}
	
	private float fStunSeconds
	{
		get
		{
			return encrypted_fStunSeconds.value;
		}
		set
		{
			encrypted_fStunSeconds.value = value;
		}
	}
	
	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		// The radius is ten times Param_1, e.g. 3 gives 30; Param_2 is a percentage divided by
		// 100.
		base.Init( rs, strAnim, InOwner, InGC );

		// 사정거리
		fActiveRadius = rs.Param_1 * 10;
		
		// 스킬딜 (%)
		fSkillDamageRate = rs.Param_2 / 100.0f;
		
		// 스턴시간
		fStunSeconds = rs.Param_3;
		
		Singleton<EffectPool>.instance.ForcePrecache(1054, 1);

		// Tops the pool of 1055 up to four, e.g. one already cached means three more.
		int iPrecachedEF = Singleton<EffectPool>.instance.GetPrecachedNum( 1055 );
		
		if( iPrecachedEF < 4 )
			Singleton<EffectPool>.instance.ForcePrecache( 1055, 4 - iPrecachedEF );
	}
	
	public override void Active()
	{
		base.Active();
		
		Effect ef = Singleton<EffectPool>.instance.GetEffect(1054, Owner.gameObject, false, 0.0f, false, true );
		ef.PlayEffect( Owner.transform.localPosition );

		for( int i=0; i<GC.GetUnitNum(); i++ )
		{
			Unit ut = GC.GetUnit( i );
			
			if( ut.GetTeamIndex() != Owner.GetTeamIndex() && ut.bIsDied == false )
			{
				// Uses strict less-than, so a unit exactly on the radius is left out; IsUsable and
				// IsUsableAI use the same test.
				if( Vector3.Distance( Owner.transform.position, ut.transform.position ) < fActiveRadius )
				{
					Effect ef2 = Singleton<EffectPool>.instance.GetEffect( 1055, ut.gameObject, false, 0.0f, false, true );
					ef2.PlayEffect( ut.transform.localPosition );
					
					GC.Attack( Owner, ut, this );
					AddTarget( ut );
				}
			}
		}
	}
	
	public override bool CalcSkillDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical )
	{
		// e.g. Param_2 = 150 gives 1.5, turning 200 into 300.
		fDamage = fDamage * fSkillDamageRate;
		
		return true;
	}
	
	public override void EnterUnit( Unit ut )
	{
		ut.WantedColorScale = 0.2f;
		
		base.EnterUnit( ut );
	
		float fRealStunSecond;
		
		// 스턴체크
		if( ut.SetDistemperature( AIController.State.Freezing, Time.time, fStunSeconds, out fRealStunSecond ) == false )
		{
			RemoveTarget( ut ); // 스턴이 걸리지 않은 경우 스킬 효과를 없앤다.
		}
		else
		{
			// 효과지속시간 줄 설정
			Skill.TargetElement target = FindTarget( ut );
			
			if( target != null )
			{
				// Moves the start back by the part of the stun not applied, e.g. asking 3 seconds
				// and getting 2 moves it back 1, so Tick removes the target after 2 seconds.
				target.StartTime = target.StartTime - (fStunSeconds-fRealStunSecond);
			}
		}
	}
	
	public override void LeaveUnit( Unit ut )
	{
		ut.WantedColorScale = 1.0f;
		base.LeaveUnit( ut );
	}
	
	public override bool IsUsable()
	{
		if( base.IsUsable() == false )
			return false;
		
		// Set before scanning, so a false result from the scan reports FarTarget. A false from
		// base.IsUsable keeps whatever reason the base set.
		Reason_CannotUse = Reason.FarTarget;
		
		// 타겟 있음?
		for( int i=0; i<GC.GetUnitNum(); i++ )
		{
			Unit ut = GC.GetUnit( i );
			
			if( ut.GetTeamIndex() != Owner.GetTeamIndex() && ut.bIsDied == false )
			{
				if( Vector3.Distance( Owner.transform.position, ut.transform.position ) < fActiveRadius )
					return true;
			}
		}
		
		return false;
	}
	
	public override bool IsUsableAI()
    {
		if( base.IsUsableAI() == false )
			return false;
		
		// 2유닛 이상인지 체크
		int iPercentage = 500;
		int iEnemyNum = 0;
		
		for( int i=0; i<GC.GetUnitNum(); i++ )
		{
			Unit ut = GC.GetUnit( i );
			
			if( ut.GetTeamIndex() != Owner.GetTeamIndex() && ut.bIsDied == false )
			{
				if( Vector3.Distance( Owner.transform.position, ut.transform.position ) < fActiveRadius )
				{
					iEnemyNum++;
					
					// Stops at the second enemy in range, raising the weight from 500 to 800 of
					// 1000.
					if( iEnemyNum > 1 )
					{
						iPercentage = 800;
						break;
					}
				}
			}
		}
		
		return Utility.Math.IsInRandom( iPercentage, 1000 );
    }
	
	protected override void Tick()
	{
		for( int i=0; i<this.Targets.Count; )
		{
			if( Targets[i].StartTime+fStunSeconds < Time.time )
			{
				if( RemoveTarget( Targets[i].Target ) )
					continue;
			}
			
			i++;
		}
	}
}
