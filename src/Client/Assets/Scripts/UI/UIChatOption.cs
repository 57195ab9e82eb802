/*
 * Keeps the player's chat filter and chat language choices in PlayerPrefs and mirrors them in
 * checkbox sprites and in bit flags. InitUI must run before anything else: it finds the on/off
 * sprites for eight message categories, builds one config row per language from a prefab, then
 * loads both settings. Each on/off handler writes its key as 1 or 0 and reruns the matching
 * update, which rebuilds optionFlag or GameClient.LangOptionFlag from scratch. OpenUI shows either
 * the chat options grid or the language grid, never both.
 */
using UnityEngine;

public class UIChatOption : MonoBehaviour {
	/// <summary>
	/// Each value is a single bit, so categories combine with bitwise OR.
	/// </summary>
	public enum EChatOption {
		None		= 0,
		Normal		= 1,
		Guild		= 2,
		Shop		= 4,
		Combine		= 8,
		Infinite	= 16,
		Whisper		= 32,
		Megaphone	= 64,
		Summon		= 128,
	};
	/// <summary>
	/// 0xff sets all eight bits, so every category counts as on until UpdateChatOption reloads the
	/// saved choices.
	/// </summary>
	public EChatOption optionFlag = (EChatOption)0xff;

	private UIGrid ChatOptionGrid;
	private UIGrid LangOptionGrid;

	private UISprite NormalOn;
	private UISprite NormalOff;

	private UISprite GuildOn;
	private UISprite GuildOff;

	private UISprite ShopOn;
	private UISprite ShopOff;

	private UISprite CombineOn;
	private UISprite CombineOff;

	private UISprite InfiniteOn;
	private UISprite InfiniteOff;

	private UISprite WhisperOn;
	private UISprite WhisperOff;

	private UISprite MegaPhoneOn;
	private UISprite MegaPhoneOff;

	private UISprite SummonOn;
	private UISprite SummonOff;

	private bool bOpenOption = false;

	private UISprite[] LangSpriteOn;
	private UISprite[] LangSpriteOff;

	public void InitUI() {
		ChatOptionGrid = transform.FindChild( "Center/Options" ).GetComponent<UIGrid>();

		Transform PnOption = ChatOptionGrid.transform;
		NormalOn = PnOption.FindChild( "NormalChat/Button_TurnOn/Background" ).GetComponent<UISprite>();
		NormalOff = PnOption.FindChild( "NormalChat/Button_TurnOff/Background" ).GetComponent<UISprite>();
		GuildOn = PnOption.FindChild( "GuildChat/Button_TurnOn/Background" ).GetComponent<UISprite>();
		GuildOff = PnOption.FindChild( "GuildChat/Button_TurnOff/Background" ).GetComponent<UISprite>();
		ShopOn = PnOption.FindChild( "ShopNotice/Button_TurnOn/Background" ).GetComponent<UISprite>();
		ShopOff = PnOption.FindChild( "ShopNotice/Button_TurnOff/Background" ).GetComponent<UISprite>();
		CombineOn = PnOption.FindChild( "CombineNotice/Button_TurnOn/Background" ).GetComponent<UISprite>();
		CombineOff = PnOption.FindChild( "CombineNotice/Button_TurnOff/Background" ).GetComponent<UISprite>();
		InfiniteOn = PnOption.FindChild( "InfiniteNotice/Button_TurnOn/Background" ).GetComponent<UISprite>();
		InfiniteOff = PnOption.FindChild( "InfiniteNotice/Button_TurnOff/Background" ).GetComponent<UISprite>();
		WhisperOn = PnOption.FindChild( "Whisper/Button_TurnOn/Background" ).GetComponent<UISprite>();
		WhisperOff = PnOption.FindChild( "Whisper/Button_TurnOff/Background" ).GetComponent<UISprite>();
		MegaPhoneOn = PnOption.FindChild( "MegaPhone/Button_TurnOn/Background" ).GetComponent<UISprite>();
		MegaPhoneOff = PnOption.FindChild( "MegaPhone/Button_TurnOff/Background" ).GetComponent<UISprite>();
		// Summon is looked up by full path from this object, which resolves to the same Options
		// node as PnOption.
		SummonOn = transform.FindChild( "Center/Options/Summon/Button_TurnOn/Background" ).GetComponent<UISprite>();
		SummonOff = transform.FindChild( "Center/Options/Summon/Button_TurnOff/Background" ).GetComponent<UISprite>();

		LangOptionGrid = transform.FindChild( "Center/Langs" ).GetComponent<UIGrid>();

		PnOption = LangOptionGrid.transform;
		// The array length sets how many language rows are built; with 1, a single row named
		// Language00 is made.
		LangSpriteOn = new UISprite[ 1 ];
		LangSpriteOff = new UISprite[ LangSpriteOn.Length ];
		for ( int Idx = 0; Idx < (LangSpriteOn.Length); ++Idx ) {
			// The builder is shared through Utility.Game, so it is cleared before use and again
			// after the loop.
			Utility.Game.stringBuilder.Length = 0;
			Utility.Game.stringBuilder.AppendFormat( "Language{0:D2}", Idx );

			// The row is loaded from Resources and parented to the language grid, and its scale is
			// reset to one after reparenting.
			GameObject goConfigItem = Instantiate(Resources.Load("Prefabs/UI/UIConfigItem"), Vector3.zero, Quaternion.identity ) as GameObject;
			goConfigItem.name = Utility.Game.stringBuilder.ToString();
			Transform goUIConfigItem = goConfigItem.transform;
			goUIConfigItem.parent = LangOptionGrid.transform;
			// The row's index is stored on the row itself, and the language handlers read it from
			// the clicked button's parent.
			UIButtonTabIndex ConfigButtonIdx = goConfigItem.AddComponent< UIButtonTabIndex >();
			ConfigButtonIdx.TabIndex = Idx;
			goUIConfigItem.localScale = Vector3.one;

			UIButtonMessage ButtonMessage = goConfigItem.transform.FindChild( "Button_TurnOn" ).GetComponent<UIButtonMessage>();
			// Clicks on this button send OnClickLang_On to this object, and the handler receives
			// the clicked button's GameObject.
			ButtonMessage.functionName = "OnClickLang_On";
			ButtonMessage.target = gameObject;
			LangSpriteOn[Idx] = ButtonMessage.transform.FindChild( "Background" ).GetComponent<UISprite>();

			ButtonMessage = goConfigItem.transform.FindChild( "Button_TurnOff" ).GetComponent<UIButtonMessage>();
			ButtonMessage.functionName = "OnClickLang_Off";
			ButtonMessage.target = gameObject;
			LangSpriteOff[Idx] = ButtonMessage.transform.FindChild( "Background" ).GetComponent<UISprite>();

			// The row's name doubles as the localisation key for its label.
			goConfigItem.transform.FindChild( "Label" ).GetComponent<UILabel>().text = Localization.Get( Utility.Game.stringBuilder.ToString() );
		}
		Utility.Game.stringBuilder.Length = 0;

		// Asks the grid to lay out the new rows on its next update.
		LangOptionGrid.repositionNow = true;

		UpdateChatOption();
		UpdateLanguage();
	}

	/// <summary>
	/// True shows the category filters; false shows the language rows.
	/// </summary>
	public void OpenUI( bool bInOpenOption ) {
		bOpenOption = bInOpenOption;
		ChatOptionGrid.gameObject.SetActive( bOpenOption );
		LangOptionGrid.gameObject.SetActive( !bOpenOption );
		gameObject.SetActive( true );
	}

	void UpdateChatOption() {
		optionFlag = EChatOption.None;
		// A missing key is saved as 1, so every category starts on.
		if ( !PlayerPrefs.HasKey( "ChatNormal" ) )			{ PlayerPrefs.SetInt( "ChatNormal", 1 ); }
		if ( !PlayerPrefs.HasKey( "ChatGuild" ) )			{ PlayerPrefs.SetInt( "ChatGuild", 1 ); }
		if ( !PlayerPrefs.HasKey( "ChatShop" ) )			{ PlayerPrefs.SetInt( "ChatShop", 1 ); }
		if ( !PlayerPrefs.HasKey( "ChatCombine" ) )			{ PlayerPrefs.SetInt( "ChatCombine", 1 ); }
		if ( !PlayerPrefs.HasKey( "ChatInfinite" ) )		{ PlayerPrefs.SetInt( "ChatInfinite", 1 ); }
		if ( !PlayerPrefs.HasKey( "ChatWhisper" ) )			{ PlayerPrefs.SetInt( "ChatWhisper", 1 ); }
		if ( !PlayerPrefs.HasKey( "ChatMegaPhone" ) )		{ PlayerPrefs.SetInt( "ChatMegaPhone", 1 ); }
		if ( !PlayerPrefs.HasKey( "ChatSummon" ) )			{ PlayerPrefs.SetInt( "ChatSummon", 1 ); }

		int t = PlayerPrefs.GetInt( "ChatNormal" );
		SetCheckBox( NormalOn, NormalOff, (t == 1) );
		// Multiplying the stored 0 or 1 by the category bit adds that bit only when the category
		// is on; e.g. Normal 1, Guild 0, Shop 1 gives 1 | 0 | 4 = 5. This relies on the value
		// being 0 or 1, which the handlers here keep.
		optionFlag = (EChatOption)( (int)optionFlag | (t * (int)EChatOption.Normal) );

		t = PlayerPrefs.GetInt( "ChatGuild" );
		SetCheckBox( GuildOn, GuildOff, (t == 1) );
		optionFlag = (EChatOption)( (int)optionFlag | (t * (int)EChatOption.Guild) );

		t = PlayerPrefs.GetInt( "ChatShop" );
		SetCheckBox( ShopOn, ShopOff, (t == 1) );
		optionFlag = (EChatOption)( (int)optionFlag | (t * (int)EChatOption.Shop) );

		t = PlayerPrefs.GetInt( "ChatCombine" );
		SetCheckBox( CombineOn, CombineOff, (t == 1) );
		optionFlag = (EChatOption)( (int)optionFlag | (t * (int)EChatOption.Combine) );

		t = PlayerPrefs.GetInt( "ChatInfinite" );
		SetCheckBox( InfiniteOn, InfiniteOff, (t == 1) );
		optionFlag = (EChatOption)( (int)optionFlag | (t * (int)EChatOption.Infinite) );

		t = PlayerPrefs.GetInt( "ChatWhisper" );
		SetCheckBox( WhisperOn, WhisperOff, (t == 1) );
		optionFlag = (EChatOption)( (int)optionFlag | (t * (int)EChatOption.Whisper) );

		t = PlayerPrefs.GetInt( "ChatMegaPhone" );
		SetCheckBox( MegaPhoneOn, MegaPhoneOff, (t == 1) );
		optionFlag = (EChatOption)( (int)optionFlag | (t * (int)EChatOption.Megaphone) );

		t = PlayerPrefs.GetInt( "ChatSummon" );
		SetCheckBox( SummonOn, SummonOff, (t == 1) );
		optionFlag = (EChatOption)( (int)optionFlag | (t * (int)EChatOption.Summon) );
	}

	/// <summary>
	/// The check sprite marks the active side: on puts check on the on button and the empty panel
	/// on the off button, and off does the reverse.
	/// </summary>
	void SetCheckBox( UISprite TurnOn, UISprite TurnOff, bool b ) {
		if ( b ) {
			TurnOn.spriteName = "check";
			TurnOff.spriteName = "checkpanel";
		}
		else {
			TurnOn.spriteName = "checkpanel";
			TurnOff.spriteName = "check";
		}
	}

	/// <summary>
	/// Closing only hides the panel, since each click has already written its choice to
	/// PlayerPrefs.
	/// </summary>
	public void OnCloseOption() {
		gameObject.SetActive( false );
	}

	/// <summary>
	/// Each On/Off pair writes its key and reloads all categories, keeping the sprites and
	/// optionFlag in step.
	/// </summary>
	public void OnClickNormal_On() {
		PlayerPrefs.SetInt( "ChatNormal", 1 );
		UpdateChatOption();
	}
	public void OnClickNormal_Off() {
		PlayerPrefs.SetInt( "ChatNormal", 0 );
		UpdateChatOption();
	}
	public void OnClickGuild_On() {
		PlayerPrefs.SetInt( "ChatGuild", 1 );
		UpdateChatOption();
	}
	public void OnClickGuild_Off() {
		PlayerPrefs.SetInt( "ChatGuild", 0 );
		UpdateChatOption();
	}
	public void OnClickShop_On() {
		PlayerPrefs.SetInt( "ChatShop", 1 );
		UpdateChatOption();
	}
	public void OnClickShop_Off() {
		PlayerPrefs.SetInt( "ChatShop", 0 );
		UpdateChatOption();
	}
	public void OnClickCombine_On() {
		PlayerPrefs.SetInt( "ChatCombine", 1 );
		UpdateChatOption();
	}
	public void OnClickCombine_Off() {
		PlayerPrefs.SetInt( "ChatCombine", 0 );
		UpdateChatOption();
	}
	public void OnClickInfinite_On() {
		PlayerPrefs.SetInt( "ChatInfinite", 1 );
		UpdateChatOption();
	}
	public void OnClickInfinite_Off() {
		PlayerPrefs.SetInt( "ChatInfinite", 0 );
		UpdateChatOption();
	}
	public void OnClickWhisper_On() {
		PlayerPrefs.SetInt( "ChatWhisper", 1 );
		UpdateChatOption();
	}
	public void OnClickWhisper_Off() {
		PlayerPrefs.SetInt( "ChatWhisper", 0 );
		UpdateChatOption();
	}
	public void OnClickMegaPhone_On() {
		PlayerPrefs.SetInt( "ChatMegaPhone", 1 );
		UpdateChatOption();
	}
	public void OnClickMegaPhone_Off() {
		PlayerPrefs.SetInt( "ChatMegaPhone", 0 );
		UpdateChatOption();
	}
	public void OnClickSummon_On() {
		PlayerPrefs.SetInt( "ChatSummon", 1 );
		UpdateChatOption();
	}
	public void OnClickSummon_Off() {
		PlayerPrefs.SetInt( "ChatSummon", 0 );
		UpdateChatOption();
	}

	public void OnClickLang_On( GameObject go ) {
		// The button sits under the row, so the parent's index picks the key; index 0 gives
		// ChatLangConfig00.
		int Idx = go.transform.parent.GetComponent< UIButtonTabIndex >().TabIndex;
		PlayerPrefs.SetInt( string.Format( "ChatLangConfig{0:D2}", Idx ), 1 );
		UpdateLanguage();
	}
	public void OnClickLang_Off( GameObject go ) {
		int Idx = go.transform.parent.GetComponent< UIButtonTabIndex >().TabIndex;
		PlayerPrefs.SetInt( string.Format( "ChatLangConfig{0:D2}", Idx ), 0 );
		UpdateLanguage();
	}

	void UpdateLanguage() {
		// The flag is rebuilt from zero so that turned-off languages drop out.
		GameClient.LangOptionFlag = 0;

		for ( int Idx = 0; Idx < (LangSpriteOn.Length); ++Idx ) {
			string ConfigName = string.Format( "ChatLangConfig{0:D2}", Idx );
			// A missing key defaults to on.
			if ( !PlayerPrefs.HasKey( ConfigName ) ) {
				PlayerPrefs.SetInt( ConfigName, 1 );
			}

			bool bOn = PlayerPrefs.GetInt( ConfigName ) == 1 ? true : false;
			SetCheckBox( LangSpriteOn[Idx], LangSpriteOff[Idx], bOn );
			if ( bOn ) {
				// Each enabled row adds the GameClient.langFlags entry with the same index.
				GameClient.LangOptionFlag |= GameClient.langFlags[Idx];
			}
		}
	}
}
