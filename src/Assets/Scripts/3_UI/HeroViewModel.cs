/*
 * Turns a model around its vertical axis while the pointer is dragged horizontally. Pressed
 * records where the drag started, Update turns the model relative to that point each frame, and
 * Released keeps the reached angle so the next drag continues from it.
 */
using UnityEngine;

public class HeroViewModel : MonoBehaviour
{
	private Vector3 SavedRot;
	private Vector3 InitRot;
	private Vector3 TouchStarted;
	private bool bIsTouch;
	
	void Awake()
	{
		InitRot = SavedRot = gameObject.transform.localEulerAngles;
	}

	public void Reset()
	{
		gameObject.transform.localEulerAngles = SavedRot = InitRot;

		if (gameObject.transform.childCount > 0)
		{
			// Children are destroyed immediately from the last index down, so removing one does
			// not shift the indices still to be visited.
			for (int Index = gameObject.transform.childCount - 1; Index >= 0; --Index)
			{
				Transform tf = gameObject.transform.GetChild(Index);
				DestroyImmediate(tf.gameObject);
			}
		}
	}

	public void Pressed()
	{
		TouchStarted = Input.mousePosition;
		bIsTouch = true;
	}

	public void Released()
	{
		bIsTouch = false;
		SavedRot = gameObject.transform.localEulerAngles;
	}
	// Use this for initialization
	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
		if (bIsTouch == false)
		{
			return;
		}

		Vector3 Dist = Input.mousePosition - TouchStarted;
		// Drag distance is scaled by screen width, so a drag across the full width turns the model
		// 800 degrees; a drag of a quarter width to the right lowers the y angle by 200.
		Dist.x /= Screen.width;
		Dist.x *= 800;

		// Only y follows the drag; x and z stay at the values read in Awake.
		Vector3 EulerAngle = InitRot;
		EulerAngle.y = SavedRot.y - Dist.x;
		gameObject.transform.localEulerAngles = EulerAngle;
	}
}
