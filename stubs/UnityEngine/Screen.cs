// Stand-in for the Unity engine (UnityEngine.Screen): not the engine; 1920 x 1080 at 160 dpi.
namespace UnityEngine {
    public static class Screen {
        public static int width {
            get { return 1920; }
        }

        public static int height {
            get { return 1080; }
        }

        public static float dpi {
            get { return 160f; }
        }
    }
}
