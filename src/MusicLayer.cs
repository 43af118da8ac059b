using UnityEngine;

/// <summary>
/// One music track on its own AudioSource, with fades. Preload queues a clip (IsWaitingToPlay);
/// SoundManager starts queued layers from its Update. A pause fades out, keeps the position and
/// queues the layer again. timeSamples and numberOfPlays follow playback at 44100 samples a second.
/// </summary>
public class MusicLayer : MonoBehaviour
{
    private const int SampleRate = 44100;

    public AudioClip clip;
    public string MusicName;
    public int numberOfPlays;
    public int timeSamples;
    public float volume = 1f;

    private AudioSource m_source;
    private bool m_loop = true;
    private bool m_waiting;
    private bool m_muted;
    private float m_fade = 1f;
    private float m_fadeSpeed;
    private float m_position;

    void Awake()
    {
        m_source = GetComponent<AudioSource>();
        m_source.playOnAwake = false;
    }

    public void Preload(AudioClip clip, bool loop = true)
    {
        this.clip = clip;
        MusicName = clip != null ? clip.name : null;
        m_loop = loop;
        m_waiting = clip != null;
        numberOfPlays = 0;
        timeSamples = 0;
    }

    public bool IsWaitingToPlay()
    {
        return m_waiting;
    }

    /// <summary>
    /// A layer fading out already counts as stopped.
    /// </summary>
    public bool IsPlaying()
    {
        return m_source.isPlaying && m_fadeSpeed >= 0f;
    }

    public void Play(float fadeInDuration = 0f)
    {
        Play(fadeInDuration, timeSamples);
    }

    public void Play(float fadeInDuration, int startSampleTime)
    {
        m_waiting = false;
        m_muted = false;
        timeSamples = startSampleTime;
        m_position = startSampleTime;
        m_source.clip = clip;
        m_source.loop = m_loop;
        m_source.Play();
        if (fadeInDuration > 0f)
        {
            m_fade = 0f;
            m_fadeSpeed = 1f / fadeInDuration;
        }
        else
        {
            m_fade = 1f;
            m_fadeSpeed = 0f;
        }
        Apply();
    }

    /// <summary>
    /// Fades out and stops, keeping the position; the layer waits to be played again.
    /// </summary>
    public void Pause(float fadeOutDuration)
    {
        if (IsPlaying())
        {
            m_waiting = true;
            FadeOut(fadeOutDuration);
        }
    }

    public void Stop()
    {
        m_waiting = false;
        m_fadeSpeed = 0f;
        m_source.Stop();
    }

    public void Stop(float fadeOutDuration)
    {
        m_waiting = false;
        if (IsPlaying())
        {
            FadeOut(fadeOutDuration);
        }
    }

    public void Mute()
    {
        m_muted = true;
        Apply();
    }

    private void FadeOut(float duration)
    {
        if (duration > 0f)
        {
            m_fadeSpeed = -1f / duration;
        }
        else
        {
            m_fade = 0f;
            m_fadeSpeed = 0f;
            m_source.Stop();
        }
    }

    void Update()
    {
        float dt = Time.unscaledDeltaTime;
        if (m_fadeSpeed != 0f)
        {
            m_fade += m_fadeSpeed * dt;
            if (m_fade >= 1f)
            {
                m_fade = 1f;
                m_fadeSpeed = 0f;
            }
            else if (m_fade <= 0f)
            {
                m_fade = 0f;
                m_fadeSpeed = 0f;
                m_source.Stop();
            }
        }
        if (m_source.isPlaying && clip != null)
        {
            Advance(dt);
        }
        Apply();
    }

    /// <summary>
    /// Moves the play position on; each pass through the clip counts one play. A clip without
    /// samples ends at once unless it loops.
    /// </summary>
    private void Advance(float dt)
    {
        if (clip.samples <= 0)
        {
            if (!m_loop)
            {
                ++numberOfPlays;
                m_source.Stop();
            }
            return;
        }
        m_position += dt * SampleRate;
        while (m_position >= clip.samples)
        {
            ++numberOfPlays;
            if (!m_loop)
            {
                m_position = 0f;
                m_source.Stop();
                break;
            }
            m_position -= clip.samples;
        }
        timeSamples = (int)m_position;
    }

    private void Apply()
    {
        m_source.volume = m_muted ? 0f : volume * m_fade;
    }
}
