// Stand-in for the engine's Time: advanced only by Engine.Step, with timeScale applied to the scaled clock.
namespace UnityEngine
{
    public class Time
    {
        // Kept in double so that long runs of small steps add up without drift.
        internal static double timeD;
        internal static double unscaledTimeD;
        private static float scale = 1f;

        public static float time => (float)timeD;
        public static float unscaledTime => (float)unscaledTimeD;
        public static float realtimeSinceStartup => (float)unscaledTimeD;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get { return scale; }
            set { scale = value; }
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * scale;
            unscaledTimeD += dt;
            timeD += deltaTime;
        }

        internal static void Reset()
        {
            timeD = 0;
            unscaledTimeD = 0;
            scale = 1f;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
