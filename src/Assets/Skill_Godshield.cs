/*
 * Godshield: a timed self defence buff. Active plays two effects and adds the owner as a target,
 * and while it is a target GetDefLevel reports the positive Param_2 fraction. Tick removes the
 * owner after Param_1 seconds. The AI uses the skill only under pressure: when more than one
 * living enemy is targeting the owner, or when its HP is below 30%.
 */
using UnityEngine;

public class Skill_Godshield : Skill
{
	private  CryptoFloat	encrypted_fForSeconds = new CryptoFloat("Skill_Godshield_for");
	private float fForSeconds
	{
		get {
			return encrypted_fForSeconds.value;
		}
		set {
			encrypted_fForSeconds.value = value;
		}
	}
	
	private  CryptoFloat	encrypted_fDefIncrease = new CryptoFloat("Skill_Godshield_Def");
	private float fDefIncrease
	{
		get {
			return encrypted_fDefIncrease.value;
		}
		set {
			encrypted_fDefIncrease.value = value;
		}
	}

	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{	
		base.Init(rs, strAnim, InOwner, InGC);

		fForSeconds = rs.Param_1;
		fDefIncrease = rs.Param_2 / 100.0f;
		
		Singleton<EffectPool>.instance.ForcePrecache( 1001, 1 );
		Singleton<EffectPool>.instance.ForcePrecache( 1002, 1 );
	}
	
	public override float GetDefLevel(Unit ut)
	{
		return fDefIncrease;
	}
		
	// AI에서 스킬을 사용할 수 있는지(1vs1)
	public override bool IsUsableAI() 
	{
		if(!base.IsUsableAI()) return false;
		
		// The initial 500 is always overwritten below, so the roll argument is either 800 or 0.
		int iRand = 500;
		int iCount = 0;
		for(int i=0; i<GC.GetUnitNum(); i++)
		{
			Unit ut = GC.GetUnit(i);
			if(ut.GetTeamIndex() == Owner.GetTeamIndex()) continue;
			if(ut.bIsDied) continue;
			// Counts only living enemies whose current target is the owner. Distance is not
			// checked.
			if(ut.TargetUnit == Owner) 
			{
				iCount++;
			}
		}
		
		if(iCount > 1 || Owner.fHP / Owner.GetMaxHP() < 0.3f)
		{
			iRand = 800;
		}
		else
		{
			 iRand = 0;
		}
		bool bUse = Utility.Math.IsInRandom(iRand);
		return bUse;
	}
	
	public override void Active()
	{
		base.Active();

		Effect ef = Singleton<EffectPool>.instance.GetEffect( 1001, Owner.gameObject, true, 0 );
		ef.PlayEffect( Owner.transform.localPosition );
		
		Effect ef2 = Singleton<EffectPool>.instance.GetEffect( 1002, Owner.gameObject, true, 0 );
		ef2.PlayEffect( Owner.transform.localPosition );
		
		AddTarget(Owner);
	}
	
	protected override void Tick()
	{
		for(int i=0; i<Targets.Count;)
		{
			// Entries are removed in place. The index advances only when nothing was removed.
			if(Targets[i].StartTime + fForSeconds < Time.time)
			{
				if(RemoveTarget(Targets[i].Target))
				{
					continue;
				}
			}
			i++;
		}
	}
}
