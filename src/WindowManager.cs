using System;
using System.Collections.Generic;

/// <summary>
/// Keeps every live window. Global windows (Register) stay for the whole game; all others belong
/// to the current game state and are released when it exits. Open windows get OnUpdate each frame.
/// </summary>
public class WindowManager : Singleton<WindowManager>
{
    private List<WindowBase> m_windows = new List<WindowBase>();
    private List<WindowBase> m_opened = new List<WindowBase>();
    private HashSet<string> m_global = new HashSet<string>();

    public void Register(string name)
    {
        m_global.Add(name);
        GetWindow(name);
    }

    /// <summary>
    /// The window of that class name, made if it does not exist yet.
    /// </summary>
    public WindowBase GetWindow(string name)
    {
        Type type = Type.GetType(name);
        if (type == null)
        {
            Logger.Error("WindowManager - unknown window {0}", name);
            return null;
        }
        return (WindowBase)typeof(SingletonWindow<>).MakeGenericType(type).GetProperty("Instance").GetValue(null);
    }

    /// <summary>
    /// Names of the open windows, the most recently opened last.
    /// </summary>
    public List<string> OpenedWindows()
    {
        return m_opened.ConvertAll(w => w.Bundle);
    }

    public void Update()
    {
        foreach (WindowBase window in m_opened.ToArray())
        {
            if (window.IsOpened)
            {
                window.Tick();
            }
        }
    }

    internal void Add(WindowBase window)
    {
        m_windows.Add(window);
    }

    internal void SetOpened(WindowBase window, bool opened)
    {
        m_opened.Remove(window);
        if (opened)
        {
            m_opened.Add(window);
        }
    }

    internal void ReleaseStateWindows()
    {
        foreach (WindowBase window in m_windows.ToArray())
        {
            if (!m_global.Contains(window.GetType().Name))
            {
                Release(window);
            }
        }
    }

    private void Release(WindowBase window)
    {
        m_windows.Remove(window);
        m_opened.Remove(window);
        window.Release();
    }
}
