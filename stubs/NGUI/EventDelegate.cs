// Stand-in for NGUI's EventDelegate (the real NGUI is not available here): a callback kept in a
// list (UITweener.onFinished, UIButton.onClick) and run when the list is executed.
using System.Collections.Generic;

public class EventDelegate
{
    public delegate void Callback();

    private readonly Callback m_callback;

    public EventDelegate(Callback call)
    {
        m_callback = call;
    }

    public void Execute()
    {
        if (m_callback != null)
        {
            m_callback();
        }
    }

    // Runs a copy of the list, so a callback may add to it or restart the tween that owns it.
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        foreach (EventDelegate d in list.ToArray())
        {
            if (d != null)
            {
                d.Execute();
            }
        }
    }
}
