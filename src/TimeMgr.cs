using UnityEngine;

/// <summary>
/// Game time as the engine reports it for the current frame.
/// </summary>
public static class TimeMgr
{
    public static float deltaTime
    {
        get { return Time.deltaTime; }
    }

    public static float time
    {
        get { return Time.time; }
    }
}
