// Stand-in for Unity's animation, audio, rendering and camera components: they keep their state (nothing is drawn or heard).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    // Legacy Animation: which clip plays; a clip is taken to last 1 s (looping clips: see m_loop).
    public class Animation : Behaviour, IEnumerable, ITicking
    {
        [SerializeField] internal string m_clip = "";
#pragma warning disable CS0649 // set by layouts
        [SerializeField] internal bool m_loop;
#pragma warning restore CS0649
        internal string m_playing;
        internal float m_time;

        internal bool isPlaying
        {
            get { return m_playing != null; }
        }

        public bool Play()
        {
            return Play(m_clip);
        }

        public bool Play(string animation)
        {
            m_playing = animation ?? "";
            m_time = 0f;
            return true;
        }

        public void Stop()
        {
            m_playing = null;
            m_time = 0f;
        }

        void ITicking.Tick(float deltaTime)
        {
            if (m_playing == null)
            {
                return;
            }
            m_time += deltaTime;
            if (!m_loop && m_time >= 1f)
            {
                m_playing = null;
            }
        }

        public IEnumerator GetEnumerator()
        {
            List<string> clips = new List<string>();
            if (!string.IsNullOrEmpty(m_clip))
            {
                clips.Add(m_clip);
            }
            return clips.GetEnumerator();
        }
    }

    public struct AnimatorStateInfo
    {
        internal string m_name;
        internal float m_normalizedTime;
        internal bool m_loop;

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

        public bool loop
        {
            get { return m_loop; }
        }
    }

    // Animator: the current state name and its normalized time, advanced by deltaTime * speed each frame
    // (every clip is taken to last 1 s). Layouts may set m_defaultState, m_loopStates and m_events: the
    // clips' animation events, "State@time=Method", sent to the object when the state's time passes time.
    public class Animator : Behaviour, ITicking
    {
        [SerializeField] internal string m_defaultState = "";
        [SerializeField] internal string[] m_loopStates = new string[0];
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
            string state = m_state ?? m_defaultState;
            return new AnimatorStateInfo
            {
                m_name = state,
                m_normalizedTime = m_normalizedTime,
                m_loop = System.Array.IndexOf(m_loopStates, state) >= 0
            };
        }

        public void Update(float deltaTime)
        {
            float before = m_normalizedTime;
            m_normalizedTime += deltaTime * m_speed;
            string state = m_state ?? m_defaultState;
            foreach (string e in m_events)
            {
                int at = e.IndexOf('@');
                int eq = e.IndexOf('=');
                float time = float.Parse(e.Substring(at + 1, eq - at - 1), System.Globalization.CultureInfo.InvariantCulture);
                if (e.Substring(0, at) == state && before < time && m_normalizedTime >= time)
                {
                    gameObject.SendMessage(e.Substring(eq + 1), null, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        void ITicking.Tick(float deltaTime)
        {
            Update(deltaTime);
        }
    }

    // A silent clip: its length is what m_samples / m_frequency says (1 s by default).
    public class AudioClip : Object
    {
        internal int m_samples = 44100;
        internal int m_frequency = 44100;

        internal AudioClip()
        {
        }

        public int samples
        {
            get { return m_samples; }
        }

        internal float length
        {
            get { return m_frequency <= 0 ? 0f : (float)m_samples / m_frequency; }
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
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
            if (m_time >= m_clip.length)
            {
                if (m_loop && m_clip.length > 0f)
                {
                    m_time %= m_clip.length;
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

        [SerializeField] internal int m_cullingMask = -1;
        [SerializeField] internal float m_depth;
        [SerializeField] internal float m_farClipPlane = 1000f;
        [SerializeField] internal float m_nearClipPlane = 0.3f;
        [SerializeField] internal float m_fieldOfView = 60f;
        [SerializeField] internal bool m_orthographic;
        [SerializeField] internal float m_orthographicSize = 5f;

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

        public int cullingMask { get { return m_cullingMask; } set { m_cullingMask = value; } }
        public float depth { get { return m_depth; } set { m_depth = value; } }
        public float farClipPlane { get { return m_farClipPlane; } set { m_farClipPlane = value; } }
        public float nearClipPlane { get { return m_nearClipPlane; } set { m_nearClipPlane = value; } }
        public float fieldOfView { get { return m_fieldOfView; } set { m_fieldOfView = value; } }
        public bool orthographic { get { return m_orthographic; } set { m_orthographic = value; } }
        public float orthographicSize { get { return m_orthographicSize; } set { m_orthographicSize = value; } }
    }

    public class Texture : Object
    {
        internal int m_width;
        internal int m_height;

        internal Texture()
        {
        }
    }

    // Blank: only the name and the size are kept.
    public class Texture2D : Texture
    {
        internal Texture2D(int width, int height)
        {
            m_width = width;
            m_height = height;
        }
    }

    public class Material : Object
    {
        [SerializeField] internal Texture m_mainTexture;
        [SerializeField] internal int m_renderQueue = 2000;
        internal readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
        internal readonly Dictionary<string, Vector4> m_vectors = new Dictionary<string, Vector4>();

        internal Material()
        {
        }

        public Texture mainTexture { get { return m_mainTexture; } set { m_mainTexture = value; } }
        public int renderQueue { get { return m_renderQueue; } set { m_renderQueue = value; } }

        public void SetFloat(string name, float value)
        {
            m_floats[name] = value;
        }

        public void SetVector(string name, Vector4 vector)
        {
            m_vectors[name] = vector;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] internal Material[] m_materials = new Material[0];

        public Material sharedMaterial
        {
            get { return m_materials.Length > 0 ? m_materials[0] : null; }
            set
            {
                if (m_materials.Length == 0)
                {
                    m_materials = new Material[1];
                }
                m_materials[0] = value;
            }
        }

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

    public class ParticleSystem : Component
    {
        internal bool m_playing;
        internal float m_time;

        public void Play()
        {
            m_playing = true;
        }

        public void Stop()
        {
            m_playing = false;
        }

        public void Simulate(float t, bool withChildren, bool restart)
        {
            m_time = restart ? t : m_time + t;
            if (withChildren)
            {
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
                {
                    if (child != this)
                    {
                        child.m_time = restart ? t : child.m_time + t;
                    }
                }
            }
        }
    }
}
