// Stand-in for NGUI's UITable (the real NGUI is not available here): Reposition lays the active
// children out in one row, each as wide as its widget, so hidden children leave no gap.
using UnityEngine;

public class UITable : UIWidgetContainer
{
    protected virtual void Start()
    {
        Reposition();
    }

    public void Reposition()
    {
        LayOutInRow(true, child =>
        {
            UIWidget widget = child.GetComponent<UIWidget>();
            return widget != null ? widget.width : 0f;
        });
    }
}
