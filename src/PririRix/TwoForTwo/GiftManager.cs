/*
 * Runs a repeating gift on a cooldown of 60*60*12 = 43,200 timestamp units, and keeps the
 * last-claim timestamp in PlayerPrefs as a string. Start loads or seeds that timestamp and starts
 * a coroutine that re-checks availability every real-time second and raises OnUpdateTime, so
 * listeners can refresh PrintTime or RemainSeconds. Use credits the pending stars, restarts the
 * cooldown, reports analytics and raises OnUsedGift, while Reward only raises the amount for the
 * next Use.
 */
using System;
using System.Collections;
using UnityEngine;

namespace PririRix.TwoForTwo
{
    public class GiftManager : MonoBehaviour
    {
        #region fields

        private const string KeyGiftUseTime = "GIFT_USE_TIME";

        private const int firstGiftStars = 30;

        private const int secondGiftStars = 20;
        
        private const double cooldown = (60 * 60 * 12);

        private double lastUse;

        public event Action OnUpdateTime;

        public event Action OnUsedGift;


        private bool isAvailable;

        private int receivedStars = firstGiftStars;

        #endregion

        #region properties

        public int ReceivedStars
        {
            get { return receivedStars; }
        }

        public bool IsAvailable
        {
            get { return isAvailable; }
        }

        public string PrintTime
        {
            get
            {
                return Helpers.FormatTimeWithHours(cooldown - (Helpers.GetCurrentUnixTimestamp() - lastUse));
            }
        }

        public double RemainSeconds
        {
            // This goes negative once the gift is available: with lastUse = now - 43,210 it
            // returns -10.
            get { return cooldown - (Helpers.GetCurrentUnixTimestamp() - lastUse); }
        }

        public DateTime RestoreTimeGift
        {
            get { return Helpers.UnixTimeStampToDateTime(lastUse + cooldown); }
        }

        #endregion

        #region methods

        private void Start()
        {
            // With no stored value, the default lies 10 units past the cooldown, so the gift is
            // already available on a first run.
            lastUse = Convert.ToDouble(PlayerPrefs.GetString(KeyGiftUseTime, (Helpers.GetCurrentUnixTimestamp() - cooldown - 10).ToString()));
            // Writes the value back so that a seeded default is also persisted.
            PlayerPrefs.SetString(KeyGiftUseTime, lastUse.ToString());
            isAvailable = (Helpers.GetCurrentUnixTimestamp() - lastUse) > cooldown;
            StartCoroutine(Time());
        }

        public void Use()
        {
            int givenStars = receivedStars;
            ResourceManager.Instance.Stars += givenStars;
            lastUse = Helpers.GetCurrentUnixTimestamp();
            PlayerPrefs.SetString(KeyGiftUseTime, lastUse.ToString());
            // A Reward bonus lasts for one claim only, and the next gift drops back to 30 stars.
            receivedStars = firstGiftStars;
            isAvailable = (Helpers.GetCurrentUnixTimestamp() - lastUse) > cooldown;
                
            DeltaDNAAnalytics.Instance.TrackReceiveCoins(ResourceManager.Instance, givenStars, "Reward for daily gift", "reward");

            if (OnUsedGift != null)
                OnUsedGift();
        }

        public void Reward()
        {
            receivedStars = secondGiftStars + firstGiftStars;
        }

        public void Reset()
        {
            // Backdates the claim without touching isAvailable, which changes on the coroutine's
            // next tick.
            lastUse = Helpers.GetCurrentUnixTimestamp() - cooldown - 10;
            PlayerPrefs.SetString(KeyGiftUseTime, lastUse.ToString());
        }
        
        private IEnumerator Time()
        {
            while (true)
            {
                isAvailable = (Helpers.GetCurrentUnixTimestamp() - lastUse) > cooldown;
                if (OnUpdateTime != null)
                    OnUpdateTime();
                yield return new WaitForSecondsRealtime(1);
            }
        }

        #endregion
    }
}
