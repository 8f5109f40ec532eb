/*
 * Adjusts the camera, canvas scaling and layout once at startup for screens whose height-to-width
 * ratio exceeds the reference ratio; on all other screens it changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PririRix.TwoForTwo
{
    public class CustomResolutionSupport : MonoBehaviour {

        [SerializeField]
        private Camera mainCamera;
        [SerializeField]
        private CanvasScaler[] scalers;
        [SerializeField]
        private RectTransform[] roots;
        [SerializeField]
        private Transform background;
        [SerializeField]
        private RectTransform smallScreenshotAreaOnGameover;
        [SerializeField]
        private RectTransform bigScreenshotOnGameover;

        private void Awake()
        {
            var mainAspect = 1.8333334f;
            // This is height over width, so taller screens give larger values.
            var currentAspect = (float)Screen.height / Screen.width;

            if(currentAspect > mainAspect) {
                var mainSize = mainCamera.orthographicSize;
                // Every adjustment below grows linearly with this excess. For example, 1080x2340
                // gives about 2.1667 and a delta of 0.3333. The orthographic size then grows by
                // 2.73, matchWidthOrHeight becomes 0.72, the roots get offsets of 46.7 at the
                // bottom and -49.3 at the top, and the background scales to 1.2.
                var deltaAspect = currentAspect - mainAspect;

                mainCamera.orthographicSize = mainSize + deltaAspect * 8.2f;

                for (int i = 0; i < scalers.Length; i++)
                {
                    scalers[i].matchWidthOrHeight = 1 - deltaAspect * 0.84f;
                }

                for (int i = 0; i < roots.Length; i++) {
                    roots[i].offsetMin = new Vector2(0, deltaAspect*140);
                    roots[i].offsetMax = new Vector2(0, deltaAspect*-148);
                }

                if (deltaAspect > 0.0f) {
                    background.localScale = Vector3.one + new Vector3(deltaAspect * 0.6f, deltaAspect * 0.6f, deltaAspect * 0.6f);
                }

                // The screenshot rectangles get fixed values that do not depend on the delta.
                smallScreenshotAreaOnGameover.sizeDelta = new Vector2(158, smallScreenshotAreaOnGameover.sizeDelta.y);
                bigScreenshotOnGameover.offsetMin = new Vector2 (0, -110);
            }
        }
    }
}
