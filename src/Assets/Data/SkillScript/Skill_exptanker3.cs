/*
 * Summons a reusable minion next to the owner and heals the owner. StartSkill spawns the minion
 * far away and kills it so it waits dead. Active revives and places it if it is dead, heals the
 * owner and adds the minion to Targets; EnterUnit and LeaveUnit play effects and notify the owner.
 * Tick kills the minion after fForSeconds and removes dead targets, or clears everything when the
 * owner dies.
 */
using UnityEngine;

public class Skill_exptanker3 : Skill 
{
    private float fForSeconds { get { return encrypted_fForSeconds.value; } set { encrypted_fForSeconds.value = value; } }
    CryptoFloat encrypted_fForSeconds = new CryptoFloat("Skill_exptanker3_For");

    private float fHealAmountRate { get { return encrypted_fHealAmountRate.value; } set { encrypted_fHealAmountRate.value = value; } }
    CryptoFloat encrypted_fHealAmountRate = new CryptoFloat("Skill_exptanker3_Heal");

    private int iResIndex;
    private Unit minion;

    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);
        
        // The float parameter is truncated to an int resource index.
        iResIndex = (int)rs.Param_1;
        fForSeconds = rs.Param_2;
        fHealAmountRate = rs.Param_3 / 100f;

        Singleton<EffectPool>.instance.ForcePrecache(1060, 1);
        Singleton<EffectPool>.instance.ForcePrecache(1067, 1);
    }

    public override bool IsUsableAI()
    {
        if (!base.IsUsableAI())
            return false;

        int ilCount = 0;

        for (int i = 0; i < GC.GetUnitNum(); i++)
        {
            Unit ut2 = GC.GetUnit(i);

            // Only living enemies whose PriorityType is melee are counted.
            if (Owner.GetTeamIndex() == ut2.GetTeamIndex() ||
                ut2.bIsDied || 
                ut2.PriorityType != Unit.PriorityTarget.PFT_Melee)
                continue;
            ilCount++;
        }

        int iPercent = 300;

        // Any such enemy raises the chance from 300 to 600 out of 1000.
        if (ilCount > 0)
             iPercent = 600;

        bool bResult = Utility.Math.IsInRandom(iPercent, 1000);
        return bResult;
    }

    public override void EnterUnit(Unit ut)
    {
        base.EnterUnit(ut);

        Effect tickingSpacingEff = Singleton<EffectPool>.instance.GetEffect(1060, Owner.gameObject, false);
        tickingSpacingEff.PlayEffect(ut.transform.position);
        Owner.NotifyCalledServant(ut, this);
    }

    public override void LeaveUnit(Unit ut)
    {
        base.LeaveUnit(ut);

        // Tick may already have killed the minion, so Died is only called on a living unit.
        if (!ut.bIsDied)
            ut.Died();

        Effect tickingSpacingEff2 = Singleton<EffectPool>.instance.GetEffect(1067, Owner.gameObject, false);
        tickingSpacingEff2.PlayEffect(ut.transform.position);

        Owner.NotifyDiedServant(ut, this);
    }

    protected override void StartSkill()
    {
        minion = GC.Spawn(iResIndex, Owner.GetTeamIndex(), new Vector3(0f, 10000f, 0f), Quaternion.identity, Owner);
        // The minion searches for melee-priority targets first.
        minion.Priority_Search = Unit.PriorityTarget.PFT_Melee;
        // The minion is killed with no disable delay, so Active finds it dead and ready for
        // Revive.
        minion.DisableSecond = 0f;
        minion.Died();
    }

    public override void Active()
    {
        base.Active();

        // A minion that is still alive keeps its position; only the heal and AddTarget below run.
        if (minion.bIsDied)
        {
            minion.DisableSecond = 2f;
            minion.Revive(0, null, false);

            Vector3 position;
            position = new Vector3();

            Vector3 pos = Owner.GetFeetPosition();
            minion.SetPosition(pos);

            // The minion goes to the nearest valid spot within 50 of the owner's feet, raised by
            // 5. Failing that, it tries within 100 unraised; otherwise it stays at the feet.
            if (minion.GetNearestPositionTarget(pos, ref position, 50f))
            {
                position.y += 5f;
                minion.SetPosition(position);
            }
            else
            {
                if (minion.GetNearestPositionTarget(pos, ref position, 100f))
                {
                    minion.SetPosition(position);
                }
            }
        }

        Owner.HealHP(Owner, Owner.GetMaxHP() * fHealAmountRate, false, this);
        AddTarget(minion, null);
    }

    protected override void Tick()
    {
        for (int i = 0; i < Targets.Count; i++)
        {
            // With fForSeconds 15 and an add at t = 20, the minion is killed on the first Tick
            // after t = 35.
            if (Targets[i].StartTime + fForSeconds < Time.time)
            {
                Targets[i].Target.Died();
            }
        }

        if (Owner.bIsDied)
        {
            // When the owner dies every target is removed, so LeaveUnit kills the minion.
            RemoveAllTargets();
            return;
        }
        int j = 0;
        while (j < Targets.Count)
        {
            // Dead entries are removed without advancing j, because removal shifts the list.
            if (Targets[j].Target.bIsDied && RemoveTarget(Targets[j].Target))
            {
                continue;
            }
            j++;
        }
    }
}
