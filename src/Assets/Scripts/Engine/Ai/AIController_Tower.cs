/*
 * Runs a unit that never moves toward targets: it starts in Wait instead of searching, and attacks
 * whatever GC.FindBestTarget picks until the target dies or hides undetected. Units whose resource
 * character type is TDTower are flagged as structures. Structures don't turn toward targets,
 * attack by calling Owner.Attack directly and survive MoveNextArea by going to Wait; other units
 * die on MoveNextArea. States are dispatched by name through StartCoroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIController_Tower : AIController
{
    /// <summary>
    /// Set once in StartFSM after bStarted, so it reads false while the FSM is still waiting to
    /// start.
    /// </summary>
    private bool bIsStructure = false;
    #region FSM behaviour
    protected override IEnumerator StartFSM()
    {
        state = State.None;

        while (!bStarted)
        {
            yield return null;
        }

        if (Owner.Res_Creature.CharType == ResCreature.eCharacterType.TDTower)
            bIsStructure = true;

        bActiveState = true;
        ChangeState(State.Wait);

        while (nextState != State.BattleExit)
        {
            state = nextState;
            nextState = State.None;
            yield return StartCoroutine(state.ToString());
        }
        state = State.BattleExit;
        Owner.MoveStop();
    }

    protected override IEnumerator FindTarget()
    {

        yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.2f));

        Unit Target = Owner.GetTargetUnit();
        
        Owner.UpdateFailedTarget();
        Owner.UnLockTarget();
        Owner.SetTarget(null);
        Owner.MoveStop();
        while (IsContinue(State.FindTarget))
        {
            // With only latent enemies the tower keeps polling every half second; with none at all
            // it returns to Wait.
            if (!GC.IsExistEnemy(Owner))
            {
                if (GC.IsExistLatencyEnemy(Owner))
                {
                    yield return new WaitForSeconds(0.5f);
                }
                else
                {
                    ChangeState(State.Wait);
                }
            }
            else
            {
                Target = GC.FindBestTarget(Owner);
                if (Target != null)    // 적 타겟을 찾았을 경우
                {
                    if (Owner.SetTarget(Target.gameObject)) // 적 타겟을 세팅해준다.
                    {
                        // Non-structures rotate via LookAt toward the target before attacking;
                        // structures keep their orientation.
                        if(!bIsStructure)
                            Owner.transform.LookAt(Target.transform.localPosition);

                        ChangeState(State.ChaseAndAttackTarget);
                        continue;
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

    protected override IEnumerator AttackTarget()
    {
        Unit Target = Owner.GetTargetUnit();
        if (Target == null)
        {
            ChangeState(State.FindTarget);
        }

        while (IsContinue(State.AttackTarget))
        {
            // Any hidden, undetected target is dropped here, whatever its team.
            if (Target.bIsDied || Target.bIsHidden && !Target.bIsDetected)
            {
                ChangeState(State.FindTarget);
            }
            else
            {
                if (Owner.IsCanAttack())
                {
                    Owner.AttackAction("Attack");
                }
                yield return new WaitForSeconds(0.1f);
            }
        }
    }

    protected override IEnumerator ChaseAndAttackTarget()
    {
        Unit Target = Owner.GetTargetUnit();
        if (Target == null)
        {
            ChangeState(State.FindTarget);
        }
        else if (!Owner.IsInAttackRange(Target))
        {
            // The unit does not move; out of range it only waits one second before entering the
            // loop.
            yield return new WaitForSeconds(1f);
        }

        Vector3 vCheckPoint = Owner.GetFeetPosition();
        // Checked every 1 second with a 5 unit threshold, so an unlocked unit that cannot attack
        // and barely moves returns to FindTarget roughly once per second, giving it a chance to
        // pick a target now in range.
        float fCheckPointTime = Time.time + 1.0f;

        while (IsContinue(State.ChaseAndAttackTarget))
        {
            if (Target.bIsDied || Target.bIsHidden && !Target.bIsDetected)
            {
                Owner.UnLockTarget();
                Owner.SetTarget(null);

                ChangeState(State.FindTarget);
            }
            else
            {
                if (Owner.IsCanAttack())
                {
                    // Structure 일 경우는 워치 보이스 연출을 위해 어택 사운드 재생 및 어택 애니메이션을 넣지 않는다.
                    if (bIsStructure)
                    {
                        // Attack time, the reached flag and the destination are set by hand before
                        // Owner.Attack, because structures skip the AttackAction call.
                        Owner.fAttackTime = Time.time;
                        Owner.bIsTargetReached = true;
                        Owner.Destination = Owner.GetFeetPosition();
                        Owner.Attack();
                    }
                    else
                    {
                        Owner.AttackAction("Attack");
                    }
                }
                else
                {

                    if (fCheckPointTime < Time.time)
                    {

                        float f = Vector3.Distance(vCheckPoint, Owner.GetFeetPosition());
                        if (f < 5.0f && !Owner.IsLockTarget())
                        {
                            // There is no continue here, so the checkpoint is reset and the loop
                            // waits once more before IsContinue ends it.
                            ChangeState(State.FindTarget);
                        }
                        vCheckPoint = Owner.GetFeetPosition();
                        fCheckPointTime = Time.time + 1.0f;
                    }
                }

                yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.2f));
            }
        }
    }

    /// <summary>
    /// No travel happens; the unit resumes searching after the short delay.
    /// </summary>
    protected override IEnumerator MoveToBattleArea()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.2f));
        ChangeState(State.FindTarget);
    }

    protected override IEnumerator MoveNextArea()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.2f));
        
        // Structure 는 사망하지 않고 Wait 상태로 변경한다.
        if (!bIsStructure)
            Owner.Died();
        else
            ChangeState(State.Wait);
    }

    #endregion
}
