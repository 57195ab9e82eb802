/*
 * Shows the infinite tower as a scrolling list of layers, top layer first, with the player's
 * profile placed at the current layer. Start looks up the UI parts and the tower start protocol.
 * Each later OnEnable sets the profile icon, reads the current floor, and starts the draggable
 * list with TowerMaxLayer + 1 rows. The list calls NotifyCreateTowerLayer and
 * NotifyUpdateTowerLayer for rows and NotifyChangeTowerBound for its edges, and row friend data
 * comes from the start protocol.
 */
using UnityEngine;

///==============================================================================
/// Infinite Tower Lobby Scene
///==============================================================================
public class InfiniteTowerUI : MainUIParent {

	public struct STowerFriendInfo {
		public string UID;
		public int Stage;
	}
	private const int	Range			= 4;
	/// <summary>
	/// Replaced in Start by the maximum from the resource manager.
	/// </summary>
	private int			TowerMaxLayer	= 99;
	private int			TowerLowLayer;
	private MainLobbyController				MainUICtrl;
	private Webprotocol_InfiniteTowerStart		EnterPtc;

	private bool	bInitUI	= false;
	private int		CurrentLayer;
	private UIDraggablePanelEx	PnDrag 			= null;
	private UIPanel				PnDragList 		= null;
	private UIGrid				GridList		= null;
	private GameObject			DummyTop		= null;
	private GameObject			TowerLayerBase	= null;
	private GameObject	MyProfile;
	private UISprite 	SpMyProfile;
	private Vector3		vMyPos;

	/// <summary>
	/// Seven decoration sprites picked by layer modulo 7; filled in Start.
	/// </summary>
	private string[] decoImage = new string[7];

	/// <summary>
	/// Layer 1, layers 2 to 30, layers 31 to TowerMaxLayer, and anything else each get their own
	/// sprite; with a maximum of 99, layer 100 gets the last.
	/// </summary>
	public string GetImage(int Layer){
		if( Layer == 1  ) return "Infinite_1layer";
		if( Layer  > 1  && Layer < 31  ) return "Infinite_2layer";
		if( Layer  >30 && Layer < TowerMaxLayer + 1 ) return "Infinite_31layer";
		return "Infinite_layer100";
	}
	public string GetDecoImage(int Layer) {
		if (Layer > 30 && Layer < TowerMaxLayer + 1) {
			// Layers above 30 cycle through the seven sprites; e.g. layer 31 gives 31 % 7 = 3, and
			// layer 35 gives 0.
			return decoImage[Layer % 7];
		}
		// The row just above the top layer gets the flag; every other layer gets an empty name.
		if (Layer == TowerMaxLayer + 1) {
			return "Infinite_Flag";
		}
		return string.Empty;
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start () {
		MainUICtrl = GameObject.Find ("MainLobbyController").GetComponent <MainLobbyController>();

		decoImage[0] = "Infinite_BBUL";
		decoImage[1] = "Infinite_bloodBBUL";
		decoImage[2] = "Infinite_Dragon";
		decoImage[3] = "Infinite_Eagle";
		decoImage[4] = "Infinite_Gagoil";
		decoImage[5] = "Infinite_Lion";
		decoImage[6] = "Infinite_Skeletone";

		TowerMaxLayer = ResouceManager.instance.GetInfiniteMaxLayer ();
		TowerLowLayer	= 0;
		PnDragList			= transform.FindChild ("Anchor/TowerPanel/DragTower").GetComponent <UIPanel>();
		// Ratio of the screen aspect to 16:9; at 16:9 it is 1 and the clip height stays, at 4:3 it
		// is 0.75 and the height grows 1.25 times, and wider screens never shrink it.
		float fSourceRate	= 1f * Screen.width / (8 * Screen.height / 4.5f);
		Vector4 vRange = PnDragList.clipRange;
		vRange.w	*= Mathf.Max (1, 2 - fSourceRate);
		PnDragList.clipRange = vRange;
		PnDrag				= PnDragList.GetComponent<UIDraggablePanelEx> ();
		GridList			= PnDragList.transform.FindChild ("TowerGrid").GetComponent<UIGrid> ();
		// 나.
		MyProfile			= GridList.transform.FindChild ("MyPos").gameObject;
		SpMyProfile			= MyProfile.transform.FindChild ("SpUserImage").GetComponent<UISprite>();
		vMyPos				= MyProfile.transform.localPosition;
		DummyTop			= GridList.transform.FindChild ("DummyTop01").gameObject;
		TowerLayerBase		= GridList.transform.FindChild ("TowerLayer_Base").gameObject;
		
		EnterPtc			= (Webprotocol_InfiniteTowerStart)Singleton<WebClientController>.instance.GetProtocol(typeof(Webprotocol_InfiniteTowerStart));
		
		// OnEnable does nothing until this is set, since Unity calls OnEnable before Start on the
		// first activation.
		bInitUI				= true;
	}
	/// <summary>
	/// Raises the create tower layer event.
	/// </summary>
	/// <param name="item">Item.</param>
	private void NotifyCreateTowerLayer (UIListItem item) {
		UITowerLayerItem script		= item.Target.GetComponent<UITowerLayerItem> ();
		if (script != null)
			script.InitUI (this, MainUICtrl);
	}
	/// <summary>
	/// Raises the update tower layer event.
	/// </summary>
	/// <param name="item">Item.</param>
	/// <param name="index">Index.</param>
	private void NotifyUpdateTowerLayer (UIListItem item, int index) {
		UITowerLayerItem script		= item.Target.GetComponent<UITowerLayerItem> ();
		if (script != null) {
			// Row indexes count down from the top, so index 0 is TowerMaxLayer and the last of the
			// TowerMaxLayer + 1 rows is layer 0.
			int layer	= TowerMaxLayer - index;
			script.SetDefaultData (layer);
			// friends info.
			script.FriendList.Clear ();
			if (EnterPtc.fInfos.ContainsKey(layer)) {
				for (int i = 0; i < EnterPtc.fInfos[layer].Count; i++)
					script.FriendList.Add (EnterPtc.fInfos [layer] [i]);
			}
			// True for layers at or above CurrentLayer, e.g. with CurrentLayer 5, layer 5 passes
			// and layer 4 does not.
			script.SetData(CurrentLayer < layer + 1);
		}
	}
	private void NotifyChangeTowerBound () {
		// The profile background's width shifts both end templates left and widens the clip by the
		// same amount.
		GameObject goTmp							= MyProfile.transform.FindChild ("SpBG").gameObject;
		float fWidth								= goTmp.GetComponent<UISprite>().width;
		
		Vector3 vLocalPos							= PnDrag.tmFirstItemTemplate.localPosition;
		vLocalPos.x									-= fWidth;
		vLocalPos.y									-= (2 * GridList.cellHeight - DummyTop.GetComponent<UISprite>().height);
		PnDrag.tmFirstItemTemplate.localPosition	= vLocalPos;
		
		vLocalPos									= PnDrag.tmLastItemTemplate.localPosition;
		vLocalPos.y									-= GridList.cellHeight;
		// The tower base sits one cell below the last template, and the last template then moves
		// down by the base collider's height less one cell.
		TowerLayerBase.transform.localPosition		= vLocalPos;
		vLocalPos.y									-= (TowerLayerBase.GetComponent<BoxCollider2D>().size.y - 1 * GridList.cellHeight);
		vLocalPos.x									-= fWidth;
		PnDrag.tmLastItemTemplate.localPosition		= vLocalPos;
		
		Vector4 vTmp								= PnDragList.GetComponent<UIPanel>().clipRange;
		vTmp.z										+= fWidth;
		PnDragList.GetComponent<UIPanel>().clipRange= vTmp;
	}
	/// <summary>
	/// Raises the enable event.
	/// </summary>
	private void OnEnable () {
		if (bInitUI == false)
			return;
		
		// The icon follows the account's shared hero; with no resource it is cleared.
		ResCreature res	= ResouceManager.instance.GetRes (Singleton<AccountInfo>.instance.Account.SharedHeroResIndex);
		if (res != null)
				SpMyProfile.spriteName = res.IconName;
			else
				SpMyProfile.spriteName = string.Empty;

		// During the tutorial, opening the tower sends a tutorial update; the step advances only
		// on error code 0.
		if (PopupUI_Tutorial2.bStartingNow) {
			Singleton<WebClientController>.instance.RequestProtocol (typeof(WebProtocol_TutorialUpdate), AckTutorial, AckTutorial);
		}
		Singleton<AdFrescaHandler>.instance.ShowMarketingMoment();
		// Without a usable web client the floor falls back to 20; either way it is capped at
		// TowerMaxLayer + 1.
		if ( Singleton<WebClientController>.instance.IsUsable ) {
			CurrentLayer		= Singleton<AccountInfo>.instance.Account.InfinityTowerCurrentFloor;
		} else {
			CurrentLayer		= 20;
		}
		CurrentLayer			= Mathf.Min (TowerMaxLayer + 1, CurrentLayer);
		// The list is started again on every enable, one row per layer from 0 to TowerMaxLayer.
		PnDrag.Init (TowerMaxLayer + 1 , NotifyUpdateTowerLayer, NotifyCreateTowerLayer, NotifyChangeTowerBound);
		UpdateMyPos();
	}

	private void AckTutorial (int iErrorCode) {
		if (iErrorCode == 0)
			Singleton_PrefabUI<PopupUI_Tutorial2>.instance.ProcessStep();
	}

	public override void OnCloseUI () {
		gameObject.SetActive (false);
	}

	private void UpdateMyPos () {
		vMyPos.x	= -280f;
		// The profile is placed at the current layer's row counted from the top; e.g. with maximum
		// 99, floor 1 is 99 cells down and floor 99 is 1 cell down.
		vMyPos.y	= -GridList.cellHeight * (TowerMaxLayer - (CurrentLayer - 1));
		MyProfile.transform.localPosition	= vMyPos;
		// From layer TowerMaxLayer - 1 up, the drag amount is set with 0 as second value; below
		// that it is 1, and from floor 3 the list moves by -(CurrentLayer - 2) cell heights, e.g.
		// floor 10 moves 8 cells.
		if ( CurrentLayer >= TowerMaxLayer - 1)
			PnDrag.SetDragAmount ( 0, 0, false );
		else {
			PnDrag.SetDragAmount ( 0, 1, false );
			if ( CurrentLayer >= 3) {
				Vector3 vTmpPos	= Vector3.zero;
				vTmpPos.y		= -GridList.cellHeight * (CurrentLayer - 1 - 1);
				PnDrag.MoveRelative ( vTmpPos );
			}
		}
	}
}
