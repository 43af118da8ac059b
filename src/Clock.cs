using System;
using UnityEngine;

/// <summary>
/// Game clock in Unix seconds. It starts from the device clock and follows the engine's real
/// time; once the server time arrives (SetGameTime) it counts on from that instead.
/// </summary>
public class Clock : Singleton<Clock>
{
    private long m_baseSeconds;
    private float m_baseRealtime;
    private bool m_synchronized;

    public Clock()
    {
        m_baseSeconds = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        m_baseRealtime = Time.realtimeSinceStartup;
    }

    public long seconds
    {
        get { return m_baseSeconds + (long)(Time.realtimeSinceStartup - m_baseRealtime); }
    }

    /// <summary>
    /// Local date and time now.
    /// </summary>
    public DateTime dateTime
    {
        get { return Utils.UnixEpoch.AddSeconds(seconds).ToLocalTime(); }
    }

    /// <summary>
    /// Local date and time of a Unix timestamp.
    /// </summary>
    public DateTime GetTime(int timestamp)
    {
        return Utils.UnixEpoch.AddSeconds(timestamp).ToLocalTime();
    }

    public void SetGameTime(int timestamp)
    {
        m_baseSeconds = timestamp;
        m_baseRealtime = Time.realtimeSinceStartup;
        m_synchronized = true;
        Logger.Debug("Clock synchronized to {0}", timestamp);
    }

    public bool IsTimeSynchronized()
    {
        return m_synchronized;
    }
}
