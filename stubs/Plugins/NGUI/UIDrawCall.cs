// Replacement for NGUI: UIDrawCall, one batch of a panel's widgets sent to the renderer (none are made here: nothing renders).
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
	public enum Clipping
	{
		None,
		AlphaClip,
		SoftClip,
	}

	int mRenderQueue = 3000;

	public int renderQueue
	{
		get { return mRenderQueue; }
		set { mRenderQueue = value; }
	}
}
