/*
 * Furystate: a timed self-buff. Active plays two effects on the owner and adds the owner as a
 * target. While the owner is a target, GetAttackSpeed and GetAttackLevel report positive rates
 * from Param_2 and Param_3. Tick removes the owner once Param_1 seconds have passed since it was
 * added.
 */
using UnityEngine;

public class Skill_Furystate : Skill
{	
	private  CryptoFloat	encrypted_fForSeconds = new CryptoFloat("Skill_Furystate_For");
	private float fForSeconds
	{
		get {
			return encrypted_fForSeconds.value;
		}
		set {
			encrypted_fForSeconds.value = value;
		}
	}
	
	private  CryptoFloat	encrypted_fAttackSpeedRate = new CryptoFloat("Skill_Furystate_Attack");
	private float fAttackSpeedRate
	{
		get {
			return encrypted_fAttackSpeedRate.value;
		}
		set {
			encrypted_fAttackSpeedRate.value = value;
		}
	}	
	
	private  CryptoFloat	encrypted_fAttackLevelRate = new CryptoFloat("Skill_Furystate_Level");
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
		
		fForSeconds = rs.Param_1;
		// For example, Param_2 = 40 gives +0.4 attack speed, and Param_3 = 20 gives +0.2 attack
		// level.
		fAttackSpeedRate = rs.Param_2 / 100.0f;
		fAttackLevelRate = rs.Param_3 / 100.0f;
		
		Singleton<EffectPool>.instance.ForcePrecache( 1026, 1 );
		Singleton<EffectPool>.instance.ForcePrecache( 1027, 1 );
	}
	
	public override float GetAttackSpeed(Unit ut)
	{
		return fAttackSpeedRate;
	}
	
	public override float GetAttackLevel(Unit ut)
	{
		return fAttackLevelRate;
	}

	public override void Active()
	{
		base.Active();

		Effect ef = Singleton<EffectPool>.instance.GetEffect( 1026, Owner.gameObject, true, 0 );
		ef.PlayEffect( Owner.transform.localPosition );
		
		Effect ef2 = Singleton<EffectPool>.instance.GetEffect( 1027, Owner.gameObject, true, 0 );
		ef2.PlayEffect( Owner.transform.localPosition );
		
		AddTarget(Owner);
	}
	
	protected override void Tick()
	{
		for(int i=0; i<Targets.Count;)
		{
			// Strict comparison: the buff is removed on the first tick after StartTime +
			// fForSeconds.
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
