// Stand-in for DOTween's shortcut extensions (DO* on Transform, Material, Component) and its UI and Sprite modules.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Every shortcut here wraps the target's property in a getter and setter and builds one
    /// ValueTweener with an unclamped interpolation, so start values are read only when the tween
    /// first renders, after its delay, not when the shortcut is called.
    /// </summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, () => target.position, v => target.position = v, Lerp.Vec3, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Make(target, () => target.localScale, v => target.localScale = v, Lerp.Vec3, endValue, duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.localScale.x, x =>
            {
                Vector3 s = target.localScale;
                target.localScale = new Vector3(x, s.y, s.z);
            }, Lerp.Float, endValue, duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Make(target, () => target.localScale.y, y =>
            {
                Vector3 s = target.localScale;
                target.localScale = new Vector3(s.x, y, s.z);
            }, Lerp.Float, endValue, duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Make(target, () => target.eulerAngles, v => target.eulerAngles = v, Lerp.Angles(mode), endValue, duration);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Make(target, () => target.localEulerAngles, v => target.localEulerAngles = v, Lerp.Angles(mode), endValue, duration);
        }

        public static Tweener DOFloat(this Material target, float endValue, string property, float duration)
        {
            return Make(target, () => target.GetFloat(property), v => target.SetFloat(property, v), Lerp.Float, endValue, duration);
        }

        public static int DOKill(this Component target)
        {
            return DOTween.Kill(target);
        }

        // Moves only the alpha of a colour, so a colour set meanwhile keeps its red, green and blue.
        internal static Tweener Fade(object target, Func<Color> getter, Action<Color> setter, float endValue, float duration)
        {
            return Make(target, () => getter().a, a =>
            {
                Color c = getter();
                setter(new Color(c.r, c.g, c.b, a));
            }, Lerp.Float, endValue, duration);
        }

        internal static Tweener Make<T>(object target, Func<T> getter, Action<T> setter, Func<T, T, float, T> lerp, T endValue, float duration)
        {
            return new ValueTweener<T>(target, getter, setter, lerp, endValue, duration);
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            return ShortcutExtensions.Make(target, () => target.anchoredPosition, v =>
            {
                target.anchoredPosition = snapping ? new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y)) : v;
            }, Lerp.Vec2, endValue, duration);
        }

        public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration)
        {
            return ShortcutExtensions.Make(target, () => target.anchoredPosition.x, x =>
            {
                target.anchoredPosition = new Vector2(x, target.anchoredPosition.y);
            }, Lerp.Float, endValue, duration);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration)
        {
            return ShortcutExtensions.Make(target, () => target.anchoredPosition.y, y =>
            {
                target.anchoredPosition = new Vector2(target.anchoredPosition.x, y);
            }, Lerp.Float, endValue, duration);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return ShortcutExtensions.Make(target, () => target.sizeDelta, v => target.sizeDelta = v, Lerp.Vec2, endValue, duration);
        }

        // Image and Text both draw through Graphic.color.
        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return ShortcutExtensions.Make(target, () => target.color, c => target.color = c, Lerp.Rgba, endValue, duration);
        }

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return ShortcutExtensions.Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return ShortcutExtensions.Make(target, () => target.alpha, a => target.alpha = a, Lerp.Float, endValue, duration);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return ShortcutExtensions.Make(target, () => target.fillAmount, v => target.fillAmount = v, Lerp.Float, endValue, duration);
        }
    }

    public static class DOTweenModuleSprite
    {
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return ShortcutExtensions.Fade(target, () => target.color, c => target.color = c, endValue, duration);
        }
    }

    // Unclamped interpolations, so OutBack can overshoot.
    internal static class Lerp
    {
        internal static float Float(float a, float b, float f)
        {
            return a + (b - a) * f;
        }

        internal static Vector2 Vec2(Vector2 a, Vector2 b, float f)
        {
            return new Vector2(Float(a.x, b.x, f), Float(a.y, b.y, f));
        }

        internal static Vector3 Vec3(Vector3 a, Vector3 b, float f)
        {
            return new Vector3(Float(a.x, b.x, f), Float(a.y, b.y, f), Float(a.z, b.z, f));
        }

        internal static Color Rgba(Color a, Color b, float f)
        {
            return new Color(Float(a.r, b.r, f), Float(a.g, b.g, f), Float(a.b, b.b, f), Float(a.a, b.a, f));
        }

        // Fast turns each axis the short way round; FastBeyond360 turns by the plain difference, full turns included.
        internal static Func<Vector3, Vector3, float, Vector3> Angles(RotateMode mode)
        {
            if (mode == RotateMode.FastBeyond360)
            {
                return Vec3;
            }
            return (a, b, f) => new Vector3(a.x + Delta(a.x, b.x) * f, a.y + Delta(a.y, b.y) * f, a.z + Delta(a.z, b.z) * f);
        }

        private static float Delta(float from, float to)
        {
            return ((to - from) % 360f + 540f) % 360f - 180f;
        }
    }
}
