// Stand-in for Unity's coroutines and yield instructions: null, WaitForSeconds (scaled time), WaitForEndOfFrame, nested IEnumerator/Coroutine, AsyncOperation, WWW.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds)
        {
            m_seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_wait;
        internal double m_resumeAt;
        internal int m_frame;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_stack.Push(routine);
        }
    }

    // Progress and completion of a background operation (scene load, unload of assets).
    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Unity's AsyncOperation also offers allowSceneActivation and priority, and this stub has
        /// neither. A scene load made through Engine.LoadSceneAsync therefore always builds and
        /// completes as soon as its frame count runs out.
        /// </summary>
        internal bool m_isDone;
        internal float m_progress;

        public bool isDone
        {
            get { return m_isDone; }
        }

        public float progress
        {
            get { return m_progress; }
        }

        internal void Complete()
        {
            m_progress = 1f;
            m_isDone = true;
        }
    }

    internal static class Coroutines
    {
        internal static Coroutine Start(MonoBehaviour mb, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: routine is null");
                return null;
            }
            GameObject go = mb.m_gameObject;
            if (mb.m_destroyed || go == null || !go.m_inScene || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + (go == null ? "?" : go.name) + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(mb, routine);
            mb.m_coroutines.Add(co);
            Engine.s_coroutines.Add(co);
            Step(co);
            return co;
        }

        // Runs the routine until it yields something to wait for, or ends.
        private static void Step(Coroutine co)
        {
            while (co.m_stack.Count > 0)
            {
                IEnumerator top = co.m_stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.ReportException(e);
                    Finish(co);
                    return;
                }
                if (co.m_done)
                {
                    return;
                }
                if (!moved)
                {
                    co.m_stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.m_stack.Push(nested);
                    continue;
                }
                co.m_wait = current;
                co.m_frame = Time.s_frameCount;
                if (current is WaitForSeconds wait)
                {
                    co.m_resumeAt = Time.s_time + wait.m_seconds;
                }
                return;
            }
            Finish(co);
        }

        private static void Finish(Coroutine co)
        {
            co.m_done = true;
            co.m_owner.m_coroutines.Remove(co);
        }

        private static bool IsReady(Coroutine co)
        {
            switch (co.m_wait)
            {
                case WaitForSeconds _:
                    return Time.s_frameCount > co.m_frame && Time.s_time >= co.m_resumeAt - 1e-6;
                case Coroutine other:
                    return other.m_done;
                case AsyncOperation op:
                    return op.isDone;
                case WWW www:
                    return www.isDone;
                default:
                    return Time.s_frameCount > co.m_frame;
            }
        }

        // endOfFrame: the WaitForEndOfFrame waiters; else every other waiter that is ready.
        internal static void RunPhase(bool endOfFrame)
        {
            foreach (Coroutine co in Engine.s_coroutines.ToArray())
            {
                if (co.m_done || endOfFrame != (co.m_wait is WaitForEndOfFrame))
                {
                    continue;
                }
                if (endOfFrame || IsReady(co))
                {
                    Step(co);
                }
            }
            Engine.s_coroutines.RemoveAll(c => c.m_done);
        }

        internal static void StopAll(MonoBehaviour mb)
        {
            foreach (Coroutine co in mb.m_coroutines)
            {
                co.m_done = true;
            }
            mb.m_coroutines.Clear();
        }
    }
}
