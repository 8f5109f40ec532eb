/*
 * Controls the menu's top-left button, which shows either the daily gift or the current mission's
 * progress. Gift timer ticks and gift use re-run the panel choice. Mission events only rewrite the
 * "current/target" text. A click opens whichever screen matches the visible panel, and reports the
 * click to analytics.
 */
using Assets.Scripts.Synonia.Data;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace PririRix.TwoForTwo
{
	public class UITopLeftAreaInMenu : MonoBehaviour
	{
		[SerializeField] private Assets.Scripts.Synonia.GameManager game;
		[SerializeField] private SoundManager sound;
		[SerializeField] private RectTransform innerRect;
		[SerializeField] private RectTransform missionPanel;
		[SerializeField] private RectTransform dailyGiftPanel;
		[SerializeField] private Text progressText;

		private ResourceManager rm;
		private Sequence animSq;

		private void Awake()
		{
			rm = ResourceManager.Instance;
		}

		private void OnEnable()
		{
			rm.Mission.CurrentMission.OnUpdateCurrent += Mission_OnUpdateCurrent;
			rm.Mission.CurrentMission.OnNewGenerated += Mission_OnNewGenerated;
			rm.Mission.CurrentMission.OnLoadFromJson += Mission_OnLoadFromJson;
			rm.Mission.CurrentMission.OnReset += Mission_OnReset;
			rm.Gift.OnUpdateTime += Gift_OnUpdateTime;
			rm.Gift.OnUsedGift += Gift_OnUsedGift;

			// Fills the progress text before choosing which panel to show, so the mission panel
			// never appears with empty text.
			Mission_OnNewGenerated(rm.Mission.CurrentMission);
			UpdateState();
		}

		private void OnDisable()
		{
			if (!ResourceManager.IsNull)
			{
				rm.Mission.CurrentMission.OnUpdateCurrent -= Mission_OnUpdateCurrent;
				rm.Mission.CurrentMission.OnNewGenerated -= Mission_OnNewGenerated;
				rm.Mission.CurrentMission.OnLoadFromJson -= Mission_OnLoadFromJson;
				rm.Mission.CurrentMission.OnReset -= Mission_OnReset;
				rm.Gift.OnUpdateTime -= Gift_OnUpdateTime;
				rm.Gift.OnUsedGift -= Gift_OnUsedGift;
			}
		}

		/// <summary>
		/// Picks the panel by priority. An available gift wins over a mission. A mission Id of -1
		/// with no gift hides the whole area.
		/// </summary>
		private void UpdateState()
		{
			if (rm.Gift.IsAvailable)
			{
				innerRect.gameObject.SetActive(true);
				missionPanel.gameObject.SetActive(false);
				dailyGiftPanel.gameObject.SetActive(true);
			}
			else if (ResourceManager.Instance.Mission.CurrentMission.Id != -1)
			{
				innerRect.gameObject.SetActive(true);
				missionPanel.gameObject.SetActive(true);
				dailyGiftPanel.gameObject.SetActive(false);
			}
			else
			{
				innerRect.gameObject.SetActive(false);
			}
		}

		private void Gift_OnUpdateTime()
		{
			UpdateState();
		}

		private void Gift_OnUsedGift()
		{
			UpdateState();
		}

		private void Mission_OnUpdateCurrent(Mission mission)
		{
			progressText.text = mission.Current + "/" + mission.Target;
		}

		private void Mission_OnReset(Mission mission)
		{
			progressText.text = mission.Current + "/" + mission.Target;
		}

		private void Mission_OnNewGenerated(Mission mission)
		{
			progressText.text = mission.Current + "/" + mission.Target;
		}

		private void Mission_OnLoadFromJson(Mission mission)
		{
			progressText.text = mission.Current + "/" + mission.Target;
		}

		public void Click()
		{
			// Takes its target from whichever panel `UpdateState` last made active. The mission
			// screen is opened only when the mission panel is showing; otherwise the gift screen
			// is opened.
			if (missionPanel.gameObject.activeSelf)
			{
				game.SetGameState(new StateEntity(State.Missions));
				sound.PlaySound("UIClick");

				GameAnalytics.Instance.TrackMainScreenClicks("mission_button");

			}
			else
			{
				game.SetGameState(new StateEntity(State.Gift));
				sound.PlaySound("UIClick");

				GameAnalytics.Instance.TrackMainScreenClicks("gift_button");

			}
		}
	}
}
