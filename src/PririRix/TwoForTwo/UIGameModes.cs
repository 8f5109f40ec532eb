/*
 * Mode picker: selecting a cell shows a transition interstitial, and its callback sets the chosen
 * mode and clears both power-ups. It then either resumes a saved, unfinished environment for that
 * mode through LoaderGrid or starts a new game.
 */
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Grid;
using UnityEngine;

namespace PririRix.TwoForTwo
{
    public class UIGameModes : UIWindow
    {
        [SerializeField] private GameManager game;

        public void SelectGameMode(UIGameModeCell cell)
        {
            PublishingService.Instance.ShowSceneTransitionInterstitial(() =>
            {                
                ResourceManager.Instance.CurrentGameMode = cell.Mode;
                ResourceManager.Instance.HammerPowerUp.IsUse = false;
                ResourceManager.Instance.X2PowerUp.IsUse = false;
                // Resuming needs a stored environment that is not finished; in every other case
                // Restart starts fresh.
                if (ResourceManager.Instance.GameEnvironment.IssetEnviroment(ResourceManager.Instance.CurrentGameMode, string.Empty) && !GameEnvironmentManager.IsFinishedEnviroment(ResourceManager.Instance.CurrentGameMode, string.Empty))
                {
                    game.Load();
                    game.SetGameState(new StateEntity(State.LoaderGrid));
                }
                else
                {
                    game.Restart();
                }
            });
        }
    }
}
