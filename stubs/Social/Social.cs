// Stand-in for the engine's Social API (game-services sign-in, achievements, leaderboards): a local player
// who always signs in; reports of a signed-in player are printed.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        private static readonly LocalUser user = new LocalUser();

        public static LocalUser localUser { get { return user; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (user.authenticated)
            {
                Engine.Out.WriteLine("social achievement " + achievementID + " " + progress);
            }
            callback?.Invoke(user.authenticated);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (user.authenticated)
            {
                Engine.Out.WriteLine("social score " + board + " " + score);
            }
            callback?.Invoke(user.authenticated);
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
