// Stand-in for NGUI's UIButton (the real NGUI is not available here): onClick callbacks run on a
// click while the button is enabled, and the sprite shown in the Normal state (normalSprite).
// A button is disabled through its collider, so a disabled button takes no taps (see UICamera).
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIButton : UIButtonColor
{
    [NonSerialized] public List<EventDelegate> onClick = new List<EventDelegate>();

    [SerializeField] protected string mNormalSprite;

    public string normalSprite
    {
        get
        {
            Init();
            return mNormalSprite;
        }
        set
        {
            Init();
            mNormalSprite = value;
            ApplyState();
        }
    }

    public override bool isEnabled
    {
        get
        {
            if (!enabled)
            {
                return false;
            }
            Collider col = GetComponent<Collider>();
            return col == null || col.enabled;
        }
        set
        {
            if (isEnabled == value)
            {
                return;
            }
            Collider col = GetComponent<Collider>();
            if (col != null)
            {
                col.enabled = value;
            }
            else
            {
                enabled = value;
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
        if (sprite != null && state == State.Normal && !string.IsNullOrEmpty(mNormalSprite))
        {
            sprite.spriteName = mNormalSprite;
        }
    }

    // Sent by UICamera on a click.
    private void OnClick()
    {
        if (isEnabled)
        {
            EventDelegate.Execute(onClick);
        }
    }
}
