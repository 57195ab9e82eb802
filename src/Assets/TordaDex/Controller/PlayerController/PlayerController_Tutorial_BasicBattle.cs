/*
 * Drives player input for the basic-battle tutorial. Update calls only UpdateInput, which picks
 * one handler for the current tutorial state, and each handler accepts only the gesture that step
 * teaches. The handlers share the base controller's drag fields, SavedAttackTarget and the local
 * bIsOwnerMoving flag, and the drag steps call DragUpdate before reading them. Steps that finish
 * here call ProcessStep on the tutorial popup; the popup receives this controller in Init, and
 * State can be set from outside. The UseSkill2 step is handled by the skill button, not by Update.
 */
using UnityEngine;

public class PlayerController_Tutorial_BasicBattle : PlayerController
{
	public enum TutorialState
	{
		None = 0,
		DragMove,
		TouchMove,
		DragTarget,
		TouchTarget,
		TouchSelectHealer,
		DragTargetHeal,
		DragSelfHeal,
		UseSkill2, //UI로도 자동 넘어감.
	};

	/// <summary>
	/// Selects the handler UpdateInput runs. None and UseSkill2 have no handler, so no touch input
	/// is processed in those states.
	/// </summary>
	TutorialState tutorialState;
	/// <summary>
	/// Set when a tutorial move order is issued. While it is true, the move handlers only wait for
	/// arrival and ignore new input.
	/// </summary>
	bool bIsOwnerMoving;

	/// <summary>
	/// The object the player must touch or drag onto in the move steps; IsHitDestination compares
	/// raycast hits against it.
	/// </summary>
	GameObject Destination;

	public GameObject destination { get { return Destination; } set { Destination = value; } }

	public TutorialState State { get { return tutorialState; } set { tutorialState = value; } }
	
	/// <summary>
	/// Hides the bottom-left panel and the call-friend button, leaving only the controls the
	/// tutorial uses.
	/// </summary>
	protected override void InitGamePlayUI()
	{
		base.InitGamePlayUI();

		GameObject ctrl = this.UICamera.transform.FindChild("Anchor_BottomLeft/Panel_BottomLeft").gameObject;
		ctrl.SetActive(false);

		ctrl = this.UICamera.transform.FindChild("Anchor_BottomLeft/Panel_BottomLeft").gameObject;
		ctrl.SetActive(false);

		Button_CallFriend.gameObject.SetActive(false);
	}

	/// <summary>
	/// Empty override, so the first active skill button does nothing during this tutorial.
	/// </summary>
	public override void OnClick_ActiveSkill1()
	{
	}

	/// <summary>
	/// Acts only in the UseSkill2 state. It uses the active skill at index 1, shows the reason text
	/// on failure and advances the tutorial popup on success.
	/// </summary>
	public override void OnClick_ActiveSkill2()
	{
		if(tutorialState == TutorialState.UseSkill2)
		{
			if (Owner == null)
				return;

			Skill.Reason reason;
			if (!Owner.UseActiveSkill(1, out reason))
				ShowReasonText(reason);
			else
				Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
			//최종단계
		}
	}

	/// <summary>
	/// Calls AutoSkillOption_Single instead of the base behaviour.
	/// </summary>
	public override void OnClickAuto()
	{
		AutoSkillOption_Single();
	}

	/// <summary>
	/// Registers this controller with the tutorial popup after base initialisation, so popup steps
	/// can reach it.
	/// </summary>
	protected override void Init()
	{
		base.Init();

		PopupUI_Tutorial.SetPlayerController(this);
    }

	/// <summary>
	/// In the tutorial, auto skill always starts off and game speed always resets to timeScale 1,
	/// whatever is stored. The three display options still come from PlayerPrefs and default to on
	/// when a key is missing.
	/// </summary>
	protected override void LoadOption()
	{
		// 값을 읽어와 맞는 설정으로 적용하고 UI를 맞춰놓습니다.
		int value = PlayerPrefs.GetInt(StrPreMakeUp.AutoSkill);
		this.bIsAuto = false;
		if (this.bIsAuto)
		{
			this.Button_AutoOnOff.spriteName = PlayerController.StrPreMakeUp.AutoSkill_On;
		}
		else
		{
			this.Button_AutoOnOff.spriteName = PlayerController.StrPreMakeUp.AutoSkill_Off;
		}
		GC.SetAutoPlay(this.bIsAuto);
		ActiveSkillRot(this.bIsAuto);

		this.Button_GameSpeedUP.spriteName = PlayerController.StrPreMakeUp.Speedup_Off;
		Time.timeScale = 1f;

		if (PlayerPrefs.HasKey(StrPreMakeUp.AlwaysShowHPBar))
		{
			value = PlayerPrefs.GetInt(StrPreMakeUp.AlwaysShowHPBar);
		}
		else
		{
			value = 1;
		}

		this.bIsAlwaysShowHPBar = (value == 0) ? false : true;
		if (PlayerPrefs.HasKey(StrPreMakeUp.ShowBuffIcon))
		{
			value = PlayerPrefs.GetInt(StrPreMakeUp.ShowBuffIcon);
		}
		else
		{
			value = 1;
		}

		this.bIsShowBuffIcon = (value == 0) ? false : true;
		if (PlayerPrefs.HasKey(StrPreMakeUp.ShowDamage))
		{
			value = PlayerPrefs.GetInt(StrPreMakeUp.ShowDamage);
		}
		else
		{
			value = 1;
		}

		this.bIsShowDamage = (value == 0) ? false : true;

		// Applies the three display flags only after all of them have been read.
		this.UpdateShowOption();
	}

	/// <summary>
	/// Casts a ray from the UI camera at the pointer against layers 12 and 15 only. It returns true
	/// only when the first collider hit is the Destination object itself; any other hit, or no hit,
	/// gives false.
	/// </summary>
	bool IsHitDestination()
	{
		int layerMask = 1<<12;
		layerMask |= 1<<15;
		Ray ray = UICamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
		{
			if(hit.collider.gameObject == Destination)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Drag-to-move step. The press must start on the owner unit, and the release must land on
	/// Destination with a drag position set; the owner is then ordered to walk there.
	/// </summary>
	void Update_DragMove()
	{
		DragUpdate();

		// While the ordered move runs, input is ignored. The step completes once the owner reports
		// reaching its target and its feet are within 2 units of the destination.
		if (bIsOwnerMoving)
		{
			if (Owner != null && Owner.bIsTargetReached && Vector3.Distance(Owner.GetDestination(),Owner.GetFeetPosition()) < 2f)
			{
				bIsOwnerMoving = false;
				Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
			}

			return;
		}

		// A held press becomes a drag once the pointer has moved more than 25 screen pixels from
		// where it went down.
		if (bTouchDrag == false && bTouchDragDown)
		{
			if (Vector3.Distance(Input.mousePosition, DownScreenPos) > 25f)
			{
				bTouchDrag = true;
			}
		}

		if (Input.GetButtonDown(StrPreMakeUp.Fire1) && !IsHitUI())
		{
			DownScreenPos = Input.mousePosition;
			// Layer 10 hits are read as units through the collider's parent. Pressing any unit
			// other than the owner ends this frame without starting a drag.
			int layerMask = 1<<10;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
			{
				Unit unit = hit.collider.gameObject.transform.parent.gameObject.GetComponent<Unit>();
				if (unit != Owner)
					return;
				bTouchDragDown = true;
			}
		}
		else if (Input.GetButtonUp(StrPreMakeUp.Fire1))
		{
			// DragMeshPos is zeroed on every release, so a zero x or z is treated as no drag point
			// and no move is issued.
			if (IsHitDestination() && DragMeshPos.x != 0f && DragMeshPos.z != 0f)
			{
				SavedMovePos = DragMeshPos;
				GC.EffInterface.NormalTouch(DragMeshPos, Owner.gameObject);
				Owner.SetDestination(SavedMovePos);
				Owner.AICtrl.ChangeState(AIController.State.MoveTo);
				bIsOwnerMoving = true;
				Singleton_PrefabUI<PopupUI_Tutorial>.instance.ShowIndicator(false);
			}

			// Drag state is reset on every release, whether or not a move was issued, so the next
			// press starts fresh.
			bTouchDrag = false;
			bTouchDragDown = false;
			DragMeshPos = Vector3.zero;
			DownScreenPos = Vector3.zero;
		}
	}

	/// <summary>
	/// Tap-to-move step. The tap must hit Destination. If it also hits a selectable unit on layer
	/// 10, no move is made; otherwise the layer 9 hit point becomes the move target.
	/// </summary>
	void Update_TouchMove()
	{
		if (bIsOwnerMoving)
		{
			if (Owner != null && Owner.bIsTargetReached && Vector3.Distance(Owner.GetDestination(), Owner.GetFeetPosition()) < 2f)
			{
				bIsOwnerMoving = false;
				Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
			}

			return;
		}

		bool bSelectUnit = false;
		if (Input.GetButtonDown(StrPreMakeUp.Fire1) && IsHitDestination())
		{
			DownScreenPos = Input.mousePosition;
			int layerMask = 1<<10;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
			{
				Unit unit = hit.collider.gameObject.transform.parent.gameObject.GetComponent<Unit>();
				if (unit.AICtrl.IsSelectUnit())
				{
					bSelectUnit = true;
				}
			}

			if (Owner != null && bSelectUnit == false)
			{
				layerMask = 1<<9;
				if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
				{
					SavedMovePos = hit.point;
					GC.EffInterface.NormalTouch(hit.point, Owner.gameObject);
					Owner.SetDestination(SavedMovePos);
					Owner.AICtrl.ChangeState(AIController.State.MoveTo);
					bIsOwnerMoving = true;
					Singleton_PrefabUI<PopupUI_Tutorial>.instance.ShowIndicator(false);
				}
			}
		}
	}

	/// <summary>
	/// Drag-to-attack step. A drag that starts on the owner and is released over a unit of another
	/// team queues that unit as SavedAttackTarget; a release over a teammate is ignored.
	/// </summary>
	void Update_DragTarget()
	{
		DragUpdate();

		if (bTouchDrag == false && bTouchDragDown)
		{
			if (Vector3.Distance(Input.mousePosition, DownScreenPos) > 25f)
			{
				bTouchDrag = true;
			}
		}

		if (Input.GetButtonDown(StrPreMakeUp.Fire1) && !IsHitUI())
		{
			DownScreenPos = Input.mousePosition;
			int layerMask = 1<<10;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
			{
				Unit unit = hit.collider.gameObject.transform.parent.gameObject.GetComponent<Unit>();
				if (unit != Owner)
					return;
				bTouchDragDown = true;
			}
		}
		else if (Input.GetButtonUp(StrPreMakeUp.Fire1))
		{
			if (Owner != null && DragTarget != null)
			{
				if(DragTarget.GetTeamIndex() != Owner.GetTeamIndex())
				{
					SavedAttackTarget = DragTarget;
					DragTarget = null;
				}
			}

			bTouchDrag = false;
			bTouchDragDown = false;
			DragMeshPos = Vector3.zero;
			DownScreenPos = Vector3.zero;
		}

		// The queued target is consumed only while the owner can be controlled, so a release made
		// during an uncontrollable moment is applied on a later frame. During a movement skill,
		// the owner instead drops its lock and walks to the target's feet.
		if (Owner != null && Owner.AICtrl.IsCanControl())
		{
			if (SavedAttackTarget != null)
			{
				if(Owner.AICtrl.state != AIController.State.UsingMoveSkill)
				{
					Owner.LockTarget(SavedAttackTarget.gameObject);
					Owner.AICtrl.ChangeState(AIController.State.ChaseAndAttackTarget);
					Singleton_PrefabUI<PopupUI_Tutorial>.instance.ShowIndicator(false);
				}
				else
				{
					Owner.UnLockTarget();
					Owner.SetTarget(null);
					Owner.MoveTo(SavedAttackTarget.GetFeetPosition());
				}

				if (SavedAttackTarget.GetTeamIndex() != Owner.GetTeamIndex())
					GC.EffInterface.EnemyNormalSelect(SavedAttackTarget);
				else
					GC.EffInterface.AllyNormalSelect(SavedAttackTarget);
				SavedAttackTarget = null;
			}

			if (bSavedMove)
			{
				bSavedMove = false;
			}
		}
	}

	/// <summary>
	/// Tap-to-attack step. A tapped unit is queued only if it is selectable, on another team and
	/// alive, and is either detected or not hidden.
	/// </summary>
	void Update_TouchTarget()
	{
		if (Input.GetButtonDown(StrPreMakeUp.Fire1) && !IsHitUI())
		{
			DownScreenPos = Input.mousePosition;
			int layerMask = 1<<10;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
			{
				Unit TargetUnit = hit.collider.gameObject.transform.parent.gameObject.GetComponent<Unit>();
				if (TargetUnit.AICtrl.IsSelectUnit() && Owner != null && Owner.GetTeamIndex() != TargetUnit.GetTeamIndex()
					&& TargetUnit.bIsDied == false)
				{
					if (TargetUnit.bIsDetected || !TargetUnit.bIsHidden)
						SavedAttackTarget = TargetUnit;
				}
			}
		}

		if (Owner != null && Owner.AICtrl.IsCanControl())
		{
			if (SavedAttackTarget != null)
			{
				// Unlike the drag steps, there is no move fallback here. During a movement skill,
				// only the selection effect plays and the queued target is discarded.
				if(Owner.AICtrl.state != AIController.State.UsingMoveSkill)
				{
					Owner.LockTarget(SavedAttackTarget.gameObject);
					Owner.AICtrl.ChangeState(AIController.State.ChaseAndAttackTarget);
					Singleton_PrefabUI<PopupUI_Tutorial>.instance.ShowIndicator(false);
				}

				if (SavedAttackTarget.GetTeamIndex() != Owner.GetTeamIndex())
					GC.EffInterface.EnemyNormalSelect(SavedAttackTarget);
				else
					GC.EffInterface.AllyNormalSelect(SavedAttackTarget);
				SavedAttackTarget = null;
			}
		}
	}

	/// <summary>
	/// Tapping a healer on the owner's team hands control to that healer with SetOwner and advances
	/// the tutorial; taps on other units are ignored.
	/// </summary>
	void Update_TouchSelectHealer()
	{
		if (Input.GetButtonDown(StrPreMakeUp.Fire1) && !IsHitUI())
		{
			DownScreenPos = Input.mousePosition;
			int layerMask = 1<<10;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
			{
				Unit_Healer TargetUnit = hit.collider.gameObject.transform.parent.gameObject.GetComponent<Unit_Healer>();
				if (TargetUnit != null && TargetUnit.GetTeamIndex() == Owner.GetTeamIndex())
				{
					SetOwner(TargetUnit);
					Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
				}
			}
		}
	}

	/// <summary>
	/// Drag-to-heal step. A release over a teammate other than the owner queues it, and the chase
	/// order then gives the healer its target.
	/// </summary>
	void Update_DragTargetHeal()
	{
		DragUpdate();
		// Once the owner has any target, the handler only hides the indicator each frame and
		// accepts no more input.
		if (Owner != null && Owner.GetTarget() != null)
		{
			//치유했으면..
			Singleton_PrefabUI<PopupUI_Tutorial>.instance.ShowIndicator(false);
			return;
		}

		if (bTouchDrag == false && bTouchDragDown)
		{
			if (Vector3.Distance(Input.mousePosition, DownScreenPos) > 25f)
			{
				bTouchDrag = true;
			}
		}

		if (Input.GetButtonDown(StrPreMakeUp.Fire1) && !IsHitUI())
		{
			DownScreenPos = Input.mousePosition;
			int layerMask = 1<<10;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
			{
				Unit unit = hit.collider.gameObject.transform.parent.gameObject.GetComponent<Unit>();
				if (unit != Owner)
					return;
				bTouchDragDown = true;
			}
		}
		else if (Input.GetButtonUp(StrPreMakeUp.Fire1))
		{
			if (Owner != null && DragTarget != null && Owner != DragTarget)
			{
				if(DragTarget.GetTeamIndex() == Owner.GetTeamIndex())
				{
					SavedAttackTarget = DragTarget;
					DragTarget = null;
				}
			}

			bTouchDrag = false;
			bTouchDragDown = false;
			DragMeshPos = Vector3.zero;
			DownScreenPos = Vector3.zero;
		}

		if (Owner != null && Owner.AICtrl.IsCanControl())
		{
			if (SavedAttackTarget != null)
			{
				if(Owner.AICtrl.state != AIController.State.UsingMoveSkill)
				{
					Owner.LockTarget(SavedAttackTarget.gameObject);
					Owner.AICtrl.ChangeState(AIController.State.ChaseAndAttackTarget);
				}
				else
				{
					Owner.UnLockTarget();
					Owner.SetTarget(null);
					Owner.MoveTo(SavedAttackTarget.GetFeetPosition());
				}

				if (SavedAttackTarget.GetTeamIndex() != Owner.GetTeamIndex())
					GC.EffInterface.EnemyNormalSelect(SavedAttackTarget);
				else
					GC.EffInterface.AllyNormalSelect(SavedAttackTarget);
				SavedAttackTarget = null;
			}

			if (bSavedMove)
			{
				bSavedMove = false;
			}
		}
	}

	/// <summary>
	/// Self-heal step. Only a drag released back onto the owner itself is accepted, and the step is
	/// satisfied once the owner's target unit is the owner.
	/// </summary>
	void Update_DragSelfHeal()
	{
		DragUpdate();
		if (Owner != null && Owner.GetTargetUnit() == Owner)
		{
			Singleton_PrefabUI<PopupUI_Tutorial>.instance.ShowIndicator(false);
			return;
		}

		if (bTouchDrag == false && bTouchDragDown)
		{
			if (Vector3.Distance(Input.mousePosition, DownScreenPos) > 25f)
			{
				bTouchDrag = true;
			}
		}

		if (Input.GetButtonDown(StrPreMakeUp.Fire1) && !IsHitUI())
		{
			DownScreenPos = Input.mousePosition;
			int layerMask = 1<<10;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
			{
				Unit unit = hit.collider.gameObject.transform.parent.gameObject.GetComponent<Unit>();
				if (unit != Owner)
					return;
				bTouchDragDown = true;
			}
		}
		else if (Input.GetButtonUp(StrPreMakeUp.Fire1))
		{
			if (Owner != null && DragTarget != null && Owner == DragTarget)
			{
				if(DragTarget.GetTeamIndex() == Owner.GetTeamIndex())
				{
					SavedAttackTarget = DragTarget;
					DragTarget = null;
				}
			}

			bTouchDrag = false;
			bTouchDragDown = false;
			DragMeshPos = Vector3.zero;
			DownScreenPos = Vector3.zero;
		}

		if (Owner != null && Owner.AICtrl.IsCanControl())
		{
			if (SavedAttackTarget != null)
			{
				if(Owner.AICtrl.state != AIController.State.UsingMoveSkill)
				{
					Owner.LockTarget(SavedAttackTarget.gameObject);
					Owner.AICtrl.ChangeState(AIController.State.ChaseAndAttackTarget);
				}
				else
				{
					Owner.UnLockTarget();
					Owner.SetTarget(null);
					Owner.MoveTo(SavedAttackTarget.GetFeetPosition());
				}

				if (SavedAttackTarget.GetTeamIndex() != Owner.GetTeamIndex())
					GC.EffInterface.EnemyNormalSelect(SavedAttackTarget);
				else
					GC.EffInterface.AllyNormalSelect(SavedAttackTarget);
				SavedAttackTarget = null;
			}

			if (bSavedMove)
			{
				bSavedMove = false;
			}
		}
	}

	/// <summary>
	/// Runs before the state dispatch. If the controlled unit has died, drag state and effects are
	/// cleared and the owner is released, so the handlers below see a null Owner.
	/// </summary>
	protected override void UpdateInput()
	{
		if (Owner != null && Owner.bIsDied)//주인공이 죽었으면
		{
			bTouchDrag = false;
			bTouchDragDown = false;
			DragMeshPos = Vector3.zero;
			GC.EffInterface.StopAllEffect();
			SetOwner(null);
		}

		switch (tutorialState)
		{
		case TutorialState.DragMove:
			Update_DragMove();
			break;
		case TutorialState.TouchMove:
			Update_TouchMove();
			break;
		case TutorialState.DragTarget:
			Update_DragTarget();
			break;
		case TutorialState.TouchTarget:
			Update_TouchTarget();
			break;
		case TutorialState.TouchSelectHealer:
			Update_TouchSelectHealer();
			break;
		case TutorialState.DragTargetHeal:
			Update_DragTargetHeal();
			break;
		case TutorialState.DragSelfHeal:
			Update_DragSelfHeal();
			break;
			//UseSkill2 ==> UI 버튼으로
		}
	}

	/// <summary>
	/// Replaces the base Update, so only tutorial input runs each frame.
	/// </summary>
	protected override void Update()
	{
		UpdateInput();
	}
}
