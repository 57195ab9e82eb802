/*
 * Tutorial step shown in two stages. Active shows the first queued NPC message and, when there is
 * more than one entry, activates ActiveGameObject entries from index 1 on and shows the indicator.
 * After WaitTime seconds of scaled game time, Tick calls RealActive once. RealActive activates
 * entry 0, shows the next message and the tooltip, and can stop time.
 */
using UnityEngine;

public class TutorialStep_WaitTimeActive : TutorialStep
{
	public float WaitTime;
	/// <summary>
	/// Holds Time.time at activation and is reset to 0 once the wait ends, so 0 marks the step as
	/// no longer waiting.
	/// </summary>
	float StartTime;
	public int WaitObjCount = 1;
	
	public TutorialStep_WaitTimeActive( int InStepNum )
		: base(InStepNum)
	{
	}
	
	public override void Active()
	{
		StartTime = Time.time;
		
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
		
		// Entry 0 is held back for RealActive. With one entry or none, nothing else is activated
		// and the indicator is not shown yet.
		if(ActiveGameObject.Count <= 1)
			return;
		
		for(int i = 1; i < ActiveGameObject.Count; i++)
		{
			if(ActiveGameObject[i].activeSelf == false)
				ActiveGameObject[i].SetActive(true);
		}
		
		ShowIndicator(true);
	}
	
	/// <summary>
	/// Second stage. It returns early without showing anything when the list is empty.
	/// </summary>
	private void RealActive()
	{
		if(ActiveGameObject.Count <= 0)
			return;
		
		if(ActiveGameObject[0].activeSelf == false)
			ActiveGameObject[0].SetActive(true);
		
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
		
		ShowIndicator(true);
	}
	
	public override void Tick()
	{
		// Time.time follows timeScale, so the wait does not advance while time is held at 0.
		if(StartTime != 0 && Time.time - StartTime > WaitTime)
		{
			StartTime = 0;
			RealActive();
		}
	}
}
