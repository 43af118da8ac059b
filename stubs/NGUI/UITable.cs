// Stand-in for NGUI's UITable (the real NGUI is not available here): Reposition lays the active
// children out downward in rows of "columns" (0 = one column per child, a single row), each cell
// as large as the child's widget plus padding on every side, so hidden children leave no gap.
using System.Collections.Generic;
using UnityEngine;

public class UITable : UIWidgetContainer
{
    public int columns;
    public Vector2 padding;
    public bool sorted;
    public bool hideInactive = true;

    protected virtual void Start()
    {
        Reposition();
    }

    public void Reposition()
    {
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!hideInactive || child.gameObject.activeSelf)
            {
                children.Add(child);
            }
        }
        if (sorted)
        {
            children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        }

        int cols = columns > 0 ? columns : Mathf.Max(children.Count, 1);
        int rows = (children.Count + cols - 1) / cols;
        float[] colWidth = new float[cols];
        float[] rowHeight = new float[rows];
        for (int i = 0; i < children.Count; i++)
        {
            UIWidget w = children[i].GetComponent<UIWidget>();
            if (w != null)
            {
                colWidth[i % cols] = Mathf.Max(colWidth[i % cols], w.width);
                rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], w.height);
            }
        }

        float y = 0f;
        for (int r = 0; r < rows; r++)
        {
            float x = 0f;
            for (int c = 0; c < cols && r * cols + c < children.Count; c++)
            {
                Transform child = children[r * cols + c];
                child.localPosition = new Vector3(x + padding.x, -(y + padding.y), child.localPosition.z);
                x += colWidth[c] + padding.x * 2f;
            }
            y += rowHeight[r] + padding.y * 2f;
        }
    }
}
