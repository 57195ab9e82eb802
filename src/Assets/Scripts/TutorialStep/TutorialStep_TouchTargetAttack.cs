/*
 * Tutorial step that spawns enemy EnemyIndex, waits for it to reach the battle area, then pauses
 * the game and points the player at it to tap. It resumes play and advances the tutorial once
 * CheckAllDied reports the group dead. Progress runs through EnemyState: Tick moves None to Enter
 * and Enter to Targeting, ShowIndicator moves Targeting to Battle, and Tick moves Battle to Died.
 * The indicator animation uses real time, so it keeps moving while time is paused.
 */
using UnityEngine;

public class TutorialStep_TouchTargetAttack : TutorialStep
{
	private GameController_Tutorial_BasicBattle GC_TB;
	private PlayerController_Tutorial_BasicBattle PC_TB;
	
	private GameObject Indicator;
	private Vector3 InitPos;
	private Vector3 DestPos;
	
	public int EnemyIndex = 2;
	
	private enum EnemyState
	{
		None = 0,
		Enter,
		Targeting,
		Battle,
		Died
	}
	
	private float LoopTime;
	private EnemyState State;
	
	public TutorialStep_TouchTargetAttack( int InStepNum )
		: base(InStepNum)
	{
	}
	
	/// <summary>
	/// Does its own setup instead of calling base.Active. It activates every listed object, shows
	/// the next queued NPC message and the tooltip, stops time if NeedStopTime is set, then spawns
	/// the enemy.
	/// </summary>
	public override void Active()
	{
		for(int i = 0; i < ActiveGameObject.Count; i++)
		{
			if(ActiveGameObject[i].activeSelf == false)
			ActiveGameObject[i].SetActive(true);
		}
		
		if(NpcMessages.Count > 0)
		{
			SNPCMessage Msg = NpcMessages.Dequeue();
			if( !string.IsNullOrEmpty(Msg.Argument) )
				Label_Guide.text = string.Format( Localization.Get(Msg.LocalizeText), Msg.Argument );
			else
				Label_Guide.text = Localization.Get(Msg.LocalizeText);
			
			ResCreature ResNPC = ResouceManager.instance.GetRes(Msg.NPC_ResIndex);
			if(ResNPC != null)
			{
				LbNPCName.text = ResNPC.Name;
				if(Msg.IconSide == SNPCMessage.EIconSide.LEFT)
				{
					// Only the icon on the message's side stays visible, and it takes the NPC's
					// sprite.
					if(SpRightIcon.gameObject.activeSelf == true)
						SpRightIcon.gameObject.SetActive(false);
					if(SpLeftIcon.gameObject.activeSelf == false)
						SpLeftIcon.gameObject.SetActive(true);
					SpLeftIcon.spriteName = ResNPC.IconName;
				}
				else
				{
					if(SpLeftIcon.gameObject.activeSelf == true)
						SpLeftIcon.gameObject.SetActive(false);
					if(SpRightIcon.gameObject.activeSelf == false)
						SpRightIcon.gameObject.SetActive(true);
					SpRightIcon.spriteName = ResNPC.IconName;
				}
			}
		}
		
		if(LocalizeText_Tooltip != null)
		{
			Tooltip_Text.text = Localization.Get(LocalizeText_Tooltip);
			FitBackground_Tooltip();
		}
		
		if(NeedStopTime == true)
		{
			Time.timeScale = 0.0f;
		}
		
		PC_TB = (PlayerController_Tutorial_BasicBattle)PC;
		GC_TB = (GameController_Tutorial_BasicBattle)GC;
		if(GC_TB != null)
		{
			GC_TB.SpawnEnemy(EnemyIndex);
		}
	}
	
	/// <summary>
	/// Uses the same screen-to-UI conversion as the healer step, but aims at
	/// GetEnemyTutorial(EnemyIndex) and moves the indicator to its start position at once.
	/// </summary>
	void RepositionIndicator()
	{
		PC_TB.destination = Indicator_Root.transform.FindChild("Anchor_Center/Panel/Destination").gameObject;
		PC_TB.destination.transform.localPosition = new Vector3(1000, 1000, 0);
		Indicator = Indicator_Root.transform.FindChild("Anchor_Center/Panel/Indicator").gameObject;
		Indicator.transform.localPosition = Vector3.zero;
		
		UIRoot ParentUIRoot = GameObject.FindGameObjectWithTag( "UIRoot" ).GetComponent< UIRoot >();
		float PixelSizeAdjustment = (float)ParentUIRoot.manualHeight / (float)Screen.height;
		
		Unit target = GC_TB.GetEnemyTutorial( EnemyIndex );
		Vector3 Unit_bottom = target.GetFeetPosition();
		Vector3 Unit_mid = Unit_bottom;
		Unit_mid.y += target.GetHeight() * 0.5f;
		
		Unit_bottom = Camera.main.WorldToScreenPoint(Unit_bottom);
		Unit_bottom.z = 0.0f;
		Unit_mid = Camera.main.WorldToScreenPoint(Unit_mid);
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
		Indicator.transform.localPosition = InitPos;
		
		LoopTime = Time.realtimeSinceStartup;
	}
	
	public override void ShowIndicator(bool bShow)
	{
		base.ShowIndicator(bShow);
		// Repositions only while in Enter. Any call during Targeting, with bShow true or false,
		// restores timeScale 1 and starts the Battle phase.
		if(State == EnemyState.Enter)
		{
			if(bShow == true)
				RepositionIndicator();
		}
		else if(State == EnemyState.Targeting)
		{
			Time.timeScale = 1.0f;
			State = EnemyState.Battle;
		}
	}
	
	public override void DeActive()
	{
		base.DeActive();
		if(PC_TB != null)
			PC_TB.State = PlayerController_Tutorial_BasicBattle.TutorialState.None;
		
	}
	
	/// <summary>
	/// Runs one 0.7 s real-time loop: 0.5 s of sliding from InitPos to DestPos, then 0.2 s held at
	/// DestPos.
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
		
		switch(State)
		{
		case EnemyState.None:
			// Time stops here. State is set before ShowIndicator so that its Enter branch
			// repositions the indicator.
			if(GC_TB.IsEnterBattleArea(EnemyIndex) == true)
			{
				Time.timeScale = 0.0f;
				State = EnemyState.Enter;
				
				ShowIndicator(true);
			}
			break;
		case EnemyState.Enter:
			
			// Enter lasts one Tick: it lets the controller accept a target touch, then waits in
			// Targeting for a ShowIndicator call.
			PC_TB.State = PlayerController_Tutorial_BasicBattle.TutorialState.TouchTarget;
			
			State = EnemyState.Targeting;
			break;
		case EnemyState.Battle:
			
			if(GC_TB.CheckAllDied(EnemyIndex) == true)
			{
				// Died is handled by no case, so ProcessStep is called only once.
				State = EnemyState.Died;
				Singleton_PrefabUI<PopupUI_Tutorial>.instance.ProcessStep();
			}
			break;
		}
	}
}
