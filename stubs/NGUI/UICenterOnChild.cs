// Stand-in for NGUI's UICenterOnChild (the real NGUI is not available here): on the frame after it
// is enabled, picks the active child nearest the centre of the panel above it (centeredObject)
// and springs the panel to centre it (SpringPanel), calling onFinished when the spring arrives.
// Positions are summed local positions up to the panel (unit scale assumed; nothing is drawn).
using System;
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
    [NonSerialized] public SpringPanel.OnFinished onFinished;

    private GameObject m_centered;
    private bool m_pending;

    public GameObject centeredObject
    {
        get { return m_centered; }
    }

    protected virtual void OnEnable()
    {
        m_pending = true;
    }

    protected virtual void Update()
    {
        if (m_pending)
        {
            m_pending = false;
            Recenter();
        }
    }

    private void Recenter()
    {
        UIPanel panel = null;
        for (Transform t = transform.parent; t != null && panel == null; t = t.parent)
        {
            panel = t.GetComponent<UIPanel>();
        }
        Vector4 clip = panel.baseClipRegion;
        Vector2 offset = panel.clipOffset;
        float centerX = clip.x + offset.x;
        float centerY = clip.y + offset.y;

        Transform best = null;
        Vector3 bestPos = Vector3.zero;
        float bestDist = float.MaxValue;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            Vector3 pos = Vector3.zero;
            for (Transform t = child; t != null && t != panel.transform; t = t.parent)
            {
                pos = pos + t.localPosition;
            }
            float dx = pos.x - centerX;
            float dy = pos.y - centerY;
            float dist = dx * dx + dy * dy;
            if (dist < bestDist)
            {
                bestDist = dist;
                best = child;
                bestPos = pos;
            }
        }
        m_centered = best != null ? best.gameObject : null;
        if (best == null)
        {
            return;
        }
        Vector3 from = panel.transform.localPosition;
        Vector3 target = new Vector3(from.x - (bestPos.x - centerX), from.y - (bestPos.y - centerY), from.z);
        SpringPanel.Begin(panel.gameObject, target, onFinished);
    }
}
