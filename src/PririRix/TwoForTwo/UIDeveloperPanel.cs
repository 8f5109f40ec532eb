/*
 * Hidden debug panel: each call to ClickForOpenDeveloperPanel counts a tap and the tenth opens the
 * panel. The other handlers each forward one action to the gift, daily quest or challenge
 * managers, or to the serialized grid.
 */
using UnityEngine;

namespace PririRix.TwoForTwo
{
    public class UIDeveloperPanel : MonoBehaviour
    {
        [SerializeField] private RectTransform developerPanel;
        [SerializeField] private Assets.Scripts.Synonia.Grid.Grid grid;

        /// <summary>
        /// Taps since the last open or hide; both of those reset it to 0.
        /// </summary>
        private int countClickOpenDeveloperPanel;

        public void ClickForOpenDeveloperPanel()
        {
            countClickOpenDeveloperPanel++;
            // E.g. taps 1 to 9 do nothing, while tap 10 shows the panel and starts the count
            // again.
            if (countClickOpenDeveloperPanel >= 10)
            {
                countClickOpenDeveloperPanel = 0;
                developerPanel.gameObject.SetActive(true);
            }
        }

        public void ClickHideDeveloperPanel()
        {
            countClickOpenDeveloperPanel = 0;
            developerPanel.gameObject.SetActive(false);
        }

        public void ClickResetGift()
        {
            ResourceManager.Instance.Gift.Reset();
        }

        public void ClickRaiseSpawnLetters()
        {
            // Sets the grid's SpawnRateLetters to 1; ClickRaiseSpawnCoins does the same for
            // SpawnRateStars.
            grid.SpawnRateLetters = 1;
        }

        public void ClickGenerateNewWord()
        {
            ResourceManager.Instance.DailyQuest.GenerateNewWord(DailyQuestManager.GenerateType.RV);
        }

        public void ClickRaiseSpawnCoins()
        {
            grid.SpawnRateStars = 1;
        }

        public void ClickDoublesDots()
        {
             grid.DoublesDots();
        }

        public void ClickResetAllChallenges()
        {
            ResourceManager.Instance.Challenges.ResetAllChallenges();
        }

        public void ClickCompleteCurrentChallenge()
        {
            ResourceManager.Instance.Challenges.CompleteCurrentChallenge();
        }
    }
}
