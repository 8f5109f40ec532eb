using PririRix.Lang;
using UnityEngine;
using UnityEngine.UI;

namespace PririRix.TwoForTwo
{
    /// <summary>
    /// The missions popup: the current mission's goal, progress and reward, a claim button once it
    /// is completed, and a close button.
    /// </summary>
    public class UIMissions : UIPopup
    {
        [SerializeField] private UIController uiController;
        [SerializeField] private Assets.Scripts.Synonia.Data.SoundManager sound;

        [SerializeField] private Text title;
        [SerializeField] private Text description;
        [SerializeField] private Text progress;
        [SerializeField] private Text reward;
        [SerializeField] private Button claimButton;

        public override void OnShowPopup()
        {
            UpdateTexts();
        }

        public void ClickClaim()
        {
            // MissionsManager.GetReward pays without checking, so the check is made here.
            if (!ResourceManager.Instance.Mission.CurrentMission.IsCompleted)
            {
                sound.PlaySound("UINegativeClick");
                return;
            }

            sound.PlaySound("UIClick");
            GameAnalytics.Instance.TrackMissionCompletePopupClicks("claim");
            ResourceManager.Instance.Mission.GetReward();

            // The reward brings the next mission, which the popup shows until it is closed.
            UpdateTexts();
        }

        public void ClickClose()
        {
            sound.PlaySound("UIClick");
            uiController.ChangeToPrevState();
        }

        private void UpdateTexts()
        {
            Mission mission = ResourceManager.Instance.Mission.CurrentMission;

            title.text = LangManager.Instance.Get("Mission") + " " + (mission.Id + 1);
            description.text = mission.EngDescription;
            progress.text = mission.Current + "/" + mission.Target;
            reward.text = mission.Reward.ToString();
            claimButton.interactable = mission.IsCompleted;
        }
    }
}
