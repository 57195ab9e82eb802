/*
 * Drives a healer unit through coroutine states that pick a wounded ally or, failing that, an
 * enemy. It then chases that target and plays a "Heal" or "Attack" action depending on whether the
 * target shares the owner's team. FindTarget clears any earlier target and hands over to
 * ChaseAndAttackTarget once Owner.SetTarget accepts a unit. ChaseAndAttackTarget keeps checking
 * for a more urgent heal target, and returns to FindTarget when the target dies, hides, is healed
 * enough or the owner stops making progress. Both states fall back to Wait when GC reports neither
 * present nor latent enemies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIController_Healer : AIController
{

    protected override IEnumerator FindTarget()
    {

        // The random 0.1 to 0.2 second delay spreads out units that enter this state together.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.2f));

        Unit Target = null;       
        Vector3 vMissPosition = GC.vCurretnAreaTriggerPos;
        vMissPosition.x += UnityEngine.Random.Range(10.0f, 30.0f);
        vMissPosition.z += UnityEngine.Random.Range(10.0f, 10.0f);

        // The previous target is cleared and movement stopped before searching, so a stale target
        // cannot carry into the new search.
        Owner.UpdateFailedTarget();
        Owner.UnLockTarget();
        Owner.SetTarget(null);
        Owner.MoveStop();

        // The loop ends only when IsContinue(State.FindTarget) fails, so a ChangeState call inside
        // it takes effect at the next check, after that branch's wait.
        while (IsContinue(State.FindTarget))
        {
            if (!GC.IsExistEnemy(Owner))
            {
                // Latent enemies exist but none are present yet: the healer only looks for an ally
                // via FindHealTarget(0.8f), and otherwise stays put, polling every half second.
                if (GC.IsExistLatencyEnemy(Owner))
                {
                    Target = Owner.FindHealTarget(0.8f);
                    if (Target != null && Owner.SetTarget(Target.gameObject))
                    {
                        ChangeState(State.ChaseAndAttackTarget);
                    }
                    yield return new WaitForSeconds(0.5f);
                }
                else
                {
                    ChangeState(State.Wait);
                }
            }
            else
            {
                // With enemies present, healing takes priority; GC.FindBestTarget is consulted
                // only when FindHealTarget returns null.
                Target = Owner.FindHealTarget(0.8f);
                if (Target == null)
                {
                    Target = GC.FindBestTarget(Owner);
                }
                if (Target != null)
                {
                    if (Owner.SetTarget(Target.gameObject))
                    {
                        ChangeState(State.ChaseAndAttackTarget);
                    }
                }
                else
                {
                    Owner.UpdateFailedTarget();
                    Owner.SetTarget(null);
                }
                yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.2f));
            }
        }
    }

    protected override IEnumerator Wait()
    {
        while (IsContinue(State.Wait))
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    protected override IEnumerator ChaseAndAttackTarget()
    {
        Vector3 vMissPosition = GC.vCurretnAreaTriggerPos;
        vMissPosition.x += UnityEngine.Random.Range(10.0f, 30.0f);
        vMissPosition.z += UnityEngine.Random.Range(10.0f, 10.0f);

        // Two timers run side by side: fRepathTime reissues MoveToTarget every 5 seconds, and
        // fCheckPointTime samples the feet position every 0.5 seconds to spot a unit that is not
        // advancing.
        float fRepathTime = 0.0f;

        fRepathTime = Time.time + 5.0f;

        // The initial MoveToTarget and one-second wait happen only when the target starts out of
        // attack range.
        Unit Target = Owner.GetTargetUnit();
        if (Target == null)
        {
            ChangeState(State.FindTarget);
        }
        else if (!Owner.IsInAttackRange(Target))
        {
            Owner.MoveToTarget();
            yield return new WaitForSeconds(1f);
        }

        Vector3 vCheckPoint = Owner.GetFeetPosition();
        float fCheckPointTime = Time.time + 0.5f;

        while (IsContinue(State.ChaseAndAttackTarget))
        {
            // && binds tighter than ||, so a dead target is always dropped, while a hidden,
            // undetected target is dropped only if it belongs to another team; hidden allies stay
            // valid heal targets.
            if (Target.bIsDied || Target.GetTeamIndex() != Owner.GetTeamIndex() && Target.bIsHidden && !Target.bIsDetected)
            {
                Owner.UnLockTarget();
                Owner.SetTarget(null);

                ChangeState(State.FindTarget);
            }
            else
            {
                if (GC.IsExistEnemy(Owner) || GC.IsExistLatencyEnemy(Owner))
                {
                    // With no lock, the healer may switch targets: while facing an enemy, any ally
                    // returned by FindHealTarget(0.8f) takes over, while for an ally target only
                    // one returned by FindHealTarget(0.3f) replaces it.
                    if (!Owner.bIsLockTarget)
                    {
                        Unit HealTarget = null;
                        if (Target.GetTeamIndex() != Owner.GetTeamIndex())
                        {
                            HealTarget = Owner.FindHealTarget(0.8f);
                        }
                        else
                        {
                            HealTarget = Owner.FindHealTarget(0.3f);
                            // With no more urgent ally, the current ally is released once its HP
                            // ratio passes 0.8: 850 of 1000 HP gives 0.85 and sends the healer
                            // back to FindTarget, while 800 gives exactly 0.8 and keeps it.
                            if ((HealTarget == null) && ((Target.fHP / Target.GetMaxHP()) > 0.8f))
                            {
                                Owner.UnLockTarget();
                                Owner.SetTarget(null);
                                ChangeState(State.FindTarget);
                                continue;
                            }
                        }
                        if (HealTarget != null)
                        {
                            Owner.UnLockTarget();
                            Target = HealTarget;
                            Owner.SetTarget(HealTarget.gameObject);
                        }
                    }
                    else
                    {
                        // A locked target is never swapped, but a locked ally at or above max HP
                        // is released.
                        if ((Target.GetTeamIndex() == Owner.GetTeamIndex()) && (Target.fHP >= Target.GetMaxHP()))
                        {
                            Owner.UnLockTarget();
                            Owner.SetTarget(null);
                            ChangeState(State.FindTarget);
                            continue;
                        }
                    }

                    // Yields one frame between target selection and the attack check.
                    yield return null;

                    // The action name is chosen by team, so the same call heals allies and hits
                    // enemies.
                    if (Owner.IsCanAttack())
                    {
                        if (Target.GetTeamIndex() == Owner.GetTeamIndex())
                            Owner.AttackAction("Heal");
                        else
                            Owner.AttackAction("Attack");
                    }
                    else if (Owner.IsInAttackRange(Target))
                    {
                        // In range but not yet able to attack, the healer stops moving if it can,
                        // instead of pushing into the target.
                        if (Owner.canMove)
                        {
                            Owner.MoveStop();
                        }
                    }
                    else
                    {
                        // If the unit moved less than 3 units over the last 0.5 seconds and the
                        // target is not locked, it searches again; moving from (0,0,0) to (2,0,0)
                        // is 2 units and triggers this.
                        if (fCheckPointTime < Time.time)
                        {
                            float f = Vector3.Distance(vCheckPoint, Owner.GetFeetPosition());
                            if (f < 3.0f && !Owner.IsLockTarget())
                            {
                                ChangeState(State.FindTarget);
                                continue;
                            }

                            vCheckPoint = Owner.GetFeetPosition();
                            fCheckPointTime = Time.time + 0.5f;
                        }
                        else if (fRepathTime < Time.time)
                        {
                            // Reached only on frames when the checkpoint is not due, because it
                            // sits in the else-if branch.
                            Owner.MoveToTarget();
                            fRepathTime = Time.time + 5.0f;
                        }
                    }

                    yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.2f));
                }
                else
                {
                    ChangeState(State.Wait);
                }
            }
        }
    }
}
