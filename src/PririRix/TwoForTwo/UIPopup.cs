/*
 * Base popup window that exposes its background image and offers empty show and hide hooks for
 * subclasses.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PririRix.TwoForTwo
{
    public class UIPopup : UIWindow
    {
        [SerializeField]
        private Image bg;
        public Image Background
        {
            get { return bg; }
        }

        public virtual void OnShowPopup()
        {
        }

        public virtual void OnHidePopup()
        {
        }
    }
}
