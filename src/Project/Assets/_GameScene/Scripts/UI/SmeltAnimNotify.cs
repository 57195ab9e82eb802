/*
 * Forwards smelt progress and end notifications to SmeltUI when assigned, otherwise to SmeltTutUI;
 * with neither set, both calls do nothing.
 */
using UnityEngine;

public class SmeltAnimNotify : MonoBehaviour 
{
	public ItemMngUI_Smelt	 		SmeltUI;
	public ItemMngUI_Smelt_Tut 		SmeltTutUI;
	
	void NotifySmeltProgress()
	{
		if(SmeltUI != null)
			SmeltUI.NotifyAnimSmeltProgress();
		else if( SmeltTutUI != null)
			SmeltTutUI.NotifyAnimSmeltProgress();
	}
	
	void NotifySmeltEnd()
	{
		if(SmeltUI != null)
			SmeltUI.NotifyAnimSmeltEnd();
		else if( SmeltTutUI != null)
			SmeltTutUI.NotifyAnimSmeltEnd();		
	}	
}
