/*
 * A ward has no combat states: ChangeState maps every request except MoveNextArea to Wait, and the
 * once-per-second StartFSM loop calls Owner.Died whenever the state it reads is Wait or
 * MoveNextArea. SetEnable is overridden to do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIController_Ward : AIController
{
    #region FSM behaviour
    protected override IEnumerator StartFSM()
    {
        bActiveState = true;
        ChangeState(State.Wait);

        while (bActiveState)
        {
            state = nextState;
            nextState = State.None;
            if (state == State.MoveNextArea || state == State.Wait)
            {
                state = State.Wait;
                Owner.Died();
            }
            yield return new WaitForSeconds(1.0f);
        }
    }

    public override void ChangeState(State WantedState, bool bForceChange = false)
    {
        if (WantedState != State.MoveNextArea)
            WantedState = State.Wait;

        base.ChangeState(WantedState);
    }

    public override void SetEnable(bool b)
    {
    }
    #endregion
}
