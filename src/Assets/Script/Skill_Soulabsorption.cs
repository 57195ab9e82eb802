/*
 * When a target leaves this skill, a soul is sent from that spot. The ally with this skill that is
 * nearest to the spot fires a projectile and, after fDrainTime seconds, heals a share of its own
 * max HP. Every ally holding the skill runs the same search, and only the one that finds itself
 * nearest goes on, so one soul is released per departure. Tick keeps the target list to living
 * enemy creatures of exactly type Unit within the owner's sight range.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Skill_Soulabsorption : Skill
{
	private CryptoFloat encrypted_fTakeHpRate = new CryptoFloat("Skill_Soulabsorption_Take");
	private float fTakeHpRate{
		get { return encrypted_fTakeHpRate.value; }
		set { encrypted_fTakeHpRate.value = value; }
	}

	private CryptoFloat encrypted_fDebuffTime = new CryptoFloat("Skill_Soulabsorption_Debuff");
	private float fDebuffTime{
		get { return encrypted_fDebuffTime.value; }
		set { encrypted_fDebuffTime.value = value; }
	}
	int fDrainTime;
	bool bDebuff;

	List<Unit> SameSkillAlly;

	Vector3 SoulSpawnPos;


	public override void Init (ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
	{
		base.Init (rs, strAnim, InOwner, InGC);

		fTakeHpRate = rs.Param_1/100f;
		// Truncated to whole seconds; used both as the projectile time and as the heal delay.
		fDrainTime = (int)rs.Param_2;

        if (Res_Skill.BulletResID > 0)
        {
            // Precache This Projectile
            Singleton<ProjectilePool>.instance.ForcePrecacheProj(Res_Skill.BulletResID, 1);
        }
	}

	public override void Action()
	{}
	
	protected override void StartSkill ()
	{
		SameSkillAlly = new List<Unit>();
	}

	public override void LeaveUnit(Unit ut)
	{
		base.LeaveUnit(ut);

		if(Owner.bIsDied)
			return;

		// Collects living allies, the owner included, whose auto skills share this skill index; an
		// ally holding it twice is added twice.
		for(int i=0;i<GC.GetUnitNum();++i)
		{
			Unit ut1 = GC.GetUnit(i);
			if(ut1.GetTeamIndex()==Owner.GetTeamIndex()&&!ut1.bIsDied)
			{
				for(int j=0;j<ut1.AutoSkills.Count;++j)
				{
					if(ut1.AutoSkills[j].Res_Skill.Index== Res_Skill.Index)
					{
						SameSkillAlly.Add(ut1);
					}
				}
			}
		}

		// Starting distance of 10000: allies farther away are never picked, and index stays 0.
		float minlen = 10000;
		int index = 0;
        Vector3 vCurPos = ut.transform.position;

        for (int i=0;i< SameSkillAlly.Count;++i)
		{
			if( SameSkillAlly[i]==null )
				continue;
			if( SameSkillAlly[i].bIsDied )
				continue;
			if( minlen>Vector3.Distance (vCurPos, SameSkillAlly[i].transform.position) )
			{
				minlen= Vector3.Distance (vCurPos, SameSkillAlly[i].transform.position);
				index = i;
			}
		}

		// Guards an empty list, where index 0 would be out of range.
		if(SameSkillAlly.Count <= index )
			return;

        // Only the nearest holder continues; every other holder returns here.
        if(this.Owner!=SameSkillAlly[index])
            return;

        SoulSpawnPos = vCurPos;
        // The soul starts above the leaving unit, raised by its height.
        SoulSpawnPos.y += ut.GetHeight();

        var proj = Singleton<ProjectilePool>.instance.GetProjectile(Res_Skill.BulletResID);
        proj.SetTargetAndPlay(SameSkillAlly[index], ut, SoulSpawnPos, GC, this, fDrainTime, true, 1f);

        // StartCoroutine needs an active GameObject, so the delayed heal is skipped when this
        // object is inactive.
        if (this.gameObject.activeSelf)
        {
            StartCoroutine(DelayHeal(SameSkillAlly[index]));
        }

        SameSkillAlly.Clear();
	}

    IEnumerator DelayHeal(Unit Target)
    {
        yield return new WaitForSeconds (fDrainTime);
        // The target may have been destroyed during the wait; a destroyed Unity object compares
        // equal to null.
        if (Target != null)
        {
            Effect TickEff = Singleton<EffectPool>.instance.GetEffect(1066, Target.gameObject, true, 0f, false, true);

            TickEff.PlayEffect(Target.transform.localPosition);
		    Target.HealHP(Target,Target.GetMaxHP()*fTakeHpRate,false,this);
        }
    }

	protected override void Tick()
	{
        if (Owner.bIsDied)
		{
			RemoveAllTargets();
			return;
		}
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
		
		for(int i=0;i<GC.GetUnitNum();++i)
		{
			Unit ut = GC.GetUnit(i);
            if(ut.bCreature==false)
                continue;

            // The exact-type check leaves out subclasses of Unit.
            if ((ut.GetTeamIndex() != Owner.GetTeamIndex()) && (ut.bIsDied == false) && ((object)ut).GetType() == typeof(Unit) && this.Owner.IsInSiteRange(ut))
			{
				// Duplicate check, so an enemy that is already a target is not added twice.
				bool bAdd= true;
				for(int j=0;j<Targets.Count;++j)
				{
					if(Targets[j].Target==ut)
					{
						bAdd= false;
						break;
					}
				}
				if(bAdd)
				{
					AddTarget(ut,null);
				}
			}
		}
	}
}
