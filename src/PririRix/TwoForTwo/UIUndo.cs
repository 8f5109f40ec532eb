/*
 * Shows the in-game undo control in one of three forms. It hides entirely when undo can't apply,
 * shows a countdown to the next refill when no undos are left, or shows the remaining count. The
 * last undo is offered through a rewarded video. `UpdateState` re-decides the view on grid
 * changes, game-state changes, revive, restart, language change and undo timer ticks. Clicks spend
 * an undo only after a rewarded video completes or an interstitial closes. Then the grid reverts
 * and the view refreshes.
 */
using Assets.Scripts.Synonia.DeltaDNA;
using Assets.Scripts.Synonia.Grid;
using DG.Tweening;
using PririRix.Lang;
using UnityEngine;
using UnityEngine.UI;

namespace PririRix.TwoForTwo
{
	public class UIUndo : MonoBehaviour
	{
		[SerializeField] private UIController uiContoller;
		[SerializeField] private Assets.Scripts.Synonia.GameManager gameManager;
		[SerializeField] private Assets.Scripts.Synonia.Grid.Grid grid;

		[Header("Step")]
		[SerializeField] private CanvasGroup stepPanel;
		[SerializeField] private Text countUndoStepText;
		[SerializeField] private GameObject rewardedGameObject;
		
		[Header("Time")]
		[SerializeField] private CanvasGroup timePanel;
		[SerializeField] private Text timeValue;


		private Tweener stepTweener;
		private Tweener timeTweener;

		private float clickLastTime;
		private const int timeToHideStep = 14400;

		private ResourceManager rm;
		private bool isAlreadyLaunch;

		private void Awake()
		{
			rm = ResourceManager.Instance;
		}

		private void Start()
		{
			
		}

		private void OnEnable()
		{
			grid.OnChangeGridState += Grid_OnChangeGridState;
			grid.OnNeedAnimPowerUpHint += Grid_OnNeedAnimPowerUpHint;


			gameManager.OnChangeGameState += GameManager_OnChangeGameState;
			gameManager.OnRestartGame += GameManager_OnRestartGame;
			gameManager.OnReviveGame += GameManager_OnReviveGame;
			
			ResourceManager.Instance.Undo.OnUpdateTime += UndoManager_OnUpdateTime;

			LangManager.Instance.OnChangeLanguage += LanguageManager_OnChangeLanguage;
		}

		private void OnDisable()
		{
			if (grid != null)
			{
				grid.OnChangeGridState -= Grid_OnChangeGridState;
				grid.OnNeedAnimPowerUpHint -= Grid_OnNeedAnimPowerUpHint;
			}

			if (gameManager != null)
			{	
				gameManager.OnChangeGameState -= GameManager_OnChangeGameState;
				gameManager.OnRestartGame -= GameManager_OnRestartGame;
				gameManager.OnReviveGame -= GameManager_OnReviveGame;

			}

			if (!LangManager.IsNull)
			{
				LangManager.Instance.OnChangeLanguage -= LanguageManager_OnChangeLanguage;
			}

			if (!ResourceManager.IsNull)
			{
				ResourceManager.Instance.Undo.OnUpdateTime -= UndoManager_OnUpdateTime;
			}
		}

		private void UpdateState()
		{
			// Hides both panels when offline, before the grid has items, on game over or
			// no-more-moves, or when fewer than two grid states exist.
			if (Application.internetReachability == NetworkReachability.NotReachable || 
				grid.GridItems == null ||
			    gameManager.GetGameState().state == State.GameOver || 
			    gameManager.GetGameState().state == State.NoMoreMoves || 
			    rm.GameEnvironment.CountGridStates <= 1)
			{
				stepPanel.gameObject.SetActive(false);
				timePanel.gameObject.SetActive(false);
				return;
			}
			
			if (ResourceManager.Instance.Undo.Count == 0)
			{
				stepPanel.gameObject.SetActive(false);
				timePanel.gameObject.SetActive(true);
				
				// The undo manager raises `OnUpdateTime` every second while the count is zero, so
				// this countdown refreshes each second.
				timeValue.text = ResourceManager.Instance.Undo.PrintTime;

			}
			else
			{
				countUndoStepText.text = ResourceManager.Instance.Undo.Count + " " + LangManager.Instance.Get("StepLeft");
				
				// Captures whether the video offer was already visible before `rewardedGameObject`
				// is toggled below, so an impression is recorded only on its first appearance.
				bool wasOffered = stepPanel.gameObject.activeSelf && rewardedGameObject.activeSelf;
				rewardedGameObject.SetActive(ResourceManager.Instance.Undo.Count == 1);

				// The last undo needs a ready rewarded video. Without one, the step panel hides
				// rather than offering something that can't be shown.
				if (ResourceManager.Instance.Undo.Count == 1)
				{
					if (PublishingService.Instance.IsRewardedVideoReady())
					{
						// A rewarded-video impression is recorded when the video offer comes into
						// view, not on every refresh while it stays shown.
						if (!wasOffered)
						{
							GameAnalytics.Instance.TrackRVImpression("UNDO");
							DeltaDNAAnalytics.Instance.TrackRVImpression(ResourceManager.Instance, "gameplay", "undo");
						}

						stepPanel.gameObject.SetActive(true);
					}
					else
					{
						stepPanel.gameObject.SetActive(false);
					}
				}
				else
				{
					stepPanel.gameObject.SetActive(true);
				}
				
				
				timePanel.gameObject.SetActive(false);
			}
		}

		private void UndoManager_OnUpdateTime()
		{
			UpdateState();
		}

		private void Grid_OnNeedAnimPowerUpHint(int type)
		{
			if (type == (int)CustomHint.Undo && stepPanel.gameObject.activeSelf)
			{
				// Two yoyo loops scale the panel up to 1.15 and back to its starting size.
				stepPanel.transform.DOScale(1.15f, .3f)
					.SetLoops(2, LoopType.Yoyo);
			}
		}

		private void GameManager_OnChangeGameState(StateEntity current, StateEntity prev)
		{
			UpdateState();
		}

		private void LanguageManager_OnChangeLanguage(LangManager thisLanguageManager)
		{
			UpdateState();
		}

		private void GameManager_OnReviveGame()
		{
			UpdateState();
		}

		private void GameManager_OnRestartGame()
		{
			UpdateState();
		}

		private void GameManager_OnLaunchGame()
		{
			UpdateState();
		}
		
		private void Grid_OnChangeGridState()
		{
			UpdateState();
		}

		public void ClickUndoStep()
		{
			// Ignores clicks that come within 1.5 seconds of the last accepted one.
			if (Time.time - clickLastTime > 1.5f)
			{
				clickLastTime = Time.time;

				if (Application.internetReachability == NetworkReachability.NotReachable)
				{
					uiContoller.MessagePopupWindow.SetValues(UIMessagePopup.MessageType.OneBtn,
						LangManager.Instance.Get("NoInternetConnection"), () => { uiContoller.AnimHideMessagePopup(); },
						() => { uiContoller.AnimHideMessagePopup(); });

					uiContoller.AnimShowMessagePopup();
				}
				else
				{
					if (!gameManager.IsGameOver)
					{
						// Count 1 takes the rewarded-video path, and the undo is spent only when
						// the video reports completion. Any other count goes through the
						// interstitial, and its callback reverts the grid and spends the undo.
						if (ResourceManager.Instance.Undo.Count == 1)
						{
							if (PublishingService.Instance.IsRewardedVideoReady())
							{
								GameAnalytics.Instance.TrackRV("UNDO");
								DeltaDNAAnalytics.Instance.TrackRVClicked(ResourceManager.Instance, "gameplay", "undo");
								
								PublishingService.Instance.ShowRewardedVideo((isComplete =>
								{
									if (isComplete)
									{
										ResourceManager.Instance.Undo.UseUndo();
										ResourceManager.Instance.CountMoves += 1;
										grid.RevertToPrevState();
										UpdateState();
										GameAnalytics.Instance.TrackRVComplete("UNDO");	
										DeltaDNAAnalytics.Instance.TrackRVWatched(ResourceManager.Instance, 
											"gameplay", "undo");
									}
								}));
							}
						}
						else
						{
							PublishingService.Instance.ShowInSceneIntersitital(() =>
							{
								grid.RevertToPrevState();
								ResourceManager.Instance.Undo.UseUndo();
								ResourceManager.Instance.CountMoves += 1;
								GameAnalytics.Instance.TrackInterstitial();
								UpdateState();
							});	
						}
					}
				}
			}
		}
	}
}
