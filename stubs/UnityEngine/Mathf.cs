// Stand-in for the engine's Mathf: the float helpers the game calls.
namespace UnityEngine
{
    public struct Mathf
    {
        public static int Abs(int value) => System.Math.Abs(value);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static int CeilToInt(float f) => (int)System.Math.Ceiling(f);
        public static int FloorToInt(float f) => (int)System.Math.Floor(f);
        // The engine rounds halves to even, as System.Math.Round does by default.
        public static float Round(float f) => (float)System.Math.Round(f);
        public static int RoundToInt(float f) => (int)System.Math.Round(f);
        public static float Log(float f, float p) => (float)System.Math.Log(f, p);
        public static float Pow(float f, float p) => (float)System.Math.Pow(f, p);
    }
}
