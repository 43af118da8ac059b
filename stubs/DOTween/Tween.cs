// Stand-in for DOTween's Tweener (the real DOTween is not available here): a value moved over
// scaled time by DOTweenRunner, eased (OutQuad unless SetEase), then killed, calling its
// OnComplete callback. A tween whose target object is destroyed is killed silently.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        OutSine,
    }

    public sealed class Tweener
    {
        internal readonly Transform target;
        internal TweenCallback onComplete;
        internal Ease? ease;
        internal bool killed;

        private readonly float m_duration;
        private readonly Action<float> m_apply;
        private float m_elapsed;

        internal Tweener(Transform target, float duration, Action<float> apply)
        {
            this.target = target;
            m_duration = duration;
            m_apply = apply;
        }

        internal void Step(float delta)
        {
            m_elapsed += delta;
            float t = Mathf.Min(m_elapsed / m_duration, 1f);
            m_apply(t < 1f ? Eased(t) : 1f);
            if (t >= 1f)
            {
                killed = true;
                if (onComplete != null)
                {
                    onComplete();
                }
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
}
