/*
 * Failure popup for a challenge. Each opening builds the title from the difficulty band of the
 * current challenge and its 1-based place within that band. The buttons either return to the
 * challenge list or restart through an interstitial.
 */
using Assets.Scripts.Synonia;
using PririRix.Lang;
using TMPro;
using UnityEngine;

namespace PririRix.TwoForTwo
{
    public class UIFailedChallenge : UIPopup
    {
        [SerializeField] private GameManager game;
        [SerializeField] private TextMeshProUGUI titleWindow;

        private void OnEnable()
        {
            int curentChallenge = ResourceManager.Instance.Challenges.CurrentChallengeId;
            string section = string.Empty;
            // Bands by id: below 15 is easy, 15 to 29 is medium, and 30 and up is hard; e.g. id 17
            // gives ChallengeMedium.
            if (curentChallenge < 15)
            {
                section = "ChallengeEasy";
            }
            else if (curentChallenge < 30)
            {
                section = "ChallengeMedium";
            }
            else
            {
                section = "ChallengeHard";
            }
            string sectionPrint = LangManager.Instance.Get(section).ToLower();
            // Reads sectionPrint[0], so the localized section text must not be empty.
            sectionPrint = char.ToUpper(sectionPrint[0]) + sectionPrint.Substring(1); 
            string fullName = sectionPrint + " " + LangManager.Instance.Get("ChallengeLevel") + " " + (ResourceManager.Instance.Challenges.CurrentChallengeIdInSection + 1);
            titleWindow.SetText(fullName.ToUpper());
        }

        public void ClickHide()
        {
            game.SetGameState(new StateEntity(State.Challenges));
        }

        public void ClickRestartGame()
        {
            // The restart and its tracking run only inside the callback passed to the interstitial
            // service.
            PublishingService.Instance.ShowSceneTransitionInterstitial(() =>
            {
                game.Restart();
                GameAnalytics.Instance.TrackInterstitial();
            });
        }
    }
}
