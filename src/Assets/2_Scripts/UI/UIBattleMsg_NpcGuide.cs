/*
 * Shows an NPC guide panel that pauses play. InitUI fills the icon, name and act-based text from
 * the map resource, then hides the panel. PlayGuide shows it and sets the time scale to zero.
 * OnClickConfirm hides it and its block object and restores the saved time scale; it runs on
 * click, or by itself about a second later under auto battle.
 */
using UnityEngine;

public class UIBattleMsg_NpcGuide : MonoBehaviour 
{
	private UISprite SpNpcIcon;
	private UILabel LbNpcName;
	private UILabel LbNpcGuide;

	private float OldTimeScale;
	private GameObject Block;

	private float AutoClickTime;

	// Use this for initialization
	public void InitUI( int MapNum ) 
	{
		OldTimeScale = 1.0f;

		gameObject.SetActive(false);

		SpNpcIcon = transform.FindChild("BottomAnchor/Panel_Guide/SpNPC_Icon").GetComponent<UISprite>();
		LbNpcName = transform.FindChild("BottomAnchor/Panel_Guide/LbNPC_Name").GetComponent<UILabel>();
		LbNpcGuide = transform.FindChild("BottomAnchor/Panel_Guide/LbNPC_Guide").GetComponent<UILabel>();
		ResMap res = ResouceManager.instance.GetResMap( MapNum );
		if( res == null )
			return;

		// Index 99999 uses a fixed icon and localized name instead of a creature lookup.
		if( res.NPC_Index == 99999 )
		{
			SpNpcIcon.spriteName = "UnitIcons01/Icon_Valkyrie";
			LbNpcName.text = Localization.Get("MainNPCName");
		}
		else
		{
			ResCreature resCreature = ResouceManager.instance.GetRes( res.NPC_Index );
			if( resCreature != null )
			{
				SpNpcIcon.spriteName = resCreature.IconName;
				LbNpcName.text = resCreature.GetHeroName( 0.0f );
			}
		}

		// Act index is zero-padded, e.g. act 3 gives "NPC_Guide03".
		LbNpcGuide.text = Localization.Get( string.Format("NPC_Guide{0:D2}", res.ActIdx ) );

		AutoClickTime = 0.0f;
	}
	
	public void PlayGuide( GameObject InBlock )
	{
		Block = InBlock;
		
		gameObject.SetActive(true);

		OldTimeScale = Time.timeScale;
		Time.timeScale = 0.0f;

		if( Singleton<AutoStartBattleController>.instance.CheckHasAutoBattle() &&
			Singleton<AutoStartBattleController>.instance.bUseAutoStartBattle == true )
		{
			// Real time is used because scaled time stops at timeScale 0.
			AutoClickTime = Time.realtimeSinceStartup + 1.0f;
		}
	}

	public void OnClickConfirm()
	{
		if( Block != null ) Block.SetActive(false);
		gameObject.SetActive(false);
		Time.timeScale = OldTimeScale;
	}

	void Update()
	{
		if( AutoClickTime > 0.0f && AutoClickTime < Time.realtimeSinceStartup )
		{
			OnClickConfirm();
			AutoClickTime = 0.0f;
		}
	}
}
