/*
 * Shows one cell of the hero book: the unit's icon, its grade or a boss label, a master mark, and
 * a disabled cover for units not in the account's hero book. Init must run before SetData and
 * UpdateInfo. A click forwards this object to ParentUI through a method named by FunctionName.
 */
using UnityEngine;

public class HeroBookItem : MonoBehaviour 
{
	/// <summary>
	/// Public and not read anywhere in this class.
	/// </summary>
	public  GameObject	TargetUI;

	public  string		FunctionName	= null;

	GameObject			ParentUI		= null;

	UISprite			UnitImage		= null;
	GameObject			SpDisable		= null;
	GameObject			LbGradeBoss		= null;
	UISprite			SP_HeroItemGrade	= null;
	GameObject			MasterMark		= null;

	public ResCreature	ResUnit			= null;
	public bool			bMaster			= false;
	public int			Level			= 1;

	public void Init( GameObject InParentUI )
	{
		ParentUI			= InParentUI;

		SpDisable			= transform.FindChild( "SP_Disable" ).gameObject;
		UnitImage			= transform.FindChild( "SP_HeroItem").GetComponent< UISprite >();
		LbGradeBoss			= transform.FindChild("LbGradeBoss").gameObject;
		SP_HeroItemGrade	= transform.FindChild("SP_HeroItemGrade").GetComponent<UISprite>();

		MasterMark			= transform.FindChild("SP_MasterMark").gameObject;

		MasterMark.SetActive( false );
	}

	public void SetData( ResCreature InResUnit, int InLevel )
	{	
		Level = InLevel;

		ResUnit = InResUnit;

		// The three boss kinds show the boss label in place of a grade sprite.
		if( InResUnit.CharType == ResCreature.eCharacterType.StageBoss
			|| InResUnit.CharType == ResCreature.eCharacterType.TDBoss
			|| InResUnit.CharType == ResCreature.eCharacterType.Boss
			)
		{
			LbGradeBoss.SetActive( true );
			SP_HeroItemGrade.gameObject.SetActive(false);
		}
		else
		{
			SP_HeroItemGrade.gameObject.SetActive(true);
			SP_HeroItemGrade.spriteName = Utility.Game.GetSpNameByGradeInBattle( InResUnit.Grade, false );
			LbGradeBoss.SetActive( false );
		}

		UnitImage.spriteName = InResUnit.IconName;
	}

	/// <summary>
	/// Returns true when the account's heroBooks map has ResUnit.Index; its value is the master
	/// flag. Needs SetData first, because ResUnit starts null.
	/// </summary>
	public bool UpdateInfo()
	{
		if( Singleton<AccountInfo>.instance.heroBooks.ContainsKey( ResUnit.Index ) )
		{
			bMaster = Singleton<AccountInfo>.instance.heroBooks[ ResUnit.Index ];

			if( bMaster == true )
			{
				// The mark is only turned on here. A cell that has already shown it keeps it even
				// if the flag later reads false.
				MasterMark.SetActive( true );
			}

			SpDisable.SetActive( false );
			return true;
		}
		else
		{
			SpDisable.SetActive( true );
		}

		return false;
	}

	public void OnClick()
	{
		if ( UIButton.DisableAll == true )
		{
			return;
		}

		// Both ParentUI and FunctionName must be set; FunctionName defaults to null, so with no
		// name set a click does nothing.
		if ( ParentUI != null && FunctionName != null)
		{
			ParentUI.SendMessage( FunctionName, gameObject );
		}
	}
}
