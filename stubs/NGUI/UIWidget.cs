// Stand-in for NGUI's UIWidget (the real NGUI is not available here): color, alpha, size.
// Nothing is drawn, so there is no draw call and no art to size to.
using System;
using UnityEngine;

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public int width = 100;
    public int height = 100;

    // Set by the renderer in NGUI; nothing renders here, so it stays null.
    [NonSerialized] public UIDrawCall drawCall;

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    // Sizes the widget to its art; there is no art here, so the size stays as set.
    public void MakePixelPerfect()
    {
    }
}
