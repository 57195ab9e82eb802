/*
 * Chain heal. Active takes a ChainHealing link maker, adds the team's lowest-health unit with the
 * first heal share, then adds living allied creatures in sight range until the five shares are
 * used, and plays the chain. Init precaches the projectile's effects and one link maker. IsUsable
 * needs any living ally in sight; IsUsableAI needs a living allied creature below 60% HP.
 */
using UnityEngine;

public class Skill_ChainHealing : Skill
{
    /// <summary>
    /// Heal shares in chain order, read from Param_1 to Param_5 as percentages, for example 30
    /// becomes 0.3.
    /// </summary>
    float[] HealAmount = new float[5];

    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        HealAmount[0] = rs.Param_1 / 100.0f;
        HealAmount[1] = rs.Param_2 / 100.0f;
        HealAmount[2] = rs.Param_3 / 100.0f;
        HealAmount[3] = rs.Param_4 / 100.0f;
        HealAmount[4] = rs.Param_5 / 100.0f;

        ResProj resProj = ResouceManager.instance.GetResProj(rs.BulletResID);
        if (resProj.iResourceID > 0)
            Singleton<EffectPool>.instance.ForcePrecache(resProj.iResourceID, 4);

        if (resProj.iResLaunchID > 0)
            Singleton<EffectPool>.instance.ForcePrecache(resProj.iResLaunchID, 4);

        if (resProj.iResExpID > 0)
            Singleton<EffectPool>.instance.ForcePrecache(resProj.iResExpID, 4);

        Singleton<ProjectilePool>.instance.PrecachLineMaker(1, ProjectilePool.ELinkMakerType.ChainHealing);
    }

    override public void Active()
    {
        base.Active();

        int cnt = 0;
        ProjLinkMaker LinkMaker = Singleton<ProjectilePool>.instance.GetLineMaker(ProjectilePool.ELinkMakerType.ChainHealing);
        // The lowest-health unit is added unconditionally and uses share 0, so the loop starts at
        // share 1.
        LinkMaker.AddTarget(GC.FindLowHealthUnit(Owner.GetTeamIndex()), HealAmount[cnt++]);

        for (int i = 0; i < GC.GetUnitNum(); ++i)
        {
            Unit TargetUnit = GC.GetUnit(i);
            if (TargetUnit.GetTeamIndex() != Owner.GetTeamIndex() || TargetUnit.bIsDied || (!TargetUnit.bCreature)
                || !Owner.IsInSiteRange(TargetUnit))
                continue;

            // The loop stops once all five shares are assigned.
            if (HealAmount.Length <= cnt)
                break;

            // cnt advances only when the link maker accepts the unit, so a refused unit does not
            // use up a share.
            if (LinkMaker.AddTarget(TargetUnit, HealAmount[cnt]))
                cnt++;
        }
        LinkMaker.PlayProjectile(GC, Owner, this);

    }

    override public bool IsUsable()
    {
        if (!base.IsUsable())
            return false;

        Reason_CannotUse = Reason.NoTarget;

        for (int i = 0; i < GC.GetUnitNum(); ++i)
        {
            Unit EnemyUnit = GC.GetUnit(i);

            if (EnemyUnit.bIsDied || EnemyUnit.TeamIndex != Owner.TeamIndex || (!Owner.IsInSiteRange(EnemyUnit)))
                continue;

            return true;
        }

        return false;
    }

    override public bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        for (int i = 0; i < GC.GetUnitNum(); ++i)
        {
            Unit TargetUnit = GC.GetUnit(i);
            // For example, 500 of 1000 HP (0.5) qualifies, and 600 of 1000 does not.
            if (TargetUnit.GetTeamIndex() == Owner.GetTeamIndex() && TargetUnit.bIsDied == false && TargetUnit.bCreature == true
                && TargetUnit.fHP / TargetUnit.GetMaxHP() < 0.6f)
                return true;
        }

        return false;
    }
}
