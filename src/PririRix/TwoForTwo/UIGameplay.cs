/*
 * Drives the gameplay HUD by turning panels, countdown texts and the moves counter on or off
 * according to the current game mode and challenge type, in response to events from GameManager
 * and ResourceManager. OnEnable subscribes to those events and then calls the handlers once with
 * the current values, so the HUD is correct even if events fired while it was disabled; OnDisable
 * removes the same handlers. A timed mode is sec60, sec120, or a challenge of type
 * ReachNumberXInLessThanYSeconds or JamBoardInLessThanXSeconds, and this same test is repeated in
 * three handlers, so all three must change together. In timed modes a restart shows the tutorial
 * message, the countdown start replaces it with the title and value, and timer updates then
 * recolor and pulse the value.
 */
using System;
using DG.Tweening;
using PririRix.Lang;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Synonia;
using Assets.Scripts.Synonia.Data;

namespace PririRix.TwoForTwo
{
	public class UIGameplay : MonoBehaviour
	{
		#region Variables
		[SerializeField] private GameManager game;
		[SerializeField] private SoundManager soundManager;
		[SerializeField] private GameSkins skins;

		//panels
		[Header("Panels")]
		[SerializeField] private GameObject undoPanel;
		[SerializeField] private GameObject powerUpPanel;
		[SerializeField] private GameObject countdownTimerPanel;
		[SerializeField] private GameObject countMovesPanel;
		[SerializeField] private GameObject starsPanel;
		[SerializeField] private GameObject nextItemPanel;
		[SerializeField] private GameObject scorePanel;
	    [SerializeField] private GameObject smallMissionsPanel;

	    //text
		[SerializeField] private Text countdownTimerTitle;
		[SerializeField] private Text countdownTimerValue;

		//countdownTutorialMessage
		[SerializeField] private Text countdownTutorialMessage;

		[SerializeField] private Text countMoves;

		/// <summary>
		/// Endless pulse on the moves counter; it is non-null only while the low-moves animation
		/// exists, which is how the handler avoids starting a second one.
		/// </summary>
		private Sequence sqCountMoves;
		#endregion

		#region Unity Methods
		private void OnEnable()
		{
			ResourceManager.Instance.OnUpdateTimerCountdownMode += ResourceManager_OnUpdateTimerCountdownMode;
			ResourceManager.Instance.OnUpdateCountMovesMode += ResourceManager_OnUpdateCountMovesMode;
			game.OnChangeGameState += GameManager_OnChangeGameState;
			game.OnStartCountdownTimer += GameManager_OnStartCountdownTimer;
			game.OnRestartGame += GameManager_OnRestartGame;
			game.OnStartTakeItem += GameManager_OnStartTakeItem;
			game.OnStartGame += GameManager_OnStartGame;
			game.OnLoadGame += GameManager_OnLoadGame;

			// Replays the current values through the handlers so the HUD is right at once; prev is
			// passed as default because the state handler never reads it.
			ResourceManager_OnUpdateTimerCountdownMode(ResourceManager.Instance.CountdownModeTimer);
			GameManager_OnChangeGameState(game.GetGameState(), default(StateEntity));
			ResourceManager_OnUpdateCountMovesMode(ResourceManager.Instance.CountMoves);
		}

		private void OnDisable()
		{
			// ResourceManager handlers are removed only when ResourceManager.IsNull is false,
			// while the game handlers are always removed.
			if (!ResourceManager.IsNull)
			{
				ResourceManager.Instance.OnUpdateTimerCountdownMode -= ResourceManager_OnUpdateTimerCountdownMode;
				ResourceManager.Instance.OnUpdateCountMovesMode -= ResourceManager_OnUpdateCountMovesMode;
			}

			game.OnChangeGameState -= GameManager_OnChangeGameState;
			game.OnStartCountdownTimer -= GameManager_OnStartCountdownTimer;
			game.OnRestartGame -= GameManager_OnRestartGame;
			game.OnStartTakeItem -= GameManager_OnStartTakeItem;
			game.OnStartGame -= GameManager_OnStartGame;
			game.OnLoadGame -= GameManager_OnLoadGame;
		}

		#endregion
	   
		#region Private Methods
		/// <summary>
		/// Shows the remaining moves and pulses the counter while the count is between 1 and 5. For
		/// example, going from 6 to 5 starts a looping 1.15x/1x scale, updates from 4 to 1 keep
		/// that loop, and 0 or anything above 5 kills it and restores scale 1.
		/// </summary>
		private void ResourceManager_OnUpdateCountMovesMode(int count)
		{
			countMoves.text = count.ToString();

			if (count <= 5 && count > 0)
			{
				if (sqCountMoves == null)
				{
					sqCountMoves = DOTween.Sequence()
						.Append(countMoves.rectTransform.DOScale(1.15f, 0.3f))
						.Append(countMoves.rectTransform.DOScale(1f, 0.3f))
						.SetLoops(-1);
				}
			}
			else
			{
				// Only a sequence that is still playing is killed and cleared; resetting the scale
				// keeps the text from staying stuck mid-pulse.
				if (sqCountMoves != null && sqCountMoves.IsPlaying())
				{
					sqCountMoves.Kill();
					sqCountMoves = null;
					countMoves.rectTransform.localScale = Vector3.one;
				}
			}
		}

		/// <summary>
		/// Runs on every state change and decides visibility from the mode alone. Challenge and
		/// timed modes hide undo, power-ups and missions, while other modes show them and hide the
		/// countdown panel.
		/// </summary>
		private void GameManager_OnChangeGameState(StateEntity current, StateEntity prev)
		{
			countMovesPanel.SetActive(IsShowCountMovesPanel());
			starsPanel.SetActive(IsShowStartsPanel());
			scorePanel.SetActive(IsShowScorePanel());

			if (ResourceManager.Instance.CurrentGameMode == GameMode.challenges)
			{
				undoPanel.SetActive(false);
				powerUpPanel.SetActive(false);
				smallMissionsPanel.SetActive(false);
			}
			else if (ResourceManager.Instance.CurrentGameMode == GameMode.sec60 || ResourceManager.Instance.CurrentGameMode == GameMode.sec120)
			{
				undoPanel.SetActive(false);
				powerUpPanel.SetActive(false);
				smallMissionsPanel.SetActive(false);
			}
			else
			{
				// The missions panel is shown unless the current mission's Id is -1.
				smallMissionsPanel.SetActive(!(ResourceManager.Instance.Mission.CurrentMission.Id == -1));
				countdownTimerPanel.SetActive(false);
				undoPanel.SetActive(true);
				powerUpPanel.SetActive(true);
			}

			if (ResourceManager.Instance.CurrentGameMode == GameMode.sec60 ||
			    ResourceManager.Instance.CurrentGameMode == GameMode.sec120 || (
				    ResourceManager.Instance.CurrentGameMode == GameMode.challenges && (
					    ResourceManager.Instance.Challenges.CurrentChallenge.Type ==
					    ChallengeType.ReachNumberXInLessThanYSeconds ||
					    ResourceManager.Instance.Challenges.CurrentChallenge.Type ==
					    ChallengeType.JamBoardInLessThanXSeconds)))
			{
				// Stops the ticking sound once a timed game reaches GameOver.
				if (current.state == State.GameOver)
				{
					soundManager.StopTicTac();
				}
			}
		}

		/// <summary>
		/// Resets visibility for a new round. In timed modes the countdown panel shows the tutorial
		/// message with the mode's length, and the title and value stay hidden until
		/// GameManager_OnStartCountdownTimer. In challenge mode the countdown texts are hidden, but
		/// the panel itself is left as it was.
		/// </summary>
		private void GameManager_OnRestartGame()
		{
			if (ResourceManager.Instance.CurrentGameMode == GameMode.challenges)
			{
				undoPanel.SetActive(false);
				powerUpPanel.SetActive(false);
				starsPanel.SetActive(true);
				smallMissionsPanel.SetActive(false);

				countdownTutorialMessage.gameObject.SetActive(false);

				countdownTimerTitle.gameObject.SetActive(false);
				countdownTimerValue.gameObject.SetActive(false);
			}
			else if (ResourceManager.Instance.CurrentGameMode == GameMode.sec60 || ResourceManager.Instance.CurrentGameMode == GameMode.sec120)
			{
				undoPanel.SetActive(false);
				powerUpPanel.SetActive(false);
				starsPanel.SetActive(true);
				countdownTimerPanel.SetActive(true);
				smallMissionsPanel.SetActive(false);


				if (ResourceManager.Instance.CurrentGameMode == GameMode.sec60)
				{
					// The localized template gets the number of seconds as its single format
					// argument, for example 60 for sec60.
					countdownTutorialMessage.text = string.Format(LangManager.Instance.Get("TutorialCountdownMode"), 60);
				}
				else
				{
					countdownTutorialMessage.text = string.Format(LangManager.Instance.Get("TutorialCountdownMode"), 120);
				}

				countdownTutorialMessage.gameObject.SetActive(true);

				countdownTimerTitle.gameObject.SetActive(false);
				countdownTimerValue.gameObject.SetActive(false);
			}
			else
			{
				countdownTimerPanel.SetActive(false);

				countdownTutorialMessage.gameObject.SetActive(false);

				countdownTimerTitle.gameObject.SetActive(false);
				countdownTimerValue.gameObject.SetActive(false);

				smallMissionsPanel.SetActive(!(ResourceManager.Instance.Mission.CurrentMission.Id == -1));

				undoPanel.SetActive(true);
				powerUpPanel.SetActive(true);
				starsPanel.SetActive(true);
			}
		}

		/// <summary>
		/// Moves a timed game from the tutorial message to the live countdown and hides undo,
		/// power-ups and missions.
		/// </summary>
		private void GameManager_OnStartCountdownTimer()
		{
			undoPanel.SetActive(false);
			powerUpPanel.SetActive(false);
			smallMissionsPanel.SetActive(false);

			countdownTimerPanel.SetActive(true);
			countdownTutorialMessage.gameObject.SetActive(false);

			countdownTimerTitle.gameObject.SetActive(true);
			countdownTimerValue.gameObject.SetActive(true);
		}

		/// <summary>
		/// Writes the formatted time only in timed modes; coloring and pulsing happen only while
		/// the countdown panel is active.
		/// </summary>
		private void ResourceManager_OnUpdateTimerCountdownMode(int timer)
		{
			if (ResourceManager.Instance.CurrentGameMode == GameMode.sec60 ||
			    ResourceManager.Instance.CurrentGameMode == GameMode.sec120 || (
				    ResourceManager.Instance.CurrentGameMode == GameMode.challenges && (
					    ResourceManager.Instance.Challenges.CurrentChallenge.Type ==
					    ChallengeType.ReachNumberXInLessThanYSeconds ||
					    ResourceManager.Instance.Challenges.CurrentChallenge.Type ==
					    ChallengeType.JamBoardInLessThanXSeconds)))
			{
				countdownTimerValue.text = Helpers.FormatTimeWithMinutes(timer);
				if (countdownTimerPanel.activeSelf)
				{
					// The value is red below 10 seconds, including 0, and otherwise uses the
					// skin's UI color; for example, 10 keeps the skin color and 9 turns red.
					if (timer < 10 && timer >= 0)
					{
						countdownTimerValue.color = new Color32(254, 63, 107, 255);
					}
					else
					{
						countdownTimerValue.color = ResourceManager.Instance.Skins.CurrentSkin.UIColor;
					}

					// Pulses once per update from 9 down to 1, while 0 stays red without pulsing.
					// These one-shot sequences are not stored because each one ends by itself.
					if (timer < 10 && timer > 0)
					{
						DOTween.Sequence()
							.Append(countdownTimerValue.rectTransform.DOScale(1.1f, 0.3f))
							.Append(countdownTimerValue.rectTransform.DOScale(1f, 0.3f));
					}
				}
			}
		}

		private void GameManager_OnStartTakeItem()
		{

		}

		/// <summary>
		/// Adjusts challenge mode only, hiding every countdown element and the tool panels while
		/// keeping the stars visible.
		/// </summary>
		private void GameManager_OnStartGame()
		{
		    if (ResourceManager.Instance.CurrentGameMode == GameMode.challenges)
			{
				undoPanel.SetActive(false);
				powerUpPanel.SetActive(false);
				starsPanel.SetActive(true);
				smallMissionsPanel.SetActive(false);

				countdownTimerPanel.SetActive(false);
				countdownTutorialMessage.gameObject.SetActive(false);
				countdownTimerTitle.gameObject.SetActive(false);
				countdownTimerValue.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Shows the countdown title and value directly for timed modes, without the tutorial
		/// message, and then replays the stored timer and move count. Visibility must be set first
		/// because the timer handler colors and pulses only while the countdown panel is active.
		/// </summary>
		private void GameManager_OnLoadGame()
		{
			if (ResourceManager.Instance.CurrentGameMode == GameMode.sec60 ||
			    ResourceManager.Instance.CurrentGameMode == GameMode.sec120 || (
				    ResourceManager.Instance.CurrentGameMode == GameMode.challenges && (
					    ResourceManager.Instance.Challenges.CurrentChallenge.Type ==
					    ChallengeType.ReachNumberXInLessThanYSeconds ||
					    ResourceManager.Instance.Challenges.CurrentChallenge.Type ==
					    ChallengeType.JamBoardInLessThanXSeconds)))
			{
				countdownTimerPanel.SetActive(true);
				countdownTutorialMessage.gameObject.SetActive(false);

				countdownTimerTitle.gameObject.SetActive(true);
				countdownTimerValue.gameObject.SetActive(true);
			}
			else
			{
				countdownTimerPanel.SetActive(false);
				countdownTutorialMessage.gameObject.SetActive(false);

				countdownTimerTitle.gameObject.SetActive(false);
				countdownTimerValue.gameObject.SetActive(false);
			}

			ResourceManager_OnUpdateTimerCountdownMode(ResourceManager.Instance.CountdownModeTimer);
			ResourceManager_OnUpdateCountMovesMode(ResourceManager.Instance.CountMoves);
		}

		/// <summary>
		/// Score is hidden in moves30, moves60 and challenges and shown in every other mode.
		/// </summary>
		private bool IsShowScorePanel()
		{
			return !(ResourceManager.Instance.CurrentGameMode == GameMode.moves30 ||
				     ResourceManager.Instance.CurrentGameMode == GameMode.moves60 ||
				     ResourceManager.Instance.CurrentGameMode == GameMode.challenges);
		}

		private bool IsShowStartsPanel()
		{
			return true;
		}

		/// <summary>
		/// The moves counter appears for moves30, moves60 and the two move-limited challenge types.
		/// </summary>
		private bool IsShowCountMovesPanel()
		{
			return
				ResourceManager.Instance.CurrentGameMode == GameMode.moves30 ||
			    ResourceManager.Instance.CurrentGameMode == GameMode.moves60 || (
				    ResourceManager.Instance.CurrentGameMode == GameMode.challenges && (
					    ResourceManager.Instance.Challenges.CurrentChallenge.Type ==
					    ChallengeType.ReachNumberXInYMoves ||
					    ResourceManager.Instance.Challenges.CurrentChallenge.Type ==
					    ChallengeType.JamBoardOnXMoves));
		}

		#endregion
	}
}
