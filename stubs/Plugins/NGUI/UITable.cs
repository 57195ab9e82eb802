// Replacement for NGUI: UITable, which lays its children out in a table whose cells take each child's own size.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	// Children in a row before the next row starts; 0: all in one row.
	public int columns = 0;
	// Lay the children out in the order of their names rather than their order under the table.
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

	void LateUpdate()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	// Lays the children out from the table's origin rightwards and downwards: each column as wide as
	// its widest child, each row as high as its highest; a child sits at the left of its column and in
	// the middle of its row. Sizes are those of the widgets under each child. An active table that
	// has not started yet does it when it starts.
	public void Reposition()
	{
		if (!mStarted && gameObject.activeInHierarchy)
		{
			repositionNow = true;
			return;
		}
		List<Transform> children = UIGrid.Children(transform, sorted, hideInactive);
		int count = children.Count;
		int cols = columns > 0 ? Mathf.Min(columns, Mathf.Max(count, 1)) : Mathf.Max(count, 1);
		int rows = (count + cols - 1) / cols;
		Bounds[] cell = new Bounds[count];
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[Mathf.Max(rows, 1)];

		for (int i = 0; i < count; ++i)
		{
			Transform t = children[i];
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t, t);
			Vector3 s = t.localScale;
			Vector3 min = new Vector3(b.min.x * s.x, b.min.y * s.y, 0f);
			Vector3 max = new Vector3(b.max.x * s.x, b.max.y * s.y, 0f);
			cell[i] = new Bounds((min + max) * 0.5f, max - min);
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], max.x - min.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], max.y - min.y);
		}

		float top = 0f;
		for (int row = 0; row < rows; ++row)
		{
			float left = 0f;
			for (int col = 0; col < cols && row * cols + col < count; ++col)
			{
				int i = row * cols + col;
				Transform t = children[i];
				Bounds b = cell[i];
				float z = t.localPosition.z;
				float x = left - b.min.x;
				float y = -top - rowHeight[row] * 0.5f - b.center.y;
				t.localPosition = new Vector3(x, y, z);
				left += colWidth[col];
			}
			top += rowHeight[row];
		}
	}
}
