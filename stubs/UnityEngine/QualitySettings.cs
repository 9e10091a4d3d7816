// Stand-in for the Unity engine (UnityEngine.QualitySettings): not the engine; a plain value, nothing
// is drawn.
namespace UnityEngine {
    public static class QualitySettings {
        private static float _shadowDistance = 150f;

        public static float shadowDistance {
            get { return _shadowDistance; }
            set { _shadowDistance = value; }
        }
    }
}
