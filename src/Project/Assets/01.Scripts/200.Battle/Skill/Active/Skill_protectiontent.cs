/*
 * Puts a damage-reduction mark on the ally that FindLowHealthUnit returns for the owner's team.
 * IsUsable and IsUsableAI each store their pick in a separate field. Active uses whichever is set,
 * preferring LowHelathUnit, and then clears both. While a unit is marked, TakeDamage reduces
 * incoming damage by fDecDamageRate, and Tick removes each mark after fForSeconds.
 */
using UnityEngine;

public class Skill_protectiontent : Skill
{
    private CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_protectiontent_For");
	float fForSeconds
	{
		get { return encrypted_fForSeconds.value;} 
		set {encrypted_fForSeconds.value = value;}
	}
    private CryptoFloat encrypted_fDecDamageRate = new CryptoFloat("Skill_protectiontent_DecDamageRate");
    float fDecDamageRate
    {
        get { return encrypted_fDecDamageRate.value; }
        set { encrypted_fDecDamageRate.value = value; }
    }

    /// <summary>
    /// Pick cached by IsUsable for the next Active.
    /// </summary>
    Unit LowHelathUnit = null;
    /// <summary>
    /// Pick cached by IsUsableAI; Active uses it only when LowHelathUnit is null.
    /// </summary>
    Unit LowHelathUnitAI = null;
    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);
        LowHelathUnit = null;
        LowHelathUnitAI = null;
        fForSeconds = rs.Param_1;
        // Stored negative: a Param_2 of 25 gives -0.25, so TakeDamage keeps 75% of the damage.
        fDecDamageRate = -1.0f * (rs.Param_2 / 100.0f);
		
		// Warms the three effects that Active plays, so they are in the pool before their first
		// use.
		Singleton<EffectPool>.instance.ForcePrecache(1146);	
		Singleton<EffectPool>.instance.ForcePrecache(1148);	
		Singleton<EffectPool>.instance.ForcePrecache(1147);	
    }
	public override bool IsUsable()
	{
        if (base.IsUsable() == false)
        {
            return false;
        }
		
		Reason_CannotUse = Skill.Reason.NoTarget;
		LowHelathUnit = GC.FindLowHealthUnit(Owner.GetTeamIndex());
		if(LowHelathUnit == null)
		{
			return false;
		}
		return true;
	}

	public override bool IsUsableAI()
	{
		if (base.IsUsableAI() == false)
		{
			return false;
		}
		
		LowHelathUnitAI = GC.FindLowHealthUnit(Owner.GetTeamIndex());
		if(LowHelathUnitAI == null)
		{
			return false;
		}
		
		// The chance out of 1000 rises as the ally's HP rate falls: under 0.4 it is certain, under
		// 0.6 it is 800, under 0.9 it is 400. At 0.9 or above it stays 0, so a near-full ally
		// never triggers the AI.
		int iChance = 0;
		
		float fHP = LowHelathUnitAI.GetHPRate();
		if (fHP < 0.4f)
		{
			iChance = 1000;
		}
		else if (fHP < 0.6f)
		{
			iChance = 800;
		}
		else if (fHP < 0.9f)
		{
			iChance = 400;
		}
		
		bool bInSkill = Utility.Math.IsInRandom(iChance, 1000);

        return bInSkill;
	}

    public override void Active()
    {
        base.Active();

        Unit TargetTemp = null;
        if (LowHelathUnit != null)
        {
            TargetTemp = LowHelathUnit;
        }
        else if (LowHelathUnitAI != null)
        {
            TargetTemp = LowHelathUnitAI;
        }

        if (TargetTemp != null)
        {
			// Two effects play on the owner and the third plays on the chosen ally. Only that last
			// effect is handed to AddTarget along with the target.
			Effect eff = Singleton<EffectPool>.instance.GetEffect( 1146, Owner.gameObject, true );
            eff.PlayEffect(Owner.transform.localPosition);
			eff = Singleton<EffectPool>.instance.GetEffect( 1147, Owner.gameObject, true );
            eff.PlayEffect(Owner.transform.localPosition);
			eff = Singleton<EffectPool>.instance.GetEffect( 1148, TargetTemp.gameObject, true );
			eff.PlayEffect(TargetTemp.transform.localPosition);
			
            AddTarget(TargetTemp, eff);
			TargetTemp = null;
        }
        // Both picks are cleared, so the next activation needs a fresh usability check.
        LowHelathUnit = null;
        LowHelathUnitAI = null;
    }
    public override bool TakeDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
    {
        // With fDamage 200 and fDecDamageRate -0.25, the result is 200 + (-50) = 150.
        fDamage = fDamage + (fDamage * fDecDamageRate);
        return true;
    }

    protected override void Tick()
    {
        // Expires marks older than fForSeconds. The index only advances when no removal shifted
        // the list.
        for (int i = 0; i < Targets.Count; )
        {
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                if (RemoveTarget(Targets[i].Target) == true)
                {
                    continue;
                }
            }
            ++i;

        }
    }

}
