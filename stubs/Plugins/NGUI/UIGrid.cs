// Replacement for NGUI: UIGrid, which lays its children out in cells of a fixed size, row by row or column by column.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	// Cells in a row (Horizontal) or a column (Vertical) before the next one starts; 0: no limit.
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	// Lay the children out in the order of their names rather than their order under the grid.
	public bool sorted = false;
	// Leave out the inactive children (they take no cell).
	public bool hideInactive = true;
	// Set to lay the children out again on the next update.
	public bool repositionNow = false;

	bool mStarted = false;

	void Start()
	{
		mStarted = true;
		Reposition();
	}

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	// Places each child at its cell: the first at 0,0, the next cellWidth to the right (Horizontal)
	// or cellHeight down (Vertical), a new line after maxPerLine cells. An active grid that has not
	// started yet does it when it starts.
	public void Reposition()
	{
		if (!mStarted && gameObject.activeInHierarchy)
		{
			repositionNow = true;
			return;
		}
		int x = 0;
		int y = 0;
		foreach (Transform t in Children(transform, sorted, hideInactive))
		{
			float z = t.localPosition.z;
			if (arrangement == Arrangement.Horizontal)
				t.localPosition = new Vector3(cellWidth * x, -cellHeight * y, z);
			else
				t.localPosition = new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}

	// The children to lay out, in order.
	internal static List<Transform> Children(Transform parent, bool sorted, bool hideInactive)
	{
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < parent.childCount; ++i)
		{
			Transform t = parent.GetChild(i);
			if (hideInactive && !t.gameObject.activeSelf)
				continue;
			list.Add(t);
		}
		if (sorted)
			list.Sort((a, b) => string.Compare(a.name, b.name));
		return list;
	}
}
