// Stand-in for NGUI's UIWidget (the real NGUI is not available here): color, alpha, size.
// Nothing is drawn, so there is no draw call and no art to size to.
using System;
using UnityEngine;

public class UIWidget : UIRect
{
    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;

    // Set by the renderer in NGUI; nothing renders here, so it stays null.
    [NonSerialized] public UIDrawCall drawCall;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public int width
    {
        get { return mWidth; }
        set { mWidth = value; }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = value; }
    }

    public virtual Texture mainTexture
    {
        get { return null; }
        set { }
    }

    // Sizes the widget to its art; there is no art here, so the size stays as set.
    public virtual void MakePixelPerfect()
    {
    }
}
