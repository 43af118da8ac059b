// Stand-in for Unity's GameObject: name, components, active state (with OnEnable/OnDisable propagation), Find, SendMessage.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal readonly Transform m_transform;
        internal bool m_activeSelf = true;
        // False for prefab templates (loaded layouts not placed in the scene): no lifecycle, no Update.
        internal bool m_inScene;
        internal bool m_dontDestroyOnLoad;
        internal int m_layer;
        internal string m_tag = "Untagged";

        /// <summary>
        /// An object made while a clone or layout is being built (s_buildDepth above zero) is kept
        /// out of the scene and the roots, so its scripts get no lifecycle calls. In Unity a new
        /// GameObject always joins the active scene.
        /// </summary>
        public GameObject(string name) : this(name, Engine.s_buildDepth == 0)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            m_inScene = inScene;
            m_transform = new Transform();
            m_transform.m_gameObject = this;
            m_components.Add(m_transform);
            if (inScene)
            {
                Engine.s_roots.Add(this);
            }
        }

        public Transform transform
        {
            get { return m_transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return m_activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_transform; t != null; t = t.m_parent)
                {
                    if (!t.m_gameObject.m_activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public Animation animation
        {
            get { return GetComponent<Animation>(); }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            m_activeSelf = value;
            bool now = activeInHierarchy;
            if (m_inScene && !m_destroyed && was != now)
            {
                if (now)
                {
                    Lifecycle.Activate(this);
                }
                else
                {
                    Lifecycle.Deactivate(this);
                }
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
            {
                if (req.m_type != null && GetComponent(req.m_type) == null)
                {
                    AddComponent(req.m_type);
                }
            }
            Component c = Lifecycle.Create(type, this);
            if (m_inScene && activeInHierarchy)
            {
                Lifecycle.Awaken(c);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_components)
            {
                if (c is T t && !c.m_destroyed)
                {
                    return t;
                }
            }
            return default(T);
        }

        internal Component GetComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c) && !c.m_destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_components)
            {
                if (c is T t && !c.m_destroyed)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        // Unity's default: only objects active in the hierarchy are searched.
        public T[] GetComponentsInChildren<T>()
        {
            List<T> list = new List<T>();
            CollectInChildren(this, list, false);
            return list.ToArray();
        }

        /// <summary>
        /// This method is internal here but public in Unity, and it has no includeInactive
        /// overload. Inactive objects are always skipped, which matches only Unity's default.
        /// </summary>
        internal T GetComponentInChildren<T>()
        {
            List<T> list = new List<T>();
            CollectInChildren(this, list, true);
            return list.Count > 0 ? list[0] : default(T);
        }

        private static bool CollectInChildren<T>(GameObject go, List<T> list, bool firstOnly)
        {
            if (!go.activeInHierarchy)
            {
                return false;
            }
            foreach (Component c in go.m_components)
            {
                if (c is T t && !c.m_destroyed)
                {
                    list.Add(t);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            foreach (Transform child in go.m_transform.m_children.ToArray())
            {
                if (CollectInChildren(child.m_gameObject, list, firstOnly))
                {
                    return true;
                }
            }
            return false;
        }

        // Calls the named method (private too, with or without the one argument) on every MonoBehaviour
        // of this object, enabled or not; an inactive object gets no message.
        internal void SendMessage(string methodName, object value, SendMessageOptions options = SendMessageOptions.DontRequireReceiver)
        {
            // Unlike Unity's public SendMessage, this one is internal and ignores its options, so
            // a message with no receiver is dropped silently. Unity's default, RequireReceiver,
            // logs an error in that case.
            if (m_destroyed || !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in m_components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.m_destroyed)
                {
                    MethodInfo m = Lifecycle.FindMessage(mb.GetType(), methodName);
                    if (m != null)
                    {
                        Lifecycle.Invoke(mb, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
                    }
                }
            }
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            // "a/b": b under an active object named a at any depth; "/a/b": a is a root.
            bool fromRoot = name.StartsWith("/");
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            string rest = slash < 0 ? null : path.Substring(slash + 1);
            foreach (GameObject root in Engine.s_roots.ToArray())
            {
                GameObject found = FindPathUnder(root, first, rest, !fromRoot);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }

        private static GameObject FindPathUnder(GameObject go, string first, string rest, bool anyDepth)
        {
            if (go.m_destroyed || !go.m_activeSelf)
            {
                return null;
            }
            if (go.name == first)
            {
                Transform t = rest == null ? go.m_transform : go.m_transform.Find(rest);
                if (t != null && t.m_gameObject.activeInHierarchy)
                {
                    return t.m_gameObject;
                }
            }
            if (anyDepth)
            {
                foreach (Transform child in go.m_transform.m_children.ToArray())
                {
                    GameObject found = FindPathUnder(child.m_gameObject, first, rest, true);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }
    }
}
