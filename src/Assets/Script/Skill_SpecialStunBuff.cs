/*
 * Keeps every living unit of both teams as a target, and while the owner lives the list is
 * refreshed each second. Attacks by the owner's team on a frozen victim deal fDamageRate more
 * damage. Each time an enemy enters the frozen state, the owner heals fHealAmount of its max HP.
 */
using UnityEngine;

public class Skill_SpecialStunBuff : Skill
{
	private CryptoFloat encrypted_fDamageRate = new CryptoFloat("Skill_SpecialStunBuff_AAL");
	private float fDamageRate{
		get { return encrypted_fDamageRate.value; }
		set { encrypted_fDamageRate.value = value; }
	}

	private CryptoFloat encrypted_fHealAmount = new CryptoFloat("Skill_SpecialStunBuff_HA");
	private float fHealAmount{
		get { return encrypted_fHealAmount.value; }
		set { encrypted_fHealAmount.value = value; }
	}
	public override void Init (ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);

        TickInterval = 1;
        TickTime_AutoAI = 1f;
		fDamageRate = rs.Param_1/100f;
		fHealAmount = rs.Param_2/100f;
	}

	public override void Action()
	{
	}

	protected override void StartSkill ()
	{
		for(int i=0;i<GC.GetUnitNum();++i)
		{
			Unit ut = GC.GetUnit(i);
			if( ut.bIsDied==false )
			{
				AddTarget(ut,null);
			}
		}
	}

	public override void PreAttack (Unit Attacker, Unit Victim, ref float fDamage, ref bool IsCritical, Skill sk)
	{
		if(this.Owner.GetTeamIndex()!=Attacker.GetTeamIndex())
		{
			return ;
		}

		if(Victim.AICtrl.state==AIController.State.Freezing)
		{
            // With 100 damage and a Param_1 of 50, the damage becomes 150.
            fDamage = fDamage + fDamage * fDamageRate;
		}
	}

    public override void PostChangeAIState(Unit ut, AIController.State changedState)
    {
        // Only enemies entering the frozen state trigger the heal.
        if (Owner.GetTeamIndex() == ut.GetTeamIndex())
            return;

        if (changedState == AIController.State.Freezing)
        {
            Owner.HealHP(Owner, Owner.GetMaxHP() * fHealAmount, false, null);
        }
    }

    /// <summary>
    /// Linear scan of Targets for ut.
    /// </summary>
    bool IsExistTarget(Unit ut)
	{
		for(int i=0;i<Targets.Count;++i)
		{
			if( Targets[i].Target== ut )
				return true;
		}
		return false;
	}
	
	protected override void Tick()
	{
        // A dead owner keeps no targets; the list is rebuilt only while the owner is alive.
        if (Owner.bIsDied)
        {
            RemoveAllTargets();
            return;
        }

        for (int i=0; i < Targets.Count; )
        {
            if (( Targets[i].Target.bIsDied ) && RemoveTarget(Targets[i].Target))
            {
            }
            else
            {
                ++i;
            }
        }
        
		for (int i = 0; i < GC.GetUnitNum(); i++)
		{
			Unit ut = GC.GetUnit(i);
			// Adds units that revived or appeared since the last tick.
			if( !IsExistTarget(ut)&&!ut.bIsDied)
			{
				AddTarget(ut,null);
			}
		}
	}
}
