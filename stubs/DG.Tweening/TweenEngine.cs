// Stand-in for DOTween's update loop: the engine stand-in's frame step drives every running tween from here.
using System.Collections.Generic;

namespace DG.Tweening
{
    internal static class TweenEngine
    {
        // Top-level tweens in creation order; nested ones are dropped here and driven by their sequence.
        private static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            tweens.Add(tween);
        }

        // Iterates over a snapshot: callbacks may create or kill tweens. New ones start on the next tick.
        internal static void Tick(float deltaTime, float unscaledDeltaTime)
        {
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.Killed || tween.Parent != null)
                {
                    continue;
                }
                if (tween.HasDeadTarget())
                {
                    tween.Killed = true;
                    continue;
                }
                tween.Advance(tween.IsIndependentUpdate ? unscaledDeltaTime : deltaTime);
            }
            tweens.RemoveAll(t => t.Killed || t.Parent != null);
        }

        internal static int Kill(object target)
        {
            int count = 0;
            foreach (Tween tween in tweens.ToArray())
            {
                if (!tween.Killed && tween.Parent == null && ReferenceEquals(tween.Target, target))
                {
                    tween.Kill(false);
                    count++;
                }
            }
            return count;
        }

        internal static void Reset()
        {
            foreach (Tween tween in tweens)
            {
                tween.Killed = true;
            }
            tweens.Clear();
        }
    }
}
