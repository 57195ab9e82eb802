// Replacement for NGUI: UIScrollView, a clipped panel whose content moves under its clipping region.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	// The axis along which the content scrolls.
	public enum Movement
	{
		Horizontal,
		Vertical,
	}

	public Movement movement = Movement.Horizontal;

	protected Transform mTrans;
	protected UIPanel mPanel;
	protected Bounds mBounds;
	protected bool bInit = false;
	bool mCalculatedBounds = false;

	// A spring that carries the content back inside the clipping region (RestrictWithinBounds not instant).
	const float springStrength = 13f;
	bool mSpringActive = false;
	Vector3 mSpringTarget;
	float mSpringTime;

	public UIPanel panel
	{
		get
		{
			if (!bInit)
				CacheUI();
			return mPanel;
		}
	}

	// The bounds of the content in the scroll view's own space.
	public virtual Bounds bounds
	{
		get
		{
			if (!bInit)
				CacheUI();
			if (!mCalculatedBounds)
			{
				mCalculatedBounds = true;
				mBounds = NGUIMath.CalculateRelativeWidgetBounds(mTrans, mTrans);
			}
			return mBounds;
		}
	}

	protected virtual void CacheUI()
	{
		mTrans = transform;
		mPanel = GetComponent<UIPanel>();
		if (mPanel == null)
			mPanel = gameObject.AddComponent<UIPanel>();
		bInit = true;
	}

	void Awake()
	{
		if (!bInit)
			CacheUI();
	}

	// Moves the content by relative; the clipping region stays where it is on screen.
	public virtual void MoveRelative(Vector3 relative)
	{
		if (!bInit)
			CacheUI();
		mTrans.localPosition += relative;
		Vector2 offset = mPanel.clipOffset;
		offset.x -= relative.x;
		offset.y -= relative.y;
		mPanel.clipOffset = offset;
	}

	public bool RestrictWithinBounds(bool instant)
	{
		return RestrictWithinBounds(instant, true, true);
	}

	// Moves the content back so that it covers the clipping region (or, where it is smaller, lies
	// inside it), on the axes asked; at once, or by a spring over the next frames.
	public bool RestrictWithinBounds(bool instant, bool horizontal, bool vertical)
	{
		if (!bInit)
			CacheUI();
		Bounds b = bounds;
		Vector4 area = VisibleArea();
		Vector3 constraint = Vector3.zero;
		if (horizontal)
			constraint.x = ConstrainAxis(b.min.x, b.max.x, area.x, area.z);
		if (vertical)
			constraint.y = ConstrainAxis(b.min.y, b.max.y, area.y, area.w);
		if (constraint.x * constraint.x + constraint.y * constraint.y <= 0.1f)
			return false;
		if (instant)
		{
			DisableSpring();
			MoveRelative(constraint);
		}
		else
		{
			mSpringTarget = mTrans.localPosition + constraint;
			mSpringTime = RealTime.time;
			mSpringActive = true;
		}
		return true;
	}

	static float ConstrainAxis(float contentMin, float contentMax, float areaMin, float areaMax)
	{
		bool fits = contentMax - contentMin <= areaMax - areaMin;
		if (fits ? contentMin < areaMin : contentMin > areaMin)
			return areaMin - contentMin;
		if (fits ? contentMax > areaMax : contentMax < areaMax)
			return areaMax - contentMax;
		return 0f;
	}

	// The part of the clipping region that shows content, in the scroll view's space: min x, min y, max x, max y.
	Vector4 VisibleArea()
	{
		Vector4 clip = mPanel.finalClipRegion;
		float hx = clip.z * 0.5f;
		float hy = clip.w * 0.5f;
		if (mPanel.clipping == UIDrawCall.Clipping.SoftClip)
		{
			hx -= mPanel.clipSoftness.x;
			hy -= mPanel.clipSoftness.y;
		}
		return new Vector4(clip.x - hx, clip.y - hy, clip.x + hx, clip.y + hy);
	}

	// Scrolls to a place given as 0..1 on each axis: x 0 shows the content's left edge, 1 its right
	// edge; y 0 shows its top, 1 its bottom.
	public virtual void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		if (!bInit)
			CacheUI();
		DisableSpring();
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y)
			return;
		Vector4 area = VisibleArea();
		float hx = (area.z - area.x) * 0.5f;
		float hy = (area.w - area.y) * 0.5f;
		float cx = Mathf.Lerp(b.min.x + hx, b.max.x - hx, x);
		float cy = Mathf.Lerp(b.max.y - hy, b.min.y + hy, y);
		Vector4 clip = mPanel.finalClipRegion;
		MoveRelative(new Vector3(clip.x - cx, clip.y - cy, 0f));
	}

	// Back to the start: the content's top left corner at the top left of the clipping region.
	public void ResetPosition()
	{
		mCalculatedBounds = false;
		SetDragAmount(0f, 0f, false);
	}

	public void DisableSpring()
	{
		mSpringActive = false;
	}

	void LateUpdate()
	{
		if (!mSpringActive)
			return;
		float now = RealTime.time;
		float delta = now - mSpringTime;
		mSpringTime = now;
		Vector3 before = mTrans.localPosition;
		Vector3 after = Vector3.Lerp(before, mSpringTarget, 1f - (float)System.Math.Exp(-springStrength * delta));
		Vector3 rest = mSpringTarget - after;
		if (rest.x * rest.x + rest.y * rest.y + rest.z * rest.z < 0.01f)
		{
			after = mSpringTarget;
			mSpringActive = false;
		}
		MoveRelative(after - before);
	}
}
