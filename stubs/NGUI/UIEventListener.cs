// Stand-in for NGUI's UIEventListener (the real NGUI is not available here): per-object click and
// press callbacks, called when UICamera sends OnClick / OnPress to the object. The drag
// callbacks are kept but never called: the host has no drag.
using System;
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);

    [NonSerialized] public VoidDelegate onClick;
    [NonSerialized] public BoolDelegate onPress;
    [NonSerialized] public VoidDelegate onDragStart;
    [NonSerialized] public VoidDelegate onDragEnd;

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }

    private void OnClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }

    private void OnPress(bool isPressed)
    {
        if (onPress != null)
        {
            onPress(gameObject, isPressed);
        }
    }
}
