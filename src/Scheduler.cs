using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Delayed calls. The delay is in milliseconds of unscaled time, so slow motion does not stretch
/// it. Framework.Update runs the ones that are due.
/// </summary>
public static class Scheduler
{
    private class Event
    {
        public float dueTime;
        public FunctionPointer action;
    }

    private static List<Event> s_events = new List<Event>();

    public static void RegisterEvent(float delayMilliseconds, FunctionPointer action)
    {
        s_events.Add(new Event { dueTime = Time.unscaledTime + delayMilliseconds / 1000f, action = action });
    }

    public static void Update()
    {
        List<Event> due = s_events.FindAll(e => e.dueTime <= Time.unscaledTime);
        s_events.RemoveAll(e => due.Contains(e));
        foreach (Event e in due)
        {
            e.action();
        }
    }
}
