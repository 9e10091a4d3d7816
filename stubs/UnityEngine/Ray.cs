// Stand-in for the Unity engine (UnityEngine.Ray, RaycastHit, Physics): not the engine; there are
// no colliders to hit, so a raycast never hits.
namespace UnityEngine {
    public struct Ray {
        private Vector3 _origin;
        private Vector3 _direction;

        internal Ray(Vector3 origin, Vector3 direction) {
            _origin = origin;
            _direction = direction.normalized;
        }

        internal Vector3 origin { get { return _origin; } }
        public Vector3 direction { get { return _direction; } }
    }

    public struct RaycastHit {
        private Collider _collider;
        private Vector3 _point;

        public Collider collider { get { return _collider; } }
        public Vector3 point { get { return _point; } }
    }

    public static class Physics {
        // never hits: hitInfo is empty (collider null)
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
            hitInfo = new RaycastHit();
            return false;
        }
    }
}
