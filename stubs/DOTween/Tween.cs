// Stand-in for DOTween's Tween and Tweener (the real DOTween is not available here): a value
// moved over scaled time by DOTweenRunner, eased (OutQuad unless SetEase), then killed, calling
// its OnComplete callback. A tween whose target object is destroyed is killed silently.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        OutSine,
    }

    public abstract class Tween
    {
        internal readonly object target;
        internal readonly float duration;
        internal TweenCallback onComplete;
        internal Ease? ease;
        internal bool killed;

        private readonly Action<float> m_apply;
        private float m_elapsed;

        internal Tween(object target, float duration, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            m_apply = apply;
        }

        internal bool TargetDestroyed
        {
            get
            {
                UnityEngine.Object obj = target as UnityEngine.Object;
                return (object)obj != null && obj == null;
            }
        }

        internal void Step(float delta)
        {
            m_elapsed += delta;
            float t = duration > 0f ? Mathf.Min(m_elapsed / duration, 1f) : 1f;
            m_apply(Eased(t));
            if (t >= 1f)
            {
                Complete();
            }
        }

        internal void Complete()
        {
            m_apply(1f);
            killed = true;
            if (onComplete != null)
            {
                onComplete();
            }
        }

        private float Eased(float t)
        {
            if (ease == Ease.OutSine)
            {
                return Mathf.Sin(t * Mathf.PI * 0.5f);
            }
            return t * (2f - t);
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener(object target, float duration, Action<float> apply)
            : base(target, duration, apply)
        {
        }
    }

    internal sealed class ValueTweener : Tweener
    {
        internal ValueTweener(object target, float duration, Action<float> apply)
            : base(target, duration, apply)
        {
        }
    }
}
