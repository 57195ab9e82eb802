/*
 * Slides a menu between folded (x -225) and open (x 0) with a TweenPosition on each click,
 * flipping the arrow sprite and toggling the item colliders. Awake caches the child parts and
 * snaps to the folded state. A static flag shows the quest new mark on the next click.
 */
using UnityEngine;

public class UIButton_FoldMenu : MonoBehaviour {
	private bool bIsFold = true;

	private Transform cachedTransform;
	private TweenPosition TweenPos;

	public static bool bSetNewQuest;
	private GameObject QuestNewMark;

	private Transform MenuList;

	private Transform BackgroundArrow;

	public void ForceClick() {
		OnClick();
	}
	void OnClick () {
		if ( UIButton.DisableAll ) {
			return;
		}

		bIsFold = !bIsFold;

		if ( bIsFold ) {
			BackgroundArrow.localRotation = Quaternion.Euler( 0.0f, 0.0f, 0.0f );
		}
		else {
			BackgroundArrow.localRotation = Quaternion.Euler( 0.0f, 0.0f, 180.0f );
		}

		// Tweening from the current position keeps a click made mid-tween from jumping back.
		TweenPos.from = cachedTransform.localPosition;
		if ( bIsFold ) {
			TweenPos.to.x = -225;
		}
		else {
			TweenPos.to.x = 0;
		}

		// Each item collider ends up enabled only while the menu is open.
		for ( int i = 0; i < MenuList.childCount; i++ ) {
			if ( MenuList.GetChild( i ).gameObject.collider2D.enabled == bIsFold ) {
				MenuList.GetChild( i ).gameObject.collider2D.enabled = !bIsFold;
			}
		}

		TweenPos.ResetToBeginning();
		TweenPos.Play();

		if ( bSetNewQuest ) {
			QuestNewMark.SetActive( true );
		}
		else if ( QuestNewMark.activeSelf ) {
			QuestNewMark.SetActive( false );
		}
	}
	void Reset() {
		bIsFold = true;

		var pos = new Vector3(-225, 0, 0);
		cachedTransform.localPosition = pos;
		BackgroundArrow.localRotation = Quaternion.Euler( 0.0f, 0.0f, 0.0f );
		TweenPos.from = pos;
		TweenPos.to = pos;
	}
	void Awake() {
		cachedTransform = transform;
		TweenPos = cachedTransform.GetComponent<TweenPosition>();
		MenuList = cachedTransform.FindChild( "MenuList" );
		QuestNewMark = MenuList.transform.FindChild( "Bt_Achive/SpNew" ).gameObject;
		BackgroundArrow = cachedTransform.FindChild( "BtMenu/BackgroundArrow" );
		Reset();
	}
}
