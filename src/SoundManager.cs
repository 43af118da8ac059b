/*
 * Plays one-shot effects, two looping channels, voice lines and layered background music through
 * AudioSources and MusicLayer clones created as children in Awake. Static entry points forward to
 * the Instance set in Awake and do nothing while it is null. The string overloads load the clip
 * through AssetMgr and play it in the load callback. Music is never started directly: DoPlayMusic
 * and DoPlayInterlude only preload a layer, and Update each frame starts waiting layers, fades
 * between them and rotates the current, next and previous layers. Enable flags persist in
 * PlayerPrefs, raise static events when they change, and Update ducks effect and music volume
 * while a voice plays.
 */
using UnityEngine;

/// <summary>
/// Simple sound manager.
/// </summary>
[RequireComponent(typeof (AudioSource))]
public class SoundManager : MonoBehaviour
{
    // PlayerPrefs Key
    private const string kAudioEnable = "AudioEnable";
    private const string kMusicEnable = "MusicEnable";
    private const string kShockEnable = "ShockEnable";

    #region Singleton
    /// <summary>
    /// Set in Awake to the last SoundManager that woke; every static method checks it for null, so
    /// calls made before Awake are dropped.
    /// </summary>
    public static SoundManager Instance;
    #endregion // Singleton
    #region GameEvents
    public static event System.Action<bool> AudioEnableChangedEvent;
    public static event System.Action<bool> MusicEnableChangedEvent;
    #endregion // GameEvents

    #region Inspector Settings
    /// <summary>
    /// Awake clones this prefab four times, for the current, next, previous and interlude music
    /// layers.
    /// </summary>
    public MusicLayer musicLayerPrefab;
    #endregion // Inspector Settings

    /// <summary>
    /// AudioSource volume ranges from 0 to 1, so with an int argument only 0 (silent) and 1 (full)
    /// are meaningful. The null check covers calls before Awake.
    /// </summary>
    public void SetVoiceVolume(int val)
    {
        if (_voiceSource != null)
        {
            _voiceSource.volume = val;
        }
    }

    /// <summary>
    /// While a voice plays, Update overwrites this source's volume every frame, so a value set here
    /// does not hold during voice lines.
    /// </summary>
    public void SetAudioVolume(int val)
    {
        if (_audioSource != null)
        {
            _audioSource.volume = val;
        }
    }

    /// <summary>
    /// Requires Awake to have created the layers. The value goes only to the layer that is current
    /// now; after SwapMusicLayers another layer becomes current with its own volume.
    /// </summary>
    public void SetMusicVolume(int val)
    {
        _currMusicLayer.volume = val;
    }

    public static void Vibrate()
    {
        // ShockEnable reads true when no Instance exists, so vibration still happens before the
        // manager wakes.
        if (SoundManager.ShockEnable)
        {
            Handheld.Vibrate();
        }
    }


    public static void PlayAudio(string sound)
    {
        Logger.Debug("Play Audio - {0}", sound);
        // Drops a repeat of the same sound within 0.1 s of real time, which timeScale does not
        // affect. Example: "sys_click" plays at 5.00; a request at 5.05 gives 0.05 < 0.1 and is
        // ignored, while one at 5.12 plays.
        if (string.IsNullOrEmpty(sound)
            || (_lastAudio == sound && (Time.realtimeSinceStartup - _lastAudioPlayTime) < 0.1f))
        {
            return;
        }
        Singleton<AssetMgr>.Instance.LoadSound(sound, (AudioClip clip) =>
        {
            // The repeat record is written in the load callback, so it marks when the clip arrived
            // rather than when it was requested.
            _lastAudio = sound;
            _lastAudioPlayTime = Time.realtimeSinceStartup;
            SoundManager.PlayAudio(clip);
        });
    }

    /// <summary>
    /// Same loading path as PlayAudio, but with no repeat filter, and it leaves the repeat record
    /// untouched.
    /// </summary>
    public static void PlayAudioNormally(string sound)
    {
        if (string.IsNullOrEmpty(sound))
        {
            return;
        }
        Singleton<AssetMgr>.Instance.LoadSound(sound, (AudioClip clip) =>
        {
            SoundManager.PlayAudio(clip);
        });
    }

    public static void PlayAudio(AudioClip clip)
    {
        if (Instance != null)
        {
            Instance.DoPlayAudio(clip);
        }
    }

    public static void PlayAudioRandom(AudioClip[] clips)
    {
        if (Instance != null)
        {
            Instance.DoPlayAudioRandom(clips);
        }
    }

    public static void PlayLoopAudio(string sound)
    {
        if (string.IsNullOrEmpty(sound))
        {
            return;
        }
        Singleton<AssetMgr>.Instance.LoadSound(sound, (AudioClip clip) =>
        {
            SoundManager.PlayLoopAudio(clip);
        });
    }

    /// <summary>
    /// Replaces whatever the first loop channel is playing; DoPlayLoopAudio stops the old clip
    /// before assigning the new one.
    /// </summary>
    public static void PlayLoopAudio(AudioClip clip)
    {
        if (Instance != null)
        {
            Instance.DoPlayLoopAudio(clip);
        }
    }

    public static void StopLoopAudioPlay()
    {
        if (Instance != null && Instance._loopAudioSource.isPlaying)
        {
            Instance._loopAudioSource.Stop();
        }
    }

    public static void ResumeLoopAudioPlay()
    {
        // AudioSource.Stop rewinds, so after StopLoopAudioPlay this restarts the clip from its
        // beginning.
        if (Instance != null && !Instance._loopAudioSource.isPlaying)
        {
            Instance._loopAudioSource.Play();
        }
    }
    /// <summary>
    /// A second, independent looping channel, so two loops can play at the same time.
    /// </summary>
    public static void PlayLoopAudio2(string sound)
    {
        if (string.IsNullOrEmpty(sound))
        {
            return;
        }
        Singleton<AssetMgr>.Instance.LoadSound(sound, (AudioClip clip) =>
        {
            SoundManager.PlayLoopAudio2(clip);
        });
    }

    public static void PlayLoopAudio2(AudioClip clip)
    {
        if (Instance != null)
        {
            Instance.DoPlayLoopAudio2(clip);
        }
    }

    public static void StopLoopAudioPlay2()
    {
        if (Instance != null && Instance._loopAudioSource2.isPlaying)
        {
            Instance._loopAudioSource2.Stop();
        }
    }

    public static void ResumeLoopAudioPlay2()
    {
        if (Instance != null && !Instance._loopAudioSource2.isPlaying)
        {
            Instance._loopAudioSource2.Play();
        }
    }

    /// <summary>
    /// A new voice cuts off the previous one, and voice playback depends on the audio flag, not the
    /// music flag.
    /// </summary>
    public static void PlayVoice(string sound)
    {
        if (string.IsNullOrEmpty(sound))
        {
            return;
        }
        Logger.Debug("Play Voice - {0}", sound);
        Singleton<AssetMgr>.Instance.LoadSound(sound, (AudioClip clip) =>
        {
            SoundManager.PlayVoice(clip);
        });
    }

    public static void PlayVoice(AudioClip clip)
    {
        if (Instance != null)
        {
            Instance.DoPlayVoice(clip);
        }
    }

    public static void StopVoicePlay()
    {
        if (Instance != null && Instance._voiceSource.isPlaying)
        {
            Instance._voiceSource.Stop();
        }
    }

    public static void PlayMusic(string sound)
    {
        if (string.IsNullOrEmpty(sound))
        {
            return;
        }
        Logger.Debug("Play Music - {0}", sound);
        Singleton<AssetMgr>.Instance.LoadSound(sound, (AudioClip clip) =>
        {
            SoundManager.PlayMusic(clip);
        });
    }

    /// <summary>
    /// Only preloads the clip onto the current layer, or holds it while music is disabled; Update
    /// starts playback on a later frame.
    /// </summary>
    public static void PlayMusic(AudioClip clip)
    {
        if (Instance != null)
        {
            Instance.DoPlayMusic(clip, false);
        }
    }

    public static void StopMusic()
    {
        if (Instance != null)
        {
            Instance.DoStopMusic();
        }
    }

    /// <summary>
    /// Update gives a waiting interlude priority: it pauses the current music and mutes the other
    /// layers for the interlude's duration.
    /// </summary>
    public static void PlayInterlude(AudioClip clip, bool loop)
    {
        if (Instance != null)
        {
            Instance.DoPlayInterlude(clip, loop);
        }
    }

    public static void StopInterlude()
    {
        if (Instance != null)
        {
            Instance.DoStopInterlude();
        }
    }

    private void Awake()
    {
        SoundManager.Instance = this;

        _cachedTr = this.transform;

        // RequireComponent guarantees this source; it carries the one-shot effects.
        _audioSource = this.GetComponent<AudioSource>();

        // loop audio source
        GameObject loopAudioSrcObj = new GameObject("LoopAudioSource");
        {
            // Every extra source is parented to this object, so LateUpdate's move to the camera
            // carries them along.
            loopAudioSrcObj.transform.parent = this.transform;
            _loopAudioSource = loopAudioSrcObj.AddComponent<AudioSource>();
            _loopAudioSource.loop = true;
            _loopAudioSource.playOnAwake = false;
        }

        GameObject loopAudioSrcObj2 = new GameObject("LoopAudioSource2");
        {
            loopAudioSrcObj2.transform.parent = this.transform;
            _loopAudioSource2 = loopAudioSrcObj2.AddComponent<AudioSource>();
            _loopAudioSource2.loop = true;
            _loopAudioSource2.playOnAwake = false;
        }

        // voice audio source
        GameObject voiceSrcObj = new GameObject("VoiceSource");
        {
            voiceSrcObj.transform.parent = this.transform;
            _voiceSource = voiceSrcObj.AddComponent<AudioSource>();
            _voiceSource.loop = false;
            _voiceSource.playOnAwake = false;
        }

        // music audio sources
        _currMusicLayer = Utils.Instantiate(musicLayerPrefab, this.transform);
        _nextMusicLayer = Utils.Instantiate(musicLayerPrefab, this.transform);
        _prevMusicLayer = Utils.Instantiate(musicLayerPrefab, this.transform);
        _interludeMusicLayer = Utils.Instantiate(musicLayerPrefab, this.transform);

        // Flags are loaded through the private setters, which act only when the value differs from
        // the field's default of true. A stored 0 therefore raises the change event once and
        // writes 0 back; a stored 1 does nothing.
        this.audioEnable = (PlayerPrefs.GetInt(kAudioEnable, 1) == 1);
        this.musicEnable = (PlayerPrefs.GetInt(kMusicEnable, 1) == 1);
        this.shockEnable = (PlayerPrefs.GetInt(kShockEnable, 1) == 1);
    }

    private void Update()
    {
        // Each frame, at most one step runs: start a waiting interlude, or else (with no interlude
        // playing) fade in a waiting current layer, switch to a waiting next layer, or queue a
        // held clip onto the next layer.
        if (_musicEnable)
        {
            if (_interludeMusicLayer.IsWaitingToPlay())
            {
                // 0.1 is passed to Pause, and the two other layers are muted so that only the
                // interlude is heard.
                _currMusicLayer.Pause(0.1f);
                _nextMusicLayer.Mute();
                _prevMusicLayer.Mute();
                _interludeMusicLayer.Play();
            }
            else if (!_interludeMusicLayer.IsPlaying())
            {
                if (_currMusicLayer.IsWaitingToPlay())
                {
                    _currMusicLayer.Play(fadeInDuration);
                }
                else if (_nextMusicLayer.IsWaitingToPlay())
                {
                    int startSampleTime = 0;

                    if (_syncMusicLayer)
                    {
                        // wait until the first current layer finished playing
                        if (_currMusicLayer.numberOfPlays == 0)
                        {
                            return;
                        }
                        else if (_currMusicLayer.clip != null)
                        {
                            startSampleTime = _currMusicLayer.timeSamples;

                            // wait until the near end of current layer play
                            int startSampleRemainTime = _currMusicLayer.clip.samples - startSampleTime;
                            if (startSampleRemainTime > syncQueueSamples)
                            {
                                return;
                            }

                            while (startSampleTime > _nextMusicLayer.clip.samples)
                            {
                                startSampleTime -= _nextMusicLayer.clip.samples;
                            }
                        }
                        startSampleTime += syncDelaySamples;
                    }

                    // With no sync offset computed, startSampleTime stays 0. The old current layer
                    // fades out while the next one fades in, then the layers rotate.
                    if (_currMusicLayer.IsPlaying())
                    {
                        _currMusicLayer.Stop(fadeOutDuration);
                    }

                    _nextMusicLayer.Play(fadeInDuration, startSampleTime);

                    SwapMusicLayers();
                }
                else if (_lastMusicClip != null)
                {
                    // The clip held while music was disabled is preloaded onto the next layer. On
                    // the following frame the next-layer branch fades it in and swaps it to
                    // current.
                    _nextMusicLayer.Preload(_lastMusicClip);
                    _lastMusicClip = null;
                }
            }
        }
        else
        {
            if (_currMusicLayer.IsPlaying())
            {
                // Remembers the track that was playing, so re-enabling music brings it back
                // through the next layer.
                _lastMusicClip = _currMusicLayer.clip;

                _currMusicLayer.Stop(fadeOutDuration);
            }

            if (_interludeMusicLayer.IsPlaying())
            {
                _interludeMusicLayer.Stop(fadeOutDuration);
            }
        }

        if (_voiceSource.isPlaying)
        {
            // Mathf.Lerp(1, 0.5, 0.5) evaluates to 0.75. It is rewritten every frame while the
            // voice plays, so other volume changes are overridden until the voice ends.
            SoundManager.Instance._audioSource.volume = Mathf.Lerp(1, 0.5f, 0.5f);
            SoundManager.Instance._currMusicLayer.volume = Mathf.Lerp(1, 0.5f, 0.5f);
            _voiceDucked = true;
        }
        else if (_voiceDucked)
        {
            // Once the voice ends, both are raised back to 1 once, so a lower volume set while no
            // voice plays stays.
            _voiceDucked = false;
            if (_audioSource.volume < 1)
            {
                _audioSource.volume = 1;
            }
            if (_currMusicLayer.volume < 1)
            {
                _currMusicLayer.volume = 1;
            }
        }
    }

    private void LateUpdate()
    {
        if (Camera.main != null)
        {
            // LateUpdate runs after Update movement, so this object and its child sources sit at
            // the main camera's final position for the frame.
            _cachedTr.position = Camera.main.transform.position;
        }
    }

    private void DoPlayVoice(AudioClip clip)
    {
        if (!_audioEnable || clip == null)
        {
            return;
        }

        if (_voiceSource.isPlaying)
        {
            _voiceSource.Stop();
        }

        _voiceSource.clip = clip;
        _voiceSource.Play();
    }

    private void DoPlayAudio(AudioClip clip)
    {
        if (!_audioEnable || clip == null)
        {
            return;
        }
        _audioSource.loop = false;
        // PlayOneShot lets several effects overlap on one source without replacing its assigned
        // clip.
        _audioSource.PlayOneShot(clip);
    }

    private void DoPlayAudioRandom(AudioClip[] clips)
    {
        if (!_audioEnable || clips.Length <= 0)
        {
            return;
        }
        // The integer overload of Random.Range excludes its maximum, so for three clips the index
        // is 0, 1 or 2 with equal chance.
        AudioClip clip = clips[Random.Range(0, clips.Length)];
        _audioSource.loop = false;
        _audioSource.PlayOneShot(clip);
    }

    private void DoPlayLoopAudio(AudioClip clip)
    {
        if (!_audioEnable || clip == null)
        {
            return;
        }

        if (_loopAudioSource.isPlaying)
        {
            _loopAudioSource.Stop();
        }

        _loopAudioSource.clip = clip;
        _loopAudioSource.Play();
    }

    private void DoPlayLoopAudio2(AudioClip clip)
    {
        if (!_audioEnable || clip == null)
        {
            return;
        }

        if (_loopAudioSource2.isPlaying)
        {
            _loopAudioSource2.Stop();
        }

        _loopAudioSource2.clip = clip;
        _loopAudioSource2.Play();
    }

    private void DoPlayInterlude(AudioClip clip, bool loop)
    {
        // When music is disabled the interlude is dropped, not remembered as DoPlayMusic does.
        if (!_musicEnable)
        {
            return;
        }
        _interludeMusicLayer.Preload(clip, loop);
    }

    private void DoPlayMusic(AudioClip clip, bool syncTime)
    {
        if (clip == null)
        {
            return;
        }

        if (!_musicEnable)
        {
            // A later call while disabled replaces the held clip, so only the latest request
            // survives until music is re-enabled.
            _lastMusicClip = clip;
        }
        else
        {
            _currMusicLayer.Preload(clip);
        }
    }

    private void DoStopInterlude()
    {
        if (_interludeMusicLayer != null)
        {
            _interludeMusicLayer.Stop(fadeOutDuration);
        }
    }

    private void DoStopMusic()
    {
        if (_nextMusicLayer != null)
        {
            _nextMusicLayer.Stop(fadeOutDuration);
        }

        if (_currMusicLayer != null)
        {
            _currMusicLayer.Stop(fadeOutDuration);
        }

        // Clearing the held clip keeps re-enabling music from restarting a track that was stopped
        // on purpose.
        _lastMusicClip = null;
    }

    private void SwapMusicLayers()
    {
        // Rotates the layers: with A current, B next and C previous, B becomes current, C next and
        // A previous. A is then stopped, leaving it free to be the next layer later.
        MusicLayer tempMusicLayer = _currMusicLayer;
        _currMusicLayer = _nextMusicLayer;
        _nextMusicLayer = _prevMusicLayer;
        _prevMusicLayer = tempMusicLayer;

        _prevMusicLayer.Stop();
    }

    private bool audioEnable
    {
        set
        {
            // The event is raised before the field changes, so a handler that reads AudioEnable
            // still sees the old value. Setting the same value neither raises the event nor writes
            // PlayerPrefs.
            if (_audioEnable != value)
            {
                if (AudioEnableChangedEvent != null)
                {
                    AudioEnableChangedEvent(value);
                }
                _audioEnable = value;
                PlayerPrefs.SetInt(kAudioEnable, _audioEnable ? 1 : 0);
            }
        }
        get
        {
            return _audioEnable;
        }
    }
    private bool shockEnable
    {
        set
        {
            if (_shockEnable != value)
            {
                if (AudioEnableChangedEvent != null)
                {
                    AudioEnableChangedEvent(value);
                }
                _shockEnable = value;
                PlayerPrefs.SetInt(kShockEnable, _shockEnable ? 1 : 0);
            }
        }
        get
        {
            return _shockEnable;
        }
    }

    /// <summary>
    /// Without an Instance the setter does nothing and is not persisted, and the getter reports
    /// true.
    /// </summary>
    public static bool AudioEnable
    {
        set
        {
            if (Instance != null)
            {
                Instance.audioEnable = value;
            }
        }
        get
        {
            return (Instance == null) || Instance.audioEnable;
        }
    }

    public static bool ShockEnable
    {
        set
        {
            if (Instance != null)
            {
                Instance.shockEnable = value;
            }
        }
        get
        {
            return (Instance == null) || Instance.shockEnable;
        }
    }

    public AudioSource audioSource
    {
        get
        {
            return _audioSource;
        }
    }

    /// <summary>
    /// The current layer changes on every swap, so callers should read this again rather than keep
    /// the reference.
    /// </summary>
    public static MusicLayer CurrentMusicLayer
    {
        get
        {
            return ((Instance == null) ? null : Instance._currMusicLayer);
        }
    }

    private bool musicEnable
    {
        set
        {
            if (_musicEnable != value)
            {
                if (MusicEnableChangedEvent != null)
                {
                    MusicEnableChangedEvent(value);
                }
                _musicEnable = value;
                PlayerPrefs.SetInt(kMusicEnable, _musicEnable ? 1 : 0);
            }
        }
        get
        {
            return _musicEnable;
        }
    }

    public static bool MusicEnable
    {
        set
        {
            if (Instance != null)
            {
                Instance.musicEnable = value;
            }
        }
        get
        {
            return (Instance == null) || Instance.musicEnable;
        }
    }

    private float soundVolume
    {
        set
        {
            // Written to all four music layers at once; effect, loop and voice sources are not
            // touched.
            _soundVolume = value;
            _currMusicLayer.volume = _soundVolume;
            _nextMusicLayer.volume = _soundVolume;
            _prevMusicLayer.volume = _soundVolume;
            _interludeMusicLayer.volume = _soundVolume;
        }
        get
        {
            return _soundVolume;
        }
    }

    public static float SoundVolume
    {
        set
        {
            if (Instance != null)
            {
                Instance.soundVolume = value;
            }
        }
        get
        {
            // Reports 1 while no Instance exists.
            return ((Instance == null) ? 1 : Instance.soundVolume);
        }
    }

    #region 游戏声音
    /// <summary>
    /// Fade times passed to MusicLayer Play and Stop whenever Update or the stop methods change
    /// layers.
    /// </summary>
    public float fadeInDuration = 0.6f;
    public float fadeOutDuration = 0.6f;
    private float _soundVolume = 1;
    private bool _audioEnable = true;
    private bool _musicEnable = true;
    private bool _shockEnable = true;
    public int syncDelaySamples = 1600;
    public int syncQueueSamples = 800;        // if current music not finished wait to play but time < (queueSamples / audioSampleRate), next music will sync to play
    private bool _syncMusicLayer;
    private MusicLayer _currMusicLayer;
    private MusicLayer _interludeMusicLayer;
    private MusicLayer _nextMusicLayer;
    private MusicLayer _prevMusicLayer;
    private AudioClip _lastMusicClip;
    private bool _voiceDucked;
    int[] _soundIndexArray;

    AudioSource _audioSource;
    AudioSource _loopAudioSource;
    AudioSource _loopAudioSource2;
    AudioSource _voiceSource;

    Transform _cachedTr;

    /// <summary>
    /// Static, so the repeat filter is shared across instances. The empty start value never
    /// matches, because PlayAudio returns early for empty names.
    /// </summary>
    private static float _lastAudioPlayTime = 0;
    private static string _lastAudio = string.Empty;

    /// <summary>
    /// Goes through the one-shot effect path, not the music layers, so it depends on the audio flag
    /// and gets no fade or layer rotation.
    /// </summary>
    public static void PlayResultWndMusic()
    {
        Singleton<AssetMgr>.Instance.LoadSound("bg_3", (AudioClip clip) =>
        {
            PlayAudio(clip);
        });
    }

    public static void PlayBtnClickSnd()
    {
        // These helpers all pass a fixed name to the filtered PlayAudio(string), so calling one
        // twice within 0.1 s plays it once.
        PlayAudio("sys_click");
    }

    public static void PlayErrorNotifySnd()
    {
        PlayAudio("cuowu");
    }

    public static void PlayTixingSnd()
    {
        PlayAudio("tixing");
    }

    public static void PlayCharEquipSnd()
    {
        // PlaySelectSnd uses the same name, so calling it and this helper within 0.1 s of each
        // other plays the sound only once.
        PlayAudio("xuanze");
    }

    public static void PlayCharScrollingSnd()
    {
        PlayAudio("huadong");
    }

    public static void PlayCharUpgradeSnd()
    {
        PlayAudio("shengji");
    }

    public static void PlayFlyAwaySnd()
    {
        PlayAudio("chufa");
    }

    public static void PlayGoldDiamondFlyingSnd()
    {
        PlayAudio("huode");
    }

    public static void PlayColorCoinSnd()
    {
        PlayAudio("caibi");
    }
    public static void PlayBigCoinSnd()
    {
        PlayAudio("dajinbi");
    }

    public static void PlayMagnetSnd()
    {
        PlayAudio("citie");
    }

    public static void PlaySpeedUpFxSnd()
    {
        PlayAudio("jiasu");
    }

    public static void PlayTreasureBoxSnd()
    {
        PlayAudio("baoxiang");
    }

    public static void PlayEatItemSnd()
    {
        PlayAudio("chidaoju");
    }

    public static void PlayFlyingResumeCountDownSnd()
    {
        PlayAudio("jishi");
    }

    public static void PlayJumpSnd()
    {
        PlayAudio("feiyue");
    }

    public static void PlayRainbowLoadingSnd()
    {
        PlayAudio("shangcheng");
    }

    public static void PlayChangeToGoldCoinSnd()
    {
        PlayAudio("bianhuan");
    }
    public static void PlayJiesuanScoreSnd()
    {
        PlayAudio("jisuan");
    }
    public static void PlaySelectSnd()
    {
        PlayAudio("xuanze");
    }

    public static void PlayLuckyWheelStartSnd()
    {
        PlayAudio("zhuanpan");
    }
    #endregion //游戏声音
}
