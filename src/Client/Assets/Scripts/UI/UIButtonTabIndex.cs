/*
 * Holds an integer index that click handlers read to tell buttons apart.
 */
using UnityEngine;

public class UIButtonTabIndex : MonoBehaviour {
	[SerializeField]
	public int TabIndex;
}
