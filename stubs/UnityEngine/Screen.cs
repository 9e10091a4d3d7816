// Stand-in for the Unity engine (UnityEngine.Screen): not the engine; 1920 x 1080 at 160 dpi unless
// the host calls Engine.SetScreen.
namespace UnityEngine {
    public static class Screen {
        private static int _width = 1920;
        private static int _height = 1080;
        private static float _dpi = 160f;

        public static int width {
            get { return _width; }
        }

        public static int height {
            get { return _height; }
        }

        public static float dpi {
            get { return _dpi; }
        }

        internal static void Set(int width, int height, float dpi) {
            _width = width;
            _height = height;
            _dpi = dpi;
        }

        internal static void Reset() {
            Set(1920, 1080, 160f);
        }
    }
}
