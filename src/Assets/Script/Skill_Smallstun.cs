/*
 * A passive on the owner. Each attack that is not made by a skill has a chance to add the victim
 * as a target, and EnterUnit then freezes that victim through SetDistemperature for fForSeconds.
 * Tick removes frozen targets once their time expires, skipping the owner's own entry.
 */
using UnityEngine;

public class Skill_Smallstun : Skill
{
	private CryptoFloat encrypted_iStunRate = new CryptoFloat("Skill_Smallstun_Rate");
	private int iStunRate{
		get { return (int)encrypted_iStunRate.value; }
		set { encrypted_iStunRate.value = value; }
	}
	
	private CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Smallstun_For");
	private float fForSeconds{
		get { return encrypted_fForSeconds.value; }
		set { encrypted_fForSeconds.value = value; }
	}

	public override void Init (ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner,InGC);
		// Percentage scaled to the 1000 base used by IsInRandom: 5 becomes 50, a 5% chance. The
		// cast comes before the multiply, so any fraction of Param_1 is dropped.
		iStunRate = (int)(rs.Param_1)*10;
		fForSeconds = rs.Param_2;
	}

	public override void Action()
	{}
	
	protected override void StartSkill ()
	{
		AddTarget(Owner,null);
	}

	public override void EnterUnit(Unit ut)
	{
		base.EnterUnit(ut);
		if(ut!=Owner)
		{
			float rate;
			if(ut.SetDistemperature(AIController.State.Freezing,Time.time,fForSeconds,out rate) )
			{
                Skill.TargetElement AuraTarget = FindTarget(ut);
                if (AuraTarget != null)
                {
					// Backdates the start by fForSeconds minus rate, so expiry follows the
					// duration in rate: with 3 s and rate 2, the entry starts 1 s earlier and
					// expires after 2 s.
					AuraTarget.StartTime = AuraTarget.StartTime-(fForSeconds-rate);
				}
			}
			else
			{
				// Freezing was refused, so the target is dropped at once.
				RemoveTarget(ut);
			}
		}
	}

	public override void LeaveUnit(Unit ut)
	{
		base.LeaveUnit(ut);
	}

	public override void PostAttack(Unit Attacker,Unit Victim,ref float fDamage,ref bool IsCritical,Skill sk)
	{
		// sk == null limits the roll to attacks not made by a skill.
		if (sk == null&&Utility.Math.IsInRandom(iStunRate, 1000))
		{
			AddTarget(Victim,null);
		}
	}

	protected override void Tick()
	{
		for(int i=0;i<Targets.Count;)
		{
            if(Targets[i].Target==Owner)
            {
                ++i;
                continue;
            }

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
