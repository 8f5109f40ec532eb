/*
 * Handles the three buttons of the popup offered when a saved grid exists: continue it, start a
 * new game, or go back to the menu. Each handler passes its work as a callback to the publishing
 * service's scene-transition interstitial call, so the game changes only when that callback runs.
 * Continue and NewGame run the same follow-up screen checks. Continue calls StartGame first, and
 * NewGame calls Restart first. Home sets the Play state at once and the Menu state inside the
 * callback.
 */
using Assets.Scripts.Synonia;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using PririRix.Lang;
using TMPro;

namespace PririRix.TwoForTwo
{
    public class UILoaderGridPopup : UIPopup
    {
        [SerializeField] private GameManager gameManager;

        /// <summary>
        /// Resumes the loaded grid. The follow-up screen checks come after StartGame in the
        /// callback, so any state they set is applied after the game has started.
        /// </summary>
        public void Continue()
        {
            PublishingService.Instance.ShowSceneTransitionInterstitial(() =>
            {
                GameAnalytics.Instance.TrackInterstitial();

                gameManager.StartGame();

                // The timed modes sec60 and sec120 and the challenges mode skip every follow-up
                // screen. Other modes, such as m5x5, go through the chain below.
                if (ResourceManager.Instance.CurrentGameMode != GameMode.sec60 && ResourceManager.Instance.CurrentGameMode != GameMode.sec120 && ResourceManager.Instance.CurrentGameMode != GameMode.challenges)
                {
                    // Only the first matching branch applies, in this order: starter pack,
                    // completed mission, gift, available mission. The starter pack appears once
                    // per session, because the flag set just before the state switch makes this
                    // condition false on later passes.
                    if (ResourceManager.Instance.StarterPack.IsCreated && !ResourceManager.Instance.StarterPack.IsFinished && !ResourceManager.Instance.StarterPack.IsShowInCurrentSession)
                    {
                        ResourceManager.Instance.StarterPack.IsShowInCurrentSession = true;
                        gameManager.SetGameState(new StateEntity(State.StartedPack));
                    }
                    else if (ResourceManager.Instance.Mission.CurrentMission.IsCompleted)
                    {
                        // A completed current mission and a merely available mission both lead to
                        // Missions, but a completed mission takes priority over the gift.
                        gameManager.SetGameState(new StateEntity(State.Missions));
                    }
                    else if (ResourceManager.Instance.Gift.IsAvailable)
                    {
                        gameManager.SetGameState(new StateEntity(State.Gift));
                    }
                    else if (ResourceManager.Instance.Mission.IsAvailable)
                    {
                        gameManager.SetGameState(new StateEntity(State.Missions));
                    }
                }
            });

        }

        public void NewGame()
        {
            PublishingService.Instance.ShowSceneTransitionInterstitial(() =>
            {
                // Same follow-up chain as Continue, but Restart is called instead of StartGame,
                // and the interstitial is tracked after it rather than before.
                gameManager.Restart();
                GameAnalytics.Instance.TrackInterstitial();

                if (ResourceManager.Instance.CurrentGameMode != GameMode.sec60 && ResourceManager.Instance.CurrentGameMode != GameMode.sec120 && ResourceManager.Instance.CurrentGameMode != GameMode.challenges)
                {
                    if (ResourceManager.Instance.StarterPack.IsCreated && !ResourceManager.Instance.StarterPack.IsFinished && !ResourceManager.Instance.StarterPack.IsShowInCurrentSession)
                    {
                        ResourceManager.Instance.StarterPack.IsShowInCurrentSession = true;
                        gameManager.SetGameState(new StateEntity(State.StartedPack));
                    }
                    else if (ResourceManager.Instance.Mission.CurrentMission.IsCompleted)
                    {
                        gameManager.SetGameState(new StateEntity(State.Missions));
                    }
                    else if (ResourceManager.Instance.Gift.IsAvailable)
                    {
                        gameManager.SetGameState(new StateEntity(State.Gift));
                    }
                    else if (ResourceManager.Instance.Mission.IsAvailable)
                    {
                        gameManager.SetGameState(new StateEntity(State.Missions));
                    }
                }
            });
        }

        public void Home()
        {
            // Play is set before the interstitial call and Menu only inside its callback, so the
            // game leaves this popup's state straight away and reaches the menu once the callback
            // runs.
            gameManager.SetGameState(new StateEntity(State.Play));
            PublishingService.Instance.ShowSceneTransitionInterstitial(() =>
            {
                gameManager.SetGameState(new StateEntity(State.Menu));
                GameAnalytics.Instance.TrackInterstitial();
            });
        }
    }
}
