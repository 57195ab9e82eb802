/*
 * Tutorial step that, after the shared setup, switches the player controller into its UseSkill2
 * state and returns it to None on DeActive. Tick does nothing.
 */
using UnityEngine;

public class TutorialStep_UseSkill : TutorialStep
{
	private PlayerController_Tutorial_BasicBattle PC_TB;
	
	private GameObject Indicator;
	private Vector3 InitPos;
	
	public TutorialStep_UseSkill( int InStepNum )
		: base(InStepNum)
	{
	}
	
	public override void Active()
	{
		base.Active();

		PC_TB = (PlayerController_Tutorial_BasicBattle)PC;
		if(PC_TB != null)
		{
			PC_TB.State = PlayerController_Tutorial_BasicBattle.TutorialState.UseSkill2;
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
