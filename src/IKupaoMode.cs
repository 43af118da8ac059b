/*
 * Base class for a run mode. Update drives a per-frame state machine: AppearTitles and Appear move
 * into GameLoop, GameLoop and Dead switch back and forth by watching Player.Instance.isDead, and
 * Disappear moves into the idle Max state. Each transition calls a virtual hook that subclasses
 * fill in. Start arms the machine and zeroes the elapsed-time clock, Pause and Play freeze and
 * restore Time.timeScale, and Update does nothing while the mode is paused.
 */
using System;
using UnityEngine;

public abstract class IKupaoMode
{
    public enum TransmitTypes
    {
        None,
        Boss,
        Rainbow
    }

    public enum State
    {
        AppearTitles,
        Appear,
        Disappear,
        GameLoop,
        Dead,
        Max
    }
    public enum Types
    {
        Infinite,
        Task
    }

    protected bool m_isPaused = false;
    /// <summary>
    /// Max is the idle state: Update matches no branch for it, so nothing runs until Start sets
    /// AppearTitles.
    /// </summary>
    protected State m_state = State.Max;
    /// <summary>
    /// Time scale saved by Pause for Play to restore; it starts at 1, so calling Play before any
    /// Pause sets normal speed.
    /// </summary>
    private float m_lastTimeScale = 1f;
    private float m_elapsedTime = 0f;
    private TransmitTypes m_transmit = TransmitTypes.None;

    protected IKupaoMode()
    {
    }
    public abstract Types type { get; }
    public float elapsedTime { get { return m_elapsedTime; } }
    public TransmitTypes transmit
    {
        get { return m_transmit; }
        set { m_transmit = value; }
    }

    public virtual void Update()
    {
        if (m_isPaused) { return; }

        // The state is switched before each hook runs, so a hook that assigns m_state itself
        // overrides the GameLoop or Max set here.
        if (m_state == State.AppearTitles)
        {
            m_state = State.GameLoop;
            OnAppearTitles();
        }
        else if (m_state == State.Appear)
        {
            m_state = State.GameLoop;
            OnAppear();
        }
        else if (m_state == State.Disappear)
        {
            m_state = State.Max;
            OnDisapper();
        }
        else if (m_state == State.GameLoop)
        {
            OnGameLoop();
            if (Player.Instance != null && Player.Instance.isDead)
            {
                m_state = State.Dead;
                OnDead();
            }
        }
        else if (m_state == State.Dead)
        {
            // Dead still runs the game loop, so elapsed time keeps growing; once the player is
            // alive again the state returns to GameLoop without any hook.
            OnGameLoop();
            if (Player.Instance != null && !Player.Instance.isDead)
            {
                m_state = State.GameLoop;
            }
        }
    }

    public virtual void Enable(bool val) { }
    public virtual void Prepare() { }
    public virtual void Start()
    {
        m_state = State.AppearTitles;
        m_elapsedTime = 0f;
    }
    public virtual void Play()
    {
        Time.timeScale = m_lastTimeScale;
        m_isPaused = false;
    }
    public virtual void Pause(bool pausePlayer = true, bool pauseCamera = true)
    {
        // This guard keeps a second Pause from saving 0 as the scale that Play will restore.
        if (m_isPaused) { return; }
        this.m_lastTimeScale = Time.timeScale;
        Time.timeScale = 0f;
        m_isPaused = true;
        // 禁用上次场景内存
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }
    protected virtual void OnAppearTitles() { }
    protected virtual void OnAppear() { }
    protected virtual void OnDisapper() { }
    protected virtual void OnGameLoop()
    {
        // Time.deltaTime is scaled, so slowed time also slows this clock.
        m_elapsedTime += Time.deltaTime;
    }
    protected virtual void OnDead() { }
    public virtual void Free() { }
}
