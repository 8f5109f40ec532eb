/*
 * Drives the daily word popup: while DailyQuest is in the InProgress or Reward state it shows the
 * current word as a row of letter tiles, and in any other state it shows a countdown to the next
 * word with a rewarded-video offer to unlock one at once. OnEnable subscribes to DailyQuest's time
 * updates, so each tick re-runs UpdateLetters. UpdateLetters switches the panels and rebuilds the
 * tiles only when the word has changed. A completed video only raises a flag, and the next Update
 * then asks DailyQuest for a new word with the RV generate type.
 */
using DG.Tweening;
using PririRix.Lang;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace PririRix.TwoForTwo
{
    public class UIDailyQuest : UIPopup
    {
        [SerializeField] private UILetter template;
        [SerializeField] private Transform lettersParent;

        [Header("Exist word")]
        [SerializeField] private RectTransform existWordPanel;
        [SerializeField] private Button getBtn;
        [SerializeField] private ParticleSystem boom;
        
        [Header("Not available word")]
        [SerializeField] private RectTransform wordNotAvailablePanel;
        [SerializeField] private Text timer;
        [SerializeField] private Button unlockNowForRwdBtn;
        [SerializeField] private RectTransform unlockNowPanel;

        /// <summary>
        /// Tiles in word order, so index i matches word[i] and CurrentWordStatus[i]; the list is
        /// created on the first UpdateLetters call.
        /// </summary>
        private List<UILetter> letters;
        /// <summary>
        /// Word the tiles were last built for. Unity calls OnEnable before Start, so on the first
        /// opening this is still empty and any non-empty word triggers a build.
        /// </summary>
        private string currentWord = string.Empty; 
        private ResourceManager rm;
        /// <summary>
        /// Raised by the rewarded-video callback and consumed in Update, so the word is generated
        /// in a frame of this component rather than inside the callback.
        /// </summary>
        private bool isNeedGenerateNewWord;

        private void Awake()
        {
            rm = ResourceManager.Instance;
        }

        private void Start()
        {
            currentWord = rm.DailyQuest.CurrentWord;
        }

        /// <summary>
        /// Update runs only while the popup is active, so a flag raised after the popup closes
        /// waits until it is opened again.
        /// </summary>
        private void Update()
        {
            if (isNeedGenerateNewWord)
            {
                rm.DailyQuest.GenerateNewWord(DailyQuestManager.GenerateType.RV);
                isNeedGenerateNewWord = false;
            }
        }

        private void OnEnable()
        {
            // UpdateLetters must run before UpdateColors, because it creates the letters list that
            // UpdateColors reads.
            UpdateLetters();
            rm.DailyQuest.OnUpdateTime += DailyQuestManager_OnUpdateTime;
            rm.DailyQuest.OnOpenedWord += DailyQuestManager_OnOpenedWord;
            bool isReady = PublishingService.Instance.IsRewardedVideoReady();
            // The button is enabled only if a video is ready at the moment of opening; UnlockNow
            // disables it again after use.
            unlockNowForRwdBtn.interactable = isReady;
            if (isReady && wordNotAvailablePanel.gameObject.activeSelf)
            {
                GameAnalytics.Instance.TrackRVImpression("DAILY_QUEST_UNLOCK_NOW");
                DeltaDNAAnalytics.Instance.TrackRVImpression(rm, "word challenge window", "unlock new word now");
            }
            UpdateColors();
        }

        private void OnDisable()
        {
            // Removes the handlers added in OnEnable so that reopening doesn't stack them; this is
            // skipped when ResourceManager.IsNull is true.
            if (!ResourceManager.IsNull)
            {
                rm.DailyQuest.OnUpdateTime -= DailyQuestManager_OnUpdateTime;
                rm.DailyQuest.OnOpenedWord -= DailyQuestManager_OnOpenedWord;
            }
        }

        private void DailyQuestManager_OnOpenedWord(string word)
        {
        }

        private void DailyQuestManager_OnUpdateTime()
        {
            UpdateLetters();
        }

        /// <summary>
        /// Gives each tile whether its CurrentWordStatus char is '1', plus true only for the tile
        /// at index countOpen - 1; e.g. with 3 open letters only letters[2] gets true, and with 0
        /// open none does.
        /// </summary>
        private void UpdateColors()
        {
            int countOpen = rm.DailyQuest.GetOpenLettersCount();
            for (int i = 0; i < letters.Count; i++)
            {
                if (countOpen == i + 1)
                {
                    letters[i].SetActive(rm.DailyQuest.CurrentWordStatus[i].Equals('1'), true);
                }
                else
                {
                    letters[i].SetActive(rm.DailyQuest.CurrentWordStatus[i].Equals('1'), false);
                }
            }
        }

        private void UpdateLetters()
        {
            if (letters == null)
            {
                letters = new List<UILetter>();
            }
            // Both the in-progress and reward states show the word; any other state shows the
            // countdown panel.
            if (rm.DailyQuest.State == DailyQuestState.InProgress || rm.DailyQuest.State == DailyQuestState.Reward)
            {
                existWordPanel.gameObject.SetActive(true);
                wordNotAvailablePanel.gameObject.SetActive(false);
                string word = rm.DailyQuest.CurrentWord;
                // Tiles are destroyed and rebuilt only when the word changes; otherwise the
                // existing tiles are kept and their open flags are not touched here.
                if (!currentWord.Equals(word))
                {
                    for (int i = 0; i < letters.Count; i++)
                    {
                        Destroy(letters[i].gameObject);
                    }
                    letters.Clear();
                    for (int i = 0; i < word.Length; i++)
                    {
                        GameObject letter = Instantiate(template.gameObject);
                        // Passing false makes the tile take its local layout under lettersParent
                        // instead of keeping its world position.
                        letter.transform.SetParent(lettersParent, false);
                        UILetter uiLeter = letter.GetComponent<UILetter>();
                        uiLeter.Set(word[i], rm.DailyQuest.CurrentWordStatus[i].Equals('1'));
                        letters.Add(uiLeter);
                    }
                    
                }
                currentWord = word;
                // The get button appears only in the Reward state.
                getBtn.gameObject.SetActive(rm.DailyQuest.State == DailyQuestState.Reward);
            }
            else
            {
                // The panel swap and slide-in run only on the switch away from the word view;
                // later ticks in this state only rewrite the timer text.
                if (existWordPanel.gameObject.activeSelf)
                {
                    existWordPanel.gameObject.SetActive(false);
                    wordNotAvailablePanel.gameObject.SetActive(true);
                    // The timer slides in from x = -500 and the unlock panel from x = 500, both
                    // reaching 0 over one second with an OutBack ease.
                    timer.rectTransform.anchoredPosition = new Vector2(-500, timer.rectTransform.anchoredPosition.y);
                    timer.rectTransform.DOAnchorPosX(0f, 1f).SetEase(Ease.OutBack);
                    unlockNowPanel.anchoredPosition = new Vector2(500, unlockNowPanel.anchoredPosition.y);
                    unlockNowPanel.DOAnchorPosX(0f, 1f).SetEase(Ease.OutBack);
                    if (unlockNowForRwdBtn.interactable && wordNotAvailablePanel.gameObject.activeSelf)
                    {
                        GameAnalytics.Instance.TrackRVImpression("DAILY_QUEST_UNLOCK_NOW");
                        DeltaDNAAnalytics.Instance.TrackRVImpression(rm, "word challenge window", "unlock new word now");
                    }
                }
                timer.text = LangManager.Instance.Get("NewWord") + ": " + rm.DailyQuest.PrintTime;
            }
        }

        /// <summary>
        /// Plays the burst, lets DailyQuest grant the reward, then refreshes so the panels follow
        /// whatever state DailyQuest is in afterwards.
        /// </summary>
        public void GetReward()
        {
            boom.gameObject.SetActive(true);
            boom.Play();
            rm.DailyQuest.GetReward();
            UpdateLetters();
        }

        public void UnlockNow()
        {
            // The button flag blocks a second tap once a video has been started, and the service
            // check covers a video that stopped being ready after the popup opened.
            if (unlockNowForRwdBtn.interactable && PublishingService.Instance.IsRewardedVideoReady())
            {
                GameAnalytics.Instance.TrackRV("DAILY_QUEST_UNLOCK_NOW");
                DeltaDNAAnalytics.Instance.TrackRVClicked(rm, "word challenge window", "unlock new word now");
                PublishingService.Instance.ShowRewardedVideo((isComplete) =>
                {
                    if (isComplete)
                    {
                        isNeedGenerateNewWord = true;
                        GameAnalytics.Instance.TrackRVComplete("DAILY_QUEST_UNLOCK_NOW");
                        GameAnalytics.Instance.TrackWordChallengeUnlockNowClick();
                        DeltaDNAAnalytics.Instance.TrackRVWatched(rm, "word challenge window", "unlock new word now");
                    }
                });
                // Disabled right after the request, whatever the video's outcome; only the next
                // OnEnable turns it back on.
                unlockNowForRwdBtn.interactable = false;
            }
        }
    }
}
