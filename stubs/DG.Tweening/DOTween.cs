// Stand-in for DOTween's static entry points (DOTween, DOVirtual) and the control and settings extensions on tweens.
namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }

        // Kills the top-level tweens whose target is the given object; tweens nested in a sequence are left alone.
        public static int Kill(object targetOrId)
        {
            return TweenEngine.Kill(targetOrId);
        }
    }

    public static class DOVirtual
    {
        // An empty sequence as long as the delay; ignores Time.timeScale unless told otherwise.
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Sequence s = DOTween.Sequence();
            s.Duration = delay;
            s.OnCompleteCallback = callback;
            s.IsIndependentUpdate = ignoreTimeScale;
            return s;
        }
    }

    // Like the library, a control call on a tween that was never built (null) does nothing.
    public static class TweenExtensions
    {
        public static void Complete(this Tween t)
        {
            t?.Complete();
        }

        // True from creation (also during the delay) until paused, killed or completed.
        public static bool IsPlaying(this Tween t)
        {
            return t != null && !t.Killed && !t.Paused;
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            t?.Kill(complete);
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null)
            {
                t.Paused = true;
            }
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null)
            {
                t.Paused = false;
            }
            return t;
        }

        // Back to the start values, delay included, and playing.
        public static void Restart(this Tween t)
        {
            t?.Restart();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.Delay = delay;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.Ease = ease;
            return t;
        }

        // The overshoot is used by OutBack only.
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            t.Ease = ease;
            t.Overshoot = overshoot;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.Loops = loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.Loops = loops;
            t.LoopType = loopType;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.OnCompleteCallback = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            return s.Add(s.Duration, t, null);
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            return s.Add(atPosition, t, null);
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            return s.Add(atPosition, null, callback);
        }
    }
}
