/*
 * Marks a low-health ally with a defence bonus, supplied through GetDefLevel, and revives a victim
 * found dead in PostTakeDamage one second later with fHPRate of its max HP. IsUsable or IsUsableAI
 * caches the ally, and Active consumes both cached picks and clears them. The revive runs as a
 * coroutine on this component. Tick removes marks after fForSeconds.
 */
using UnityEngine;
using System.Collections;

public class Skill_rebirthmark : Skill
{
    private CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_rebirthmark_For");
    float fForSeconds
    {
        get { return encrypted_fForSeconds.value; }
        set { encrypted_fForSeconds.value = value; }
    }
    private CryptoFloat encrypted_fDefRate = new CryptoFloat("Skill_rebirthmark_Def");
    float fDefRate
    {
        get { return encrypted_fDefRate.value; }
        set { encrypted_fDefRate.value = value; }
    }
    private CryptoFloat encrypted_fHPRate = new CryptoFloat("Skill_rebirthmark_HPRate");
    float fHPRate
    {
        get { return encrypted_fHPRate.value; }
        set { encrypted_fHPRate.value = value; }
    }
	

    /// <summary>
    /// Cached picks from IsUsable and IsUsableAI; Active prefers the first and then clears both.
    /// </summary>
    Unit LowHelathUnit = null;
    Unit LowHelathUnitAI = null;
    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        fForSeconds = rs.Param_1;
		// Param_2 and Param_3 are percentages, so 30 becomes 0.3.
		fDefRate = rs.Param_2 / 100.0f;
		fHPRate = rs.Param_3 / 100.0f;

    }
    public override void Active()
    {
		// Outside BattleBegin the activation is ignored, and the cached picks stay in place until
		// a later Active.
		if (GC.battleState != GameController.BattleState.BattleBegin)
		{
			return;
		}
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
        if(TargetTemp != null)
        {
            AddTarget(TargetTemp);
            TargetTemp = null;
        }
        LowHelathUnit = null;
        LowHelathUnitAI = null;
    }
	public override float GetDefLevel(Unit ut)
	{
		return fDefRate;
	}

    public override bool IsUsableAI_CheckExistEnemy()
    {
        return true;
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
		// Same chance table as the AI check elsewhere: under 0.4 HP it is certain, under 0.6 it is
		// 800, under 0.9 it is 400, and otherwise 0.
		int iUsingHelthChance = 0;
		
		float fHp = LowHelathUnitAI.GetHPRate();
		if (fHp < 0.4f)
		{
			iUsingHelthChance = 1000;
		}
		else if (fHp < 0.6f)
		{
			iUsingHelthChance = 800;
		}
		else if (fHp < 0.9f)
		{
			iUsingHelthChance = 400;
		}
		
		bool bInSkill = Utility.Math.IsInRandom(iUsingHelthChance, 1000);

        return bInSkill;
	}
	
	public override void PostTakeDamage(Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
	{
		// The mark is removed as soon as the victim is seen dead, before the revive is scheduled.
		if(Victim.bIsDied == true)
        {
			RemoveTarget(Victim);
            // Unity cannot start a coroutine on an inactive GameObject, so no revive happens while
            // this object is inactive.
            if (gameObject.activeSelf == true)
            {
                StartCoroutine(ReviveTimeCount(Victim));
            }
		}
	}

    IEnumerator ReviveTimeCount(Unit ut)
    {
        // With fHPRate 0.3 and a max HP of 1000, the unit comes back with 300 HP one second after
        // dying.
        yield return new WaitForSeconds(1.0f);
        ut.Revive(ut.GetMaxHP() * fHPRate);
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
