// Replacement for NGUI: UIDragScrollView, which hands the drags made on its object to a scroll view.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
	public UIScrollView draggablePanel;

	void OnDrag(Vector2 delta)
	{
		if (!enabled || ScrollView() == null)
			return;
		draggablePanel.MoveRelative(new Vector3(delta.x, delta.y, 0f));
	}

	void OnPress(bool pressed)
	{
		if (!pressed && enabled && ScrollView() != null)
			draggablePanel.RestrictWithinBounds(false);
	}

	// The scroll view set, else the nearest one above this object.
	UIScrollView ScrollView()
	{
		for (Transform t = transform; draggablePanel == null && t != null; t = t.parent)
			draggablePanel = NGUITools.GetExisting<UIScrollView>(t.gameObject);
		return draggablePanel;
	}
}
