// Stand-in for NGUI's UIPanel (the real NGUI is not available here): depth and the clip region
// with its offset, kept as set; nothing is clipped or drawn.
using UnityEngine;

public class UIPanel : UIRect
{
    public int depth;
    public Vector4 baseClipRegion;
    public Vector2 clipOffset;
}
