// Stand-in for DOTween's Ease enum and its easing curves (the usual quadratic, quartic, sine and back curves).
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear,
        InQuad,
        OutQuad,
        InOutQuad,
        OutQuart,
        OutSine,
        OutBack
    }

    internal static class Eases
    {
        // Maps the elapsed fraction x of a loop (0..1) to the fraction of the change shown.
        internal static float Evaluate(Ease ease, float x, float overshoot)
        {
            if (x <= 0f)
            {
                return 0f;
            }
            if (x >= 1f)
            {
                return 1f;
            }
            switch (ease)
            {
                case Ease.InQuad:
                    return x * x;
                case Ease.OutQuad:
                    return x * (2f - x);
                case Ease.InOutQuad:
                    return x < 0.5f ? 2f * x * x : 1f - 2f * (1f - x) * (1f - x);
                case Ease.OutQuart:
                    return 1f - (1f - x) * (1f - x) * (1f - x) * (1f - x);
                case Ease.OutSine:
                    return (float)Math.Sin(x * Math.PI / 2);
                case Ease.OutBack:
                    float y = x - 1f;
                    return 1f + (overshoot + 1f) * y * y * y + overshoot * y * y;
                default:
                    return x;
            }
        }
    }
}
