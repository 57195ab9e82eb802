/*
 * Fearshout: a defensive debuff. Each living enemy whose current TargetUnit is the owner is marked
 * as a target and given a negative attack level, whatever its distance. The AI fires it only when
 * the owner's health fraction is at or below a threshold, with no random roll. Tick removes each
 * target once its duration has passed since it was added.
 */
using UnityEngine;

public class Skill_Fearshout : Skill
{
	private  CryptoFloat	encrypted_fForSeconds = new CryptoFloat("Skill_Fearshout_For");
	private float fForSeconds
	{
		get {
			return encrypted_fForSeconds.value;
		}
		set {
			encrypted_fForSeconds.value = value;
		}
	}
	
	private  CryptoFloat	encrypted_fActiveHealthRate = new CryptoFloat("Skill_Fearshout_Health");
	private float fActiveHealthRate
	{
		get {
			return encrypted_fActiveHealthRate.value;
		}
		set {
			encrypted_fActiveHealthRate.value = value;
		}
	}

	private  CryptoFloat	encrypted_fAttackLevelRate = new CryptoFloat("Skill_Fearshout_Level");
	private float fAttackLevelRate
	{
		get {
			return encrypted_fAttackLevelRate.value;
		}
		set {
			encrypted_fAttackLevelRate.value = value;
		}
	}
	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{	
		base.Init(rs, strAnim, InOwner, InGC);
		
		// Health threshold as a fraction. For example, Param_1 = 30 gives 0.3.
		fActiveHealthRate = rs.Param_1 / 100.0f;
		fForSeconds = rs.Param_2;
		// The parameter is negated so GetAttackLevel lowers the attack. For example, Param_3 = 25
		// gives -0.25.
		fAttackLevelRate = -1 * (rs.Param_3 / 100.0f);
		
		Singleton<EffectPool>.instance.ForcePrecache( 1011, 1 );
		Singleton<EffectPool>.instance.ForcePrecache( 1012, 4 );
	}

	public override float GetAttackLevel(Unit ut)
	{
		return fAttackLevelRate;
	}
		
	public override void Active()
	{
		base.Active();
		
		Effect ef = Singleton<EffectPool>.instance.GetEffect( 1011, Owner.gameObject, true, 0 );
		ef.PlayEffect( Owner.transform.localPosition );

		for(int i=0; i<GC.GetUnitNum(); i++)
		{
			Unit ut = GC.GetUnit(i);
			if(ut.GetTeamIndex() == Owner.GetTeamIndex()) continue;
			if(ut.bIsDied) continue;
			
			// Selection is by targeting, not by range: only enemies currently aimed at the owner
			// are affected.
			if(ut.TargetUnit == Owner)
			{
				Effect ef2 = Singleton<EffectPool>.instance.GetEffect( 1012, ut.gameObject, true, 0 );
				ef2.PlayEffect( ut.transform.localPosition );
				
				AddTarget(ut);
			}
		}
	}
	
	public override bool IsUsableAI() 
	{
		if(!base.IsUsableAI()) return false;
		
		// With maxHP 1000, fHP 300 and a threshold of 0.3, the ratio is 0.3 and the check passes,
		// because the comparison is <=.
		return Owner.fHP / Owner.GetMaxHP() <= fActiveHealthRate;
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
