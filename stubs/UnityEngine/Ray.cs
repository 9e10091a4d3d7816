// Stand-in for the Unity engine (UnityEngine.Ray, RaycastHit): not the engine; plain values
// (Physics.Raycast, in Physics.cs, fills a hit).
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

        internal RaycastHit(Collider collider, Vector3 point) {
            _collider = collider;
            _point = point;
        }

        public Collider collider { get { return _collider; } }
        public Vector3 point { get { return _point; } }
    }
}
