// Stand-in for NGUI's UITweener (the real NGUI is not available here): while enabled, runs for
// duration seconds of real time, then disables itself and runs onFinished. Plays once, forward.
// No layout or caller sets a tween's from/to values, so there is no value to move: a tween here
// only times its slide or fade.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public float duration = 1f;

    [NonSerialized] public List<EventDelegate> onFinished = new List<EventDelegate>();

    private float m_elapsed;

    public void ResetToBeginning()
    {
        m_elapsed = 0f;
    }

    public void PlayForward()
    {
        enabled = true;
    }

    protected virtual void Update()
    {
        m_elapsed += Time.unscaledDeltaTime;
        if (m_elapsed >= duration)
        {
            // Disabled before the callbacks run, so one of them may restart this tween.
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
    }
}
