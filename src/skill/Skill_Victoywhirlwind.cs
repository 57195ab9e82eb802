/*
 * Rains projectiles around the owner and half a second later attacks every living enemy in its
 * sight range, hitting frozen enemies with a separate multiplier. Active starts the rain only when
 * the skill has a bullet resource. It starts the delayed attack only while this GameObject is
 * active, since Unity cannot start a coroutine on an inactive one. CalcSkillDamage picks the
 * multiplier per victim.
 */
using UnityEngine;
using System.Collections;

public class Skill_Victoywhirlwind : Skill
{
	CryptoFloat encrypted_fSkillDamage = new CryptoFloat( "Skill_Victoywhirlwind_Damage" );
	CryptoFloat encrypted_fStunSkillDamage = new CryptoFloat( "Skill_Victoywhirlwind_Damage" );

	float fStunSeconds;

	private float fSkillDamage
	{
		get
		{
			return encrypted_fSkillDamage.value;
		}
		set
		{
			encrypted_fSkillDamage.value = value;
		}
	}
	
	private float fStunSkillDamage
	{
		get
		{
			return encrypted_fStunSkillDamage.value;
		}
		set
		{
			encrypted_fStunSkillDamage.value = value;
		}
	}
	
	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );

		// 스킬데미지
		fSkillDamage = rs.Param_1 / 100.0f;
		
		// 스턴 상태때의 스킬데미지
		fStunSkillDamage = rs.Param_2 / 100.0f;
		
		// Six projectiles, matching the six the rain maker is asked to fire in Active.
		Singleton<ProjectilePool>.instance.ForcePrecacheProj( rs.BulletResID, 6 );
		Singleton<ProjectilePool>.instance.PrecachRainMaker( 1 );
	}
	
	public override void Active()
	{
		base.Active();
		
		if( Res_Skill.BulletResID > 0 )
		{
			ProjRainMaker rainMaker = Singleton<ProjectilePool>.instance.GetRainMaker();
			rainMaker.PlayRain( GC, Owner, Res_Skill.BulletResID, 6, 250.0f, 0.1f);
		}
		
		if( gameObject.activeSelf == true )
			StartCoroutine( DelayAttack(0.5f) );
	}
	
	IEnumerator DelayAttack( float t )
	{
		yield return new WaitForSeconds( t );
		
		for( int i=0; i<GC.GetUnitNum(); i++ )
		{
			Unit ut = GC.GetUnit( i );
			
			// Enemies are checked again after the delay, so units that died or left sight range in
			// the meantime are not hit.
			if( ut.GetTeamIndex() != Owner.GetTeamIndex() && ut.bIsDied == false && Owner.IsInSiteRange( ut ) == true )
			{
				GC.Attack( Owner, ut, this );
			}
		}
	}
	
	public override bool CalcSkillDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical )
	{
		// e.g. Param_1 = 120 and Param_2 = 200 turn 100 damage into 200 against a frozen victim
		// and 120 otherwise.
		if( Victim.AICtrl.state == AIController.State.Freezing )
			fDamage = fDamage * fStunSkillDamage;
		else
			fDamage = fDamage * fSkillDamage;
		
		return true;
	}
	
	public override bool IsUsable()
	{
		if( base.IsUsable() == false )
			return false;
		
		Reason_CannotUse = Reason.NoTarget;
		
		for( int i=0; i<GC.GetUnitNum(); i++ )
		{
			Unit ut = GC.GetUnit( i );
			
			if( ut.bIsDied || ut.TeamIndex == Owner.TeamIndex) continue;
			if( Owner.IsInSiteRange( ut ) == true ) return true;
		}
		
		return false;
	}
	
	public override bool IsUsableAI()
    {
		if( base.IsUsableAI() == false )
			return false;
		
		int iPercentage = 0;
		int iEnemyCount = 0;
		
		for( int i=0; i<GC.GetUnitNum(); i++ )
		{
			Unit ut = GC.GetUnit( i );
			
			if( ut.GetTeamIndex() != Owner.GetTeamIndex() && ut.bIsDied == false )
			{
				iEnemyCount++;
				
				// Any frozen enemy forces the count to 4, which gives the top weight.
				if( ut.AICtrl.state == AIController.State.Freezing )
				{
					iEnemyCount = 4;
					break;
				}
			}
		}
		
		// The count covers all living enemies, not only those in range: 4 or more gives 800 of
		// 1000, 3 gives 600, fewer gives 200.
		if( iEnemyCount > 3 )
			iPercentage = 800;
		else if( iEnemyCount > 2 )
			iPercentage = 600;
		else
			iPercentage = 200;
		
		return Utility.Math.IsInRandom( iPercentage, 1000 );
    }
}
