using System;
using TabTale.Plugins.PSDK;

namespace PririRix.TwoForTwo
{
    /// <summary>
    /// The game's door to the publisher's ads. Every callback runs, also when no ad is shown,
    /// because the callers move the game on only inside it.
    /// </summary>
    public class PublishingService : Singleton<PublishingService>
    {
        public event Action OnSessionStartShown;
        public event Action OnSessionStartHidden;
        public event Action OnEnableMusic;
        public event Action OnDisableMusic;

        private AdsService Ads { get { return PSDKMgr.Instance.GetAdsService(); } }

        private void Start()
        {
            ShowSessionStart();
        }

        private void OnApplicationPause(bool isPaused)
        {
            if (!isPaused)
            {
                ShowSessionStart();
            }
        }

        public bool IsRewardedVideoReady()
        {
            return Ads.IsRewardedAdReady();
        }

        /// <summary>
        /// Rewarded videos are asked for by the player, so they play with ads removed too.
        /// </summary>
        public void ShowRewardedVideo(Action<bool> onResult)
        {
            OnDisableMusic?.Invoke();
            Ads.ShowRewardedAd(isCompleted =>
            {
                OnEnableMusic?.Invoke();
                onResult?.Invoke(isCompleted);
            });
        }

        public void ShowSceneTransitionInterstitial(Action onClosed)
        {
            ShowInterstitial("sceneTransition", onClosed);
        }

        public void ShowInSceneIntersitital(Action onClosed)
        {
            ShowInterstitial("inScene", onClosed);
        }

        public void ShowAppShelf()
        {
            Ads.ShowAppShelf();
        }

        private void ShowInterstitial(string location, Action onClosed)
        {
            if (ResourceManager.Instance.IsNoAds)
            {
                onClosed?.Invoke();
                return;
            }

            // Music and the countdown hold while the ad is up.
            OnDisableMusic?.Invoke();
            Ads.ShowInterstitial(location, () =>
            {
                OnEnableMusic?.Invoke();
                onClosed?.Invoke();
            });
        }

        /// <summary>
        /// The publisher's ad at launch and on every return to the app; the game stops its clock
        /// while it is up.
        /// </summary>
        private void ShowSessionStart()
        {
            if (ResourceManager.Instance.IsNoAds)
            {
                return;
            }

            OnSessionStartShown?.Invoke();
            Ads.ShowInterstitial("sessionStart", () => OnSessionStartHidden?.Invoke());
        }
    }
}
