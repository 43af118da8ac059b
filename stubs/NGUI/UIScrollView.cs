// Stand-in for NGUI's UIScrollView (the real NGUI is not available here): ResetPosition puts the
// scrolled panel on its object back where it started (position and clip offset at Awake);
// DisableSpring stops a running SpringPanel. onDragStarted is kept but never called: the host
// has no drag.
using System;
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public delegate void OnDragNotification();

    [NonSerialized] public OnDragNotification onDragStarted;

    private Vector3 m_startPosition;
    private Vector2 m_startClipOffset;

    protected virtual void Awake()
    {
        m_startPosition = transform.localPosition;
        m_startClipOffset = GetComponent<UIPanel>().clipOffset;
    }

    public void ResetPosition()
    {
        DisableSpring();
        transform.localPosition = m_startPosition;
        GetComponent<UIPanel>().clipOffset = m_startClipOffset;
    }

    public void DisableSpring()
    {
        SpringPanel sp = GetComponent<SpringPanel>();
        if (sp != null)
        {
            sp.enabled = false;
        }
    }
}
