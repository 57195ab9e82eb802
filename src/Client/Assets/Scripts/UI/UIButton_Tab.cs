/*
 * Runs a group of tab buttons where one is selected: its sprite swaps to a pressed variant and,
 * optionally, it scales up. A callback taking the new and previous index is bound by reflection
 * from EventTarget and EventFuncName. If binding fails, tabs still switch but no callback runs.
 * Init runs once, from Start or earlier from ForceClickTab or a caller, so an explicit start index
 * takes priority.
 */
using UnityEngine;

public class UIButton_Tab : MonoBehaviour {
	private delegate void OnClickDelegate( int TabIdx, int OldTabIdx );
	public bool bChangePressedSize = false;
	public Vector3 SizePressed = new Vector3( 1.1f, 1.1f, 1.0f );

	public MonoBehaviour EventTarget = null;
	public string EventFuncName = null;
	public UIButton[] Buttons = null;

	private OnClickDelegate EventFunc = null;

	private string[] PressedName = null;
	private string[] NormalName = null;

	private int SelectedIndex;
	private int OldSelectedIndex;

	private System.Text.StringBuilder sb = new System.Text.StringBuilder();
	private EventDelegate ED = new EventDelegate();

	void Start() {
		if ( bInit == false ) {
			Init( 0 );
		}
	}
	bool bInit = false;
	public void Init( int StartIndex = 0, bool bForceClick = true ) {
		if ( bInit ) {
			return;
		}
		bInit = true;

		try {
			// The named method must take (int, int) and return void; otherwise CreateDelegate
			// throws and EventFunc stays null.
			EventFunc = (OnClickDelegate)System.Delegate.CreateDelegate( typeof( OnClickDelegate ), EventTarget, EventFuncName );
		}
		catch ( System.Exception ) {
			EventFunc = null;
		}

		ED.Set( this, "OnClickTab" );
		PressedName = new string[Buttons.Length];
		NormalName = new string[Buttons.Length];
		for ( int i = 0; i < Buttons.Length; i++ ) {
			var compTabIndex = Buttons[i].gameObject.AddComponent< UIButtonTabIndex >();
			compTabIndex.TabIndex = i;

			Buttons[i].onClick.Add( ED );
			NormalName[i] = Buttons[i].normalSprite;
			sb.Append( NormalName[i] );
			// Pressed sprite names come from normal names by replacing Off with On, e.g. TabOff
			// becomes TabOn.
			sb.Replace( "Off", "On" );
			PressedName[i] = sb.ToString();
			sb.Length = 0;
		}

		if ( Buttons.Length > StartIndex ) {
			Buttons[StartIndex].normalSprite = Buttons[StartIndex].normalSprite;
			SelectedIndex = StartIndex;
			OldSelectedIndex = StartIndex;
		}
		if ( bForceClick ) {
			ForceClickTab( StartIndex );
		}
	}

	public void OnClickTab() {

		// The UIButtonTabIndex added in Init tells which button sent the click.
		SelectedIndex = UIButton.current.gameObject.GetComponent<UIButtonTabIndex>().TabIndex;
		if ( SelectedIndex == OldSelectedIndex ) {
			return;
		}

		if ( EventFunc != null ) {
			EventFunc( SelectedIndex, OldSelectedIndex );
		}

		Buttons[OldSelectedIndex].normalSprite = NormalName[OldSelectedIndex];
		Buttons[SelectedIndex].normalSprite = PressedName[SelectedIndex];

		if ( bChangePressedSize ) {
			Buttons[OldSelectedIndex].transform.localScale = Vector3.one;
			Buttons[SelectedIndex].transform.localScale = SizePressed;
		}

		OldSelectedIndex = SelectedIndex;
	}

	public void ForceClickTab( int TabIndex ) {
		TabIndex = Mathf.Max( TabIndex, 0 );
		TabIndex = Mathf.Min( TabIndex, Buttons.Length - 1 );

		if ( bInit == false ) {
			// Initialising without a forced click avoids calling back into this method.
			Init( TabIndex, false );
		}

		// Unlike OnClickTab there is no same-index check, so the callback fires even when the
		// index is unchanged. With equal indices the pressed sprite is set last and wins.
		SelectedIndex = TabIndex;

		if ( EventFunc != null ) {
			EventFunc( SelectedIndex, OldSelectedIndex );
		}

		Buttons[OldSelectedIndex].normalSprite = NormalName[OldSelectedIndex];
		Buttons[SelectedIndex].normalSprite = PressedName[SelectedIndex];

		if ( bChangePressedSize ) {
			Buttons[OldSelectedIndex].transform.localScale = Vector3.one;
			Buttons[SelectedIndex].transform.localScale = SizePressed;
		}

		OldSelectedIndex = SelectedIndex;
	}

	public void BlockTab( int index, bool bActive ) {
		if ( Buttons.Length > index ) {
			Buttons[index].isEnabled = bActive;
		}
	}
	public void ActiveTab( int index, bool bActive ) {
		if ( Buttons.Length > index ) {
			if ( Buttons[index].gameObject.activeSelf != bActive ) {
				Buttons[index].gameObject.SetActive( bActive );
			}
		}
	}
}
