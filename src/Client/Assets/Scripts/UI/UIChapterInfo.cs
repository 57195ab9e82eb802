/*
 * Lays out one chapter page of seven acts, each with two sub-map buttons and a main boss-map
 * button, and locks those beyond the player's current story map. InitUI must run first: it finds
 * Map00 to Map06 and wires all 21 buttons to the lobby controller's OnClickButtonInMap. SetMapInfo
 * then numbers the buttons for a chapter and sets their lock state. SetMyPos parents a marker onto
 * the button for a given map.
 */
using UnityEngine;

public class UIChapterInfo : MonoBehaviour {
	private const int ActNum = 7;
	private const int MapNumPerAct = 3;

	private struct SActInfo {
		public Transform cachedTransform;
		public UIButtonTabIndex[] SubMapIndex;
		public UIButton[] SubMap;

		public UIButton Bt;
		public UISprite SpBossImage;
		public UILabel LbMapName;
		public UIButtonTabIndex BtMapIndex;

		public SActInfo( Transform TrParent ) {
			cachedTransform = TrParent;
			Transform trBt = cachedTransform.FindChild( "BtMapMain" );
			Bt = trBt.GetComponent<UIButton>();
			BtMapIndex = trBt.GetComponent<UIButtonTabIndex>();
			LbMapName = trBt.FindChild( "LbMapName" ).GetComponent<UILabel>();
			SpBossImage = trBt.FindChild( "Character" ).GetComponent<UISprite>();
			SubMap = new UIButton[2];
			SubMapIndex = new UIButtonTabIndex[2];
			SubMapIndex[0] = cachedTransform.FindChild( "BtMap00" ).GetComponent<UIButtonTabIndex>();
			SubMapIndex[1] = cachedTransform.FindChild( "BtMap01" ).GetComponent<UIButtonTabIndex>();
			SubMap[0] = cachedTransform.FindChild( "BtMap00" ).GetComponent<UIButton>();
			SubMap[1] = cachedTransform.FindChild( "BtMap01" ).GetComponent<UIButton>();
		}
	}
	private Transform BGTex;
	private Vector3 DefaultBGLoc;

	private SActInfo[] StageInfos = new SActInfo[ActNum];

	private int CurrentMyAct;

	private System.Text.StringBuilder sb = new System.Text.StringBuilder();
	public void InitUI() {
		BGTex = transform.FindChild( "BGTexture" );
		DefaultBGLoc = BGTex.localPosition;
		for ( int Idx = 0; Idx < StageInfos.Length; Idx++ ) {
			sb.AppendFormat( "Map{0:D2}", Idx );
			StageInfos[Idx] = new SActInfo( transform.FindChild( sb.ToString() ) );
			sb.Length = 0;
		}
		MainLobbyController controller = GameObject.Find( "MainLobbyController" ).GetComponent<MainLobbyController>();
		EventDelegate ED = new EventDelegate();
		ED.Set( controller, "OnClickButtonInMap" );
		for ( int Idx = 0; Idx < StageInfos.Length; Idx++ ) {
			StageInfos[Idx].Bt.onClick.Add( ED );
			StageInfos[Idx].SubMap[0].onClick.Add( ED );
			StageInfos[Idx].SubMap[1].onClick.Add( ED );
		}

		// Maps 1 to 3 give act 1 and maps 4 to 6 give act 2; e.g. map 7 gives (6/3)+1 = 3.
		CurrentMyAct = (( Singleton<AccountInfo>.instance.Account.StoryModeCurrentMap - 1 ) / MapNumPerAct) + 1;
	}
	public void SetMapInfo( int ChapterIndex, float ParentScaleY ) {
		float MultipleHeight = 1.0f - ParentScaleY;
		// Only a parent scale below 1 stretches the page: at 0.8 the y scale becomes 1.2 and
		// everything moves to y -16.
		if ( MultipleHeight > 0.0f ) {
			Vector3 scale = new Vector3( 1.0f, 1.0f + MultipleHeight, 1.0f );
			Vector3 move = Vector3.zero;
			move.y -= 80.0f * MultipleHeight;
			BGTex.localScale = scale;
			BGTex.localPosition = move;
			for ( int Idx = 0; Idx < StageInfos.Length; Idx++ ) {
				StageInfos[Idx].cachedTransform.localScale = scale;
				StageInfos[Idx].cachedTransform.localPosition = move;
			}
		}

		ResChapter res = ResouceManager.instance.GetResChapter( ChapterIndex );
		if ( res == null ) {
			return;
		}
		for ( int Idx = 0; Idx < ActNum; ++Idx ) {
			// Act numbers are the chapter's first act plus the slot, so all 7 slots share one
			// chapter's range.
			int ActNumber = Idx + res.iStartAct;
			sb.AppendFormat( "Act {0}-{1}", ActNumber, MapNumPerAct );
			StageInfos[Idx].LbMapName.text = sb.ToString();
			sb.Length = 0;

			// The main button holds the act's last map and the sub buttons the two before it; e.g.
			// act 2 gives 6, then 4 and 5.
			int MapIndex = ActNumber * MapNumPerAct;
			StageInfos[Idx].BtMapIndex.TabIndex = MapIndex;

			StageInfos[Idx].SubMapIndex[0].TabIndex = MapIndex - 2;
			StageInfos[Idx].SubMapIndex[1].TabIndex = MapIndex - 1;

			// A button is locked when its map index exceeds the player's current map. The boss
			// image is shown only for unlocked main buttons.
			if ( Singleton<AccountInfo>.instance.Account.StoryModeCurrentMap < StageInfos[Idx].BtMapIndex.TabIndex ) {
				StageInfos[Idx].SpBossImage.gameObject.SetActive( false );
				StageInfos[Idx].Bt.isEnabled = false;
			}
			else {
				StageInfos[Idx].Bt.isEnabled = true;
				StageInfos[Idx].SpBossImage.gameObject.SetActive( true );
				ResCreature boss = Singleton<SpawnManager>.instance.GetBossAtStage( ActNumber * MapNumPerAct );
				if ( boss != null ) {
					StageInfos[Idx].SpBossImage.spriteName = boss.IconName;
				}
			}
			for ( int SubIdx = 0; SubIdx < StageInfos[Idx].SubMap.Length; SubIdx++ ) {
				if ( Singleton<AccountInfo>.instance.Account.StoryModeCurrentMap < StageInfos[Idx].SubMapIndex[SubIdx].TabIndex ) {
					StageInfos[Idx].SubMap[SubIdx].isEnabled = false;
				}
				else {
					StageInfos[Idx].SubMap[SubIdx].isEnabled = true;
				}
			}
		}
	}
	public void SetMyPos( GameObject go, int MapIndex ) {
		MapIndex = Mathf.Max( 1, MapIndex );
		int ActNumber = Utility.Game.GetActIndex( MapIndex );
		// The act number minus one, modulo 7, picks the slot on this page.
		ActNumber = (ActNumber - 1) % ActNum;
		// Position within the act: 0 and 1 go to the sub buttons and 2 to the main one; e.g. map 8
		// gives 1, so BtMap01.
		int sub = (MapIndex - 1) % MapNumPerAct;
		Transform target = null;
		if ( sub < (MapNumPerAct - 1) ) {
			target = StageInfos[ActNumber].SubMapIndex[sub].transform;
		}
		else {
			target = StageInfos[ActNumber].Bt.transform;
		}
		// Parenting makes the marker follow the button, sitting 60 units above it.
		go.transform.parent = target;
		go.transform.localPosition = new Vector3( 0.0f, 60.0f, 0.0f );
		go.transform.localScale = Vector3.one;
		if ( go.activeSelf == false ) {
			go.SetActive( true );
		}
	}
}
