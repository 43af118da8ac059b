// Stand-in for NGUI's UIGrid (the real NGUI is not available here): lays its children out in
// cells of cellWidth x cellHeight, in rows (Horizontal) or columns (Vertical) of maxPerLine
// (0 = one line), sorted by name if sorted, skipping inactive children if hideInactive. It lays
// out when it starts and whenever it is enabled again, then disables itself.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public int maxPerLine;
    public bool sorted;
    public bool hideInactive;

    protected virtual void Start()
    {
        Reposition();
        enabled = false;
    }

    protected virtual void Update()
    {
        Reposition();
        enabled = false;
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
        for (int i = 0; i < children.Count; i++)
        {
            int line = maxPerLine > 0 ? i / maxPerLine : 0;
            int cell = maxPerLine > 0 ? i % maxPerLine : i;
            int x = arrangement == Arrangement.Horizontal ? cell : line;
            int y = arrangement == Arrangement.Horizontal ? line : cell;
            Vector3 pos = children[i].localPosition;
            children[i].localPosition = new Vector3(x * cellWidth, -y * cellHeight, pos.z);
        }
    }
}
