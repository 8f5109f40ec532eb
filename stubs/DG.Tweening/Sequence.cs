// Stand-in for DOTween's Sequence: nested tweens and callbacks placed on one timeline.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private struct Entry
        {
            public float Start;
            public Tween Tween;
            public TweenCallback Callback;
        }

        // Kept sorted by start time, so later steps on the same value win.
        private readonly List<Entry> entries = new List<Entry>();
        // Time inside the loop last rendered; -1 before the start, so callbacks at 0 fire.
        private float local = -1f;

        internal Sequence()
        {
            Ease = Ease.Linear;
        }

        // A nested tween's own delay becomes part of its place on the timeline.
        internal Sequence Add(float start, Tween tween, TweenCallback callback)
        {
            var entry = new Entry { Start = start, Tween = tween, Callback = callback };
            if (tween != null)
            {
                tween.Parent = this;
                entry.Start += tween.Delay;
            }
            int i = entries.Count;
            while (i > 0 && entries[i - 1].Start > entry.Start)
            {
                i--;
            }
            entries.Insert(i, entry);
            Duration = Math.Max(Duration, End(entry));
            return this;
        }

        internal override void Startup()
        {
        }

        // Forward, every step whose span overlaps (from, t] moves to t in start order; backward, in
        // reverse order, and steps left behind go back to their start values.
        internal override void Apply(float fraction)
        {
            float t = Math.Clamp(fraction, 0f, 1f) * Duration;
            float from = local;
            local = t;
            if (t >= from)
            {
                for (int i = 0; i < entries.Count && !Killed; i++)
                {
                    Entry e = entries[i];
                    if (e.Start <= t && End(e) > from)
                    {
                        if (e.Tween != null)
                        {
                            e.Tween.Goto(t >= End(e) ? e.Tween.FullDuration : t - e.Start);
                        }
                        else
                        {
                            e.Callback?.Invoke();
                        }
                    }
                }
            }
            else
            {
                for (int i = entries.Count - 1; i >= 0; i--)
                {
                    Entry e = entries[i];
                    if (e.Tween != null && e.Start <= from && t < End(e))
                    {
                        if (t < e.Start)
                        {
                            e.Tween.Rewind();
                        }
                        else
                        {
                            e.Tween.Goto(t - e.Start);
                        }
                    }
                }
            }
        }

        internal override void RewindContent()
        {
            for (int i = entries.Count - 1; i >= 0; i--)
            {
                entries[i].Tween?.Rewind();
            }
            local = -1f;
        }

        internal override bool HasDeadTarget()
        {
            foreach (Entry e in entries)
            {
                if (e.Tween != null && e.Tween.HasDeadTarget())
                {
                    return true;
                }
            }
            return false;
        }

        private static float End(Entry e)
        {
            return e.Tween == null ? e.Start : e.Start + e.Tween.FullDuration;
        }
    }
}
