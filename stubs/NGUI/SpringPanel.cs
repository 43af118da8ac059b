// Stand-in for NGUI's SpringPanel (the real NGUI is not available here): while enabled, springs
// the panel on its object toward the local position "target" (real time), shifting the panel's
// clip offset the other way so the content stays in place; calls onFinished once there.
using System;
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target;
    public float strength = 10f;

    [NonSerialized] public OnFinished onFinished;

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null)
        {
            sp = go.AddComponent<SpringPanel>();
        }
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        return sp;
    }

    protected virtual void Update()
    {
        Vector3 before = transform.localPosition;
        float t = 1f - (float)Math.Exp(-strength * Time.unscaledDeltaTime);
        Vector3 after = Vector3.Lerp(before, target, t);
        bool arrived = (target - after).sqrMagnitude < 0.01f;
        if (arrived)
        {
            after = target;
        }
        transform.localPosition = after;

        UIPanel panel = GetComponent<UIPanel>();
        if (panel != null)
        {
            Vector2 offset = panel.clipOffset;
            panel.clipOffset = new Vector2(offset.x - (after.x - before.x), offset.y - (after.y - before.y));
        }

        if (arrived)
        {
            enabled = false;
            if (onFinished != null)
            {
                onFinished();
            }
        }
    }
}
