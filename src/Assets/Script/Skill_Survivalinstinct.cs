/*
 * An activated self-buff. The AI uses it only when a living, hidden enemy is within fActiveRadius
 * of the owner. Activation plays two effects on the owner and adds the owner as a target carrying
 * a defense level rate of Param_3 percent. Tick removes that target once fForSeconds have passed.
 */
using UnityEngine;

public class Skill_Survivalinstinct : Skill
{
	private CryptoFloat encrypted_fActiveRadius = new CryptoFloat("Skill_Survivalinstinct_Radius");
	private float fActiveRadius{
		get { return encrypted_fActiveRadius.value; }
		set { encrypted_fActiveRadius.value = value; }
	}

	private CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Survivalinstinct_For");
	private float fForSeconds{
		get { return encrypted_fForSeconds.value; }
		set { encrypted_fForSeconds.value = value; }
	}

	private CryptoFloat encrypted_fIncDefRate = new CryptoFloat("Skill_Survivalinstinct_Def");
	private float fIncDefRate{
        get { return encrypted_fIncDefRate.value; }
        set { encrypted_fIncDefRate.value = value; }
	}

	public override void Init (ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);
		// Param_1 is scaled by 10 into distance units: 3 becomes 30.
		fActiveRadius = rs.Param_1*10;
		fForSeconds = rs.Param_2;
		fIncDefRate = rs.Param_3/100f;
	}

	public override bool IsUsableAI()
	{
		if(base.IsUsableAI()==false)
			return false;

		for (int i = 0; i < GC.GetUnitNum(); i++)
		{
			Unit ut = GC.GetUnit(i);
			if( ut.GetTeamIndex()!=this.Owner.GetTeamIndex()
               &&ut.bIsDied==false && ut.bIsHidden
				&&Vector3.Distance(Owner.transform.position,ut.transform.position)<fActiveRadius)
			{
				return true;
			}
		}

		return false;
	}

	public override float GetDefLevel(Unit ut)
	{
		return fIncDefRate;
	}

    public override void Active()
    {
        base.Active();
        Effect eff = Singleton<EffectPool>.instance.GetEffect(1001, this.Owner.gameObject, true, 0f, false, true);

        eff.PlayEffect(Owner.transform.localPosition);

        Effect eff7 = Singleton<EffectPool>.instance.GetEffect(1002, this.Owner.gameObject, true, 0f, false, true);

        eff7.PlayEffect(Owner.transform.localPosition);

        AddTarget(Owner, null);
    }

    protected override void Tick()
	{
		// Same expiry loop as in the other timed skills: i advances only when no entry was
		// removed.
		for (int i = 0;i < Targets.Count; )
		{
			if(( Targets[i].StartTime+fForSeconds<Time.time )&&RemoveTarget(Targets[i].Target))
			{
				
			}
			else
			{
				++i;
			}
		}
	}
}
