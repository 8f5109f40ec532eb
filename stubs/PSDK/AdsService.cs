// Stand-in for the publisher SDK's ads (TabTale PSDK): a rewarded video is always ready and completes at
// once; an interstitial or the app shelf shows and closes at once. Each ad is printed.
using System;
using UnityEngine;

namespace TabTale.Plugins.PSDK
{
    public class AdsService
    {
        public bool IsRewardedAdReady()
        {
            return true;
        }

        public void ShowRewardedAd(Action<bool> onClosed)
        {
            Show("rewarded");
            onClosed(true);
        }

        public void ShowInterstitial(string location, Action onClosed)
        {
            Show("interstitial " + location);
            onClosed();
        }

        public void ShowAppShelf()
        {
            Show("appshelf");
        }

        private void Show(string ad)
        {
            Engine.Out.WriteLine("ad " + ad);
        }
    }
}
