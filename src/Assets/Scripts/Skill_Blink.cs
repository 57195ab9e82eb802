/*
 * Teleports the owner beside its current target when that target is in sight range but outside
 * attack range, and only during a window of fLimitTime seconds after the owner switched to that
 * target. TickAutoAI records when the target changes. IsUsable checks the window and computes a
 * landing point into the shared vDest. Active recomputes that point and moves the owner there.
 */
using UnityEngine;

public class Skill_Blink : Skill
{
    private CryptoFloat encrypted_fLimitTime = new CryptoFloat("Skill_Blink_LimitTime");
    private float fLimitTime
    {
        get
        {
            return encrypted_fLimitTime.value;
        }
        set
        {
            encrypted_fLimitTime.value = value;
        }
    }

    private Unit PrevTarget;
    /// <summary>
    /// Time.time at the last target change; IsUsable compares it against fLimitTime to bound the
    /// blink window.
    /// </summary>
    private float fChangeTime;
    private Vector3 vDest;

    public override void Init(ResSkill rs, string strAnim, Unit InOwner, GameController InGC)
    {
        base.Init(rs, strAnim, InOwner, InGC);

        fLimitTime = rs.Param_1;
    }

    override public bool IsUsable()
    {
        if (!base.IsUsable())
            return false;

        // Set before the checks so that every false return below reports NoTarget; a failure in
        // the base check keeps the reason the base set.
        Reason_CannotUse = Reason.NoTarget;

        Unit Target = Owner.GetTargetUnit();
        if (Target == null)
            return false;

        // For example, with a target picked at time 10 and fLimitTime 3, blinking is allowed only
        // before time 13.
        if ((fChangeTime + fLimitTime > Time.time)
            && (!Owner.IsInAttackRange(Target) && Owner.IsInSiteRange(Target)))
        {
            // The search radius is both radii plus attack range plus 10; radii 1 and 2 with range
            // 5 give 18.
            float fRange =
                Owner.TargetUnit.GetRadius()
                + Owner.GetRadius()
                + Owner.GetAttackRange()
                + 10.0f;
            if (Owner.GetNearestPositionTarget(Owner.TargetUnit.GetFeetPosition(),
                                               ref vDest,
                                               fRange))
            {
                return true;
            }
        }

        return false;
    }

    override public void Active()
    {
        float fRange =
            Owner.TargetUnit.GetRadius()
            + Owner.GetRadius()
            + Owner.GetAttackRange()
            + 10.0f;
        if (!Owner.GetNearestPositionTarget(Owner.TargetUnit.GetFeetPosition(),
                                            ref vDest,
                                            fRange))
        {
            // If no landing point is found, the owner's own feet position is used, so the owner is
            // only lifted in place.
            vDest = Owner.GetFeetPosition();
        }
        // The landing point is raised by 5 on y before SetPosition.
        vDest.y += 5.0f;
        Owner.SetPosition(vDest);
    }

    override protected void TickAutoAI()
    {
        Unit curTarget = Owner.GetTargetUnit();
        if ((curTarget != null) &&
          (PrevTarget != curTarget))
        {
            PrevTarget = curTarget;
            // Only a change to a new non-null target restarts the window; keeping the same target
            // does not extend it.
            fChangeTime = Time.time;
        }
        base.TickAutoAI();
    }
}
