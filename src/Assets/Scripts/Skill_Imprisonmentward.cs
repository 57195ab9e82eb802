/*
 * One-shot ward that slows enemy attacks. Action runs Active, stamps StartTime and sets bIsUsed,
 * so IsUsable and IsUsableAI stay false afterwards. Active captures the living enemies in site
 * range as targets, plus the owner carrying the site effect. Tick replays a hit effect on living
 * targets every 3 seconds and kills the owner unit once any target's duration is over.
 */
using UnityEngine;

public class Skill_Imprisonmentward : Skill
{
    CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Imprisonmentward_For");
    CryptoFloat encrypted_fAttackSpeedRate = new CryptoFloat("Skill_Imprisonmentward_Speed");
    float            fForSeconds
    {
        get { return encrypted_fForSeconds.value;}
        set { encrypted_fForSeconds.value = value;}
    }
    float            fAttackSpeedRate
    {
        get { return encrypted_fAttackSpeedRate.value;}
        set { encrypted_fAttackSpeedRate.value = value;}
    }
    float fTickSeconds;
    bool bIsUsed;

    override public void    Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        fForSeconds = rs.Param_1;
        // The rate is stored as a negative value, so Param_2 = 30 gives -0.3.
        fAttackSpeedRate = -1.0f * rs.Param_2/100.0f;
        // The interval is fixed here rather than read from the skill resource.
        fTickSeconds = 3.0f;

        bIsAutoSkill = true;

        EffectPool.instance.ForcePrecache(1097,1);	// 사이트 이펙트
        EffectPool.instance.ForcePrecache(1098,4);	// 감염된 유닛. Hit 루프 이펙트
    }

    override public float   GetAttackSpeed(Unit ut)
    {
        // The ward owner is never slowed by its own rate; any other unit that is asked about gets
        // the negative rate.
        if( Owner == ut )
        {
            return 0;
        }

        return fAttackSpeedRate;
    }

    override public void    Active()
    {
        base.Active();

        RemoveAllTargets();


        // Targets are captured once at activation, and enemies that enter range later are not
        // added.
        for( int i=0 ; i<GC.GetUnitNum() ; ++i )
        {
            Unit u = GC.GetUnit(i);
            if( u.GetTeamIndex() != Owner.GetTeamIndex() )
            {
                if( u.bIsDied )
                {
                    continue;
                }

                if( Owner.IsInSiteRange(u) )
                {
                    AddTarget( u, null );
                }
            }
        }

        Effect e = EffectPool.instance.GetEffect(1097,Owner.gameObject,false,0.0f,false,true);
        e.PlayEffect(Owner.transform.localPosition);

        AddTarget(Owner,e);
    }

    override public bool IsUsable()
    {
        return !bIsUsed;
    }

    override public bool	IsUsableAI()
    {
        return !bIsUsed;
    }

    override public void Action()
    {
        Active();
        StartTime = Time.time;
        bIsUsed = true;
    }

    override protected	void	Tick()
    {
        if( Owner.bIsDied )
        {
            RemoveAllTargets();
            return;
        }

        for( int i=0; i<Targets.Count; ++i )
        {
            if( (Targets[i].TickTime + fTickSeconds) <= Time.time )
            {
                if( Targets[i].Target.bIsDied == false )
                {
                    Effect e = EffectPool.instance.GetEffect(1098,Targets[i].Target.gameObject,true,0.0f,false,true);
                    e.PlayEffect(Targets[i].Target.transform.localPosition);

                    // TickTime only advances for living targets.
                    Targets[i].TickTime += fTickSeconds;
                }
            }
        }

        for( int i=0; i<Targets.Count; ++i )
        {
            if( (Targets[i].StartTime + fForSeconds) < Time.time )
            {
                // Every entry shares the activation time, so any expired entry ends the ward by
                // killing its owner, and the loop breaks after the first.
                Owner.Died();
                break;
            }
        }
    }
}
