// Replacement for NGUI: UIPanel, the group of widgets drawn together, with its alpha and clipping region.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	float mAlpha = 1f;
	UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	Vector2 mClipOffset = Vector2.zero;
	Vector2 mClipSoftness = new Vector2(4f, 4f);

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public UIDrawCall.Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	// The clipping region as set: centre x, y and width, height, in the panel's local space.
	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Vector2 clipSoftness
	{
		get { return mClipSoftness; }
		set { mClipSoftness = value; }
	}

	// How far the clipping region has been moved from clipRange (a scroll view moves it as it scrolls).
	internal Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	// The clipping region in effect: clipRange moved by the clip offset.
	public Vector4 finalClipRegion
	{
		get { return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w); }
	}

	public Transform cachedTransform
	{
		get { return transform; }
	}

	// The panel that draws what is at trans: the nearest UIPanel on it or above it. Where there
	// is none, one is added to the top of the hierarchy, as NGUI makes one.
	public static UIPanel Find(Transform trans)
	{
		Transform top = trans;
		for (Transform t = trans; t != null; t = t.parent)
		{
			UIPanel panel = NGUITools.GetExisting<UIPanel>(t.gameObject);
			if (panel != null)
				return panel;
			top = t;
		}
		if (top == null)
			return null;
		return top.gameObject.AddComponent<UIPanel>();
	}
}
