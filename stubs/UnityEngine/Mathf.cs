// Stand-in for the Unity engine (UnityEngine.Mathf): not the engine; plain working math.
using System;

namespace UnityEngine {
    public static class Mathf {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public static readonly float Epsilon = float.Epsilon;

        public static float Abs(float f) {
            return Math.Abs(f);
        }

        public static bool Approximately(float a, float b) {
            return Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);
        }

        public static float Atan(float f) {
            return (float)Math.Atan(f);
        }

        public static float Atan2(float y, float x) {
            return (float)Math.Atan2(y, x);
        }

        public static float Clamp(float value, float min, float max) {
            if (value < min) {
                value = min;
            } else if (value > max) {
                value = max;
            }
            return value;
        }

        public static int Clamp(int value, int min, int max) {
            if (value < min) {
                value = min;
            } else if (value > max) {
                value = max;
            }
            return value;
        }

        public static float Clamp01(float value) {
            return Clamp(value, 0f, 1f);
        }

        public static float Cos(float f) {
            return (float)Math.Cos(f);
        }

        public static float Floor(float f) {
            return (float)Math.Floor(f);
        }

        public static float Lerp(float a, float b, float t) {
            return a + (b - a) * Clamp01(t);
        }

        public static float Max(float a, float b) {
            return a > b ? a : b;
        }

        public static float PingPong(float t, float length) {
            t = Repeat(t, length * 2f);
            return length - Math.Abs(t - length);
        }

        public static float Pow(float f, float p) {
            return (float)Math.Pow(f, p);
        }

        // rounds half to even, as the engine does
        public static int RoundToInt(float f) {
            return (int)Math.Round(f);
        }

        public static float Sin(float f) {
            return (float)Math.Sin(f);
        }

        public static float Sqrt(float f) {
            return (float)Math.Sqrt(f);
        }

        /// <summary>
        /// Repeat is internal here, while Unity's Mathf.Repeat is public.
        /// </summary>
        internal static float Repeat(float t, float length) {
            return Clamp(t - (float)Math.Floor(t / length) * length, 0f, length);
        }
    }
}
