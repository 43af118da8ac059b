// Stand-in for NGUI's SpringPanel (the real NGUI is not available here): while enabled, springs
// the panel on its object toward a local position (real time), shifting the panel's clip offset
// the other way so the content stays in place; calls onFinished once there.
using System;
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    private const float Strength = 8f;

    private Vector3 m_target;
    private OnFinished m_onFinished;

    public static void Begin(GameObject go, Vector3 pos, OnFinished onFinished)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null)
        {
            sp = go.AddComponent<SpringPanel>();
        }
        sp.m_target = pos;
        sp.m_onFinished = onFinished;
        sp.enabled = true;
    }

    protected virtual void Update()
    {
        Vector3 before = transform.localPosition;
        float t = 1f - (float)Math.Exp(-Strength * Time.unscaledDeltaTime);
        Vector3 after = Vector3.Lerp(before, m_target, t);
        bool arrived = (m_target - after).sqrMagnitude < 0.01f;
        if (arrived)
        {
            after = m_target;
        }
        transform.localPosition = after;

        UIPanel panel = GetComponent<UIPanel>();
        Vector2 offset = panel.clipOffset;
        panel.clipOffset = new Vector2(offset.x - (after.x - before.x), offset.y - (after.y - before.y));

        if (arrived)
        {
            enabled = false;
            if (m_onFinished != null)
            {
                m_onFinished();
            }
        }
    }
}
