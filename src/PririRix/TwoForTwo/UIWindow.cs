/*
 * Gives a UI window object cached access to its RectTransform and CanvasGroup, fetched on first
 * use, and lets callers read and set its active state.
 */
using UnityEngine;

namespace PririRix.TwoForTwo
{
    public class UIWindow : MonoBehaviour
    {
        private RectTransform rectTr;
        public RectTransform RectTr
        {
            get
            {
                // If no component is found, the field stays null, so every later access calls
                // GetComponent again.
                if (rectTr == null)
                {
                    rectTr = GetComponent<RectTransform>();
                }
                return rectTr;
            }
        }

        /// <summary>
        /// This is the object's own flag, so it can be true while an inactive parent keeps the
        /// window hidden.
        /// </summary>
        public bool ActiveSelf => gameObject.activeSelf;

        private CanvasGroup canvasGroup;
        public CanvasGroup CanvasGr
        {
            get
            {
                if (canvasGroup == null)
                {
                    canvasGroup = GetComponent<CanvasGroup>();
                }
                return canvasGroup;
            }
        }

        public void SetActive(bool isActive)
        {
            gameObject.SetActive(isActive);
        }
    }
}
