// Stand-in for the Unity engine (UnityEngine.Random): not the engine; a seeded System.Random.
using System;

namespace UnityEngine {
    public static class Random {
        private static int _seed = Environment.TickCount;
        private static System.Random _random = new System.Random(_seed);

        public static int seed {
            get { return _seed; }
            set {
                _seed = value;
                _random = new System.Random(value);
            }
        }

        // 0 to 1, both included
        public static float value {
            get { return _random.Next(0, 16777217) / 16777216f; }
        }

        // min to max, both included
        public static float Range(float min, float max) {
            return min + (max - min) * value;
        }

        // min included, max excluded (min when they are equal)
        public static int Range(int min, int max) {
            return max > min ? _random.Next(min, max) : min;
        }
    }
}
