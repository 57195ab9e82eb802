/*
 * Holds a map index serialized on a button in the scene.
 */
using UnityEngine;

public class UIButton_InMap : MonoBehaviour {
	[SerializeField]
	public int MapIndex;
}
