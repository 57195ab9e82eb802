/*
 * Runs a minion's state machine, which starts in FindTarget once bStarted is set. It runs each
 * state by passing the enum name to StartCoroutine, so every state needs a coroutine of that exact
 * name. While enemies are only latent, the minion stays within 20 units of the unit in
 * Owner.Owner. Without that unit, it either heads for a point near the current area trigger or
 * stops. During MoveNextArea it trails 3 units behind that unit and drops to Wait when the
 * leader's AI leaves MoveNextArea.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIController_Minion : AIController
{

    #region FSM behaviour
    protected override IEnumerator StartFSM()
    {
        state = State.None;

        // Nothing runs until bStarted is set; the loop polls once per frame.
        while (!bStarted)
        {
            yield return null;
        }

        bActiveState = true;
        ChangeState(State.FindTarget);

        // Each state coroutine runs to completion before the next state is read from nextState;
        // reaching BattleExit ends the loop and stops movement.
        while (nextState != State.BattleExit)
        {
            state = nextState;
            nextState = State.None;
            yield return StartCoroutine(state.ToString());
        }
        state = State.BattleExit;
        Owner.MoveStop();
    }

    protected override IEnumerator MoveNextArea()
    {
        // The follow point is 3 units behind the leader along its facing; a leader at (0,0,0)
        // facing +z gives (0,0,-3).
        Owner.MoveTo(Owner.Owner.GetFeetPosition() + Owner.Owner.transform.forward * -3);
        // Speed is switched with ChangeMoveSpeed(false) here and set back with true after the
        // loop, whichever ChangeState ends it.
        Owner.ChangeMoveSpeed(false);
        while (IsContinue(State.MoveNextArea))
        {
            if (Owner.Owner.AICtrl.state != State.MoveNextArea)
            {
                Owner.MoveTo(Owner.Owner.GetFeetPosition() + Owner.Owner.transform.forward * -3);
                ChangeState(State.Wait);
            }
            else
            {
                Owner.MoveTo(Owner.Owner.GetFeetPosition() + Owner.Owner.transform.forward * -3);
                yield return new WaitForSeconds(1f);
            }
        }
        Owner.ChangeMoveSpeed(true);
    }

    protected override IEnumerator FindTarget()
    {

        yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.2f));

        Unit Target = Owner.GetTargetUnit();
        // vMissPosition is the area trigger position shifted by 10 to 30 on x and by exactly 10 on
        // z, because both Range bounds on z are 10.
        Vector3 vMissPosition = GC.vCurretnAreaTriggerPos;
        vMissPosition.x += UnityEngine.Random.Range(10.0f, 30.0f);
        vMissPosition.z += UnityEngine.Random.Range(10.0f, 10.0f);

        Owner.UpdateFailedTarget();
        Owner.UnLockTarget();
        Owner.SetTarget(null);
        Owner.MoveStop();
        while (IsContinue(State.FindTarget))
        {
            if (!GC.IsExistEnemy(Owner))
            {
                if (GC.IsExistLatencyEnemy(Owner))
                {
                    if (Owner.Owner != null)
                    {
                        if (Vector3.Distance(Owner.GetFeetPosition(), Owner.Owner.GetFeetPosition()) < 20.0f)
                        {
                            Owner.MoveStop();
                        }
                        else
                        {
                            Owner.MoveTo(Owner.Owner.GetFeetPosition());
                        }
                    }                        
                    else
                    {
                        // Without an owner, only team 1 advances toward vMissPosition; other teams
                        // hold position.
                        if (Owner.TeamIndex == 1)
                        {
                            Owner.MoveTo(vMissPosition);
                        }
                        else
                        {
                            Owner.MoveStop();
                        }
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
                Target = GC.FindBestTarget(Owner);
                if (Target != null)
                {                    
                    if(Owner.SetTarget(Target.gameObject))
                    {
                        ChangeState(State.ChaseAndAttackTarget);
                        // continue skips the wait so that the IsContinue check ends the loop at
                        // once.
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
    #endregion
}
