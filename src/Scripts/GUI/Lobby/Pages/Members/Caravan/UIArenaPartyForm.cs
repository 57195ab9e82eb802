/*
 * Shows one formation choice. InitUI must run first to cache the parent and selection line.
 * SetData casts its index to a formation type, then shows the name, the three skill parameters and
 * the stone layout. SetSelect toggles the highlight. OnClick sends SelectFormation to the parent
 * unless the highlight is already shown.
 */
using UnityEngine;

public class UIArenaPartyForm : MonoBehaviour
{
	/// <summary>
	/// The grid spacing is 31 per cell; the negative y value makes rows run downward.
	/// </summary>
	const float xPer		= 31f;
	const float yPer		= -31f;

	int Index = 0;

	GameObject SelectLine = null;
	GameObject ParentUI = null;
	Vector2 BasePos = new Vector2( 15f, -14f );

	public void InitUI(GameObject InParentUI)
	{
		ParentUI   = InParentUI;
		SelectLine = transform.FindChild("SpSelect").gameObject;
		SelectLine.SetActive( false );
	}

	public void SetData( int InIndex )
	{
		Index = InIndex;
		// Index must be a valid EFormationType value.
		ArenaFormationTable.EFormationType type = (ArenaFormationTable.EFormationType)Index;
		transform.FindChild( "LbAttack" ).GetComponent<UILabel>().text = Singleton<ArenaFormationTable>.instance.GetFormationName( type );

		// 스킬 설명
		ResSkill skill = ResouceManager.instance.GetResSkill(Singleton<ArenaFormationTable>.instance.GetFormationSkillIndex( type ));
		// If no skill is found, the three value labels keep their previous text.
		if (null != skill)
		{
			transform.FindChild("LbValue01").GetComponent<UILabel>().text = string.Format(Localization.Get("ArenaAtkValue"), skill.Param_1);
			transform.FindChild("LbValue02").GetComponent<UILabel>().text = string.Format(Localization.Get("ArenaDefValue"), skill.Param_2);
			transform.FindChild("LbValue03").GetComponent<UILabel>().text = string.Format(Localization.Get("ArenaHPValue"), skill.Param_3);
		}

		// 진형에 보여지는 돌의 번호
		Transform stones = transform.FindChild( "Stones" );
		for( int i=0; i<stones.childCount; ++i )
		{
			// A matrix cell of (2, 1) puts the stone at (15 + 62, -14 - 31) = (77, -45); z is left
			// at 0.
			Vector2 vec = Singleton<ArenaFormationTable>.instance.GetFormationMatrixIndex( i, type );
			stones.GetChild(i).transform.localPosition = new Vector3( BasePos.x + xPer * vec.x,
				                                                      BasePos.y + yPer * vec.y );
			// Stones are numbered from 1 in child order.
			stones.GetChild( i ).transform.FindChild( "Label" ).GetComponent<UILabel>().text = (i + 1).ToString();
		}
	}

	public void SetSelect( bool bActive )
	{
		if( SelectLine.activeSelf == bActive )
			return;

		SelectLine.SetActive( bActive );
	}

	void OnClick()
	{
		if (UIButton.DisableAll) return;

		// An already selected formation sends no message.
		if( true == SelectLine.activeSelf )
			return;

		ParentUI.SendMessage("SelectFormation", Index);
	}
}
