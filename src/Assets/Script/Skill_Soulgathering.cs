/*
 * Every living ally of the owner is added as a target at start, and again after revival. Each time
 * a target leaves, the owner's attack level gains fAtkRate for fForSeconds. SumStartTime tracks
 * each stack by its start time, and Tick takes a stack off when it expires.
 */
using System.Collections.Generic;
using UnityEngine;

public class Skill_Soulgathering : Skill
{
	private CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Soulgathering_For");
	private float fForSeconds{
		get { return encrypted_fForSeconds.value; }
		set { encrypted_fForSeconds.value = value; }
	}

	private CryptoFloat encrypted_fAtkRate = new CryptoFloat("Skill_Soulgathering_Atk");
	private float fAtkRate{
		get { return encrypted_fAtkRate.value; }
		set { encrypted_fAtkRate.value = value; }
	}

    private float fAtkSumRate = 0;

	List<float> SumStartTime = new List<float>();
	

	public override void Init (ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);

		fForSeconds = rs.Param_1;
		// A Param_2 of 10 gives +0.1 per stack; three live stacks give 0.3.
		fAtkRate = rs.Param_2/100f;
	}

	protected override void StartSkill ()
	{
		for(int i=0;i<GC.GetUnitNum();++i)
		{
			Unit ut = GC.GetUnit(i);
			if(ut.GetTeamIndex()==Owner.GetTeamIndex()&&!ut.bIsDied)
			{
				AddTarget(ut,null);
			}
		}
	}
	
	public override void Action()
	{}

    public override void Revive(Unit ut)
    {
        AddTarget(ut, null);
    }
	
    public override float GetAttackLevel(Unit ut)
	{
		if(Owner==ut)
		{
			// Only the owner receives the stacked bonus.
			return fAtkSumRate;
		}
		return 0;
	}
	
	public override void LeaveUnit(Unit ut)
	{
		base.LeaveUnit(ut);
		// One timestamp per stack, matched by one subtraction in Tick when it expires.
		SumStartTime.Add(Time.time);
		fAtkSumRate+=fAtkRate;
	}

	protected override void Tick()
	{
		for (int i = 0;i < Targets.Count; )
		{
			if(( Targets[i].Target.bIsDied)&&RemoveTarget(Targets[i].Target))
			{
				
			}
			else
			{
				++i;
			}
		}
        
		for(int i=0;i<SumStartTime.Count;++i)
		{
			if(SumStartTime[i]+fForSeconds<Time.time)
			{
				fAtkSumRate-=fAtkRate;
				SumStartTime.RemoveAt(i);
			}
		}
	}
}
