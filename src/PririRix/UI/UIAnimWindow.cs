/*
 * Plays a window's entry animation each time it is enabled. Each listed element jumps to its
 * hidden position and slides to its shown position, while a background image fades in and a blur
 * material's radius grows. Hide runs the same steps in reverse.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PririRix.UI
{
    public class UIAnimWindow : MonoBehaviour
    {
        /// <summary>
        /// One sliding element: anchored positions for its hidden and shown states and its slide
        /// time in seconds.
        /// </summary>
        [Serializable]
        public struct AnimElement
        {
            public RectTransform rect;
            public Vector2 hidePos;
            public Vector2 showPos;
            public float duration;
        }

        [SerializeField]
        private AnimElement[] animElements;
        [SerializeField]
        private Image bgFade;
        [SerializeField]
        private Image bgBlur;

        private void OnEnable()
        {
            Show();
        }


        private void Show()
        {
            var sq = DOTween.Sequence();
            for (int i = 0; i < animElements.Length; i++)
            {
                var anim = animElements[i];
                // Snapping to hidePos first makes every slide start from the same place. anim is a
                // struct copy, but rect is a reference, so the real RectTransform moves.
                anim.rect.anchoredPosition = anim.hidePos;

                sq.Insert(0f, anim.rect.DOAnchorPos(anim.showPos, anim.duration, false));
            }
            // All inserts sit at time 0 and run together, so the sequence lasts as long as the
            // longest element duration or 0.4 s.
            sq.Insert(0f, bgFade.DOFade(0.3f, 0.4f));
            sq.Insert(0f, bgBlur.materialForRendering.DOFloat(7f, "_Radius", 0.4f));
        }

        private void Hide()
        {
            var sq = DOTween.Sequence();
            for (int i = 0; i < animElements.Length; i++)
            {
                var anim = animElements[i];
                anim.rect.anchoredPosition = anim.showPos;

                sq.Insert(0f, anim.rect.DOAnchorPos(anim.hidePos, anim.duration, false));
            }
            sq.Insert(0f, bgFade.DOFade(0f, 0.4f));
            sq.Insert(0f, bgBlur.materialForRendering.DOFloat(0f, "_Radius", 0.4f));
        }
    }
}
