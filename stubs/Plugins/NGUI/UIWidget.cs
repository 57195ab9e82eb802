// Replacement for NGUI: UIWidget, the base of everything NGUI draws (colour, alpha, size, pivot, depth).
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	protected Color mColor = Color.white;
	protected Pivot mPivot = Pivot.Center;
	protected int mWidth = 100;
	protected int mHeight = 100;
	protected int mDepth = 0;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public virtual int width
	{
		get { return mWidth; }
		set { mWidth = Mathf.Max(value, 2); }
	}

	public virtual int height
	{
		get { return mHeight; }
		set { mHeight = Mathf.Max(value, 2); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	// Changing the pivot keeps the widget where it is on screen: the transform moves by the
	// difference of the two pivot points, as NGUI does.
	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value)
				return;
			Vector2 before = NGUIMath.GetPivotOffset(mPivot);
			Vector2 after = NGUIMath.GetPivotOffset(value);
			mPivot = value;
			Transform t = transform;
			if (t != null)
			{
				Vector3 s = t.localScale;
				Vector3 pos = t.localPosition;
				pos.x += (after.x - before.x) * width * s.x;
				pos.y += (after.y - before.y) * height * s.y;
				t.localPosition = pos;
			}
		}
	}

	public GameObject cachedGameObject
	{
		get { return gameObject; }
	}

	public Transform cachedTransform
	{
		get { return transform; }
	}

	// The draw call that renders this widget: nothing is rendered here, so there is none.
	public UIDrawCall drawCall
	{
		get { return null; }
	}

	// The widget's rectangle in its own transform's space: x0, y0, x1, y1.
	internal Vector4 localRect
	{
		get
		{
			Vector2 offset = NGUIMath.GetPivotOffset(mPivot);
			float x0 = -offset.x * width;
			float y0 = -offset.y * height;
			return new Vector4(x0, y0, x0 + width, y0 + height);
		}
	}

	// Subclasses (CUIDownloadTexture) call these from their own.
	protected virtual void OnEnable()
	{
	}

	protected virtual void OnDisable()
	{
	}
}
