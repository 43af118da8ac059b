// Stand-in for NGUI's UILabel (the real NGUI is not available here): text, color (UIWidget),
// outline/gradient colors and spacing, kept as set.
using UnityEngine;

public class UILabel : UIWidget
{
    [SerializeField] protected string mText = "";
    [SerializeField] protected Color mEffectColor = Color.black;
    [SerializeField] protected Color mGradientBottom = Color.white;
    [SerializeField] protected int mSpacingX;
    [SerializeField] protected int mSpacingY;

    public virtual string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }

    public Color effectColor
    {
        get { return mEffectColor; }
        set { mEffectColor = value; }
    }

    public Color gradientBottom
    {
        get { return mGradientBottom; }
        set { mGradientBottom = value; }
    }

    public int spacingX
    {
        get { return mSpacingX; }
        set { mSpacingX = value; }
    }

    public int spacingY
    {
        get { return mSpacingY; }
        set { mSpacingY = value; }
    }
}
