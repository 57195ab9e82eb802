/*
 * Revenge explosion. StartSkill registers the owner as a target, and when PostTakeDamage sees that
 * the damaged victim has died, it attacks everything within fActiveRadius of the owner's position
 * with this skill and then removes the owner. CalcSkillDamage turns each of those hits into a
 * fixed share of the victim's max HP.
 */
using UnityEngine;

// 복수의폭발.
public class Skill_Revengeexplosion : Skill
{
	CryptoFloat encrypted_fActiveRadius = new CryptoFloat("Skill_Revengeexplosion_Radius");
	CryptoFloat encrypted_DecHPRate = new CryptoFloat("Skill_Revengeexplosion_HP");
	
	float fActiveRadius { get { return encrypted_fActiveRadius.value; } set { encrypted_fActiveRadius.value = value; } }
	float DecHPRate { get { return encrypted_DecHPRate.value; } set { encrypted_DecHPRate.value = value; } }
	
	// 스킬 초기화
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init(rs, strAnim, InOwner, InGC );
		
		// 테이블 정의에 따라서 스킬 값을 초기화 한다.
		fActiveRadius = rs.Param_1 * 10.0f;
		DecHPRate = rs.Param_2 / 100.0f; // 1 ~ 99%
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
			GC.AttackRadius( Owner, this, Owner.transform.position, fActiveRadius );
			RemoveTarget( Owner );
		}
	}

	// 전체 HP의 %로 준다.
	public override bool CalcSkillDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical)
	{
		if ( Victim.Res_Creature.CharType == ResCreature.eCharacterType.TDBoss ||
		     SceneController.Mode == SceneController.EBattleMode.GuildTowerDefence ||
		     SceneController.Mode == SceneController.EBattleMode.TowerDefence )
		{
			fDamage = 0.0f;
		}
		else
		{
			// The incoming damage value is discarded: a victim with 2000 max HP at rate 0.25 is
			// dealt 500, while TDBoss victims and tower-defence modes get 0.
			fDamage = (float)(Victim.GetMaxHP( ) * DecHPRate);	
		}
		
		return true;
	}
}
