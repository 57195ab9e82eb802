/*
 * Fatal-message popup: MessageBox sets the text, opens the window and sets Time.timeScale to 0, so
 * time-scaled game updates stop advancing. The back key is ignored, so the only way out is the
 * confirm button, which closes the window and quits the application.
 */
using UnityEngine;

//-------------------------------------------------------------------------------
public class PopupMessageBox_LogException : Singleton_PrefabUI<PopupMessageBox_LogException>
{
	private UILabel Desc;

	#region MB Event
	public override void Init()
	{
		Desc = transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").gameObject.GetComponent<UILabel>();
		
		
		UIButtonMessage[] Btns = gameObject.GetComponentsInChildren<UIButtonMessage>();
		for(int i = 0; i < Btns.Length; ++i){
			Btns[i].target = gameObject;
		}
	}	

	public override void PressBackKey()
	{
	}
	
	public void MessageBox( string strDesc)
	{
		Desc.text = strDesc;
		
		base.OpenWindow( null);
		
		Time.timeScale = 0;	
		
	}
	#endregion
	
	
	public void OnClick_Confirm()	
	{
		CloseWindow( true);
		
		Application.Quit();
	}
}
