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
        private static readonly List<Tweener> s_tweens = new List<Tweener>();

        internal static void Add(Tweener tween)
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

        internal static void Kill(Component target)
        {
            foreach (Tweener tween in s_tweens)
            {
                if (ReferenceEquals(tween.target, target))
                {
                    tween.killed = true;
                }
            }
            s_tweens.RemoveAll(t => t.killed);
        }

        private void Update()
        {
            float delta = Time.deltaTime;
            foreach (Tweener tween in s_tweens.ToArray())
            {
                if (tween.killed)
                {
                    continue;
                }
                if (tween.target == null)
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
