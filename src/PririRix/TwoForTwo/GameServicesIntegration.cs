using System;
using UnityEngine;

namespace PririRix.TwoForTwo
{
    /// <summary>
    /// Game-services sign-in, achievements and the leaderboard. The player is signed in at start,
    /// and GameManager re-initialises purchasing when that succeeds.
    /// </summary>
    public class GameServicesIntegration : Singleton<GameServicesIntegration>
    {
        private const string LeaderboardId = "YOUR_LEADERBOARD_ID";

        public event Action<bool> OnAuthCompleted;

        public bool IsAuthenticated { get { return Social.localUser.authenticated; } }

        private void Start()
        {
            SignIn(null);
        }

        public void SignIn(Action<bool> onResult)
        {
            Social.localUser.Authenticate(isSuccess =>
            {
                OnAuthCompleted?.Invoke(isSuccess);
                onResult?.Invoke(isSuccess);
            });
        }

        public void SignOut(Action<bool> onResult)
        {
            Social.localUser.SignOut();
            onResult?.Invoke(true);
        }

        public void ReportAchievement(string achievementId)
        {
            Social.ReportProgress(achievementId, 100.0, null);
        }

        /// <summary>
        /// The leaderboard ranks the sum of the best scores of all modes.
        /// </summary>
        public void ReportScore()
        {
            Social.ReportScore(ResourceManager.Instance.TotalBestScore, LeaderboardId, null);
        }

        public void ShowLeaderboards()
        {
            Social.ShowLeaderboardUI();
        }

        public void ShowAchievements()
        {
            Social.ShowAchievementsUI();
        }
    }
}
