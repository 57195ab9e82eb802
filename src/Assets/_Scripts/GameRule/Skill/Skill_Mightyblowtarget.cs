/*
 * Finishing strike: the AI uses it only when the owner's target is below Param_1 percent of its
 * max HP, and each hit is scaled by Param_2 percent. IsUsable checks for a target not on the
 * owner's team and within attack range; Active attacks TargetEnemy directly through GC.Attack,
 * with no projectile and no facing step.
 */
using UnityEngine;

public class Skill_Mightyblowtarget : Skill
{
	private Unit	TargetEnemy;
	private CryptoFloat	encrypted_fActiveHealthRate	= new CryptoFloat( "Skill_Mightyblowtarget_Health" );
	private CryptoFloat	encrypted_fAttackLevel		= new CryptoFloat( "Skill_Mightyblowtarget_Atk" );
	private float	fActiveHealthRate	{ get { return encrypted_fActiveHealthRate.value; } set { encrypted_fActiveHealthRate.value = value; } }
	private float	fAttackLevel		{ get { return encrypted_fAttackLevel.value; } set { encrypted_fAttackLevel.value = value; } }

	public override void Init( ResSkill rs, string strAnim, Unit InOwner, GameController InGC )
	{
		base.Init( rs, strAnim, InOwner, InGC );

		fActiveHealthRate	= rs.Param_1 / 100.0f;
		fAttackLevel		= rs.Param_2 / 100.0f;
	}
	
	public override bool IsUsable()
	{
		if( !base.IsUsable() )
		{
			return false;
		}

		// target
		Reason_CannotUse	= Reason.NoTarget;
		TargetEnemy			= Owner.TargetUnit;
		if( TargetEnemy == null )
		{
			return false;
		}

		if( TargetEnemy.GetTeamIndex() == Owner.GetTeamIndex() )
		{
			return false;
		}

		// neart the target
		Reason_CannotUse	= Reason.FarTarget;
		return Owner.IsInAttackRange( TargetEnemy );
	}

	public override bool IsUsableAI()
	{
		TargetEnemy			= Owner.TargetUnit;
		// Does not call base.IsUsableAI, so only the health ratio decides. Example: Param_1 30
		// with a target at 250 of 1000 HP gives 0.25 < 0.3, so it returns true.
		if( TargetEnemy != null && TargetEnemy.fHP / TargetEnemy.GetMaxHP() < fActiveHealthRate )
		{
			return true;
		}
		return false;
	}

	public override void Active()
	{
		base.Active();

		// Uses TargetEnemy as last stored by IsUsable or IsUsableAI; no Action override refreshes
		// it.
		GC.Attack( Owner, TargetEnemy, this );
	}

	public override bool CalcSkillDamage( Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical )
	{
		fDamage = fDamage * fAttackLevel;

		return true;
	}
}
