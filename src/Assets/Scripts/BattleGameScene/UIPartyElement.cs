/*
 * Drives one party slot in the battle UI for a linked Unit. Init finds the slot's child widgets by
 * name under Parent and must run before SetSelect, InitUnitInfo or Update. InitUnitInfo fills the
 * icons and labels from LinkUnit. SetSelect switches between the larger selected layout and the
 * smaller normal one. Update refreshes the HP bar, the death overlay and the level label, and
 * skips hidden or unlinked slots.
 */
using UnityEngine;

public class UIPartyElement
{
	protected GameController GC = null;
	public Unit LinkUnit = null;

	public GameObject Parent = null;

	/// <summary>
	/// 아이콘의 Collider를 쓰지 않고, 버튼 구조체를 각각 들고 있는 것으로 인해 NGUI의 버튼 갱신 작업 대폭 감소.
	/// </summary>
	protected UISprite Icon_Unit = null;
	protected UISprite Icon_Class = null;
	protected UISprite Icon_Grade = null;
	protected Transform Icon_Key = null;
	/// <summary>
	/// Last level written to Label_Level, so Update rebuilds the text only when the level changes.
	/// </summary>
	protected int iCurrentLevel = 0;
	protected UILabel Label_Level = null;
	protected UILabel Label_Enchant = null;
	protected UISprite HPBar = null;
	public UIButton MainButton = null;
	protected GameObject SpDeathIcon = null;
	protected UISprite SpGradation = null;

	/// <summary>
	/// Set by SetHide, and while it is true Update does nothing.
	/// </summary>
	public bool bHidden = false;
	public bool bDisable = false;

	/// <summary>
	/// Working positions; SetSelect overwrites x and y and then applies them to the widgets.
	/// </summary>
	protected Vector3 HPBarLoc;
	protected Vector3 UnitIconLoc;
	protected Vector3 KeyIconLoc;

	/// <summary>
	/// 버튼 배경.
	/// </summary>
	protected Transform[] ButtonBG = new Transform[2];

	/// <summary>
	/// 유저가 선택한 상태의 배열 정보 관련.
	/// </summary>
	protected Vector3 SelectScale = new Vector3( 1f, 1f, 1f );
	/// <summary>
	/// 유저가 선택하지 않은 상태의 배열 정보 관련
	/// </summary>
	protected Vector3 NormalScale = new Vector3( 0.8f, 0.8f, 1f );

	/// <summary>
	/// Stores references only. Child widgets are looked up later, in Init.
	/// </summary>
	public UIPartyElement( GameController InGC, GameObject InParent, UIButton InButton )
	{
		GC = InGC;
		Parent = InParent;
		MainButton = InButton;
	}

	public virtual void ClearFriendReviveInfo()
	{

	}

	/// <summary>
	/// Hides or shows the whole slot object.
	/// </summary>
	public void SetHide( bool b )
	{
		bHidden = b;
		Parent.SetActive( !b );
	}

	/// <summary>
	/// 상위 오브젝트에서 호출. 자신의 상태 변경.
	/// </summary>
	/// <param name="b">If set to <c>true</c> b.</param>
	public void SetSelect( bool b )
	{
		// Labels and backgrounds switch even when no unit is linked. The grade icon and the layout
		// below need a unit.
		Label_Level.gameObject.SetActive( b );
		Label_Enchant.gameObject.SetActive( b );
		
		ButtonBG[0].gameObject.SetActive( !b );
		ButtonBG[1].gameObject.SetActive( b );
		
		if( LinkUnit == null )
			return;

		if( b )
		{
			Icon_Grade.gameObject.SetActive( true );
			Icon_Grade.spriteName = Utility.Game.GetSpNameByGradeInBattle( ( int )LinkUnit.Grade, LinkUnit.Is2ndTranscend() );
			
			// Selected layout: scale 1 with these offsets. The normal branch uses scale 0.8 with
			// its own offsets.
			HPBarLoc.x = 7; HPBarLoc.y = -86f;
			UnitIconLoc.x = 41; UnitIconLoc.y = -41f;
			KeyIconLoc.x = 98; KeyIconLoc.y = -13f;
			
			( ( Transform )HPBar.transform ).localScale = SelectScale;
			( ( Transform )Icon_Unit.transform ).localScale = SelectScale;
		}
		else
		{
			Icon_Grade.gameObject.SetActive( false );
			
			HPBarLoc.x = 7; HPBarLoc.y = -71f;
			UnitIconLoc.x = 35; UnitIconLoc.y = -35f;
			KeyIconLoc.x = 80; KeyIconLoc.y = -17f;
			
			( ( Transform )HPBar.transform ).localScale = NormalScale;
			( ( Transform )Icon_Unit.transform ).localScale = NormalScale;
		}

		Icon_Key.localPosition = KeyIconLoc;
		HPBar.transform.localPosition = HPBarLoc;
		Icon_Unit.transform.localPosition = UnitIconLoc;
	}
	/// <summary>
	/// 상위 오브젝트에서 호출. 자신의 Unit 연결.
	/// </summary>
	/// <param name="ut"></param>
	public void SetUnit( Unit ut )
	{
		LinkUnit = ut;
	}

	/// <summary>
	/// Returns early when the state is unchanged, so the per-frame calls from Update only touch
	/// SpDeathIcon when the state flips.
	/// </summary>
	public void SetDisble( bool b )
	{
		if( bDisable == b )
			return;

		bDisable = b;
		SpDeathIcon.SetActive( b );
	}

	/// <summary>
	/// 상위 오브젝트에서 호출. 자신의 초기화 담당.
	/// </summary>
	public virtual void Init()
	{
		// Each named child must exist, because Find returns null for a missing name and
		// GetComponent on it throws.
		Icon_Unit = Parent.transform.Find( "Icon_Unit" ).GetComponent<UISprite>();
		Icon_Key= Parent.transform.Find( "SpKey" );

		// Starting positions are captured so that z keeps its scene value when SetSelect writes x
		// and y.
		UnitIconLoc = Icon_Unit.transform.localPosition;
		KeyIconLoc = Icon_Key.transform.localPosition;
		
		Icon_Class = Parent.transform.Find( "Icon_Class" ).GetComponent<UISprite>();
		Label_Level = Parent.transform.Find( "Label_Level" ).GetComponent<UILabel>();
		Label_Enchant = Parent.transform.Find( "Label_Enchant" ).GetComponent<UILabel>();
		HPBar = Parent.transform.Find( "HPBar" ).GetComponent<UISprite>();
		Icon_Grade = Parent.transform.Find( "Icon_Grade" ).GetComponent<UISprite>();
		
		// 배경
		ButtonBG[0] = MainButton.transform.FindChild( "NormalBG" );
		ButtonBG[1] = MainButton.transform.FindChild( "SelectBG" );
		
		SpDeathIcon = Parent.transform.Find( "SpDeathIcon" ).gameObject;
		SpGradation = SpDeathIcon.transform.FindChild( "SpGradation" ).GetComponent<UISprite>();
		// Starts with the death overlay hidden, matching bDisable = false.
		SpDeathIcon.SetActive( false );
	}

	public void InitUnitInfo()
	{
		if( LinkUnit == null )
			return;

		Icon_Unit.spriteName = LinkUnit.Res_Creature.IconName;
		Icon_Grade.spriteName = Utility.Game.GetSpNameByGradeInBattle( ( int )LinkUnit.Grade, LinkUnit.Is2ndTranscend() );

		string sSpName = string.Empty;
		sSpName = Utility.Game.GetClassIconName( LinkUnit.Res_Creature.Class );

		Icon_Class.spriteName = sSpName;
		
		iCurrentLevel = ( int )LinkUnit.Level;
		Label_Level.text = "LV" + ( int )LinkUnit.Level;

		Label_Enchant.text = "+" + ( int )LinkUnit.Enchant;
	}

	public virtual void Update()
	{
		if( bHidden == true || LinkUnit == null )
			return;

		// Fill comes from GetHPRate while HP is positive and is 0 otherwise.
		if( LinkUnit.fHP > 0 )
			HPBar.fillAmount = LinkUnit.GetHPRate();
		else
			HPBar.fillAmount = 0;

		// A dead unit shows the death overlay and skips the level refresh.
		if( LinkUnit.bIsDied == true )
		{
			SetDisble( true );
			return;
		}
		else
		{
			SetDisble( false );
		}

		if( iCurrentLevel != LinkUnit.Level )
		{
			iCurrentLevel = ( int )LinkUnit.Level;
			Label_Level.text = "LV" + ( int )LinkUnit.Level;
		}
	}
}
