/*
 * Runs a word quest whose progress survives restarts through PlayerPrefs. Awake restores the saved
 * word index, the per-letter status string and the claim time, then picks a state. A coroutine
 * started in Start ticks once a second: in Timeout it generates a new random word once the
 * cooldown has passed since the last claim, and it raises OnUpdateTime on every tick. OpenLetter
 * reveals letters left to right until the status is all '1', which moves the quest to Reward.
 * GetReward then pays the bonus stars, stamps the claim time and returns to Timeout, and every
 * change is written back by SaveToPlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace PririRix.TwoForTwo
{
    public class DailyQuestManager : MonoBehaviour
    {
        private const string KeyOpenedWordTime = "DQ_OPENED_WORD_TIME";
        private const string KeyCurrentWordIndex = "DQ_CURRENT_WORD_INDEX";
        private const string KeyWordStatus = "DQ_WORD_STATUS";
        private const string KeyTotalCount = "DQ_TOTAL_COUNT";
        
        /// <summary>
        /// Measured in the units of Helpers.GetCurrentUnixTimestamp and counted from the moment
        /// GetReward stamps openedWordTime.
        /// </summary>
        private const double cooldown = 7200d;
        private const int bonusStars = 10;

        [SerializeField]
        private string[] dbWords;
        
        public event Action OnGenerateNewWord;
        public event Action<int> OnOpenedLetter;
        public event Action<string> OnOpenedWord;
        public event Action OnUpdateTime;

        public string CurrentWord => dbWords[currWordIndex];
        public char CurrentLetter => dbWords[currWordIndex][currLetterIndex];
        public string CurrentWordStatus => currWordStatus;
        public DailyQuestState State => state;
        /// <summary>
        /// Remaining time is cooldown minus elapsed time since the claim; for example, a claim 1000
        /// units ago leaves 7200 - 1000 = 6200 to format.
        /// </summary>
        public string PrintTime => Helpers.FormatTimeWithHours(cooldown - (Helpers.GetCurrentUnixTimestamp() - openedWordTime));
        public int TotalCount => totalCount;

        private double openedWordTime;
        private int currWordIndex;
        private int currLetterIndex;
        /// <summary>
        /// Holds one char per letter of the current word, '0' for hidden and '1' for opened; it
        /// stays empty until a word exists.
        /// </summary>
        private string currWordStatus = string.Empty;
        private DailyQuestState state;
        private int totalCount;

        private void Awake()
        {
            // Stored as a string because PlayerPrefs has no double setter; the "0" default lets a
            // fresh install pass the cooldown check below.
            openedWordTime = Convert.ToDouble(PlayerPrefs.GetString(KeyOpenedWordTime, "0"));
            currWordIndex = PlayerPrefs.GetInt(KeyCurrentWordIndex, -1);
            currWordStatus = PlayerPrefs.GetString(KeyWordStatus, string.Empty);
            // Because letters open strictly in order, the next letter to open sits at the count of
            // already opened ones.
            currLetterIndex = GetOpenLettersCount();
            totalCount = PlayerPrefs.GetInt(KeyTotalCount, 0);
            
            if (currWordIndex == -1) // first game
            {
                // With openedWordTime at 0, this passes whenever the timestamp is at least
                // cooldown, so a first game starts with a word.
                if (openedWordTime + cooldown <= Helpers.GetCurrentUnixTimestamp())
                {
                    GenerateNewWord(GenerateType.Time);
                }
                else
                {
                    state = DailyQuestState.Timeout;
                }
            }
            else
            {
                var openLetters = GetOpenLettersCount();
                // While a word is in progress openedWordTime is 0 and the saved status decides
                // between InProgress and Reward; a claimed word waits in Timeout for the next one.
                if (openedWordTime == 0)
                {
                    if (openLetters == currWordStatus.Length)
                    {
                        state = DailyQuestState.Reward;
                    }
                    else
                    {
                        state = DailyQuestState.InProgress;
                    }
                }
                else
                {
                    state = DailyQuestState.Timeout;
                }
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
                // Only Timeout checks the clock, so a word that is in progress or awaiting its
                // reward is never replaced by the timer.
                if (state == DailyQuestState.Timeout)
                {
                    if (openedWordTime + cooldown <= Helpers.GetCurrentUnixTimestamp())
                    {
                        GenerateNewWord(GenerateType.Time);
                    }
                }

                OnUpdateTime?.Invoke();
                yield return new WaitForSeconds(1);
            }
        }

        public void OpenLetter()
        {
            // Marks the letter at currLetterIndex and advances it, keeping the index equal to the
            // number of '1's.
            currWordStatus = ReplaceAtIndex(currWordStatus, currLetterIndex, '1');
            currLetterIndex += 1;
            int openLetters = GetOpenLettersCount();
            OnOpenedLetter?.Invoke(openLetters);

            // A completed word only switches to Reward here; stars are added later by GetReward.
            if (openLetters == currWordStatus.Length)
            {
                var word = dbWords[currWordIndex];
                state = DailyQuestState.Reward;
                GameAnalytics.Instance.TrackDailyQuestCompleted(totalCount);
                DeltaDNAAnalytics.Instance.TrackCompleteWordChallenge(ResourceManager.Instance, totalCount, word, bonusStars);
                OnOpenedWord?.Invoke(word);
            }

            // Saving after each letter keeps partial progress across restarts.
            SaveToPlayerPrefs();
        }

        public int GetOpenLettersCount()
        {
            int countOpenLetters = 0;

            for (int i = 0; i < currWordStatus.Length; i++)
            {
                if (currWordStatus[i] == '1')
                {
                    countOpenLetters++;
                }
            }

            return countOpenLetters;
        }

        public void GenerateNewWord(GenerateType generateType)
        {
            // Random.Range with int arguments excludes the upper bound, giving any valid index,
            // and the same word can come up again.
            currWordIndex = UnityEngine.Random.Range(0, dbWords.Length);
            // A zero claim time is what Awake reads as a word still in progress rather than one
            // waiting out its cooldown.
            openedWordTime = 0;
            currLetterIndex = 0;
            totalCount++;

            // Builds one '0' per letter, so a five-letter word starts as "00000".
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < dbWords[currWordIndex].Length; i++)
            {
                sb.Append("0");
            }

            currWordStatus = sb.ToString();
            state = DailyQuestState.InProgress;
            SaveToPlayerPrefs();

            GameAnalytics.Instance.TrackDailyQuestStart(totalCount);
            OnGenerateNewWord?.Invoke();
            DeltaDNAAnalytics.Instance.TrackStartWordChallenge(ResourceManager.Instance, totalCount, dbWords[currWordIndex], generateType);
        }

        public void GetReward()
        {
            // Outside Reward this does nothing, so a second call after claiming cannot add stars
            // again.
            if (state == DailyQuestState.Reward)
            {
                // Stamping the claim time here starts the cooldown that the Time coroutine waits
                // out.
                openedWordTime = Helpers.GetCurrentUnixTimestamp();
                ResourceManager.Instance.Stars += bonusStars;
                state = DailyQuestState.Timeout;
                SaveToPlayerPrefs();
                DeltaDNAAnalytics.Instance.TrackReceiveCoins(ResourceManager.Instance, bonusStars, "Reward for word quest", "reward");
            }
        }

        private void SaveToPlayerPrefs()
        {
            PlayerPrefs.SetString(KeyOpenedWordTime, openedWordTime.ToString());
            PlayerPrefs.SetInt(KeyTotalCount, totalCount);
            PlayerPrefs.SetInt(KeyCurrentWordIndex, currWordIndex);
            PlayerPrefs.SetString(KeyWordStatus, currWordStatus);
            PlayerPrefs.Save();
        }

        private string ReplaceAtIndex(string text, int index, char c)
        {
            StringBuilder sb = new StringBuilder(text);
            // Strings are immutable, so the char is replaced in a StringBuilder copy and a new
            // string is returned.
            sb[index] = c;
            return sb.ToString();
        }

        /// <summary>
        /// The value is passed with the start-of-challenge analytics event; the timer path uses
        /// Time.
        /// </summary>
        public enum GenerateType
        {
            Time,
            RV
        }
    }
}
