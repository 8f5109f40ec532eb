// Stand-in for the engine's Social API (game-services sign-in, achievements, leaderboards): a local player
// who always signs in; reports of a signed-in player are kept in Achievements and Scores and printed.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private static readonly LocalUser user = new LocalUser();

        /// <summary>
        /// Achievement id to the highest progress reported, in percent.
        /// </summary>
        public static readonly Dictionary<string, double> Achievements = new Dictionary<string, double>();

        /// <summary>
        /// Leaderboard id to the best score reported.
        /// </summary>
        public static readonly Dictionary<string, long> Scores = new Dictionary<string, long>();

        public static LocalUser localUser { get { return user; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (user.authenticated)
            {
                double kept;
                Achievements[achievementID] = Achievements.TryGetValue(achievementID, out kept) ? Math.Max(kept, progress) : progress;
                Engine.Out.WriteLine("social achievement " + achievementID + " " + progress);
            }
            if (callback != null)
            {
                callback(user.authenticated);
            }
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (user.authenticated)
            {
                long kept;
                Scores[board] = Scores.TryGetValue(board, out kept) ? Math.Max(kept, score) : score;
                Engine.Out.WriteLine("social score " + board + " " + score);
            }
            if (callback != null)
            {
                callback(user.authenticated);
            }
        }

        public static void ShowAchievementsUI()
        {
            Engine.Out.WriteLine("social show achievements");
        }

        public static void ShowLeaderboardUI()
        {
            Engine.Out.WriteLine("social show leaderboards");
        }

        internal static void Reset()
        {
            user.SignOut();
            Achievements.Clear();
            Scores.Clear();
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public class LocalUser
    {
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            authenticated = true;
            Engine.Out.WriteLine("social signed in");
            callback(true);
        }

        /// <summary>
        /// The engine's own API has none; game-services plug-ins add it.
        /// </summary>
        public void SignOut()
        {
            authenticated = false;
        }
    }
}
