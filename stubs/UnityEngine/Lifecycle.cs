// Stand-in for Unity's script lifecycle: Awake/OnEnable/Start/Update/LateUpdate/OnDisable/OnDestroy found by reflection, called in Unity's order.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_events = new Dictionary<(Type, string), MethodInfo>();

        // The most derived method of that name taking no arguments, declared anywhere below MonoBehaviour.
        internal static MethodInfo FindEvent(Type type, string name)
        {
            lock (s_events)
            {
                if (!s_events.TryGetValue((type, name), out MethodInfo found))
                {
                    found = Search(type, name, 0);
                    s_events[(type, name)] = found;
                }
                return found;
            }
        }

        // For SendMessage / StartCoroutine(string): no argument or one.
        internal static MethodInfo FindMessage(Type type, string name)
        {
            lock (s_messages)
            {
                if (!s_messages.TryGetValue((type, name), out MethodInfo found))
                {
                    found = Search(type, name, 0) ?? Search(type, name, 1);
                    s_messages[(type, name)] = found;
                }
                return found;
            }
        }

        private static MethodInfo Search(Type type, string name, int paramCount)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == paramCount)
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        internal static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Engine.ReportException(e);
                return null;
            }
        }

        internal static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindEvent(mb.GetType(), name);
            if (m != null)
            {
                // Any event that returns an IEnumerator runs as a coroutine here, whereas Unity
                // does this for Start but reports an error for Awake, Update and LateUpdate.
                if (Invoke(mb, m, null) is IEnumerator routine)
                {
                    Coroutines.Start(mb, routine);
                }
            }
        }

        internal static Component Create(Type type, GameObject go)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform))
            {
                throw new ArgumentException("AddComponent: cannot add " + type.Name);
            }
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException ?? e;
            }
            c.m_gameObject = go;
            go.m_components.Add(c);
            return c;
        }

        // Awake once, then OnEnable when enabled and active: what Unity does when a component comes alive.
        internal static void Awaken(Component c)
        {
            if (c is ITicking && !Engine.s_ticking.Contains(c))
            {
                Engine.s_ticking.Add(c);
                if (c is AudioSource audio && audio.m_playOnAwake && audio.m_enabled)
                {
                    audio.Play();
                }
            }
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null)
            {
                return;
            }
            if (!mb.m_awoken)
            {
                mb.m_awoken = true;
                Engine.s_behaviours.Add(mb);
                Call(mb, "Awake");
            }
            if (mb.m_enabled && !mb.m_destroyed && mb.m_gameObject.activeInHierarchy)
            {
                SetLive(mb, true);
            }
        }

        // OnEnable when the behaviour comes alive (enabled and active), OnDisable when it stops being so.
        private static void SetLive(MonoBehaviour mb, bool live)
        {
            if (mb.m_onEnableCalled != live)
            {
                mb.m_onEnableCalled = live;
                Call(mb, live ? "OnEnable" : "OnDisable");
            }
        }

        // Deactivated or destroyed: coroutines stop, OnDisable.
        private static void Stop(MonoBehaviour mb)
        {
            Coroutines.StopAll(mb);
            SetLive(mb, false);
        }

        internal static void Activate(GameObject go)
        {
            if (!go.m_inScene || go.m_destroyed || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.m_components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                if (!c.m_destroyed)
                {
                    Awaken(c);
                }
            }
            foreach (Transform child in go.m_transform.m_children.ToArray())
            {
                if (child.m_gameObject.m_activeSelf && child.m_parent == go.m_transform)
                {
                    Activate(child.m_gameObject);
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Stop(mb);
                }
            }
            foreach (Transform child in go.m_transform.m_children.ToArray())
            {
                if (child.m_gameObject.m_activeSelf)
                {
                    Deactivate(child.m_gameObject);
                }
            }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            GameObject go = mb.m_gameObject;
            if (!mb.m_awoken || mb.m_destroyed || go == null || !go.m_inScene || !go.activeInHierarchy)
            {
                return;
            }
            SetLive(mb, mb.m_enabled);
        }

        internal static void MarkInScene(GameObject go)
        {
            go.m_inScene = true;
            foreach (Transform child in go.m_transform.m_children)
            {
                MarkInScene(child.m_gameObject);
            }
        }

        // Start for every live, enabled behaviour that has not started (again for those created by a Start).
        internal static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in Engine.s_behaviours.ToArray())
                {
                    if (!mb.m_started && mb.m_onEnableCalled && !mb.m_destroyed)
                    {
                        mb.m_started = true;
                        any = true;
                        Call(mb, "Start");
                    }
                }
            }
        }

        internal static void RunUpdates(string name)
        {
            foreach (MonoBehaviour mb in Engine.s_behaviours.ToArray())
            {
                if (mb.m_started && mb.m_onEnableCalled && !mb.m_destroyed)
                {
                    Call(mb, name);
                }
            }
        }

        internal static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Stop(mb);
                if (mb.m_awoken)
                {
                    Call(mb, "OnDestroy");
                }
                Engine.s_behaviours.Remove(mb);
            }
            Engine.s_ticking.Remove(c);
        }
    }

    // Engine components that advance every frame by themselves (Animator, AudioSource).
    internal interface ITicking
    {
        void Tick(float deltaTime);
    }
}
