// Stand-in for the Unity engine (UnityEngine.Vector4): not the engine; plain working math.
namespace UnityEngine {
    public struct Vector4 {
        internal float x;
        internal float y;
        internal float z;
        internal float w;

        public Vector4(float x, float y, float z, float w) {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }
}
