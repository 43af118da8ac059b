// Stand-in for NGUI's UIProgressBar (the real NGUI is not available here): a value clamped to 0..1.
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
    [SerializeField] protected float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set { mValue = Mathf.Clamp(value, 0f, 1f); }
    }
}
