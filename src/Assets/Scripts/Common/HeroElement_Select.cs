/*
 * Shows one row in a hero-selection list: the hero's icon, grade, localized level-and-name text,
 * and an experience gauge. SetHeroInfo fills the row and stores its UID, and SelectFriend toggles
 * the selected look. Clicks are forwarded to ParentUI as OnClick_Hero with this object. Awake
 * caches the child widgets, so it must run before either setter.
 */
using UnityEngine;

public class HeroElement_Select : MonoBehaviour
{
	/// <summary>
	/// Set by SetHeroInfo to the shown hero's UID, for readers of this row.
	/// </summary>
	public string		UID;

	UISprite			SP_Button;
	UILabel				Label_Button;

	UILabel				Label_HeroInfo;
	UISprite			Hero_Icon;
	UILabel				Label_RemainTime;

	UISprite			SP_HeroItemGrade;

	UISprite			ExpGauge;
	UILabel				ExpPercent;

	GameObject			SP_Selected;

	public GameObject	ParentUI;

	void Awake()
	{
		SP_Button			= transform.FindChild( "Button/Background" ).GetComponent< UISprite >();
		Label_Button		= transform.FindChild( "Button/Label" ).GetComponent< UILabel >();
		Label_HeroInfo		= transform.FindChild( "Label_HeroInfo" ).GetComponent< UILabel >();
		Hero_Icon			= transform.FindChild( "SharedHeroIcon" ).GetComponent< UISprite >();
		SP_HeroItemGrade	= transform.FindChild( "SP_HeroItemGrade" ).GetComponent<UISprite>();
		SP_Selected			= transform.FindChild( "SP_Selected" ).gameObject;

		ExpGauge			= transform.FindChild( "ExpGauge" ).GetComponent<UISprite>();
		ExpPercent			= ExpGauge.transform.FindChild( "Label_Percent" ).GetComponent<UILabel>();

		SP_Selected.SetActive( false );
	}

	public void SetHeroInfo( HeroInfo hInfo )
	{
		UID					= hInfo.UID;

		float MinExp		= 0;
		float CurrentExp	= 0;

		// At level 1 the gauge counts from 0; above it, from the experience total for the current
		// level.
		if( hInfo.Level > 1 )
		{
			MinExp = ResouceManager.instance.GetExp( (int)(hInfo.Level) );
		}
			
		// For example, if GetExp(5) is 1000 and GetExp(6) is 1500, a level 5 hero with 1250 exp
		// fills to 0.5 and shows 50%.
		float DiffExp = (float)ResouceManager.instance.GetExp( (int)(hInfo.Level+1) ) - MinExp;
		// Experience below the level's start is clamped to 0, so the gauge never goes negative.
		CurrentExp = Mathf.Max( 0f, (hInfo.Exp - MinExp) );
			
		ExpGauge.fillAmount = CurrentExp / DiffExp;

		bool	bIsMax = false;

		// "MAX" is shown only at level 33 with a full gauge; every other case shows a floored
		// percent.
		if( (int)hInfo.Level == 33 )
		{
			bIsMax = true;
		}
		
		if( ExpGauge.fillAmount >= 1.0f && bIsMax == true)
		{
			ExpPercent.text = "MAX";
		}
		else
		{
			ExpPercent.text = string.Format("{0}%", Mathf.FloorToInt(ExpGauge.fillAmount*100));
		} 

		UpdateDataOfHero( hInfo );
	}

	public void OnClick_Hero()
	{
		if( ParentUI != null )
		{
			ParentUI.SendMessage( "OnClick_Hero", gameObject );
		}
	}

	/// <summary>
	/// true shows the UnSelect text, the HeroTabOn sprite and the selected marker; false reverses
	/// all three.
	/// </summary>
	public void SelectFriend( bool b )
	{
		if( true == b )
		{
			Label_Button.text = Localization.Get("UnSelect");
			SP_Button.spriteName = "HeroTabOn";

			if( SP_Selected.activeSelf == false )
			{
				SP_Selected.SetActive( true );
			}
		}
		else
		{
			Label_Button.text = Localization.Get("Select");
			SP_Button.spriteName = "HeroTabOff";

			if( SP_Selected.activeSelf == true )
			{
				SP_Selected.SetActive( false );
			}
		}
	}

	void UpdateDataOfHero( HeroInfo hInfo )
	{
		ResCreature resUnit = ResouceManager.instance.GetRes( hInfo.ResID );
	
		// The localized format receives the integer level and the name for the hero's transcend
		// stage.
		Label_HeroInfo.text = string.Format( Localization.Get( "SharedHeroDisplay" ), (int)hInfo.Level, resUnit.GetHeroName( hInfo.Transcend ) );
		Hero_Icon.spriteName = resUnit.IconName;
		// The grade sprite also depends on the second-transcend flag.
		SP_HeroItemGrade.spriteName = Utility.Game.GetSpNameByGradeInLobby( (int)hInfo.Grade, hInfo.Is2ndTranscend  );
	}
}
