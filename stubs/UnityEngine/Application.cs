// Stand-in for the engine's Application, Screen, Random and Debug: values the host sets, output to Engine's writers.
using System;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public class Application
    {
        public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath { get; internal set; }

        public static void OpenURL(string url) => Engine.Out?.WriteLine("OpenURL " + url);
    }

    public class Screen
    {
        /// <summary>
        /// Fixed in this stub; Unity reports the actual screen or window size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Random
    {
        /// <summary>
        /// Seeded with 0 here, so runs repeat, unlike Unity's random seed at startup.
        /// </summary>
        private static System.Random rng = new System.Random(0);

        internal static void Seed(int seed) => rng = new System.Random(seed);

        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);
    }

    public class Debug
    {
        public static void Log(object message) => Engine.Log?.WriteLine(message);
        public static void LogWarning(object message) => Engine.Log?.WriteLine("Warning: " + message);
        public static void LogError(object message) => Engine.Log?.WriteLine("Error: " + message);

        // A script's exception must not pass unseen even when the log is off.
        public static void LogException(Exception exception) => (Engine.Log ?? Console.Error).WriteLine("Exception: " + exception);
    }
}
