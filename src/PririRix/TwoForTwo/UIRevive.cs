/*
 * Shows the revive offer when a run ends and gives the player five seconds to accept it through a
 * rewarded video. OnEnable sets the title, starts the Timer coroutine by its string name and
 * starts a looping wobble on the center icon. The run then ends in one of three ways: the
 * countdown runs out, the close button is pressed, or a completed video revives the player. The
 * first two fail the challenge in challenge mode, or set the no-more-moves state in other modes.
 * The coroutine is started by name, so every StopCoroutine call here also passes the name to reach
 * it.
 */
using Assets.Scripts.Synonia;
using DG.Tweening;
using PririRix.Lang;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace PririRix.TwoForTwo
{
	public class UIRevive : UIPopup
	{
		[SerializeField] private GameManager gameManager;
		[SerializeField] private UIController uiController;
        [SerializeField] private Image centerIcon;
		[SerializeField] private Text timerText;
		[SerializeField] private Text reviveTitleText;
		private Sequence sq;

		private void OnEnable()
		{
			reviveTitleText.text = LangManager.Instance.Get("Revive");
			// Only time-limited and move-limited challenge types get an extra second line in the
			// title; other challenge types and other modes keep the plain title.
			if (ResourceManager.Instance.CurrentGameMode == GameMode.challenges)
			{
				if (ResourceManager.Instance.Challenges.CurrentChallenge.Type == ChallengeType.ReachNumberXInLessThanYSeconds ||
					ResourceManager.Instance.Challenges.CurrentChallenge.Type == ChallengeType.JamBoardInLessThanXSeconds)
				{
					reviveTitleText.text += System.Environment.NewLine + LangManager.Instance.Get("ReviveAddSeconds");
				}
				else if (ResourceManager.Instance.Challenges.CurrentChallenge.Type == ChallengeType.ReachNumberXInYMoves ||
					ResourceManager.Instance.Challenges.CurrentChallenge.Type == ChallengeType.JamBoardOnXMoves)
				{
					reviveTitleText.text += System.Environment.NewLine + LangManager.Instance.Get("ReviveAddMoves");
				}

			}

			StartCoroutine("Timer");
			// A sequence left over from an earlier enable is still looping. Killing it and zeroing
			// the rotation stops two sequences from fighting over the icon, and the new wobble
			// starts from upright.
			if (sq != null)
			{
				sq.Kill();
				centerIcon.rectTransform.eulerAngles = Vector3.zero;

			}
			// One cycle tilts to +6 degrees in 0.25s, swings to -6 in 0.5s and returns to 0 in
			// 0.25s, so it lasts 1s after the 0.5s delay; SetLoops(-1) repeats it until Kill.
			sq = DOTween.Sequence()
				.Append(centerIcon.rectTransform.DORotate(new Vector3(0, 0, 6), 0.25f))
				.Append(centerIcon.rectTransform.DORotate(new Vector3(0, 0, -6), 0.5f))
				.Append(centerIcon.rectTransform.DORotate(new Vector3(0, 0, 0), 0.25f))
				.SetEase(Ease.OutQuad).SetDelay(0.5f)
				.SetLoops(-1);



            GameAnalytics.Instance.TrackRVImpression(GAEvent.REVIVE.ToString());
            DeltaDNAAnalytics.Instance.TrackRVImpression(ResourceManager.Instance, "revive", "revive");
        }

		private void OnDisable()
		{
			StopCoroutine("Timer");
		}

		private IEnumerator Timer()
		{
			int timer = 0;
			timerText.text = "5";
			timerText.gameObject.SetActive(true);
			// The text starts at "5" and after each second shows 5 - timer, so it reads 4, 3, 2,
			// 1, 0; the loop exits once the fifth second has passed.
			while (timer < 5)
			{
				yield return new WaitForSeconds(1);
				timer++;
				if (timer == 0)
				{
					timerText.gameObject.SetActive(false);
				}
				else
				{
					timerText.text = (5 - timer).ToString();
				}
			}

			// Reached only if nothing stopped the coroutine during those five seconds.
			uiController.HideReviveWindow();
			if (ResourceManager.Instance.CurrentGameMode == GameMode.challenges)
			{
				gameManager.ChallengeFailed();
			}
			else
			{
				gameManager.SetGameState(new StateEntity(State.NoMoreMoves));
			}
		}

		public void OnReviveClicked()
		{
			if (PublishingService.Instance.IsRewardedVideoReady())
			{
                GameAnalytics.Instance.TrackRV(GAEvent.REVIVE.ToString());
                DeltaDNAAnalytics.Instance.TrackRVClicked(ResourceManager.Instance, "revive", "revive");
                PublishingService.Instance.ShowRewardedVideo(
					delegate(bool isCompleted)
					{
						// Only a completed video stops the countdown and revives. The other branch
						// calls ChangeToPrevState and does not stop the Timer coroutine itself.
						if (isCompleted)
						{
							StopCoroutine("Timer");
							gameManager.Revive();
                            GameAnalytics.Instance.TrackRVComplete(GAEvent.REVIVE.ToString());
                            DeltaDNAAnalytics.Instance.TrackRVWatched(ResourceManager.Instance, "revive", "revive");
                        }
						else
						{
							uiController.ChangeToPrevState();
						}
					}
				);
			}
		}

		public void OnCloseButtonClicked()
		{
			// Stopping the countdown first keeps it from later making the same game-over call a
			// second time.
			StopCoroutine("Timer");
			if (ResourceManager.Instance.CurrentGameMode == GameMode.challenges)
			{
				gameManager.ChallengeFailed();
			}
			else
			{
				gameManager.SetGameState(new StateEntity(State.NoMoreMoves));
			}
		}
	}
}
