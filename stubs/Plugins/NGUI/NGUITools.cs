// Replacement for NGUI: NGUITools, helpers for the scene graph: adding children, layers, destroying, colliders.
using UnityEngine;

public static class NGUITools
{
	// A copy of prefab under parent, at its origin with no rotation and unit scale, on parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	// Puts go and everything under it on the layer.
	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; ++i)
			SetLayer(t.GetChild(i).gameObject, layer);
	}

	// Destroys at the end of the frame; a GameObject leaves its parent at once.
	public static void Destroy(Object obj)
	{
		if (obj == null)
			return;
		GameObject go = obj as GameObject;
		if (go != null)
			go.transform.parent = null;
		Object.Destroy(obj);
	}

	public static void DestroyImmediate(Object obj)
	{
		if (obj != null)
			Object.DestroyImmediate(obj);
	}

	// Fits the size of the object's box collider to the widgets on it and under it.
	public static void UpdateWidgetCollider(GameObject go)
	{
		if (go == null)
			return;
		BoxCollider2D box = GetExisting<BoxCollider2D>(go);
		if (box == null)
			return;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform, go.transform);
		box.size = new Vector2(b.size.x, b.size.y);
	}

	// The first T on the object, or null: unlike GetComponent, which adds a missing component to a
	// blank placeholder, it never adds one.
	internal static T GetExisting<T>(GameObject go) where T : Component
	{
		T[] found = go.GetComponents<T>();
		return found.Length > 0 ? found[0] : null;
	}
}
