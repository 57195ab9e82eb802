// Replacement for NGUI: UIAnchor, which keeps its object at a side of the camera's view; here it holds its camera.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public Camera uiCamera;
}
