// Stand-in for NGUI's EventDelegate (the real NGUI is not available here): a callback kept in a
// UITweener's onFinished list and run when the tween ends.
using System.Collections.Generic;

public class EventDelegate
{
    public delegate void Callback();

    private readonly Callback m_callback;

    public EventDelegate(Callback call)
    {
        m_callback = call;
    }

    // Runs a copy of the list, so a callback may add to it or restart the tween that owns it.
    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate d in list.ToArray())
        {
            d.m_callback();
        }
    }
}
