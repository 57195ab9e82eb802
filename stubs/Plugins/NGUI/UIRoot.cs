// Replacement for NGUI: UIRoot, the top of an NGUI hierarchy, with the virtual screen height it lays out for.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}
