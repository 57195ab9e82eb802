/*
 * Runs one unit's behaviour as a coroutine-driven state machine. OnEnable starts StartFSM, which
 * waits until Start has found the scene's GameController and no level is loading. It then
 * repeatedly moves nextState into state and runs the coroutine whose method name matches that
 * state, until BattleExit is requested. Transitions are only requested through ChangeState, which
 * keeps the first pending request unless forced and never replaces a pending Died. Each state
 * coroutine polls IsContinue and returns as soon as a new request appears; most combat and status
 * states end by requesting FindTarget, which picks a target and hands off to ChaseAndAttackTarget.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AIController : MonoBehaviour
{
    /// <summary>
    /// StartFSM starts each state by passing the value's name to StartCoroutine, so every value it
    /// runs needs a coroutine method of exactly that name here or in a subclass; renaming a value
    /// without its method breaks that state.
    /// </summary>
    public enum State
    {
        None,
        Wait,
        Controlling,
        Ready,
        FindTarget,
        MoveTo,
        AttackTarget,
        ChaseAndAttackTarget,
        Died,
        MoveNextArea,
        MoveToBattleArea,

        UsingSkill,
        UsingMoveSkill,

        Freezing,
        Frozen,
        Sleeping,

        BattleExit,
    };

    /// <summary>
    /// Becomes true only after StartFSM has passed its startup wait and read the controller radius.
    /// </summary>
    public bool bActiveState = false;
    /// <summary>
    /// The state whose coroutine is running now; IsContinue, IsCanControl and other units'
    /// MoveNextArea logic read it.
    /// </summary>
    public State state = State.None;
    /// <summary>
    /// The pending transition request; None means nothing is pending. StartFSM consumes it after
    /// the current state coroutine returns.
    /// </summary>
    public State nextState = State.None;
    public Unit Owner;
    public GameController GC;
    public Unit[] ArrayUnits;
    public bool bChangedSameState = false;
    /// <summary>
    /// Set by WaitSceneLoad; StartFSM will not read Owner or enter Wait until it is true.
    /// </summary>
    protected bool bStarted = false;
    /// <summary>
    /// Character controller radius captured at FSM start; MoveNextArea shrinks the radius to 1.0
    /// and Ready puts this value back.
    /// </summary>
    public float fOldRadius;
    /// <summary>
    /// In FindTarget, when true, team 1 units stop instead of walking to the offset position while
    /// enemies are still pending.
    /// </summary>
    private bool bAntiqueMode = false;

    void Awake()
    { }

    /// <summary>
    /// HeroVS and FriendVS share one controller subtype, Antique uses another and also sets
    /// bAntiqueMode, and every other mode uses the base GameController found on the object tagged
    /// "GameController".
    /// </summary>
    void Start()
    {
        //수집품철기는 gc가 다른듯
        switch (SceneController.Mode)
        {
            case SceneController.EBattleMode.HeroVS:
            case SceneController.EBattleMode.FriendVS: GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController_BattleHero>(); break;
            case SceneController.EBattleMode.Antique:  bAntiqueMode = true; GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController_Antiq>(); break;
            default: GC = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>(); break;
        }

        StartCoroutine(WaitSceneLoad());
    }

    /// <summary>
    /// Polls every 0.03 s while a level is loading, then releases StartFSM through bStarted.
    /// </summary>
    IEnumerator WaitSceneLoad()
    {
        while (Application.isLoadingLevel) 
        { yield return new WaitForSeconds(0.03f); }
        bStarted = true;
    }

    void OnEnable()
    {
        // Unity calls OnEnable before Start, so StartFSM can begin before GC is set; its bStarted
        // wait covers that. Re-enabling the component starts the machine again from None.
        StartCoroutine(StartFSM());
    }

    public void SetOwner(Unit ct)
    {
        Owner = ct;
    }

    public virtual void SetEnable(bool b)
    { }

    /// <summary>
    /// False for dead or exited units and for units whose Owner has IsFriend == 1; a null Owner
    /// still counts as selectable.
    /// </summary>
    public bool IsSelectUnit()
    {
        if (state == State.Died || state == State.BattleExit)
            return false;

        if (Owner != null)
            if (Owner.IsFriend == 1)
                return false;

        return true;
    }

    public bool IsUsingSkillState()
    { return (state == State.UsingSkill || state == State.UsingMoveSkill)?true:false; }

    /// <summary>
    /// True only in Controlling, FindTarget, MoveTo, AttackTarget, ChaseAndAttackTarget and
    /// UsingMoveSkill; every other state is listed below as not controllable.
    /// </summary>
    public bool IsCanControl()
    {
        if (state == State.None || state == State.Died || state == State.BattleExit || state == State.MoveNextArea || state == State.Ready ||
            state == State.Wait || state == State.UsingSkill || state == State.MoveToBattleArea ||
            state == State.Freezing || state == State.Frozen || state == State.Sleeping)
            return false;
        return true;
    }

    /// <summary>
    /// Example: with FindTarget pending, an unforced request for Wait is dropped, while a forced
    /// one replaces it. A pending Died is never replaced, even by a forced request.
    /// </summary>
    public virtual void ChangeState(State WantedState, bool bForceChange = false)
    {
        if (nextState != State.None)
        {
            if (bForceChange == false)
                return;
        }

        if (nextState == State.Died)
            return;

        nextState = WantedState;
    }

    protected virtual IEnumerator StartFSM()
    {
        state = State.None;

        while (!bStarted) { yield return null; }

        // Owner must already be set through SetOwner by the time bStarted becomes true, because
        // this reads its CharacterCtrl.
        fOldRadius = Owner.CharacterCtrl.radius;
        
        bActiveState = true;
        ChangeState(State.Wait);

        while (nextState != State.BattleExit)
        {
            // Clearing nextState before the coroutine starts keeps IsContinue true until someone
            // requests a new state; waiting on StartCoroutine lets only one state coroutine run at
            // a time.
            state = nextState;
            nextState = State.None;
            yield return StartCoroutine(state.ToString());
        }

        // Reached only after BattleExit is requested; the exit is recorded and movement stopped
        // without running a BattleExit coroutine.
        state = State.BattleExit;
        Owner.MoveStop();
        yield break;
    }

    protected bool IsExistUnit(Unit ct, List<Unit> list)
    {
        for (int i = 0; i < list.Count; i++ )
            if (list[i] == ct)
                return true;
        return false;
    }

    /// <summary>
    /// State coroutines loop on this, so any ChangeState call that is accepted ends the running
    /// state at its next check.
    /// </summary>
    protected bool IsContinue(State cmpState)
    {
        return (state == cmpState && nextState == State.None);
    }

    protected virtual IEnumerator Died()
    {
        while (IsContinue(State.Died)) { yield return null; }
        yield break;
    }

    /// <summary>
    /// Heads for a random point near the current area trigger and re-picks it every 3 s. It moves
    /// on to FindTarget on arrival or after 20 s. The integer Random.Range(-10, 10) gives -10 to 9,
    /// so a trigger at x = 50 yields x in 40..59. ChangeMoveSpeed(false) here is undone by
    /// ChangeMoveSpeed(true) once the loop exits.
    /// </summary>
    protected virtual IEnumerator MoveToBattleArea()
    {
        float StartTime = Time.time;
        float fRepathTime = Time.time + 3.0f;
        Vector3 vDest = GC.vCurretnAreaTriggerPos;

        vDest.x += Random.Range(-10, 10);
        vDest.z += Random.Range(-10, 10);
        Owner.ChangeMoveSpeed(false);
        Owner.MoveTo(vDest);

        while (IsContinue(State.MoveToBattleArea))
        {
            if (Owner.IsTargetReached())
            {
                ChangeState(State.FindTarget);
                break;
            }

            if (fRepathTime < Time.time)
            {
                vDest = GC.vCurretnAreaTriggerPos;
                vDest.x += Random.Range(-10, 10);
                vDest.z += Random.Range(-10, 10);
                Owner.MoveTo(vDest);
                fRepathTime = Time.time + 3.0f;
            }

            if ((Time.time - StartTime) > 20.0f)
            {
                ChangeState(State.FindTarget);
                break;
            }

            yield return new WaitForSeconds(0.1f);
        }

        Owner.ChangeMoveSpeed(true);
        yield break;
    }

    /// <summary>
    /// Clears the failed-target record, then walks to the unit's own destination, resending it
    /// every 1 s. It checks arrival after each 0.1 s wait and then hands off to FindTarget.
    /// </summary>
    protected virtual IEnumerator MoveTo()
    {
        Owner.ClearFailedTargets();
        float fRepathTime = Time.time + 1.0f;
        Vector3 vDest = Owner.GetDestination();
        Owner.MoveTo(vDest);

        while (IsContinue(State.MoveTo))
        {
            yield return new WaitForSeconds(0.1f);

            if (Owner.IsTargetReached())
            {
                ChangeState(State.FindTarget);
                break;
            }

            if (fRepathTime < Time.time)
            {
                Owner.MoveTo(Owner.GetDestination());
                fRepathTime = Time.time + 1.0f;
            }
        }

        yield break;
    }

    /// <summary>
    /// Drops the current target and lock before searching. While no enemy is present but the
    /// GameController still reports pending ones, it rechecks every 0.5 s. When none remain at all
    /// it requests Wait.
    /// </summary>
    protected virtual IEnumerator FindTarget()
    {
        yield return new WaitForSeconds(Random.Range(0.1f, 0.2f));

        Unit Target = Owner.GetTargetUnit();
        Vector3 vMissPosition = GC.vCurretnAreaTriggerPos;
        
        // Offsets the idle position 10 to 30 units along x from the area trigger.
        vMissPosition.x += Random.Range(10.0f, 30.0f);
        vMissPosition.z += Random.Range(10.0f, 10.0f);

        Owner.UpdateFailedTarget();
        Owner.UnLockTarget();
        Owner.SetTarget(null);
        
        while(IsContinue(State.FindTarget))
        {
            if (!GC.IsExistEnemy(Owner))
            {
                if (GC.IsExistLatencyEnemy(Owner))
                {
                    // Outside Antique mode, team 1 units walk to the offset position while waiting
                    // for enemies; all others stand still.
                    if (!bAntiqueMode && Owner.TeamIndex == 1)
                        Owner.MoveTo(vMissPosition);
                    else
                        Owner.MoveStop();
                    yield return new WaitForSeconds(0.5f);
                }
                else
                {
                    // No yield is needed here, because the accepted request makes IsContinue false
                    // and ends the loop.
                    ChangeState(State.Wait);
                }
            }
            else
            {
                Target = GC.FindBestTarget(Owner);

                if (Target != null)
                {
                    // Chasing starts only when SetTarget accepts the target; otherwise the search
                    // repeats after 0.1 to 0.2 s.
                    if (Owner.SetTarget(Target.gameObject) == true)
                    {
                        ChangeState(State.ChaseAndAttackTarget);
                        break;
                    }
                }
                else
                {
                    // When no target is found, the failure is recorded and the target cleared
                    // before the next try.
                    Owner.UpdateFailedTarget();
                    Owner.SetTarget(null);
                }

                yield return new WaitForSeconds(Random.Range(0.1f, 0.2f));
            }
        }
        yield break;
    }

    protected virtual IEnumerator Controlling()
    {
        while (IsContinue (State.Controlling))
        {
            yield return null;
        }
    }

    /// <summary>
    /// Restores the radius saved at FSM start, waits 1 s, then requests FindTarget; the loop
    /// repeats the request every 1 s until a request is accepted.
    /// </summary>
    protected virtual IEnumerator Ready()
    {
        Owner.CharacterCtrl.radius = fOldRadius;

        yield return new WaitForSeconds(1.0f);

        while (IsContinue(State.Ready))
        {
            ChangeState(State.FindTarget);
            yield return new WaitForSeconds(1.0f);
        }
    }

    protected virtual IEnumerator Wait()
    {
        while (IsContinue(State.Wait))
        {
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Units with IsFriend == 0 walk to the spawn point for their PlayerStartSlot in the current
    /// area and record its index. Other units walk to a position chosen by their class. The move is
    /// re-sent every 0.5 to 1 s. The radius is set to 1.0 and path smoothing is enabled for the
    /// trip, and smoothing and move speed are restored after the loop.
    /// </summary>
    protected virtual IEnumerator MoveNextArea()
    {
        yield return new WaitForSeconds(Random.Range(0.1f, 0.2f));

        SpawnPoint NextSP = null;
        Vector3 vFriendPos = Vector3.zero;

        if (Owner.IsFriend == 0)
        {
            NextSP = GC.FindSpawnPointAreaBySlot(GC.CurrentArea, Owner.PlayerStartSlot);

            Owner.MoveTo(NextSP.transform.position);
            Owner.SpawnPointIndex = NextSP.Index;
        }
        else
        {
            vFriendPos = GC.GetNextAreaPositionByClass(Owner);
        }
        
        Owner.ChangeMoveSpeed(false);
        
        Owner.gameObject.GetComponent<SimpleSmoothModifier>().enabled = true;
        Owner.CharacterCtrl.radius = 1.0f;

        while (IsContinue (State.MoveNextArea))
        {
            if (Owner.IsFriend == 0)
            {
                if (Owner.IsTargetReached())
                {
                    ChangeState(State.Wait);
                    break;
                }
                Owner.MoveTo(NextSP.transform.position);
            }
            else
            {
                // These units follow their own Owner unit: once its AI has left MoveNextArea, they
                // send one last move and switch to Wait.
                if (Owner.Owner.AICtrl.state != State.MoveNextArea)
                {
                    Owner.MoveTo(vFriendPos);
                    ChangeState(State.Wait);
                   break;
                }

                Owner.MoveTo(vFriendPos);
            }

            yield return new WaitForSeconds(Random.Range(0.5f, 1.0f));
        }

        Owner.gameObject.GetComponent<SimpleSmoothModifier>().enabled = false;

        Owner.ChangeMoveSpeed(true);
    }

    /// <summary>
    /// Shows a pooled stun effect and stops the unit while it is stunned. The loop ignores every
    /// request except Died and ends only when EndTime_Freezing has passed or Died is pending. The
    /// FindTarget request at the end is dropped if another request, such as Died, is already
    /// pending.
    /// </summary>
    protected virtual IEnumerator Freezing()
    {
		Owner.PostChangeAIState (State.Freezing);
		Effect StunEff = Singleton<EffectPool>.instance.GetEffect (1037, Owner.gameObject, false, 0.0f, false, true);
		StunEff.PlayEffect (Owner.transform.localPosition);

        Owner.MoveStop();
        Owner.bIsFreeze = true;

		while(nextState != State.Died)
		{			
			yield return new WaitForSeconds (0.3f);
			if(Owner.EndTime_Freezing < Time.time)
				break;
		}
		
		Owner.bIsFreeze = false;
		StunEff.TurnOffEffect ();
        
        ChangeState(State.FindTarget);
    }

	/// <summary>
	/// Like Freezing, but it also pauses animation and tints the skin. Color.blue is (0, 0, 1, 1),
	/// so setting r and g to 0.5 gives (0.5, 0.5, 1, 1); the tint is reset to white once
	/// EndTime_Frozen passes.
	/// </summary>
	protected virtual IEnumerator Frozen()
	{
        Owner.MoveStop();
        Owner.bIsFreeze = true;
        Owner.PauseAnimation(true);

		Color TintColor = new Color();
		TintColor = Color.blue;
		TintColor.g = TintColor.r = 0.5f;
		Owner.GetSkin().SetColor("_TintColor", TintColor);

		while(nextState != State.Died)
		{			
			yield return new WaitForSeconds (0.3f);
			if(Owner.EndTime_Frozen < Time.time)
				break;
		}

		Owner.bIsFreeze = false;
        Owner.PauseAnimation(false);
        Owner.GetSkin().SetColor("_TintColor", Color.white);

        ChangeState(State.FindTarget);
    }

	/// <summary>
	/// Same timed hold as Frozen, with paused animation but no tint, and it ends on EndTime_Sleep.
	/// </summary>
	protected virtual IEnumerator Sleeping()
	{
        Owner.MoveStop();
        Owner.bIsFreeze = true;
        Owner.PauseAnimation(true);
		
		while(nextState != State.Died)
		{			
			yield return new WaitForSeconds (0.3f);
			if(Owner.EndTime_Sleep < Time.time)
				break;
		}

        Owner.bIsFreeze = false;
        Owner.PauseAnimation(false);

        ChangeState(State.FindTarget);
    }

    /// <summary>
    /// Ends when the unit clears bIsUsingSkill or when a positive EndTime_UsingSkill has passed; an
    /// end time of zero or less means no timeout. It always clears the skill and then requests
    /// FindTarget.
    /// </summary>
    protected virtual IEnumerator UsingMoveSkill() 
    {
        while (IsContinue (State.UsingMoveSkill))
        {
            if(Owner.bIsUsingSkill == false || (Owner.EndTime_UsingSkill > 0.0f && Owner.EndTime_UsingSkill < Time.time))
               break;
			
            yield return new WaitForSeconds(0.1f);
        }

        Owner.bIsUsingSkill = false;
        Owner.CurrentSkill = null;
        ChangeState(State.FindTarget);

        yield break;
    }

    /// <summary>
    /// Leaves the same way as UsingMoveSkill, but resumes the chase when a target is still held.
    /// The skill fields are cleared even when another request interrupts the loop.
    /// </summary>
    protected virtual IEnumerator UsingSkill()
    {
        while (IsContinue (State.UsingSkill))
        {
			if(Owner.bIsUsingSkill == false || (Owner.EndTime_UsingSkill > 0.0f && Owner.EndTime_UsingSkill < Time.time))
            {
                if (Owner.GetTargetUnit() != null)
                    ChangeState(State.ChaseAndAttackTarget);
                else
                    ChangeState(State.FindTarget);
                break;
            }
			
			yield return new WaitForSeconds(0.1f);
        }
		
        Owner.bIsUsingSkill = false;
        Owner.CurrentSkill = null;
    }

    /// <summary>
    /// vCheckPoint is the position when the state began. If the target is out of range and the unit
    /// has moved less than 5 units from there, it gives up and searches again.
    /// </summary>
    protected virtual IEnumerator AttackTarget()
    {
        Unit Target = Owner.GetTargetUnit();
        Vector3 vCheckPoint = Owner.GetFeetPosition();

        if (Target == null)
        {
            ChangeState(State.FindTarget);
        }
        else if (Owner.IsInAttackRange(Target) == false)
        {
			Owner.MoveToTarget();

			yield return new WaitForSeconds(1.0f);
        }

        // When Target is null, the FindTarget request above already makes IsContinue false, so the
        // loop body never reads the null Target.
        while (IsContinue(State.AttackTarget))
        {
            if (Target.bIsDied || (Target.bIsHidden && Target.bIsDetected == false))
            {
                ChangeState(State.FindTarget);
				break;
            }
			
			if(Owner.IsCanAttack() == true)
			{
				Owner.AttackAction("Attack");
			}
            else if (Owner.IsInAttackRange(Target) == true)
            {
				if(Owner.canMove == true)
					Owner.MoveStop();
			}
			else
			{
				float CheckDis = Vector3.Distance(vCheckPoint, Owner.GetFeetPosition());
				if(CheckDis < 5.0f)
				{
					ChangeState(State.FindTarget);
					break;
				}

				Owner.MoveToTarget();
			}

            yield return new WaitForSeconds(0.1f);
        }

        yield break;
    }

    /// <summary>
    /// Moves toward the target first and spends up to 1 s closing in when it is out of range. It
    /// then checks every 0.1 to 0.2 s: attack when possible, stop when in range, and otherwise test
    /// progress every 0.5 s. When the unit has moved less than 3 units since the last checkpoint
    /// and holds no target lock, it returns to FindTarget.
    /// </summary>
    protected virtual IEnumerator ChaseAndAttackTarget()
    {
        // Compared against absolute Time.time, so once game time exceeds 1.5 s the first repath is
        // due at once; later repaths come 1 to 2 s apart.
        float fRepathTime = 1.5f;
        Unit Target = Owner.GetTargetUnit();

        if (Target == null)
        {
            ChangeState(State.FindTarget);
        }
        else if (Owner.IsInAttackRange(Target) == false)
        {
            Owner.MoveToTarget();

			float CheckTime = Time.time + 1.0f;
			while(IsContinue (State.ChaseAndAttackTarget))
			{
				if(CheckTime <= Time.time)
					break;

            	yield return new WaitForSeconds(0.1f);
			}
        }

		Vector3 vCheckPoint = Owner.GetFeetPosition();
        float fCheckPointTime = Time.time + 0.5f;
        while (IsContinue (State.ChaseAndAttackTarget))
        {
            if (Target.bIsDied || (Target.bIsHidden && Target.bIsDetected == false) )
            {
                Owner.UnLockTarget();
                Owner.SetTarget(null);
                ChangeState(State.FindTarget);
                break;
            }

            if (Owner.IsCanAttack())
            {
                Owner.AttackAction("Attack");
            }
            else if (Owner.IsInAttackRange(Target) == true)
            {
				// Stops when movement is allowed or the path has not yet been reached, so the unit
				// holds position while attacking from range.
				if(Owner.canMove == true || Owner.IsTargetReached() == false)
                	Owner.MoveStop();
            }
			else if(fCheckPointTime < Time.time)
			{
				float CheckDis = Vector3.Distance(vCheckPoint, Owner.GetFeetPosition());
				if(CheckDis < 3.0f && !Owner.IsLockTarget())
				{
					ChangeState(State.FindTarget);
					break;
				}
				vCheckPoint = Owner.GetFeetPosition();
				fCheckPointTime = Time.time + 0.5f;
			}
			else if (fRepathTime < Time.time)
            {
                Owner.MoveToTarget();
                fRepathTime = Time.time + Random.Range(1.0f, 2.0f);
            }

            yield return new WaitForSeconds(Random.Range(0.1f, 0.2f));
        }

        yield break;
    }
};
