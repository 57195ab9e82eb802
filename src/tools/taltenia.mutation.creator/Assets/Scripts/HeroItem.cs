/*
 * A clickable hero slot component. It pairs a HeroItemElement for the displayed data with a
 * selection highlight and a bouncing arrow. Awake wires the element to this GameObject and hides
 * the arrow. OnClick forwards the click by SendMessage to Target using the method name in
 * FunctionName.
 */
using UnityEngine;

public class HeroItem : MonoBehaviour {

	//
	// Private attributes
	//
	HeroItemElement hInfoElement = new HeroItemElement();
	//
	// Public attributes
	//
	public bool bSetNewSticker = false;
	public GameObject Target;
	private GameObject 	SelectedSpriteObject;
	private GameObject ArrowObject;
	//
	public string FunctionName = null;

	//
	// Getter & Setter
	//
	public GameObject target { 
		get { return Target; } 
		set { Target = value; }
	}


	//
	// MonoBehaviour functions
	//

	// Awake
	void Awake() {
		hInfoElement.Init(gameObject);

		SelectedSpriteObject = gameObject.transform.FindChild("SP_HeroItemSelect").gameObject;

		ArrowObject = gameObject.transform.FindChild("Arrow").gameObject;
		ArrowObject.SetActive(false);
	}
	// Use this for initialization
	void Start () {
	}

	//
	// Public functions
	//
	public void SelectItem(bool bSelected) {
		// SetActive is skipped when the highlight already matches the requested state.
		if (SelectedSpriteObject.activeSelf == bSelected)
			return;

		SelectedSpriteObject.SetActive(bSelected);
	}

	public void ActiveArrow(bool b) {
		if (ArrowObject.activeSelf != b) {
			ArrowObject.SetActive(b);
		}
		if (b) {
			TweenPosition tp = ArrowObject.GetComponent<TweenPosition>();
			tp.enabled = true;
			// The tween restarts from its start every time the arrow is shown, even if it was
			// already visible.
			tp.ResetToBeginning();
			tp.Play();
		}
	}
	
	public void SetHeroInfo(HeroInfo hi) {
		// Loading new hero data clears the new-sticker flag before the display is refreshed.
		bSetNewSticker = false;

		hInfoElement.SetHeroInfo(hi);
	}
	
	public HeroInfo GetHeroInfo() {
		return hInfoElement.heroInfo;
	}

	public void OnClick() {
		
		// UIButton.DisableAll acts as a global input lock, so every click is ignored while it is
		// set.
		if(UIButton.DisableAll)
			return;

		if (Target != null && FunctionName != null) {
			// The receiving method gets this item's GameObject as its argument, so it can read the
			// hero via GetHeroInfo.
			Target.SendMessage(FunctionName, gameObject);
		}
	}


	public void SetNewSticker() {
	}
	
	public void SetTranscendSticker() {
	}
}
