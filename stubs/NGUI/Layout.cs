// Stands in for NGUI 2.x layout: UIGrid (fixed cells) and UITable (cells sized by their widgets).
// Both place their children when Reposition is called, on Start, and on the frame after
// repositionNow is set.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : NGUIBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted = false;
	public bool hideInactive = true;
	public bool repositionNow = false;

	void Start() { Reposition(); }

	void Update()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>Places the children in rows (or columns) of maxPerLine cells, left to right and
	/// top to bottom from the grid's origin, keeping each child's depth.</summary>
	public void Reposition()
	{
		Transform myTrans = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (t != null && (!hideInactive || t.gameObject.activeSelf)) list.Add(t);
		}
		if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));

		int x = 0, y = 0;
		foreach (Transform t in list)
		{
			float depth = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, depth)
				: new Vector3(cellWidth * y, -cellHeight * x, depth);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}

		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag != null) drag.UpdateScrollbars();
	}
}

public class UITable : NGUIBehaviour
{
	public delegate void OnReposition();
	public enum Direction { Down, Up }

	public int columns = 0;
	public Direction direction = Direction.Down;
	public Vector2 padding = Vector2.zero;
	public bool sorted = false;
	public bool hideInactive = true;
	public bool repositionNow = false;
	public OnReposition onReposition;

	/// <summary>The children that take part in the layout, in order.</summary>
	public List<Transform> children
	{
		get
		{
			List<Transform> list = new List<Transform>();
			Transform myTrans = transform;
			for (int i = 0; i < myTrans.childCount; ++i)
			{
				Transform t = myTrans.GetChild(i);
				if (t != null && t.gameObject != null && (!hideInactive || t.gameObject.activeSelf)) list.Add(t);
			}
			if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
			return list;
		}
	}

	void Start() { Reposition(); }

	void LateUpdate()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	/// <summary>Places the children in rows of `columns` cells (0: one row), each column as wide
	/// and each row as tall as its largest child's widgets, plus padding on every side.</summary>
	public void Reposition()
	{
		List<Transform> list = children;
		if (list.Count == 0) return;
		int cols = columns > 0 ? columns : list.Count;
		int rows = (list.Count + cols - 1) / cols;
		Bounds[] bounds = new Bounds[list.Count];
		float[] colWidth = new float[cols];
		float[] rowHeight = new float[rows];
		for (int i = 0; i < list.Count; ++i)
		{
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(list[i], list[i]);
			Vector3 scale = list[i].localScale;
			b.min = Vector3.Scale(b.min, scale);
			b.max = Vector3.Scale(b.max, scale);
			bounds[i] = b;
			colWidth[i % cols] = Mathf.Max(colWidth[i % cols], b.size.x);
			rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], b.size.y);
		}

		float yOffset = 0f;
		for (int row = 0; row < rows; ++row)
		{
			float xOffset = 0f;
			for (int col = 0; col < cols && row * cols + col < list.Count; ++col)
			{
				int i = row * cols + col;
				Bounds b = bounds[i];
				Vector3 pos = list[i].localPosition;
				pos.x = xOffset + padding.x - b.min.x;
				pos.y = direction == Direction.Down
					? -(yOffset + padding.y + b.max.y)
					: yOffset + padding.y - b.min.y;
				list[i].localPosition = pos;
				xOffset += colWidth[col] + padding.x * 2f;
			}
			yOffset += rowHeight[row] + padding.y * 2f;
		}

		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag != null) drag.UpdateScrollbars();
		if (onReposition != null) onReposition();
	}
}
