// Stand-in for the Unity engine (UnityEngine.Color): not the engine; a plain RGBA value.
namespace UnityEngine {
    public struct Color {
        /// <summary>
        /// r, g and b are internal fields here, unlike Unity, where all four channels are public
        /// fields.
        /// </summary>
        internal float r;
        internal float g;
        internal float b;
        public float a;

        public Color(float r, float g, float b, float a) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public Color(float r, float g, float b) {
            this.r = r;
            this.g = g;
            this.b = b;
            a = 1f;
        }

        public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }
        public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color yellow { get { return new Color(1f, 0.921568632f, 0.0156862754f, 1f); } }

        public static implicit operator Color(Vector4 v) {
            return new Color(v.x, v.y, v.z, v.w);
        }
    }
}
