/*
 * Popup that shows the monthly card date by putting the given date's month and day into a
 * localized template. Closing by button or by back key reports false to the result delegate,
 * though none is passed when opening.
 */
using System;
using UnityEngine;
//-------------------------------------------------------------------------------
public class PopupMessageBox_MonthlyCard : Singleton_PrefabUI<PopupMessageBox_MonthlyCard>
{
	#region ____________ MB Event ____________	-------------------------------
	public override void Init()
	{
	}
	public override void PressBackKey()
	{
		OnClose();
	}
	public void OpenMessageBox(System.DateTime MonthlyDate)	
	{
		base.OpenWindow(null);
		
		transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>().text = 
		string.Format(Localization.Get("MonthlyCardDesc"), MonthlyDate.Month, MonthlyDate.Day);
	}
	public void OnClose()
	{
		CloseWindow( false ); 
	}
	#endregion
}
