// Stand-in for the Unity engine (UnityEngine.Time): not the engine; game time advanced by
// Engine.Step (deterministic, never the wall clock).
namespace UnityEngine {
    public static class Time {
        internal const float fixedDeltaTime = 0.02f;

        private static float _deltaTime;
        private static float _unscaledDeltaTime;
        private static double _time;
        private static double _unscaledTime;
        private static int _frameCount;
        private static float _timeScale = 1f;
        // inside FixedUpdate deltaTime is the fixed step, as in the engine
        internal static bool _inFixedUpdate;

        public static float deltaTime {
            get { return _inFixedUpdate ? fixedDeltaTime : _deltaTime; }
        }

        public static float unscaledDeltaTime {
            get { return _unscaledDeltaTime; }
        }

        /// <summary>
        /// Inside FixedUpdate this still gives the frame's time, unlike Unity, which there returns
        /// the fixed time.
        /// </summary>
        public static float time {
            get { return (float)_time; }
        }

        public static float unscaledTime {
            get { return (float)_unscaledTime; }
        }

        // game time since start, unscaled
        public static float realtimeSinceStartup {
            get { return (float)_unscaledTime; }
        }

        public static int frameCount {
            get { return _frameCount; }
        }

        public static float timeScale {
            get { return _timeScale; }
            set { _timeScale = value; }
        }

        /// <summary>
        /// The step is used as given, with no cap like Unity's maximum delta time.
        /// </summary>
        internal static void Advance(float deltaTime) {
            _unscaledDeltaTime = deltaTime;
            _deltaTime = deltaTime * _timeScale;
            _time += _deltaTime;
            _unscaledTime += deltaTime;
            _frameCount++;
        }

        internal static void Reset() {
            _deltaTime = 0f;
            _unscaledDeltaTime = 0f;
            _time = 0;
            _unscaledTime = 0;
            _frameCount = 0;
            _timeScale = 1f;
            _inFixedUpdate = false;
        }
    }
}
