// Stand-in for NGUI's UIButton (the real NGUI is not available here): the sprite shown in the
// Normal state (normalSprite, at first the sprite's own) and isEnabled. A button is disabled
// through its collider, so a disabled button takes no taps (see UICamera).
using UnityEngine;

public class UIButton : UIButtonColor
{
    [SerializeField] protected string mNormalSprite;

    public string normalSprite
    {
        set
        {
            Init();
            mNormalSprite = value;
            ApplyState();
        }
    }

    public bool isEnabled
    {
        get { return enabled && GetComponent<Collider>().enabled; }
        set
        {
            if (isEnabled != value)
            {
                GetComponent<Collider>().enabled = value;
            }
        }
    }

    protected override void OnInit()
    {
        base.OnInit();
        UISprite sprite = GetComponent<UISprite>();
        if (sprite != null && string.IsNullOrEmpty(mNormalSprite))
        {
            mNormalSprite = sprite.spriteName;
        }
    }

    protected override void ApplyState()
    {
        base.ApplyState();
        UISprite sprite = GetComponent<UISprite>();
        if (sprite != null && !string.IsNullOrEmpty(mNormalSprite))
        {
            sprite.spriteName = mNormalSprite;
        }
    }
}
