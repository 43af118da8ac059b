// Stand-in for NGUI's UIScrollView (the real NGUI is not available here): ResetPosition puts the
// scrolled panel back where it started (position and clip offset as the object was made);
// DisableSpring stops a running SpringPanel. onDragStarted is kept but never called: the host
// has no drag.
using System;
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public delegate void OnDragNotification();

    [NonSerialized] public OnDragNotification onDragStarted;

    private bool m_remembered;
    private Vector3 m_startPosition;
    private Vector2 m_startClipOffset;

    protected virtual void Awake()
    {
        Remember();
    }

    public void ResetPosition()
    {
        Remember();
        DisableSpring();
        transform.localPosition = m_startPosition;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            panel.clipOffset = m_startClipOffset;
        }
    }

    public void DisableSpring()
    {
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null)
        {
            sp.enabled = false;
        }
    }

    private void Remember()
    {
        if (m_remembered)
        {
            return;
        }
        m_remembered = true;
        m_startPosition = transform.localPosition;
        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            m_startClipOffset = panel.clipOffset;
        }
    }
}
