/*
 * Tutorial step that switches the player controller into its touch-move state. It places both the
 * destination marker and the indicator at (-40, -40) under the indicator root, and DeActive
 * returns the state to None.
 */
using UnityEngine;

public class TutorialStep_TouchMove : TutorialStep
{
	private PlayerController_Tutorial_BasicBattle PC_TB;
	
	private GameObject Indicator;
	private Vector3 InitPos;
	
	public TutorialStep_TouchMove( int InStepNum )
		: base(InStepNum)
	{
	}
	
	public override void Active()
	{
		base.Active();

		PC_TB = (PlayerController_Tutorial_BasicBattle)PC;
		if(PC_TB != null)
		{
			PC_TB.State = PlayerController_Tutorial_BasicBattle.TutorialState.TouchMove;
			PC_TB.destination = Indicator_Root.transform.FindChild("Anchor_Center/Panel/Destination").gameObject;
			PC_TB.destination.transform.localPosition = new Vector3(-40, -40, 0);
			Indicator = Indicator_Root.transform.FindChild("Anchor_Center/Panel/Indicator").gameObject;
			Indicator.transform.localPosition = new Vector3(-40, -40, 0);
			
		}
	}
	
	public override void DeActive()
	{
		base.DeActive();
		if(PC_TB != null)
			PC_TB.State = PlayerController_Tutorial_BasicBattle.TutorialState.None;
	}
	
	public override void Tick()
	{
	}
}
