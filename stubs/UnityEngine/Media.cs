// Stand-in for Unity's animation, audio, rendering and camera components: they keep the state the game reads (nothing is drawn or heard).
using System.Collections.Generic;

namespace UnityEngine
{
    // Legacy Animation: nothing is drawn and no caller asks what plays, so playing keeps no state.
    public class Animation : Behaviour
    {
        public void Play()
        {
        }

        public void Play(string animation)
        {
        }

        public void Stop()
        {
        }
    }

    public struct AnimatorStateInfo
    {
        internal string m_name;
        internal float m_normalizedTime;

        // "State" or "Layer.State".
        public bool IsName(string name)
        {
            if (m_name == null || name == null)
            {
                return false;
            }
            return name == m_name || (name.EndsWith("." + m_name) && name.Length > m_name.Length + 1);
        }

        public float normalizedTime
        {
            get { return m_normalizedTime; }
        }

        // No layout describes a clip as looping.
        public bool loop
        {
            get { return false; }
        }
    }

    // Animator: the current state name and its normalized time, advanced by deltaTime * speed each frame
    // (every clip is taken to last 1 s). Layouts may set m_events: the clips' animation events,
    // "State@time=Method", sent to the object when the state's time passes time.
    public class Animator : Behaviour, ITicking
    {
        [SerializeField] internal string[] m_events = new string[0];
        [SerializeField] internal float m_speed = 1f;
        internal string m_state;
        internal float m_normalizedTime;

        public float speed
        {
            get { return m_speed; }
            set { m_speed = value; }
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (m_state != stateName)
                {
                    m_normalizedTime = 0f;
                }
            }
            else
            {
                m_normalizedTime = normalizedTime;
            }
            m_state = stateName;
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer)
        {
            m_state = stateName;
            m_normalizedTime = 0f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { m_name = m_state, m_normalizedTime = m_normalizedTime };
        }

        public void Update(float deltaTime)
        {
            float before = m_normalizedTime;
            m_normalizedTime += deltaTime * m_speed;
            foreach (string e in m_events)
            {
                int at = e.IndexOf('@');
                int eq = e.IndexOf('=');
                float time = float.Parse(e.Substring(at + 1, eq - at - 1), System.Globalization.CultureInfo.InvariantCulture);
                if (e.Substring(0, at) == m_state && before < time && m_normalizedTime >= time)
                {
                    gameObject.SendMessage(e.Substring(eq + 1), null);
                }
            }
        }

        void ITicking.Tick(float deltaTime)
        {
            Update(deltaTime);
        }
    }

    // A blank clip: 1 s of silence at 44100 samples a second.
    public class AudioClip : Object
    {
        internal const float Length = 1f;

        internal AudioClip()
        {
        }

        public int samples
        {
            get { return 44100; }
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; }
    }

    // Keeps clip, volume, loop and play state; a non-looping clip stops after its length in unscaled time.
    public class AudioSource : Behaviour, ITicking
    {
        [SerializeField] internal AudioClip m_clip;
        [SerializeField] internal float m_volume = 1f;
        [SerializeField] internal bool m_loop;
        [SerializeField] internal bool m_playOnAwake = true;
        internal bool m_playing;
        internal float m_time;

        public AudioClip clip
        {
            get { return m_clip; }
            set { m_clip = value; }
        }

        public float volume
        {
            get { return m_volume; }
            set { m_volume = Mathf.Clamp(value, 0f, 1f); }
        }

        public bool loop
        {
            get { return m_loop; }
            set { m_loop = value; }
        }

        public bool playOnAwake
        {
            get { return m_playOnAwake; }
            set { m_playOnAwake = value; }
        }

        public bool isPlaying
        {
            get { return m_playing; }
        }

        public void Play()
        {
            m_playing = m_clip != null;
            m_time = 0f;
        }

        public void Stop()
        {
            m_playing = false;
            m_time = 0f;
        }

        // Nothing is heard: a one-shot leaves no state.
        public void PlayOneShot(AudioClip clip)
        {
        }

        void ITicking.Tick(float deltaTime)
        {
            if (!m_playing || m_clip == null)
            {
                m_playing = false;
                return;
            }
            m_time += Time.unscaledDeltaTime;
            if (m_time >= AudioClip.Length)
            {
                if (m_loop)
                {
                    m_time %= AudioClip.Length;
                }
                else
                {
                    m_playing = false;
                    m_time = 0f;
                }
            }
        }
    }

    public class Camera : Behaviour
    {
        private static readonly List<Camera> s_all = new List<Camera>();

        public Camera()
        {
            lock (s_all)
            {
                s_all.RemoveAll(c => c.m_destroyed);
                s_all.Add(this);
            }
        }

        // The first enabled, active camera in the scene whose object is tagged "MainCamera" (layout: `PATH.tag = MainCamera`).
        public static Camera main
        {
            get
            {
                lock (s_all)
                {
                    foreach (Camera c in s_all)
                    {
                        GameObject go = c.m_gameObject;
                        if (!c.m_destroyed && go != null && go.m_inScene && c.m_enabled && go.m_tag == "MainCamera" && go.activeInHierarchy)
                        {
                            return c;
                        }
                    }
                    return null;
                }
            }
        }

        // Settings that only a drawing camera would use.
        public int cullingMask { get; set; }
        public float depth { get; set; }
        public float farClipPlane { get; set; }
        public float nearClipPlane { get; set; }
        public float fieldOfView { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; }
    }

    public class Texture : Object
    {
        internal Texture()
        {
        }
    }

    // Blank: only the name is kept.
    public class Texture2D : Texture
    {
        internal Texture2D()
        {
        }
    }

    public class Material : Object
    {
        internal Material()
        {
        }

        public Texture mainTexture { get; set; }
        public int renderQueue { get; set; }

        // Shader values: nothing is drawn, so none is kept.
        public void SetFloat(string name, float value)
        {
        }

        public void SetVector(string name, Vector4 vector)
        {
        }
    }

    public class Renderer : Component
    {
        [SerializeField] internal Material[] m_materials = new Material[0];

        public Material sharedMaterial
        {
            get { return m_materials.Length > 0 ? m_materials[0] : null; }
        }

        // Set by layouts (`PATH.sharedMaterials = a, b`).
        public Material[] sharedMaterials
        {
            get { return (Material[])m_materials.Clone(); }
            set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
    }

    // Nothing is drawn and no caller asks how far the particles are, so playing keeps no state.
    public class ParticleSystem : Component
    {
        public void Play()
        {
        }

        public void Stop()
        {
        }

        public void Simulate(float t, bool withChildren, bool restart)
        {
        }
    }
}
