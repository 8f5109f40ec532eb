/*
 * Runs the popup shown when the board has no moves left, offering a new game, a power-up from the
 * embedded panel, or an undo paid for by an ad. The power-up buttons hand off to UIPowerUpPanel
 * with a callback that resumes play through GameManager. The undo button checks connectivity and
 * the undo count, then shows a rewarded video or an interstitial whose callback reverts the grid,
 * spends one undo and resumes. UpdateUndo picks which of the undo-step or cooldown-timer panels is
 * visible, and reruns on enable, after each undo and on each undo timer event.
 */
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Grid;
using PririRix.Lang;
using UnityEngine;
using UnityEngine.UI;

namespace PririRix.TwoForTwo
{
    public class UINoMoreMovesPopup : UIPopup
    {
        [SerializeField]
        private UIPowerUpPanel uiPowerUpPanel;
        [SerializeField]
        private GameManager gameManager;
        [SerializeField]
        private UIController uiController;
        [SerializeField]
        private Grid grid;

        [Header("Undo panel")]
        [SerializeField]
        private RectTransform undoStepPanel;
        [SerializeField]
        private Text undoCountStepText;
        [SerializeField]
        private GameObject undoRewardedGameObject;
        [SerializeField]
        private Image undoBGImage;
        [SerializeField]
        private RectTransform undoTimePanel;
        [SerializeField]
        private Text undoTimeText;

        /// <summary>
        /// Time of the last accepted undo click, used for a 1.5 second debounce; starting at 0, the
        /// first click passes once Time.time exceeds 1.5.
        /// </summary>
        private float clickLastTime = 0;
        private ResourceManager rm
        {
            get { return ResourceManager.Instance; }
        }

        /// <summary>
        /// Refreshes the undo panels before subscribing so the popup is right at once, then listens
        /// for timer ticks so the cooldown text keeps counting.
        /// </summary>
        private void OnEnable()
        {
            UpdateUndo();
            ResourceManager.Instance.Undo.OnUpdateTime += UndoManager_OnUpdateTime;
        }

        private void OnDisable()
        {
            // Unsubscribes through Instance only while ResourceManager.IsNull is false, so
            // disabling during teardown does not reach for a manager that is gone.
            if (!ResourceManager.IsNull)
            {
                ResourceManager.Instance.Undo.OnUpdateTime -= UndoManager_OnUpdateTime;
            }
        }

        /// <summary>
        /// Hides this window before GameManager ends the game.
        /// </summary>
        public void ClickNewGame()
        {
            uiController.HideNoMoreMovesWindow();
            gameManager.GameOverAfterNoMoreMoves();
        }

        /// <summary>
        /// The resume callback runs only if UIPowerUpPanel calls it, which happens when the stars
        /// cover the cost; for x2 and hammer that includes a click that cancels a selection.
        /// </summary>
        public void ClickX2PowerUp()
        {
            uiPowerUpPanel.ClickX2PowerUp(delegate()
            {
                gameManager.ContinueGameAfterNoMoreMoves();
            });
        }

        public void ClickHammerPowerUp()
        {
            uiPowerUpPanel.ClickHammerPowerUp(delegate()
            {
                gameManager.ContinueGameAfterNoMoreMoves();
            });
        }

        public void ClickShufflePowerUp()
        {
            uiPowerUpPanel.ClickShufflePowerUp(delegate()
            {
                gameManager.ContinueGameAfterNoMoreMoves();
            });
        }

        public void ClickUndoStep()
        {
            // Clicks within 1.5 seconds of the last accepted one are dropped; the timestamp is
            // taken before the checks, so an offline click also starts a new window.
            if (Time.time - clickLastTime > 1.5f)
            {
                clickLastTime = Time.time;

                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    uiController.MessagePopupWindow.SetValues(UIMessagePopup.MessageType.OneBtn, LangManager.Instance.Get("NoInternetConnection"), () =>
                    {
                        uiController.AnimHideMessagePopup();
                    }, () =>
                    {
                        uiController.AnimHideMessagePopup();
                    });

                    uiController.AnimShowMessagePopup();
                    return;
                }
                else if (rm.Undo.Count == 1 && PublishingService.Instance.IsRewardedVideoReady())
                {
                    GameAnalytics.Instance.TrackRV("UNDO");
                    DeltaDNAAnalytics.Instance.TrackRVClicked(ResourceManager.Instance, "no more moves window", "undo");

                    PublishingService.Instance.ShowRewardedVideo(delegate (bool isComplete)
                    {
                        if (isComplete)
                        {
                            rm.Undo.UseUndo();
                            rm.CountMoves++;
                            grid.RevertToPrevState();
                            gameManager.ContinueGameAfterNoMoreMoves();
                            UpdateUndo();

                            GameAnalytics.Instance.TrackRVComplete("UNDO");
                            DeltaDNAAnalytics.Instance.TrackRVWatched(ResourceManager.Instance, "no more moves window", "undo");
                        }
                    });
                }
                else if (rm.Undo.Count > 0)
                {
                    PublishingService.Instance.ShowInSceneIntersitital(delegate ()
                    {
                        grid.RevertToPrevState();
                        rm.Undo.UseUndo();
                        rm.CountMoves++;
                        GameAnalytics.Instance.TrackInterstitial();
                        gameManager.ContinueGameAfterNoMoreMoves();
                        UpdateUndo();
                    });
                }
            }
        }

        /// <summary>
        /// Both panels hide offline or when no grid states are saved, and with 0 undos only the
        /// timer panel shows. Otherwise a count of 3 reads "3 " plus the localized StepLeft text;
        /// the rewarded badge shows only for a count of 1, and then the step panel is visible only
        /// while a video is ready.
        /// </summary>
        private void UpdateUndo()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable || rm.GameEnvironment.CountGridStates == 0)
            {
                undoStepPanel.gameObject.SetActive(false);
                undoTimePanel.gameObject.SetActive(false);
                return;
            }
            else
            {
                if(rm.Undo.Count == 0)
                {
                    undoStepPanel.gameObject.SetActive(false);
                    undoTimePanel.gameObject.SetActive(true);
                    undoTimeText.text = rm.Undo.PrintTime;
                }
                else
                {

                    undoCountStepText.text = rm.Undo.Count.ToString() + " " + LangManager.Instance.Get("StepLeft");
                    undoRewardedGameObject.SetActive(rm.Undo.Count == 1);

                    if (rm.Undo.Count == 1)
                    {
                        if (PublishingService.Instance.IsRewardedVideoReady())
                        {
                            // The impression is logged on each refresh that shows the one-step
                            // rewarded panel, timer-driven refreshes included.
                            GameAnalytics.Instance.TrackRVImpression("UNDO");
                            DeltaDNAAnalytics.Instance.TrackRVImpression(ResourceManager.Instance, "no more moves window", "undo");
                            undoStepPanel.gameObject.SetActive(true);
                        }
                        else
                        {
                            undoStepPanel.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        undoStepPanel.gameObject.SetActive(true);
                    }
                    undoTimePanel.gameObject.SetActive(false);
                }
            }

        }

        private void UndoManager_OnUpdateTime()
        {
            UpdateUndo();
        }
    }
}
