/*
 * Revenge explosion without a radius. When PostTakeDamage sees the victim has died, every living
 * unit on any other team is attacked once with this skill, and then the owner is removed as a
 * target. CalcSkillDamage sets each hit to a share of that unit's max HP.
 */
using UnityEngine;

// 복수의폭발(범위전부).
public class Skill_Revengeexplosionall : Skill
{
	CryptoFloat encrypted_DecHPRate = new CryptoFloat("Skill_Revengeexplosionall_HP");
	
	float DecHPRate { get { return encrypted_DecHPRate.value; } set { encrypted_DecHPRate.value = value; } }
	
	// 스킬 초기화
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init(rs, strAnim, InOwner, InGC );
		
		// 테이블 정의에 따라서 스킬 값을 초기화 한다.
		DecHPRate = rs.Param_1 / 100.0f; // 1 ~ 99%
	}
	
	// 피격시 발동한다.
	public override void Action()
	{

	}
	
	// 스킬 Start
	protected override void StartSkill()
	{
		AddTarget(Owner , null);
	}
	
	public override void PostTakeDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
	{
		if( Victim.bIsDied )
		{
			for ( int index=0; index < GC.GetUnitNum(); ++index )
			{
                Unit CurUnit = GC.GetUnit( index );
			    // The team test uses inequality, so units of every other team are hit, whatever
			    // their distance.
			    if( CurUnit.GetTeamIndex() != Owner.GetTeamIndex() && !CurUnit.bIsDied )
			    {
				    // 적진영.
				    GC.Attack( Owner, CurUnit, this, 1.0f );
			    }
		    }
		
		    // 복수의 폭발 종료.
		    RemoveTarget( Owner );
		}
		
	}
	
	// 전체 HP의 %로 준다.
	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical)
	{
		// Returns true whether or not the damage was zeroed for a TDBoss victim or a tower-defence
		// mode.
		if ( Victim.Res_Creature.CharType == ResCreature.eCharacterType.TDBoss ||
		     SceneController.Mode == SceneController.EBattleMode.GuildTowerDefence ||
		     SceneController.Mode == SceneController.EBattleMode.TowerDefence )
		{
			fDamage = 0.0f;
		}
		else
		{		
			fDamage = (float)(Victim.GetMaxHP( ) * DecHPRate);	
		}
		
		return true;
	}
	
}
