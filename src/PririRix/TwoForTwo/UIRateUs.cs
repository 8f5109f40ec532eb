/*
 * Handles the rate-us prompt: each answer stores a RateUsValue code, 1 for no, 2 for yes and 3 for
 * never ask again, then hides the window; yes also opens the store page.
 */
using UnityEngine;

namespace PririRix.TwoForTwo
{
    public class UIRateUs : UIPopup
    {
        [SerializeField]
        private UIController uiController;

        public void ClickYes()
        {
            Application.OpenURL("market://details?id=com.norsano.twodots");
            ResourceManager.Instance.RateUsValue = 2;
            uiController.HideRateUsWindow();
        }

        public void ClickNoAskAgain()
        {
            ResourceManager.Instance.RateUsValue = 3;
            uiController.HideRateUsWindow();
        }

        public void ClickNo()
        {
            ResourceManager.Instance.RateUsValue = 1;
            uiController.HideRateUsWindow();
        }
    }
}
