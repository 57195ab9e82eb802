/*
 * Summons a single reusable minion for a limited time. StartSkill spawns the minion once and
 * immediately calls Died on it, and each Active revives that same unit and adds it as a target.
 * EnterUnit and LeaveUnit play effects and notify the owner. Tick kills the minion when its time
 * is up and removes dead targets.
 */
using UnityEngine;

public class Skill_Hellhoundsummon : Skill
{

    CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_Hellhoundsummon_For");
    int		iResIndex;
    float       fForSeconds
    {
        get { return encrypted_fForSeconds.value;}
        set { encrypted_fForSeconds.value = value;}
    }

    Unit	minion;

    override public void    Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        // Param_1 is the resource index of the unit to spawn, and Param_2 is the duration in
        // seconds.
        iResIndex = (int)rs.Param_1;
        fForSeconds = rs.Param_2;

        EffectPool.instance.ForcePrecache(1060,1);
        EffectPool.instance.ForcePrecache(1067,1);
    }

    override public bool	IsUsableAI()
    {
        if( base.IsUsableAI() == false )
        {
            return false;
        }

        int count = 0;

        for( int i=0; i<GC.GetUnitNum(); ++i )
        {
            Unit unit = GC.GetUnit(i);
            if( Owner.GetTeamIndex() == unit.GetTeamIndex()	||
                unit.bIsDied ||
                unit.PriorityType != Unit.PriorityTarget.PFT_Melee )
            {
                continue;
            }

            ++count;
        }

        // Roll weights are per 1000: 600 if any living enemy has the melee priority type,
        // otherwise 300.
        int useRate = 300;
        if( count > 0 )
        {
            useRate = 600;
        }

        bool Find =  Utility.Math.IsInRandom(useRate,1000);
        return Find;
    }

    override public void    EnterUnit(Unit ut)
    {
        base.EnterUnit(ut);
        Effect e = EffectPool.instance.GetEffect(1060,Owner.gameObject,false,0.0f,false,true);
        e.PlayEffect(ut.transform.position);

        Owner.NotifyCalledServant(ut, this );
    }

    override public void    LeaveUnit(Unit ut)
    {
        base.LeaveUnit(ut);

        // A minion that leaves the target list is killed if it is still alive, so leaving always
        // ends with it dead.
        if( ut.bIsDied == false )
        {
            ut.Died();
        }

        Effect e = EffectPool.instance.GetEffect(1067,Owner.gameObject,false,0.0f,false,true);
        e.PlayEffect(ut.transform.position);

        Owner.NotifyDiedServant(ut, this);
    }

    override protected	void	StartSkill()
    {
        // The minion is spawned on the owner's team, far from the field at a height of 10000.
        minion = GC.Spawn(iResIndex, Owner.GetTeamIndex(), new Vector3(0,10000.0f,0),Quaternion.identity, Owner);

        minion.Priority_Search = Unit.PriorityTarget.PFT_Melee;
        minion.DisableSecond = 0.0f;
        minion.Died();
    }


    override public void    Active()
    {
        base.Active();

        // If the previous summon is still alive, the target list is cleared before the minion is
        // revived.
        if( minion.bIsDied == false )
        {
            RemoveAllTargets();
        }

        // DisableSecond is zero for the first Died call in StartSkill and 2 seconds for each
        // revival.
        minion.DisableSecond = 2.0f;
        minion.Revive(0, Owner, false);

        AddTarget(minion,null);
    }


    override protected	void	Tick()
    {
        for( int i=0; i<Targets.Count; ++i )
        {
            // Expired targets are killed first, so the removal loop below drops them in the same
            // tick.
            if( (Targets[i].StartTime + fForSeconds) < Time.time )
            {
                Targets[i].Target.Died();
            }
        }

        // When the owner dies, the summon ends for all targets.
        if( Owner.bIsDied )
        {
            RemoveAllTargets();
            return;
        }

        for( int i=0; i<Targets.Count; )
        {
            if( Targets[i].Target.bIsDied )
            {
                if( RemoveTarget(Targets[i].Target) )
                {
                    continue;
                }
            }
            ++i;
        }
    }
}
