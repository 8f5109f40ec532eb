// Stand-in for DOTween's Tween and Tweener: one timeline with delay, ease, loops and OnComplete.
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum RotateMode
    {
        Fast,
        FastBeyond360
    }

    public abstract class Tween
    {
        internal object Target;
        internal float Delay;
        // Length of one loop in seconds.
        internal float Duration;
        // -1 loops forever.
        internal int Loops = 1;
        internal LoopType LoopType;
        internal Ease Ease = Ease.OutQuad;
        internal float Overshoot = 1.70158f;
        // Driven by the unscaled frame time, so Time.timeScale does not slow it.
        internal bool IsIndependentUpdate;
        internal TweenCallback OnCompleteCallback;
        // Set once the tween is nested: then its sequence drives it, never the frame loop.
        internal Sequence Parent;
        internal bool Killed;
        internal bool Paused;

        private bool started;
        private float delayElapsed;
        // Seconds into all loops, delay excluded; -1 before the first render.
        private float position = -1f;

        internal Tween()
        {
            TweenEngine.Add(this);
        }

        internal float FullDuration
        {
            get
            {
                if (Duration <= 0f)
                {
                    return 0f;
                }
                return Loops < 0 ? float.PositiveInfinity : Duration * Loops;
            }
        }

        // Captures the start values; runs on the first render, i.e. when the delay has passed.
        internal abstract void Startup();

        // Renders the tween at an eased fraction of one loop (0 = start values, 1 = end values).
        internal abstract void Apply(float fraction);

        // Puts back the start values.
        internal abstract void RewindContent();

        internal abstract bool HasDeadTarget();

        internal static bool IsDead(object target)
        {
            return target is UnityEngine.Object o && o == null;
        }

        // One frame of a top-level tween.
        internal void Advance(float deltaTime)
        {
            if (Paused)
            {
                return;
            }
            if (delayElapsed < Delay)
            {
                delayElapsed += deltaTime;
                if (delayElapsed < Delay)
                {
                    return;
                }
                deltaTime = delayElapsed - Delay;
                delayElapsed = Delay;
            }
            Goto(Math.Max(position, 0f) + deltaTime);
        }

        // Moves the timeline to `to` seconds, rendering every loop end it crosses so a sequence fires
        // all its callbacks. Reaching the end kills a top-level tween, then fires OnComplete.
        internal void Goto(float to)
        {
            float full = FullDuration;
            to = Math.Clamp(to, 0f, full);
            if (to == position)
            {
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            float from = Math.Max(position, 0f);
            position = to;
            if (full == 0f)
            {
                Apply(1f);
            }
            else
            {
                int last = LoopOf(to);
                for (int loop = LoopOf(from); loop < last; loop++)
                {
                    Render(loop, Duration);
                    if (LoopType == LoopType.Restart)
                    {
                        RewindContent();
                    }
                    if (Killed)
                    {
                        return;
                    }
                }
                // The end is rendered at exactly one loop, so float rounding cannot stop short of it.
                Render(last, to == full ? Duration : to - last * Duration);
            }
            if (to == full && !Killed)
            {
                if (Parent == null)
                {
                    Killed = true;
                }
                OnCompleteCallback?.Invoke();
            }
        }

        // Back to the state before the first render (start values shown).
        internal void Rewind()
        {
            if (position < 0f)
            {
                return;
            }
            position = -1f;
            RewindContent();
        }

        internal void Restart()
        {
            if (Killed)
            {
                return;
            }
            Rewind();
            delayElapsed = 0f;
            Paused = false;
        }

        // Jumps to the end values and fires OnComplete; a tween that loops forever is left as is.
        internal void Complete()
        {
            if (!Killed && Parent == null && Loops >= 0)
            {
                Goto(FullDuration);
            }
        }

        internal void Kill(bool complete)
        {
            if (Killed || Parent != null)
            {
                return;
            }
            if (complete)
            {
                Complete();
            }
            Killed = true;
        }

        private int LoopOf(float time)
        {
            int loop = (int)(time / Duration);
            return Loops >= 0 && loop >= Loops ? Loops - 1 : loop;
        }

        private void Render(int loop, float local)
        {
            float x = local / Duration;
            if (LoopType == LoopType.Yoyo && loop % 2 == 1)
            {
                x = 1f - x;
            }
            Apply(Eases.Evaluate(Ease, x, Overshoot));
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener()
        {
        }
    }

    // A tweener over one value read and written through the target's property.
    internal sealed class ValueTweener<T> : Tweener
    {
        private readonly Func<T> getter;
        private readonly Action<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private readonly T end;
        private T start;

        internal ValueTweener(object target, Func<T> getter, Action<T> setter, Func<T, T, float, T> lerp, T end, float duration)
        {
            Target = target;
            Duration = duration;
            this.getter = getter;
            this.setter = setter;
            this.lerp = lerp;
            this.end = end;
        }

        internal override void Startup()
        {
            if (!IsDead(Target))
            {
                start = getter();
            }
        }

        internal override void Apply(float fraction)
        {
            if (!IsDead(Target))
            {
                setter(fraction == 1f ? end : lerp(start, end, fraction));
            }
        }

        internal override void RewindContent()
        {
            Apply(0f);
        }

        internal override bool HasDeadTarget()
        {
            return IsDead(Target);
        }
    }
}
