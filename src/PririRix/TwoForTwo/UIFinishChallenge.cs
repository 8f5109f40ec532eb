/*
 * Success popup for a challenge. It titles itself from the difficulty band and the 1-based place
 * within it, plays a particle burst, and hides that burst on the next game state change it hears
 * about while enabled. ClickNext moves on to the next challenge id, or back to the challenge list
 * after the last one.
 */
using Assets.Scripts.Synonia;
using PririRix.Lang;
using TMPro;
using UnityEngine;

namespace PririRix.TwoForTwo
{
    public class UIFinishChallenge : UIPopup
    {
        [SerializeField] private GameManager game;
        [SerializeField] private TextMeshProUGUI titleWindow;
        [SerializeField] private ParticleSystem particles;

        private void OnEnable()
        {
            int curentChallenge = ResourceManager.Instance.Challenges.CurrentChallengeId;
            string section = string.Empty;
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
            sectionPrint = char.ToUpper(sectionPrint[0]) + sectionPrint.Substring(1);
            string fullName = sectionPrint + " " + LangManager.Instance.Get("ChallengeLevel") + " " + (ResourceManager.Instance.Challenges.CurrentChallengeIdInSection + 1);
            titleWindow.SetText(fullName.ToUpper());
            particles.gameObject.SetActive(true);
            particles.Play();
            // Subscribed here and removed in OnDisable, so the handler is attached only while the
            // popup is open.
            game.OnChangeGameState += GameManager_OnChangeGameState;
        }

        private void OnDisable()
        {
            if (game != null)
            {
                game.OnChangeGameState -= GameManager_OnChangeGameState;
            }
        }

        /// <summary>
        /// Only hides the particles; both state arguments are ignored.
        /// </summary>
        private void GameManager_OnChangeGameState(StateEntity current, StateEntity prev)
        {
            particles.gameObject.SetActive(false);
        }

        public void ClickHide()
        {
            game.SetGameState(new StateEntity(State.Challenges));
        }

        public void ClickNext()
        {
            // The next id may be at most 44; e.g. from id 44 the check sees 45 and returns to the
            // list instead.
            if (ResourceManager.Instance.Challenges.CurrentChallengeId + 1 > 44)
            {
                game.SetGameState(new StateEntity(State.Challenges));
                return;
            }
            // Before the restart the mode is forced to challenges and both power-ups are cleared,
            // so the next challenge starts without them.
            ResourceManager.Instance.CurrentGameMode = GameMode.challenges;
            ResourceManager.Instance.Challenges.CurrentChallengeId++;
            ResourceManager.Instance.HammerPowerUp.IsUse = false;
            ResourceManager.Instance.X2PowerUp.IsUse = false;
            game.Restart();
        }
    }
}
