/*
 * Tutorial step that points the player at a healer unit. It puts the player controller in its
 * healer-selection state, and while the indicator is shown it loops a short upward slide over the
 * unit at MyUnits[HealerIndex]. Tick drives the animation, and DeActive clears the state and sets
 * every own unit to half its max HP.
 */
using UnityEngine;

public class TutorialStep_TouchHealer : TutorialStep
{
	private GameController_Tutorial_BasicBattle GC_TB;
	private PlayerController_Tutorial_BasicBattle PC_TB;
	
	private GameObject Indicator;
	private Vector3 InitPos;
	private Vector3 DestPos;
	
	public int HealerIndex = 1;
	
	private float LoopTime;
	
	public TutorialStep_TouchHealer( int InStepNum )
		: base(InStepNum)
	{
	}
	
	public override void Active()
	{
		PC_TB = (PlayerController_Tutorial_BasicBattle)PC;
		if(PC_TB != null)
			PC_TB.State = PlayerController_Tutorial_BasicBattle.TutorialState.TouchSelectHealer;
		
		GC_TB = (GameController_Tutorial_BasicBattle)GC;
		
		base.Active();
	}
	
	/// <summary>
	/// Converts the unit's screen point to UI units: the screen centre becomes the origin and the
	/// offset is scaled by manualHeight / Screen.height. With a 1920x1080 screen, manualHeight 720
	/// and a point at (1200, 700), the offset (240, 160) becomes (160, 106.7). The slide starts 10
	/// units below that.
	/// </summary>
	void RepositionIndicator()
	{
		PC_TB.destination = Indicator_Root.transform.FindChild("Anchor_Center/Panel/Destination").gameObject;
		PC_TB.destination.transform.localPosition = new Vector3(1000, 1000, 0);
		Indicator = Indicator_Root.transform.FindChild("Anchor_Center/Panel/Indicator").gameObject;
		Indicator.transform.localPosition = Vector3.zero;
		
		UIRoot ParentUIRoot = GameObject.FindGameObjectWithTag( "UIRoot" ).GetComponent< UIRoot >();
		float PixelSizeAdjustment = (float)ParentUIRoot.manualHeight / (float)Screen.height;
		
		Vector3 Unit_bottom = GC_TB.MyUnits[HealerIndex].GetFeetPosition();
		Vector3 Unit_mid = Unit_bottom;
		Unit_mid.y += GC_TB.MyUnits[HealerIndex].GetHeight() * 0.5f;
		
		Unit_bottom = Camera.main.WorldToScreenPoint(Unit_bottom);
		Unit_bottom.z = 0.0f;
		Unit_mid = Camera.main.WorldToScreenPoint(Unit_mid);
		// The x value is the mean of the feet and mid-body screen x, and y is the mid-body height.
		Unit_bottom.x += Unit_mid.x;
		Unit_bottom.x *= 0.5f;
		Unit_bottom.y = Unit_mid.y;
		
		Unit_bottom.x -= (float)Screen.width * 0.5f;
		Unit_bottom.y -= (float)Screen.height * 0.5f;
		Unit_bottom.x *= PixelSizeAdjustment;
		Unit_bottom.y *= PixelSizeAdjustment;
		DestPos = Unit_bottom;
		Unit_bottom.y -= 10.0f;
		InitPos = Unit_bottom;
		
		// Restarts the animation loop from the start position.
		LoopTime = Time.realtimeSinceStartup;
	}
	
	public override void ShowIndicator(bool bShow)
	{
		base.ShowIndicator(bShow);
		if(bShow == true)
		{
			RepositionIndicator();
		}
	}
	
	public override void DeActive()
	{
		base.DeActive();
		ShowIndicator(false);
		if(PC_TB != null)
			PC_TB.State = PlayerController_Tutorial_BasicBattle.TutorialState.None;
		
		if(GC_TB != null)
		{
			for(int i = 0; i < GC_TB.MyUnits.Count; i++)
			{
				// Each of the player's units is set to half its max HP, and its HUD is refreshed
				// through UnitInfoHUDManager.
				GC_TB.MyUnits[i].fHP = GC_TB.MyUnits[i].GetMaxHP() * 0.5;
				Singleton<UnitInfoHUDManager>.instance.Active(GC_TB.MyUnits[i]);
			}
		}
	}
	
	/// <summary>
	/// Uses unscaled real time, so the slide runs even while Time.timeScale is 0. Every 0.7 s it
	/// moves from InitPos to DestPos over 0.5 s, then holds for 0.2 s.
	/// </summary>
	private void AnimationDragIndicator()
	{
		if(Indicator_Root.activeSelf == false)
			return;
		
		float elap = 0.0f;
		float limitTime = 0.5f;
		float freezeTime = 0.2f;
		
		if(Time.realtimeSinceStartup > LoopTime + limitTime + freezeTime)
			LoopTime = Time.realtimeSinceStartup;
		
		elap = (Time.realtimeSinceStartup - LoopTime) / limitTime;
		elap = Mathf.Clamp(elap, 0.0f, 1.0f);
		
		Indicator.transform.localPosition = Vector3.Lerp(InitPos, DestPos, elap);
	}
	
	public override void Tick()
	{
		AnimationDragIndicator();
	}
}
