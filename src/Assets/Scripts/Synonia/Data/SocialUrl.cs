using UnityEngine;

namespace Assets.Scripts.Synonia.Data
{
    /// <summary>
    /// Opens the game's store page, the same page UIRateUs opens.
    /// </summary>
    public class SocialUrl : MonoBehaviour
    {
        private const string StoreUrl = "market://details?id=com.norsano.twodots";

        public void OpenStoreUrl()
        {
            Application.OpenURL(StoreUrl);
        }
    }
}
