/*
 * Pre-battle popup that shows a description and lets the player start, cancel, or open a monster
 * list. OnClickStart closes with a true result, and OnClose (also used for the back key) closes
 * with false, so the caller's delegate can tell the two apart. The map type's numeric value, 3000
 * for TowerDefence, is passed as the id to PopupUI_MonsterInfoView; with None, that button does
 * nothing.
 */
using UnityEngine;
//-------------------------------------------------------------------------------
public class PopupMessageBox_MonsterInfo : Singleton_PrefabUI<PopupMessageBox_MonsterInfo>
{
	public enum EMapType
	{
		None	= 0,
		TowerDefence = 3000,
	}
	private EMapType MapType;
	private UILabel LbDesc;
	#region ____________ MB Event ____________	
	public override void Init()
	{
		LbDesc = transform.FindChild("Anchor_Center/Panel/Foreground/Label_Desc").GetComponent<UILabel>();
	}	

	public override void PressBackKey()
	{
		OnClose();
	}
	
	public void OpenMessageBox(string strDesc, EMapType InMapType = EMapType.None,ResultDelegate result = null)	
	{	
		base.OpenWindow( result);
		MapType = InMapType;
		LbDesc.text = strDesc;
	}
	public void OnClickStart()
	{
		CloseWindow( true );
	}
	public void OnClose()
	{
		CloseWindow( false );
	}
	public void OnClickMonsterInfo()
	{
		if( MapType != EMapType.None )
		{
			Singleton_PrefabUI<PopupUI_MonsterInfoView>.instance.OpenWindow(Localization.Get("UITopInfoTowerDefence") ,(int)MapType, null);
		}
	}
	#endregion
}
