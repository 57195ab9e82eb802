/*
 * A badge that is moved onto a hero item to mark it as a selected material, as in a party or
 * arena, or as shared. Awake finds the party and shared sub-badges. Init records the default owner
 * to fall back on. SetSticker_Material and SetSticker reparent the badge under the given item and
 * switch the sub-badges on or off, while Clear hides it and returns it to the default owner.
 */
using UnityEngine;

public class HeroItemSticker : MonoBehaviour {

	GameObject DefaultOwner;
	GameObject Owner = null;

	GameObject SharedSticker = null;

	GameObject PartySticker = null;
	UILabel LabelParty = null;
	UISprite BackgroundParty = null;

	UILabel LabelCenter = null;

	public int DefaultHeight = 27;
	public int ExpandedHeight = 40;

	public GameObject owner { get { return Owner; } }

	void Awake() {
		// Child lookups happen in Awake, so the Shared and Party children, each with a Label and
		// the Party Background, must exist in the prefab.
		SharedSticker = gameObject.transform.FindChild("Shared").gameObject;

		PartySticker = gameObject.transform.FindChild("Party").gameObject;

		BackgroundParty = PartySticker.transform.FindChild("Background").gameObject.GetComponent<UISprite>();
		LabelParty = PartySticker.transform.FindChild("Label").gameObject.GetComponent<UILabel>();

		LabelCenter = SharedSticker.transform.FindChild("Label").gameObject.GetComponent<UILabel>();
	}

	public void Init(GameObject InOwner) {
		Owner = DefaultOwner = InOwner;
		gameObject.transform.parent = Owner.transform;
	}

	public void Clear() {
		if (gameObject.activeSelf) {
			gameObject.SetActive(false);
		}
		// Clear reparents to the default owner, so Init must have run first.
		Owner = DefaultOwner;
		gameObject.transform.parent = Owner.transform;
	}

	public void SetSticker_Material(GameObject InOwner, bool bIsMaterial) {
		// When the item is not a material, the badge is only hidden; its owner and parent stay as
		// they were.
		if (!bIsMaterial) {
			if (gameObject.activeSelf) {
				gameObject.SetActive(false);
			}
			return;
		}

		Owner = InOwner;
		gameObject.transform.parent = Owner.transform;
		// The local transform is reset after reparenting so the badge sits exactly on the new
		// owner's origin, unscaled and unrotated.
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localRotation = Quaternion.identity;
		gameObject.transform.localScale = Vector3.one;

		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}

		if (PartySticker.activeSelf) {
			PartySticker.SetActive(false);
		}
		if (!SharedSticker.activeSelf) {
			SharedSticker.SetActive(true);
		}

		LabelCenter.text = Localization.Get("SelectedMaterial");
	}

	public void SetSticker(GameObject InOwner, byte bJoiningParty, bool bSharedHero) {
		// With nothing to show, the badge is hidden and stays under its current owner.
		if (bJoiningParty == 0 && bSharedHero == false) {
			if (gameObject.activeSelf) {
				gameObject.SetActive(false);
			}
			return;
		}

		Owner = InOwner;
		gameObject.transform.parent = Owner.transform;
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.transform.localRotation = Quaternion.identity;
		gameObject.transform.localScale = Vector3.one;

		if (!gameObject.activeSelf) {
			gameObject.SetActive(true);
		}

		string strParty; 
		// The party background is always set to DefaultHeight in this method.
		int Height = DefaultHeight;
		if (bJoiningParty > 0) {
			if (!PartySticker.activeSelf) {
				PartySticker.SetActive(true);
			}
			// A value of 2 means an arena entry; any other non-zero value means a party.
			if (bJoiningParty == 2) {
				strParty = Localization.Get("JoiningArena");
			}
			else {
				strParty = Localization.Get("JoiningParty");
			}
		}
		else {
			if (PartySticker.activeSelf) {
				PartySticker.SetActive(false);
			}
			strParty = string.Empty;
		}
		LabelParty.text = strParty;
		BackgroundParty.height = Height;

		// for shared
		if (SharedSticker.activeSelf != bSharedHero) {
			SharedSticker.SetActive(bSharedHero);
		}

		if (bSharedHero) {
			LabelCenter.text = Localization.Get("HeroShare");
		}
	}
}
