// Stand-in for DOTween's per-frame driver (the real DOTween is not available here): a hidden
// MonoBehaviour on an object kept across scene loads, made on the first tween and made again if
// it was destroyed (an engine reset drops the tweens of the old run with it). Its Update
// advances every live tween by the scaled frame time.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal sealed class DOTweenRunner : MonoBehaviour
    {
        private static DOTweenRunner s_instance;
        private static readonly List<Tween> s_tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (s_instance == null)
            {
                s_tweens.Clear();
                GameObject go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideInHierarchy;
                Object.DontDestroyOnLoad(go);
                s_instance = go.AddComponent<DOTweenRunner>();
            }
            s_tweens.Add(tween);
        }

        internal static int Kill(object target, bool complete)
        {
            int count = 0;
            foreach (Tween tween in s_tweens.ToArray())
            {
                if (!tween.killed && ReferenceEquals(tween.target, target))
                {
                    count++;
                    if (complete)
                    {
                        tween.Complete();
                    }
                    tween.killed = true;
                }
            }
            s_tweens.RemoveAll(t => t.killed);
            return count;
        }

        private void Update()
        {
            float delta = Time.deltaTime;
            foreach (Tween tween in s_tweens.ToArray())
            {
                if (tween.killed)
                {
                    continue;
                }
                if (tween.TargetDestroyed)
                {
                    tween.killed = true;
                    continue;
                }
                tween.Step(delta);
            }
            s_tweens.RemoveAll(t => t.killed);
        }
    }
}
