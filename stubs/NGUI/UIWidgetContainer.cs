// Stand-in for NGUI's UIWidgetContainer (the real NGUI is not available here): base of buttons,
// progress bars, grids and tables; lays out a grid's or table's children.
using System;
using UnityEngine;

public abstract class UIWidgetContainer : MonoBehaviour
{
    // Puts the children (only the active ones if activeOnly) in one row from x = 0, each cellWidth
    // of the one before to its right.
    protected void LayOutInRow(bool activeOnly, Func<Transform, float> cellWidth)
    {
        float x = 0f;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (activeOnly && !child.gameObject.activeSelf)
            {
                continue;
            }
            child.localPosition = new Vector3(x, 0f, child.localPosition.z);
            x += cellWidth(child);
        }
    }
}
