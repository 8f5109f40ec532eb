/*
 * Tracks a two-day offer window that starts when Create is called, saving its start timestamp and
 * a finished flag to PlayerPrefs so the state survives restarts. Awake restores and rechecks the
 * saved state. Start then runs a once-a-second coroutine that closes the window when it runs out
 * and raises OnUpdateTime on every tick. Buy closes the window early. The two time properties
 * format the seconds left for display.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


namespace PririRix.TwoForTwo
{
    public class StarterPackManager : MonoBehaviour
    {
        public bool IsCreated => isCreated;
        public bool IsFinished => isFinished;
        public bool IsShowInCurrentSession { get; set; }

        /// <summary>
        /// Key for the start timestamp, stored as a string; a missing key reads back as the text
        /// "null", which Awake treats as never created.
        /// </summary>
        private const string keyCreatedTime = "SP_CREATED_TIME";
        private const string keyIsFinished = "SP_IS_FINISHED";
        
        /// <summary>
        /// Length of the offer in seconds. The expiry checks subtract 60 from the end, so the
        /// window counts as finished one minute before this runs out.
        /// </summary>
        private const double timeOfAction = 172800; // two days = 172800
        private double createdTime;
        private bool isFinished;
        private bool isCreated;

        public string ShortPrintTime
        {
            get
            {
                // Seconds left are the window minus the time elapsed. For example, created 1000 s
                // ago gives 171800 s, which FormatTimeDHM shows as 1, 23 and 43 with the localized
                // day, hour and minute suffixes.
                var time = timeOfAction - (Helpers.GetCurrentUnixTimestamp() - createdTime);

                if (time < 0)
                {
                    time = 0;
                }

                return FormatTimeDHM(
                    time, 
                    Lang.LangManager.Instance.Get("TimerD"), 
                    Lang.LangManager.Instance.Get("TimerH"), 
                    Lang.LangManager.Instance.Get("TimerM"));
            }
        }

        public string FullPrintTime => Helpers.FormatTimeWithHours(timeOfAction - (Helpers.GetCurrentUnixTimestamp() - createdTime));

        private void Awake()
        {
            // If the saved flag already says finished, the timestamp is not parsed, so createdTime
            // stays 0 and isCreated stays false.
            var strCreated = PlayerPrefs.GetString(keyCreatedTime, "null");
            isFinished = PlayerPrefsUtility.GetBool(keyIsFinished, false);
            
            if (!strCreated.Equals("null") && !isFinished)
            {
                createdTime = Convert.ToDouble(strCreated);
                // Rechecks expiry against the current clock, since time may have passed while the
                // game was closed, and saves the result at once.
                isFinished = Helpers.GetCurrentUnixTimestamp() >= createdTime + timeOfAction - 60;
                isCreated = true;
                
                PlayerPrefsUtility.SetBool(keyIsFinished, isFinished);
            }
        }

        private void Start()
        {
            StartCoroutine(Time());
        }

        private IEnumerator Time()
        {
            while (true)
            {
                // isCreated keeps this from firing before Create; isFinished makes OnFinished fire
                // only once per window.
                if (!isFinished && isCreated && Helpers.GetCurrentUnixTimestamp() >= createdTime + timeOfAction - 60)
                {
                    isFinished = true;
                    
                    PlayerPrefsUtility.SetBool(keyIsFinished, isFinished);

                    if (OnFinished != null)
                    {
                        OnFinished();
                    }
                }

                // Raised every second whether or not an offer is running, so listeners can refresh
                // the countdown text.
                if (OnUpdateTime != null)
                {
                    OnUpdateTime();
                }

                yield return new WaitForSeconds(1f);
            }
        }

        /// <summary>
        /// Starts a fresh window from now, overwriting any earlier saved start time and clearing
        /// the finished flag.
        /// </summary>
        public void Create()
        {
            isFinished = false;
            isCreated = true;

            createdTime = Helpers.GetCurrentUnixTimestamp();
            
            PlayerPrefs.SetString(keyCreatedTime, createdTime.ToString());
            PlayerPrefsUtility.SetBool(keyIsFinished, isFinished);
        }

        /// <summary>
        /// Ends the offer at once and raises OnFinished; createdTime is left unchanged.
        /// </summary>
        public void Buy()
        {
            isFinished = true;
            
            PlayerPrefsUtility.SetBool(keyIsFinished, isFinished);

            if (OnFinished != null)
            {
                OnFinished();
            }
        }

        private string FormatTimeDHM(double currentTimer, string day, string hour, string minute)
        {
            var t = TimeSpan.FromSeconds(currentTimer);
            return string.Format("{0}{1} {2:D2}{3} {4:D2}{5}", t.Days, day, t.Hours, hour, t.Minutes, minute);
        }
        
        public event Action OnUpdateTime;
        public event Action OnFinished;
    }
}
