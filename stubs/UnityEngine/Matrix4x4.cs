// Stand-in for the Unity engine (UnityEngine.Matrix4x4): not the engine; plain working math.
namespace UnityEngine {
    public struct Matrix4x4 {
        // m[row, column], stored row by row
        private float[] _m;

        /// <summary>
        /// The row-column indexer is private here, while Unity's Matrix4x4 indexer is public. The
        /// cells live in one array that copies of the struct share once it is allocated, while
        /// Unity's Matrix4x4 holds its sixteen floats by value.
        /// </summary>
        private float this[int row, int column] {
            get { return _m == null ? 0f : _m[row * 4 + column]; }
            set {
                if (_m == null) {
                    _m = new float[16];
                }
                _m[row * 4 + column] = value;
            }
        }

        public static Matrix4x4 zero { get { return new Matrix4x4(); } }

        // translation * rotation * scale
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) {
            Matrix4x4 m = new Matrix4x4();
            Vector3 r = q * new Vector3(s.x, 0f, 0f);
            Vector3 u = q * new Vector3(0f, s.y, 0f);
            Vector3 f = q * new Vector3(0f, 0f, s.z);
            m[0, 0] = r.x; m[0, 1] = u.x; m[0, 2] = f.x; m[0, 3] = pos.x;
            m[1, 0] = r.y; m[1, 1] = u.y; m[1, 2] = f.y; m[1, 3] = pos.y;
            m[2, 0] = r.z; m[2, 1] = u.z; m[2, 2] = f.z; m[2, 3] = pos.z;
            m[3, 3] = 1f;
            return m;
        }

        // the inverse matrix; zero when this one has none
        public Matrix4x4 inverse {
            get {
                float[] a = new float[16];
                for (int i = 0; i < 16; i++) {
                    a[i] = this[i / 4, i % 4];
                }
                float[] inv = new float[16];
                inv[0] = a[5] * a[10] * a[15] - a[5] * a[11] * a[14] - a[9] * a[6] * a[15] + a[9] * a[7] * a[14] + a[13] * a[6] * a[11] - a[13] * a[7] * a[10];
                inv[4] = -a[4] * a[10] * a[15] + a[4] * a[11] * a[14] + a[8] * a[6] * a[15] - a[8] * a[7] * a[14] - a[12] * a[6] * a[11] + a[12] * a[7] * a[10];
                inv[8] = a[4] * a[9] * a[15] - a[4] * a[11] * a[13] - a[8] * a[5] * a[15] + a[8] * a[7] * a[13] + a[12] * a[5] * a[11] - a[12] * a[7] * a[9];
                inv[12] = -a[4] * a[9] * a[14] + a[4] * a[10] * a[13] + a[8] * a[5] * a[14] - a[8] * a[6] * a[13] - a[12] * a[5] * a[10] + a[12] * a[6] * a[9];
                inv[1] = -a[1] * a[10] * a[15] + a[1] * a[11] * a[14] + a[9] * a[2] * a[15] - a[9] * a[3] * a[14] - a[13] * a[2] * a[11] + a[13] * a[3] * a[10];
                inv[5] = a[0] * a[10] * a[15] - a[0] * a[11] * a[14] - a[8] * a[2] * a[15] + a[8] * a[3] * a[14] + a[12] * a[2] * a[11] - a[12] * a[3] * a[10];
                inv[9] = -a[0] * a[9] * a[15] + a[0] * a[11] * a[13] + a[8] * a[1] * a[15] - a[8] * a[3] * a[13] - a[12] * a[1] * a[11] + a[12] * a[3] * a[9];
                inv[13] = a[0] * a[9] * a[14] - a[0] * a[10] * a[13] - a[8] * a[1] * a[14] + a[8] * a[2] * a[13] + a[12] * a[1] * a[10] - a[12] * a[2] * a[9];
                inv[2] = a[1] * a[6] * a[15] - a[1] * a[7] * a[14] - a[5] * a[2] * a[15] + a[5] * a[3] * a[14] + a[13] * a[2] * a[7] - a[13] * a[3] * a[6];
                inv[6] = -a[0] * a[6] * a[15] + a[0] * a[7] * a[14] + a[4] * a[2] * a[15] - a[4] * a[3] * a[14] - a[12] * a[2] * a[7] + a[12] * a[3] * a[6];
                inv[10] = a[0] * a[5] * a[15] - a[0] * a[7] * a[13] - a[4] * a[1] * a[15] + a[4] * a[3] * a[13] + a[12] * a[1] * a[7] - a[12] * a[3] * a[5];
                inv[14] = -a[0] * a[5] * a[14] + a[0] * a[6] * a[13] + a[4] * a[1] * a[14] - a[4] * a[2] * a[13] - a[12] * a[1] * a[6] + a[12] * a[2] * a[5];
                inv[3] = -a[1] * a[6] * a[11] + a[1] * a[7] * a[10] + a[5] * a[2] * a[11] - a[5] * a[3] * a[10] - a[9] * a[2] * a[7] + a[9] * a[3] * a[6];
                inv[7] = a[0] * a[6] * a[11] - a[0] * a[7] * a[10] - a[4] * a[2] * a[11] + a[4] * a[3] * a[10] + a[8] * a[2] * a[7] - a[8] * a[3] * a[6];
                inv[11] = -a[0] * a[5] * a[11] + a[0] * a[7] * a[9] + a[4] * a[1] * a[11] - a[4] * a[3] * a[9] - a[8] * a[1] * a[7] + a[8] * a[3] * a[5];
                inv[15] = a[0] * a[5] * a[10] - a[0] * a[6] * a[9] - a[4] * a[1] * a[10] + a[4] * a[2] * a[9] + a[8] * a[1] * a[6] - a[8] * a[2] * a[5];
                float det = a[0] * inv[0] + a[1] * inv[4] + a[2] * inv[8] + a[3] * inv[12];
                Matrix4x4 result = new Matrix4x4();
                if (det == 0f) {
                    return result;
                }
                for (int i = 0; i < 16; i++) {
                    result[i / 4, i % 4] = inv[i] / det;
                }
                return result;
            }
        }

        // a direction: rotated and scaled, not moved
        public Vector3 MultiplyVector(Vector3 vector) {
            return new Vector3(
                this[0, 0] * vector.x + this[0, 1] * vector.y + this[0, 2] * vector.z,
                this[1, 0] * vector.x + this[1, 1] * vector.y + this[1, 2] * vector.z,
                this[2, 0] * vector.x + this[2, 1] * vector.y + this[2, 2] * vector.z);
        }
    }
}
