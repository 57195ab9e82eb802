/*
 * Area debuff. Active plays a cast effect on the owner, then plays a hit effect on each living
 * enemy in sight range and adds it as a target. GetAttackLevel gives targets a negative
 * attack-level rate. Tick removes targets fForSeconds after they were added. IsUsableAI picks a
 * use chance from the number of living enemies in sight range.
 */
using UnityEngine;

public class Skill_Chaoswind : Skill
{
    private CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_ChainLightning_Seconds");
    private float fForSeconds
    {
        get
        {
            return encrypted_fForSeconds.value;
        }
        set
        {
            encrypted_fForSeconds.value = value;
        }
    }

    private CryptoFloat encrypted_fAttackLevelRate = new CryptoFloat("Skill_ChainLightning_AtkLevel");
    private float fAttackLevelRate
    {
        get
        {
            return encrypted_fAttackLevelRate.value;
        }
        set
        {
            encrypted_fAttackLevelRate.value = value;
        }
    }

    override public void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        fForSeconds = rs.Param_1;
        // Stored negative as a penalty; Param_2 20 becomes -0.2.
        fAttackLevelRate = -1.0f * rs.Param_2 / 100.0f;
        Singleton<EffectPool>.instance.ForcePrecache(1011, 4);
        Singleton<EffectPool>.instance.ForcePrecache(1012, 4);
    }

    override public float GetAttackLevel(Unit ut)
    {
        return fAttackLevelRate;
    }

    override public void Active()
    {
        base.Active();

        Effect effect = Singleton<EffectPool>.instance.GetEffect(1011, Owner.gameObject, true, 0, false, true);
        effect.PlayEffect(Owner.transform.localPosition);

        for (int i = 0; i < GC.GetUnitNum(); ++i)
        {
            Unit AddTargetUnit = GC.GetUnit(i);
            if (AddTargetUnit.GetTeamIndex() == Owner.GetTeamIndex() || AddTargetUnit.bIsDied)
                continue;

            if (!Owner.IsInSiteRange(AddTargetUnit)) continue;

            Effect e = Singleton<EffectPool>.instance.GetEffect(1012, AddTargetUnit.gameObject, true, 0, false, true);
            e.PlayEffect(AddTargetUnit.transform.localPosition);
            AddTarget(AddTargetUnit, (Effect)null);
        }
    }

    override public bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        int enemy_cnt = 0;
        for (int i = 0; i < GC.GetUnitNum(); ++i)
        {
            Unit TargetUnit = GC.GetUnit(i);
            // Unlike the chain-lightning AI, only enemies in sight range are counted.
            if (TargetUnit.GetTeamIndex() != Owner.GetTeamIndex() && Owner.IsInSiteRange(TargetUnit) && TargetUnit.bIsDied == false)
                enemy_cnt++;
        }

        // Chance out of 1000: 80% for more than 3 enemies, 60% for 2 or 3, 20% for 1, and 0 for
        // none.
        int fProbability = 0;
        if (enemy_cnt > 3)
        {
            fProbability = 800;
        }
        else if (enemy_cnt > 1)
        {
            fProbability = 600;
        }
        else if (enemy_cnt > 0)
        {
            fProbability = 200;
        }

        bool bUse = Utility.Math.IsInRandom(fProbability, 1000);
        return bUse;
    }

    protected override void Tick()
    {
        int index = 0;
        // The index advances only when nothing was removed, so the next entry is checked in the
        // same slot after a successful RemoveTarget.
        while (index < Targets.Count)
        {
            if ((Targets[index].StartTime + fForSeconds < Time.time) &&
                (RemoveTarget(Targets[index].Target)))
            {
            }
            else
            {
                ++index;
            }
        }

    }
}
