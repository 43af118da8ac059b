// Stand-in for NGUI's UITweener (the real NGUI is not available here): while enabled, moves its
// value from "from" to "to" over duration seconds (real time if ignoreTimeScale, else scaled
// time), then disables itself and runs onFinished. Plays once, forward.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;
    public bool ignoreTimeScale = true;

    [NonSerialized] public List<EventDelegate> onFinished = new List<EventDelegate>();

    private float m_factor;

    public void ResetToBeginning()
    {
        m_factor = 0f;
        OnUpdate(0f);
    }

    public void PlayForward()
    {
        enabled = true;
    }

    protected virtual void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        m_factor = duration > 0f ? Mathf.Min(m_factor + delta / duration, 1f) : 1f;
        OnUpdate(m_factor);
        if (m_factor >= 1f)
        {
            // Disabled before the callbacks run, so one of them may restart this tween.
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }

    // Sets the tweened value at factor 0..1.
    protected abstract void OnUpdate(float factor);
}
