/*
 * Fills one page of stage buttons for a range of map indices. InitUI must run first: it caches one
 * SStageInfo per child named BtMap01, BtMap02 and so on, plus the shared new-mark label and the
 * background sprite's starting height. SetMapInfo then maps each relative stage index onto the
 * next slot. It writes the name and grade, hides stages past the account's Relic_CurrentStep, and
 * moves the single new mark onto the current step. OnClickMap turns the clicked slot's TabIndex
 * back into an absolute map index and opens the party popup, but only while tickets remain.
 */
using UnityEngine;
using System.Text;

public class UIAntiqueMapInfo : MonoBehaviour
{
	/// <summary>
	/// Indexed by casting MapGrade to int; the entries are localization keys, not display text.
	/// </summary>
	private string[] StrGrade = new string[] { "Normal", "Hard", "VeryHard" };

	private enum MapGrade
	{
		Normal,
		Hard,
		VeryHard,
		Max,
	}

	/// <summary>
	/// Captured once in InitUI so that every SetMapInfo call scales from the original height
	/// instead of compounding earlier resizes.
	/// </summary>
	private float DefaultBgHeight;

	private WebProtocol_AntiqueEnter EnterPtc = null;
	private struct SStageInfo
	{
		public GameObject	Parent;
		public UIButton		Bt;
		public UIButtonTabIndex TabButton;

		public int		    MapIndex;

		public UILabel		LbGrade;
		public UILabel		LbMapName;

		/// <summary>
		/// Throws if LbGrade or LbMapName is missing under the button, because GetComponent is
		/// called on a null FindChild result.
		/// </summary>
		public SStageInfo( GameObject InParent )
		{
			Parent      = InParent;
			Bt          = InParent.GetComponent<UIButton>();
			TabButton   = InParent.GetComponent<UIButtonTabIndex>();
			LbGrade     = Parent.transform.FindChild("LbGrade").GetComponent<UILabel>();
			LbMapName   = Parent.transform.FindChild("LbMapName").GetComponent<UILabel>();
			MapIndex    = 0;
		}
	};

	StringBuilder sb = new StringBuilder();
	AntiqueModeUI antiqueUI = null;
	SStageInfo[] StageInfo;
	GameObject NewMark = null;
	UISprite BGtex = null;

	public void InitUI( int PageMapNum, AntiqueModeUI InAntiqueUI )
	{
		if (null == EnterPtc)
		{
			EnterPtc = (WebProtocol_AntiqueEnter)Singleton<WebClientController>.instance.GetProtocol(typeof(WebProtocol_AntiqueEnter));
		}

		antiqueUI = InAntiqueUI;

		// PageMapNum fixes the slot count; SetMapInfo stops once a range needs more slots than
		// this.
		StageInfo = new SStageInfo[ PageMapNum ];
		for (int i = 0; i < PageMapNum; ++i )
		{
			// With zero-based i this produces names like BtMap01 for i = 0 and BtMap10 for i = 9.
			sb.AppendFormat("BtMap{0:D2}", i + 1);
			SStageInfo stageInfo = new SStageInfo( transform.FindChild(sb.ToString()).gameObject );
			// Clearing the builder keeps the next iteration's name from being appended onto this
			// one.
			sb.Length = 0;

			StageInfo [i] = stageInfo;
		}

		NewMark = transform.FindChild("LbNewMark").gameObject;

		BGtex = transform.FindChild ("BGTexture").GetComponent<UISprite>();
		DefaultBgHeight = BGtex.height;
	}

	public void SetMapInfo( int StartIdx, int EndIdx, float ParentScaleY )
	{
		// The background grows as the parent shrinks: with a default height of 100 and
		// ParentScaleY of 0.8, Diff is 0.2 and the height becomes 120. The int cast truncates any
		// fraction.
		float Diff = 1f - ParentScaleY;
		BGtex.height = (int)(DefaultBgHeight + DefaultBgHeight * Diff);

		// Hidden first so that a mark left over from a previous page disappears unless some slot
		// on this page is the current step.
		NewMark.SetActive(false);

		// Idx is the slot position on this page, while i is the stage index relative to
		// START_MAP_INDEX.
		int Idx = 0;
		for ( int i = StartIdx; i < EndIdx; ++i )
		{
			if (StageInfo.Length <= Idx)
				return;

			// If no resource is found, the slot keeps its previous text and visibility, but Idx
			// still advances.
			ResMap stageData = ResouceManager.instance.GetResMap(antiqueUI.START_MAP_INDEX + i);
			if (null != stageData)
			{
				StageInfo[Idx].LbMapName.text = stageData.MapName;
				// Stores the relative index; OnClickMap adds START_MAP_INDEX back.
				StageInfo [Idx].TabButton.TabIndex = i;
				StageInfo [Idx].LbGrade.text = GetGradeText(i);

				// With Relic_CurrentStep at 3, stages 0 to 3 are shown, stage 3 gets the new mark,
				// and stage 4 and later are hidden.
				if( Singleton<AccountInfo>.instance.Account.Relic_CurrentStep < i )
				{
					StageInfo[Idx].Parent.SetActive( false );
				}
				else
				{
					if( Singleton<AccountInfo>.instance.Account.Relic_CurrentStep == i )
					{
						SetNewMark( Idx );
					}

					StageInfo[Idx].Parent.SetActive( true);
				}
			}

			++Idx;
		}
	}

	public void OnClickMap( GameObject go )
	{
		// A count of zero or less shows a message and never opens the party popup.
		if (Singleton<AccountInfo>.instance.Account.Relic_TicketCount <= 0)
		{
			Singleton_PrefabUI<PopupMessageBox>.instance.MessageBox(MessageBoxType.MBT_Confirm, Localization.Get("ArenaLowCount"));
			return;
		}

		UIButtonTabIndex buttonInfo = go.GetComponent<UIButtonTabIndex>();
		// For example, if START_MAP_INDEX were 100 and TabIndex 5, the popup would receive map
		// 105.
		Singleton_PrefabUI<PopupUI_AntiqueSelectParty>.instance.SelectedMapIndex = buttonInfo.TabIndex + antiqueUI.START_MAP_INDEX;
		Singleton_PrefabUI<PopupUI_AntiqueSelectParty>.instance.OpenPopupWindow(null);
	}

	Vector3 MarkPos = new Vector3( -41f, -28f, 0f );
	Vector3 markScale = new Vector3( 0.35f, 0.35f, 1f );
	/// <summary>
	/// One shared mark object is reparented, so each call moves it away from any slot it was on.
	/// Number must be a valid StageInfo index.
	/// </summary>
	public void SetNewMark( int Number )
	{
		if( NewMark.activeSelf == false )
			NewMark.SetActive( true );

		// Reparenting happens before the local position and scale are set, so both are interpreted
		// relative to the slot.
		NewMark.transform.parent			= StageInfo[Number].Parent.transform;
		NewMark.transform.localPosition		= MarkPos;
		NewMark.transform.localScale		= markScale;
	}

	/// <summary>
	/// MapStageNum 0 to 6 gives Normal, 7 to 13 gives Hard, and 14 or more gives VeryHard; negative
	/// values also fall to Normal.
	/// </summary>
	string GetGradeText( int MapStageNum )
	{
		if( MapStageNum < 7 )
		{
			return Localization.Get( StrGrade[(int)MapGrade.Normal] );
		}
		else if (MapStageNum < 14)
		{
			return Localization.Get(StrGrade[(int)MapGrade.Hard]);
		}
		else
		{
			return Localization.Get(StrGrade[(int)MapGrade.VeryHard]);
		}
	}
}
