// Stand-in for DOTween's ShortcutExtensions and its path enums (the real DOTween is not available
// here): the DO* tweens src starts on a Transform, from its current value to the end value, and
// DOKill. DOPath follows the waypoints in straight lines from the current position at an even
// speed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum PathType
    {
        Linear,
    }

    public enum PathMode
    {
        Full3D = 1,
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.localPosition;
            return Start(target, duration, t => target.localPosition = Vector3.Lerp(from, endValue, t));
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.position;
            return Start(target, duration, t => target.position = Vector3.Lerp(from, endValue, t));
        }

        public static Tweener DOMoveZ(this Transform target, float endValue, float duration)
        {
            float from = target.position.z;
            return Start(target, duration, t =>
            {
                Vector3 pos = target.position;
                pos.z = Mathf.Lerp(from, endValue, t);
                target.position = pos;
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 from = target.localScale;
            Vector3 to = new Vector3(endValue, endValue, endValue);
            return Start(target, duration, t => target.localScale = Vector3.Lerp(from, to, t));
        }

        // Linear Full3D is the only path src asks for; the resolution matters only to curved paths.
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode, int resolution)
        {
            List<Vector3> points = new List<Vector3>();
            points.Add(target.position);
            points.AddRange(path);
            float[] lengths = new float[points.Count];
            for (int i = 1; i < points.Count; i++)
            {
                lengths[i] = lengths[i - 1] + (points[i] - points[i - 1]).magnitude;
            }
            float total = lengths[points.Count - 1];
            return Start(target, duration, t =>
            {
                float along = t * total;
                int i = 1;
                while (i < points.Count - 1 && lengths[i] < along)
                {
                    i++;
                }
                float segment = lengths[i] - lengths[i - 1];
                float k = segment > 0f ? (along - lengths[i - 1]) / segment : 1f;
                target.position = Vector3.Lerp(points[i - 1], points[i], k);
            });
        }

        // src only kills without completing (complete is false), so the tweens just stop.
        public static void DOKill(this Component target, bool complete)
        {
            DOTweenRunner.Kill(target);
        }

        private static Tweener Start(Transform target, float duration, Action<float> apply)
        {
            Tweener tween = new Tweener(target, duration, apply);
            DOTweenRunner.Add(tween);
            return tween;
        }
    }
}
