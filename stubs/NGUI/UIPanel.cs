// Stand-in for NGUI's UIPanel (the real NGUI is not available here): alpha (0..1), depth and the
// clip region with its offset, kept as set; nothing is clipped or drawn.
using UnityEngine;

public class UIPanel : UIRect
{
    [SerializeField] protected float mAlpha = 1f;
    [SerializeField] protected int mDepth;
    [SerializeField] protected Vector4 mClipRegion;
    [SerializeField] protected Vector2 mClipOffset;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp(value, 0f, 1f); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public Vector4 baseClipRegion
    {
        get { return mClipRegion; }
        set { mClipRegion = value; }
    }

    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set { mClipOffset = value; }
    }
}
