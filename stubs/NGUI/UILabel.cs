// Stand-in for NGUI's UILabel (the real NGUI is not available here): text, color (UIWidget),
// outline/gradient colors and spacing, kept as set.
using UnityEngine;

public class UILabel : UIWidget
{
    public Color effectColor = Color.black;
    public Color gradientBottom = Color.white;
    public int spacingX;
    public int spacingY;

    [SerializeField] protected string mText = "";

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }
}
