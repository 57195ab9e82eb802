/*
 * Debuffs an area. On activation, every living enemy within fActiveRadius of the owner is added as
 * a target. While targeted, those enemies get negative defence and move-speed values from
 * GetDefLevel and GetMoveSpeed. IsUsable and IsUsableAI use the same radius scan as Active, and
 * Tick drops each target once fForSeconds have passed since it was added.
 */
using UnityEngine;

public class Skill_forceshowing : Skill
{
    CryptoFloat encryptedActiveRadius = new CryptoFloat("Skill_forceshowing_Radius");
	float fActiveRadius
	{
		get { return encryptedActiveRadius.value;} 
		set {encryptedActiveRadius.value = value;}
	}
    private CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_forceshowing_For");
    float fForSeconds
    {
        get { return encrypted_fForSeconds.value; }
        set { encrypted_fForSeconds.value = value; }
    }
    CryptoFloat encryptedMoveRate = new CryptoFloat("Skill_forceshowing_MoveRate");
    float fMoveRate
    {
        get { return encryptedMoveRate.value; }
        set { encryptedMoveRate.value = value; }
    }
    CryptoFloat encryptedDefRate = new CryptoFloat("Skill_forceshowing_DefRate");
    float fDefRate
    {
        get { return encryptedDefRate.value; }
        set { encryptedDefRate.value = value; }
    }
    


    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        // Param_1 is scaled by 10 into world distance, so 5 gives a radius of 50.
        fActiveRadius = rs.Param_1 * 10.0f;
		fForSeconds = rs.Param_2;
		// Stored negative so that the getter returns a reduction: a Param_3 of 30 yields -0.3.
		fMoveRate = -1.0f * (rs.Param_3 / 100.0f);
        fDefRate = -1.0f * (rs.Param_4 / 100.0f);
    }
	
    public override bool IsUsable()
    {
        if (base.IsUsable() == false)
        {
            return false;
        }
		// After the base check, any false is reported as FarTarget, including when no enemy exists
		// at all.
		Reason_CannotUse = Skill.Reason.FarTarget;
		for(int i = 0; i < GC.GetUnitNum(); ++i)
		{
			Unit ut = GC.GetUnit(i);
			if(ut.GetTeamIndex() != Owner.GetTeamIndex()
			  && ut.bIsDied == false
			  && Vector3.Distance(Owner.transform.position, ut.transform.position) < fActiveRadius)
			{
				return true;
			}
		}
		return false;
    }
	
	public override bool IsUsableAI()
	{
		if (base.IsUsableAI() == false)
		{
			return false;
		}
		// The base chance is 500 out of 1000. A third enemy in range makes use certain and stops
		// the scan early.
		int iUsingHelthChance = 500;
		int iNum = 0;
		for(int i = 0; i < GC.GetUnitNum(); ++i)
		{
			Unit ut = GC.GetUnit(i);
			if(ut.GetTeamIndex() != Owner.GetTeamIndex()
			  && ut.bIsDied == false
			  && Vector3.Distance(Owner.transform.position, ut.transform.position) < fActiveRadius)
			{
				++iNum;
				if(iNum > 2)
				{
					iUsingHelthChance = 1000;
					break;
				}
			}
		}
		bool bInSkill = Utility.Math.IsInRandom(iUsingHelthChance, 1000);

        return bInSkill;
	}

    public override void Active()
    {
        base.Active();
		

        // Uses the same filter as IsUsable. Enemies that enter the radius after this moment are
        // not affected.
        for (int i = 0; i < GC.GetUnitNum(); ++i)
        {
            Unit ut = GC.GetUnit(i);
            if (ut.GetTeamIndex() != Owner.GetTeamIndex()
              && ut.bIsDied == false
              && Vector3.Distance(Owner.transform.position, ut.transform.position) < fActiveRadius)
            {
                AddTarget(ut);
            }
        }
    }
	/// <summary>
	/// The value does not depend on ut, so every target gets the same reduction.
	/// </summary>
	public override float GetDefLevel(Unit ut)
	{
		return fDefRate;
	}
	public override float GetMoveSpeed(Unit ut)
	{
		return fMoveRate;
	}
	

    protected override void Tick()
    {
        // The index only advances when nothing was removed, because a removal shifts the next
        // entry into slot i. When RemoveTarget returns false, the entry is stepped over so the
        // loop cannot stall.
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
