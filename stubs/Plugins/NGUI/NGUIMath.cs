// Replacement for NGUI: NGUIMath, the geometry of widgets (pivot offsets, bounds of widget hierarchies).
using UnityEngine;

public static class NGUIMath
{
	// Where the pivot sits in the widget's rectangle: 0,0 bottom left to 1,1 top right.
	internal static Vector2 GetPivotOffset(UIWidget.Pivot pivot)
	{
		Vector2 v = Vector2.zero;
		if (pivot == UIWidget.Pivot.Top || pivot == UIWidget.Pivot.Center || pivot == UIWidget.Pivot.Bottom)
			v.x = 0.5f;
		else if (pivot == UIWidget.Pivot.TopRight || pivot == UIWidget.Pivot.Right || pivot == UIWidget.Pivot.BottomRight)
			v.x = 1f;
		if (pivot == UIWidget.Pivot.Left || pivot == UIWidget.Pivot.Center || pivot == UIWidget.Pivot.Right)
			v.y = 0.5f;
		else if (pivot == UIWidget.Pivot.TopLeft || pivot == UIWidget.Pivot.Top || pivot == UIWidget.Pivot.TopRight)
			v.y = 1f;
		return v;
	}

	// The bounds, in relativeTo's space, of the active widgets under content (content included).
	internal static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
	{
		bool any = false;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		Encapsulate(ref b, ref any, relativeTo, content, false);
		return b;
	}

	// The game's own addition: the bounds, in relativeTo's space, of the widgets under first and
	// under last, whether those are active or not (a list's first and last item templates).
	public static Bounds CalculateRelativeWidgetBoundEx(Transform relativeTo, Transform first, Transform last)
	{
		bool any = false;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		if (first != null)
			Encapsulate(ref b, ref any, relativeTo, first, true);
		if (last != null)
			Encapsulate(ref b, ref any, relativeTo, last, true);
		return b;
	}

	static void Encapsulate(ref Bounds b, ref bool any, Transform relativeTo, Transform content, bool includeInactive)
	{
		UIWidget[] widgets = content.GetComponentsInChildren<UIWidget>(includeInactive);
		if (widgets == null)
			return;
		foreach (UIWidget w in widgets)
		{
			if (!includeInactive && !w.enabled)
				continue;
			Vector4 r = w.localRect;
			AddPoint(ref b, ref any, ToSpace(w.transform, relativeTo, new Vector3(r.x, r.y, 0f)));
			AddPoint(ref b, ref any, ToSpace(w.transform, relativeTo, new Vector3(r.z, r.w, 0f)));
			AddPoint(ref b, ref any, ToSpace(w.transform, relativeTo, new Vector3(r.x, r.w, 0f)));
			AddPoint(ref b, ref any, ToSpace(w.transform, relativeTo, new Vector3(r.z, r.y, 0f)));
		}
	}

	static void AddPoint(ref Bounds b, ref bool any, Vector3 p)
	{
		if (!any)
		{
			b = new Bounds(p, Vector3.zero);
			any = true;
		}
		else
		{
			b.Encapsulate(p);
		}
	}

	// A point in t's local space, carried up the hierarchy into the space of ancestor (world space
	// when ancestor is not above t).
	internal static Vector3 ToSpace(Transform t, Transform ancestor, Vector3 p)
	{
		for (; t != null && t != ancestor; t = t.parent)
		{
			Vector3 s = t.localScale;
			p = t.localRotation * new Vector3(p.x * s.x, p.y * s.y, p.z * s.z) + t.localPosition;
		}
		return p;
	}
}
