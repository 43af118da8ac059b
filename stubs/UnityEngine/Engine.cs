// Not Unity API: the host hook that drives the engine stand-in (reset, scene loads, frames, lookups by path).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal static int s_buildDepth;
        internal static readonly List<GameObject> s_roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<Component> s_ticking = new List<Component>();
        private static readonly List<KeyValuePair<Object, double>> s_pendingDestroy = new List<KeyValuePair<Object, double>>();
        private static readonly List<SceneLoad> s_sceneLoads = new List<SceneLoad>();

        private sealed class SceneLoad
        {
            internal string name;
            internal AsyncOperation op;
            internal int framesLeft;
            internal int frames;
        }

        // Every exception thrown by game code that the engine caught (Unity logs them and goes on).
        public static readonly List<Exception> Exceptions = new List<Exception>();

        // Set by Application.Quit(); the host reads it.
        public static bool QuitRequested { get; internal set; }

        public static string AssetsPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("GAME_ASSETS");
                return string.IsNullOrEmpty(env) ? Path.Combine(AppContext.BaseDirectory, "assets") : env;
            }
        }

        public static IReadOnlyList<GameObject> Roots
        {
            get { return s_roots.FindAll(go => !go.m_destroyed); }
        }

        // Destroys every object and resets time, input, scene and player-prefs state (tests call it first).
        public static void Reset()
        {
            foreach (GameObject root in s_roots.ToArray())
            {
                DestroyNow(root);
            }
            s_roots.Clear();
            s_behaviours.Clear();
            s_coroutines.Clear();
            s_ticking.Clear();
            s_pendingDestroy.Clear();
            s_sceneLoads.Clear();
            s_buildDepth = 0;
            Layouts.Reset();
            Time.Reset();
            Input.Reset();
            Random.seed = 0;
            PlayerPrefs.Load();
            QuitRequested = false;
            Exceptions.Clear();
        }

        // What Application.LoadLevel does: destroys the roots not kept by DontDestroyOnLoad, builds assets/scenes/<name>.txt.
        public static void LoadScene(string name)
        {
            // Unity carries out a LoadLevel only at the end of the current frame, so code after
            // the call still sees the old scene. Here the old roots are destroyed and the new
            // scene is built before this method returns.
            foreach (GameObject root in s_roots.ToArray())
            {
                if (!root.m_dontDestroyOnLoad)
                {
                    DestroyNow(root);
                }
            }
            Time.LevelLoaded();
            Layouts.BuildScene(name);
        }

        internal static AsyncOperation LoadSceneAsync(string name, int frames)
        {
            SceneLoad load = new SceneLoad { name = name, op = new AsyncOperation(), framesLeft = frames, frames = frames };
            s_sceneLoads.Add(load);
            return load.op;
        }

        // One frame: Start, Update, coroutines, animators and audio sources, LateUpdate, end-of-frame coroutines, destroys, scene loads.
        public static void Frame()
        {
            if (WWW.s_pending > 0)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(Time.FrameSeconds));
            }
            // Unity's player loop also runs FixedUpdate steps, physics and OnGUI each frame. This
            // loop names none of them and reaches scripts only through Start, Update and
            // LateUpdate via Lifecycle.
            Time.Advance();
            Input.BeginFrame();
            Lifecycle.RunStarts();
            Lifecycle.RunUpdates("Update");
            Coroutines.RunPhase(false);
            foreach (Component c in s_ticking.ToArray())
            {
                if (!c.m_destroyed && c.m_gameObject.activeInHierarchy && (!(c is Behaviour b) || b.m_enabled))
                {
                    ((ITicking)c).Tick(Time.deltaTime);
                }
            }
            Lifecycle.RunUpdates("LateUpdate");
            Coroutines.RunPhase(true);
            ProcessDestroys();
            foreach (SceneLoad load in s_sceneLoads.ToArray())
            {
                load.framesLeft--;
                if (load.framesLeft > 0)
                {
                    load.op.m_progress = 0.9f * (load.frames - load.framesLeft) / load.frames;
                    continue;
                }
                s_sceneLoads.Remove(load);
                LoadScene(load.name);
                load.op.Complete();
            }
        }

        // seconds * 40 frames.
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.FrameSeconds);
            for (int i = 0; i < frames && !QuitRequested; i++)
            {
                Frame();
            }
        }

        // Full path from a root, e.g. "GUI/a/b#2" (b#2: the second sibling named b), active or not.
        public static GameObject FindPath(string path)
        {
            GameObject current = null;
            foreach (string segment in path.Split('/', StringSplitOptions.RemoveEmptyEntries))
            {
                current = LayoutFile.Nth(current == null ? Roots.Select(go => go.m_transform) : current.m_transform.m_children, segment);
                if (current == null)
                {
                    return null;
                }
            }
            return current;
        }

        // OnApplicationQuit on every MonoBehaviour that has it, then PlayerPrefs saved.
        public static void Quit()
        {
            foreach (MonoBehaviour mb in s_behaviours.ToArray())
            {
                if (!mb.m_destroyed)
                {
                    Lifecycle.Call(mb, "OnApplicationQuit");
                }
            }
            PlayerPrefs.Save();
        }

        internal static void ReportException(Exception e)
        {
            Exceptions.Add(e);
            Console.Error.WriteLine("Exception: " + e);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            s_pendingDestroy.Add(new KeyValuePair<Object, double>(obj, Time.s_time + delay));
        }

        private static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                List<Object> due = new List<Object>();
                for (int i = 0; i < s_pendingDestroy.Count; i++)
                {
                    if (s_pendingDestroy[i].Value <= Time.s_time + 1e-6 || s_pendingDestroy[i].Key.m_destroyed)
                    {
                        due.Add(s_pendingDestroy[i].Key);
                        s_pendingDestroy.RemoveAt(i);
                        i--;
                    }
                }
                if (due.Count == 0)
                {
                    return;
                }
                foreach (Object o in due)
                {
                    DestroyNow(o);
                }
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o))
            {
                return;
            }
            if (o is GameObject go)
            {
                if (go.m_inScene && go.activeInHierarchy)
                {
                    Lifecycle.Deactivate(go);
                }
                Transform t = go.m_transform;
                if (t.m_parent != null)
                {
                    t.m_parent.m_children.Remove(t);
                    t.m_parent = null;
                }
                else
                {
                    s_roots.Remove(go);
                }
                List<Object> dead = new List<Object>();
                DestroyTree(go, dead);
                foreach (Object d in dead)
                {
                    d.m_destroyed = true;
                }
            }
            else if (o is Transform)
            {
                Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
            }
            else if (o is Component c)
            {
                Lifecycle.DestroyComponent(c);
                c.m_destroyed = true;
                if (c.m_gameObject != null)
                {
                    c.m_gameObject.m_components.Remove(c);
                }
            }
            else
            {
                o.m_destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go, List<Object> dead)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                Lifecycle.DestroyComponent(c);
                dead.Add(c);
            }
            dead.Add(go);
            foreach (Transform child in go.m_transform.m_children.ToArray())
            {
                DestroyTree(child.m_gameObject, dead);
            }
        }
    }
}
