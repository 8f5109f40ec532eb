/*
 * Drives a mission progress badge from the current mission's events. Generation, JSON load and
 * reset write the title, the counters and the fill bar at once. Progress updates and completion
 * instead play a 2.5-second DOTween sequence: the badge widens, the bar fills, the number rolls to
 * the new value, and the badge collapses. `fillProgressStart` carries the last displayed count
 * between these paths, so the rolling number starts from what was shown before. A completion that
 * happens during play also switches the game to the missions screen once the animation ends.
 */
using DG.Tweening;
using PririRix.Lang;
using UnityEngine;
using UnityEngine.UI;

namespace PririRix.TwoForTwo
{
	public class UISmallMissions : MonoBehaviour
	{
		[SerializeField] private Assets.Scripts.Synonia.GameManager game;
		[SerializeField] private Assets.Scripts.Synonia.Data.SoundManager sound;
		[SerializeField] private UIController uiController;

		[SerializeField] private RectTransform innerRect;
		[SerializeField] private RectTransform activeState;
		[SerializeField] private RectTransform notActiveState;
		[SerializeField] private Image activeIcon;
		[SerializeField] private Text time;
		[SerializeField] private Text progressText;
		[SerializeField] private RectTransform fillProgressRectTr;
		[SerializeField] private Image fillProgressImage;
		[SerializeField] private Text fillProgressText;
		[SerializeField] private Text title;

		private ResourceManager rm;
		/// <summary>
		/// Holds the running badge animation. `Anim` only builds a new sequence when this one is
		/// null or has stopped playing.
		/// </summary>
		private Sequence animSq;
		/// <summary>
		/// Holds the count the badge last showed. The rolling number animates from this value to
		/// `mission.Current`.
		/// </summary>
		private int fillProgressStart = 0;

		private void Awake()
		{
			rm = ResourceManager.Instance;
		}

		private void OnEnable()
		{
			rm.Mission.CurrentMission.OnUpdateCurrent += Mission_OnUpdateCurrent;
			rm.Mission.CurrentMission.OnNewGenerated += Mission_OnNewGenerated;
			rm.Mission.CurrentMission.OnLoadFromJson += Mission_OnLoadFromJson;
			rm.Mission.CurrentMission.OnCompleted += Mission_OnCompleted;
			rm.Mission.CurrentMission.OnReset += Mission_OnReset;

			// Fills the texts and bar right away instead of waiting for the next mission event.
			// `ResetAnimValues` then snaps the layout to the collapsed state that the sequence
			// ends in.
			Mission_OnNewGenerated(rm.Mission.CurrentMission);
			ResetAnimValues();
		}

		private void OnDisable()
		{
			// Skips unsubscribing when `ResourceManager.IsNull` reports that no instance exists.
			if (!ResourceManager.IsNull)
			{
				rm.Mission.CurrentMission.OnUpdateCurrent -= Mission_OnUpdateCurrent;
				rm.Mission.CurrentMission.OnNewGenerated -= Mission_OnNewGenerated;
				rm.Mission.CurrentMission.OnLoadFromJson -= Mission_OnLoadFromJson;
				rm.Mission.CurrentMission.OnCompleted -= Mission_OnCompleted;
				rm.Mission.CurrentMission.OnReset -= Mission_OnReset;
			}
		}

		private void Mission_OnUpdateCurrent(Mission mission)
		{
			// Kills an unfinished sequence without completing it, so `Anim` can start a fresh one.
			// The new tweens start from wherever the layout was left.
			if (animSq != null)
			{
				if (animSq.IsPlaying())
				{
					animSq.Kill(false);
				}
			}

			Anim(mission);
		}

		private void Mission_OnReset(Mission mission)
		{
			// Reads `Id` from `rm.Mission.CurrentMission`, not from the `mission` argument, and
			// shows it one-based. For example, Id 0 displays as "Mission 1".
			title.text = LangManager.Instance.Get("Mission") + " " + (rm.Mission.CurrentMission.Id + 1);
			progressText.text = mission.Current + "/" + mission.Target;
			fillProgressText.text = mission.Current + "/" + mission.Target;
			fillProgressImage.fillAmount = mission.NormalizeProgress;
			// Syncing the start value here means the next progress animation rolls from this count
			// rather than from an older one.
			fillProgressStart = mission.Current;
		}

		private void Mission_OnNewGenerated(Mission mission)
		{
			title.text = LangManager.Instance.Get("Mission") + " " + (rm.Mission.CurrentMission.Id + 1);
			progressText.text = mission.Current + "/" + mission.Target;
			fillProgressText.text = mission.Current + "/" + mission.Target;
			fillProgressImage.fillAmount = mission.NormalizeProgress;
			fillProgressStart = mission.Current;
		}

		private void Mission_OnLoadFromJson(Mission mission)
		{
			title.text = LangManager.Instance.Get("Mission") + " " + (rm.Mission.CurrentMission.Id + 1);
			progressText.text = mission.Current + "/" + mission.Target;
			fillProgressText.text = mission.Current + "/" + mission.Target;
			fillProgressImage.fillAmount = mission.NormalizeProgress;
			fillProgressStart = mission.Current;
		}

		/// <summary>
		/// Builds a 2.5-second timeline. From 0 to 0.5 s the badge widens from 212 to 390 and its
		/// parts move to the expanded layout. From 0.5 s the fill runs for 1 s and the number
		/// rolls. From 2 to 2.5 s everything returns to the positions that `ResetAnimValues` sets.
		/// </summary>
		private void Anim(Mission mission)
		{
			if (animSq == null || !animSq.IsPlaying())
			{
				animSq = DOTween.Sequence();

				animSq.Insert(0f, innerRect.DOSizeDelta(new Vector2(390f, innerRect.sizeDelta.y), .5f));
				animSq.Insert(0f, progressText.rectTransform.DOAnchorPosY(-78, .5f));
				animSq.Insert(0f, activeIcon.rectTransform.DOAnchorPos(new Vector2(110f, -10f), .5f));
				animSq.Insert(0f, activeIcon.rectTransform.DOSizeDelta(new Vector2(64, 64), .5f));
				animSq.Insert(0f, fillProgressRectTr.DOAnchorPosY(-30f, .5f));
				animSq.Insert(0f, title.rectTransform.DOAnchorPosY(8f, .5f));

				animSq.Insert(.5f, fillProgressImage.DOFillAmount(mission.NormalizeProgress, 1f));
				// This callback runs only if the sequence reaches 0.5 s. If the sequence is killed
				// earlier, `fillProgressStart` keeps its old value, and the next roll starts from
				// there.
				animSq.InsertCallback(.5f, () =>
				{
					progressText.text = mission.Current + "/" + mission.Target;
					StartCoroutine(
						Helpers.AnimRouletteNumberText(fillProgressText, fillProgressStart, mission.Current, 1f, 0f,
							null, "{0} / " + mission.Target));

					// Stores the new count as the starting point for the next animation.
					fillProgressStart = mission.Current;
				});

				animSq.Insert(2f, innerRect.DOSizeDelta(new Vector2(212f, innerRect.sizeDelta.y), .5f));
				animSq.Insert(2f, progressText.rectTransform.DOAnchorPosY(-50, .5f));
				animSq.Insert(2f, activeIcon.rectTransform.DOAnchorPos(new Vector2(0f, 0f), .5f));
				animSq.Insert(2f, activeIcon.rectTransform.DOSizeDelta(new Vector2(72, 72), .5f));
				animSq.Insert(2f, fillProgressRectTr.DOAnchorPosY(-80f, .5f));
				animSq.Insert(2f, title.rectTransform.DOAnchorPosY(70f, .5f));
			}
		}

		/// <summary>
		/// Sets, without tweening, the same end values the sequence's last block tweens to at 2 s.
		/// </summary>
		private void ResetAnimValues()
		{
			innerRect.sizeDelta = new Vector2(212f, innerRect.sizeDelta.y);
			progressText.rectTransform.anchoredPosition = new Vector2(progressText.rectTransform.anchoredPosition.x,
				-50);
			activeIcon.rectTransform.anchoredPosition = new Vector2(0f, 0f);
			activeIcon.rectTransform.sizeDelta = new Vector2(72, 72);
			fillProgressRectTr.anchoredPosition = new Vector2(fillProgressRectTr.anchoredPosition.x, -80f);
			title.rectTransform.anchoredPosition = new Vector2(title.rectTransform.anchoredPosition.x, 70);
		}

		private void Mission_OnCompleted(Mission mission)
		{
			if (animSq != null)
			{
				if (animSq.IsPlaying())
				{
					animSq.Kill(false);
				}
			}

			Anim(mission);

			// The 2.5-second delay matches the end of the sequence. The third argument makes the
			// delay ignore Unity's time scale. The state only changes if the game is still in
			// `Play` when the delay fires.
			DOVirtual.DelayedCall(2.5f, () =>
			{
				if (game.GetGameState().state == State.Play)
				{
					game.SetGameState(new StateEntity(State.Missions));
				}
			}, true);
		}

		public void Click()
		{
			// Refuses the click while the game is over in `Play` state, or while the UI controller
			// reports it has not launched yet.
			if (game.IsGameOver)
			{
				if (game.GetGameState().state == State.Play)
				{
					sound.PlaySound("UINegativeClick");
					return;
				}
			}

			if (!uiController.IsAlreadyLaunch)
			{
				sound.PlaySound("UINegativeClick");
				return;
			}

			game.SetGameState(new StateEntity(State.Missions));
			sound.PlaySound("UIClick");
		}
	}
}
