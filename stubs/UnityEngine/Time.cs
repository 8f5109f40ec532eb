// Stand-in for the engine's Time: advanced only by Engine.Step, with timeScale applied to the scaled clock.
namespace UnityEngine
{
    public class Time
    {
        // Kept in double so that long runs of small steps add up without drift.
        internal static double timeD;
        internal static double unscaledTimeD;

        public static float time => (float)timeD;
        public static float deltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            deltaTime = dt * timeScale;
            unscaledTimeD += dt;
            timeD += deltaTime;
        }

        internal static void Reset()
        {
            timeD = 0;
            unscaledTimeD = 0;
            timeScale = 1f;
            deltaTime = 0f;
        }
    }
}
