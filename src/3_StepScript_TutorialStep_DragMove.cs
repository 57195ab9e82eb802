/*
 * Moves a tutorial indicator from the player's on-screen position to a destination marker on a
 * loop while the drag-move tutorial step is active. Active puts the controller into its drag-move
 * state and turns the player's world position into UI-local coordinates. Tick replays a 4-second
 * cycle (2 s of travel, 2 s held at the destination), and DeActive clears the state.
 */
using UnityEngine;


public class TutorialStep_DragMove : TutorialStep 
{
	PlayerController_Tutorial_BasicBattle PC_TB;

	GameObject Indicator;
	Vector3 InitPos;
	Vector3 DestPos;
	float LoopTime;
	
	public TutorialStep_DragMove(int InStepNum) : base(InStepNum)
	{
		
	}
	
	public override void Active()
	{
		base.Active();
		
		// An explicit cast, so PC must be this tutorial controller type or null; a null PC leaves
		// PC_TB null and skips all positioning.
		PC_TB = (PlayerController_Tutorial_BasicBattle)PC;
		
		if (PC_TB != null)
		{
			PC_TB.State = PlayerController_Tutorial_BasicBattle.TutorialState.DragMove;
			
			PC_TB.destination = Indicator_Root.transform.FindChild("Anchor_Center/Panel/Destination").gameObject;
			DestPos = PC_TB.destination.transform.localPosition;

			Indicator = Indicator_Root.transform.FindChild("Anchor_Center/Panel/Indicator").gameObject;

			UIRoot root = GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRoot>();
			// Converts screen pixels to UI units; for example, manualHeight 720 on a 1440-pixel
			// screen gives 0.5.
			float PixelPerPixel = (float)root.manualHeight/(float)Screen.height;

			Vector3 PlayerFeet = PC_TB.Owner.GetFeetPosition();
			Vector3 PlayerTop  = PlayerFeet;
			PlayerTop.y += PC_TB.Owner.GetHeight() * 0.5f;

			PlayerFeet = Camera.main.WorldToScreenPoint(PlayerFeet);
			PlayerFeet.z = 0f;

			PlayerTop  = Camera.main.WorldToScreenPoint(PlayerTop);
			// The anchor's x is the midpoint of the feet and the half-height point, and its y is
			// the half-height point's y.
			PlayerFeet.x = (PlayerFeet.x + PlayerTop.x) * 0.5f;
			PlayerFeet.y = PlayerTop.y;

			// Shifts the origin to the screen centre to match the centred anchor. On a 1920x1440
			// screen, (1000, 900) becomes (40, 180), then scales to (20, 90) at 0.5.
			PlayerFeet.x -= Screen.width * 0.5f;
			PlayerFeet.y -= Screen.height * 0.5f;

			PlayerFeet.x *= PixelPerPixel;
			PlayerFeet.y *= PixelPerPixel;

			InitPos = PlayerFeet;

			Indicator.transform.localPosition = InitPos;
		}

		LoopTime = Time.time;
	}

	public override void DeActive()
	{
		base.DeActive();

		if (PC_TB != null)
		{
			PC_TB.State = PlayerController_Tutorial_BasicBattle.TutorialState.None;
		}
	}

	public override void Tick()
    {
		if (Indicator_Root.activeSelf == false)
			return;

		float Ratio = 0f;
		float LoopTime_Ready = 2f;
		float LoopTime_End = 2f;

		// Restarts the cycle after 4 s, which is the ready time plus the end time.
		if (Time.time > LoopTime + (LoopTime_Ready + LoopTime_End))
		{
			LoopTime = Time.time;
		}

		Ratio = (Time.time - LoopTime)/LoopTime_Ready;
		// The clamp holds the indicator at DestPos for the last 2 s. At 1 s the ratio is 0.5
		// (halfway); at 3 s it would be 1.5 and is clamped to 1.
		Ratio = Mathf.Clamp(Ratio, 0f, 1f);

		Indicator.transform.localPosition = Vector3.Lerp(InitPos, DestPos, Ratio);
	}
}
