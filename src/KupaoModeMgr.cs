/*
 * Holds the active run mode and forwards Update to it each frame. Init stores the mode, resets
 * time scale to 1 and enables multi-touch before enabling the mode. To<T> casts the mode and gives
 * null when it is a different type, and Dispose frees it.
 */
using System;
using UnityEngine;

public class KupaoModeMgr : IDisposable
{
    public Action onAppearTitlesStart;
    private IKupaoMode _kupaoMode;

    public KupaoModeMgr()
    {
    }
    public IKupaoMode KupaoMode { get { return _kupaoMode; } }
    public bool infiniteMode
    {
        get { return _kupaoMode != null && _kupaoMode.type == IKupaoMode.Types.Infinite; }
    }
    public bool taskMode
    {
        get { return _kupaoMode != null && _kupaoMode.type == IKupaoMode.Types.Task; }
    }
    public T To<T>() where T : IKupaoMode
    {
        return _kupaoMode as T;
    }

    public void Init(IKupaoMode mode)
    {
        if (mode == null)
        {
            Logger.Error("mode can not be null.");
        }

        Time.timeScale = 1.0f;
        Input.multiTouchEnabled = true;
        _kupaoMode = mode;
        _kupaoMode.Enable(true);
    }
    public void Dispose()
    {
        _kupaoMode.Free();
    }
    public void Update()
    {
        if (_kupaoMode != null)
        {
            _kupaoMode.Update();
        }
    }
}
