/*
 * Fearcry: an area debuff. On activation it marks every living enemy strictly inside a radius
 * around the owner as a target, and each target gets a negative attack level. Init turns the
 * resource parameters into the radius, a duration and that negative rate, all kept in
 * CryptoFloat-backed properties. Tick drops each target once its duration has passed since it was
 * added. IsUsable and IsUsableAI scan all units with the same living-enemy-in-radius test that
 * Active uses.
 */
using UnityEngine;

public class Skill_Fearcry : Skill
{
	private  CryptoFloat	encrypted_fActiveRadius = new CryptoFloat("Skill_Fearcry_Radius");
	private float fActiveRadius
	{
		get {
			return encrypted_fActiveRadius.value;
		}
		set {
			encrypted_fActiveRadius.value = value;
		}
	}
	
	private  CryptoFloat	encrypted_fForSeconds = new CryptoFloat("Skill_Fearcry_For");
	private float fForSeconds
	{
		get {
			return encrypted_fForSeconds.value;
		}
		set {
			encrypted_fForSeconds.value = value;
		}
	}
	
	private  CryptoFloat	encrypted_fAttackRate = new CryptoFloat("Skill_Fearcry_Rate");
	private float fAttackRate
	{
		get {
			return encrypted_fAttackRate.value;
		}
		set {
			encrypted_fAttackRate.value = value;
		}
	}
	
	public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{	
		base.Init(rs, strAnim, InOwner, InGC);
		
		// Param_1 is in units and is scaled by UNIT_TO_POS, so it can be compared directly with
		// the Vector3.Distance values used below.
		fActiveRadius = rs.Param_1 * GameController.UNIT_TO_POS;
		fForSeconds = rs.Param_2;
		// The parameter is negated and turned into a fraction. For example, Param_3 = 20 gives
		// -0.2.
		fAttackRate = - 1 * rs.Param_3 / 100.0f;
		
		Singleton<EffectPool>.instance.ForcePrecache( 1011, 1 );
		Singleton<EffectPool>.instance.ForcePrecache( 1012, 4 );
	}

	public override void Active()
	{
		base.Active();
		
		Effect ef = Singleton<EffectPool>.instance.GetEffect( 1011, Owner.gameObject, true, 0 );
		ef.PlayEffect( Owner.transform.localPosition );

		// Skips allies and dead units. An enemy exactly at the radius is excluded because the
		// comparison is strict.
		for(int i=0; i<GC.GetUnitNum(); i++)
		{
			Unit ut = GC.GetUnit(i);
			if(ut.GetTeamIndex() == Owner.GetTeamIndex()) continue;
			if(ut.bIsDied) continue;
			
			if(Vector3.Distance(Owner.transform.position, ut.transform.position) < fActiveRadius)
			{
				Effect ef2 = Singleton<EffectPool>.instance.GetEffect( 1012, ut.gameObject, true, 0 );
				ef2.PlayEffect( ut.transform.localPosition );
				
				AddTarget(ut);
			}
		}
	}
	
	// 스킬의 효과
	public override float GetAttackLevel(Unit ut)
	{
		// Returns the same rate for every unit passed in; the argument is not inspected.
		return fAttackRate;
	}
		
	// 스킬을 사용할 수 있는 상황인지 - 적이 가까이 있어야 한다
	public override bool IsUsable() 
	{
		if(!base.IsUsable()) return false;
		
		for(int i=0; i<GC.GetUnitNum(); i++)
		{
			Unit ut = GC.GetUnit(i);
			if(ut.GetTeamIndex() == Owner.GetTeamIndex()) continue;
			if(ut.bIsDied) continue;
			
			if(Vector3.Distance(Owner.transform.position, ut.transform.position) < fActiveRadius)
				return true;
		}
		return false;
	}
	
	// AI에서 스킬을 사용할 수 있는지(1vs1)
	public override bool IsUsableAI() 
	{
		if(!base.IsUsableAI()) return false;
		
		// 500 is the default roll argument, and it is used even when no enemy is in the radius.
		// Finding a second enemy in range raises it to 800 and ends the scan early.
		int iRand = 500;
		int iCount = 0;
		for(int i=0; i<GC.GetUnitNum(); i++)
		{
			Unit ut = GC.GetUnit(i);
			if(ut.GetTeamIndex() == Owner.GetTeamIndex()) continue;
			if(ut.bIsDied) continue;
			
			if(Vector3.Distance(Owner.transform.position, ut.transform.position) < fActiveRadius)
			{
				iCount ++;
				if(iCount > 1)
				{
					iRand = 800;
					break;
				}
			}
		}
		
		bool bUse = Utility.Math.IsInRandom(iRand);
		return bUse;
	}
	
	protected override void Tick()
	{
		// i is not advanced after RemoveTarget returns true, so the entry now at i is checked
		// next. i only moves on when the entry is kept or the removal fails.
		for(int i=0; i<Targets.Count;)
		{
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
