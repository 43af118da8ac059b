// Stand-in for NGUI's UIBasicSprite (the real NGUI is not available here): the fill amount of a
// filled sprite or texture, 0..1.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
    [SerializeField] protected float mFillAmount = 1f;

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp(value, 0f, 1f); }
    }
}
